/*
 * Fans every AlphaPulse renderer hook out to child AlphaPulse components, so one state machine
 * fades them all together.
 */
using UnityEngine;

public sealed class AlphaPulseMultiple : AlphaPulse
{
    public AlphaPulse[] renderers;
    public int mainRendrerNo;

    public override void SetRendererDisabled()
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].SetRendererDisabled();
        }
    }

    public override void SetRendererEnabled()
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].SetRendererEnabled();
        }
    }

    /// <summary>
    /// Alpha is read only from renderers[mainRendrerNo].
    /// </summary>
    public override float GetRendererAlpha()
    {
        return renderers[mainRendrerNo].GetRendererAlpha();
    }

    /// <summary>
    /// a is mapped into each child's own range: with min 0.2 and max 0.8, a = 0.5 sets 0.5 * 0.6 +
    /// 0.2 = 0.5.
    /// </summary>
    public override void SetRendererAlpha(float a)
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].SetRendererAlpha(a * (renderers[i].GetMaxAlpha() - renderers[i].GetMinAlpha()) + renderers[i].GetMinAlpha());
        }
    }

    public override bool IsEnabled()
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            if (!renderers[i].IsEnabled()) return false;
        }

        return true;
    }

    protected sealed override void Reset()
    {
        base.Reset();
    }
}
