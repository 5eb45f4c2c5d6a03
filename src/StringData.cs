/*
 * Localized text paired with a size factor. The sizeMod getter multiplies the stored value by
 * DebugMenu.forceTextSize, so every read picks up the debug scaling. The formatting constructor
 * fills {0}, {1} placeholders from args.
 */
using System;

[Serializable]
public class StringData
{
    public string text;
    private float _sizeMod;

    public StringData(StringData copy)
    {
        this.text = copy.text;
        this.sizeMod = copy.sizeMod;
    }

    public StringData(string s)
    {
        this.text = s;
        this.sizeMod = 1;
    }

    public StringData(string s, float size)
    {
        this.text = s;
        this.sizeMod = size;
    }

    public StringData()
    {
    }

    //format text with strings
    public StringData(StringData copy, string[] args)
    {
        this.text = GetFormatedText(copy.text, args);
        this.sizeMod = copy.sizeMod;
    }

    //---------------------------------

    public float sizeMod
    {
        get
        {
            return _sizeMod * DebugMenu.forceTextSize;
        }
        set
        {
            _sizeMod = value;
        }
    }

    /// <summary>
    /// A mismatch such as "{1}" with one argument, or null text, makes string.Format throw. That
    /// case yields "#FOARGH" instead.
    /// </summary>
    private string GetFormatedText(string format, string[] args)
    {
        try
        {
            return string.Format(format, args);
        }
        catch(Exception)
        {
            return "#FOARGH";
        }
    }
}
