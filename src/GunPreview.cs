/*
 * Shows one gun model in the weapon menu or in game and fits it with the scope that matches the
 * player's owned upgrade. The owned level from PlayerData picks a row of GameDataHolder.guns. That
 * row gives a scope ID, loaded from Resources as "Scope{id}/Scope", and an upgrade level that
 * picks one of scopeSlots. A scope upgrade has two halves that must be paired.
 * PrepareScopesForAnim parks the old scope under scopeOutHolder and builds the new one hidden
 * under scopeInHolder. DestroyOldScope later clears the out holder and shows the in holder. In
 * game, OnEnable builds muzzle flash and QTE particle objects under barrelEnd instead of setting
 * up a scope.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(UpgradeAnim))]
public class GunPreview : MonoBehaviour
{
    public int gunID;
    public Transform[] scopeSlots;
    public Transform scopeInHolder;
    public Transform scopeOutHolder;
    public Transform weaponHolder;
    public Animation aimAnimation;
    public Renderer weaponRenderer;

    /// <summary>
    /// Starts at -1 and holds the ID of the loaded scope. Setup and SetScope compare it against the
    /// wanted ID to avoid rebuilding the same scope.
    /// </summary>
    private int currentScopeID = -1;
    public UpgradeAnim upgradeAnim;
    public Transform barrelEnd;

    private GameObject currentScope;
    private Scope scope;

    public Material ingameMat;
    public Material menuMat;

    [HideInInspector]
    public bool normalUpgradeAnim;

    public Transform hierarchyWeaponName;
    public Transform hierarchyArmatureName;
    public Animation killCamMuzzle;
    private ParticleSystem qteParticles;

    public void Enable()
    {
        gameObject.SetActive(true);
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    public void DisableScope()
    {
        currentScope.SetActive(false);
    }

    public void EnableScope()
    {
        currentScope.SetActive(true);
    }

    /// <summary>
    /// Builds each particle object only when its field is still null, so repeated calls reuse what
    /// already exists. Both objects are parented to barrelEnd with local transforms reset.
    /// </summary>
    public void PrepareParticles()
    {
        if (killCamMuzzle == null)
        {
            GameObject go = (GameObject)Instantiate(Resources.Load("MuzzleFlash"), barrelEnd.position, Quaternion.identity);
            if (go != null)
            {
                go.transform.parent = barrelEnd;
                go.transform.ResetLocal();
                killCamMuzzle = go.GetComponent<Animation>();

                // The clip is sampled at time 1 and then at time 0, stopping after each, so the
                // flash is left posed at the clip's start without running. Its children are then
                // deactivated so nothing shows until a clip plays.
                killCamMuzzle.Play("MuzzleFlashKillCam");
                killCamMuzzle["MuzzleFlashKillCam"].wrapMode = WrapMode.Once;
                killCamMuzzle["MuzzleFlashKillCam"].time = 1;
                killCamMuzzle.Sample();
                killCamMuzzle.Stop();

                killCamMuzzle.Play("MuzzleFlashKillCam");
                killCamMuzzle["MuzzleFlashKillCam"].wrapMode = WrapMode.Once;
                killCamMuzzle["MuzzleFlashKillCam"].time = 0;
                killCamMuzzle.Sample();
                killCamMuzzle.Stop();

                foreach (Transform t in killCamMuzzle.transform)
                {
                    t.gameObject.SetActive(false);
                }
            }
        }

        // QTE particles are only created when the mission has hunter enemies. The prefab is the
        // underwater variant when the mission is underwater.
        if (MissionInitializer.instance.thisMission.HasHunterEnemies() && qteParticles == null)
        {
            GameObject go;
            if (MissionInitializer.instance.thisMission.IsUnderwater())
            {
                go = (GameObject)Instantiate(Resources.Load("MuzzleFlashQTEUnderwater"), barrelEnd.position, Quaternion.identity);
            }
            else
            {
                go = (GameObject)Instantiate(Resources.Load("MuzzleFlashQTE"), barrelEnd.position, Quaternion.identity);
            }

            go.transform.parent = barrelEnd;
            go.transform.ResetLocal();
            qteParticles = go.GetComponent<ParticleSystem>();
        }
    }

    /// <summary>
    /// Lazily prepares the particles if the kill cam muzzle has not been built yet.
    /// </summary>
    public void PlayKillCamMuzzle()
    {
        if (killCamMuzzle == null)
        {
            PrepareParticles();
        }
        killCamMuzzle.Play();
    }

    public GameObject SpawnQTEParticles()
    {
        if (qteParticles == null)
        {
            PrepareParticles();
        }
        qteParticles.Play(true);
        return qteParticles.gameObject;
    }

    public void RunNormalUpgradeAnim()
    {
        if (GunUpgradeHelper.animationActive && normalUpgradeAnim)
        {
            //run animation
            upgradeAnim.RunAnimation("UpgradeAnim");
        }
    }

    [ContextMenu("RUNSCOPEANIM")]
    public void RunScopeUpgradeAnim()
    {
        PrepareScopesForAnim();
        upgradeAnim.RunAnimation("ScopeUpgradeAnim");
        SoundManager.Instance.PlayGunUpgradeAnim();
    }

    /// <summary>
    /// Turns the owned upgrade into a row index: (gunID - 1) * gunUpgradeCount + n, with n = 0 (not
    /// owned) treated as 1. Imported guns step back one row. For example, with gunUpgradeCount 5,
    /// gunID 2 and n 3, the index is 5 + 3 = 8, or 7 if imported.
    /// </summary>
    public void Setup()
    {
        int n = PlayerData.GetOwnedGun(gunID - 1);
        int i = (gunID - 1) * Constants.gunUpgradeCount + ((n == 0) ? 1 : n);

        if (PlayerData.IsImported(gunID - 1))
        {
            i--;
        }

        if (currentScopeID == GameDataHolder.guns[i].scopeID)
        {
            return;
        }

        SetScope(GameDataHolder.guns[i].scopeID, GunController.GetScopeNr(GameDataHolder.guns[i].upgradeLevel));
    }

    /// <summary>
    /// Does nothing while an upgrade animation runs, so enabling the object cannot replace the
    /// scope mid-animation.
    /// </summary>
    void OnEnable()
    {
        if (GunUpgradeHelper.animationActive)
        {
            return;
        }
        
        if (GameStatusHolder.gameStatus != GameStatus.Ingame)
        {
            Setup();
        }
        else
        {
            PrepareParticles();
        }
    }

    /// <summary>
    /// If this scope is already loaded, it is only hidden in game and nothing is rebuilt. Otherwise
    /// the old instance is destroyed and a new one is loaded, placed and hidden or shown by game
    /// status.
    /// </summary>
    public void SetScope(int scopeID, int scopeSlot)
    {
        if (currentScopeID == scopeID && currentScope != null)
        {
            if (GameStatusHolder.gameStatus == GameStatus.Ingame && scope != null)
            {
                DisableScope();
            }
            return;
        }

        if (currentScope != null)
        {
            Destroy(currentScope);
        }
       
        currentScope = Instantiate(Resources.Load("Scope" + scopeID + "/Scope")) as GameObject;
        scope = currentScope.GetComponent<Scope>();
        currentScope.name = "Scope";
        
        if (scopeInHolder != null)
        {
            // Moves the in-holder onto the slot chosen by upgrade level and resets its transform
            // there.
            scopeInHolder.parent = scopeSlots[scopeSlot];
            scopeInHolder.ResetAll();
            currentScope.transform.localPosition = Vector3.zero;
        }

        // A negative X scale on the holder is flipped positive so the scope placed inside is not
        // mirrored.
        if (scopeInHolder.localScale.x < 0)
        {
            Vector3 scale = scopeInHolder.localScale;
            scale.x *= -1;
            scopeInHolder.localScale = scale;
        }
        currentScope.transform.parent = scopeInHolder;
        currentScope.transform.localScale = Vector3.one;
        currentScope.transform.localPosition = Vector3.zero;
        // Every scope instance gets this -90 degree X rotation, as in PrepareScopesForAnim.
        currentScope.transform.localRotation = Quaternion.Euler(-90, 0, 0);

        scope.fakeGlass.SetActive(false);
        currentScopeID = scopeID;

        // In the menu the scope stays visible; in game it is hidden via DisableScope.
        if (GameStatusHolder.gameStatus == GameStatus.Menu && scope != null)
        {
        }
        else if (GameStatusHolder.gameStatus == GameStatus.Ingame
            && scope != null)
        {
            DisableScope();
        }
    }
    
    /// <summary>
    /// Swaps in the menu material and gives the armature, model and every scope slot the fixed
    /// names "Armature", "WeaponModel" and "Pivot". Unity Animation clips find their targets by
    /// such hierarchy names.
    /// </summary>
    internal void UseMenuMat()
    {
        weaponRenderer.material = menuMat;

        hierarchyArmatureName.name = "Armature";
        hierarchyWeaponName.name = "WeaponModel";
        foreach (Transform t in scopeSlots)
        {
            t.name = "Pivot";
        }
    }

    /// <summary>
    /// First half of a scope upgrade. The out-holder is moved to the old scope's slot (the
    /// in-holder's parent) and takes the old scope. A new scope for the owned level is then built
    /// under the in-holder at its new slot. Unlike Setup, no import adjustment is made. The
    /// in-holder is left inactive, and the spawned ScopeInEffects object is handed to
    /// upgradeAnim.particle; DestroyOldScope undoes both.
    /// </summary>
    void PrepareScopesForAnim()
    {
        scopeOutHolder.parent = currentScope.transform.parent.parent;
        currentScope.transform.parent = scopeOutHolder;
        currentScope.transform.localRotation = Quaternion.Euler(-90, 0, 0);
        currentScope.transform.ResetLocalPosition(true, true, true);
        scopeOutHolder.ResetAll();

        int n = PlayerData.GetOwnedGun(gunID - 1);
        var i = (gunID - 1) * Constants.gunUpgradeCount + ((n == 0) ? 1 : n);
        currentScopeID = GameDataHolder.guns[i].scopeID;
        currentScope = Instantiate(Resources.Load("Scope" + currentScopeID+"/Scope")) as GameObject;
        scope = currentScope.GetComponent<Scope>();
        currentScope.name = "Scope";

        int newScopeSlot = GunController.GetScopeNr(GameDataHolder.guns[i].upgradeLevel);

        if (scopeInHolder != null)
        {
            scopeInHolder.parent = scopeSlots[newScopeSlot];
            scopeInHolder.ResetAll();
            currentScope.transform.ResetLocalPosition(true, true, true);
        }

        currentScope.transform.parent = scopeInHolder;
        currentScope.transform.localScale = Vector3.one;
        currentScope.transform.localPosition = Vector3.zero;
        currentScope.transform.localRotation = Quaternion.Euler(-90, 0, 0);

        GameObject go = Instantiate(Resources.Load("ScopeInEffects")) as GameObject;
        go.transform.parent = currentScope.GetComponent<Scope>().effectsHolder;
        go.transform.ResetAll();
        upgradeAnim.particle = go;
        scopeInHolder.gameObject.SetActive(false);
    }

    /// <summary>
    /// Second half of a scope upgrade. Destroy only takes effect at the end of the frame, so
    /// childCount and child indices do not shift during this loop.
    /// </summary>
    public void DestroyOldScope()
    {
        if (upgradeAnim.particle != null)
        {
            Destroy(upgradeAnim.particle.gameObject);
        }

        for (int i = 0; i < scopeOutHolder.childCount; i++)
        {
            Destroy(scopeOutHolder.GetChild(i).gameObject);
        }
        scopeOutHolder.localScale = Vector3.one;
        scopeInHolder.gameObject.SetActive(true);
        scopeInHolder.ResetLocal();
    }

    public void SkipNormalUpgradeAnim()
    {
        PlayerData.RemoveGunImportComplete(gunID);
        upgradeAnim.SkipAnimation("UpgradeAnim");
    }

    /// <summary>
    /// After cleanup, the in-holder is empty only if no scope was prepared for the animation. In
    /// that case the scope for the owned level is built directly.
    /// </summary>
    public void SkipScopeUpgradeAnim()
    {
        PlayerData.RemoveGunImportComplete(gunID);
        upgradeAnim.SkipAnimation("ScopeUpgradeAnim");
        DestroyOldScope();

        var n = PlayerData.GetOwnedGun(gunID - 1);
        var i = (gunID - 1) * Constants.gunUpgradeCount + ((n == 0) ? 1 : n);
        if (scopeInHolder.childCount == 0)
        {
            SetScope(GameDataHolder.guns[i].scopeID, GunController.GetScopeNr(GameDataHolder.guns[i].upgradeLevel));
        }
    }

    public void EndUpgradeAnim()
    {
        DestroyOldScope();
        GunSelectionController.instance.upgradeHelper.UpgradeAnimationEnded(gunID);
    }

    public void PlayAnim(string animName)
    {
        upgradeAnim.RunAnimation(animName);
    }

    /// <summary>
    /// Resets the scope clip to its start, turns the gun to 270 degrees on Y and stages the scope
    /// swap. It then blurs the background and hands off to a coroutine for the rest.
    /// </summary>
    public void RunImportSkipAnim(MeshRenderer bluredRenderer)
    {
        upgradeAnim.RewindTo("MenuAnimWeaponScope4", 0f);
        transform.localRotation = Quaternion.Euler(0, 270, 0);
        PrepareScopesForAnim();
        MainMenuController.instance.HideGunForImportSkipUpgrade();
        GunSelectionController.instance.gunSelecionCameraController.BlurInBG(bluredRenderer);
        StartCoroutine(WaitForPopupDisappearance());
    }

    /// <summary>
    /// Waits until no popup is animating. Then, at 0.5 second steps, it adds the scope, shows stats
    /// and ends the upgrade. Global.animationCounter stays raised for the whole sequence.
    /// </summary>
    IEnumerator WaitForPopupDisappearance()
    {
        while (PopupHelper.popupAnimationCount > 0)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);
        Global.animationCounter++;
        AddScope();

        yield return new WaitForSeconds(0.5f);

        upgradeAnim.AnimStats();

        yield return new WaitForSeconds(0.5f);
        Global.DecreaseAnimationCounter("GUN PREVIEW WaitForPopupDisappearance");
        upgradeAnim.UpgradeAnimEnded();
    }

    /// <summary>
    /// Uses the same row index as Setup, including the import adjustment.
    /// </summary>
    void AddScope()
    {
        var n = PlayerData.GetOwnedGun(gunID - 1);
        var i = (gunID - 1) * Constants.gunUpgradeCount + ((n == 0) ? 1 : n);
        if (PlayerData.IsImported(gunID - 1))
        {
            i--;
        }
        SetScope(GameDataHolder.guns[i].scopeID, GunController.GetScopeNr(GameDataHolder.guns[i].upgradeLevel));
    }

    /// <summary>
    /// Fades the background blur out and plays the clip that ends the upgrade view.
    /// </summary>
    public void GoBackFromUpgrade(MeshRenderer blured)
    {
        GunSelectionController.instance.gunSelecionCameraController.BlurOutBG(blured);
        PlayAnim("GunUpgradeEnd");
    }
}
