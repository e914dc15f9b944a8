/*
 * An integer 2D grid coordinate with Unity vector conversions, value equality, arithmetic
 * operators and grid distance and direction helpers. Every float conversion casts to int, which
 * truncates toward zero.
 */
using UnityEngine;

namespace QuareVia
{
	public struct Int2
	{
		/// <summary>
		/// Cost of one diagonal step in PathDistanceTo, where a straight step costs 1.
		/// </summary>
		public const float DISTANCE_DIAGONAL = 1.4f;

		public int x;
		public int y;
		
		/// <summary>
		/// The properties return these by value, so a caller gets a copy and cannot change the
		/// shared constants.
		/// </summary>
		private static Int2 s_zero = new Int2(0, 0);
		private static Int2 s_one = new Int2(1, 1);

		private static Int2 s_up = new Int2(0, 1);
		private static Int2 s_down = new Int2(0, -1);
		private static Int2 s_left = new Int2(-1, 0);
		private static Int2 s_right = new Int2(1, 0);
		private static Int2 s_upLeft = new Int2(-1, 1);
		private static Int2 s_upRight = new Int2(1, 1);
		private static Int2 s_downLeft = new Int2(-1, -1);
		private static Int2 s_downRight = new Int2(1, -1);

		public static Int2 ZERO { get { return s_zero; } }
		public static Int2 ONE { get { return s_one; } }

		public static Int2 UP { get { return s_up; } }
		public static Int2 DOWN { get { return s_down; } }
		public static Int2 LEFT { get { return s_left; } }
		public static Int2 RIGHT { get { return s_right; } }
		public static Int2 UP_LEFT { get { return s_upLeft; } }
		public static Int2 UP_RIGHT { get { return s_upRight; } }
		public static Int2 DOWN_LEFT { get { return s_downLeft; } }
		public static Int2 DOWN_RIGHT { get { return s_downRight; } }
		
		
		public Int2(int x, int y) { this.x = x; this.y = y; }
		/// <summary>
		/// The cast truncates toward zero, so (1.9, -1.9) becomes (1, -1).
		/// </summary>
		public Int2(Vector2 v) { this.x = (int)v.x; this.y = (int)v.y; }
		
		public static Int2 FromFloats(float x, float y)
		{
			return new Int2((int)x, (int)y);
		}
		
		public static Int2 FromVector2(Vector2 v)
		{
			return FromFloats(v.x, v.y);
		}
		
		public static Int2 FromVector3(Vector3 v)
		{
			return FromFloats(v.x, v.y);
		}

        public override bool Equals(object obj)
        {
			if (obj == null || this.GetType() != obj.GetType())
			{
				return false;
			}
			Int2 objInt2 = (Int2)obj;
            return x == objInt2.x && y == objInt2.y;
        }
		
		public override string ToString()
		{
			return "("+x+", "+y+")";
		}

        public override int GetHashCode()
        {
            // Equal values give equal hashes; swapped pairs such as (1,2) and (2,1) share a hash.
            return x ^ y;
        }
		
		public Vector2 ToVector2()
		{
			return new Vector2(x, y);
		}
		
		public Vector3 ToVector3(float z = 0)
		{
			return new Vector3(x, y, z);
		}

		/// <summary>
		/// Grid path length allowing diagonal moves: steps along the shorter axis cost 1.4 each and
		/// the remainder costs 1. For example, (0,0) to (3,1) gives 1*1.4 + (3-1) = 3.4.
		/// </summary>
		public float PathDistanceTo(Int2 to)
		{
			int xDist = Mathf.Abs(to.x - x);
			int yDist = Mathf.Abs(to.y - y);

			if (xDist >= yDist)
			{
				return ((float)yDist)*DISTANCE_DIAGONAL + xDist-yDist;
			}
			else
			{
				return ((float)xDist)*DISTANCE_DIAGONAL + yDist-xDist;
			}
		}
		
		public float DistanceTo(Int2 to)
		{
			float xDist = to.x - x;
			float yDist = to.y - y;
			return Mathf.Sqrt(xDist*xDist + yDist*yDist);
		}
		
		/// <summary>
		/// Squares in double rather than int, so a difference of 50000 does not overflow when
		/// squared.
		/// </summary>
		public double SquareDistanceTo(Int2 to)
		{
			double xDist = to.x - x;
			double yDist = to.y - y;
			return xDist*xDist + yDist*yDist;
		}
		
		/// <summary>
		/// Snaps the offset to one of eight unit directions. An axis wins when the other axis is at
		/// most half of it (integer division); otherwise the result is diagonal, and signs are
		/// applied afterward. For example, (5,2) gives RIGHT because 2 &lt;= 5/2, (3,2) gives
		/// UP_RIGHT, and the same point gives UP.
		/// </summary>
		public Int2 DirectionTo(Int2 to)
		{
			int dirX = to.x - x;
			int absDirX = dirX < 0 ? -dirX : dirX;
			
			int dirY = to.y - y;
			int absDirY = dirY < 0 ? -dirY : dirY;
			
			Int2 direction;
			
			if (absDirX <= absDirY/2)
			{
				direction = UP;
			}
			else if (absDirY <= absDirX/2)
			{
				direction = RIGHT;
			}
			else
			{
				direction = UP_RIGHT;
			}
			
			// direction is a copy of the static value, so flipping its sign leaves UP and the
			// other constants unchanged.
			if (dirX < 0)
			{
				direction.x = -direction.x;
			}
			if (dirY < 0)
			{
				direction.y = -direction.y;
			}
			
			return direction;
		}
		
		public static Int2 operator- (Int2 obj)
		{
			return new Int2(-obj.x, -obj.y);
		}
		
		public static Int2 operator+ (Int2 objA, Int2 objB)
		{
			return new Int2(objA.x+objB.x, objA.y+objB.y);
		}
		
		public static Int2 operator- (Int2 objA, Int2 objB)
		{
			return new Int2(objA.x-objB.x, objA.y-objB.y);
		}
		
		public static Int2 operator* (Int2 objA, int objB)
		{
			return new Int2(objA.x*objB, objA.y*objB);
		}
		
		public static Int2 operator/ (Int2 objA, int objB)
		{
			// Integer division truncates toward zero, so (7,-7)/2 is (3,-3), and a zero divisor
			// throws DivideByZeroException.
			return new Int2(objA.x/objB, objA.y/objB);
		}
		
		public static bool operator== (Int2 objA, Int2 objB)
		{
			return objA.x == objB.x && objA.y == objB.y;
		}
		
		public static bool operator!= (Int2 objA, Int2 objB)
		{
			return objA.x != objB.x || objA.y != objB.y;
		}
	}
}
