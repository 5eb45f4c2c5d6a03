/*
 * Drives start-up bundle loading: it fetches the config and builds the required bundle list, then
 * downloads whatever is not cached, destroys old assets and sets allBundleReady. The required list
 * is the bundles tagged "initial", the enemy bundles and every bundle already downloaded.
 * StartLoading is the entry point. It starts LoadAssetBundlesC through StartBundleDownload, keeps
 * that coroutine in loaderC, and then polls allBundleReady each frame. Problems that need the user
 * (no connection, not enough space, cellular lock) are raised as Action events rather than
 * returned. UserDownload and Download3GButtonAction restart the same chain, which rebuilds
 * bundleToDownload and replaces loaderC.
 */
using UnityEngine;
using MIVEFEN.AssetBundles;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;


namespace MIVEFEN.AssetBundles
{
    public class AssetBundleMainLoader : MonoBehaviour
    {
        #region publicVars

        public bool useLocal;
        /// <summary>
        /// Only index 2 is read, and only when useLocal is set, so the list needs at least three
        /// entries then.
        /// </summary>
        public List<string> editorConfig = new List<string>();
        /// <summary>
        /// Indexed by loader.currentSelectedConfig modulo the count; an empty list makes the modulo
        /// throw DivideByZeroException.
        /// </summary>
        public List<string> androidConfigs = new List<string>();
        /// <summary>
        /// Set only by DestroyOldAssets after cleanup; StartLoading waits on it.
        /// </summary>
        public bool allBundleReady;            // have loaded all initial Bundles

        // Scenario Variables
        public bool allowedDownloadViaCarrier;
        /// <summary>
        /// Added in bytes to the size of the uncached bundles when checking free space.
        /// </summary>
        public ulong freeSpaceBuffer = 0;

        #endregion

        #region privateVars

        private bool configLoaded;

        /// <summary>
        /// Read from the config in StartLoading; when true the offline path reports no connection
        /// even if everything is cached.
        /// </summary>
        private bool isContentBlocked;
        /// <summary>
        /// Reset to zero at the start of each run and incremented for every listed bundle, cached
        /// or not.
        /// </summary>
        private int currentBundleNumber;
        /// <summary>
        /// True while DownloadBundles iterates; it stays true if that loop stops early on a space
        /// or carrier problem.
        /// </summary>
        private bool isDownloadingBundles;

        public static bool simulateServer = true;

        #endregion

        #region Obsolete

        /// <summary>
        /// Holds the running loader so it can be stopped by UserDownload, CancelDownloading or
        /// DownloadBundles.
        /// </summary>
        public IEnumerator loaderC;

        // main events for game
        public Action onUserDownload;                        // user download all required Bundles
        public Action onBadConfig;                           // download fail and internet connection is fine
        public Action onUserCancel;                          // user cancel downloading
        public Action onCellularPopupLock;                   // download fail while user cellular internet is avable
        public Action onNoConnection;                        // download fail and internet connection is bad
        public Action onNotEnoughSpace;                      // download fail and space in device is not enough
        public Action<bool> onInitLoaded;                      // init bundle download done

        /// <summary>
        /// The count passed is the number of uncached bundles at the moment the download begins.
        /// </summary>
        public Action<int> onDownloadStarted;                // Download Started. Provides Bundle count which need to be downloaded.
        
        //cachedStage file
        public List<string> bundleToDownload;

        #endregion

        #region oldLoader

        public MainLoader loader;

        /// <summary>
        /// Example: with three Android configs and currentSelectedConfig 4, 4 % 3 = 1 selects
        /// androidConfigs[1]; useLocal ignores the index entirely.
        /// </summary>
        public string GetConfigURL()
        {
            int configIndex = loader.currentSelectedConfig;

            if (useLocal)
            {
                return editorConfig[2];
            }

            return androidConfigs[configIndex % androidConfigs.Count];
        }

        #endregion

        static string GetTag()
        {
            return "[AssetBundleMainLoader] ";
        }

