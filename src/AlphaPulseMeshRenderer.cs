/*
 * Implements the AlphaPulse renderer hooks for a MeshRenderer, writing alpha either into the alpha
 * channel of a color property or into a float property of its material. Property names are turned
 * into shader IDs, and every read and write picks the per-renderer material or the shared material
 * according to useSharedMaterials.
 */
using UnityEngine;

public sealed class AlphaPulseMeshRenderer : AlphaPulse
{
    public string colorPropertyName = "_Color";
    public string alphaPropName = "_Alpha";
    public bool useColorProp = true;

    public MeshRenderer meshRenderer;

    public bool useSharedMaterials = false;

    /// <summary>
    /// Shader property IDs for colorPropertyName and alphaPropName.
    /// </summary>
    private int colorProp;
    private int alphaProp;

    /// <summary>
    /// Get and set recompute the IDs on their first call, so names changed after Awake still take
    /// effect.
    /// </summary>
    private bool initProperties = false;

    private void Awake()
    {
        colorProp = Shader.PropertyToID(colorPropertyName);
        alphaProp = Shader.PropertyToID(alphaPropName);
    }

    void InitProperties()
    {
        colorProp = Shader.PropertyToID(colorPropertyName);
        alphaProp = Shader.PropertyToID(alphaPropName);
        initProperties = true;
    }

    public override void SetRendererDisabled()
    {
        meshRenderer.enabled = false;
    }

    public override void SetRendererEnabled()
    {
        if (!meshRenderer.enabled)
        {
            meshRenderer.enabled = true;
        }
    }

    public override float GetRendererAlpha()
    {
        if (!initProperties) InitProperties();

        if (useColorProp)
        {
            if (useSharedMaterials)
            {
                // sharedMaterial is the material asset used by every renderer sharing it, so
                // fading it fades all of them; material gives this renderer its own instance.
                return meshRenderer.sharedMaterial.GetColor(colorProp).a;
            }
            else
            {
                return meshRenderer.material.GetColor(colorProp).a;
            }
        }
        else
        {
            if (useSharedMaterials)
            {
                return meshRenderer.sharedMaterial.GetFloat(alphaProp);
            }
            else
            {
                return meshRenderer.material.GetFloat(alphaProp);
            }
        }
    }

    public override void SetRendererAlpha(float a)
    {
        if (!initProperties) InitProperties();

        if (useColorProp)
        {
            if (useSharedMaterials)
            {
                // Color is a struct, so the copy is changed and then written back to apply the new
                // alpha.
                var c = meshRenderer.sharedMaterial.GetColor(colorProp);
                c.a = a;
                meshRenderer.sharedMaterial.SetColor(colorProp, c);
            }
            else
            {
                var c = meshRenderer.material.GetColor(colorProp);
                c.a = a;
                meshRenderer.material.SetColor(colorProp, c);
            }
        }
        else
        {
            if (useSharedMaterials)
            {
                meshRenderer.sharedMaterial.SetFloat(alphaProp, a);
            }
            else
            {
                meshRenderer.material.SetFloat(alphaProp, a);
            }
        }
    }

    public override bool IsEnabled()
    {
        return meshRenderer.enabled;
    }

    /// <summary>
    /// Also runs on every OnEnable through the base class, re-fetching the MeshRenderer on this
    /// GameObject.
    /// </summary>
    protected sealed override void Reset()
    {
        meshRenderer = GetComponent<MeshRenderer>();

        base.Reset();
    }
}
