namespace QuareVia
{
	public class TextData
	{
	}
}