        IEnumerator Start()
        {
            AssetBundleManager.DownloadHangedEvent += DownloadHanged;

            // Start runs as a coroutine and idles until Unity's cache reports ready.
            while (!Caching.ready)
            {
                yield return null;
            }
        }

        #region Main
        // start to get config and initial bundles
        public IEnumerator StartLoading()
        {
            AssetBundleManager.GetConfig(); // force get cached

            AssetBundleConfig.isLocal = useLocal; // boolean switch, it muste be false if we want to recieve config from server
            AssetBundleManager.ConfigURL = GetConfigURL();

            if (!configLoaded)
            {
                // The config is fetched and awaited only when configLoaded is false.
                yield return StartCoroutine(AssetBundleManager.GetConfig(true));
            }

            // Read after the fetch so the blocked flag reflects the current config.
            isContentBlocked = AssetBundleManager.IsBlockConfig();
            StartBundleDownload();

            // If loading ends in a failure event this loop keeps waiting until a later retry
            // completes cleanup.
            while (!allBundleReady)
            {
                yield return null;
            }

            HUDFPS.assetsVersion = AssetBundleManager.GetConfig().configVersion;
            HUDFPS.spawnVersion = AssetBundleManager.GetBundleInfo("enemyspawns/spawn1").version;
        }

        private void AssetBundlesLoaded(bool isCurrentConfig)
        {
            StartCoroutine(DestroyOldAssets(isCurrentConfig));
        }

        #endregion

        //-- Download by buttons
        #region UserActions

        public void StartBundleDownload()
        {
            // A previous loaderC is not stopped here; UserDownload stops it before calling this.
            loaderC = LoadAssetBundlesC();
            StartCoroutine(loaderC);
        }

        // user click download button in download popup
        public void UserDownload()
        {
            if (onUserDownload != null)
            {
                onUserDownload();
            }
            // Stopping the old run first keeps two loaders from walking bundleToDownload at once.
            if (loaderC != null) { StopCoroutine(loaderC); }

            StartBundleDownload();
        }

        //------------------------------------------------------

        // build list of bundle which must be downloaded

        List<string> CollectRequiredBundleToDownload()
        {
            List<string> bundleList;

            // collect initial bundles - meta and etc
            bundleList = AssetBundleManager.GetBundleIdsByTag("initial");

            // Union drops duplicates: ["meta","ui"] with ["ui","boss"] gives ["meta","ui","boss"].
            bundleList = bundleList.Union(GetEnemiesBundles()).ToList();

            return bundleList;
        }

        List<string> GetEnemiesBundles()
        {
            return GameDataHolder.GetEnemiesList();
        }

        #endregion

        #region AssetBundleDataForLoader

        // load all bundle from list

        public void LoadAssetBundles(List<string> bundleList = null)
        {
            // A supplied list is used as given, without the already-downloaded bundles appended;
            // null collects the required list instead.
            loaderC = LoadAssetBundlesC(bundleList);
            StartCoroutine(loaderC);
        }

        void OnEnd(Action<bool> OnComplete, bool isCurrentConfig)
        {
            // AssetBundlesLoaded only starts the cleanup coroutine, so OnComplete runs before
            // cleanup and allBundleReady are done.
            AssetBundlesLoaded(isCurrentConfig);

            if (OnComplete != null)
            {
                OnComplete(isCurrentConfig);
            }
        }
        // Load all assets from  TaskList. assets must be savet with specific tag
        // Actual start sequens for download bundles
        private IEnumerator LoadAssetBundlesC(List<string> bundleList = null)
        {
            if (bundleList == null)
            {
                bundleToDownload = CollectRequiredBundleToDownload();
                AddUserBundles(bundleToDownload);
            }
            else
            {
                bundleToDownload = bundleList;
            }
            currentBundleNumber = 0; 

            // When nothing is missing the network is never consulted.
            if (AreUserBundlesCached())                                     // if yes - finish
            {
                AssetBundlesLoaded(true);
            }
            else if (ConnectionState.IsInternetAvailable())
            {
                yield return DownloadScenario();
            }
            else
            {
                NoInternetLoadingScenario();                                // else if no internrt - show popup
            }
        }

