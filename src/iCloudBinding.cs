/*
 * Routes every key-value storage call either to iCloudBinding or to Unity's PlayerPrefs, based on
 * one static flag. The flag is read on each call, so changing it switches backends for every later
 * read and write. The getters in iCloudBinding read from PlayerPrefs. Its static constructor makes
 * sure a persistent GameObject with an iCloudEvents component exists before any of its members
 * run.
 */
using UnityEngine;

public static class DistributedPrefs
{
    /// <summary>
    /// Checked on every call; false routes everything to PlayerPrefs.
    /// </summary>
    public static bool useDistributedStorage = false;

    public static void Init()
    {
        if (useDistributedStorage)
        {
            iCloudBinding.Init();
            // Leaves an "iCloudReady" marker in PlayerPrefs, not in the distributed store, so it
            // stays on the device.
            PlayerPrefs.SetInt("iCloudReady", 1);
        }
    }

    public static void SetInt(string key, int value)
    {
        if (useDistributedStorage)
        {
            iCloudBinding.SetInt(key, value);
        }
        else
        {
            PlayerPrefs.SetInt(key, value);
        }
    }

    public static void SetFloat(string key, float value)
    {
        if (useDistributedStorage)
        {
            iCloudBinding.SetFloat(key, value);
        }
        else
        {
            PlayerPrefs.SetFloat(key, value);
        }
    }

    public static void SetString(string key, string value)
    {
        if (useDistributedStorage)
        {
            iCloudBinding.SetString(key, value);
        }
        else
        {
            PlayerPrefs.SetString(key, value);
        }
    }

    public static void DeleteKey(string key)
    {
        if (useDistributedStorage)
        {
            iCloudBinding.DeleteKey(key);
        }
        else
        {
            PlayerPrefs.DeleteKey(key);
        }
    }

    public static void DeleteAll()
    {
        if (useDistributedStorage)
        {
            iCloudBinding.DeleteAll();
        }
        else
        {
            PlayerPrefs.DeleteAll();
        }
    }

    public static bool HasKey(string key)
    {
        if (useDistributedStorage)
        {
            return iCloudBinding.HasKey(key);
        }
        else
        {
            return PlayerPrefs.HasKey(key);
        }
    }

    /// <summary>
    /// The default comes back when the key is absent, from either backend.
    /// </summary>
    public static int GetInt(string key, int defaultValue = 0)
    {
        if (useDistributedStorage)
        {
            return iCloudBinding.GetInt(key, defaultValue);
        }
        else
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }
    }

    public static float GetFloat(string key, float defaultValue = 0)
    {
        if (useDistributedStorage)
        {
            return iCloudBinding.GetFloat(key, defaultValue);
        }
        else
        {
            return PlayerPrefs.GetFloat(key, defaultValue);
        }
    }

    public static string GetString(string key, string defaultValue = "")
    {
        if (useDistributedStorage)
        {
            return iCloudBinding.GetString(key, defaultValue);
        }
        else
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }
    }

    /// <summary>
    /// Only the selected backend is flushed, so data written before a backend switch is not flushed
    /// by this call.
    /// </summary>
    public static void Save()
    {
        if (useDistributedStorage)
        {
            iCloudBinding.Save();
        }
        else
        {
            PlayerPrefs.Save();
        }
    }
}

/// <summary>
/// iCloud event binding.
/// </summary>
public static class iCloudBinding
{
    /// <summary>
    /// Runs once, before the first use of any iCloudBinding member. It creates the listener object
    /// only if no iCloudEvents exists, and marks it DontDestroyOnLoad so it survives scene loads.
    /// </summary>
    static iCloudBinding()
    {
        if(GameObject.FindObjectOfType<iCloudEvents>() == null)
        {
            GameObject go = new GameObject("iCloudEventListener");
            go.AddComponent<iCloudEvents>();
            GameObject.DontDestroyOnLoad(go);
        }
    }

    public static void Init() { }

    public static void SetInt(string key, int value) { }

    public static void SetFloat(string key, float value) { }

    public static void SetString(string key, string value) { }

    public static void DeleteKey(string key) { }

    public static void DeleteAll() { }

    /// <summary>
    /// Read calls go to PlayerPrefs with the same key and default, so reads give the device's local
    /// values.
    /// </summary>
    public static bool HasKey(string key) 
    {
        return PlayerPrefs.HasKey(key);
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static float GetFloat(string key, float defaultValue = 0)
    {
        return PlayerPrefs.GetFloat(key, defaultValue);
    }

    public static string GetString(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void Save() { }

    public static void UseICloudPrompt() { }

    public static void UseICloudPrompt(string title, string question, string iCloudBtn, string localBtn) { }
}
