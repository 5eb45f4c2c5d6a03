/*
 * Plays the closing death sequence of a quick-time event. StartPart picks a color grading LUT by
 * EndType, and for early or weak shots it also spawns hit particles. The Iterate coroutine then
 * drives the LUT blends, camera motion, timeline speeds and particle time from the global timeline
 * until the part's timer reaches 1. Once the fail LUT blend finishes, SwitchCamera hands over from
 * the QTE cameras to the death camera. SetEndType must be called before StartPart, because both
 * StartPart and Iterate read endType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QTEDeathPart : BasicQTEPart
{
  public enum EndType
  {
    Part1Fail,
    ShotToQuickly,
    ShotToLate,
    NotEnoughDamage
  }

  public QTECamera qteCams;
  public QTEGui qteGUI;
  public HeroAim heroAim;
  public Transform part1EndCamPos;
  public QTEManager qteManager;
  public LUTSystem.SceneLUT sceneLut;
  public QTEAimController aimController;
  public CurveAnim deathAnim;
  public CurveAnimSimple failLutAnim;
  public CurveAnimSimple deathLutAnim;
  public CurveAnimSimple qteTimeAnim;
  public CurveAnimSimple particlesTimeAnim;
  public Animation deathAnimation;
  /// <summary>
  /// ShotToQuickly and NotEnoughDamage are the only end types that spawn particles, so particles
  /// and particlesTimer are used only for those two.
  /// </summary>
  EndType endType;
  GameObject particles;
  ParticlesTimer particlesTimer;
  LUTSystem.LutAnimTypes currentLutType;
  public void SetEndType(EndType type)
  {
    endType = type;
  }

  public sealed override void StartPart(Action callback)
  {
    // Calling PrepareLut and then ChangeCurrentLut makes the chosen LUT current before
    // base.StartPart begins the part.
    switch (endType)
    {
      case EndType.ShotToQuickly:
      case EndType.NotEnoughDamage:
        sceneLut.PrepareLut(LUTSystem.LutAnimTypes.QTEPart2SuccessQteCam);
        sceneLut.ChangeCurrentLut(LUTSystem.LutAnimTypes.QTEPart2SuccessQteCam);
        currentLutType = LUTSystem.LutAnimTypes.QTEPart2SuccessQteCam;
        particles = heroAim.SpawnQTEParticles();
        particlesTimer = particles.GetComponent<ParticlesTimer>();
        break;
      case EndType.Part1Fail:
      case EndType.ShotToLate:
        sceneLut.PrepareLut(LUTSystem.LutAnimTypes.QTEFailQteCam);
        sceneLut.ChangeCurrentLut(LUTSystem.LutAnimTypes.QTEFailQteCam);
        currentLutType = LUTSystem.LutAnimTypes.QTEFailQteCam;
        break;
    }

    // Lets Update keep everything pointed at the target until SwitchCamera turns following off.
    aimFollow = true;
    qteGUI.HideGUI();
    base.StartPart(callback);
  }

  /// <summary>
  /// Rewinds every curve so a later run starts from zero, then notifies the listener if one is set.
  /// </summary>
  protected override void OnPartEnded()
  {
    deathAnim.Reset();
    failLutAnim.Reset();
    deathLutAnim.Reset();
    qteTimeAnim.Reset();
    particlesTimeAnim.Reset();

    if (onPartEnd != null)
    {
      onPartEnd();
    }
  }

  public void DestroyQTEDino()
  {
    SpawnController.instance.DestroyEnemies();
  }

  public void SwitchCamera()
  {
    aimFollow = false;
    qteCams.Disable();
    CameraHolder.ShowDeathCam();
    Weapon.instance.gameObject.SetActive(true);
    heroAim.HideHero();
    aimController.Reset();
    qteGUI.ResetGUI();
    // StartPart sets particles only for these two end types, so only then are they handed back to
    // the weapon.
    if (endType == EndType.ShotToQuickly || endType == EndType.NotEnoughDamage)
    {
      Weapon.instance.RestoreAfterQTE(particles, false);
    }

    // Ends the running fail blend before switching to the death-cam LUT, which deathLutAnim then
    // blends in Iterate.
    sceneLut.EndBlendAnimCurrent(0);
    sceneLut.PrepareLut(LUTSystem.LutAnimTypes.QTEFailDeathCam);
    sceneLut.ChangeCurrentLut(LUTSystem.LutAnimTypes.QTEFailDeathCam);

    deathAnimation.Play();
  }

  public sealed override IEnumerator Iterate()
  {
    float partTime = qteConfig.deathTime;
    float deathPartTick = 0;
    float deathTimer = 0;
    float lutFailTimer = 0;
    float lutDeathTimer = 0;
    float qteTimelineTimer = 0;
    float particleTimeTimer = 0;

    float camPosTimer = 0;
    // Enemies start at half the QTE timeline scale, and both scales are lerped up to 1 later. For
    // example, a QTE scale of 0.4 starts enemies at 0.2; at qteTimelineTimer 0.5 the two run at
    // 0.7 and 0.6.
    var qteEnemyTimeScale = TimeManager.Instance.GetTimeScale(TimeManager.Timelines.QTEPart1);
    var normalEnemyTimeScale = qteEnemyTimeScale / 2;

    var failLutSwitched = false;
    var deathLutSwitched = false;

    var prePartCamEndTr = Weapon.instance.qteDesiredStartTr;
    while (timer < 1)
    {
      deathPartTick = TimeManager.Instance.GetDeltaTime(TimeManager.Timelines.Global);

      deathAnim.Tick(deathPartTick, ref deathTimer);
      
      // While the fail LUT curve is running, its value drives the fail blend. The first frame it
      // stops, SwitchCamera runs once, and only on later frames do the death LUT blend and the
      // time-scale ramp advance.
      if (failLutAnim.Tick(deathPartTick, ref lutFailTimer))
      {
        sceneLut.SetBlendTime(LUTSystem.LutAnimTypes.QTEFailQteCam, lutFailTimer);
      }
      else
      {
        if (failLutSwitched == false)
        {
          SwitchCamera();
          failLutSwitched = true;
        }
        else
        {
          if (deathLutAnim.Tick(deathPartTick, ref lutDeathTimer))
          {
            sceneLut.SetBlendTime(LUTSystem.LutAnimTypes.QTEFailDeathCam, lutDeathTimer);
          }
          else
          {
            if (deathLutSwitched == false)
            {
              deathLutSwitched = true;
              sceneLut.EndBlendAnimCurrent(0);
            }
          }

          if (qteTimeAnim.Tick(deathPartTick, ref qteTimelineTimer))
          {
            TimeManager.Instance.SetTimeScale(TimeManager.Timelines.QTEPart1, Mathf.Lerp(qteEnemyTimeScale, 1, qteTimelineTimer));
            TimeManager.Instance.SetTimeScale(TimeManager.Timelines.Enemy, Mathf.Lerp(normalEnemyTimeScale, 1, qteTimelineTimer));
          }
        }
          
      }

      if (qteConfig.part1CamPosMotion.Tick(deathPartTick, ref camPosTimer))
      {
        qteCams.SetPosition(Vector3.Lerp(prePartCamEndTr.position, part1EndCamPos.position, camPosTimer));
      }

      if (endType == EndType.ShotToQuickly || endType == EndType.NotEnoughDamage)
      {
        if (particlesTimeAnim.Tick(deathPartTick, ref particleTimeTimer))
        {
          particlesTimer.SetTime(particleTimeTimer);
        }
      }

      // Progress is normalized by deathTime: with deathTime 2 and a 0.02 s frame, timer gains
      // 0.01, so the loop lasts about 100 frames.
      timer += deathPartTick / partTime;
      yield return null;
    }

    OnPartEnded();
  }

  private void Update()
  {
    if (aimFollow)
    {
      // Fetches the target lazily; while none is available the frame is skipped.
      if (target == null)
      {
        target = QTEManager.instance.GetTarget();
        if (target == null)
        {
          return;
        }
      }

      // Projects the target through the QTE environment camera to screen space, then into the GUI
      // camera's world space; z is zeroed so only the on-screen offset moves the aim marker.
      var camPosOffset = GetUICamPos(target);
      camPosOffset.z = 0;
      qteGUI.UpdateAimPosition(camPosOffset, qteConfig.aimFollowDamp);

      FPSController.instance.Rotate(FPSController.instance.transform.rotation, target.position, 0.5f);
      heroAim.Aim(target.position);

      var rot = Quaternion.LookRotation(target.position - qteCams.qteEnviCam.transform.position, Vector3.up);
      qteCams.Follow(rot);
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
