/*
 * Keeps one GunBundleElement per gun, keyed by its asset bundle name, and reacts to their loading
 * results. Each status is shown through the DownloadAssistant, a cellular-data popup is raised
 * when a download needs consent, and a loaded prefab is passed to the gun selection camera. Init
 * must run before the other methods, since they all look bundles up in the dictionary it builds.
 * Enable and Disable attach and detach the assistant's download and cancel requests.
 */
using System;
using System.Collections.Generic;
using MIVEFEN.ProjectModificators;
using UnityEngine;

public class GunPageBundleManager : MonoBehaviour
{
    //name of assetbundle to download
    const string gunBundleFormat = "guns/gun{0}asset";
    //name of prefab which containing in assetbundle
    const string bundlePrefabFormat = "PostGameWeapon{0}";

    public Dictionary<string, GunBundleElement> gunBundles;

    public GunSelecionCameraController gunSelectionCameraController;
    public DownloadAssistant downloadAssistant;

    public static bool ask3G;
    public GunSelectionController gunController;
    public GunStatusHelper gunStatusHelper;

    /// <summary>
    /// Converts a 0-based gun index into its bundle key; an index with no entry makes the
    /// dictionary lookup throw KeyNotFoundException.
    /// </summary>
    public GunBundleElement this[int key] { get { return gunBundles[string.Format(gunBundleFormat, key + 1)]; } }

    private static Action caz;
    public static bool isAllowedViaCarrier = false;

    public void Init() //Called by gun page when it spawns.
    {
        gunBundles = new Dictionary<string, GunBundleElement>();
        string gunBundleName;
        for (int i = 0; i < Constants.gunCount; i++)
        {
            gunBundleName = string.Format(gunBundleFormat, i + 1);
            GunBundleElement gunBundle = new GunBundleElement(OnComplete);
            gunBundle.Init(i, gunBundleName, string.Format(bundlePrefabFormat, i + 1), new AssetBundleElement.OnAssetLoaded(OnLoadedAsset));
            gunBundles.Add(gunBundleName, gunBundle);
        }
    }

    void OnComplete(AssetBundleLoader.LoadingStatus status)
    {
        // Every status is shown on the assistant; only NoCelluarAgreement and Loaded lead to
        // further work below.
        downloadAssistant.SetStatus(status.ToString());
        switch (status)
        {
            case AssetBundleLoader.LoadingStatus.NoSpace:
                break;
            case AssetBundleLoader.LoadingStatus.NoInternet:
                break;
            case AssetBundleLoader.LoadingStatus.BadConfig:
                break;
            case AssetBundleLoader.LoadingStatus.NoCelluarAgreement:
                // The popup appears the first time consent is needed, and after that only when the
                // selected gun's bundle was requested by the user; ask3G is static, so the first
                // prompt counts for all instances.
                if (!ask3G || gunBundles[string.Format(gunBundleFormat, GunSelectionController.instance.selectedGunGroup + 1)].status == AssetBundleElement.BundleStatus.UserDownloading)
                {
                    ask3G = true;

                    // The first callback only closes the popup; the second allows carrier
                    // downloads and rechecks the selected gun's bundle with the assistant
                    // attached.
                    PopupHelper.CreateInfoPopup(string.Empty, "#AgreeFor 3g#", "button_ok", () => { PopupHelper.ClosePopup(true); }, () =>
                    {
                        isAllowedViaCarrier = true;
                        gunBundles[string.Format(gunBundleFormat, GunSelectionController.instance.selectedGunGroup + 1)].CheckStatus(true, downloadAssistant);
                        PopupHelper.ClosePopup(true);
                    });
                }
                break;
            case AssetBundleLoader.LoadingStatus.UserCancel:
                break;
            case AssetBundleLoader.LoadingStatus.DownloadError:
                break;
            case AssetBundleLoader.LoadingStatus.Downloaded:
                break;
            case AssetBundleLoader.LoadingStatus.Loaded:
                gunController.UpdateButtons();
                break;
            case AssetBundleLoader.LoadingStatus.BundleNotFound:
                break;
            case AssetBundleLoader.LoadingStatus.AssetNotFound:
                break;
            case AssetBundleLoader.LoadingStatus.AssetNotDownloaded:
                break;
            default:
                break;
        }
    }

    public void Enable()
    {
        downloadAssistant.cancelDL += CancelDownload;
        downloadAssistant.userDL += UserDownload;
    }

    public void Disable()
    {
        downloadAssistant.cancelDL -= CancelDownload;
        downloadAssistant.userDL -= UserDownload;

        foreach (KeyValuePair<string, GunBundleElement> keyValuePair in gunBundles)
        {
            // Every bundle gets CheckStatus(false) before the assistant itself is disabled.
            keyValuePair.Value.CheckStatus(false);
        }
        downloadAssistant.Disable();
    }

    public void CheckStatus(int i)
    {
        foreach (KeyValuePair<string, GunBundleElement> keyValuePair in gunBundles)
        {
            keyValuePair.Value.CheckStatus(false);
        }
        // All bundles are checked with false first, so only gun i ends up checked with the
        // assistant.
        gunBundles[string.Format(gunBundleFormat, i + 1)].CheckStatus(true, downloadAssistant);
    }

    public void UserDownload(string id)
    {
        // The status is set before CheckStatus so that a cellular prompt raised by this request
        // passes the UserDownloading test in OnComplete.
        gunBundles[id].status = AssetBundleElement.BundleStatus.UserDownloading;
        gunBundles[id].CheckStatus(true, downloadAssistant);
    }

    void OnLoadedAsset(int index, GameObject obj)
    {
        // Marks the bundle Available and hands the prefab to the camera controller under the same
        // 0-based index.
        gunBundles[string.Format(gunBundleFormat, index + 1)].status = AssetBundleElement.BundleStatus.Available;
        gunSelectionCameraController.SetGunPrefab(index, obj);
    }

    public void CancelDownload(string id)
    {
        gunBundles[id].UserCancel();
    }
}
