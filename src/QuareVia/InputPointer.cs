namespace QuareVia
{
	/// <summary>
	/// A pointer area behind the input gate; its enter, down, up and exit events are wired to the
	/// owner's handlers.
	/// </summary>
	public class InputPointer : InputBase
	{
	}
}
