namespace Dungeon
{
	/// <summary>
	/// Sprite-based slime monster model, skinned by a SlimeSkin.
	/// </summary>
	public class SlimeModel : SpriteModel
	{
	}
}
