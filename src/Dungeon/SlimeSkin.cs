namespace Dungeon
{
    /// <summary>
    /// Sprite set for a SlimeModel, one sprite a part in the model's part order.
    /// </summary>
    [System.Serializable]
    public class SlimeSkin : SpriteSkin
    {
    }
}
