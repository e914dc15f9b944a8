/*
 * Shows a short pop-up hit marker at a map position: an optional icon plus a shadowed number or
 * text. Data gathers what to show, Create spawns the master hit prefab at that position, and
 * SetVisual applies the Data to one sprite and two text meshes. Update grows the object from zero
 * to SCALE_MAX over the first half of ANIM_TIME, holds it there for the second half, then flags it
 * complete. Callers keep a HitAnim reference and poll UpdateCheck each frame, which destroys the
 * object and clears their reference once it completes; Release destroys it at any time.
 */
namespace Dungeon
{
    using QuareVia;
    using UnityEngine;

    public class HitAnim : MonoBehaviour
    {
        /// <summary>
        /// The icon, shadow and text all use this sorting layer. The orders below stack them so the
        /// text draws over its shadow and the shadow draws over the icon.
        /// </summary>
        const string HIT_LAYER = "Overlay";
        const int ICON_ORDER = 10;
        const int SHADOW_ORDER = 11;
        const int TEXT_ORDER = 12;
        const float SCALE_MAX = 3f;
        /// <summary>
        /// Length of the whole animation in seconds. m_time is divided by it, so m_time runs from 0
        /// to 1 over this span.
        /// </summary>
        const float ANIM_TIME = 0.375f;

        public class Data
        {
            Int2 m_pos;
            Sprite m_sprite;
            Color m_spriteColor;
            string m_text;
            Color m_shadowColor;
            Color m_textColor;
            float m_textOffsetY;

            /// <summary>
            /// Damage or heal amounts are shown without a sign, so -7 becomes "7". Zero gives empty
            /// text, and SetVisual then hides both text meshes. With a null aspect there is no icon
            /// and no text offset.
            /// </summary>
            public Data(Int2 pos, int points, AspectInfo aspect)
            {
                string textPoints = (points != 0) ? Mathf.Abs(points).ToString() : string.Empty;

                if(aspect != null)
                {
                    Initialize(pos, aspect.iconSprite, Color.white, textPoints, Color.white, Color.black, aspect.textOffsetY);
                }
                else
                {
                    Initialize(pos, null, Color.white, textPoints, Color.white, Color.black, 0f);
                }
            }

            /// <summary>
            /// The caller picks the text and shadow colors. The sprite keeps a white tint, so it
            /// draws in its own colors.
            /// </summary>
            public Data(Int2 pos, int points, Color shadowColor, Color textColor, Sprite sprite)
            {
                string textPoints = (points != 0) ? Mathf.Abs(points).ToString() : string.Empty;
                Initialize(pos, sprite, Color.white, textPoints, shadowColor, textColor, 0f);
            }

            /// <summary>
            /// Shows any text, without an icon or vertical offset.
            /// </summary>
            public Data(Int2 pos, string text, Color shadowColor, Color textColor)
            {
                Initialize(pos, null, Color.white, text, shadowColor, textColor, 0f);
            }

            public Int2 pos
            {
                get { return m_pos; }
            }

            public Sprite sprite
            {
                get { return m_sprite; }
            }

            public Color spriteColor
            {
                get { return m_spriteColor; }
            }

            public string text
            {
                get { return m_text; }
            }

            public Color shadowColor
            {
                get { return m_shadowColor; }
            }

            public Color textColor
            {
                get { return m_textColor; }
            }

            public float textOffsetY
            {
                get { return m_textOffsetY; }
            }

            /// <summary>
            /// Every constructor stores its values only through this method.
            /// </summary>
            void Initialize(Int2 pos, Sprite sprite, Color spriteColor, string text, Color shadowColor, Color textColor, float textOffsetY)
            {
                m_pos = pos;
                m_sprite = sprite;
                m_spriteColor = spriteColor;
                m_text = text;
                m_shadowColor = shadowColor;
                m_textColor = textColor;
                m_textOffsetY = textOffsetY;
            }
        }

        [SerializeField]
        [Header("Damage")]
        SpriteRenderer m_spriteRender;

        [SerializeField]
        TextMesh m_shadowMesh;

        [SerializeField]
        MeshRenderer m_shadowRenderer;

        [SerializeField]
        TextMesh m_textMesh;

        [SerializeField]
        MeshRenderer m_textRenderer;

        /// <summary>
        /// Normalized progress: 0 at Start, and at 1 or more the animation has finished.
        /// </summary>
        float m_time;
        bool m_complete;

