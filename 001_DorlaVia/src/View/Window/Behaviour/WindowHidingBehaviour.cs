/*
 * Two ways a window can be put away: hide it or deactivate it.
 */
namespace DorlaVia.View.Window.Behaviour
{
    public enum WindowHidingBehaviour { Hide, Deactivate }
}
