namespace QuareVia
{
	/// <summary>
	/// Whether a list or slot selection is refreshed even when unchanged.
	/// </summary>
	public enum BoolReset
	{
		SKIP,
		RESET,
	}
}
