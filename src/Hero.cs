/*
 * Shows the equipped gun in the player model's hand. The model is first posed for the gun group,
 * then the gun prefab is loaded from an asset bundle, scaled, parented to the hand transform
 * picked by its GunPreview ID and left hidden until ShowGun.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MIVEFEN.AssetBundles;
using Prime31;

public class Hero : MonoBehaviour
{
	public Transform[] weaponTransforms;
    public GunPreview fakeGun;

    public Animation playerModelAnimation;

	int spawneGunID;
    private GameObject gunGo;

    /// <summary>
    /// IDs are 1-based: 1 returns weaponTransforms[0], while 0 or a value past the array length
    /// throws.
    /// </summary>
    public Transform GetGunTransform(int no)
    {
        return weaponTransforms[no - 1];
    }

    public void ShowGun()
    {
        if (gunGo != null)
        {
            gunGo.SetActive(true);
        }
    }

    public void HideGun()
    {
        if (gunGo != null)
        {
            gunGo.SetActive(false);
        }
    }

    public void SpawnGunDebug(int no)
    {
        // With a gunUpgradeCount of 3, no 2 gives gun ID 7.
        PlayerData.equippedGunID = no * Constants.gunUpgradeCount + 1;
        StartCoroutine(SamplePlayerPose(no));
        // The one-second delay is needed because SpawnGun ends by hiding the gun.
        Invoke("ShowGun", 1f);
    }

    IEnumerator SpawnGun()
    {
        if (gunGo != null)
        {
            // If the same gun is already spawned, it is only hidden, not reloaded.
            if (spawneGunID == PlayerData.equippedGunID)
            {
                gunGo.SetActive(false);
                yield break;
            }

            Destroy(gunGo);
            gunGo = null;
        }

        int equippedGunID = PlayerData.equippedGunID;
        int equipedGunGroup = PlayerData.equippedGunGroup;

        var gunData = GameDataHolder.GetGun(equippedGunID);
        var bundleName = "guns/gun" + gunData.gunID + "asset";
        yield return AssetBundleManager.LoadAssetBundle(bundleName);
        var loadCoro = new CoroutineWithData(CoroutineManager.Instance, AssetBundleManager.GetAssetFromBundle(bundleName, "PostGameWeapon" + gunData.gunID, () => { }, () => { }));
        yield return loadCoro.coroutine;

        // If loading fails gunGo stays null and the scaling and parenting below are skipped.
        if (loadCoro.result != null)
        {
            gunGo = Instantiate(loadCoro.result) as GameObject;
            spawneGunID = equippedGunID;
        }

        if (gunGo == null)
        {
            yield break;
        }

        // Gun groups listed in premiumGunsArray are shown at 0.69 scale.
        for (int i=Constants.premiumGunsArray.Length-1;i>=0;--i)
        {
            if (equipedGunGroup == Constants.premiumGunsArray[i])
            {
                gunGo.transform.localScale = Vector3.one * 0.69f;
            }
        }

        // set parent and positions
        fakeGun = gunGo.GetComponent<GunPreview>();
        gunGo.transform.parent = GetGunTransform(fakeGun.gunID);
        gunGo.transform.ResetLocal();
        HideGun();
    }

    // coroutine for sampling the skinned mesh pose and attaching the correct gun
    public IEnumerator SamplePlayerPose(int gunGroup)
    {
        // Picks a point along the clip by group: group 3 gives 4/14, about 0.29 of its length.
        float time = (1.0f / 14f) * (gunGroup + 1);
        var clip = this.playerModelAnimation.GetClip("slow_mo_action");

        playerModelAnimation["slow_mo_action"].normalizedTime = time;
        playerModelAnimation.Play("slow_mo_action");
        // Sample applies the pose for that time at once, and Stop ends playback so the model holds
        // that pose.
        playerModelAnimation.Sample();
        playerModelAnimation.Stop();

        // Skinned mesh is sampled and changes completed, spawn the new gun
        yield return StartCoroutine(SpawnGun());
    }

}
