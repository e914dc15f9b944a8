namespace SpriteTile
{
	/// <summary>
	/// Playback mode of a tile animation (AnimationInfo). No level defines tile animations, so no
	/// mode is named yet.
	/// </summary>
	public enum AnimType
	{
	}
}
