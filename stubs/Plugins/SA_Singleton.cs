// Stand-in for the mobile plug-in's SA_Singleton<T>: finds the one component of type T, or makes it on a new object kept across loads.
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_instance;

    /// <summary>
    /// A destroyed instance reads as null, so it is found again or made anew.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType(typeof(T)) as T;
                if (s_instance == null)
                {
                    // The plug-in's state (connection, purchases) outlives scene loads.
                    s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    DontDestroyOnLoad(s_instance.gameObject);
                }
            }
            return s_instance;
        }
    }

    /// <summary>
    /// The older name of Instance.
    /// </summary>
    public static T instance
    {
        get { return Instance; }
    }
}
