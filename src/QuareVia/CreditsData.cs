namespace QuareVia
{
	public class CreditsData
	{
	}
}
