/*
 * Runs the map view: camera zoom saved in PlayerPrefs, the exit button glow, a fading plunder
 * label, field of view, target selection, and a turn pass over active pieces. SetLineOfSight
 * clears the visible bit over the camera's tile bounds, repaints the fog overlay, and runs
 * FovShadow from the player. Its callback marks the cells seen, records first visits on the
 * minimap, and then UpdateTargets picks the selected target and reports it to
 * GameScene.RefreshTarget. EnableActivePieces arms a cursor that UpdateActivePieces moves forward
 * one piece at a time. That method returns true while a piece is still busy and hands control back
 * to the player when all pieces are done.
 */
namespace Dungeon
{
    using QuareVia;
    using SpriteTile;
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;

    public class MapModel : MonoBehaviour
    {
        public const string ZOOM_PREF_KEY = "Zoom";

        [SerializeField]
        int m_sightDistance = 6;

        [SerializeField]
        int m_zoomDistanceMin = 4;

        [SerializeField]
        int m_zoomDistanceMax = 8;

        ushort m_sightMask = 8200;

        [Header("Map")]
        [SerializeField]
        Camera m_mapCamera;

        [SerializeField]
        RectTransform m_mapArea;

        [Header("UI")]
        [SerializeField]
        InputButton m_settings;

        [SerializeField]
        InputButton m_miniMap;

        [SerializeField]
        InputButton m_summary;

        [SerializeField]
        ParticleSystem m_exitWarp;

        [SerializeField]
        Image m_exitBacking;

        [SerializeField]
        Color m_exitColorOn;

        [SerializeField]
        Color m_exitColorGlow;

        [SerializeField]
        InputButton m_exit;

        [SerializeField]
        Text m_targetName;

        [SerializeField]
        Text m_plunderName;

        [SerializeField]
        float m_plunderFadeTime;

        int m_zoomDistance;
        float m_orthograhicScale;
        /// <summary>
        /// An index of -1 means no active-piece pass is running.
        /// </summary>
        int m_activePieceIndex = -1;
        bool m_activePieceInit;
        bool m_haveAttackers;
        /// <summary>
        /// Pieces whose target marker was enabled by the last UpdateTargets. The next call uses
        /// this list to find pieces that have dropped out.
        /// </summary>
        List<Piece> m_targets = new List<Piece>();
        Piece m_target;
        bool m_keyAnim;
        float m_plunderTime;

        public bool haveAttackers
        {
            get { return  m_haveAttackers; }
        }

        public int sightDistance
        {
            get { return m_sightDistance; }
        }

        public int zoomDistance
        {
            get { return m_zoomDistance; }
        }

        public int zoomDistanceMin
        {
            get { return m_zoomDistanceMin; }
        }

        public int zoomDistanceMax
        {
            get { return m_zoomDistanceMax; }
        }

        void Start()
        {
            // The sight distance is kept inside the zoom range. It also serves as the default zoom
            // in SetupCamera.
            m_sightDistance = Mathf.Clamp(m_sightDistance, m_zoomDistanceMin, m_zoomDistanceMax);
            m_keyAnim = false;
            m_plunderName.text = string.Empty;
            m_plunderTime = 0f;
        }

        void Update()
        {
            const float KEY_ANIM_TIME = 0.75f;

            if(m_keyAnim)
            {
                // PingPong goes 0 → 0.75 → 0 over 1.5 s, so step goes 0 → 1 → 0 and the backing
                // pulses between the glow and on colors. For example, Time.time 0.375 gives step
                // 0.5.
                float step = Mathf.PingPong(Time.time, KEY_ANIM_TIME) / KEY_ANIM_TIME;
                m_exitBacking.color = Color.Lerp(m_exitColorGlow, m_exitColorOn, step);
            }
            else
            {
                m_exitBacking.color = m_exitColorOn;
            }

            // The plunder label stays fully opaque until the last quarter of m_plunderFadeTime,
            // then fades out linearly. With a fade time of 2 s it shows solid for 1.5 s, and with
            // 0.25 s left its alpha is 0.5. When the timer passes zero, the text is cleared.
            if(m_plunderTime > 0f)
            {
                m_plunderTime -= Time.deltaTime;
                if(m_plunderTime < 0f)
                {
                    m_plunderTime = 0f;
                    m_plunderName.text = string.Empty;
                }
                else if(m_plunderTime <= m_plunderFadeTime * 0.25f)
                {
                    Color color = m_plunderName.color;
                    color.a = m_plunderTime / (m_plunderFadeTime * 0.25f);
                    m_plunderName.color = color;
                }
            }
        }

