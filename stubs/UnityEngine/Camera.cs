// Stand-in for UnityEngine.Camera: projection settings and screen-to-world math on the fixed screen; nothing is rendered.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private bool m_orthographic;
        [SerializeField] private float m_orthographicSize = 5f;
        [SerializeField] private float m_fieldOfView = 60f;
        [SerializeField] private Rect m_rect = new Rect(0f, 0f, 1f, 1f);

        public bool orthographic
        {
            get { return m_orthographic; }
            set { m_orthographic = value; }
        }

        public float orthographicSize
        {
            get { return m_orthographicSize; }
            set { m_orthographicSize = value; }
        }

        /// <summary>
        /// The viewport in screen fractions, kept as set.
        /// </summary>
        public Rect rect
        {
            get { return m_rect; }
            set { m_rect = value; }
        }

        /// <summary>
        /// Width over height of the viewport in pixels.
        /// </summary>
        public float aspect
        {
            get { return (Screen.width * m_rect.width) / (Screen.height * m_rect.height); }
        }

        /// <summary>
        /// The world point at screen pixel (x, y), position.z units in front of the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float vx = (position.x / Screen.width - m_rect.x) / m_rect.width * 2f - 1f;
            float vy = (position.y / Screen.height - m_rect.y) / m_rect.height * 2f - 1f;
            float halfHeight = m_orthographic ? m_orthographicSize : position.z * (float)Math.Tan(m_fieldOfView * Math.PI / 360.0);
            Vector3 local = new Vector3(vx * halfHeight * aspect, vy * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }
    }
}
