using UnityEngine;

namespace Assets.Scripts.Core.Graphic
{
  /// <summary>
  /// A row of toggle images, such as the stars of a level, that a subclass switches one by one.
  /// </summary>
  public class ToggleImageArray : MonoBehaviour
  {
    public ToggleImage[] ToggleDisplays;
  }
}
