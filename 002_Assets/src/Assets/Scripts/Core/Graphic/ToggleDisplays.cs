namespace Assets.Scripts.Core.Graphic
{
  /// <summary>
  /// The name under which star and requirement displays refer to ToggleAllDisplays.
  /// </summary>
  public class ToggleDisplays : ToggleAllDisplays
  {
  }
}
