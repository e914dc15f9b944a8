namespace Dungeon
{
    /// <summary>
    /// The armor sprite set under the name Dungeon code uses; the sprites and their flags live in
    /// SpriteTile.BipedArmor, which Armor.cs and ArmorData.cs alias.
    /// </summary>
    [System.Serializable]
    public class BipedArmor : SpriteTile.BipedArmor
    {
    }
}
