using Dungeon;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Master's hit marker prefab: each text mesh carries the renderer that HitAnim sets up.
	/// </summary>
	static GameObject HitPrefab()
	{
		HitAnim hit = (HitAnim)Prefab(typeof(HitAnim), "Hit", 0);
		Set(hit, "m_shadowRenderer", Add<MeshRenderer>(Get<TextMesh>(hit, "m_shadowMesh").gameObject));
		Set(hit, "m_textRenderer", Add<MeshRenderer>(Get<TextMesh>(hit, "m_textMesh").gameObject));
		return hit.gameObject;
	}
}
