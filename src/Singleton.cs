/*
 * Gives each subclass T a lazily found shared instance.
 */
using UnityEngine;
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T s_instance;
    public static T instance
    {
        get
        {
            //find our singleton component
            if (s_instance == null)
            {
                // Searches the scene only when nothing is cached. It searches again once the
                // cached object is destroyed, and returns null if no object of type T exists.
                s_instance = (T)FindObjectOfType(typeof(T));
            }
            return s_instance;
        }
    }
}
