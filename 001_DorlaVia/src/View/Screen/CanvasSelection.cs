namespace DorlaVia.View.Screen
{
	/// <summary>
	/// Canvas component selection (all, included, excluded, none)
	/// </summary>
	public enum CanvasSelection
	{
		/// <summary>
		/// Which canvases an operation applies to.
		/// </summary>
		None,
		All,
		Included,
		Excluded
	}

}
