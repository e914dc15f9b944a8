namespace QuareVia
{
	public class UpdateData
	{
	}
}
