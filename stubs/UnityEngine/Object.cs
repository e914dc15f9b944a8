// Stand-in for UnityEngine.Object: names, fake null once destroyed, Instantiate (deep clone), Destroy and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal string m_name = "";
        internal bool m_destroyed;

        public string name
        {
            get { return this is Component component ? component.m_gameObject.m_name : m_name; }
            set
            {
                if (this is Component component)
                    component.m_gameObject.m_name = value;
                else
                    m_name = value;
            }
        }

        internal static bool IsDead(Object o)
        {
            return (object)o == null || o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if ((object)b == null)
                return IsDead(a);
            if ((object)a == null)
                return IsDead(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsDead(o);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, true, position, rotation);
        }

        public static Object Instantiate(Object original)
        {
            return Clone(original, false, default(Vector3), default(Quaternion));
        }

        /// <summary>
        /// A GameObject or Component clones the whole GameObject hierarchy with its components; references
        /// inside it point into the clone. Any other object is a new instance with the serialized fields.
        /// </summary>
        private static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (IsDead(original))
            {
                Debug.LogError("Instantiate: the object to clone is null or destroyed.");
                return null;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? (original as Component)?.m_gameObject;
            if (source == null)
            {
                Object copy = (Object)Serializer.New(original.GetType());
                copy.m_name = original.m_name;
                map[original] = copy;
                Serializer.CopyFields(original, copy, map);
                return copy;
            }
            List<GameObject> made = new List<GameObject>();
            GameObject root = GameObject.CloneTree(source, null, map, made);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component && !(pair.Key is Transform))
                    Serializer.CopyFields(pair.Key, pair.Value, map);
            if (place)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            EngineHost.Enter(made);
            return map[original];
        }

        /// <summary>
        /// Destroyed at the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!IsDead(obj))
                EngineHost.s_pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject gameObject)
                gameObject.DestroyTree();
            else if (obj is Transform)
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            else if (obj is Component component)
                component.m_gameObject.DestroyComponent(component);
            else if (obj != null)
                obj.m_destroyed = true;
        }

        /// <summary>
        /// Marks the root GameObject of the object to be kept by scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? (target as Component)?.m_gameObject;
            if (gameObject != null)
                gameObject.transform.root.m_gameObject.m_keep = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object found in Find(type))
                return found;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(Find(type)).ToArray();
        }

        private static IEnumerable<Object> Find(Type type)
        {
            foreach (Object live in EngineHost.liveObjects)
                if (type.IsInstanceOfType(live) && (live as GameObject ?? ((Component)live).m_gameObject).activeInHierarchy)
                    yield return live;
        }
    }
}