        private IEnumerator DownloadScenario()
        {
            if (!AreUserBundlesCached()) {
                // Downloading is allowed on non-carrier connections, or on a carrier once the user
                // has agreed.
                if (ConnectionState.IsInternetViaCarrier() == false || allowedDownloadViaCarrier)
                {
                    // Only uncached bundles count toward the size; the buffer is added to the
                    // needed size.
                    if (AssetBundleManager.GetFreeSpaceBytes() < freeSpaceBuffer + GetBundlesSize(bundleToDownload))
                    {
                        NotEnoughSpace();
                    }
                    else
                    {
                        if (onDownloadStarted != null)
                        {
                            // The event fires before the first bundle is requested.
                            onDownloadStarted(GetBundlesToDownloadCount()); // number of downloand bundle
                        }

                        yield return DownloadBundles();

                        // The flag still being true means DownloadBundles stopped early and has
                        // already raised its event, so nothing more is reported.
                        if (isDownloadingBundles)
                        {
                            yield break;
                        }

                        if (AreUserBundlesCached())                         // if yes - finish
                        {
                            AssetBundlesLoaded(true);
                        }
                        else
                        {
                            // Bundles still missing after a full pass are reported as a connection
                            // problem with a restart as the retry.
                            SetForNoConnection(StartBundleDownload); //  download fail and internet connection is bad
                        }
                    }
                }
                else
                {
                    SetForNeedDownloadViaCarrier(Download3GButtonAction, SetUserNeedToDownload); // download fail while user cellular internet is avable
                }
            } else {
                // Reached only if the bundles became cached between the caller's check and this
                // one.
                AssetBundlesLoaded(true);
            }
        }

        private void NoInternetLoadingScenario()
        {

            // if stage is not blocked and Use oldstage config and all Bundle are Cached - skeep;
                if (!isContentBlocked)
                {
                if (!AssetBundleManager.UseOldConfg())
                {
                }

                    // The list is rebuilt here, replacing any list supplied to LoadAssetBundles.
                    bundleToDownload = CollectRequiredBundleToDownload();

                AddUserBundles(bundleToDownload);

                if (AreUserBundlesCached())         // if yes - finish
                    {
                        // false marks the cached content as not belonging to the current config;
                        // it flows to DestroyOldAssets and onInitLoaded.
                        AssetBundlesLoaded(false);
                    }
                    else
                    {
                        SetForNoConnection(StartBundleDownload);
                    }
            }
                else
                {
                    SetForNoConnection(StartBundleDownload); // else show
                }
        }

        // Append old files to bundle list
        private void AddUserBundles(List<string> bundleToDownload)
        {
            // Appends in place to the caller's list; the Contains check keeps names unique, at a
            // cost linear in the list per added name.
            List<DownloadedBundleInfo> downloadedBundle = AssetBundleManager.GetDownloadedFiles();

            for (int i = 0; i<downloadedBundle.Count; i++)
            {
                if (!bundleToDownload.Contains(downloadedBundle[i].bundleName)) {
                    bundleToDownload.Add(downloadedBundle[i].bundleName);
                }
            }
        }

        private void NotEnoughSpace()
        {
            SetNotEnoughSpace(StartBundleDownload);
        }
        // start to download one bundle. continue until all download 
        private IEnumerator DownloadBundles()
        {
            isDownloadingBundles = true;

            foreach (string bundleName in bundleToDownload)
            {
                currentBundleNumber++;

                if (ConnectionState.IsInternetViaCarrier() == false || allowedDownloadViaCarrier)
                {
                    // The required size is recomputed for each bundle over the still-uncached set,
                    // so it shrinks as bundles arrive. For example, 300 MB remaining plus a 50 MB
                    // buffer needs 350 MB free.
                    if (AssetBundleManager.GetFreeSpaceBytes() < freeSpaceBuffer + GetBundlesSize(bundleToDownload))
                    {
                        NotEnoughSpace();
                        // Stops the whole loader chain, not just this loop.
                        StopCoroutine(loaderC);

                        yield break;
                    }
                }
                else
                {
                    SetForNeedDownloadViaCarrier(Download3GButtonAction, SetUserNeedToDownload);
                    StopCoroutine(loaderC);

                    yield break;
                }

                yield return DownloadBundleIfNotCached(bundleName);
            }

            // Cleared only after every bundle has been handled.
            isDownloadingBundles = false;
        }

