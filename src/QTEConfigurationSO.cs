/*
 * Stores QTE timing and curve settings for the prepare, part 1, break, part 2 and success parts,
 * with the same fields as QTEConfiguration except successNextQteTime and the new-QTE settings. It
 * is created from its own asset menu entry, and both asset types use QteConfig as the default file
 * name.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "QteConfig", menuName = "ScriptableObject/QteConfig", order = 1)]
public class QTEConfigurationSO : ScriptableObject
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
    /// startTime is the fraction of the prepare part at which this curve begins.
    /// </summary>
    [System.Serializable]
    public class FovSkip
    {
        [Range(0f, 1f)]
        public float startTime;
        public CurveAnim curveAnim;
        /// <summary>
        /// Converts elapsed part time past startTime into curve time. Time 0.6, startTime 0.4,
        /// partDuration 3 and curve duration 1.5 give 0.2 × 3 / 1.5 = 0.4.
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
    /// Length of the break part in seconds.
    /// </summary>
    public float breakPartTime;
    public float breakPartFovZoomAmount;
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
    /// The 0.2 default applies only to newly created assets; saved assets keep their serialized
    /// value.
    /// </summary>
    public float aimFollowDamp = 0.2f;

    /// <summary>
    /// Calls Reset on each non-null curve field listed below; the FovSkip curves are not reset
    /// here.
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
    }
}
