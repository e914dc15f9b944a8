/*
 * Computes field of view around a collider cell with recursive shadowcasting. SetVisibleMap stores
 * the center, range, wall mode, collider mask and callback in fields, reports the center as
 * visible, then scans eight octants. CastOctant walks rows outward from a given distance, keeping
 * a window of slopes between start and end. Past each blocking cell it recurses with a narrowed
 * window. CastOctant reads only the fields that SetVisibleMap sets, so it must run after them
 * within that call.
 */
using UnityEngine;


namespace QuareVia
{
//Shadowcasting kanged from http://www.roguebasin.com/index.php?title=FOV_using_recursive_shadowcasting

public class FovShadow
{
	public delegate void VisibleDelegate(SpriteTile.ColliderCell collider, bool visible);	// delegate to apply collider visible

	public enum Walls
    {
		HIDE,
		SHOW,
	}
	
	public struct VisibleState										//state of visibility based on collider
    {
		public float brightness;
		public bool collider;

        public VisibleState(float brightness, bool collider)
        {
			this.brightness = brightness;
			this.collider = collider;
		}
	}
		
	private Int2					m_centerPos;			//center cell
	private int						m_visibleRange;		//number of cells visible
	private double					m_rangeSquare;	
	private Walls					m_walls;				//whether to show or hide impassable colliders
	private SpriteTile.ColliderCell m_colliderCell;
	private uint					m_colliderMask;		
	private VisibleDelegate			m_SetVisible;

    public void SetVisibleMap(
        SpriteTile.ColliderCell colliderCell,
        int range,
        Walls walls,
        uint colliderMask,
        VisibleDelegate SetVisible
    ) {
		m_centerPos = colliderCell.pos;
		m_visibleRange = range;
		// The half cell widens the circle so edge cells count. For range 4 this is 20.25, so a
		// cell at deltaX -2, distance 4 (radius 20) is inside, while deltaX -3, distance 4 (radius
		// 25) is outside.
		m_rangeSquare = (m_visibleRange + 0.5) * (m_visibleRange + 0.5);
		m_walls = walls;
		m_colliderCell = colliderCell;
		m_colliderMask = colliderMask;
		m_SetVisible = SetVisible;

		m_SetVisible(colliderCell, true);	//set center position to visible

		// Each diagonal direction is used twice, once in the cross terms xy and yx and once in the
		// direct terms xx and yy. This swaps the axes and covers both octants of that quadrant.
		CastOctant (1, 1, 0, 0, Int2.DOWN_LEFT.x, Int2.DOWN_LEFT.y, 0);
		CastOctant (1, 1, 0, Int2.DOWN_LEFT.x, 0, 0, Int2.DOWN_LEFT.y);
		CastOctant (1, 1, 0, 0, Int2.DOWN_RIGHT.x, Int2.DOWN_RIGHT.y, 0);
		CastOctant (1, 1, 0, Int2.DOWN_RIGHT.x, 0, 0, Int2.DOWN_RIGHT.y);
		CastOctant (1, 1, 0, 0, Int2.UP_RIGHT.x, Int2.UP_RIGHT.y, 0);
		CastOctant (1, 1, 0, Int2.UP_RIGHT.x, 0, 0, Int2.UP_RIGHT.y);
		CastOctant (1, 1, 0, 0, Int2.UP_LEFT.x, Int2.UP_LEFT.y, 0);
		CastOctant (1, 1, 0, Int2.UP_LEFT.x, 0, 0, Int2.UP_LEFT.y);
	}
		
	private void CastOctant(int distance, float start, float end, int xx, int xy, int yx, int yy) {		//recursive scan of legal positions starting at current distance
		float newStart = 0.0f;

		// An empty slope window means nothing in this octant slice can be seen, which ends the
		// recursion.
		if (start < end)
			return;

		// The distance advances row by row until the range is passed or a row ends on a blocking
		// cell. In that case the recursive call has already taken over the unblocked part.
		for (bool blocked = false; distance <= m_visibleRange && !blocked; distance++) {
			for (int deltaX = -distance; deltaX <= 0; deltaX++) {
				Int2 currentCorner;

				// Maps the octant-local offset (deltaX, -distance) into grid coordinates through
				// the transform passed for this octant.
				currentCorner.x = m_centerPos.x + deltaX * xx + -distance * xy;
				currentCorner.y = m_centerPos.y + deltaX * yx + -distance * yy;
			
				// Slopes of the cell's two far corners. For distance 2, deltaX -1: leftSlope =
				// -1.5 / -1.5 = 1 and rightSlope = -0.5 / -2.5 = 0.2.
				float leftSlope = (deltaX - 0.5f) / (-distance + 0.5f);
				float rightSlope = (deltaX + 0.5f) / (-distance - 0.5f);

                // A cell whose right slope lies beyond start is outside the window and is skipped.
                // Once a cell's left slope falls below end, the rest of the row is too, so the row
                // stops.
                if (start < rightSlope)
                {
                    continue;
                }
                else if (end > leftSlope)
                {
                    break;
                }
			
				// Squared distance from the center, compared against m_rangeSquare to keep the
				// visible area round.
				double radius = deltaX * deltaX + distance * distance;
				uint collide = m_colliderCell.GetCollider(currentCorner);
			
				// The previous cell blocked. Further blocking cells only move newStart past
				// themselves. The first open cell resumes the scan with start narrowed to
				// newStart. The range check is not applied in this branch.
				if (blocked) {
					if ((collide & m_colliderMask) != 0) {
				    	if (m_walls == Walls.SHOW) {
							m_SetVisible(m_colliderCell, true);
					    }
						newStart = rightSlope;
						continue;
					} else {
						m_SetVisible(m_colliderCell, true);
						blocked = false;
						start = newStart;
					}
				} else {
					// Cells outside the circle are neither reported nor allowed to start a shadow.
					if (radius <= m_rangeSquare) {
						if ((collide & m_colliderMask) != 0) {
				        	if (m_walls == Walls.SHOW) {
				            	m_SetVisible(m_colliderCell, true);
					        }
							blocked = true;
							// Recurses into the next row with the window limited to the part
							// before this wall. This row then continues, and later cells must lie
							// beyond rightSlope.
							CastOctant(distance + 1, start, leftSlope, xx, xy, yx, yy);
							newStart = rightSlope;
						} else {
							m_SetVisible(m_colliderCell, true);
						}
					}
				}
			}
		}
	}
}

}
