// Stand-in for UnityEngine.Transform and RectTransform: the parent chain with local and world position, rotation and scale.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        private Vector3 m_localPosition;
        private Quaternion m_localRotation = Quaternion.identity;
        private Vector3 m_localScale = Vector3.one;

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_localRotation.eulerAngles; }
            set { m_localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// Setting it keeps the world position, rotation and scale.
        /// </summary>
        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws ArgumentOutOfRangeException from the list here, where
            // Unity's GetChild throws a UnityException.
            return m_children[index];
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 position = this.position, scale = lossyScale;
            Quaternion rotation = this.rotation;
            Attach(parent);
            if (worldPositionStays)
            {
                this.position = position;
                this.rotation = rotation;
                m_localScale = parent == null ? scale : Divide(scale, parent.lossyScale);
            }
            EngineHost.SyncTree(m_gameObject);
        }

        /// <summary>
        /// root and lossyScale are internal in this stub; Unity's Transform exposes both publicly.
        /// </summary>
        internal Transform root
        {
            get { return m_parent == null ? this : m_parent.root; }
        }

        internal Vector3 lossyScale
        {
            // The product ignores rotation. Under a rotated parent with uneven scale it can
            // therefore differ from Unity's lossyScale, which is taken from the world matrix.
            get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

        /// <summary>
        /// Moves under parent (or to the root) keeping the local values.
        /// </summary>
        internal void Attach(Transform parent)
        {
            if (m_parent != null)
                m_parent.m_children.Remove(this);
            m_parent = parent;
            if (parent != null)
                parent.m_children.Add(this);
        }

        internal virtual void CopyLocal(Transform from)
        {
            m_localPosition = from.m_localPosition;
            m_localRotation = from.m_localRotation;
            m_localScale = from.m_localScale;
        }

        /// <summary>
        /// TransformPoint and InverseTransformPoint are private in this stub, while Unity's are
        /// public.
        /// </summary>
        private Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        private Vector3 InverseTransformPoint(Vector3 point)
        {
            return Divide(Quaternion.Inverse(rotation) * (point - position), lossyScale);
        }

        /// <summary>
        /// Componentwise; a zero scale gives zero.
        /// </summary>
        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }
    }

    public class RectTransform : Transform
    {
        private Vector2 m_sizeDelta = new Vector2(100f, 100f);
        private Vector2 m_pivot = new Vector2(0.5f, 0.5f);
        private Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        public Vector2 sizeDelta
        {
            get { return m_sizeDelta; }
            set { m_sizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return m_pivot; }
            set { m_pivot = value; }
        }

        public Vector2 anchorMin
        {
            get { return m_anchorMin; }
            set { m_anchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_anchorMax; }
            set { m_anchorMax = value; }
        }

        /// <summary>
        /// The pivot's place from the anchors' reference point in the parent rect.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference(); }
            set
            {
                Vector2 point = value + AnchorReference();
                localPosition = new Vector3(point.x, point.y, localPosition.z);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Scale(m_sizeDelta, m_pivot); }
            set
            {
                Vector2 change = value - offsetMin;
                m_sizeDelta = m_sizeDelta - change;
                anchoredPosition = anchoredPosition + Scale(change, new Vector2(1f - m_pivot.x, 1f - m_pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Scale(m_sizeDelta, new Vector2(1f - m_pivot.x, 1f - m_pivot.y)); }
            set
            {
                Vector2 change = value - offsetMax;
                m_sizeDelta = m_sizeDelta + change;
                anchoredPosition = anchoredPosition + Scale(change, m_pivot);
            }
        }

        /// <summary>
        /// Local rect around the pivot: sizeDelta plus the anchors' spread of the parent rect (the screen at the root).
        /// </summary>
        public Rect rect
        {
            get
            {
                RectTransform parent = m_parent as RectTransform;
                Rect area = parent != null ? parent.rect : new Rect(0f, 0f, Screen.width, Screen.height);
                float width = m_sizeDelta.x + (m_anchorMax.x - m_anchorMin.x) * area.width;
                float height = m_sizeDelta.y + (m_anchorMax.y - m_anchorMin.y) * area.height;
                return new Rect(-m_pivot.x * width, -m_pivot.y * height, width, height);
            }
        }

        internal override void CopyLocal(Transform from)
        {
            base.CopyLocal(from);
            RectTransform rect = from as RectTransform;
            if (rect == null)
                return;
            m_sizeDelta = rect.m_sizeDelta;
            m_pivot = rect.m_pivot;
            m_anchorMin = rect.m_anchorMin;
            m_anchorMax = rect.m_anchorMax;
        }

        private Vector2 AnchorReference()
        {
            RectTransform parent = m_parent as RectTransform;
            if (parent == null)
                return Vector2.zero;
            Rect area = parent.rect;
            return new Vector2(area.x + area.width * (m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x),
                area.y + area.height * (m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y));
        }

        private static Vector2 Scale(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x * b.x, a.y * b.y);
        }
    }
}
