/*
 * Manages stash chests drawn as tiles in the tile map rather than as sprites. CreateInstance finds
 * which map layer, 1 or 2, holds the role's open tile at the location. The new stash swaps that
 * tile to the closed one, blocks its cell with door and stash colliders and joins the shared list.
 * SetPlunder later hands plunders to random stashes. HandleUsedAction opens the stash, plays a
 * sound from three shared sources, drops its plunder one cell in front and queues destruction,
 * which the next PieceUpdate makes ready.
 */
using UnityEngine;
using System.Collections.Generic;
using QuareVia;
using FunSound;
using SpriteTile;
using DraleLin;

namespace Dungeon
{
    /// <summary>
    /// Stash - An opened chest with the remains of a deceased adventurer
    /// </summary>
    /// 
    public class Stash : Decor
    {
        // Constants
        const double MENU_RANGE_SQUARE = (1.5 * 1.5);
        const int SOUNDS_MAX = 3;

        // Static Methods //

        public static void CreateInstance(RoleLocation location, RoleStash role)
        {
            if (s_stashContainer == null)
            {
                s_stashContainer = ContainerCache.ContainerPool.TakeFrom("Stashes");
                s_stashContainer.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.ACTIVE);

                s_stashSources = Master.instance.CreateSources(s_stashContainer.self, Master.Effect.DUNGEON, SOUNDS_MAX);
                s_stashSourceIndex = 0;
            }

            // Sized to the map's depth so GetMapCells can fill one cell per layer; only layers 1
            // and 2 are checked.
            TileMap.Cell[] cells = new TileMap.Cell[SpriteTile.Tile.tileLayer.mapDepth];
            int layer = -1;

            if (SpriteTile.Tile.GetMapCells(location.position.x, location.position.y, ref cells))
            {
                // The map is authored with the open tile, and a location where neither layer 1 nor
                // layer 2 holds it gets no stash.
                if (cells[1].tile == role.tileOpen)
                {
                    layer = 1;
                }
                else if (cells[2].tile == role.tileOpen)
                {
                    layer = 2;
                }
                else
                {
                    Debug.LogError("Stash on wrong tile: " + location.position + " != " + role.tileClosed);
                    return;
                }
            }

            Stash stash = new Stash();
            stash.InitializeStash(location, layer, role);
            stash.ListAdd();
        }

        public static void DestroyInstances()
        {
            // Drops, which stashes create when opened, are released along with the stashes.
            Drop.DestroyInstances();

            // Walks from the end so the loop stays valid if Release removes the stash from
            // s_stashes.
            for (int i = s_stashes.Count - 1; i >= 0; i--)
            {
                s_stashes[i].Release();
            }

            s_stashContainer = null;
            s_stashSources = null;
        }

        public static void SetPlunder(List<ScriptableObject> plunders)
        {
            // copy stashes list
            List<Stash> unassigned = new List<Stash>();
            foreach (Stash stash in s_stashes)
            {
                unassigned.Add(stash);
            }

            // assign plunders randomly to stashes
            for (int i = 0; i < plunders.Count; i++)
            {
                // More plunders than stashes stops early: with 3 stashes and 5 plunders, 3 are
                // placed and the log reads Only placed 3 of 5 plunders. Stashes left over keep a
                // null plunder.
                if (unassigned.Count < 1)
                {
                    Debug.LogWarning("Only placed " + i + " of " + plunders.Count + " plunders");
                    break;
                }

                // Integer Random.Range excludes the count, so any remaining stash can be picked.
                int u = Random.Range(0, unassigned.Count);
                Stash toAssign = unassigned[u];
                unassigned.RemoveAt(u);
                toAssign.m_plunder = Plunder.GetByData(plunders[i]);
            }
        }

        // Static Data

        static List<Stash> s_stashes = new List<Stash>();
        static ContainerCache s_stashContainer = null;
        static SoundSource[] s_stashSources = null;
        static int s_stashSourceIndex = 0;

        public static List<Stash> stashes
        {
            get { return s_stashes; }
        }

        // Constructor

        Stash() { } // use CreateInstance

        void InitializeStash(RoleLocation location, int layer, RoleStash role)
        {
            InitializeDecor("Stash" + location.position, location.position);

            // init media
            m_displayName = (!string.IsNullOrEmpty(role.display) ? role.display : "Stash");
            // The rotation picks the side the loot lands on: 270 is left, 180 up and 90 right. Any
            // other value is set to 0 with m_dir DOWN, so 45 becomes 0 and drops below.
            m_rotation = location.rotation;

            // dir to drop
            if (m_rotation == 270.0f)
            {
                m_dir = Int2.LEFT;
            }
            else if (m_rotation == 180.0f)
            {
                m_dir = Int2.UP;
            }
            else if (m_rotation == 90.0f)
            {
                m_dir = Int2.RIGHT;
            }
            else
            {
                m_rotation = 0.0f;
                m_dir = Int2.DOWN;
            }

            m_tileClosed = role.tileClosed;
            m_tileOpen = role.tileOpen;
            m_audio = role.audioClip;

            // init gameplay
            m_tileLayer = layer;
            m_plunder = null; // assigned post-creation at level start

            // offscreen
            SpriteTile.Tile.SetTile(m_mapPos, m_tileLayer, m_tileClosed, m_rotation);

            container.parent = s_stashContainer;
        }

