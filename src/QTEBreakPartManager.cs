/*
 * Plays the transition after a successful first QTE phase. StartPart prepares the success colour
 * grade, turns on aim following and puts the enemy in its QTEPart2 state. Iterate then animates
 * the bar, time scale, aim size, field of view and camera position until timer reaches 1, with
 * each effect advancing its own local timer through its qteConfig curve. Meanwhile Update keeps
 * the aim marker, player and QTE camera turned toward the target while aimFollow is set. After the
 * loop the regular QTE grade is restored and onPartEnd is invoked.
 */
using UnityEngine;
using System.Collections;

public class QTEBreakPartManager : BasicQTEPart
{
    public QTECamera qteCams;
    public QTEGui qteGUI;
    public HeroAim heroAim;
    public Transform part1EndCamPos;
    public LUTSystem.SceneLUT sceneLut;
    public QTEAimController aimController;

    public sealed override void StartPart(System.Action callback)
    {
        sceneLut.PrepareLut(LUTSystem.LutAnimTypes.QTEPart1Success);
        aimFollow = true;
        enemyController.ChangeEnemyState(NavPointEnemyController.EnemyState.QTEPart2);
        base.StartPart(callback);
    }

    protected override void OnPartEnded()
    {
        if (onPartEnd != null)
        {
            onPartEnd();
        }
    }

    /// <summary>
    /// timer grows by global delta time / breakPartTime, so a breakPartTime of 0.5 at 60 fps runs
    /// the loop for about 30 frames.
    /// </summary>
    public sealed override IEnumerator Iterate()
    {
        var startFov = qteCams.qteMainCam.fieldOfView;
        var breakTime = qteConfig.breakPartTime;
        var breakTimeTick = 0f;
        var fillBarTimer = 0f;
        var progressBarSizeTimer = 0f;
        var camFovTimer = 0f;
        var aimSizeTimer = 0f;
        var camPosTimer = 0f;
        // The bar fills from where the player left it: with startProgress 0.6 and fillBarTimer
        // 0.5, it shows 0.8.
        var startProgress = aimController.GetProgress();
        var remainingProgress = 1f - startProgress;
        var progressBarStartSize = qteGUI.GetProgressBarSize();
        var timeSlowTimer = 0f;
        var prePartCamEndTr = Weapon.instance.qteDesiredStartTr;
        while (timer < 1)
        {
            breakTimeTick = TimeManager.Instance.GetDeltaTime(TimeManager.Timelines.Global);
            sceneLut.SetBlendTime(LUTSystem.LutAnimTypes.QTEPart1Success, timer);
            if (qteConfig.breakPartProgressBarFill.Tick(breakTimeTick, ref fillBarTimer))
            {
                qteGUI.SetProgress(startProgress + remainingProgress * fillBarTimer);
                qteGUI.SetSuccesssZoneAlpha(1f - fillBarTimer);
            }
            // Slows the QTEPart2 timeline from 1 to 0, while the global timeline that drives this
            // loop keeps running.
            if (qteConfig.breakPartTimeSlow.Tick(breakTimeTick, ref timeSlowTimer))
            {
                TimeManager.Instance.SetTimeScale(TimeManager.Timelines.QTEPart2, Mathf.Lerp(1f, 0f, timeSlowTimer));
            }
            if (qteConfig.breakPartProgressBarSize.Tick(breakTimeTick, ref progressBarSizeTimer))
            {
                qteGUI.SetProgressBarSize(Mathf.Lerp(progressBarStartSize, progressBarStartSize * qteConfig.breakPartProgressBarEndSize, progressBarSizeTimer));
            }
            if (qteConfig.breakPartAimSize.Tick(breakTimeTick, ref aimSizeTimer))
            {
                qteGUI.SetAimSize(aimSizeTimer);
            }
            if (qteConfig.breakPartFov.Tick(breakTimeTick, ref camFovTimer))
            {
                qteCams.SetFov(startFov + qteConfig.breakPartFovZoomAmount * camFovTimer);
            }
            if (qteConfig.part1CamPosMotion.Tick(breakTimeTick, ref camPosTimer))
            {
                // Moves the camera from the weapon's QTE start transform toward part1EndCamPos.
                qteCams.SetPosition(Vector3.Lerp(prePartCamEndTr.position, part1EndCamPos.position, camPosTimer));
            }
            timer += breakTimeTick / breakTime;
            yield return null;
        }
        // Switches back to the regular QTE grade with zero blend time before notifying the caller.
        sceneLut.PrepareLut(LUTSystem.LutAnimTypes.QTE);
        sceneLut.ChangeCurrentLut(LUTSystem.LutAnimTypes.QTE);
        sceneLut.EndBlendAnimCurrent(0);
        OnPartEnded();
    }

    void Update()
    {
        if (aimFollow)
        {
            // The target is fetched lazily, and the frame is skipped while QTEManager has none.
            if (target == null)
            {
                target = QTEManager.instance.GetTarget();
                if (target == null)
                {
                    return;
                }
            }

            // The target's world position goes through the environment camera to screen space,
            // then through the GUI camera back to world space, with z flattened onto the GUI
            // plane.
            Vector3 aimPos = GetUICamPos(target);
            aimPos.z = 0;
            qteGUI.UpdateAimPosition(aimPos, qteConfig.aimFollowDamp);
            FPSController.instance.Rotate(FPSController.instance.transform.rotation, target.position, 0.5f);
            heroAim.Aim(target.position);
            Quaternion orientedCameraRot = Quaternion.LookRotation(target.position - qteCams.qteEnviCam.transform.position, Vector3.up);
            qteCams.Follow(orientedCameraRot);
        }
    }

    Camera GetCurrentCamera()
    {
        return qteCams.qteEnviCam;
    }

    Vector3 GetCamTargetScreenPos(Transform followTransform)
    {
        return GetCurrentCamera().WorldToScreenPoint(followTransform.position);
    }

    Vector3 GetUICamPos(Transform followTransform)
    {
        return CameraHolder.instance.guiCamera.ScreenToWorldPoint(GetCamTargetScreenPos(followTransform));
    }
}
