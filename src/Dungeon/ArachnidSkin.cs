namespace Dungeon
{
    /// <summary>
    /// Sprite set for a ArachnidModel, one sprite a part in the model's part order.
    /// </summary>
    [System.Serializable]
    public class ArachnidSkin : SpriteSkin
    {
    }
}
