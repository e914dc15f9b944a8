// Stand-in for UnityEngine.GameObject: a named, activatable holder of components; its first component is its Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        /// <summary>
        /// In the world: false for prefabs and for clones still being made.
        /// </summary>
        internal bool m_live;
        /// <summary>
        /// Kept by scene loads (DontDestroyOnLoad on this root).
        /// </summary>
        internal bool m_keep;
        private bool m_dying;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Transform())
        {
            m_live = true;
            EngineHost.s_objects.Add(this);
        }

        private GameObject(string name, Transform transform)
        {
            m_name = name;
            transform.m_gameObject = this;
            m_components.Add(transform);
        }

        public Transform transform
        {
            get { return (Transform)m_components[0]; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.m_parent;
                return m_live && m_activeSelf && (parent == null || parent.m_gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
                return;
            m_activeSelf = value;
            EngineHost.SyncTree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Awake and OnEnable run at once when the object is active in the world.
        /// </summary>
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return type == typeof(RectTransform) ? MakeRectTransform() : transform;
            Component component = (Component)Activator.CreateInstance(type, true);
            component.m_gameObject = this;
            m_components.Add(component);
            Serializer.FillDefaults(component, 0);
            // A particle system always comes with its renderer.
            if (component is ParticleSystem)
                AddComponent(typeof(ParticleSystemRenderer));
            if (m_live && component is Behaviour behaviour)
            {
                EngineHost.s_behaviours.Add(behaviour);
                EngineHost.Sync(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in m_components)
                if (component is T found)
                    return found;
            return default(T);
        }

        /// <summary>
        /// Depth first through this object and its active children.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null)
                return found;
            foreach (Transform child in transform.m_children)
                if (child.m_gameObject.activeInHierarchy && (found = child.m_gameObject.GetComponentInChildren<T>()) != null)
                    return found;
            return default(T);
        }

        /// <summary>
        /// As Unity does, a RectTransform replaces the Transform in place.
        /// </summary>
        private RectTransform MakeRectTransform()
        {
            Transform old = transform;
            if (old is RectTransform rectTransform)
                return rectTransform;
            RectTransform made = new RectTransform();
            made.m_gameObject = this;
            made.CopyLocal(old);
            made.m_parent = old.m_parent;
            if (old.m_parent != null)
                old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = made;
            made.m_children.AddRange(old.m_children);
            foreach (Transform child in made.m_children)
                child.m_parent = made;
            m_components[0] = made;
            old.m_destroyed = true;
            return made;
        }

        /// <summary>
        /// This object and its descendants, parents first.
        /// </summary>
        internal List<GameObject> Tree(List<GameObject> list = null)
        {
            list = list ?? new List<GameObject>();
            list.Add(this);
            foreach (Transform child in transform.m_children)
                child.m_gameObject.Tree(list);
            return list;
        }

        /// <summary>
        /// A copy out of the world of source and its children with new components; map gets each original's copy.
        /// </summary>
        internal static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<GameObject> made)
        {
            GameObject clone = new GameObject(source.m_name, (Transform)Activator.CreateInstance(source.transform.GetType(), true));
            clone.m_activeSelf = source.m_activeSelf;
            clone.transform.CopyLocal(source.transform);
            clone.transform.Attach(parent);
            map[source] = clone;
            map[source.transform] = clone.transform;
            made.Add(clone);
            for (int i = 1; i < source.m_components.Count; i++)
            {
                Component original = source.m_components[i];
                Component copy = (Component)Activator.CreateInstance(original.GetType(), true);
                copy.m_gameObject = clone;
                if (copy is Behaviour behaviour)
                    behaviour.m_enabled = ((Behaviour)original).m_enabled;
                clone.m_components.Add(copy);
                map[original] = copy;
            }
            foreach (Transform child in source.transform.m_children)
                CloneTree(child.m_gameObject, clone.transform, map, made);
            return clone;
        }

        /// <summary>
        /// OnDisable and OnDestroy for the whole tree, then it is gone.
        /// </summary>
        internal void DestroyTree()
        {
            if (m_dying || m_destroyed)
                return;
            List<GameObject> tree = Tree();
            foreach (GameObject gameObject in tree)
                gameObject.m_dying = true;
            foreach (GameObject gameObject in tree)
                foreach (Component component in gameObject.m_components.ToArray())
                    if (component is Behaviour behaviour)
                        EngineHost.Retire(behaviour);
            transform.Attach(null);
            foreach (GameObject gameObject in tree)
                gameObject.Vanish();
        }

        internal void DestroyComponent(Component component)
        {
            if (component.m_destroyed || !m_components.Contains(component))
                return;
            if (component is Behaviour behaviour)
                EngineHost.Retire(behaviour);
            m_components.Remove(component);
            component.m_destroyed = true;
        }

        /// <summary>
        /// Destroyed without messages.
        /// </summary>
        internal void Vanish()
        {
            m_destroyed = true;
            foreach (Component component in m_components)
                component.m_destroyed = true;
        }
    }
}
