/*
 * Rounds half away from zero, so 2.5 gives 3 and -2.5 gives -3.
 */
using UnityEngine;

namespace QuareVia
{
	public class MathExt
	{
		public static float RoundSimple(float value)
		{
			return (int)(value + (value >= 0 ? 0.5 : -0.5));
		}

		public static int RoundSimpleInt(float value)
		{
			return (int)RoundSimple(value);
		}
	}
}
