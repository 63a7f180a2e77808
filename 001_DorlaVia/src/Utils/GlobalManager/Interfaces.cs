using DorlaVia.DataStructures;

namespace DorlaVia.Utils.GlobalManager
{
    /// <summary>
    ///  Objects customisable by user - appliction pause and stop behaviours.
    /// </summary>
    public interface IApplicationPauseHandler
    {
        /// <summary>
        /// Called with true on pause and false on resume.
        /// </summary>
        void OnApplicationPause(bool paused);
    }

    /// <summary>
    /// Objects which want to use the end of frame event (only iff enabled).
    /// </summary>
    public interface IOnEndOfFrameHandler
    {

        /// <summary>
        /// Fires an event on <see cref="EndOfFrameCallbackEnabled"/> change.
        /// </summary>
        event EventHandler<bool> OnEndOfFrameCallbackChange;

        /// <summary>
        /// Property for deciding whether OnEndOfFrame will be called or not.
        /// </summary>
        bool EndOfFrameCallbackEnabled { get; }

        /// <summary>
        /// Called only while EndOfFrameCallbackEnabled is true.
        /// </summary>
        void OnEndOfFrame();
    }

    /// <summary>
    /// Objects which want to use <see cref="UnityEngine.MonoBehaviour"/> Update event.
    /// </summary>
    public interface IUpdateHandler
    {
        /// <summary>
        /// Runs once per frame from the owner's MonoBehaviour Update.
        /// </summary>
        void Update();
    }
}
