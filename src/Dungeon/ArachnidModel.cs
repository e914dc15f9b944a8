namespace Dungeon
{
	/// <summary>
	/// Sprite-based arachnid monster model, skinned by a ArachnidSkin.
	/// </summary>
	public class ArachnidModel : SpriteModel
	{
	}
}
