namespace QuareVia
{
	/// <summary>
	/// Readable two-state flag for active, interactable or shown.
	/// </summary>
	public enum BoolActive
	{
		INACTIVE,
		ACTIVE,
	}
}
