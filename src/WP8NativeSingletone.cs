using UnityEngine;

/**
 *   T - T must be a subclass of MonoBehaviour
 *   
 *   
 *   Simple easy to use Singletone pattern. For using just insert it like this inside of your class file:
 * 
 *  public class SomeClass: WPN_Singletone<SomeClass> 
 *  {
 *      ...
 *  }
 * 
 * **/

public class WPN_Singletone<T> : MonoBehaviour where T : MonoBehaviour
{

    private static T _instance;

    public static T instance
    {
        get
        {
            // Unity's == treats a destroyed component as null, so a destroyed instance is found
            // again or recreated here.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(T)) as T;
                if (_instance == null)
                {
                    // No component of this type is in the scene, so a new GameObject named after
                    // the type is created to host one.
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return _instance;
        }
    }

    
    /// <summary>
    /// Never creates anything: this stays false until instance has been read once, even if a
    /// component already exists in the scene.
    /// </summary>
    public static bool HasInstance
    {
        get
        {
            if (_instance == null)
            {
               return false;
            }
            return true;
        }
    }
}
