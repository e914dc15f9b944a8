/*
 * Base class for map objects that keeps three static registries: all added pieces, those inside
 * the shown area, and those activated by map visibility. InitializePiece takes a pooled container
 * at the map position plus a child render container, and Release returns both. On each call,
 * UpdateAll runs PieceUpdate on every piece except the player; by default this toggles the shown
 * state and rendering from the area bounds. UpdateAll also releases pieces whose destruction has
 * been both queued and readied once their update reports it is done. SetMapVisibility activates a
 * piece on its first SHOW and reports later visibility changes to subclasses.
 */
using UnityEngine;
using System.Collections.Generic;

using BoolActive = QuareVia.BoolActive;
using BoolVisible = QuareVia.BoolVisible;
using CameraFollow = QuareVia.CameraFollow;
using ContainerCache = QuareVia.ContainerCache;
using Int2 = QuareVia.Int2;

namespace Dungeon
{
	public abstract class Piece : Thing
	{
		/// <summary>
		/// s_pieces holds every added piece; s_showPieces and s_activePieces are subsets kept in
		/// step by m_shown and m_activated, and ListRemove takes a piece out of all three.
		/// </summary>
		static List<Piece> s_pieces = new List<Piece>();
		static List<Piece> s_showPieces = new List<Piece>();
		static List<Piece> s_activePieces = new List<Piece>();

		protected Int2 m_mapPos;
		private ContainerCache m_container;
		private ContainerCache m_renderParent;
		private bool m_shown;
		private bool m_activated;
		private bool m_visibleOnMap;
		private bool m_pieceAdded;
		private bool m_destroyQueued;
		private bool m_destroyReady;

		//--------
		// PUBLIC
		//--------

		public virtual bool visibleOnMap { get { return m_visibleOnMap; } }

		public virtual bool targetable { get { return false; } }
		public virtual float targetRadius { get { return 0.0f; } }
		public virtual Color targetColor { get { return Color.green; } }

		public virtual bool assaultable { get { return false; } }
		public virtual bool attacker { get { return false; } }
		public static List<Piece> shownPieces { get { return s_showPieces; } }
		public static List<Piece> activePieces { get { return s_activePieces; } }
		/// <summary>
		/// True from InitializePiece until Release, since the container is set only in that span.
		/// </summary>
		public bool initialized { get { return (m_container != null); } }
		public Int2 mapPosition { get { return m_mapPos; } }
		public bool destroyQueued { get { return m_destroyQueued; } }
		public bool destroyReady { get { return m_destroyReady; } }
		public abstract string displayName { get; }
		//-------------
		// ATTRIBUTES
		//-------------

		protected virtual bool render { get { return m_renderParent.active; } set { m_renderParent.active = value; } }
		protected ContainerCache container { get { return m_container; } }
		protected ContainerCache renderParent { get { return m_renderParent; } }
		protected bool shown { get { return m_shown; } }
		protected bool activated { get { return m_activated; } }

		public virtual bool isUpdating { get { return false; } }

		//--------
		// PIECES
		//--------


		protected void InitializePiece(string name, Int2 pos)
		{
			InitializeThing(name);

			m_mapPos = pos;

			m_container = ContainerCache.ContainerPool.TakeFrom(name);
			m_container.Set(m_mapPos.ToVector3(), Vector3.zero, Vector3.one, BoolActive.ACTIVE);

			// Render container is parented to m_container, so it follows the piece; Release frees
			// it before its parent.
			m_renderParent = ContainerCache.ContainerPool.TakeFrom("Render", m_container);
			m_renderParent.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.ACTIVE);
		}

		protected override void Release()
		{
			m_renderParent.Release();
			m_renderParent = null;

			m_container.Release();
			m_container = null;

			base.Release();
		}

		protected override void ListAdd()
		{
			base.ListAdd();

			// The flag keeps a piece from being added twice; a second add only logs a warning.
			if (!m_pieceAdded)
			{
				s_pieces.Add(this);
				m_pieceAdded = true;
			}
			else
			{
				Debug.LogWarning("Piece not added: " + name);
			}
		}

		protected override void ListRemove()
		{
			if (m_pieceAdded)
			{
				s_pieces.Remove(this);
				if (m_shown)
				{
					s_showPieces.Remove(this);
					m_shown = false;
				}
				if (m_activated)
				{
					s_activePieces.Remove(this);
					m_activated = false;
				}
				m_pieceAdded = false;
			}
			else
			{
				Debug.LogWarning("Piece not removed: " + name);
			}

			base.ListRemove();
		}

		// VIRTUAL
		//--------

		public virtual void SetParent(Int2 pos, ContainerCache parent)
		{
			m_mapPos = pos;

			m_container.parent = parent;
			m_container.Set(m_mapPos.ToVector3(), Vector3.zero, Vector3.one, BoolActive.ACTIVE);
		}

		// REQUIRED
		//---------

		public virtual bool InitializeUpdate(Character target)
		{
			return false;
		}

		// RETURN: FALSE WHEN ANIM IS DONE
		public virtual bool PieceUpdate(Int2 showMin, Int2 showMax)
		{
			bool show = CheckShown(showMin, showMax);
			SetShown(show);

			return false;
		}

