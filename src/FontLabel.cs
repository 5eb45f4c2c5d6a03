/*
 * Base TextMesh label that keeps its font in step with the current language. While enabled, each
 * instance is registered with LangChangeHandler, so a language switch calls RefreshText, then
 * Refresh, then CheckFont. CheckFont copies StringManager.CurrentFont and, when an override size
 * is set, recomputes the font size. Subclasses override AutoInit, Refresh and GetFontSize to also
 * set text and a per-string size factor.
 */
using UnityEngine;


public class FontLabel : MonoBehaviour, ILangUpdatable
{
    public TextMesh display;

    protected bool initialized = false;
    protected bool refreshed = false;
    
    public bool usesOnlyMainFont = false;
    public bool refreshOnEnable = false;

    /// <summary>
    /// -1 leaves the TextMesh font size untouched in CheckFont.
    /// </summary>
    public int altFontSizeOverride = -1;     // reset to -1 to use default size

    /// <summary>
    /// Per-string size factor, which subclasses set from StringData.sizeMod.
    /// </summary>
    protected float textSizeMod = 1;

    public DictionaryStringFloat languageAltFontSizeOvverides = new DictionaryStringFloat();

    public float GetTextSizeMod()
    {
        return this.textSizeMod;
    }

    void Awake()
    {
        AutoInit();
    }

    public void Init()
    {
        if (!initialized)
        {
            if (!display) display = GetComponent<TextMesh>();         // forgot to set in editor
            initialized = true;
        }
    }

    /// <summary>
    /// Runs Init once, then a first Refresh unless one has already happened.
    /// </summary>
    protected virtual void AutoInit()
    {
        if (!initialized)
        {
            Init();

            if (!refreshed)
            {
                Refresh();
            }
        }
    }

    public virtual void Refresh()
    {
        if (!initialized)
        {
            Init();
        }

        CheckFont();
    }

    /// <summary>
    /// Copies the per-language overrides into a fresh dictionary rather than sharing the collection
    /// held by data.
    /// </summary>
    public void SetData(TextData data)
    {
        display.SetData(data);
        this.altFontSizeOverride = data.fontLabelOverride;

        this.languageAltFontSizeOvverides = new DictionaryStringFloat();
        foreach (var kvp in data.languageAltFontSizeOverrides)
        {
            this.languageAltFontSizeOvverides.Add(kvp.Key, kvp.Value);
        }
    }


    public void CheckFont()
    {
        // Labels tied to the main font keep both their font and their size.
        if (usesOnlyMainFont)
        {
            return;
        }

        if (display && display.font != StringManager.CurrentFont && StringManager.CurrentFont != null)
        {
            display.font = StringManager.CurrentFont;
        }

        if (altFontSizeOverride != -1)
            display.fontSize = GetFontSize();

        // Clamps the size so a small product in GetFontSize never produces a size below 1.
        if (display.fontSize < 1)
            display.fontSize = 1;

        refreshed = true;
    }

    #region ILangUpdatable implementation

    public void RefreshText()
    {
        Refresh();
    }

    #endregion

    /// <summary>
    /// For example, override 40, StringManager.sizeOverride 1 and a language factor of 0.9 give
    /// (int)36.0 = 36. The cast truncates toward zero.
    /// </summary>
    public virtual int GetFontSize()
    {
        float langSizeMod;
        if (!languageAltFontSizeOvverides.TryGetValue(StringManager.currentLangId, out langSizeMod))
        {
            langSizeMod = 1;
        }

        return (int)(altFontSizeOverride * StringManager.sizeOverride * langSizeMod);
    }

    #region init

    /// <summary>
    /// Registers before refreshing. CheckFont runs even when refreshOnEnable is false.
    /// </summary>
    public void OnEnable()
    {
        LangChangeHandler.Register(this);
        if (refreshOnEnable)
        {
            RefreshText();
        }
        CheckFont();
    }

    /// <summary>
    /// Unregistering stops language switches from reaching disabled labels.
    /// </summary>
    public void OnDisable()
    {
        LangChangeHandler.Unregister(this);
    }

    #endregion


}
