/*
 * Label whose text comes from StringManager by id and may contain tags that display.GetIcon turns
 * into inline icon markup. Icons need TextIconManager.Instance.iconMaterial on the MeshRenderer:
 * CheckMaterials finds or appends it and keeps its slot in matIndex. When a refresh finds no tag,
 * the last slot is removed and matIndex is reset. Refresh, run on init and on language change,
 * calls RefreshWithIcon with the stored id and no parameters. Font size multiplies the base
 * overrides by the string's own size factor.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

public class StringIconLabel : FontLabel
{
    public string id;

    private float maxWidth = 0;

    public MeshRenderer meshRenderer;
    /// <summary>
    /// -1 means no icon material slot is known.
    /// </summary>
    private int matIndex = -1;

    /// <summary>
    /// Unlike the base class, this skips Init and the first refresh while id is empty.
    /// </summary>
    protected override void AutoInit()
    {
        if (!initialized && !String.IsNullOrEmpty(id))
        {
            Init();

            if (!refreshed)
            {
                Refresh();
            }
        }
    }

    /// <summary>
    /// Looks the icon material up in sharedMaterials and appends it only when it is absent, storing
    /// the slot index.
    /// </summary>
    private void CheckMaterials()
    {
        if (matIndex == -1)
        {
            matIndex = System.Array.IndexOf(meshRenderer.sharedMaterials,
                TextIconManager.Instance.iconMaterial);
            if (matIndex == -1)
            {
                matIndex = AddMaterial(ref meshRenderer);
            }
        }
    }

    /// <summary>
    /// Drops the last slot, which is where AddMaterial put the icon material. With one material or
    /// none it returns early and matIndex keeps its value.
    /// </summary>
    private void RemoveIconMaterial(ref MeshRenderer r)
    {
        if (r.sharedMaterials.Length <= 1)
            return;

        var sharedMaterials = this.meshRenderer.sharedMaterials;
        System.Array.Resize(ref sharedMaterials, sharedMaterials.Length - 1);
        this.meshRenderer.sharedMaterials = sharedMaterials;

        matIndex = -1;
    }

    /// <summary>
    /// For example, materials [font] become [font, icon], and 1 is returned.
    /// </summary>
    private int AddMaterial(ref MeshRenderer r)
    {
        var sharedMaterials = this.meshRenderer.sharedMaterials;
        System.Array.Resize(ref sharedMaterials, sharedMaterials.Length + 1);
        sharedMaterials[sharedMaterials.Length - 1] = TextIconManager.Instance.iconMaterial;
        this.meshRenderer.sharedMaterials = sharedMaterials;

        return sharedMaterials.Length - 1;
    }


    //============

    public void Clear()
    {
        this.id = String.Empty;
        this.display.text = String.Empty;
    }

    public void UpdateText(string text)
    {
        // Raw text carries no StringData, so the factor goes back to 1.
        this.textSizeMod = 1;
        this.display.text = text;
        CheckFont();
    }

    public void UpdateTextAndSize(StringData textData)
    {
        this.display.text = textData.text;
        this.textSizeMod = textData.sizeMod;
        CheckFont();
    }

    /// <summary>
    /// Formats the stored text with parameters. An unknown id shows "#ARGH" with factor 1, and an
    /// empty id only rechecks the font. A format mismatch here is not caught and reaches the
    /// caller.
    /// </summary>
    public void RefreshWithParams(string id, params object[] parameters)
    {
        this.id = id;
        if (!string.IsNullOrEmpty(this.id))
        {
            StringData textData = StringManager.GetData(this.id);

            if (textData != null)
            {
                string text = string.Format(textData.text, parameters);
                this.textSizeMod = textData.sizeMod;
                this.display.text = text;
            }
            else
            {
                this.textSizeMod = 1;
                this.display.text = "#ARGH";
            }
        }
        CheckFont();
    }
    
    /// <summary>
    /// Replaces only the first "&lt;...&gt;" tag after formatting. For example, in "Press
    /// &lt;icon_a&gt; now", i1 is 6 and i2 is 13, so "icon_a" is passed to GetIcon and 8 characters
    /// are replaced. Any exception from formatting or the icon lookup shows "#FOARGH".
    /// </summary>
    public void RefreshWithIcon(string id, params string[] parameters)
    {
        this.id = id;
        var hasReplaced = false;

        try
        {
            if (!string.IsNullOrEmpty(id))
            {
                StringData textData = StringManager.GetData(id);
                if (textData != null)
                {
                    // insert local string as string params {0}, {1} ...
                    string str = string.Format(textData.text, parameters);
                    this.textSizeMod = textData.sizeMod;

                    // check icon
                    int i1 = str.IndexOf("<icon");
                    if (i1 != -1)
                    {
                        int i2 = str.IndexOf(">", i1);
                        if (i2 != -1)
                        {
                            // The material slot must exist before GetIcon, because the icon markup
                            // refers to matIndex.
                            if (this.matIndex == -1)
                            {
                                CheckMaterials();
                            }
                            hasReplaced = true;
                            str = str.ReplaceAt(i1, i2 - i1 + 1, display.GetIcon(str.Substring(i1 + 1, i2 - i1 - 1),
                                0, this.matIndex));
                        }
                    }
                    display.text = str;

                    // When no tag is replaced, the last material slot is removed only if an icon
                    // material slot is assigned.
                    if (!hasReplaced && this.matIndex != -1)
                    {
                        // no replacement was done so matIndex was inserted unneccesarily
                        RemoveIconMaterial(ref this.meshRenderer);
                    }
                }
                else
                {
                    display.text = "#ARGH";
                }
            }
        }
        catch (Exception)
        {
            this.display.text = "#FOARGH";
        }
        CheckFont();
    }

    /// <summary>
    /// Adds the string's factor to the base formula. For example, 40 × 1 × 1 × 1.5 gives 60.
    /// </summary>
    public sealed override int GetFontSize()
    {
        float langSizeMod;
        if (!languageAltFontSizeOvverides.TryGetValue(StringManager.currentLangId, out langSizeMod))
        {
            langSizeMod = 1;
        }
        return (int)(this.altFontSizeOverride * StringManager.sizeOverride * langSizeMod * this.textSizeMod);
    }

    /// <summary>
    /// Replaces every tag made of letters and underscores, such as "&lt;coin&gt;" or
    /// "&lt;icon_a&gt;" but not "&lt;icon1&gt;", passing the name without brackets to GetIcon. The
    /// icon material is added on the first match and removed when nothing matched.
    /// </summary>
    public void ReplaceIconTagInString(StringData textData)
    {
        if (textData == null)
        {
            return;
        }

        bool foundIcon = false;

        this.textSizeMod = textData.sizeMod;
        this.display.text = Regex.Replace(textData.text, @"<([A-Za-z_]+)>",
            match =>
            {
                if (this.matIndex == -1)
                {
                    CheckMaterials();
                }
                foundIcon = true;
                return display.GetIcon(match.Groups[1].Value, 0, this.matIndex);
            }
        );

        if (!foundIcon && this.matIndex != -1)
        {
            RemoveIconMaterial(ref this.meshRenderer);
        }

        CheckFont();
    }

    /// <summary>
    /// Same replacement as the StringData overload, but it leaves textSizeMod unchanged.
    /// </summary>
    public void ReplaceIconTagInString(string text)
    {
        bool foundIcon = false;

        this.display.text = Regex.Replace(text, @"<([A-Za-z_]+)>",
            match =>
            {
                if (this.matIndex == -1)
                {
                    CheckMaterials();
                }
                foundIcon = true;
                return display.GetIcon(match.Groups[1].Value, 0, this.matIndex);
            }
        );

        if (!foundIcon && this.matIndex != -1)
        {
            RemoveIconMaterial(ref this.meshRenderer);
        }

        CheckFont();
    }

    /// <summary>
    /// Does not call base.Refresh, so Init is not run here. RefreshWithIcon rechecks the font at
    /// its end.
    /// </summary>
    public override void Refresh()
    {
        RefreshWithIcon(id);
    }

    public void SetAlpha(float alpha)
    {
        display.SetAlpha(alpha);
    }

    public float GetAlpha()
    {
        return display.color.a;
    }
}
