/*
 * Keeps one ABTestManager that asks ContentManager to download each id in contentsIds and waits
 * until that many ContentUpdated notifications have arrived. The singleton comes from the
 * abTestManager field of SWRVEManager. That manager is instantiated from the "SWRVE" resource
 * prefab when none exists. Start reassigns the singleton to the running object and keeps it across
 * scene loads.
 */
using UnityEngine;
using System.Collections;

public class ABTestManager : MonoBehaviour
{
    const string Tag = "[ABTestManager] ";
    public static string[] contentsIds = {"BOUNTIES"};
  
    static ABTestManager instance;

    /// <summary>
    /// Outstanding-notification counter: set to the id count before downloads start and counted
    /// down by the handler added in Start; the wait loops spin while it is above zero.
    /// </summary>
    int contentToLoad;

    public static ABTestManager Instance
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
        instance = SWRVEManager.instance.abTestManager;
    }

    // Use this for initialization
    void Start()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
        // The handler counts down for any resource id, not only those in contentsIds, and each run
        // of Start adds one more handler.
        ContentManager.ContentUpdated += msg =>
            {
                contentToLoad --;
            };
    }


    /// <summary>
    /// Does nothing while no instance exists; unlike Instance, it never creates one.
    /// </summary>
    public static void UpdateContentNow()
    {
        if (instance != null)
        {
            instance.UpdateContentInRun();
        }
    }

    /// <summary>
    /// Starts every download without setting contentToLoad or waiting for the results.
    /// </summary>
    public void UpdateContent()
    {
        for(int i = 0; i < contentsIds.Length; i++)
        {
            ContentManager.Instance.DownloadContent(contentsIds[i]);
        }
    }

    /// <summary>
    /// Waits one frame, then requests one id per frame. ContentManager.DownloadContent raises
    /// ContentUpdated before returning, so with the single "BOUNTIES" id the counter goes from 1 to
    /// 0 during the request loop and the wait loop exits at once.
    /// </summary>
    public IEnumerator LoadContents()
    {
        yield return null;
        contentToLoad = contentsIds.Length;
        int i = 0;
        while(i<contentsIds.Length){
            ContentManager.Instance.DownloadContent(contentsIds[i]);
            yield return null;
            i ++;
        }
        while(contentToLoad > 0)
        {
            yield return null;
        }

        // A further one-second pause before the coroutine ends.
        yield return new WaitForSeconds(1);

    }

    public void UpdateContentInRun()
    {
        StartCoroutine(ForcedLoadContents());
    }

    /// <summary>
    /// Runs the same steps as LoadContents and is the coroutine started by UpdateContentInRun and
    /// UpdateContentNow.
    /// </summary>
    public IEnumerator ForcedLoadContents()
    {
        yield return null;
        contentToLoad = contentsIds.Length;
        int i = 0;
        while (i < contentsIds.Length)
        {
            ContentManager.Instance.DownloadContent(contentsIds[i]);
            yield return null;
            i++;
        }
        while (contentToLoad > 0)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1);

    }

}
