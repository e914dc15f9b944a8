using UnityEngine;

namespace DraleLin
{
/// <summary>
/// The roles a roles map's tiles index.
/// </summary>
public class RoleSet : ScriptableObject
{
	[SerializeField]	private RoleBase[]	m_roles;

	public uint roleCount { get { return (uint)m_roles.Length; } }

	/// <summary>
	/// Null for an index without a role, such as the empty tile 2047.
	/// </summary>
	public RoleBase GetRoleBase(uint tile)
	{
		return tile < m_roles.Length ? m_roles[tile] : null;
	}
}

}