        private IEnumerator DownloadBundleIfNotCached(string bundleName)
        {
            if (!AssetBundleManager.IsCached(bundleName))
            {
                yield return AssetBundleManager.LoadAssetBundle(bundleName);
            }
            else
            {
                // Cached bundles still cost one frame, so the loop never finishes within a single
                // frame.
                yield return null;
            }
        }

        private IEnumerator DestroyOldAssets(bool isCurrentConfig)
        {
            // Old assets are destroyed and awaited before everything is unloaded and readiness is
            // signalled.
            yield return StartCoroutine(AssetBundleManager.DestroyOldAssets(isCurrentConfig));

            AssetBundleManager.UnloadAll(true);

            allBundleReady = true;
            if (onInitLoaded != null)
            {
                onInitLoaded(isCurrentConfig);
            }
        }

        #endregion

        #region BundleSize

        private bool AreUserBundlesCached()
        {
            // Completeness is defined as zero uncached names in bundleToDownload.
            return GetBundlesToDownloadCount() == 0;
        }

        public ulong GetBundlesToDownloadSize(bool uncachedOnly = true)
        {
            return GetBundlesSize(bundleToDownload, uncachedOnly);
        }

        private ulong GetBundlesSize(List<string> bundleIDs, bool uncachedOnly = true)
        {
            // KB are converted to bytes after widening to ulong, so the multiply is done in 64
            // bits.
            ulong sizeInKB = (ulong)AssetBundleManager.GetTotalSizeInKBForBundles(bundleIDs, uncachedOnly);

            return sizeInKB * 1024;
        }

        /// <summary>
        /// Returns the number of bundles which still need to be downloaded to complete the set
        /// </summary>
        /// <returns></returns>
        private int GetBundlesToDownloadCount()
        {
            // Counts names in bundleToDownload that are not yet cached.
            int count = 0;

            foreach (string bundle in bundleToDownload)
            {
                if (!AssetBundleManager.IsCached(bundle))
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Returns a collection of all bundles which still need to be downloaded to complete the set
        /// </summary>
        /// <returns></returns>
        private List<string> GetBundlesToDownload()
        {
            List<string> incompleteBundles = new List<string>();

            foreach (string bundle in bundleToDownload)
            {
                if (!AssetBundleManager.IsCached(bundle))
                {
                    incompleteBundles.Add(bundle);
                }
            }

            return incompleteBundles;
        }

        #endregion

        #region CallEvents

        private void SetForBadConfig()
        {
            if (onBadConfig != null)
            {
                onBadConfig();
            }
        }

        private void SetNotEnoughSpace(Action button1Action)
        {
            if (onNotEnoughSpace != null)
            {
                onNotEnoughSpace();
            }
        }

        public void SetUserNeedToDownload()
        {
            if (onUserCancel != null) 
            {
                onUserCancel();
            }
        }

        public void CancelDownloading()
        {
            // Active downloads are cancelled before the loader stops, and no event is raised for
            // this.
            AssetBundleManager.CancelAllDownloads();

            StopCoroutine(loaderC);
        }

        private void SetForNeedDownload()
        {
        }

        private void SetForNeedDownloadViaCarrier(Action button1Action, Action button2Action)
        {
            if ( onCellularPopupLock != null)
            {
                onCellularPopupLock();
            }
        }

        private void SetForNoConnection(Action buttonAction)
        {
            if (onNoConnection != null)
            {
                onNoConnection();
            }
        }

        public void DownloadButtonAction()
        {
        }

        public void Download3GButtonAction()
        {
            // The carrier permission stays granted for the rest of this component's lifetime, and
            // the loader restarts without stopping the previous loaderC.
            allowedDownloadViaCarrier = true;
            StartBundleDownload();
        }

        #endregion

        private void DownloadHanged(string id)
        {
        }
    }
}