        protected override void Release()
        {
            DisableTarget();

            base.Release();
        }

        protected override void ListAdd()
        {
            base.ListAdd();

            // Guarded by m_stashAdded so a repeat call only warns.
            if (!m_stashAdded)
            {
                // Door and stash collider bits block the stash cell from the moment it is
                // registered, and ListRemove clears the same bits.
                SpriteTile.Tile.SetCollider(mapPosition, SpriteTile.Tile.COLLIDER_DOOR | SpriteTile.Tile.COLLIDER_STASH, true);

                s_stashes.Add(this);
                m_stashAdded = true;

            }
            else
            {
                Debug.LogWarning("Stash not added: " + name);
            }
        }

        protected override void ListRemove()
        {
            if (m_stashAdded)
            {
                SpriteTile.Tile.SetCollider(mapPosition, SpriteTile.Tile.COLLIDER_DOOR | SpriteTile.Tile.COLLIDER_STASH, false);

                s_stashes.Remove(this);
                m_stashAdded = false;
            }
            else
            {
                Debug.LogWarning("Stash not removed: " + name);
            }

            base.ListRemove();
        }

        // Get/Set 

        public override string displayName
        {
            get { return m_displayName; }
        }

        // Piece

        public override bool PieceUpdate(Int2 showMin, Int2 showMax)
        {
            base.PieceUpdate(showMin, showMax);

            // Once HandleUsedAction has queued destruction, the next update makes it ready; the
            // result is false either way.
            if (destroyQueued)
            {
                ReadyDestruction();
                return false; // new pieces will added later
            }

            return false;
        }

        public override bool targetable
        {
            get { return true; }
        }
        public override Color targetColor
        {
            get { return Color.cyan; }
        }
        protected override bool render
        {
            get { return true; }
            set { }
        }

        public override void DisableTarget()
        {
            if (m_targetRing != null)
            {
                m_targetRing.Release();
                m_targetRing = null;
            }
        }

        public override bool EnableTarget()
        {
            // An opened stash has its destruction queued, so it can't be targeted again.
            if (destroyQueued || !InMenuRange(GameScene.instance.player.mapPosition))
            {
                DisableTarget();
                return false;
            }

            if (m_targetRing == null)
            {
                m_targetRing = new TargetRing(targetColor, renderParent);
            }
            else
            {
                m_targetRing.SetEnable(false);
            }
            return true;
        }

        public override bool IsUsable(Int2 userPos)
        {
            // True only after EnableTarget has built a ring, so EnableTarget must be called first.
            if (m_targetRing != null)
            {
                m_targetRing.SetEnable(true);
                return true;
            }

            Debug.LogError(this.name + " not interactive");
            return false;
        }

        /// <summary>
        /// Called from island core after isUsable encountered the first time in a turn
        /// Perform the "use" the player took after returning true from isUsable
        /// </summary>
        public override void HandleUsedAction()
        {
            // Guarded by destroyQueued so a stash opens only once.
            if (!destroyQueued)
            {
                QueueDestruction();

                // update map vis
                SpriteTile.Tile.SetTile(mapPosition, m_tileLayer, m_tileOpen, m_rotation);

                // update minimap
                GameScene.instance.miniMap.SetVisitedCell(mapPosition.x, mapPosition.y, GameScene.MINIMAP_FLOOR_COLOR);

                // play audio
                if (m_plunder is Key)
                {
                    // A key plunder plays the key drop sound instead of the stash's own clip.
                    SoundClip clip = GameScene.instance.GetSound(GameScene.Sounds.KEY_DROP);
                    s_stashSources[s_stashSourceIndex].Play(clip);
                }
                else
                {
                    s_stashSources[s_stashSourceIndex].Play(m_audio);
                }

                // The same round robin as doors uses over three sources: 0, 1, 2, then back to 0.
                if (++s_stashSourceIndex >= SOUNDS_MAX)
                {
                    s_stashSourceIndex = 0;
                }

                // drop loot
                if (!Drop.CreateInstance(mapPosition + m_dir, m_plunder))
                {
                    // Drop.CreateInstance returns false for a null plunder or when no tile at or
                    // around the front cell is free; the plunder is then forgotten, so
                    // CheckDropTutorials receives null.
                    m_plunder = null;
                }

                // hints
                GameScene.instance.CheckDropTutorials(m_plunder);

                // set menu as used
                GameScene.instance.PlayerActionTaken();
            }
            else
            {
                Debug.LogError(this.name + " already opened");
            }
        }

        // Others

        public bool InMenuRange(Int2 userPos)
        {
            return (userPos.SquareDistanceTo(mapPosition) <= MENU_RANGE_SQUARE);
        }

        // Private Data

        string m_displayName;

        /// <summary>
        /// Tile ids written at the stash cell on m_tileLayer: the closed tile at creation and the
        /// open tile when the stash is used.
        /// </summary>
        uint m_tileClosed;
        uint m_tileOpen;
        AudioClip m_audio;
        float m_rotation;

        int m_tileLayer;
        /// <summary>
        /// Offset from the stash cell to the cell where the loot drops.
        /// </summary>
        Int2 m_dir;

        Plunder m_plunder;
        TargetRing m_targetRing;
        bool m_stashAdded;
    }
}