        public void SetupActions(BoolActive active, Piece target)
        {
            // All four map buttons share the same single active flag.
            m_settings.targetInteractable = active == BoolActive.ACTIVE;
            m_miniMap.targetInteractable = active == BoolActive.ACTIVE;
            m_summary.targetInteractable = active == BoolActive.ACTIVE;
            m_exit.targetInteractable = active == BoolActive.ACTIVE;

            if(target != null)
            {
                m_targetName.text = target.displayName;
                m_targetName.gameObject.SetActive(true);
            }
            else
            {
                m_targetName.gameObject.SetActive(false);
            }
        }

        public void AnimateKey()
        {
            m_keyAnim = true;
        }

        public void AnimateWarp()
        {
            m_exitWarp.gameObject.SetActive(true);
        }

        public void ShowPlunder(Plunder plunder)
        {
            // Treasure shows its converted gold, a Potion shows its uses, and any other plunder
            // shows its slot display name. Each call restores full opacity and restarts the timer.
            // A null plunder only logs a warning.
            if (plunder != null)
            {
                if (plunder is Treasure)
                {
                    m_plunderName.text = "Gold: " + ((Treasure)plunder).convertedGold;
                }
                else if (plunder is Potion)
                {
                    m_plunderName.text = "Potion: " + ((Potion)plunder).uses;
                }
                else
                {
                    m_plunderName.text = plunder.slotInterface.slotDisplayName;
                }

                m_plunderName.color = Color.white;
                m_plunderTime = m_plunderFadeTime;
            }
            else
            {
                Debug.LogWarning("Show plunder missing");
            }
        }

        public void SetupCamera()
        {
            // Uses the saved zoom, or the sight distance when nothing is saved, clamped to the
            // zoom range.
            m_zoomDistance = Mathf.Clamp(PlayerPrefs.GetInt(ZOOM_PREF_KEY, m_sightDistance), m_zoomDistanceMin, m_zoomDistanceMax);

            float maskAspect = m_mapArea.rect.width / m_mapArea.rect.height;
            // The viewport keeps full width and starts at y = 1 - cameraAdjust, so the map's
            // vertical extent follows the ratio of the camera aspect to the map area aspect. On a
            // tall map area (aspect below 1) the orthographic size grows by 1/aspect: an aspect of
            // 0.5 doubles it.
            float cameraAdjust = m_mapCamera.aspect / maskAspect;
            m_orthograhicScale = (maskAspect < 1f) ? 1f / maskAspect : 1f;

            m_mapCamera.rect = new Rect(0f, 1f - cameraAdjust, 1f, 1f);
            // The orthographic half-height is the zoom plus 0.75 tiles, times the aspect scale.
            // For example, zoom 6 with scale 1 gives 6.75.
            m_mapCamera.orthographicSize = (m_zoomDistance + 0.75f) * m_orthograhicScale;
        }

