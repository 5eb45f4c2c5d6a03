/*
 * Plays the closing stretch of a successful QTE. StartPart switches to the success LUT, puts the
 * enemy into its death state, turns on aim following, hides the QTE GUI and spawns particles from
 * the hero's gun before the base start. Iterate advances the shared timer by global delta over
 * successPartTime until it reaches 1, each frame ticking curve animations that drive the LUT
 * blend, particle time, QTEDeath and Enemy timescales and the QTE camera position. While aimFollow
 * is set, Update keeps the aim marker, player, hero aim and QTE camera on the target. SwitchCamera
 * ends following and returns to the game camera, weapon and LUT.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QTESuccessPart : BasicQTEPart
{
    public QTECamera qteCams;
    public QTEGui qteGUI;
    public HeroAim heroAim;
    public Transform successEndCamPos;
    public QTEManager qteManager;
    public LUTSystem.SceneLUT sceneLut;
    public QTEAimController aimController;

    public CurveAnim successAnim;
    public CurveAnimSimple successLutAnim;
    public CurveAnimSimple qteTimeAnim;
    public CurveAnimSimple particlesTimeAnim;
    protected GameObject particles;
    protected ParticlesTimer particlesTimer;

    protected LUTSystem.LutAnimTypes currentLutType;

    public override void StartPart(Action callback)
    {
        sceneLut.PrepareLut(LUTSystem.LutAnimTypes.QTEPart2SuccessQteCam);
        sceneLut.ChangeCurrentLut(LUTSystem.LutAnimTypes.QTEPart2SuccessQteCam);
        currentLutType = LUTSystem.LutAnimTypes.QTEPart2SuccessQteCam;
        enemyController.ChangeEnemyState(NavPointEnemyController.EnemyState.Death);


        aimFollow = true;
        qteGUI.HideGUI();

        particles = heroAim.SpawnQTEParticles();
        // The spawned particles must carry a ParticlesTimer, since Iterate drives their time
        // through it.
        particlesTimer = particles.GetComponent<ParticlesTimer>();

        base.StartPart(callback);
    }

    protected override void OnPartEnded()
    {
        // Ending only invokes onPartEnd when one is assigned; the base ending is not called.
        if (onPartEnd != null)
        {
            onPartEnd();
        }
    }

    public override void ResetToDefault()
    {
        base.ResetToDefault();
        // The four curve animations are rewound so a later run starts from their beginning.
        successAnim.Reset();
        successLutAnim.Reset();
        particlesTimeAnim.Reset();
        qteTimeAnim.Reset();
    }

    public void DestroyQTEDino()
    {
        Destroy(enemyController.gameObject);
    }

    public void SwitchCamera()
    {
        aimFollow = false;
        qteCams.Disable();
        heroAim.HideHero();
        Weapon.instance.RestoreAfterQTE(particles, true);
        aimController.Reset();
        qteGUI.ResetGUI();
        sceneLut.EndBlendAnimCurrent(0);
        // Changing currentLutType means Iterate frames still running now blend the game-camera LUT
        // instead of the QTE one.
        currentLutType = LUTSystem.LutAnimTypes.QTEPart2SuccessGameCam;
        sceneLut.PrepareLut(LUTSystem.LutAnimTypes.QTEPart2SuccessGameCam);
        sceneLut.ChangeCurrentLut(LUTSystem.LutAnimTypes.QTEPart2SuccessGameCam);
        sceneLut.SetLutTexture();

        qteManager.RestoreIngame();
    }

    public override IEnumerator Iterate()
    {
        var partTime = qteConfig.successPartTime;

        var successPartTick = 0f;
        var successTimer = 0f;
        var lutSuccesssTimer = 0f;
        var qteTimelineTimer = 0f;
        var camPosTimer = 0f;
        var particleTimeTimer = 0f;

        // The starting QTEDeath scale is captured so the ramp eases from it to 1: starting at 0.1,
        // a timer of 0.5 gives 0.55, while Enemy goes from 0 to 0.5.
        var currentTimescale = enemyController.GetTimeScale(TimeManager.Timelines.QTEDeath);
        // The start position is fixed once so the camera lerp runs from where the part began, not
        // from its current position.
        var startPos = qteCams.transform.position;

        while (timer < 1f)
        {
            successPartTick = PersistentSingleton<TimeManager>.Instance.GetDeltaTime(TimeManager.Timelines.Global);

            // Only this animation receives the tick divided by part time; the others receive raw
            // global delta and keep their own durations.
            successAnim.Tick(successPartTick / partTime, ref successTimer);

            // Each effect is applied only on frames where its Tick returns true, using the timer
            // that Tick updated by reference.
            if (successLutAnim.Tick(successPartTick, ref lutSuccesssTimer))
            {
                sceneLut.SetBlendTime(currentLutType, lutSuccesssTimer);
            }

            if (particlesTimeAnim.Tick(successPartTick, ref particleTimeTimer))
            {
                particlesTimer.SetTime(particleTimeTimer);
            }

            if (qteTimeAnim.Tick(successPartTick, ref qteTimelineTimer))
            {
                PersistentSingleton<TimeManager>.Instance.SetTimeScale(TimeManager.Timelines.QTEDeath, Mathf.Lerp(currentTimescale, 1f, qteTimelineTimer));
                PersistentSingleton<TimeManager>.Instance.SetTimeScale(TimeManager.Timelines.Enemy, Mathf.Lerp(0f, 1f, qteTimelineTimer));
                
            }

            if (qteConfig.successPartCamPosMotion.Tick(successPartTick, ref camPosTimer))
            {
                qteCams.SetPosition(Vector3.Lerp(startPos, successEndCamPos.position, camPosTimer));
            }

            // With partTime 2 and a 0.02 s tick the timer gains 0.01 per frame, so the loop lasts
            // about 100 frames of global time.
            timer += successPartTick / partTime;
            yield return null;
        }

        OnPartEnded();
    }

    protected virtual void Update()
    {
        if (aimFollow)
        {
            // The target is fetched lazily; if the manager still has none, this frame does
            // nothing.
            if (target == null)
            {
                target = QTEManager.instance.GetTarget();
                if (target == null)
                {
                    return;
                }
            }

            var uiPos = GetUICamPos(target);
            // Zeroing z keeps the marker on the GUI plane regardless of the converted depth.
            uiPos.z = 0;
            qteGUI.UpdateAimPosition(uiPos, qteConfig.aimFollowDamp);//damp

            FPSController.instance.Rotate(FPSController.instance.transform.rotation, target.position, .5f);
            heroAim.Aim(target.position);

            var newRot = Quaternion.LookRotation(target.position - qteCams.qteEnviCam.transform.position, Vector3.up);
            qteCams.Follow(newRot);

        }
    }

    private Camera GetCurrentCamera()
    {
        return qteCams.qteEnviCam;
    }

    private Vector3 GetCamTargetScreenPos(Transform followTransform)
    {
        return GetCurrentCamera().WorldToScreenPoint(followTransform.position);
    }

    private Vector3 GetUICamPos(Transform followTransform)
    {
        // The target is projected to screen space through the QTE environment camera, then back
        // into world space through the GUI camera, so the marker overlays the target.
        return CameraHolder.instance.guiCamera.ScreenToWorldPoint(GetCamTargetScreenPos(followTransform));
    }
}
