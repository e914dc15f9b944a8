namespace QuareVia
{
	/// <summary>
	/// Rectangle of whole cells: x and y are the lower-left cell, width and height the cell counts.
	/// </summary>
	public struct IntRect
	{
		public int x;
		public int y;
		public int width;
		public int height;

		public IntRect(int x, int y, int width, int height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}
}
