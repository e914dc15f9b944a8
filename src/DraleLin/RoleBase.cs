using UnityEngine;

namespace DraleLin
{
/// <summary>
/// A role placed on a level's roles map. Loading the level creates an instance at every cell
/// holding the role; unloading destroys them all.
/// </summary>
public abstract class RoleBase : ScriptableObject
{
	public abstract Sprite sprite { get; }
	public abstract string baseName { get; }

	public abstract void CreateInstance(RoleLocation location);
	public abstract void DestroyInstances();

	/// <summary>
	/// How a map view draws the role.
	/// </summary>
	public abstract TileData.Draw GetDraw();
}

}
