namespace Assets.Scripts.Playfab
{
    /// <summary>
    /// One running cloud script call, as CloudScript holds it until the call reports finished.
    /// </summary>
    public interface ICloudScriptInternalExecutionHandler
    {
    }
}
