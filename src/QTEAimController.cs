/*
 * Drives the mash-to-fill bar of a QTE. Setup reads tuning from ModificatorsManager and works out
 * a drain speed, Reset puts the bar at 0.3 and lets it drain, and StartProgressAnimation then lets
 * AddProgress push it up on each click. Every push and every per-frame drain goes through
 * AddForce, which clamps a raw progress value and smooths it into smoothValue. smoothValue is the
 * value qteGUI shows and the value compared with the pass threshold. StopProgressAnim freezes the
 * bar. Setup has to run before the bar drains, or the field defaults apply: drain speed 2 and
 * click force 0.
 */
using System.Text;
using UnityEngine;
using MIVEFEN.ProjectModificators;

public class QTEAimController : MonoBehaviour
{
    public QTEGui qteGUI;
    public QTEManager qteManager;

    public AnimationCurve forceCurve;

    /// <summary>
    /// Drain rate per second before the curve factor is applied; GetDecreaseSpeed replaces it in
    /// Setup.
    /// </summary>
    private float descreaseSpeed = 2f;
    /// <summary>
    /// Upper clamp for raw progress. GetProgress still clamps the shown value to 1, so a value
    /// above 1 is headroom the bar must drain through before it visibly drops.
    /// </summary>
    private float maxProgress = 1f;
    private float clickForce;
    /// <summary>
    /// Smoothing time for Mathf.SmoothDamp; a larger value makes the shown bar lag further behind
    /// raw progress.
    /// </summary>
    private float damp = 0.1f;

    /// <summary>
    /// smoothValue is the shown value, progress the raw target, and velocity the SmoothDamp state
    /// carried between calls.
    /// </summary>
    private float smoothValue;
    private float progress;
    private float velocity;
    /// <summary>
    /// Threshold that the clamped bar value must reach for GetResult to report success.
    /// </summary>
    private float passProgress;
    private bool barMashEnabled;
    private bool barAnimationEnabled;
    private float dinoDescreaseSpeedMod;

    public float GetProgress()
    {
        return Mathf.Clamp01(smoothValue);
    }

    /// <summary>
    /// Stores the pass threshold and the per-enemy drain multiplier before GetDecreaseSpeed runs,
    /// because the drain formula multiplies by that multiplier.
    /// </summary>
    public void Setup(float successValue, float dinoDropMod)
    {
        passProgress = successValue;
        dinoDescreaseSpeedMod = dinoDropMod;
        maxProgress = ModificatorsManager.Instance.GetFloat("QTEPart1MaxProgress");
        clickForce = ModificatorsManager.Instance.GetFloat("QTEPart1ClickForce");
        damp = ModificatorsManager.Instance.GetFloat("QtePart1Damp");
        descreaseSpeed = GetDecreaseSpeed();
    }

    /// <summary>
    /// Drain speed is base × lastDinoMod × dinoDescreaseSpeedMod × penalty × organMod. Example:
    /// base 2, both mods 1, two earlier QTEs with QTEPenalty 0.1 (1.1² = 1.21) and organMod 1.5
    /// give 2 × 1.21 × 1.5 = 3.63 per second. The method needs qteManager's current enemy and the
    /// mission singletons.
    /// </summary>
    private float GetDecreaseSpeed()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("QTEPart1DropSpeed " + ModificatorsManager.Instance.GetFloat("QTEPart1DropSpeed"));
        sb.AppendLine("MissionPart2DropSpeedMod " + MissionInitializer.instance.thisMission.qtePart2DropSpeedMod);
        sb.AppendLine("dinoDescreaseSpeedMod " + dinoDescreaseSpeedMod);
        sb.AppendLine("qteWinCnt " + GameStatusHolder.qteWinCnt + "/" + ModificatorsManager.Instance.GetInt("QTEWinsCount") + "  " + ModificatorsManager.Instance.GetFloat("QTEPart1DropSpeedWinInRow"));
        sb.AppendLine("qteFailCnt " + GameStatusHolder.qteFailCnt + "/" + ModificatorsManager.Instance.GetInt("QTEFailsCount") + "  " + ModificatorsManager.Instance.GetFloat("QTEPart1DropSpeedFailInRow"));
        sb.AppendLine("QTEPenalty " + ModificatorsManager.Instance.GetFloat("QTEPenalty") + " missionQTECount " + GameStatusHolder.missionQTEOccurence);
        // organMod starts at 1. When this enemy is a target, it gains the modifier for the
        // mission's required kill type; any other enemy gets the no-requirement modifier. A kill
        // type not listed in the switch adds nothing.
        float organMod = 1;
        if (MissionProgressController.instance.IsTargetEnemy(qteManager.GetCurrentQTEEnemy().GetEnemyID()))
        {
            switch (MissionInitializer.instance.thisMission.killType)
            {
                case HitBoxType.Any:
                    organMod += ModificatorsManager.Instance.GetFloat("QteOrganModNoReq");
                    break;
                case HitBoxType.BodyShot:
                    organMod += ModificatorsManager.Instance.GetFloat("QteOrganModNoReq");
                    break;
                case HitBoxType.HeadShot:
                    organMod += ModificatorsManager.Instance.GetFloat("QteOrganModHead");
                    break;
                case HitBoxType.BrainShot:
                    organMod += ModificatorsManager.Instance.GetFloat("QteOrganModBrain");
                    break;
                case HitBoxType.HeartShot:
                    organMod += ModificatorsManager.Instance.GetFloat("QteOrganModHeart");
                    break;
                case HitBoxType.LungShot:
                    organMod += ModificatorsManager.Instance.GetFloat("QteOrganModLung");
                    break;
            }
        }
        else
        {
            organMod += ModificatorsManager.Instance.GetFloat("QteOrganModNoReq");
        }
        // Extra drain applies when killing this enemy would win the mission.
        float lastDinoMod = 1;
        if (MissionProgressController.instance.IsWinKill(qteManager.GetCurrentQTEEnemy()))
        {
            lastDinoMod += ModificatorsManager.Instance.GetFloat("QteLastRequiredDinoMod");
        }
        float baseValue = ModificatorsManager.Instance.GetFloat("QTEPart1DropSpeed") * MissionInitializer.instance.thisMission.qtePart2DropSpeedMod;
        // The win streak is checked first, so if both the win and fail counts reach their
        // thresholds, only the win multiplier applies.
        if (GameStatusHolder.qteWinCnt >= ModificatorsManager.Instance.GetInt("QTEWinsCount"))
        {
            baseValue *= ModificatorsManager.Instance.GetFloat("QTEPart1DropSpeedWinInRow");
        }
        else
        if (GameStatusHolder.qteFailCnt >= ModificatorsManager.Instance.GetInt("QTEFailsCount"))
        {
            baseValue *= ModificatorsManager.Instance.GetFloat("QTEPart1DropSpeedFailInRow");
        }
        sb.AppendLine("radius " + baseValue * dinoDescreaseSpeedMod * ((GameStatusHolder.missionQTEOccurence > 0) ? Mathf.Pow(1f + ModificatorsManager.Instance.GetFloat("QTEPenalty"), GameStatusHolder.missionQTEOccurence) : 1));
        sb.AppendLine("maxProgress " + maxProgress);
        sb.AppendLine("clickForce " + clickForce);
        sb.AppendLine("damp " + damp);
        sb.AppendLine("QtePenalty " + ModificatorsManager.Instance.GetFloat("QTEPenalty"));
        sb.AppendLine("Penalty  " + ((GameStatusHolder.missionQTEOccurence > 0) ? Mathf.Pow(1f + ModificatorsManager.Instance.GetFloat("QTEPenalty"), GameStatusHolder.missionQTEOccurence) : 1));
        sb.AppendLine("OrganMod  " + organMod);
        sb.AppendLine("lastDinoMod " + lastDinoMod);
        sb.AppendLine("Final VALUE:  " + baseValue * lastDinoMod * dinoDescreaseSpeedMod * ((GameStatusHolder.missionQTEOccurence > 0) ? Mathf.Pow(1f + ModificatorsManager.Instance.GetFloat("QTEPenalty"), GameStatusHolder.missionQTEOccurence) : 1) * organMod);

