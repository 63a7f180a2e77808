using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Graphic
{
  /// <summary>
  /// An image that shows OnSprite when on and OffSprite when off.
  /// </summary>
  public class ToggleImage : AToggleable
  {
    public Image Image;
    public Sprite OnSprite;
    public Sprite OffSprite;

    /// <summary>
    /// Without an assigned Image the one on this object is used.
    /// </summary>
    protected virtual void Awake()
    {
      if (Image == null)
        Image = GetComponent<Image>();
    }

    public override void SetState(bool state)
    {
      if (Image != null)
        Image.sprite = state ? OnSprite : OffSprite;
    }
  }
}
