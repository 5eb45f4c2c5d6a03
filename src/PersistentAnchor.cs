/*
 * Lazily creates one GameObject marked DontDestroyOnLoad and hands out its Transform, so that
 * anything parented under it survives scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public static class PersistentAnchor
{
    private static Transform anchor;
    /// <summary>
    /// Set only by Create, so repeated calls reuse the same object instead of creating another one.
    /// </summary>
    private static bool created = false;

    public static Transform Get()
    {
        if (!created)
        {
            Create();
        }
        return anchor;
    }

    public static void Create()
    {
        if (!created)
        {
            GameObject obj = new GameObject("PersistentAnchor");
            GameObject.DontDestroyOnLoad(obj);
            anchor = obj.transform;
            created = true;
        }
    }
}
