// Stand-in for UnityEngine.ScriptableObject: a data object made in code or read from a Resources asset.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        /// <summary>
        /// Serialized strings, arrays, lists and serializable classes start empty, not null, as Unity makes them.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject made = (ScriptableObject)Activator.CreateInstance(type, true);
            Serializer.FillDefaults(made, 0);
            return made;
        }
    }
}
