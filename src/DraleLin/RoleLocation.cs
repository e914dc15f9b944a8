/*
 * Immutable value that pairs an integer grid position with a float rotation. Both constructors
 * only store their arguments, and the fields are read back through getters.
 */
using UnityEngine;

namespace DraleLin
{
public struct RoleLocation
{
	QuareVia.Int2	m_position;
	float			m_rotation;

	public RoleLocation(int x, int y, float rotation)
	{
		m_position = new QuareVia.Int2(x, y);
		m_rotation = rotation;
	}

	public RoleLocation(QuareVia.Int2 position, float rotation)
	{
		m_position = position;
		m_rotation = rotation;
	}

	public QuareVia.Int2	position { get { return m_position; } }
	public float		rotation { get { return m_rotation; } }
}

}
