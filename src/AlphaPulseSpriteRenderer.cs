/*
 * Implements the AlphaPulse renderer hooks on a SpriteRenderer, fading through the alpha of its
 * color tint and toggling the renderer's enabled flag.
 */
using UnityEngine;

public sealed class AlphaPulseSpriteRenderer : AlphaPulse
{
	public SpriteRenderer _renderer;

    public override void SetRendererDisabled()
    {
        _renderer.enabled = false;
    }

    public override void SetRendererEnabled()
    {
        if (!_renderer.enabled)
        {
            _renderer.enabled = true;
        }
    }

    public override float GetRendererAlpha()
    {
        return _renderer.color.a;
    }

    public override void SetRendererAlpha(float a)
    {
        // Color is a struct; the changed copy must be assigned back.
        var c = _renderer.color;
        c.a = a;
        _renderer.color = c;
    }

    public override bool IsEnabled()
    {
        return _renderer.enabled;
    }

    protected sealed override void Reset()
    {
        _renderer = GetComponent<SpriteRenderer>();

        base.Reset();
    }
}
