namespace DorlaVia.View.Behaviour
{
    /// <summary>
    /// Marks the parent view at the root of a view (a screen controller, or a screen's root
    /// parent). View behaviours whose ParentType is Root link to the nearest one above them.
    /// </summary>
    public interface IRootParentBehaviour
    {
    }
}
