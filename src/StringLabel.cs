/*
 * Sealed label showing plain localized text for an id. Refresh runs the base refresh (Init and
 * CheckFont), fetches StringData for the id, sets the text and size factor, then calls CheckFont
 * again. Other entry points set text directly, format it with parameters, or take only the size
 * factor from an id while showing the caller's text.
 */
using UnityEngine;
using System;

public sealed class StringLabel : FontLabel
{
    public string id;

    private float maxWidth = 0;

    /// <summary>
    /// Skips Init and the first refresh while id is empty.
    /// </summary>
    protected sealed override void AutoInit()
    {
        if (!initialized && !string.IsNullOrEmpty(id))
        {
            Init();

            if (!refreshed)
            {
                Refresh();
            }
        }
    }

    public void Clear()
    {
        this.id = string.Empty;
        this.display.text = string.Empty;
    }

    public sealed override void Refresh()
    {
        base.Refresh();
        try
        {
            if (!string.IsNullOrEmpty(id))
            {
                StringData textData = StringManager.GetData(id);
                // An unknown id leaves the previous text and factor in place.
                if (textData != null)
                {
                    this.display.text = textData.text;
                    this.textSizeMod = textData.sizeMod;
                }
            }
        }
        catch (Exception)
        {
            display.text = "#FOARGH";
        }
        
        // Needed because the size factor may change after the base call already ran CheckFont.
        CheckFont();
    }

    #region refreshvariants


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
    /// Stores the id so later language refreshes reuse it.
    /// </summary>
    public void RefreshWithId(string id)
    {
        this.id = id;
        Refresh();
    }

    public void UpdateText(string text)
    {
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
    /// Shows the given text but takes the size factor from the id's entry: 1 when the id is
    /// unknown, unchanged when the id is empty.
    /// </summary>
    public void UpdateTextAndSize(string text, string textID)
    {
        this.id = textID;
        if (!string.IsNullOrEmpty(this.id))
        {
            StringData textData = StringManager.GetData(this.id);
            if (textData != null)
            {
                this.textSizeMod = textData.sizeMod;
            }
            else
            {
                this.textSizeMod = 1;
            }
        }
        this.display.text = text;
        CheckFont();
    }

    /// <summary>
    /// Unknown id shows "#ARGH" with factor 1. A format mismatch throws to the caller.
    /// </summary>
    public void RefreshWithParams(string id, params object[] parameters)
    {
        this.id = id;
        if (!string.IsNullOrEmpty(this.id))
        {
            // get local string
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
    #endregion

    public void SetAlpha(float alpha)
    {
        display.SetAlpha(alpha);
    }

    public float GetAlpha()
    {
        return display.color.a;
    }
}
