/*
 * Drives short camera and weapon shake effects from game events. Weapon shots kick the field of
 * view of the FPS and gun-view cameras, a kill-cam start jitters the kill-cam shake object, and an
 * enemy death shakes the weapon and cameras. OnEnable subscribes the handlers to static events and
 * OnDisable removes them. Weapon.InitEvent must run init before the other effects, because init
 * computes the aspect-scaled strengths and caches the weapon object and its start position. Each
 * effect is a coroutine that walks t from 0 to 1 through inspector curves and advances only while
 * TimeManager's global time is active, so a pause freezes it mid-way.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

public class ShakeFPSCamera : MonoBehaviour
{
    private bool scope;

    [Header("Kamery")]
    public Animation Zoom;
    public GameObject KillCam;

    [Header("Krzywe")]
    public AnimationCurve defaultCurveShootFPS;
    public AnimationCurve defaultCurveShootCamera;
    /// <summary>
    /// Duration of one shot kick in active seconds: t advances by deltaTime divided by this value,
    /// so 0.25 runs the whole curve in a quarter second.
    /// </summary>
    public float defaultCurveShootTime;

    [Header("Kill Cam")]
    public AnimationCurve defaultCurveShootKillCamX;
    public AnimationCurve defaultCurveShootKillCamY;
    public float defaultCurveShootKillTime;

    [Header("Event ShakeDeath")]
    public AnimationCurve defaultCurveShootKillBigCamX;
    public AnimationCurve defaultCurveShootKillBigCamY;
    /// <summary>
    /// Sampled at hit distance divided by maxDistanceShakeDeath, so a point-blank hit reads the
    /// curve at 0 and a hit at the limit reads it at 1; hits beyond the limit get no shake.
    /// </summary>
    public AnimationCurve force;
    /// <summary>
    /// Multiplies the hit enemy's bounds size into the death shake, so with a positive value larger
    /// enemies shake harder.
    /// </summary>
    public float boundsForce;
    /// <summary>
    /// Scales the weapon's movement relative to the camera offset during the death shake.
    /// </summary>
    public float weaponForce;
    public float maxDistanceShakeDeath;
    public float defaultCurveShootKillBigTime;

    [Header("Debug Mode!")]
    public bool DebugMode;
    /// <summary>
    /// Used only when DebugMode is set and the value is 1 to 14, where it replaces the equipped
    /// gun's ID when the shot strength is chosen.
    /// </summary>
    public int GunID;

    /// <summary>
    /// Aspect-scaled strengths computed once in init: fov for shots, fovKillCam for the kill-cam
    /// jitter and fovDeath for the death shake.
    /// </summary>
    private float fov;
    private float fovKillCam;
    private float fovDeath;
    /// <summary>
    /// Weapon local position captured in init; the death shake offsets from it and restores it at
    /// the end.
    /// </summary>
    private Vector3 startPos;

    private ShakeFPSCamera instance;
    public GameObject WeaponGM;
    public Animator animatorWeapon;

    /// <summary>
    /// Each _4_3/_16_9 pair gives a strength at 4:3 and at 16:9, and the value used is interpolated
    /// by the screen aspect.
    /// </summary>
    public float KillCam_4_3 = 0.5f;
    public float KillCam_16_9 = 0.5f;

    public float KillCamBig_4_3 = 0.5f;
    public float KillCamBig_16_9 = 0.5f;

    public float distanceFactor = 0.1f;

    [Header("Weapon 1")]
    public float CurveShootWeapon1_4_3 = 0.5f;
    public float CurveShootZoomWeapon1_16_9 = 0.5f;

    [Header("Weapon 2")]
    public float CurveShootWeapon2_4_3 = 0.5f;
    public float CurveShootZoomWeapon2_16_9 = 0.5f;

    [Header("Weapon 3")]
    public float CurveShootWeapon3_4_3 = 0.5f;
    public float CurveShootZoomWeapon3_16_9 = 0.5f;

    [Header("Weapon 4")]
    public float CurveShootWeapon4_4_3 = 0.5f;
    public float CurveShootZoomWeapon4_16_9 = 0.5f;

    [Header("Weapon 5")]
    public float CurveShootWeapon5_4_3 = 0.5f;
    public float CurveShootZoomWeapon5_16_9 = 0.5f;

    [Header("Weapon 6")]
    public float CurveShootWeapon6_4_3 = 0.5f;
    public float CurveShootZoomWeapon6_16_9 = 0.5f;

    [Header("Weapon 7")]
    public float CurveShootWeapon7_4_3 = 0.5f;
    public float CurveShootZoomWeapon7_16_9 = 0.5f;

    [Header("Weapon 8")]
    public float CurveShootWeapon8_4_3 = 0.5f;
    public float CurveShootZoomWeapon8_16_9 = 0.5f;

    [Header("Weapon 9")]
    public float CurveShootWeapon9_4_3 = 0.5f;
    public float CurveShootZoomWeapon9_16_9 = 0.5f;

    [Header("Weapon 10")]
    public float CurveShootWeapon10_4_3 = 0.5f;
    public float CurveShootZoomWeapon10_16_9 = 0.5f;

    [Header("Weapon 11")]
    public float CurveShootWeapon11_4_3 = 0.5f;
    public float CurveShootZoomWeapon11_16_9 = 0.5f;

    [Header("Weapon 12")]
    public float CurveShootWeapon12_4_3 = 0.5f;
    public float CurveShootZoomWeapon12_16_9 = 0.5f;

    [Header("Weapon 13")]
    public float CurveShootWeapon13_4_3 = 0.5f;
    public float CurveShootZoomWeapon13_16_9 = 0.5f;

    [Header("Weapon 14")]
    public float CurveShootWeapon14_4_3 = 0.5f;
    public float CurveShootZoomWeapon14_16_9 = 0.5f;


    /// <summary>
    /// Because the events are static, every enabled instance receives them; the matching removals
    /// in OnDisable stop a disabled or destroyed component from being called.
    /// </summary>
    public void OnEnable()
    {
        Weapon.onScopeDisabledStart += onScopeOff;
        Weapon.onScopeEnabledStart += onScopeOn;
        Weapon.PostShoot += shoot;
        Weapon.InitEvent += init;
        DinoCameraLook.KillCamStartedEvent += KillCamStart;
        EnemyEventReceiver.ShakeDeathEvent += ShakeDeath;
    }


    public void OnDisable()
    {
        Weapon.onScopeDisabledStart -= onScopeOff;
        Weapon.onScopeEnabledStart -= onScopeOn;
        Weapon.PostShoot -= shoot;
        Weapon.InitEvent -= init;
        DinoCameraLook.KillCamStartedEvent -= KillCamStart;
        EnemyEventReceiver.ShakeDeathEvent -= ShakeDeath;
    }

    private void Update()
    {
    }

    /// <summary>
    /// Runs on Weapon.InitEvent. Strengths are read only here, so a change of weapon or aspect
    /// takes effect at the next init.
    /// </summary>
    public void init()
    {
        fov = getFov();
        fovKillCam = getFovKillCam();
        fovDeath = getfovDeath();
        instance = this;
        WeaponGM = (Weapon.instance).gameObject;
        startPos = WeaponGM.transform.localPosition;
        animatorWeapon = Weapon.instance.GetComponent<Animator>();
    }

    float getfovDeath()
    {
        // Maps the aspect to a 0..1 blend: at 1.555, (1.555 - 1.333) / (1.777 - 1.333) = 0.5 gives
        // the midpoint of the two values. Mathf.Lerp clamps the blend, so narrower screens get the
        // 4:3 value and wider ones the 16:9 value.
        var result = Mathf.Lerp(KillCamBig_4_3, KillCamBig_16_9, (Device.ScreenAspectRaw - 1.333f) / (1.777f - 1.333f));
        return result;
    }

    float getFovKillCam()
    {
        var result = Mathf.Lerp(KillCam_4_3, KillCam_16_9, (Device.ScreenAspectRaw - 1.333f) / (1.777f - 1.333f));
        return result;
    }

    float getFov()
    {
        var save = Weapon.instance.gun.gunID;

        // An override outside 1 to 14 is ignored, and the equipped gun's ID stays.
        if (GunID > 0 && GunID < 15 && DebugMode == true) save = GunID;

        switch (save)
        {
            case 14:
                return Mathf.Lerp(CurveShootWeapon14_4_3, CurveShootZoomWeapon14_16_9, (Device.ScreenAspectRaw - 1.333f)/(1.777f - 1.333f));
            case 13:
                return Mathf.Lerp(CurveShootWeapon13_4_3, CurveShootZoomWeapon13_16_9, (Device.ScreenAspectRaw - 1.333f)/(1.777f - 1.333f));
            case 12:
                return Mathf.Lerp(CurveShootWeapon12_4_3, CurveShootZoomWeapon12_16_9, (Device.ScreenAspectRaw - 1.333f)/(1.777f - 1.333f));
            case 11:
                return Mathf.Lerp(CurveShootWeapon11_4_3, CurveShootZoomWeapon11_16_9, (Device.ScreenAspectRaw - 1.333f)/(1.777f - 1.333f));
            case 10:
                return Mathf.Lerp(CurveShootWeapon10_4_3, CurveShootZoomWeapon10_16_9, (Device.ScreenAspectRaw - 1.333f)/(1.777f - 1.333f));
            case 9:
                return Mathf.Lerp(CurveShootWeapon9_4_3, CurveShootZoomWeapon9_16_9, (Device.ScreenAspectRaw - 1.333f) / (1.777f - 1.333f));
            case 8:
                return Mathf.Lerp(CurveShootWeapon8_4_3, CurveShootZoomWeapon8_16_9, (Device.ScreenAspectRaw - 1.333f) / (1.777f - 1.333f));
            case 7:
                return Mathf.Lerp(CurveShootWeapon7_4_3, CurveShootZoomWeapon7_16_9, (Device.ScreenAspectRaw - 1.333f) / (1.777f - 1.333f));
            case 6:
                return Mathf.Lerp(CurveShootWeapon6_4_3, CurveShootZoomWeapon6_16_9, (Device.ScreenAspectRaw - 1.333f) / (1.777f - 1.333f));
            case 5:
                return Mathf.Lerp(CurveShootWeapon5_4_3, CurveShootZoomWeapon5_16_9, (Device.ScreenAspectRaw - 1.333f) / (1.777f - 1.333f));
            case 4:
                return Mathf.Lerp(CurveShootWeapon4_4_3, CurveShootZoomWeapon4_16_9, (Device.ScreenAspectRaw - 1.333f) / (1.777f - 1.333f));
            case 3:
                return Mathf.Lerp(CurveShootWeapon3_4_3, CurveShootZoomWeapon3_16_9, (Device.ScreenAspectRaw - 1.333f) / (1.777f - 1.333f));
            case 2:
                return Mathf.Lerp(CurveShootWeapon2_4_3, CurveShootZoomWeapon2_16_9, (Device.ScreenAspectRaw - 1.333f) / (1.777f - 1.333f));
            case 1:
                return Mathf.Lerp(CurveShootWeapon1_4_3, CurveShootZoomWeapon1_16_9, (Device.ScreenAspectRaw - 1.333f) / (1.777f - 1.333f));
            // Any ID outside 1 to 14, including 0, falls back to the weapon 1 values.
            default:
                return Mathf.Lerp(CurveShootWeapon1_4_3, CurveShootZoomWeapon1_16_9, (Device.ScreenAspectRaw - 1.333f) / (1.777f - 1.333f));
        }
    }

    private void shoot()
    {
            // Started by name, so each shot starts a separate coroutine; overlapping shots each
            // write the FOV every frame until they finish.
            StartCoroutine("shootIE");
            Zoom.Play();
    }

    IEnumerator shootIE()
    {
        float t = 0f;
        while (t < 1f)
        {
            //fps
            float tempFPS = defaultCurveShootFPS.Evaluate(t);
            // The curve value is scaled by the strength and added to the base FOV: with a base of
            // 60, fov 0.5 and a curve value of 4, the FOV is 62.
            float scaleFPS = fov * tempFPS;
            CameraHolder.instance.SetFPSCamFov(Weapon.instance.gunCamBaseFov + scaleFPS);

            //camera
            if (CameraHolder.instance.gunViewCamera != null)
            {
                float tempCamera = defaultCurveShootCamera.Evaluate(t);
                float scaleCamera = fov * tempCamera;
                CameraHolder.instance.gunViewCamera.fieldOfView = Weapon.instance.gunCamBaseFov + scaleCamera; 
            }

            // While global time is inactive, t stays put and the loop reapplies the same FOV every
            // frame until time resumes.
            if (PersistentSingleton<TimeManager>.Instance.IsGlobalTimeActive())
            {
                t += Time.deltaTime / defaultCurveShootTime;

            }

            yield return null;
        }

    }

    private void KillCamStart()
    {
        StartCoroutine("KillCamIE");
    }

    IEnumerator KillCamIE()
    {
        float t = 0f;
        // Requires DinoCameraLook.Instance to exist when the kill cam starts.
        KillCam = DinoCameraLook.Instance.shake.gameObject;
        
        while (t < 1f)
        {
            float tempKillKamX = defaultCurveShootKillCamX.Evaluate(t);
            float X = fovKillCam * tempKillKamX;

            float tempKillKamY = defaultCurveShootKillCamY.Evaluate(t);
            float Y = fovKillCam * tempKillKamY;

            // Z stays 0, so the jitter moves the object only in its local X/Y plane.
            KillCam.transform.localPosition = new Vector3(X, Y, 0);

            if (PersistentSingleton<TimeManager>.Instance.IsGlobalTimeActive())
            {
                t += Time.deltaTime / defaultCurveShootKillTime;
            } 
            yield return null;
        }
        // KillCam is shared with the death-shake coroutines, which check it for null each frame,
        // so clearing it here also stops their kill-cam writes.
        KillCam = null;
    }

    private void ShakeDeath()
    {
        StartCoroutine("ShakeDeathIE");
    }


    private void ShakeDeathFake()
    {
        StartCoroutine("ShakeDeathIEFake");
    }

    /// <summary>
    /// The death shake follows the last hit recorded by EnemyDetect and relies on init having
    /// cached WeaponGM and startPos.
    /// </summary>
    IEnumerator ShakeDeathIE()
    {
        float t = 0f;
        if (DinoCameraLook.Instance != null) KillCam = DinoCameraLook.Instance.shake.gameObject;

        while (t < 1f)
        {

            float tempKillKamX = defaultCurveShootKillBigCamX.Evaluate(t);
            float tempKillKamY = defaultCurveShootKillBigCamY.Evaluate(t);
            // With maxDistanceShakeDeath 20, a hit at 5 samples force at 0.25, while a hit at 25
            // gives f = 0 and no movement. The distance is re-read every frame, so a new hit
            // changes a shake already running.
            float f = EnemyDetect.lastHitDistance > maxDistanceShakeDeath ? 0 : force.Evaluate(EnemyDetect.lastHitDistance / maxDistanceShakeDeath);

            // All factors multiply, so a zero in any of them (strength, curve value, f, bounds
            // size or boundsForce) cancels the shake on both axes.
            float X = fovDeath * tempKillKamX *f * EnemyDetect.lastboundsSize * boundsForce;
            float Y = fovDeath * tempKillKamY *f * EnemyDetect.lastboundsSize * boundsForce;

            // The weapon takes the opposite sign to the camera: the X shake moves it on local Y
            // and the Y shake moves it on local Z, both scaled by weaponForce.
            WeaponGM.transform.localPosition = startPos + new Vector3(0, -X * weaponForce, -Y * weaponForce);

            var trans = CameraHolder.instance.GetFPSCamTransform();
            var vec = new Vector3(X, Y, 0);
            // The zoom and FPS cameras get the same offset, which replaces their local positions.
            CameraHolder.instance.zoomCamera.transform.localPosition = vec;
            trans.localPosition = vec;

            if (KillCam != null) KillCam.transform.localPosition = new Vector3(X, Y, 0);

            if (PersistentSingleton<TimeManager>.Instance.IsGlobalTimeActive())
            {
                t += Time.deltaTime / defaultCurveShootKillBigTime;

            }

            yield return null;

        }
        // Only the weapon is restored; the cameras and the kill-cam object keep the offset from
        // the last frame.
        WeaponGM.transform.localPosition = startPos;
        KillCam = null;

    }

    /// <summary>
    /// Same motion as ShakeDeathIE, but it reads EnemyDetect.hitDistance and boundsSize instead of
    /// the last-hit values. ShakeDeathFake starts it.
    /// </summary>
    IEnumerator ShakeDeathIEFake()
    {
        float t = 0f;
        if (DinoCameraLook.Instance != null) KillCam = DinoCameraLook.Instance.shake.gameObject;

        while (t < 1f)
        {

            float tempKillKamX = defaultCurveShootKillBigCamX.Evaluate(t);
            float tempKillKamY = defaultCurveShootKillBigCamY.Evaluate(t);
            float f = EnemyDetect.hitDistance > maxDistanceShakeDeath ? 0 : force.Evaluate(EnemyDetect.hitDistance / maxDistanceShakeDeath);

            float X = fovDeath * tempKillKamX * f * EnemyDetect.boundsSize * boundsForce;
            float Y = fovDeath * tempKillKamY * f * EnemyDetect.boundsSize * boundsForce;

            WeaponGM.transform.localPosition = startPos + new Vector3(0, -X * weaponForce, -Y * weaponForce);

            var trans = CameraHolder.instance.GetFPSCamTransform();
            var vec = new Vector3(X, Y, 0);
            CameraHolder.instance.zoomCamera.transform.localPosition = vec;
            trans.localPosition = vec;

            if (KillCam != null) KillCam.transform.localPosition = new Vector3(X, Y, 0);

            if (PersistentSingleton<TimeManager>.Instance.IsGlobalTimeActive())
            {
                t += Time.deltaTime / defaultCurveShootKillBigTime;

            }

            yield return null;

        }
        WeaponGM.transform.localPosition = startPos;
        KillCam = null;
    }

    private void onScopeOn()
    {
        scope = true;
    }

    private void onScopeOff()
    {
        scope = false;
    }
}

public class GunSettingsCurve
{
    public float ShootWeapon = 0.5f;
    public float ShootZoomWeapon = 0.5f;
}
