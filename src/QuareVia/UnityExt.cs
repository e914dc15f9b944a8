/*
 * Wraps text in a rich-text color tag as RRGGBBAA hex. Each 0–1 channel is scaled by 255,
 * truncated and clamped, so 0.5 gives 127, written as 7F.
 */
using UnityEngine;

namespace QuareVia
{
	public static class UnityExt
	{
		public static string ColorText(this string text, Color color)
		{
			return string.Format("<color=#{0}{1}{2}{3}>{4}</color>", UnitToHex(color.r), UnitToHex(color.g), UnitToHex(color.b), UnitToHex(color.a), text);
		}

		public static string UnitToHex(float unit)
		{
			int component = (int)(unit * 255);

			component = Mathf.Max(0, component);
			component = Mathf.Min(255, component);

			return component.ToString("X02");
		}
	}
}
