/*
 * Poses the hero and weapon models for a vertical aim angle by sampling each aim animation at a
 * normalized time taken from that angle. Callers set the angle directly, from a target point, or
 * by easing between two angles, and each path ends in the private Aim(string), which does nothing
 * until canAim is set. SpawnGun loads the equipped gun from an asset bundle, adds its animation
 * and renderer to the shared lists, switches weaponHolder to the gun's holder and only then
 * enables aiming. A gun already spawned with the same ID is reactivated instead of reloaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Animation = UnityEngine.Animation;
using MIVEFEN.AssetBundles;

public class HeroAim : MonoBehaviour
{
    private const int weaponAnimSlot = 1;
    private const int animationCount = 2;
    private const int renderersCount = 2;

    public List<Renderer> renderers;
    public List<Animation> animations;

    public float xAngle;
    public string currentAnimName;

    public FPSController fpsController;

    public float maxAngle = 24.5f;
    public float minAngle = -28.5f;

    public float angleMod;
    public float angleValue;
    private float lastAngle;

    private int spawneGunID;
    private GameObject gunGo;

    public Transform weaponHolder;
    public GunPreview fakeGunPreview;

    private bool canAim;


    public AnimationCurve aimCurve;

    internal GameObject SpawnQTEParticles()
    {
        return fakeGunPreview.SpawnQTEParticles();
    }

    private void Awake()
    {
        // Negative total span of the aim range, with defaults -(28.5 + 24.5) = -53; Awake reads
        // the inspector values, so later changes to the limits are not picked up.
        angleMod = -(Mathf.Abs(minAngle) + Mathf.Abs(maxAngle));
        lastAngle = xAngle;
    }

    private void Update()
    {
        // Catches direct writes to the public xAngle; lastAngle updates only after a successful
        // sample, so before a gun spawns this check passes every frame and Aim returns early.
        if (lastAngle != xAngle)
        {
            Aim(currentAnimName);
        }
    }

    public void Aim(float angle)
    {
        xAngle = angle;
        if (lastAngle != xAngle)
        {
            Aim(currentAnimName);
        }
    }

    internal void MoveWeapon(Vector3 startPosition, Vector3 endPosition, float timer)
    {
        Weapon.instance.transform.position = Vector3.Slerp(startPosition, endPosition, timer);
    }

    internal void RotWeapon(Quaternion startRot, Quaternion endRot, float timer)
    {
        // Blends from the weapon's current rotation, so repeated calls with a fixed timer move it
        // closer to endRot each time.
        Weapon.instance.transform.rotation = Quaternion.Lerp(Weapon.instance.transform.rotation, endRot, timer);
    }

    internal void Aim(Vector3 target)
    {
        var angle = CalculateAngle(weaponHolder.position, target);
        Aim(angle);
    }

    internal void Aim(float startAngle, Vector3 target, float targetRotationTimer)
    {
        var angle = CalculateAngle(weaponHolder.position, target);
        // SmoothStep eases from startAngle to the target's angle as the timer goes from 0 to 1, so
        // callers drive the timer over several frames.
        xAngle = Mathf.SmoothStep(startAngle, angle, targetRotationTimer);
        Aim(currentAnimName);
    }

    internal void AimAngle(float startAngle, string animName, float endAngle, float targetRotationTimer)
    {
        xAngle = Mathf.SmoothStep(startAngle, endAngle, targetRotationTimer);
        Aim(animName);
    }

    public float CalculateAngle(Transform tOrigin, Transform target)
    {
        return Mathf.Asin((target.position.y - tOrigin.position.y) / Vector3.Distance(tOrigin.position, target.position)) * Mathf.Rad2Deg;
    }

    public float CalculateAngle(Vector3 tOrigin, Vector3 target)
    {
        // Elevation in degrees is the arcsine of height difference over straight-line distance; a
        // target 1 unit above at distance 2 gives asin(0.5) = 30. Coincident points divide zero by
        // zero and yield NaN.
        return Mathf.Asin((target.y - tOrigin.y) / Vector3.Distance(tOrigin, target)) * Mathf.Rad2Deg;
    }

    private void Aim(string animName)
    {
        if (!canAim)
        {
            return;
        }

        for (var i =0; i< animations.Count;i++)
        {
            // Maps maxAngle to 0 and minAngle to 1: with defaults, 24.5 gives 0, -28.5 gives -53 /
            // -53 = 1 and 0 gives about 0.46, which aimCurve then reshapes.
            angleValue = (xAngle - maxAngle) / angleMod;
            PlayAnim(animations[i], animName, aimCurve.Evaluate(angleValue));
        }

        lastAngle = xAngle;
    }

    private void PlayAnim(Animation animation, string animName, float time)
    {
        if (string.IsNullOrEmpty(animName))
        {
            return;
        }

        // Setting the normalized time, playing, sampling and stopping applies that single frame to
        // the model without leaving the animation running.
        animation[animName].normalizedTime = time;
        animation.Play(animName);
        animation.Sample();
        animation.Stop();
    }

    public void ShowHero()
    {
        for (var i = 0; i < renderers.Count; i++)
        {
            renderers[i].enabled = true;
        }
        fakeGunPreview.EnableScope();
        fakeGunPreview.PrepareParticles();
    }

    public void HideHero()
    {
        for (var i = 0; i < renderers.Count; i++)
        {
            renderers[i].enabled = false;
        }

        if(fakeGunPreview != null)
        {
            fakeGunPreview.DisableScope();
        }
    }

    public IEnumerator SpawnGun(Transform gameplayGunHolder)
    {
        if (gunGo != null)
        {
            // The equipped ID is compared with the ID recorded at spawn time, so an unchanged gun
            // skips the bundle load.
            if (spawneGunID == PlayerData.equippedGunID)
            {
                gunGo.SetActive(true);
                Aim(currentAnimName);
                HideHero();
                yield break;
            }
            else
            {
                // The old gun's animation and renderer leave the lists before it is destroyed, so
                // later Aim and Show/Hide loops do not reach destroyed objects.
                animations.Remove(fakeGunPreview.aimAnimation);
                renderers.Remove(fakeGunPreview.weaponRenderer);
                Destroy(gunGo);
            }
        }

        var equippedGunID = PlayerData.equippedGunID;
        var equipedGunGroup = PlayerData.equippedGunGroup;
        var gunData = GameDataHolder.GetGun(equippedGunID);
        // Both names come from the gun ID; gun 7 gives "anim_All_7" and the bundle
        // "guns/gun7asset".
        currentAnimName = "anim_All_" + gunData.gunID;
        var bundleName = "guns/gun" + gunData.gunID + "asset";

        yield return AssetBundleManager.LoadAssetBundle(bundleName, null);
        // The asset load is wrapped in CoroutineWithData so its loaded object can be read from
        // result after it completes.
        CoroutineWithData loadCoro = new CoroutineWithData(CoroutineManager.Instance, AssetBundleManager.GetAssetFromBundle(bundleName, "PostGameWeapon" + gunData.gunID, () => { }, () => { }, true));

        yield return loadCoro.coroutine;
        if (loadCoro.result != null)
        {
            gunGo = Instantiate(loadCoro.result, transform) as GameObject;
            spawneGunID = equippedGunID;
            gunGo.transform.ResetLocal();
        }

        // With nothing loaded the coroutine ends here and canAim keeps its previous value.
        if (gunGo == null)
        {
            yield break;
        }


        fakeGunPreview = gunGo.GetComponent<GunPreview>();
        fakeGunPreview.SetScope(gunData.scopeID, GunController.GetScopeNr(gunData.upgradeLevel));
        animations.Add(fakeGunPreview.aimAnimation);
        // Both this component and the FPS controller now measure aim from the spawned gun's
        // holder, which the Vector3 Aim overloads pass to CalculateAngle.
        fpsController.weaponHolder = weaponHolder = fakeGunPreview.weaponHolder;
        renderers.Add(fakeGunPreview.weaponRenderer);

        // Aiming is enabled only after the gun's animation is in the list, so the first sample
        // includes it.
        canAim = true;
        Aim(currentAnimName);
        gameplayGunHolder.SetParentReset(weaponHolder);
        HideHero();
    }
}
