namespace Assets.Scripts.Core.Graphic
{
  //! Converted from UnityEditor.AnchorPresets -- which btw cannot be used in builds.
  //! Alot easier than doing constants and shouldn't take that much more memory.
  public enum AnchorPresets
  {
    /// <summary>
    /// Values are implicit and follow declaration order, so StretchAll is 16. Reordering changes
    /// what serialized presets mean.
    /// </summary>
    TopLeft,
    TopCenter,
    TopRight,

    MiddleLeft,
    MiddleCenter,
    MiddleRight,

    BottomLeft,
    BottonCenter,
    BottomRight,
    BottomStretch,

    VertStretchLeft,
    VertStretchRight,
    VertStretchCenter,

    HorStretchTop,
    HorStretchMiddle,
    HorStretchBottom,

    StretchAll
  }
}
