using UnityEngine;

namespace DraleLin
{
public static class TileData
{
	/// <summary>
	/// How a map view draws a tile or role: its sprite at a scale and opacity.
	/// </summary>
	public struct Draw
	{
		public Sprite sprite;
		public float scale;
		public float alpha;

		public Draw(Sprite sprite, float scale, float alpha)
		{
			this.sprite = sprite;
			this.scale = scale;
			this.alpha = alpha;
		}
	}
}

}
