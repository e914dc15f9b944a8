namespace SpriteTile
{
	/// <summary>
	/// Sprite sorting orders shared by callers that have no order of their own. DIALOG draws a
	/// plunder's sprite above the drop effect (order 1) on the drop layer.
	/// </summary>
	public enum Layer
	{
		DIALOG = 2,
	}
}