        // The penalty factor is (1 + QTEPenalty) raised to the number of QTEs already met in the
        // mission, or 1 when there were none, so each repeat compounds the drain.
        return baseValue * lastDinoMod * dinoDescreaseSpeedMod * ((GameStatusHolder.missionQTEOccurence > 0) ? Mathf.Pow(1f + ModificatorsManager.Instance.GetFloat("QTEPenalty"), GameStatusHolder.missionQTEOccurence) : 1) * organMod;
    }

    /// <summary>
    /// Clicks are ignored until StartProgressAnimation. A push is clickForce × smoothDeltaTime ×
    /// 100, so clickForce 0.05 at a 0.016 s smoothed frame adds 0.08. Longer frames make each click
    /// stronger.
    /// </summary>
    public void AddProgress()
    {
        if (barMashEnabled)
        {
            AddForce(clickForce * Time.smoothDeltaTime * 100);
        }
    }

    /// <summary>
    /// Starts the bar at 0.3 with draining on and clicking off, and sets the timer display to 0.
    /// </summary>
    public void Reset()
    {
        smoothValue = 0.3f;
        progress = 0.3f;
        UpdateProgress();
        ScaleTimer(0);
        barMashEnabled = false;
        barAnimationEnabled = true;
    }

    internal void StartProgressAnimation()
    {
        barMashEnabled = true;
    }

    /// <summary>
    /// Turns off both clicking and draining, so the bar holds its value until Reset.
    /// </summary>
    internal void StopProgressAnim()
    {
        barMashEnabled = false;
        barAnimationEnabled = false;
    }

    /// <summary>
    /// Clamps raw progress to [0, maxProgress], then moves smoothValue one SmoothDamp step toward
    /// it. Smoothing advances only when this runs: each frame from Update while draining, and on
    /// each click.
    /// </summary>
    void AddForce(float amount)
    {
        progress += amount;
        if (progress < 0)
        {
            progress = 0;
        }
        if (progress > maxProgress)
        {
            progress = maxProgress;
        }
        smoothValue = Mathf.SmoothDamp(smoothValue, progress, ref velocity, damp);
        UpdateProgress();
    }

    /// <summary>
    /// The colour follows the pass/fail result and the length follows the clamped value.
    /// </summary>
    private void UpdateProgress()
    {
        qteGUI.SetProgressColor(GetResult());
        qteGUI.SetProgress(GetProgress());
    }

    public void ScaleTimer(float scale)
    {
        qteGUI.SetTimeLeft(scale);
    }

    /// <summary>
    /// Drain per frame is deltaTime × descreaseSpeed × forceCurve at the current bar value, so the
    /// curve shapes how fast the bar falls at each fill level. For example, speed 3 and a curve
    /// value of 0.5 at 60 fps remove 0.025 per frame.
    /// </summary>
    void Update()
    {
        if (barAnimationEnabled)
            AddForce(-Time.deltaTime * descreaseSpeed * forceCurve.Evaluate(GetProgress()));
    }

    /// <summary>
    /// Compares the smoothed, clamped value rather than raw progress, so a click passes only once
    /// smoothing catches up.
    /// </summary>
    internal bool GetResult()
    {
        return GetProgress() >= passProgress;
    }
}