        public void SetLineOfSight()
        {
            Player player = GameScene.instance.player;
            TileLayer mainLayer = Tile.GetLayer();

            if (player == null || mainLayer == null)
            {
                return;
            }

            // Only the layer's first camera sets the bounds, and both corner cells are included in
            // the loops.
            LayerCamera camera = mainLayer.cameras[0];
            Int2 p0 = player.mapPosition;

            int y0 = camera.pLowerLeft.y;
            int y1 = camera.pUpperRight.y;
            int x0 = camera.pLowerLeft.x;
            int x1 = camera.pUpperRight.x;

            Int2 pos;
            Color color = Color.white;

            // Called by FovShadow for each cell it reaches. A cell already marked visible in this
            // pass is skipped. Otherwise it gets the visible bit, and on its first visit it also
            // gets the visited bit and a minimap color, chosen in the order wall, door, stash,
            // else floor. The cell's fog overlay is then set with a clear color.
            FovShadow.VisibleDelegate visible = (ColliderCell collider, bool visibleCell) =>
            {
                ushort colliderValue = collider.GetCollider();
                if ((colliderValue & GameScene.VISIBLE_COLLIDER_MASK) == 0)
                {
                    ushort write = GameScene.VISIBLE_COLLIDER_MASK;
                    if ((colliderValue & GameScene.VISITED_COLLIDER_MASK) == 0)
                    {
                        Color stepColor = GameScene.MINIMAP_FLOOR_COLOR;

                        if ((colliderValue & GameScene.WALL_COLLIDER_MASK) != 0)
                        {
                            stepColor = GameScene.MINIMAP_WALL_COLOR;
                        }
                        else if ((colliderValue & GameScene.DOOR_COLLIDER_MASK) != 0)
                        {
                            stepColor = GameScene.MINIMAP_DOOR_COLOR;
                        }
                        else if ((colliderValue & GameScene.STASH_COLLIDER_MASK) != 0)
                        {
                            stepColor = GameScene.MINIMAP_STASH_COLOR;
                        }

                        GameScene.instance.miniMap.SetVisitedCell(collider.pos.x, collider.pos.y, stepColor);
                        write |= GameScene.VISITED_COLLIDER_MASK;
                    }

                    collider.SetCollider(write);
                    mainLayer.SetOverlay(collider.pos.x, collider.pos.y, 2047u, 0f, Color.clear);
                }
            };

            ColliderCell map = Tile.GetColliderCell(p0);
            // Before the new field of view runs, each cell in view loses its visible bit and gets
            // the filler overlay. Cells already visited get alpha 0.5 and unvisited cells alpha 1,
            // so only cells that FovShadow reaches again are uncovered.
            for (int i = y0; i <= y1; i++)
            {
                pos.y = i;
                for (int j = x0; j <= x1; j++)
                {
                    pos.x = j;
                    map.ResetCollider(pos, GameScene.VISIBLE_COLLIDER_MASK);

                    if ((map.GetCollider() & GameScene.VISITED_COLLIDER_MASK) != 0)
                    {
                        color.a = 0.5f;
                    }
                    else
                    {
                        color.a = 1f;
                    }

                    mainLayer.SetOverlay(pos.x, pos.y, GameScene.FILLER_TILE, 0f, color);
                }
            }

            // The cell cursor is moved back onto the player before the field of view is computed
            // from it.
            map.SetPos(p0);

            FovShadow los = new FovShadow();
            los.SetVisibleMap(map, m_sightDistance, FovShadow.Walls.SHOW, m_sightMask, visible);

            // The minimap applies the visited cells gathered by the callback only after the whole
            // pass, and is then centered on the player.
            GameScene.instance.miniMap.ApplyVisitedCells();
            GameScene.instance.miniMapTransform = p0;

            UpdateTargets(player.mapPosition);
        }

        /// <summary>
        /// Rebuilds the target list from the shown pieces. Each piece's map visibility follows its
        /// cell's visible bit. Visible, initialized, targetable pieces that accept EnableTarget
        /// become targets. Attackers are preferred, then the smaller squared distance to the
        /// player, and on a tie the first piece found stays.
        /// </summary>
        public void UpdateTargets(Int2 playerPos)
        {
            ColliderCell map = Tile.GetColliderCell(playerPos);
            List<Piece> targets = new List<Piece>();
            Piece target = null;
            bool haveAttackers = false;

            List<Piece> shownPieces = Piece.shownPieces;
            for (int i = 0; i < shownPieces.Count; i++)
            {
                Piece piece = shownPieces[i];
                ushort mapValue = map.GetCollider(piece.mapPosition);
                if ((mapValue & GameScene.VISIBLE_COLLIDER_MASK) != 0)
                {
                    piece.SetMapVisibility(BoolVisible.SHOW);
                }
                else
                {
                    piece.SetMapVisibility(BoolVisible.HIDE);
                }

                if (piece.initialized && piece.targetable && (mapValue & GameScene.VISIBLE_COLLIDER_MASK) != 0)
                {
                    // Taking a still-visible piece out of the old list means the pieces left in it
                    // afterward are exactly those that dropped out.
                    if (m_targets.Contains(piece))
                    {
                        m_targets.Remove(piece);
                    }

                    if (piece.EnableTarget())
                    {
                        targets.Add(piece);
                        haveAttackers |= piece.attacker;

                        if (target == null)
                        {
                            target = piece;
                        }
                        else if (piece.attacker && !target.attacker)
                        {
                            target = piece;
                        }
                        else if (piece.attacker == target.attacker)
                        {
                            // Squared distances avoid a square root. For example, an offset of
                            // (3,0) gives 9 and beats (3,4), which gives 25.
                            if(piece.mapPosition.SquareDistanceTo(playerPos) < target.mapPosition.SquareDistanceTo(playerPos))
                            {
                                target = piece;
                            }
                        }
                    }
                    else if (m_target == piece)
                    {
                        m_target = null;
                    }
                }
            }

            for (int i = 0; i < m_targets.Count; i++)
            {
                Piece removed = m_targets[i];
                // Pieces that dropped out lose their marker if they are initialized, and the
                // selection is cleared if it was one of them.
                if (removed.initialized)
                {
                    removed.DisableTarget();
                }
                if (removed == m_target)
                {
                    m_target = null;
                }
            }

            // One cancel for last target when another monster appears.
            if (m_target != null)
            {
                // The earlier selection is kept over the new best pick when it is an attacker, or
                // when no attackers are visible. So a non-attacker selection gives way only once
                // an attacker appears.
                if (m_target.attacker)
                {
                    target = m_target;
                }
                else if(!haveAttackers)
                {
                    target = m_target;
                }
            }

            m_haveAttackers = haveAttackers;
            m_target = target;
            // The old list is emptied and then replaced by the list built in this call.
            m_targets.Clear();
            m_targets = targets;

            GameScene.instance.RefreshTarget(m_target, m_targets.Count, m_haveAttackers);
        }

