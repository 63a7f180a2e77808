namespace Assets.Scripts.Core.Graphic
{
  /// <summary>
  /// One boolean state; each element decides what true and false mean.
  /// </summary>
  public interface IToggleable
  {
    /// <summary>
    /// Sets the on/off state of the UI element.
    /// </summary>
    /// <param name="state">The state of the element.</param>
    void SetState(bool state);
  }
}