		public static void InitializeShown(Int2 activeMin, Int2 activeMax)
		{
			for (int i = 0; i < s_pieces.Count; ++i)
			{
				Piece piece = s_pieces[i];
				bool show = piece.CheckShown(activeMin, activeMax);
				piece.SetShown(show);
			}
		}

		/// <summary>
		/// The out counts are the pieces whose PieceUpdate still reported animation, and the pieces
		/// released.
		/// </summary>
		public static void UpdateAll(Piece player, Int2 activeMin, Int2 activeMax, out int updating, out int destroyed)
		{
			updating = 0;
			destroyed = 0;

			int i = 0;
			while (i < s_pieces.Count)
			{
				Piece piece = s_pieces[i];
				// The player is skipped entirely, so this loop neither updates nor releases it.
				if (piece == player)
				{
					++i;
				}
				else if (piece.PieceUpdate(activeMin, activeMax))
				{
					++updating;
					++i;
				}
				else if (piece.m_destroyQueued && piece.m_destroyReady)
				{
					// The index is not advanced: if Release takes the piece out of s_pieces, the
					// next piece shifts into slot i; otherwise this piece would be checked again.
					// Release happens only after PieceUpdate returns false and both destruction
					// flags are set.
					piece.Release();
					++destroyed;
				}
				else
				{
					++i;
				}
			}
		}

		// MAYBE OVERRIDE
		//---------------

		public virtual void DisableTarget()
		{
			// DO NOTHING
		}

		public virtual bool EnableTarget()
		{
			return false;
		}

		// POSSIBLE OVERRIDE
		//------------------

		// PIECE HAS ATTRIBUTES TO DETERMINE INTERACTION WITH INVENTORY
		public virtual Attributes GetAttributes()
		{
			return null;
		}

		// PIECE CONSUMES THIS WHEN USED INVENTORY
		public virtual bool IsUsable(Int2 userPos)
		{
			Debug.LogError(name + " defaults to not usable");
			return false;
		}

		// PIECE HAS BEEN ASSAULTED
		public virtual void HandleAssaultAction(Piece target, AssaultInterface assault)
		{
			Debug.LogWarning("Unhandled assault on: " + name);
		}

		// PIECE HAS BEEN USED
		public virtual void HandleUsedAction()
		{
			Debug.LogWarning("Unhandled use of: " + name);
		}

		// SHARED FUNCTIONALITY
		//---------------------

		public void SetFollowCamera(CameraFollow follow)
		{
			if (follow != null)
			{
				follow.target = container.self.transform;
				follow.ForceUpdate();
			}
			else
			{
				Debug.LogError("Follow camera null");
			}
		}

		public virtual void SetMapVisibility(BoolVisible visible)
		{
			// The first SHOW adds the piece to the active list and turns rendering on, and a HIDE
			// before that returns early. Once activated, the piece stays active until ListRemove,
			// and later calls only track visibility.
			if (visible == BoolVisible.SHOW && !m_activated)
			{
				s_activePieces.Add(this);
				m_activated = true;
				render = true;
			}
			else if (!m_activated)
			{
				return;
			}

			bool wasVisible = m_visibleOnMap;
			m_visibleOnMap = (visible == BoolVisible.SHOW);

			// MapVisibilityChanged fires only on a real change, so repeated SHOW or HIDE calls do
			// nothing more.
			if (!wasVisible && m_visibleOnMap)
				MapVisibilityChanged(BoolVisible.SHOW);
			else if (wasVisible && !m_visibleOnMap)
				MapVisibilityChanged(BoolVisible.HIDE);
		}

		protected virtual void SetShown(bool show)
		{
			if (show && !m_shown)
			{
				s_showPieces.Add(this);
				m_shown = true;
			}
			else if (!show && m_shown)
			{
				s_showPieces.Remove(this);
				m_shown = false;
			}

			// Rendering is set on every call, even when the shown state is unchanged.
			render = show;
		}

		protected virtual void MapVisibilityChanged(BoolVisible visible)
		{
			// DO NOTHING
		}

		protected virtual bool QueueDestruction()
		{
			// Destruction runs in order: QueueDestruction, then ReadyDestruction, then release by
			// UpdateAll. Returns true only for the first queue request.
			if (m_destroyReady)
				Debug.LogError("QueueDestruction piece already set to destruct");
			else if (m_destroyQueued)
				Debug.LogWarning("QueueDestruction piece already queued to destruct");
			else
			{
				m_destroyQueued = true;
				return true;
			}
			return false;
		}

		protected virtual void ReadyDestruction()
		{
			if (m_destroyReady)
				Debug.LogError("ReadyDestruction piece already set to destruct");
			else if (!m_destroyQueued)
				Debug.LogWarning("ReadyDestruction piece not queued to destruct");
			else
				m_destroyReady = true;
		}

		private bool CheckShown(Int2 showMin, Int2 showMax)
		{
			// Bounds are inclusive: with min (0,0) and max (10,10), a piece at (10,5) is shown and
			// one at (11,5) is not.
			return (m_mapPos.x >= showMin.x && m_mapPos.x <= showMax.x && m_mapPos.y >= showMin.y && m_mapPos.y <= showMax.y);
		}
	}
}
