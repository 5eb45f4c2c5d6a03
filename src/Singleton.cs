/*
 * Provides the same scene lookup and Resources fallback as the persistent singleton, but never
 * parents instances under PersistentAnchor and offers no Set method.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;
    private static object _lock = new object();
    private static bool applicationIsQuitting = false;

    public static T Instance
    {
        get
        {
            if (applicationIsQuitting)
            {
                return null;
            }

            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));

                    // With duplicates present, the first one found is returned and none is
                    // destroyed.
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        return _instance;
                    }

                    if (_instance == null)
                    {
                        // Instantiates the Resources prefab named after the type's full name;
                        // GetComponent<T> must find the component on its root.
                        GameObject singleton = (GameObject)Instantiate(Resources.Load(typeof(T).ToString()));
                        _instance = singleton.GetComponent<T>();
                        singleton.name = typeof(T).ToString();
                    }
                }

                return _instance;
            }
        }
    }
    
    void OnDestroy()
    {
        // Only the registered instance clears the slot, so the next Instance access searches or
        // instantiates again.
        if (_instance == this)
        {
            _instance = null;
        }
    }
    
    public void OnApplicationQuit()
    {
        // From here on Instance returns null, so later access during teardown creates nothing.
        applicationIsQuitting = true;
    }
}
