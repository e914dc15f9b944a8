namespace QuareVia
{
	/// <summary>
	/// Readable two-state flag for map visibility and blackout.
	/// </summary>
	public enum BoolVisible
	{
		HIDE,
		SHOW,
	}
}
