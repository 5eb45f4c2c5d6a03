/*
 * Keeps one GunPreview per gun slot and slides a camera holder along local X, 4 units per gun, so
 * a camera X of x shows gun x / 4. An empty slot gets a placeholder preview from fakePrefab on
 * first access through the indexer. SetGunPrefab replaces a slot with a real model. Selection
 * methods toggle prefab holder visibility and tween the camera with iTween. Upgrade calls go to
 * the selected preview.
 */
using System;
using UnityEngine;
using System.Collections;

public class GunSelecionCameraController : MonoBehaviour
{
    /// <summary>
    /// Builds the placeholder lazily. gunID is index + 1 because GunPreview reads PlayerData at
    /// gunID - 1.
    /// </summary>
    public GunPreview this[int index]
    {
        get
        {
            if (guns[index] == null)
            {
                GameObject go = Instantiate<GameObject>(fakePrefab);
                var preview = go.GetComponent<GunPreview>();
                preview.gunID = index + 1;
                preview.transform.parent = prefabHolders[index];
                preview.transform.ResetLocal();
                guns[index] = preview;
            }
            return guns[index];
        }
        set
        {
            guns[index] = value;
        }
    }

    public GunPreview[] guns;
    
    /// <summary>
    /// Holder kept visible until a ChangeGun slide finishes. currentSelectedGun is the gun being
    /// moved to.
    /// </summary>
    int lastSelectedGun;
    int currentSelectedGun;
    public Transform cameraHolder;
    public Camera gunViewCam;
    public GameObject fakePrefab;
    public Transform[] prefabHolders;
    GunSelectionController gunSelectionController;
    /// <summary>
    /// -1 means no special offer gun. HideGun never hides the holder of this gun.
    /// </summary>
    int specialOfferGunId = -1;

    public void Init(GunSelectionController controller)
    {
        gunSelectionController = controller;
    }

    /// <summary>
    /// Destroys whatever preview held the slot, placeholder or real, before adopting the new
    /// object.
    /// </summary>
    public void SetGunPrefab(int index, GameObject go)
    {
        if (guns[index] != null)
        {
            Destroy(guns[index].gameObject);
        }

        GunPreview preview = go.GetComponent<GunPreview>();
        preview.gunID = index + 1;
        preview.transform.parent = prefabHolders[index];
        preview.transform.ResetLocal();
        guns[index] = preview;
        preview.UseMenuMat();
    }

    public void SkipNormalUpgradeAnimation()
    {
        var gun = this[currentSelectedGun];
        gun.SkipNormalUpgradeAnim();
    }

    public void SkipScopeUpgradeAnimation()
    {
        this[currentSelectedGun].SkipScopeUpgradeAnim();
    }

    public void RunNormalUpgradeAnim()
    {
        this[currentSelectedGun].RunNormalUpgradeAnim();
    }

    public void RunScopeUpgradeAnim()
    {
        this[currentSelectedGun].RunScopeUpgradeAnim();
    }

    void HideGun(int id)
    {
        if (id != specialOfferGunId)
        {
            prefabHolders[id].gameObject.SetActive(false);
        }
    }

    public void HideAll()
    {
        for (int i = 0; i < guns.Length; i++)
        {
            if (prefabHolders[i] != null)
            {
                HideGun(i);
            }
        }
    }

    /// <summary>
    /// Jumps without a tween. For example, x = 8 gives gun 2. With hideWeapon the newly shown
    /// holder is hidden again, unless it belongs to the special offer gun.
    /// </summary>
    public void SetGun(int x, bool hideWeapon = false)
    {
        HideAll();
        cameraHolder.localPosition = new Vector3(x, 0, 0);
        currentSelectedGun = lastSelectedGun = x / 4;
        prefabHolders[lastSelectedGun].gameObject.SetActive(true);
        if (hideWeapon)
        {
            HideGun(lastSelectedGun);
            
        }
    }

