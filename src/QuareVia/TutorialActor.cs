namespace QuareVia
{
	/// <summary>
	/// The game object that shows a tutorial arrow towards a map cell; Int2.ZERO clears it.
	/// </summary>
	public interface TutorialActor
	{
		void SetTutorialTarget(Int2 target);
	}
}
