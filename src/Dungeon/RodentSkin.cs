namespace Dungeon
{
    /// <summary>
    /// Sprite set for a RodentModel, one sprite a part in the model's part order.
    /// </summary>
    [System.Serializable]
    public class RodentSkin : SpriteSkin
    {
    }
}
