/*
 * Connects an asset bundle loader to an on-screen download assistant and turns the loader's
 * outcomes into messages for the user. Awake subscribes handlers to the loader's events and to
 * AssetBundleManager's static download-request event, so assistant and loader must be assigned
 * before Awake runs. StartLoadingBundles starts the loader's coroutine. The no-connection,
 * not-enough-space and bad-config handlers hide the assistant and show a one-button popup whose
 * button calls StartLoadingBundles again, forming a retry loop.
 */
using MIVEFEN.AssetBundles;
using UnityEngine;
using UnityEngine.UI;

public class InitialAssetManager : MonoBehaviour
{
    public DownloadAssistantInitial assistant;
    public AssetBundleMainLoader loader;
    public string selectedBundle;
    public int currentSelectedConfig;
    public ulong remainingFreeSpace;
    private int selectedBundleNo = 1;
    public uint freeSpace = 10;
    public bool allBundleReady
    {
        get
        {
            return true;
        }
    }

    public void StartLoadingBundles()
    {               
        // The loader's coroutine runs on this component, so it stops if this GameObject is
        // deactivated or destroyed.
        StartCoroutine(loader.StartLoading());        
    }
    // Use this for initialization
    void Awake()
    {
        remainingFreeSpace = freeSpace;
        assistant.onResume += loader.StartBundleDownload;
        assistant.onCancel += loader.CancelDownloading;
        loader.onUserDownload += OnUserDownload;
        loader.onBadConfig += BadConfig;
        loader.onNotEnoughSpace += NotEnoughSpace;
        loader.onUserCancel += UserCancel;
        loader.onNoConnection += NoConnection;
        loader.onCellularPopupLock += CellularLock;
        loader.onInitLoaded += OnInitLoaded;        
        loader.onDownloadStarted += OnDownloadStarted;
        AssetBundleManager.BundleDownloadRequestedEvent += BundleDownloadStarted;
    }

    void OnDownloadStarted(int bundleToDownloadCount)
    {
        assistant.SetBundleToDownloadCount(bundleToDownloadCount);
    }


    void OnDestroy()
    {
        // The static event outlives this object, so without this removal it would keep a reference
        // to this component and call into it after destruction.
        AssetBundleManager.BundleDownloadRequestedEvent -= BundleDownloadStarted;
    }

    void BundleDownloadStarted(AssetBundleInfo bundle)
    {
        assistant.SetDownloadBundle(bundle);
        assistant.StartDownloading();
    }

    public void UserDownload()
    {
        loader.UserDownload();
    }

    void OnInitLoaded(bool loaded)
    {
        assistant.Disable();
    }

    void CellularLock()
    {
        assistant.Disable();
    }
    void NoConnection()
    {
        assistant.Disable();
        PopupHelper.CreatePopupOneBtn("Game need to download additional data.\nCheck your internet connection and try again", "button_try_again", new Vector3(0, 0, -3), StartLoadingBundles);
    }
    void UserCancel()
    {
        assistant.StartDownloading();
        // Shows the pending size in binary units, for example "Download additional data(about
        // 1.50MB)".
        assistant.SetStatus(string.Format("Download additional data(about {0})", HumanReadableByteCount(loader.GetBundlesToDownloadSize(true), false)));
    }
    void NotEnoughSpace()
    {
        assistant.Disable();
        // Needed space is the download size plus loader.freeSpaceBuffer, and the shortfall is that
        // minus current free space; for example 500 MB to download, a 100 MB buffer and 450 MB
        // free show 600 MB needed and 150 MB short.
        PopupHelper.CreatePopupOneBtn(string.Format("Not enough free space.\nGame is about to download additional data (about {0})..\n You need {1}.\n You have {2}\n Retry after cleaning.",
                                                    HumanReadableByteCount(loader.GetBundlesToDownloadSize(true) + loader.freeSpaceBuffer, false),
                                                    HumanReadableByteCount(loader.GetBundlesToDownloadSize(true) + loader.freeSpaceBuffer - AssetBundleManager.GetFreeSpaceBytes(), false),
                                                    HumanReadableByteCount(AssetBundleManager.GetFreeSpaceBytes(), false)),
                                                    "button_retry", new Vector3(0, 0, -3), StartLoadingBundles);
    }
    void BadConfig()
    {
        assistant.Disable();
        PopupHelper.CreatePopupOneBtn("FATAL ERROR", "button_try_again", new Vector3(0, 0, -3), StartLoadingBundles);
    }

    private void OnUserDownload()
    {
    }

    private void Initialized(bool isCurrentConfig)
    {
    }

    public static string HumanReadableByteCount(long bytes, bool si)
    {
        // Finds the largest power of unit not above bytes through logarithms: with si false, 1536
        // gives exponent 1 (log ratio about 1.06), prefix 'K' and "1.50KB". Anything below unit,
        // negative values included, comes back as a plain count such as "512 B".
        int unit = si ? 1000 : 1024;
        if (bytes < unit)
        {
            return bytes + " B";
        }
        int exponent = (int)(Mathf.Log(bytes) / Mathf.Log(unit));
        // Index exponent - 1 maps exponent 1 to the first letter; the six letters reach exponent
        // 6, enough for the largest long and ulong values.
        string prefix = (si ? "kMGTPE" : "KMGTPE")[exponent - 1] + string.Empty;
        return string.Format("{0:0.00}{1}B", bytes / Mathf.Pow(unit, exponent), prefix);
    }

    public static string HumanReadableByteCount(ulong bytes, bool si)
    {
        // Same steps as the long overload, for unsigned sizes; bytes is cast to float before
        // dividing.
        uint unit = (uint)(si ? 1000 : 1024);
        if (bytes < unit)
        {
            return bytes + " B";
        }
        int exponent = (int)(Mathf.Log(bytes) / Mathf.Log(unit));
        string prefix = (si ? "kMGTPE" : "KMGTPE")[exponent - 1] + string.Empty;
        return string.Format("{0:0.00}{1}B", (float)bytes / Mathf.Pow(unit, exponent), prefix);
    }
}
