/*
 * Places dropped plunder items on free dungeon tiles as scaled sprites with an effect animation,
 * indexed both in a list and in a map from tile position to drop. CreateInstance takes a shared
 * container on first use and hands any plunder to DropPlunder. DropPlunder asks FindDropPosition
 * for the requested tile or a neighbour, tried in random order, that is unblocked, not under the
 * player and not already holding a drop. Pickup lets the player read a drop by position. QueueMove
 * and QueueRelease start a trail animation that AnimateAll advances each frame until the drop is
 * ready for destruction.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuareVia;
using FunSound;
using SpriteTile;
using DraleLin;

namespace Dungeon
{
    public class Drop : Piece
    {
        // Constants
        public const string DROP_LAYER = "Drop"; // above the floor, underneath adventurers
        public const int DROP_EFFECT_ORDER = 1;
        public const int DROP_PLUNDER_ORDER = 2;

        public const string DROP_TRAIL_LAYER = "Top";
        public const int DROP_TRAIL_ORDER = 10;
        public const float DROP_SIZE = 64.0f;

        /// <summary>
        /// Collider bits that stop a drop from landing on a tile; any overlap with a tile's
        /// colliders rejects that tile.
        /// </summary>
        const int DROP_BLOCKING_COLLIDERS = 8223;

		/// <summary>
		/// What is being placed: PLUNDER never accepts a tile that already holds a drop, while
		/// TREASURE accepts one whose drop has no plunder.
		/// </summary>
		private enum Content
		{
            TREASURE,
            PLUNDER
		}
        /// <summary>
        /// Result of a position search: nothing, a free tile written to freePos, or an existing
        /// drop written to treasureDrop.
        /// </summary>
        private enum Found
        {
            NONE,
            POSITION,
            DROP
        }

        // Static Methods

        public static bool CreateInstance(Int2 pos, Plunder plunder)
        {
            if (s_dropContainer == null)
            {
                s_dropContainer = ContainerCache.ContainerPool.TakeFrom("Drops");
                s_dropContainer.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.ACTIVE);
            }

            // plunders
            if (plunder != null)
            {
                // Returns whether a drop was made; a null plunder makes nothing and returns false.
                return Drop.DropPlunder(pos, plunder); // returns because start of character's inventory
            }
            return false;
        }

        public static void DestroyInstances()
        {
            for (int i = s_drops.Count - 1; i >= 0; i--)
            {
                s_drops[i].Release();
            }

            s_dropContainer = null;
        }

        static ContainerCache s_dropContainer;
        /// <summary>
        /// The eight neighbours searched around the target tile; the search starts at a random
        /// index and wraps around.
        /// </summary>
        static Int2[] s_searchPattern = { Int2.UP, Int2.DOWN, Int2.LEFT, Int2.RIGHT, Int2.UP_LEFT, Int2.DOWN_RIGHT, Int2.UP_RIGHT, Int2.DOWN_LEFT };
        static List<Drop> s_drops = new List<Drop>();
        /// <summary>
        /// Holds one drop per tile; ListAdd uses Dictionary.Add, which throws if the tile is
        /// already present, so positions must come from FindDropPosition.
        /// </summary>
        static Dictionary<Int2, Drop> s_dropPositions = new Dictionary<Int2, Drop>();

        // player pickup call when within menu range
        public static Drop Pickup(Int2 pos)
        {
            // Returns the drop only if it carries plunder and isn't already queued for
            // destruction; the drop stays where it is, and the caller decides what to do with it.
            if (s_dropPositions.ContainsKey(pos))
            {
                Drop drop = s_dropPositions[pos];
                if ((drop != null) && (drop.plunder != null) && !drop.destroyQueued)
                {
                    (GameScene.instance).RefreshPlunder(drop.plunder);
                    (GameScene.instance).miniMap.SetVisitedCell(pos.x, pos.y, GameScene.MINIMAP_FLOOR_COLOR);

                    return drop;
                }
            }

            return null;
        }

        public static void AnimateAll()
        {
            foreach (Drop drop in s_drops)
            {
                drop.Animate();
            }
        }

        // Helpers

        static bool DropPlunder(Int2 pos, Plunder plunder)
        {
            Int2 freePos = Int2.ZERO;
            Drop treasureDrop = null;

            // With PLUNDER content only a free tile counts, so an existing drop is never reused
            // for plunder.
            if (FindDropPosition(pos, Content.PLUNDER, ref freePos, ref treasureDrop) == Found.POSITION)
            {
                treasureDrop = new Drop();
                treasureDrop.InitializeDrop(freePos, plunder);
                treasureDrop.ListAdd();

                return true;
            }
            Debug.LogWarning("Could not drop plunder: " + plunder.name);
            return false;
        }

        static Found FindDropPosition(Int2 pos, Content content, ref Int2 freePos, ref Drop treasureDrop)
        {
            Int2 playerPos = GameScene.instance.player.mapPosition;

            // The requested tile is tried first unless the player stands on it; if that fails, the
            // neighbours are tried.
            if (pos != playerPos) // best position
            {
                Found found = CheckDropPosition(pos, content, ref freePos, ref treasureDrop);
                if (found != Found.NONE)
                {
                    return found;
                }
            }

            int searchMax = s_searchPattern.Length;
            // Integer Random.Range excludes the upper bound, so the start is 0 to 7. With a start
            // of 5 the loop tests indices 5, 6, 7, 0, 1, 2, 3, 4 and stops on returning to 5.
            int searchStart = UnityEngine.Random.Range(0, searchMax);
            int searchIndex = searchStart;

            do
            {
                Int2 testPos = pos + s_searchPattern[searchIndex];

                if (testPos != playerPos) // don't place on player
                {
                    if ((SpriteTile.Tile.GetColliders(testPos) & DROP_BLOCKING_COLLIDERS) == 0)
                    {
                        if (!s_dropPositions.ContainsKey(testPos))
                        {
                            freePos = testPos;
                            return Found.POSITION;
                        }

                        // found with treasure, return or keep search
                        Drop test = s_dropPositions[testPos];
                        // A tile holding a drop is passed over unless that drop has no plunder and
                        // the content isn't plunder.
                        if ((test.m_plunder == null) && (content != Content.PLUNDER))
                        {
                            treasureDrop = test;
                            return Found.DROP;
                        }
                    }
                }

                if (++searchIndex >= searchMax)
                {
                    searchIndex = 0;
                }

            } while (searchIndex != searchStart);

            return Found.NONE;
        }

        /// <summary>
        /// Applies the same tests as the neighbour loop to the requested tile alone; the caller has
        /// already checked it against the player's position.
        /// </summary>
        static Found CheckDropPosition(Int2 pos, Content content, ref Int2 freePos, ref Drop treasureDrop)
        {
            if ((SpriteTile.Tile.GetColliders(pos) & DROP_BLOCKING_COLLIDERS) == 0)
            {
                if (!s_dropPositions.ContainsKey(pos))
                {
                    freePos = pos;
                    return Found.POSITION;
                }

                // found with treasure, return or keep search
                Drop test = s_dropPositions[pos];
                if ((test.m_plunder == null) && (content != Content.PLUNDER))
                {
                    treasureDrop = test;
                    return Found.DROP;
                }
            }

            return Found.NONE;
        }

        // Constructor

        protected Drop() { } // virtual class, protecting constructor

        protected void InitializeDrop(Int2 pos, Plunder plunder)
        {
            InitializePiece("Drop<" + pos.x + ", " + pos.y + ">", pos);

            // media
            m_plunder = plunder;

            // media
            if (m_plunder != null)
            {
                m_plunderEffect = EffectAnim.Create(Int2.ZERO, GameScene.instance.dropEffect, DROP_LAYER, DROP_EFFECT_ORDER, renderParent.self.transform);

                m_plunderSprite = m_plunder.CreateSprite(renderParent);
                if (m_plunderSprite != null)
                {
                    Vector3 scale = Vector3.one;
                    if (m_plunderSprite.sprite != null)
                    {
                        if (m_plunderSprite.sprite.rect.width > 0.0f)
                        {
                            // Scales the sprite so its width matches DROP_SIZE: a rect 128 wide
                            // gives 64 / 128 = 0.5 on every axis, and a zero width keeps the scale
                            // at one and avoids dividing by zero.
                            float ratio = DROP_SIZE / m_plunderSprite.sprite.rect.width;
                            scale = new Vector3(ratio, ratio, ratio);
                        }
                    }

                    m_plunderSprite.Set(Vector3.zero, Vector3.zero, scale, BoolActive.ACTIVE);
                }
                else
                {
                    Debug.LogError("Drop plunder sprite null: " + m_plunder.name);
                }

                // Refreshes the scene's plunder state and marks the tile with the drop colour on
                // the minimap.
                GameScene.instance.RefreshPlunder(m_plunder);
                (GameScene.instance).miniMap.SetVisitedCell(pos.x, pos.y, GameScene.MINIMAP_DROP_COLOR);
            }

            container.parent = s_dropContainer;
        }

        protected override void Release()
        {
            m_plunder = null;

            if (m_plunderEffect != null)
            {
                EffectAnim.Release(ref m_plunderEffect);
            }

            m_plunderSprite = null;

            base.Release();
        }

        protected override void ListAdd()
        {
            base.ListAdd();

            // Guarded by m_dropAdded so a repeat call only warns, instead of throwing on the
            // duplicate dictionary key.
            if (!m_dropAdded)
            {
                s_dropPositions.Add(mapPosition, this);
                s_drops.Add(this);

                m_dropAdded = true;
            }
            else
            {
                Debug.LogWarning("Drop not added: " + name);
            }
        }

        protected override void ListRemove()
        {
            if (m_dropAdded)
            {
                s_drops.Remove(this);
                // Removes by mapPosition, so the drop's map position must match the one it had at
                // ListAdd.
                s_dropPositions.Remove(mapPosition);

                m_dropAdded = false;
            }
            else
            {
                Debug.LogWarning("Drop not removed: " + name);
            }

            base.ListRemove();
        }

        // Get/Set 

        public Plunder plunder
        {
            get { return m_plunder; }
        }

        public override string displayName
        {
            get
            {
                // Reads through the plunder, so it needs a non-null m_plunder; every drop made
                // through CreateInstance has one until Release.
                return m_plunder.slotInterface.slotDisplayName;
            }
        }

        public override bool InitializeUpdate(Character target)
        {
            return false;
        }

        void Animate()
        {
            // Moves only after destruction is queued and before it is ready, so queued points take
            // effect once QueueRelease is called.
            if (!destroyReady && destroyQueued)
            {
                if (m_moves.Count > 0)
                {
                    // Scaling time by 4 makes each leg take a quarter second. Vector3.Lerp clamps
                    // the factor to 1, so currentPos lands exactly on the target and the equality
                    // test below succeeds.
                    m_moveTime += (Time.deltaTime * 4.0f);

                    Vector3 cameraPos = GameScene.instance.cameraPos; cameraPos.z = 0.0f;
                    Vector3 currentPos = Vector3.Lerp(m_moveStartPos, m_moves[0], m_moveTime);
                    // The lerp runs in camera-relative space, and the camera position, flattened
                    // to z 0, is added back each frame so the trail follows the view.
                    container.position = currentPos + cameraPos;

                    if (currentPos == m_moves[0])
                    {
                        m_moves.RemoveAt(0);
                        // After the last point the time isn't reset; the next frame finds the list
                        // empty and readies destruction.
                        if (m_moves.Count > 0)
                        {
                            m_moveTime = 0.0f;
                            m_moveStartPos = currentPos;
                        }
                    }
                }
                else
                {
                    ReadyDestruction();
                }
            }
        }

        public void QueueMove(Vector3 pos)
        {
            // The first call sets up the trail: it starts at the camera-relative origin and moves
            // the effect and sprite to the top layer so the trail draws over the scene.
            if (m_moves == null)
            {
                m_moves = new List<Vector3>();
                m_moveTime = 0.0f;

                m_moveStartPos = Vector3.zero;

                m_plunderEffect.SetOrder(DROP_TRAIL_LAYER, 0);

                m_plunderSprite.layer = DROP_TRAIL_LAYER;
                m_plunderSprite.order = DROP_TRAIL_ORDER;
            }

            m_moves.Add(pos);
        }

        public void QueueRelease()
        {
            // Queueing destruction is what lets Animate run the queued moves and then ready the
            // drop.
            QueueDestruction();
        }

        // Data Members

        Plunder m_plunder;
        EffectAnim m_plunderEffect;
        SpriteCache m_plunderSprite;

        List<Vector3> m_moves;
        float m_moveTime;
        Vector3 m_moveStartPos;

        bool m_dropAdded;
    }
}
