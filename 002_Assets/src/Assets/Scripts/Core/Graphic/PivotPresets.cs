namespace Assets.Scripts.Core.Graphic
{
  //! Converted from UnityEditor.PivotPresets -- which btw cannot be used in builds.
  //! Alot easier than doing constants and shouldn't take that much more memory.
  public enum PivotPresets
  {
		/// <summary>
		/// Nine presets valued 0 to 8, row by row from the top left.
		/// </summary>
		TopLeft,
    TopCenter,
    TopRight,

    MiddleLeft,
    MiddleCenter,
    MiddleRight,

    BottomLeft,
    BottomCenter,
    BottomRight
  }
}
