/*
 * Drives the QTE on-screen widgets: the aim circle with its success zone, progress rim and
 * time-left ring, the tap and shoot buttons, the part-two circle and the HP bar. Values are
 * written into shader properties on shared materials and into transform scales. Show and hide
 * effects are coroutines that step curves by the global timeline delta divided by a duration until
 * a normalized t reaches 1, then snap to the final value. ResetGUI stops those coroutines and
 * hides every widget, and Awake must cache the shader property IDs before it calls ResetGUI.
 * Setting the progress color also advances the tap tutorial steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QTEGui : MonoBehaviour
{
  /// <summary>
  /// Sizes, durations and curves for the aim circle; ResetToDefault rewinds its three curves so the
  /// next show or hide starts from the beginning.
  /// </summary>
  [Serializable]
  public struct GUIAnimConfig
  {
    [HeaderAttribute("Aim Size")]
    public float fadeStartSize;
    public float minSize;
    public float maxSize;

    public float fadeInTime;
    public float showAnimsTime;
    public float hideAnimsTime;
    public CurveAnimSimple fadeAnim;
    public CurveAnimSimple sizeAnim;
    public CurveAnimSimple successBarAnim;

    public Color progressBarNormalColor;
    public Color progressBarSuccessColor;

    public void ResetToDefault()
    {
      sizeAnim.Reset();
      successBarAnim.Reset();
      fadeAnim.Reset();
    }
  }

  /// <summary>
  /// Shared by the tap button's show, its fade-out and the shoot button; each widget's scale lerps
  /// from fadeStartSize to minSize along sizeAnim.
  /// </summary>
  [Serializable]
  public struct TapButtonConfig
  {
    [HeaderAttribute("Aim Size")]
    public float fadeStartSize;
    public float minSize;
    public float fadeInTime;
    public CurveAnimSimple sizeAnim;
    public void ResetToDefault()
    {
      sizeAnim.Reset();
    }
  }

  [Serializable]
  public struct Part2CircelConfig
  {
    public CurveAnimSimple sizeAnim;
    public CurveAnimSimple colorAnim;
    public Color baseColor;
    public Color passColor;
    public float showAnimTime;

    public void ResetToDefault()
    {
      sizeAnim.Reset();
      colorAnim.Reset();
    }
  }

  public GUIAnimConfig config;
  public TapButtonConfig tapButtonConfig;
  public TapButtonConfig tapButtonFadeConfig;
  public Part2CircelConfig part2CircleConfig;
  public TapButtonConfig shootButtonConfig;
  public HPBar hpBarHolder;

  public GameObject aimHolder;
  public Transform aimCircleTr;
  public Transform part2CircleTr;
  public Renderer successZoneRenderer;
  public Renderer rimProgressRenderer;
  public Renderer timeLeftRenderer;
  public Renderer part2CircleRenderer;

  public AlphaPulseMultiple aimRenderers;
  public AlphaPulseMultiple tapButton;
  public AlphaPulseMultiple shootButton;
  float successZoneStartSize;
  /// <summary>
  /// Default rim radius and thickness, written back by ResetGUI and ResetResetPart2GUI.
  /// </summary>
  float baseProgressBarWidth = 0.0158f;
  float baseProgressBarRadius = 0.189f;
  /// <summary>
  /// Shader property IDs cached in Awake; every material read and write below depends on them.
  /// </summary>
  int angleProperty;
  int radiusProperty;
  int colorProperty;
  int widthProperty;

  /// <summary>
  /// Tutorial state for SetProgressColor: the last success state acted on, and when the step last
  /// changed, used to require 0.5 s between changes.
  /// </summary>
  bool qteTutSuccess = false;
  float qteTutStateChangedTime;

  private void Awake()
  {
    angleProperty = Shader.PropertyToID("_Angle");
    colorProperty = Shader.PropertyToID("_Color");
    radiusProperty = Shader.PropertyToID("_Radius");
    widthProperty = Shader.PropertyToID("_Thickness");
    ResetGUI();
  }

  internal float GetAimSize()
  {
    // SetAimSize writes a uniform scale, so x stands for all axes.
    return aimCircleTr.localScale.x;
  }

  internal void SetAimSize(float size)
  {
    aimCircleTr.localScale = Vector3.one * size;
  }

  internal void SetProgressBarSize(float size)
  {
    // Writes to sharedMaterial, so the change reaches every renderer using that material and stays
    // when the widget is hidden; ResetGUI writes the defaults back.
    rimProgressRenderer.sharedMaterial.SetFloat(radiusProperty, size);
  }

  internal float GetProgressBarSize()
  {
    return rimProgressRenderer.sharedMaterial.GetFloat(radiusProperty);
  }

  internal float GetProgressBarWidth()
  {
    return rimProgressRenderer.sharedMaterial.GetFloat(widthProperty);
  }

  internal void SetProgressBarWidth(float width)
  {
    rimProgressRenderer.sharedMaterial.SetFloat(widthProperty, width);
  }

  internal void SetPart2SuccessZoneColor(bool success)
  {
    var color = success ? part2CircleConfig.passColor : part2CircleConfig.baseColor;
    part2CircleRenderer.sharedMaterial.SetColor(colorProperty, color);
  }

  internal void SetPart2SuccessZoneSize(float size)
  {
    part2CircleRenderer.sharedMaterial.SetFloat(radiusProperty, size);
  }

  internal void SetSuccesssZoneAlpha(float alpha)
  {
    // Keeps the RGB of the current color and replaces only the alpha.
    var color = successZoneRenderer.sharedMaterial.GetColor(colorProperty);
    color.a = alpha;
    successZoneRenderer.sharedMaterial.SetColor(colorProperty, color);
  }

  Vector3 followVelocity;
  public void SetProgress(float progress)
  {
    // Progress drives both the rim angle and the aim scale: with minSize 1, maxSize 2 and progress
    // 0.25, the aim holder is scaled to 1.25.
    rimProgressRenderer.sharedMaterial.SetFloat(angleProperty, progress);

    aimHolder.transform.localScale = Vector3.one * (Mathf.Lerp(config.minSize, config.maxSize, progress));
  }

  public void SetProgressColor(bool success)
  {
    var col = success ? config.progressBarSuccessColor : config.progressBarNormalColor;
    // The current alpha is kept so that only the hue changes.
    var a = rimProgressRenderer.sharedMaterial.GetColor(colorProperty).a;
    col.a = a;
    rimProgressRenderer.sharedMaterial.SetColor(colorProperty, col);

    // During the tap tutorial, success moves the step to TapPhaseDontStop and losing it moves the
    // step back, each only once 0.5 s have passed since the last change, so quick flickers don't
    // toggle the step. ResetGUI calls this with false right after stamping the time, so a reset
    // never changes the step.
    if (TutorialManager.qteStep == QTETutStep.TapPhase)
    {
      if (success == true && qteTutSuccess == false && (Time.time - qteTutStateChangedTime > 0.5f))
      {
        qteTutSuccess = true;
        qteTutStateChangedTime = Time.time;
        TutorialManager.ChangeQTEStep(QTETutStep.TapPhaseDontStop);
      }

    }
    else if (TutorialManager.qteStep == QTETutStep.TapPhaseDontStop)//When stop
    {
      if (success == false && qteTutSuccess == true && (Time.time - qteTutStateChangedTime > 0.5f))
      {
        qteTutSuccess = false;
        qteTutStateChangedTime = Time.time;
        TutorialManager.ChangeQTEStep(QTETutStep.TapPhase);
      }
    }
  }

  internal void SetTimeLeft(float timeLeft)
  {
    timeLeftRenderer.sharedMaterial.SetFloat(angleProperty, timeLeft);
  }

  internal void UpdateAimPosition(Vector3 desiredPos, float aimFollowDamp)
  {
    // SmoothDamp keeps its velocity in followVelocity between calls, and aimFollowDamp sets
    // roughly how long the marker takes to catch up.
    aimHolder.transform.localPosition = Vector3.SmoothDamp(aimHolder.transform.localPosition, desiredPos, ref followVelocity, aimFollowDamp);
  }

  internal void ForceAimPosition(Vector3 desiredPos)
  {
    aimHolder.transform.localPosition = desiredPos;
  }

  internal void EnableHPBar(float percent)
  {
    hpBarHolder.EnableHPBarOnQTE(percent);
  }

  internal void UpdateHP(float percent)
  {
    hpBarHolder.SetHPWithAnim(percent);
  }

  public void ShowQteGUI(float successZoneStartSize)
  {
    // The success zone angle grows from 0 to this value during ShowAimGUI.
    this.successZoneStartSize = successZoneStartSize;
    StartCoroutine(ShowAimGUI());
  }

  public void ResetResetPart2GUI()
  {
    SetProgressBarSize(baseProgressBarRadius);
    SetProgressBarWidth(baseProgressBarWidth);
    shootButtonConfig.ResetToDefault();
    ShowShootButtonGUI();
  }

  public void ResetGUI()
  {
    // Restarts the tutorial delay so the 0.5 s counts from the reset.
    this.qteTutStateChangedTime = Time.time;
    this.qteTutSuccess = false;
    // Stops any running show or hide coroutine first, so none can overwrite the reset values
    // afterwards.
    StopAllCoroutines();
    SetProgressBarSize(baseProgressBarRadius);
    SetProgressBarWidth(baseProgressBarWidth);
    config.ResetToDefault();
    tapButtonConfig.ResetToDefault();
    part2CircleConfig.ResetToDefault();
    shootButtonConfig.ResetToDefault();
    tapButtonFadeConfig.ResetToDefault();

    SetProgressColor(false);
    successZoneRenderer.sharedMaterial.SetFloat(angleProperty, 0);
    timeLeftRenderer.sharedMaterial.SetFloat(angleProperty, 1);
    aimRenderers.SetRendererAlpha(0);
    aimRenderers.SetRendererDisabled();
    tapButton.SetRendererAlpha(0);
    tapButton.SetRendererDisabled();
    aimHolder.SetActive(false);
    tapButton.gameObject.SetActive(false);
    shootButton.gameObject.SetActive(false);
    part2CircleRenderer.gameObject.SetActive(false);
    hpBarHolder.HideInstant();
  }

  IEnumerator ShowAimGUI()
  {
    // Tick is computed at the end of each pass, so the curves step by 0 on the first frame and by
    // the previous frame's tick after that. With showAnimsTime 0.5 and 0.02 s frames, tick is 0.04
    // and the loop runs 25 frames.
    aimRenderers.SetParams(false, false, config.fadeInTime);
    aimHolder.SetActive(true);

    float t = 0;
    float tick = 0;
    float sizeValue = 0;
    float successZoneTimer = 0;
    aimRenderers.ForceFadeIn(); 
    while (t < 1)
    {
      if (config.sizeAnim.Tick(tick, ref sizeValue))
      {
        aimHolder.transform.localScale = Vector3.one * Mathf.Lerp(config.fadeStartSize, config.minSize, sizeValue);
      }

      if (config.successBarAnim.Tick(tick, ref successZoneTimer))
      {
        successZoneRenderer.sharedMaterial.SetFloat(angleProperty, Mathf.Lerp(0, successZoneStartSize, successZoneTimer));
      }

      tick = TimeManager.Instance.GetDeltaTime(TimeManager.Timelines.Global) / config.showAnimsTime;
      t += tick;
      yield return null;
    }

    // Snaps to the final scale and success zone angle, because the loop exits on t rather than on
    // the curves' values.
    aimHolder.transform.localScale = Vector3.one * Mathf.Lerp(config.fadeStartSize, config.minSize, 1);
    successZoneRenderer.sharedMaterial.SetFloat(angleProperty, Mathf.Lerp(0, successZoneStartSize, 1));
  }


  public void HideGUI()
  {
    StartCoroutine(HideGUIC());
  }

  IEnumerator HideGUIC()
  {
    // Shrinks the aim holder from its current scale to zero over showAnimsTime, then deactivates
    // it.
    float t = 0;
    float tick = 0;
    float sizeValue = 0;
    var startSize = aimHolder.transform.localScale;
    while (t < 1)
    {
      if (config.fadeAnim.Tick(tick, ref sizeValue))
      {
        aimHolder.transform.localScale = Vector3.Lerp(startSize, Vector3.zero, sizeValue);
      }

      tick = TimeManager.Instance.GetDeltaTime(TimeManager.Timelines.Global) / config.showAnimsTime;
      t += tick;
      yield return null;
    }

    aimHolder.SetActive(false);
  }

  public void ShowTapButtonGUI()
  {
    StartCoroutine(ShowTapButton());
  }

  IEnumerator ShowTapButton()
  {
    tapButton.SetParams(true, true, 0.5f, 0.05f, 0.7f);
    tapButton.gameObject.SetActive(true);
    float t = 0;
    float tick;
    float sizeValue = 0;
    tapButton.StartAnim();
    while (t < 1)
    {
      // Unlike ShowAimGUI, tick is computed before the curve is stepped, so the size animation
      // already advances on the first frame.
      tick = TimeManager.Instance.GetDeltaTime(TimeManager.Timelines.Global) / tapButtonConfig.fadeInTime;
      if (tapButtonConfig.sizeAnim.Tick(tick, ref sizeValue))
      {
        tapButton.transform.localScale = Vector3.one * Mathf.Lerp(tapButtonConfig.fadeStartSize, tapButtonConfig.minSize, sizeValue);
      }

      t += tick;
      yield return null;
    }

    tapButton.transform.localScale = Vector3.one * Mathf.Lerp(tapButtonConfig.fadeStartSize, tapButtonConfig.minSize, 1);
  }

  public void HideTapButtonGUI()
  {
    StartCoroutine(HideTapButton());
  }

  IEnumerator HideTapButton()
  {
    tapButton.SetParams(false, false, 0.5f, 0f, 0f);
    // Activates the button even if it is hidden, so the fade-out can play; sizes come from
    // tapButtonFadeConfig rather than tapButtonConfig.
    tapButton.gameObject.SetActive(true);
    float t = 0;
    float tick;
    float sizeValue = 0;
    tapButton.ForceFadeOut();
    while (t < 1)
    {
      tick = TimeManager.Instance.GetDeltaTime(TimeManager.Timelines.Global) / tapButtonFadeConfig.fadeInTime;
      if (tapButtonFadeConfig.sizeAnim.Tick(tick, ref sizeValue))
      {
        tapButton.transform.localScale = Vector3.one * Mathf.Lerp(tapButtonFadeConfig.fadeStartSize, tapButtonFadeConfig.minSize, sizeValue);
      }

      t += tick;
      yield return null;
    }

    tapButton.transform.localScale = Vector3.one * Mathf.Lerp(tapButtonFadeConfig.fadeStartSize, tapButtonFadeConfig.minSize, 1);
  }

  public void ShowShootButtonGUI()
  {
    StartCoroutine(ShowShootButton());
  }

  IEnumerator ShowShootButton()
  {
    shootButton.SetParams(false, false, 0.5f, 0f, 0f);
    shootButton.gameObject.SetActive(true);
    float t = 0;
    float tick;
    float sizeValue = 0;
    shootButton.StartAnim();
    while (t < 1)
    {
      // The duration here is a fixed 2.5 s.
      tick = TimeManager.Instance.GetDeltaTime(TimeManager.Timelines.Global) / 2.5f;
      if (shootButtonConfig.sizeAnim.Tick(tick, ref sizeValue))
      {
        shootButton.transform.localScale = Vector3.one * Mathf.Lerp(shootButtonConfig.fadeStartSize, shootButtonConfig.minSize, sizeValue);
      }

      t += tick;
      yield return null;
    }

    shootButton.transform.localScale = Vector3.one * Mathf.Lerp(shootButtonConfig.fadeStartSize, shootButtonConfig.minSize, 1);
  }

  public void ShowPart2Circle(float desiredSize)
  {
    StartCoroutine(ShowPart2CircleC(desiredSize));
  }

  IEnumerator ShowPart2CircleC(float desiredSize)
  {
    part2CircleRenderer.gameObject.SetActive(true);
    float t = 0;
    float tick;
    float sizeValue = 0;
    float colorValue = 0;
    // c starts as passColor and is replaced by a blend of baseColor and passColor on each frame
    // that colorAnim advances.
    var c = part2CircleConfig.passColor;
    part2CircleRenderer.sharedMaterial.SetColor(colorProperty, part2CircleConfig.passColor);
    while (t < 1)
    {
      tick = TimeManager.Instance.GetDeltaTime(TimeManager.Timelines.Global) / part2CircleConfig.showAnimTime;
      if (part2CircleConfig.colorAnim.Tick(tick, ref colorValue))
      {
        c = Color.Lerp(part2CircleConfig.baseColor, part2CircleConfig.passColor, colorValue);
      }
      if (part2CircleConfig.sizeAnim.Tick(tick, ref sizeValue))
      {
        // The radius shrinks from twice desiredSize down to desiredSize, for example from 0.4 to
        // 0.2.
        part2CircleRenderer.sharedMaterial.SetFloat(radiusProperty, Mathf.Lerp(desiredSize * 2, desiredSize, sizeValue));
      }
      // Alpha is t times 2, so it reaches 1 halfway through the animation.
      c.a = t * 2;
      part2CircleRenderer.sharedMaterial.SetColor(colorProperty, c);

      t += tick;
      yield return null;
    }

    // Ends in baseColor at exactly desiredSize, whatever values the curves stopped at.
    part2CircleRenderer.sharedMaterial.SetColor(colorProperty,part2CircleConfig.baseColor);
    part2CircleRenderer.sharedMaterial.SetFloat(radiusProperty, desiredSize);
  }

  public void ResetPart2SuccessZone(float desiredSize)
  {
    // Applies at once the same end state that ShowPart2CircleC reaches after its animation.
    part2CircleRenderer.sharedMaterial.SetColor(colorProperty, part2CircleConfig.baseColor);
    part2CircleRenderer.sharedMaterial.SetFloat(radiusProperty, desiredSize);
  }
}
