/*
 * Runs the lead-in to a zoomed QTE. StartPart moves from the game cameras to the QTE camera at a
 * start transform, hides the gameplay weapon, shows the hero, sets the QTE LUT, snaps the aim
 * marker to the target and records the player's rotation and hero aim angle. Iterate runs for
 * newQTEPreparationTime, easing the player and hero aim toward the target, moving the camera to
 * the weapon's desired QTE start transform, turning it to face the target and changing its FOV
 * from 30. When a rotation curve's Tick returns false, heroFollow or cameraFollow is set and
 * Update keeps tracking the target. OnPartEnded resets the events, deactivates the object and
 * invokes onPartEnd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QTEZoomedPrePartManager : BasicQTEPart
{
    public LUTSystem.SceneLUT sceneLut;
    public CurveAnim prePartEvents;
    public Transform fpsCamHolder;
    public Transform prePartCamEndTr;
    public Transform prePartCamStartTr;
    public HeroAim heroAim;
    public QTECamera qteCams;
    public QTEGui qteGUI;
    public QTEAimController aimController;


    private Quaternion playerStartRot;

    private bool heroFollow;
    private bool cameraFollow;

    private float gunCamStartFov;
    private float fpsCamStartFov;

    private float playerStartAimAngle;

    private float prePartFovDelta;

    internal void Setup(float part1SuccessValue, float dinoDropMod)
    {
        aimController.Setup(part1SuccessValue, dinoDropMod);
        qteCams.Init();
    }

    public sealed override void StartPart(Action callback)
    {
        aimFollow = false;
        // heroFollow is not cleared here, only in ResetToDefault.
        cameraFollow = false;

        qteCams.Enable();
        qteCams.SetPosition(prePartCamStartTr.position);
        qteCams.SetRotation(prePartCamStartTr.rotation);

        CameraHolder.HideGameCameras();

        Weapon.instance.gameObject.SetActive(false);
        heroAim.ShowHero();

        sceneLut.ChangeCurrentLut(LUTSystem.LutAnimTypes.QTE);

        // Requires target to be set already, since GetUICamPos reads its position.
        var startUiPos = GetUICamPos(target);
        startUiPos.z = 0;
        qteGUI.ForceAimPosition(startUiPos);

        playerStartRot = FPSController.instance.transform.rotation;

        // The end transform is replaced on every start by the weapon's desired QTE start
        // transform.
        prePartCamEndTr = Weapon.instance.qteDesiredStartTr;
        // The current aim angle becomes the start of the eased aim in Iterate.
        playerStartAimAngle = heroAim.xAngle;

        qteConfig.Reset();

        // Only before the tutorial is finished and while no QTE step is active: show the info
        // popup and freeze the Enemy timeline.
        if(!TutorialManager.IsAllDone() && TutorialManager.qteStep== QTETutStep.None)
        {
            TutorialManager.ChangeQTEStep(QTETutStep.ShowInfoPopup);
            PersistentSingleton<TimeManager>.Instance.SetTimeScale(TimeManager.Timelines.Enemy, 0f);
        }
        base.StartPart(callback);
    }

    private void Update()
    {
        if (target == null)
        {
            target = QTEManager.instance.GetTarget();
            if (target == null)
            {
                return;
            }
        }

        if (aimFollow)
        {

            var uiPos = GetUICamPos(target);
            uiPos.z = 0;

            qteGUI.UpdateAimPosition(uiPos, qteConfig.aimFollowDamp * 2);//damp


        }

        if (heroFollow)
        {
            FPSController.instance.Rotate(FPSController.instance.transform.rotation, target.position, .5f);
            heroAim.Aim(target.position);
        }

        if (cameraFollow)
        {
            var newRot = Quaternion.LookRotation(target.position - qteCams.qteEnviCam.transform.position, Vector3.up);
            qteCams.Follow(newRot);
        }
    }

    public override IEnumerator Iterate()
    {
        var fpsCamTimer = 0f;
        var playerRotationTimer = 0f;
        var prePartEventTimer = 0f;
        var camFovTime = 0f;
        var qteCamTimer = 0f;

        var prePartTick = 0f;

        // The main QTE camera is forced to 30 degrees and that value is the start of the FOV lerp.
        var startFOV = qteCams.qteMainCam.fieldOfView = 30f;

        var camStartPos = qteCams.GetPosition();

        while (timer < 1f)
        {
            prePartTick = PersistentSingleton<TimeManager>.Instance.GetDeltaTime(TimeManager.Timelines.Global);

            prePartEvents.Tick(prePartTick, ref prePartEventTimer);

            // Rotation progress is tick over newQTERotationTime; with 0.5 s and a 0.02 s tick it
            // gains 0.04 per frame.
            if (qteConfig.newQTEPlayerRotation.Tick(prePartTick / qteConfig.newQTERotationTime, ref playerRotationTimer))
            {
                FPSController.instance.Rotate(playerStartRot, target.position, playerRotationTimer);
                heroAim.Aim(playerStartAimAngle, target.position, playerRotationTimer);
            }
            else
            {
                // Once the rotation curve stops reporting progress, Update rotates the player and
                // hero toward the target every frame.
                heroFollow = true;
            }

            if (qteConfig.newQTECamMotion.Tick(prePartTick / qteConfig.newQTECamTime, ref fpsCamTimer))
            {
                qteCams.SetPosition(Vector3.Lerp(camStartPos, prePartCamEndTr.position, fpsCamTimer));
            }

            if (qteConfig.newQTECamRotation.Tick(prePartTick / qteConfig.newQTECamTime, ref qteCamTimer))
            {
                // Lerps from the camera's current rotation, so the timer acts as a blend fraction
                // applied again each frame.
                LookAt(qteCams.transform, target.position, qteCams.transform.rotation, qteCamTimer);
            }
            else
            {
                // Once the rotation curve stops reporting progress, Update keeps the camera facing
                // the target.
                cameraFollow = true;
            }

            if (qteConfig.prePartFov.Tick(prePartTick, ref camFovTime))
            {
                qteCams.SetFov(Mathf.Lerp(startFOV, qteConfig.prePartEndCamFov, Mathf.Clamp01(camFovTime)));
            }

            // The overall length depends only on newQTEPreparationTime, separate from the rotation
            // and camera durations.
            timer += prePartTick / qteConfig.newQTEPreparationTime;
            yield return null;
        }

        OnPartEnded();
    }

    internal void PrepareAimMarker()
    {
        aimController.Reset();
    }

    protected sealed override void OnPartEnded()
    {
        prePartEvents.Reset();
        // Deactivating the object also stops its Update following.
        gameObject.SetActive(false);

        if (onPartEnd != null)
        {
            onPartEnd();
        }
    }

    internal void StartAimAnim()
    {
        aimController.StartProgressAnimation();
    }

    private void LookAt(Transform tr, Vector3 target, Quaternion startRot, float t)
    {
        var targetRot = Quaternion.LookRotation(target - tr.transform.position, Vector3.up);

        // Quaternion.Lerp blends from startRot toward facing the target, with t = 1 looking
        // straight at it.
        tr.rotation = Quaternion.Lerp(startRot, targetRot, t);
    }

    public override void ResetToDefault()
    {
        base.ResetToDefault();
        // Both follow flags are cleared so the next run starts with Update not tracking.
        cameraFollow = false;
        heroFollow = false;
    }

    #region Utils
    private Vector3 GetCamTargetScreenPos(Transform followTransform)
    {
        return qteCams.qteEnviCam.WorldToScreenPoint(followTransform.position);
    }

    private Vector3 GetUICamPos(Transform followTransform)
    {
        return CameraHolder.instance.guiCamera.ScreenToWorldPoint(GetCamTargetScreenPos(followTransform));
    }

    #endregion

    [Serializable]
    public struct BezierSetup
    {
        public Transform bezierPoint;
        public float power1;
        public float power2;
    }
}
