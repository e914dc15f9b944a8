/*
 * Target highlight made of two pooled copies of the master target sprite under a piece's render
 * container, one on the floor layer and one high in the item layer, tinted with a given color. It
 * starts dimmed. SetEnable switches its brightness, and Release returns the sprites to the pool,
 * after which SetEnable has no effect.
 */
using UnityEngine;

using ContainerCache = QuareVia.ContainerCache;
using SpriteCache = QuareVia.SpriteCache;

namespace Dungeon
{
	// SINGLE USE ONLY
	public class TargetRing
	{
		 // target glow lowerlayer
		private const string TARGET_LOWER_LAYER = "Floor";
		private const int TARGET_LOWER_ORDER = 1;

		// target glow upperlayer
		private const string TARGET_UPPER_LAYER = "Item";
		private const int TARGET_UPPER_ORDER = 1000;

		/// <summary>
		/// Only the RGB of this color is used; SetEnable replaces its alpha.
		/// </summary>
		private Color m_color;
		private SpriteCache m_lowerSprite;
		private SpriteCache m_upperSprite;

		/// <summary>
		/// A pool miss in TakeFrom leaves that sprite null; Release and SetEnable skip it.
		/// </summary>
		public TargetRing(Color color, ContainerCache renderParent)
		{
			m_color = color;

			m_lowerSprite = SpriteCache.SpritePool.TakeFrom("TargetLo", renderParent);
			if (m_lowerSprite != null)
			{
				m_lowerSprite.Set(Master.instance.targetSprite, SpriteTile.Tile.defaultMaterial, Color.white, TARGET_LOWER_LAYER, TARGET_LOWER_ORDER);
				m_lowerSprite.Set(Vector3.zero, Vector3.zero, Vector3.one,QuareVia.BoolActive.ACTIVE);
			}

			m_upperSprite = SpriteCache.SpritePool.TakeFrom("TargetHi", renderParent);
			if (m_upperSprite != null)
			{
				m_upperSprite.Set(Master.instance.targetSprite, SpriteTile.Tile.defaultMaterial, Color.white, TARGET_UPPER_LAYER, TARGET_UPPER_ORDER);
				m_upperSprite.Set(Vector3.zero, Vector3.zero, Vector3.one, QuareVia.BoolActive.ACTIVE);
			}

			SetEnable(false);
		}
		
		public void Release()
		{
			if (m_lowerSprite != null)
			{
				m_lowerSprite.Release();
				m_lowerSprite = null;
			}

			if (m_upperSprite != null)
			{
				m_upperSprite.Release();
				m_upperSprite = null;
			}
		}

		public void SetEnable(bool enable)
		{
			Color color = m_color;
			// Enabled gives an alpha of 0.5 and disabled 0.25, so an idle ring stays faintly
			// visible.
			color.a = (enable ? 0.5f : 0.25f);
			if (m_lowerSprite != null)
			{
				m_lowerSprite.color = color;
			}
			if (m_upperSprite != null)
			{
				m_upperSprite.color = color;
			}
		}
	}
}
