using static Assets.Scripts.Core.Game;

namespace Assets.Scripts.Windows.Infos
{
    /// <summary>
    /// Shows and hides the shared loading overlay on behalf of the calling object, which is the
    /// key that pairs a show with its hide.
    /// </summary>
    public static class LoadingOverlayExtensions
    {
        public static void ShowLoadingOverlay(this object caller)
        {
            WindowExt.ShowLoadingOverlay(caller);
        }

        public static void HideLoadingOverlay(this object caller)
        {
            WindowExt.HideLoadingOverlay(caller);
        }
    }
}
