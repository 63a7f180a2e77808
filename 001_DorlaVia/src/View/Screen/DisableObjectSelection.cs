/*
 * Choices for which objects a selection covers, optionally exempting canvases.
 */
namespace DorlaVia.View.Screen
{
    public enum DisableObjectSelection
    {
        None,
        All,
        AllExceptCanvases,
        Included,
        Excluded
    }

}
