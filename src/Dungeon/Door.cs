/*
 * Builds dungeon doors from a location and a door role, drawing one or two pooled leaf sprites
 * under a shared container and blocking the tile colliders they cover while the door is closed.
 * CreateInstance lazily makes that container and three sound sources shared by all doors, then
 * initializes the door and registers it through ListAdd. EnableTarget gives the player a target
 * ring when close enough, and IsUsable then shows it. HandleUsedAction swings the leaves open,
 * clears the colliders, marks the minimap and plays a sound. DestroyInstances releases every door
 * and drops the shared container and sources.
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
    /// Door - Non-player non-monster "Pieces" of the game world scene
    /// </summary>
    /// 
    public class Door : Decor
    {
        // Constants
        const string DOOR_LAYER = "Torch"; // a little in front of walls and wall decor
        const int DOOR_ORDER = 1;

        /// <summary>
        /// Kept squared to match SquareDistanceTo in InMenuRange, so a range of 2.5 cells becomes
        /// 6.25.
        /// </summary>
        const double MENU_RANGE_SQUARE = (2.5 * 2.5);

        const float HINGE_GAP_OFFSET = 0.0f;
        /// <summary>
        /// Distance of each leaf from the door's centre across the door line; the distance along
        /// the line comes from hingeOffset in InitializeDoor.
        /// </summary>
        const float HINGE_HINGE_OFFSET = 0.25f;

        /// <summary>
        /// Number of shared sound sources; door sounds rotate through them, so up to three can play
        /// at once.
        /// </summary>
        const int SOUNDS_MAX = 3;

        // Static Methods //

        public static void CreateInstance(RoleLocation location, RoleDoor role)
        {
            // The container and sound sources are made only for the first door after startup or
            // after DestroyInstances, and every later door reuses them.
            if (s_doorContainer == null)
            {
                s_doorContainer = ContainerCache.ContainerPool.TakeFrom("Doors");
                s_doorContainer.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.ACTIVE);

                s_doorSources = Master.instance.CreateSources(s_doorContainer.self, Master.Effect.DUNGEON, SOUNDS_MAX);
                s_doorSourceIndex = 0;
            }

            Door door = new Door();
            door.InitializeDoor(location, role);
            door.ListAdd();
        }

        public static void DestroyInstances()
        {
            // Walks from the end so the loop stays valid if a door's Release removes it from
            // s_doors.
            for (int i = s_doors.Count - 1; i >= 0; i--)
            {
                s_doors[i].Release();
            }

            // Cleared so the next CreateInstance takes a new container and new sources.
            s_doorContainer = null;
            s_doorSources = null;
        }

        // Constructor

        Door() { } // use CreateInstance

        void InitializeDoor(RoleLocation location, RoleDoor role)
        {
            InitializeDecor("Door" + location.position, location.position);

            // Every door starts closed, and ListAdd reads this to decide whether to block
            // colliders.
            m_closed = true;
            m_audio = role.audioClip;

            Vector3 posL = Vector3.zero;
            Vector3 posR = Vector3.zero;
            Vector3 angL;
            Vector3 angR;
            
            // Each leaf sits hingeOffset from the centre along the door line. For a door at
            // rotation 180, a double door puts the left leaf at x 2 and the right at x -2, a
            // single door uses 1 and -1, and y is 0.25 for both.
            float hingeOffset = ((role.left && role.right) ? 2.0f : 1.0f); // double door hinge is 2 (else 1)

            // Rotations are matched exactly, so any value other than 270, 180 or 90 falls to the
            // last branch.
            if (location.rotation == 270.0f) // vertical hinge on left
            {
                posL.x = -HINGE_HINGE_OFFSET; posL.y = (0.0f + hingeOffset); // L
                angL.x = 0.0f; angL.y = 180.0f; angL.z = 270.0f;

                posR.x = -HINGE_HINGE_OFFSET; posR.y = (0.0f - hingeOffset); // R
                angR.x = 0.0f; angR.y = 0.0f; angR.z = 90.0f;

                // m_dir is the direction of the door line, used to widen the collider span of a
                // double door to the cells on either side of the centre.
                m_dir = Int2.UP;
            }
            else if (location.rotation == 180.0f) // horizontal hinge on top
            {
                posL.x = (0.0f + hingeOffset); posL.y = HINGE_HINGE_OFFSET; // L
                angL.x = 0.0f; angL.y = 180.0f; angL.z = 0.0f;

                posR.x = (0.0f - hingeOffset); posR.y = HINGE_HINGE_OFFSET; // R
                angR.x = 0.0f; angR.y = 0.0f; angR.z = 0.0f;

                m_dir = Int2.RIGHT;
            }
            else if (location.rotation == 90.0f) // vertical hinge on right
            {
                posL.x = HINGE_HINGE_OFFSET; posL.y = (-0.0f - hingeOffset); // L
                angL.x = 0.0f; angL.y = 180.0f; angL.z = 90.0f;

                posR.x = HINGE_HINGE_OFFSET; posR.y = (-0.0f + hingeOffset); // R
                angR.x = 0.0f; angR.y = 0.0f; angR.z = 270.0f;

                m_dir = Int2.UP;
            }
            else // horizontal hinge on bottom
            {
                posL.x = (-0.0f - hingeOffset); posL.y = -HINGE_HINGE_OFFSET; // L
                angL.x = 0.0f; angL.y = 180.0f; angL.z = 180.0f;

                posR.x = (-0.0f + hingeOffset); posR.y = -HINGE_HINGE_OFFSET; // R
                angR.x = 0.0f; angR.y = 0.0f; angR.z = 180.0f;

                m_dir = Int2.RIGHT;
            }

            // Only the sides the role asks for get a sprite, so a single door leaves the other
            // SpriteCache null; ListAdd, HandleUsedAction and displayName test that null to tell
            // single doors from double doors.
            if (role.left)
            {
                m_spriteCacheL = SpriteCache.SpritePool.TakeFrom("Left", renderParent);
                m_spriteCacheL.Set(role.doorSprite, SpriteTile.Tile.defaultMaterial, Color.white, DOOR_LAYER, DOOR_ORDER);
                m_spriteCacheL.Set(posL, angL, Vector3.one, BoolActive.ACTIVE);
            }

            if (role.right)
            {
                m_spriteCacheR = SpriteCache.SpritePool.TakeFrom("Right", renderParent);
                m_spriteCacheR.Set(role.doorSprite, SpriteTile.Tile.defaultMaterial, Color.white, DOOR_LAYER, DOOR_ORDER);
                m_spriteCacheR.Set(posR, angR, Vector3.one, BoolActive.ACTIVE);
            }

            container.parent = s_doorContainer;
            base.render = true;
        }

        protected override void Release()
        {
            m_spriteCacheL = null;
            m_spriteCacheR = null;

            DisableTarget();
            
            base.Release();
        }

        /// <summary>
        /// Guarded by m_doorAdded so a second call only warns, instead of blocking colliders again
        /// or adding a duplicate list entry.
        /// </summary>
        protected override void ListAdd()
        {
            base.ListAdd();

            if (!m_doorAdded)
            {
                if (m_closed)
                {
                    // A single door blocks only its own cell; a double door also blocks one cell
                    // on each side along m_dir, three cells in all.
                    Int2 collider1 = mapPosition; Int2 collider2 = mapPosition;

                    if ((m_spriteCacheL != null) && (m_spriteCacheR != null))
                    {
                        collider1 -= m_dir; collider2 += m_dir;
                    }
                    SpriteTile.Tile.SetColliderBlock(collider1, collider2, SpriteTile.Tile.COLLIDER_WALL | SpriteTile.Tile.COLLIDER_STASH, true);
                }

                s_doors.Add(this);
                m_doorAdded = true;
            }
            else
            {
                Debug.LogWarning("Door not added: " + name);
            }
        }

        /// <summary>
        /// Colliders are cleared only while the door is still closed, since opening it already
        /// cleared the same span.
        /// </summary>
        protected override void ListRemove()
        {
            if (m_doorAdded)
            {
                if (m_closed)
                {
                    Int2 collider1 = mapPosition; Int2 collider2 = mapPosition;

                    if ((m_spriteCacheL != null) && (m_spriteCacheR != null))
                    {
                        collider1 -= m_dir; collider2 += m_dir;
                    }
                    SpriteTile.Tile.SetColliderBlock(collider1, collider2, SpriteTile.Tile.COLLIDER_WALL | SpriteTile.Tile.COLLIDER_STASH, false);
                }

                s_doors.Remove(this);
                m_doorAdded = false;
            }
            else
            {
                Debug.LogWarning("Door not removed: " + name);
            }

            base.ListRemove();
        }

        // Get/Set 

        public override string displayName
        {
            get { return ((m_spriteCacheL != null) && (m_spriteCacheR != null) ? "Double Door" : "Door"); }
        }

        // Piece

        public override void DisableTarget()
        {
            if (m_targetRing != null)
            {
                m_targetRing.Release();
                m_targetRing = null;
            }
        }

        /// <summary>
        /// Succeeds only for a closed door within menu range; otherwise any ring is released and
        /// false tells the caller the door can't be targeted.
        /// </summary>
        public override bool EnableTarget()
        {
            if (!m_closed || !InMenuRange(GameScene.instance.player.mapPosition))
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
                // An existing ring is kept but hidden; IsUsable is what shows it.
                m_targetRing.SetEnable(false);
            }
            return true;
        }

        /// <summary>
        /// Returns true only when EnableTarget has already created the ring, so EnableTarget must
        /// run first.
        /// </summary>
        public override bool IsUsable(Int2 userPos)
        {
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
            if (m_closed)
            {
                if (m_spriteCacheL != null)
                {
                    Vector3 angCur = m_spriteCacheL.eulerAngles;
                    // Adding 90 degrees to each leaf's z angle turns it open; the angles add up,
                    // which is why this runs only while the door is closed.
                    angCur.z += 90.0f;
                    m_spriteCacheL.eulerAngles = angCur;
                }

                if (m_spriteCacheR != null)
                {
                    Vector3 angCur = m_spriteCacheR.eulerAngles;
                    angCur.z += 90.0f;
                    m_spriteCacheR.eulerAngles = angCur;
                }

                Int2 collider1 = mapPosition; Int2 collider2 = mapPosition;

                if ((m_spriteCacheL != null) && (m_spriteCacheR != null))
                {
                    collider1 -= m_dir; collider2 += m_dir;
                    
                    GameScene.instance.miniMap.SetVisitedCell(collider1.x, collider1.y, GameScene.MINIMAP_FLOOR_COLOR);
                    GameScene.instance.miniMap.SetVisitedCell(collider2.x, collider2.y, GameScene.MINIMAP_FLOOR_COLOR);
                }
                // Uses the same span as ListAdd, so every cell blocked while closed is freed.
                SpriteTile.Tile.SetColliderBlock(collider1, collider2, SpriteTile.Tile.COLLIDER_WALL | SpriteTile.Tile.COLLIDER_STASH, false);

                GameScene.instance.miniMap.SetVisitedCell(mapPosition.x, mapPosition.y, GameScene.MINIMAP_FLOOR_COLOR);
            
                // Set after the colliders are cleared so ListRemove won't clear them a second
                // time.
                m_closed = false;

                // Round robin over the shared sources: with three sources the index goes 0, 1, 2,
                // 0, so a new sound reuses only the source of the sound played three plays
                // earlier.
                s_doorSources[s_doorSourceIndex].Play(m_audio);
                if (++s_doorSourceIndex >= SOUNDS_MAX)
                {
                    s_doorSourceIndex = 0;
                }
            }
            else
            {
                Debug.LogError(this.name + " already open");
            }

            // The turn counts as taken even when the door was already open.
            GameScene.instance.PlayerActionTaken();
        }

        // Other

        public bool InMenuRange(Int2 userPos)
        {
            return (userPos.SquareDistanceTo(mapPosition) <= MENU_RANGE_SQUARE);
        }

        // Static Data

        static ContainerCache s_doorContainer = null;
        static List<Door> s_doors = new List<Door>();
        static SoundSource[] s_doorSources = null;
        static int s_doorSourceIndex = 0;

        // Private Data

        bool m_doorAdded;
        /// <summary>
        /// Left and right leaf sprites; one of them is null for a single door.
        /// </summary>
        SpriteCache m_spriteCacheL;
        SpriteCache m_spriteCacheR;
        /// <summary>
        /// Direction along the door line: UP for vertical doors and RIGHT for horizontal ones.
        /// </summary>
        Int2 m_dir;
        bool m_closed;
        AudioClip m_audio;
        TargetRing m_targetRing;
        // Piece
        public override bool targetable
        {
            get { return true; }
        }
        public override Color targetColor
        {
            get { return Color.green; }
        }
        /// <summary>
        /// Always reports true and ignores assignments, so the door stays rendered.
        /// </summary>
        protected override bool render
        {
            get { return true; }
            set { }
        }
    }
}
