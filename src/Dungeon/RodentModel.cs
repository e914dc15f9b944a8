namespace Dungeon
{
	/// <summary>
	/// Sprite-based rodent monster model, skinned by a RodentSkin.
	/// </summary>
	public class RodentModel : SpriteModel
	{
	}
}
