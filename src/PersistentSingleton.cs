/*
 * Provides a generic MonoBehaviour singleton that survives scene loads by parenting its instance
 * under PersistentAnchor. Instance first looks for an existing component in the scene and
 * otherwise instantiates a Resources prefab named after the type. Set lets a component register
 * itself, and any later duplicate is destroyed. After OnApplicationQuit, Instance returns null, so
 * code running during shutdown must handle that.
 */
using UnityEngine;

public class PersistentSingleton<T> : MonoBehaviour where T : MonoBehaviour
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

                    // When more than one exists, the first one found is returned as it is, without
                    // being parented under the anchor.
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        return _instance;
                    }

                    if (_instance == null)
                    {
                        // Loads the prefab at the type's full name, for example
                        // "PlayerPrefsController". A missing prefab makes the cast or GetComponent
                        // fail.
                        GameObject singleton = (GameObject)Instantiate(Resources.Load(typeof(T).ToString()));
                        _instance = singleton.GetComponent<T>();
                        singleton.name = typeof(T).ToString();
                        _instance.transform.parent = PersistentAnchor.Get();
                    }
                }

                return _instance;
            }
        }
    }

    /// <summary>
    /// The first caller wins, and passing the already-registered instance again is harmless. Any
    /// other instance has its whole GameObject destroyed.
    /// </summary>
    public void Set(T instance)
    {
        if (_instance == null || _instance == instance)
        {
            _instance = instance;
            _instance.transform.parent = PersistentAnchor.Get();
        }
        else
        {
            Destroy(instance.gameObject);
       }
    }

    void OnDestroy()
    {
        // Clears the slot only when the registered instance is the one being destroyed, so
        // destroying a rejected duplicate leaves it intact.
        if (_instance == this)
        {
            _instance = null;
        }
    }
    
    public void OnApplicationQuit()
    {
        applicationIsQuitting = true;
    }
}