        public bool complete
        {
            get { return m_complete; }
        }

        void Start()
        {
            // Start runs after Create has called SetVisual. Setting the scale to zero here
            // overrides the Vector3.one set there, so the marker grows from nothing.
            m_time = 0f;
            m_complete = false;
            transform.localScale = Vector3.zero;
        }

        void Update()
        {
            if (m_complete == false)
            {
                // At 60 fps each frame adds about 0.0167 / 0.375 ≈ 0.044, so the whole animation
                // takes about 23 frames.
                m_time += Time.deltaTime / ANIM_TIME;
                if (m_time < 0.5f)
                {
                    // The scale rises linearly and reaches SCALE_MAX at m_time 0.5. For example,
                    // m_time 0.25 gives 3 * 0.25 * 2 = 1.5.
                    float scale = SCALE_MAX * m_time * 2f;
                    transform.localScale = new Vector3(scale, scale, 1f);
                }
                else if (m_time < 1f)
                {
                    transform.localScale = new Vector3(SCALE_MAX, SCALE_MAX, 1f);
                }
                else
                {
                    // Once complete, this object stops changing its scale and waits for
                    // UpdateCheck or Release to destroy it.
                    m_complete = true;
                }
            }
        }

        public static HitAnim Create(Data data)
        {
            // The map cell's x and y are used directly as world coordinates, with z set to 0.
            GameObject go = Instantiate(Master.instance.hitPrefab, new Vector3(data.pos.x, data.pos.y, 0f), Quaternion.Euler(Vector3.zero));
            HitAnim hitAnim = go.GetComponent<HitAnim>();
            hitAnim.SetVisual(data);
            return hitAnim;
        }

        /// <summary>
        /// Returns true while the marker is still animating. After it completes, this destroys it,
        /// sets the caller's variable to null and returns false. A null reference also returns
        /// false.
        /// </summary>
        public static bool UpdateCheck(ref HitAnim hitAnim)
        {
            if (hitAnim != null)
            {
                if (hitAnim.complete == false)
                {
                    return true;
                }
                else
                {
                    DestroyImmediate(hitAnim.gameObject);
                    hitAnim = null;
                }
            }
            return false;
        }

        /// <summary>
        /// Destroys the marker even if it has not finished and clears the caller's reference.
        /// Nothing happens if the reference is already null.
        /// </summary>
        public static void Release(ref HitAnim hitAnim)
        {
            if(hitAnim != null)
            {
                DestroyImmediate(hitAnim.gameObject);
                hitAnim = null;
            }
        }

        void SetVisual(Data data)
        {
            transform.localScale = Vector3.one;

            m_spriteRender.sprite = data.sprite;
            m_spriteRender.color = data.spriteColor;
            m_spriteRender.sortingLayerName = HIT_LAYER;
            m_spriteRender.sortingOrder = ICON_ORDER;
            // The icon renders only when Data carries a sprite.
            m_spriteRender.enabled = (data.sprite != null);

            if (!string.IsNullOrEmpty(data.text))
            {
                m_shadowMesh.text = data.text;
                m_shadowMesh.color = data.shadowColor;

                // The offset is added to the mesh's current local position, so each call moves it
                // further from the prefab's position.
                Vector3 targetPos = m_shadowMesh.transform.localPosition;
                targetPos += new Vector3(0f, data.textOffsetY, 0f);
                m_shadowMesh.transform.localPosition = targetPos;

                m_shadowRenderer.sortingLayerName = HIT_LAYER;
                m_shadowRenderer.sortingOrder = SHADOW_ORDER;
                m_shadowMesh.GetComponent<Renderer>().enabled = true;

                m_textMesh.text = data.text;
                m_textMesh.color = data.textColor;

                targetPos = m_textMesh.transform.localPosition;
                targetPos += new Vector3(0f, data.textOffsetY, 0f);
                m_textMesh.transform.localPosition = targetPos;

                m_textRenderer.sortingLayerName = HIT_LAYER;
                m_textRenderer.sortingOrder = TEXT_ORDER;
                m_textMesh.GetComponent<Renderer>().enabled = true;
            }
            else
            {
                // With null or empty text, both the shadow and the main text stay hidden.
                m_shadowMesh.GetComponent<Renderer>().enabled = false;
                m_textMesh.GetComponent<Renderer>().enabled = false;
            }
        }
    }
}