        public void EnableActivePieces()
        {
            m_activePieceIndex = 0;
            m_activePieceInit = true;
        }

        /// <summary>
        /// Call repeatedly until it returns false. For each active piece, InitializeUpdate
        /// returning true means the piece has started an update, so this returns true until the
        /// piece's isUpdating goes false. A false result skips straight to the next piece. After
        /// the last piece, the cursor resets and player actions are enabled. A null target, or no
        /// pass armed, returns false without enabling them.
        /// </summary>
        public bool UpdateActivePieces(Character target)
        {
            if(target == null)
            {
                return false;
            }

            if(m_activePieceIndex < 0)
            {
                return false;
            }

            while(m_activePieceIndex < Piece.activePieces.Count)
            {
                // Initialize for each monter once and then wait for complete.
                Piece piece = Piece.activePieces[m_activePieceIndex];
                if (m_activePieceInit)
                {
                    if(piece.InitializeUpdate(target))
                    {
                        m_activePieceInit = false;
                        return true;
                    }
                    m_activePieceIndex += 1;
                }
                else
                {
                    if (piece.isUpdating)
                    {
                        return true;
                    }
                    m_activePieceIndex += 1;
                    m_activePieceInit = true;
                }
            }

            m_activePieceIndex = -1;
            m_activePieceInit = false;
            GameScene.instance.EnablePlayerActions();
            return false;
        }

        /// <summary>
        /// The clamped zoom is saved and the camera resized. ForceCameraUpdate runs before
        /// SetLineOfSight so the field-of-view pass reads the new camera tile bounds.
        /// </summary>
        public void SetZoom(int value)
        {
            m_zoomDistance = Mathf.Clamp(value, m_zoomDistanceMin, m_zoomDistanceMax);
            PlayerPrefs.SetInt(ZOOM_PREF_KEY, m_zoomDistance);
            m_mapCamera.orthographicSize = (m_zoomDistance + 0.75f) * m_orthograhicScale;
            Tile.ForceCameraUpdate();
            SetLineOfSight();
        }

        /// <summary>
        /// Moves the selection to the next target in m_targets, wrapping from the last to the
        /// first. For example, with 3 targets and the current one at index 2, it picks index 0.
        /// Nothing happens with fewer than two targets, or when the current target is not in the
        /// list.
        /// </summary>
        public void SetNextTarget()
        {
            int lastIndex = m_targets.Count;
            if (lastIndex > 1)
            {
                for (int i = 0; i < lastIndex; i++)
                {
                    if (m_targets[i] == m_target)
                    {
                        // The outgoing target gets EnableTarget again before the selection moves
                        // on.
                        m_target.EnableTarget();
                        if (++i >= lastIndex)
                        {
                            i = 0;
                        }
                        m_target = m_targets[i];
                        GameScene.instance.RefreshTarget(m_target, m_targets.Count, m_haveAttackers);
                        break;
                    }
                }
            }
        }
    }
}
