/*
 * Places floor nests in a rat or spider style under a shared container. When the map shows an
 * active nest with no monster on its tile, a monster is spawned there. A hit deactivates the nest
 * and resets its sprite, which switches a spider nest to its inactive image and stops further
 * spawns. Only spider nests are targetable and assaultable, and targeting also needs the nest to
 * be active and within 1.5 cells by squared distance.
 */
using UnityEngine;
using System.Collections.Generic;
using QuareVia;
using FunSound;
using SpriteTile;
using DraleLin;

namespace Dungeon
{
    public class Nest : Decor
    {
        // Constants
        const string NEST_LAYER = "Floor"; // above floor tile, underneath dungeon dropped items
        const int NEST_ORDER = 1;

        const double MENU_RANGE_SQUARE = (1.5 * 1.5);

        public enum Style
        {
            RAT = 0,
            SPIDER
        }

        // Static Methods //
        public static void InitializeLevel()
        {
            if (s_nestContainer == null)
            {
                s_nestContainer = ContainerCache.ContainerPool.TakeFrom("Nests");
                s_nestContainer.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.ACTIVE);
            }

            List<Int2> nestTiles = new List<Int2>();
            foreach (Int2 nest in nestTiles)
            {
                // Integer Random.Range excludes 2, so each nest is rat or spider with even odds.
                Style nestStyle = ((Random.Range(0, 2) == 0) ? Style.RAT : Style.SPIDER);

                Nest theNest = new Nest();
                theNest.InitializeNest(nest, nestStyle);
                theNest.ListAdd();
            }
        }

        // Constructor

        Nest() { } // use InitializeLevel

        void InitializeNest(Int2 pos, Style style)
        {
            InitializeDecor("Nest(" + pos.x + "," + pos.y + ")", pos);

            // init media
            m_style = style;

            // Active nests spawn monsters, and a spider nest shows its active sprite while active.
            m_active = true;

            SetSprite();

            container.parent = s_nestContainer;
        }

        protected override void Release()
        {
            if (m_sprite != null)
            {
                m_sprite.Release();
            }
            m_sprite = null;

            DisableTarget();

            base.Release();
        }

        protected override void ListAdd()
        {
            base.ListAdd();

            if (!m_nestAdded)
            {

                s_nests.Add(this);
                m_nestAdded = true;

            }
            else
            {
                Debug.LogWarning("Nest not added: " + name);
            }
        }

        protected override void ListRemove()
        {
            if (m_nestAdded)
            {
                s_nests.Remove(this);
                m_nestAdded = false;
            }
            else
            {
                Debug.LogWarning("Nest not removed: " + name);
            }

            base.ListRemove();
        }

        // Called on Hit/Death (negative) / Feed/Heal (positive)
        public override void UpdateHitPoints(int points)
        {
            // Any hit point change, positive or negative, deactivates the nest; the amount itself
            // is not used.
            m_active = false;

            SetSprite();
        }

        // Get/Set 

        public override string displayName
        {
            get { return "Nest"; }
        }

        protected override void MapVisibilityChanged(BoolVisible visible)
        {
            if (visible == BoolVisible.SHOW)
            {
                // Each time an active nest becomes visible, a monster is created at its position
                // unless one already stands on that tile, so repeated showings don't stack
                // monsters on one nest.
                if (m_active)
                {
                    List<Monster> monsters = Monster.monsters;
                    foreach (Monster monster in monsters)
                    {
                        if (monster.mapPosition == mapPosition)
                        {
                            return;
                        }
                    }

                    Monster.CreateInstance(new RoleLocation(mapPosition, 0.0f));
                }
            }
        }

        // Piece
        public override bool targetable
        {
            // Rat nests can never be targeted.
            get { return (m_style == Style.SPIDER); }
        }
        public override Color targetColor
        {
            get { return Color.red; }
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
            // Targeting needs a spider nest that is still active and within range; otherwise any
            // ring is released.
            if ((m_style != Style.SPIDER) || !m_active || !InMenuRange(GameScene.instance.player.mapPosition))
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
                // An existing ring is hidden until IsUsable shows it.
                m_targetRing.SetEnable(false);
            }
            return true;
        }

        public override bool IsUsable(Int2 userPos)
        {
            if (m_targetRing != null)
            {
                m_targetRing.SetEnable(true);
                return false;
            }

            Debug.LogError(this.name + " not interactive");
            return false;
        }

        // Other

        public override bool assaultable
        {
            get { return (m_style == Style.SPIDER); }
        }
        public bool InMenuRange(Int2 userPos)
        {
            return (userPos.SquareDistanceTo(mapPosition) <= MENU_RANGE_SQUARE);
        }
        void SetSprite()
        {
            // The previous sprite is released before a new one is taken, so a swap on deactivation
            // never holds two pooled sprites.
            if (m_sprite != null)
            {
                m_sprite.Release();
            }
            m_sprite = SpriteCache.SpritePool.TakeFrom(name, renderParent);

            Sprite sprite;
            switch (m_style)
            {
                // Rat nests use one sprite in every state; spider nests pick their sprite by
                // m_active.
                case Style.RAT: sprite = Master.instance.nestRatSprite; break;
                case Style.SPIDER: sprite = ((m_active) ? Master.instance.nestSpiderActiveSprite : Master.instance.nestSpiderInactiveSprite); break;
                // An unknown style logs an error and falls back to the rat sprite.
                default: Debug.LogError(this.name + " unknown style " + m_style); sprite = Master.instance.nestRatSprite; break;
            }

            m_sprite.Set(sprite, SpriteTile.Tile.defaultMaterial, Color.white, NEST_LAYER, NEST_ORDER);
            m_sprite.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.ACTIVE);
        }

        // Static Data

        static ContainerCache s_nestContainer = null;
        static List<Nest> s_nests = new List<Nest>();

        Style m_style;
        SpriteCache m_sprite;
        bool m_active;
        TargetRing m_targetRing;
        bool m_nestAdded;
    }
}
