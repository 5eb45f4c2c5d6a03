/*
 * Success part used when another QTE follows. It resets the QTE GUI before the shared start and
 * runs the same per-frame loop with successNextQteTime as the duration. Its timescale ramp eases
 * only QTEDeath from 0 to 1 and leaves the Enemy timeline alone, unlike the parent. It also stores
 * the next enemy controller for other code to set and read, and can switch off aim following.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QTESuccessPartNextQTE : QTESuccessPart
{
    private NavPointEnemyController nextEnemyController;

    public override void StartPart(Action callback)
    {
        qteGUI.ResetGUI();
        // The base start then hides the GUI that was just reset and spawns the particles that
        // Iterate drives.
        base.StartPart(callback);
    }

    public sealed override IEnumerator Iterate()
    {
        // Duration comes from successNextQteTime; a 0.02 s tick with a value of 1 advances the
        // timer by 0.02.
        var partTime = qteConfig.successNextQteTime;

        var successPartTick = 0f;
        var successTimer = 0f;
        var lutSuccesssTimer = 0f;
        var qteTimelineTimer = 0f;
        var camPosTimer = 0f;
        var particleTimeTimer = 0f;
        var startPos = qteCams.transform.position;

        while (timer < 1f)
        {
            successPartTick = PersistentSingleton<TimeManager>.Instance.GetDeltaTime(TimeManager.Timelines.Global);

            successAnim.Tick(successPartTick / partTime, ref successTimer);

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
                // The ramp always starts from 0, not from the current QTEDeath scale, and the
                // Enemy timeline is not changed.
                PersistentSingleton<TimeManager>.Instance.SetTimeScale(TimeManager.Timelines.QTEDeath, Mathf.Lerp(0f, 1f, qteTimelineTimer));
            }

            if (qteConfig.successPartCamPosMotion.Tick(successPartTick, ref camPosTimer))
            {
                qteCams.SetPosition(Vector3.Lerp(startPos, successEndCamPos.position, camPosTimer));
            }

            timer += successPartTick / partTime;
            yield return null;
        }

        OnPartEnded();
    }

    public void StartNewQTE()
    {
    }

    internal void DisableFollow()
    {
        // Stops the parent's Update from moving the marker, player and camera toward the target.
        aimFollow = false;
    }

    internal void SetNextEnemyControler(NavPointEnemyController enemy)
    {
        nextEnemyController = enemy;
    }

    internal NavPointEnemyController GetNextEnemy()
    {
        return nextEnemyController;
    }
}
