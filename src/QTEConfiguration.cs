/*
 * Holds the timing and animation settings for each QTE phase as an editable asset. The phases are
 * the prepare part, part 1, the success break, part 2, the success part and the setup for a
 * following QTE. Parts read these fields directly; for example, the break part uses breakPartTime
 * and its CurveAnimSimple entries. Reset calls Reset on the curve fields it names, so their state
 * can be cleared before the asset is used again.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "QteConfig", menuName = "ScriptableObject/QteConfigNew", order = 1)]
public class QTEConfiguration : ScriptableObject
{
    // prepare part
    public float prePartTime;
    public FovSkip[] fovSkips;
    public CurveAnim fpsCamMotion;
    public CurveAnim gunCamMotion;
    public CurveAnim prePartEnemySlow;
    public CurveAnim prePartNearClipPlane;
    public CurveAnim prePartPlayerRotation;
    public CurveAnim prePartFov;
    public float prePartEndCamFov;
    public float prePartCamSwitchFov;
    /// <summary>
    /// Starts a curve partway through the prepare part; startTime is a 0..1 fraction of that part.
    /// </summary>
    [System.Serializable]
    public class FovSkip
    {
        [Range(0f, 1f)]
        public float startTime;
        public CurveAnim curveAnim;
        /// <summary>
        /// Maps normalized part time to the curve's own time. Time 0.75, startTime 0.5,
        /// partDuration 2 and curve duration 0.5 give (0.25 × 2) / 0.5 = 1. Before startTime the
        /// argument is negative.
        /// </summary>
        public float GetSkipValue(float time, float partDuration)
        {
            return curveAnim.GetValue((time - startTime) * partDuration / curveAnim.duration);
        }
        public float GetValue()
        {
            return curveAnim.value;
        }

    }

    // part 1
    public CurveAnimSimple part1CamPosMotion;
    public CurveAnimSimple part1CamFov;
    public float part1EndCamFov;
    public float part1Time;
    public float part1EndShake;

    // success break part
    public float breakPartSlow;
    public CurveAnimSimple breakPartTimeSlow;
    /// <summary>
    /// Seconds the break part lasts; its loop divides delta time by this value.
    /// </summary>
    public float breakPartTime;
    /// <summary>
    /// Added to the starting field of view, scaled by the breakPartFov curve.
    /// </summary>
    public float breakPartFovZoomAmount;
    /// <summary>
    /// Multiplier on the bar's size at the start of the break part.
    /// </summary>
    public float breakPartProgressBarEndSize;

    public CurveAnimSimple breakPartFov;
    public CurveAnimSimple breakPartProgressBarFill;
    public CurveAnimSimple breakPartProgressBarSize;
    public CurveAnimSimple breakPartAimSize;

    // part 2
    public float part2Time;
    public float deathTime;

    // success part
    public float successPartTime;
    public CurveAnimSimple successPartCamPosMotion;
    /// <summary>
    /// Damping passed to the GUI when it moves the aim marker toward the target.
    /// </summary>
    public float aimFollowDamp = 0.2f;
    public float successNextQteTime;

    public float newQTEPreparationTime;

    public float newQTERotationTime;
    public float newQTECamTime;
    public CurveAnimSimple newQTEPlayerRotation;
    public CurveAnimSimple newQTECamMotion;
    public CurveAnimSimple newQTECamRotation;

    /// <summary>
    /// Each field is null-checked separately, so an asset with an unassigned curve can still be
    /// reset.
    /// </summary>
    internal void Reset()
    {
        if (fpsCamMotion != null)
        {
            fpsCamMotion.Reset();
        }
        if (gunCamMotion != null)
        {
            gunCamMotion.Reset();
        }
        if (prePartEnemySlow != null)
        {
            prePartEnemySlow.Reset();
        }
        if (prePartNearClipPlane != null)
        {
            prePartNearClipPlane.Reset();
        }
        if (prePartPlayerRotation != null)
        {
            prePartPlayerRotation.Reset();
        }
        if (prePartFov != null)
        {
            prePartFov.Reset();
        }
        if (part1CamPosMotion != null)
        {
            part1CamPosMotion.Reset();
        }
        if (part1CamFov != null)
        {
            part1CamFov.Reset();
        }
        if (breakPartTimeSlow != null)
        {
            breakPartTimeSlow.Reset();
        }
        if (breakPartFov != null)
        {
            breakPartFov.Reset();
        }
        if (breakPartProgressBarFill != null)
        {
            breakPartProgressBarFill.Reset();
        }
        if (breakPartProgressBarSize != null)
        {
            breakPartProgressBarSize.Reset();
        }
        if (breakPartAimSize != null)
        {
            breakPartAimSize.Reset();
        }
        if (successPartCamPosMotion != null)
        {
            successPartCamPosMotion.Reset();
        }

        if (newQTEPlayerRotation != null)
        {
            newQTEPlayerRotation.Reset();
        }
        if (newQTECamMotion != null)
        {
            newQTECamMotion.Reset();
        }
    }
}
