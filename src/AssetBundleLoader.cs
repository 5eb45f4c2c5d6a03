/*
 * Loads one asset bundle by name and reports the outcome as a single LoadingStatus through
 * onComplete. LoadAssetBundle waits for Unity's cache to be ready and stores the name. It then
 * runs LoadAssetBundleC on StaticCoroutineAnchor, which loads from cache, downloads, or takes the
 * offline path. The download path checks carrier permission and free disk space before fetching.
 * The stored bundleName is the state shared by every step, including CancelDownload.
 */
using MIVEFEN.AssetBundles;
using System.Collections;
using UnityEngine;
using System;

public class AssetBundleLoader
{
    /// <summary>
    /// Bytes that must stay free after the download; with zero the bundle only has to fit in the
    /// free space.
    /// </summary>
    public ulong freeSpaceBuffer = 0;

    private string bundleName;

    public Action<LoadingStatus> onComplete;
    public Action onDownloadStarted;

    private bool allowedDownloadViaCarrier;

    public AssetBundleLoader(Action<LoadingStatus> OnComplete)
    {
        // Adding to a null delegate yields just OnComplete; if OnComplete is null the field stays
        // null, which Complete tolerates.
        onComplete += OnComplete;
    }

    /// <summary>
    /// The backing field is false by default, so downloads over a carrier are refused unless a
    /// subclass overrides this.
    /// </summary>
    public virtual bool IsAllowedViaCarrier()
    {
        return allowedDownloadViaCarrier;
    }

    protected void Complete(LoadingStatus status)
    {
        if (onComplete != null)
        {
            onComplete(status);
        }
    }

    public void CancelDownload()
    {
        AssetBundleManager.CancelDownload(bundleName);

        // UserCancel is reported whether or not a download was actually running.
        Complete(LoadingStatus.UserCancel);
    }

    public IEnumerator LoadAssetBundle(string bundleName)
    {
        while (!Caching.ready)
        {
            yield return null;
        }

        this.bundleName = bundleName;

        // Every branch of LoadAssetBundleC reports exactly one status, so the caller resumes after
        // onComplete has fired.
        yield return StaticCoroutineAnchor.StartCoro(LoadAssetBundleC());
    }

    private IEnumerator LoadAssetBundleC()
    {
        // Cached bundles are loaded without any internet, carrier or space checks.
        if (AssetBundleManager.IsCached(bundleName))
        {
            yield return AssetBundleManager.LoadAssetBundle(bundleName);

            Complete(LoadingStatus.Downloaded);
        }
        else if (ConnectionState.IsInternetAvailable())
        {
            yield return DownloadScenario();
        }
        else
        {
            NoInternetLoadingScenario();
        }
    }

    private IEnumerator DownloadScenario()
    {
        if (AssetBundleManager.IsCached(bundleName) == false)
        {
            if (ConnectionState.IsInternetViaCarrier() == false || IsAllowedViaCarrier())
            {
                // Unsigned subtraction: the buffer is compared with free space first so the
                // result cannot wrap.
                var freeSpace = AssetBundleManager.GetFreeSpaceBytes();
                // Example: 500 MB free, 100 MB buffer, 450 MB bundle gives 400 MB usable, which is
                // less than 450, so NoSpace is reported.
                if (freeSpace < freeSpaceBuffer || freeSpace - freeSpaceBuffer < GetBundleSize())
                {
                    Complete(LoadingStatus.NoSpace);
                }
                else
                {
                    if (onDownloadStarted != null)
                    {
                        onDownloadStarted();
                    }

                    yield return AssetBundleManager.LoadAssetBundle(bundleName);

                    // Success is judged by whether the bundle is cached afterwards, not by the
                    // load call itself.
                    if (AssetBundleManager.IsCached(bundleName))
                    {
                        Complete(LoadingStatus.Downloaded);
                    }
                    else
                    {
                        Complete(LoadingStatus.DownloadError);
                    }
                }
            }
            else
            {
                Complete(LoadingStatus.NoCelluarAgreement);
            }
        }
        else
        {
            Complete(LoadingStatus.Downloaded);
        }
    }

    private void NoInternetLoadingScenario()
    {
        if (AssetBundleManager.IsCached(bundleName))
        {
            Complete(LoadingStatus.Downloaded);
        }
        else
        {
            Complete(LoadingStatus.NoInternet);
        }
    }

    private ulong GetBundleSize()
    {
        AssetBundleInfo bundle = AssetBundleManager.GetBundleInfo(bundleName);

        if (bundle != null)
        {
            // The cast to ulong comes before the multiply so large sizes cannot overflow an int;
            // 2048 KB becomes 2,097,152 bytes. An unknown bundle counts as 0, so only the buffer
            // is checked.
            return (ulong)bundle.sizeInKB * 1024;
        }

        return 0;
    }

    /// <summary>
    /// This class only reports NoSpace, NoInternet, NoCelluarAgreement, UserCancel, DownloadError
    /// and Downloaded.
    /// </summary>
    public enum LoadingStatus
    {
        NoSpace = 0,
        NoInternet,
        BadConfig,
        NoCelluarAgreement,
        UserCancel,
        DownloadError,
        Downloaded,
        Loaded,
        BundleNotFound,
        AssetNotFound,
        AssetNotDownloaded
    }
}