    public void EnableSpecialOfferGun(int no)
    {
        specialOfferGunId = no;
        prefabHolders[no].gameObject.SetActive(true);
    }

    public void ResetZ()
    {
        transform.SetZLocal(0f);
    }

    /// <summary>
    /// Advances one slot and places gunNo's holder at that slot's X before tweening there over 1.2
    /// seconds. The tween is named so Stop can cancel it.
    /// </summary>
    public void MoveToNextGun(int gunNo, Action onComplete)
    {
        currentSelectedGun++;
        prefabHolders[gunNo].gameObject.SetActive(true);
        prefabHolders[gunNo].SetXLocal(currentSelectedGun * 4);
        iTween.MoveTo(cameraHolder.gameObject, iTween.Hash("name", "MoveToNextGun", "position", new Vector3(currentSelectedGun * 4, 0, 0), "time", 1.2f, "easetype", iTween.EaseType.easeOutQuart, "onComplete", (Action)(() =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
        }), "isLocal", true));
    }

    /// <summary>
    /// Snaps the camera to the target slot and then cancels the named tween.
    /// </summary>
    public void Stop()
    {
        cameraHolder.transform.SetXLocal(currentSelectedGun * 4);
        iTween.StopByName(cameraHolder.gameObject, "MoveToNextGun");
    }

    /// <summary>
    /// The counter raised here is lowered only when the tween completes. The previous holder is
    /// hidden only after arrival, so both guns are visible during the 0.6 second slide.
    /// </summary>
    public void ChangeGun(int x)
    {
        Global.animationCounter++;
        currentSelectedGun = x / 4;
        prefabHolders[currentSelectedGun].gameObject.SetActive(true);
        iTween.MoveTo(cameraHolder.gameObject, 
            iTween.Hash("position", new Vector3(x, 0, 0), "time", 0.6f, 
            "easetype", iTween.EaseType.easeInOutQuart, "onComplete", (Action)(() =>
        {
            if (lastSelectedGun != currentSelectedGun)
            {
                prefabHolders[lastSelectedGun].gameObject.SetActive(false);
            }
            lastSelectedGun = currentSelectedGun;
            Global.DecreaseAnimationCounter("Change gun");
        }), "isLocal", true));
    }

    public void BlurOutBG(MeshRenderer bluredRenderer)
    {
        StartCoroutine(BlurOutBGC(bluredRenderer));
    }

    /// <summary>
    /// Fades alpha from 0.75 to 0 over 0.8 seconds and then disables the renderer. t grows only
    /// after each yield, so the first frame shows alpha 0.75.
    /// </summary>
    IEnumerator BlurOutBGC(MeshRenderer bluredRenderer)
    {
        float t = 0;
        bluredRenderer.enabled = true;
        Color c = new Color(0, 0, 0, 0);
        float animTime = 0.8f;

        while (t < 1)
        {
            c.a = Mathf.Clamp(0.75f - t * 0.75f, 0, 1);
            bluredRenderer.material.SetColor("_Color", c);
            yield return null;
            t += Time.deltaTime / animTime;
        }
        bluredRenderer.enabled = false;
    }

    public void BlurInBG(MeshRenderer bluredRenderer)
    {
        StartCoroutine(BlurInBGC(bluredRenderer));
    }

    /// <summary>
    /// Fades alpha from 0 toward 0.75 over 0.8 seconds and leaves the renderer enabled. The last
    /// value written comes from the final t below 1.
    /// </summary>
    IEnumerator BlurInBGC(MeshRenderer bluredRenderer)
    {
        float t = 0;
        bluredRenderer.enabled = true;
        Color c = new Color(0, 0, 0, 0);
        float animTime = 0.8f;

        while (t < 1)
        {
            c.a = Mathf.Clamp(t * 0.75f, 0, 1);
            bluredRenderer.material.SetColor("_Color", c);
            yield return null;
            t += Time.deltaTime / animTime;
        }
    }
}
