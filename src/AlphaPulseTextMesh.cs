/*
 * Implements the AlphaPulse renderer hooks for a TextMesh: alpha lives in the TextMesh color,
 * while visibility is switched on the separate MeshRenderer that draws it.
 */
using UnityEngine;

public sealed class AlphaPulseTextMesh : AlphaPulse
{
    public TextMesh textMesh;
    public MeshRenderer _renderer;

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
        return textMesh.color.a;
    }

    public override void SetRendererAlpha(float a)
    {
        var c = textMesh.color;
        c.a = a;
        textMesh.color = c;
    }

    public override bool IsEnabled()
    {
        return _renderer.enabled;
    }

    /// <summary>
    /// Both references are re-fetched from this GameObject on every OnEnable through the base
    /// class.
    /// </summary>
    protected sealed override void Reset()
    {
        _renderer = GetComponent<MeshRenderer>();
        textMesh = GetComponent<TextMesh>();

        base.Reset();
    }
}
