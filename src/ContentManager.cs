/*
 * Reads per-resource settings from PlayerPrefs under keys that start with the resource id, and
 * raises ContentUpdated with that id when a request finishes, fails or is saved. Content is
 * written as "<name>.txt" in the persistent data path. It is encrypted with DESEncryption when a
 * public key is supplied and decrypted the same way by LoadContent. The instance is the
 * contentManager field of SWRVEManager, which is instantiated from the "SWRVE" resource if
 * missing. GetContent polls a WWW request with an inactivity timeout and routes the outcome to
 * DownloadedContent or Error.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;

public class ContentManager : MonoBehaviour
{
    private const string _tag = "[ContentManager] ";
    static ContentManager instance;

    /// <summary>
    /// A public static delegate field, not an event, so any code can assign or invoke it.
    /// Subscribers get the resource id on success and on error alike.
    /// </summary>
    public static Action<string> ContentUpdated;

    public static ContentManager Instance
    {
        get
        {
            if (instance == null)
            {
                Create();
            }
            return instance;
        }
    }

    private static void Create()
    {
        if (SWRVEManager.instance == null) {
            GameObject swrve = Instantiate(Resources.Load("SWRVE")) as GameObject;
            SWRVEManager.instance = swrve.GetComponent<SWRVEManager> ();
        }
        instance = SWRVEManager.instance.contentManager;
    }

    /// <summary>
    /// Reads the stored url and version and then raises ContentUpdated right away, before
    /// returning; ABTestManager counts these calls to know when loading is done.
    /// </summary>
    public void DownloadContent(string resourceId)
    {
        string url = PlayerPrefs.GetString(resourceId + "DefaultContentUrl", string.Empty);
        string version = PlayerPrefs.GetString(resourceId + "ContentVersion", "1.0");
        if (ContentUpdated != null)
        {
            ContentUpdated(resourceId);
        }
    }

    public void ForcedDownloadContent(string resourceId)
    {
        string url = PlayerPrefs.GetString(resourceId + "DefaultContentUrl", string.Empty);
        string version = PlayerPrefs.GetString(resourceId + "ContentVersion", "1.0");
        if (ContentUpdated != null)
        {
            ContentUpdated(resourceId);
        }
    }

    /// <summary>
    /// Waits one frame, then polls every 0.1 s. waitTime counts down by the frame delta and is
    /// reset to 5 whenever more bytes have arrived, so the limit measures time without progress
    /// rather than total download time.
    /// </summary>
    public IEnumerator GetContent(WWW request, string resourceId)
    {
        //Wait for swrve to update by one frame.
        yield return null;
        int bytesDownloaded = 0;
        float waitTime = 5;
        // The using block disposes the request however the coroutine ends, including through yield
        // break.
        using (request)
        {
            while (!request.isDone && waitTime > 0)
            {
                waitTime -= Time.deltaTime;
                if (bytesDownloaded < request.bytesDownloaded)
                {
                    waitTime = 5;
                    bytesDownloaded = request.bytesDownloaded;
                }
                yield return new WaitForSeconds(0.1f);
            }

            // A stalled download is reported through Error with the message "TimeOutError".
            if (waitTime < 0)
            {
                Error(resourceId,"TimeOutError");
                yield break;
            }

            if (string.IsNullOrEmpty(request.error))
            {
                DownloadedContent(request.text, resourceId);
            }
            else
            {
                Error(resourceId,request.error);
                yield break;
            }
        }
    }

    private void DownloadedContent(string content, string resourceId)
    {
    }

    /// <summary>
    /// The name is always stored. The key is stored and the content encrypted only when publicKey
    /// is neither "null" nor empty; otherwise the text is written to disk as is, replacing any
    /// earlier file of that name.
    /// </summary>
    private void SaveContent(string name, string publicKey, string content, string resourceId)
    {
        PlayerPrefs.SetString(resourceId + "name", name);
        if (publicKey != "null" && publicKey != string.Empty)
        {
            PlayerPrefs.SetString(resourceId + "publicKey", publicKey);
            content = DESEncryption.Encrypt(content, publicKey);
        }
        File.WriteAllText(Application.persistentDataPath + "/" + name + ".txt", content);
        if (ContentUpdated != null)
        {
            ContentUpdated(resourceId);
        }
    }

    /// <summary>
    /// The file name defaults to resourceId when none is stored. The result is empty when the name
    /// is empty or "null", when the file is missing, or when decryption with the stored key fails.
    /// Otherwise it is the file text, decrypted when a key is stored.
    /// </summary>
    public static string LoadContent(string resourceId)
    {
        string name = PlayerPrefs.GetString(resourceId + "name", resourceId);
        if (name != string.Empty && name != "null" && File.Exists(Application.persistentDataPath + "/" + name + ".txt"))
        {
            string publicKey = PlayerPrefs.GetString(resourceId + "publicKey", string.Empty);
            string content = File.ReadAllText(Application.persistentDataPath + "/" + name + ".txt");
            if (publicKey != "null" && publicKey != string.Empty)
            {
                string contentDecrypted;
                if (DESEncryption.TryDecrypt(content, publicKey, out contentDecrypted))
                {
                    return contentDecrypted;
                }
                return string.Empty;
            }
            return content;
        }
        return string.Empty;
    }


    /// <summary>
    /// Raises ContentUpdated just as success does, so code that waits for notifications treats a
    /// failed resource as finished.
    /// </summary>
    public void Error(string resourceId, string msg)
    {
        if (ContentUpdated != null)
        {
            ContentUpdated(resourceId);
        }
    }
}
