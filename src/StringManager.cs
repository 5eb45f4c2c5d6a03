/*
 * Keeps the active language's strings in a static id-to-StringData dictionary, along with the font
 * that goes with them. Load reads the saved language and force-English flag from PlayerPrefs.
 * SwitchTo loads a language, saves it and refreshes the UI, and LoadTranslation rebuilds the
 * dictionary from TSV rows. Lookups return marker text or null for unknown ids. The static
 * constructor runs Init once and discards any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;


public static class StringManager
{
    const string PrefsKey = "Lang";
    const string ForcedPrefsKey = "ForcedEn";
    public const string DefaultLangId = "en";
    public const int minimalFontSize = 1;

    /// <summary>
    /// Holds one language at a time; LoadTranslation clears and refills it.
    /// </summary>
    static Dictionary<string, StringData> strings = new Dictionary<string, StringData>();

    public static string currentLangId = DefaultLangId;
    /// <summary>
    /// The id last passed to LoadLang. SwitchTo compares against it, and an empty value forces the
    /// next switch to load.
    /// </summary>
    static string currentLoadedLangId = string.Empty;

    public static Font CurrentFont { get; private set; }

    //update supportedLangs when youe add some own language
    public static string[] supportedLangs = new string[]
    {
        DefaultLangId,
        "pl",
        "de",
        "dk",
        "es",
        "fr",
        "id",
        "it",
        "jp",
        "ko",
        "nl",
        "pt",
        "ru",
        "th",
        "tr",
        "zh",
        "ar",
        "vi"
    };

    /// <summary>
    /// Languages in this list use the "main" font swapper; every other language uses the "fake"
    /// one.
    /// </summary>
    static string[] mainFontLangs = new string[]
       {
        DefaultLangId,
        "id"
       };

    /// <summary>
    /// Every value here is also in supportedLangs, so SystemLang always gives a supported id.
    /// System languages not listed fall back to "en".
    /// </summary>
    static Dictionary<SystemLanguage, string> langToIdMap = new Dictionary<SystemLanguage, string>()
    {
        {SystemLanguage.English, DefaultLangId},
        {SystemLanguage.Polish, "pl"},
        {SystemLanguage.German, "de"},
        {SystemLanguage.Danish, "dk"},
        {SystemLanguage.Spanish, "es"},
        {SystemLanguage.French, "fr"},
        {SystemLanguage.Indonesian, "id"},
        {SystemLanguage.Italian, "it"},
        {SystemLanguage.Japanese, "jp"},
        {SystemLanguage.Korean, "ko"},
        {SystemLanguage.Dutch, "nl"},
        {SystemLanguage.Portuguese, "pt"},
        {SystemLanguage.Russian, "ru"},
        {SystemLanguage.Thai, "th"},
        {SystemLanguage.Turkish, "tr"},
        {SystemLanguage.Chinese, "zh"},
        {SystemLanguage.Arabic, "ar"},
        {SystemLanguage.Vietnamese, "vi"}

    };

    public static bool usesMainFont = false;
    /// <summary>
    /// Copied from the current FontSwapper in LoadLang.
    /// </summary>
    public static float sizeOverride = 1;
    static FontSwapper fontSwapper;

    public static string SystemLang
    {
        get
        {
            return langToIdMap.ContainsKey(Application.systemLanguage) ? langToIdMap[Application.systemLanguage] : DefaultLangId;
        }
    }

    /// <summary>
    /// Starts true, but Load replaces it with the saved flag.
    /// </summary>
    static bool forceEnglish = true;
    public static bool ForceEnglish
    {
        get { return forceEnglish; }
        set
        {
            // Acts only when the value changes: it switches to English or to the system language,
            // then stores the flag through ToBit.
            if (forceEnglish != value)
            {
                forceEnglish = value;
                SwitchTo(forceEnglish ? DefaultLangId : SystemLang);
                PlayerPrefs.SetInt(ForcedPrefsKey, forceEnglish.ToBit());
                PlayerPrefs.Save();
            }
        }
    }


    /// <summary>
    /// Any exception from Init is discarded, which keeps whatever state was reached before it.
    /// </summary>
    static StringManager() { try { Init(); } catch (Exception) { } }

    public static void Init()
    {
        Load();
        // Loads the language again even when it is the one loaded, so that the translations
        // downloaded since (TSVLoader.LoadTranslations) take effect.
        currentLoadedLangId = string.Empty;
        SwitchTo(currentLangId);
    }

    public static bool Has(string id)
    {
        return strings.ContainsKey(id);
    }

    /// <summary>
    /// Unknown non-empty ids give "#ARGH". An empty id with no entry gives an empty string.
    /// </summary>
    public static string Get(string id)
    {
        if (strings.ContainsKey(id))
        {
            return strings[id].text;
        }
        else
        {
            if (string.IsNullOrEmpty(id))
                return string.Empty;
            else
                return "#ARGH";
        }
    }

    /// <summary>
    /// Every unknown id returns null, so callers must check the result.
    /// </summary>
    public static StringData GetData(string id)
    {
        if (strings.ContainsKey(id))
        {
            return strings[id];
        }
        else
        {
            if (string.IsNullOrEmpty(id))
                return null;
            else
                return null;
        }
    }

    /// <summary>
    /// Builds a new StringData from the stored entry and args on each call. Unknown ids get
    /// placeholder data instead of null: "ARGH" for an empty id and "KEY NOT FOUND" otherwise.
    /// </summary>
    public static StringData GetData(string id, params string[] args)
    {
        if (strings.ContainsKey(id))
        {
            StringData data = new StringData(strings[id], args);
            return data;
        }
        else
        {
            if (string.IsNullOrEmpty(id))
                return new StringData("ARGH");
            else
                return new StringData("KEY NOT FOUND");
        }
    }


    /// <summary>
    /// A format error, such as text "{0} of {1}" with one arg, gives "#FOARGH". An unknown id gives
    /// "#ARGH".
    /// </summary>
    public static string Get(string id, params string[] args)
    {
        if (strings.ContainsKey(id))
        {
            try
            {
                return string.Format(strings[id].text, args);
            }
            catch (System.Exception)
            {
                return "#FOARGH";
            }
        }
        else
        {
            return "#ARGH";
        }
    }

    /// <summary>
    /// Safe switcher to language by id, if langId does not exist, switch to default langId
    /// </summary>
    /// <param name="langId"></param>
    public static void SwitchTo(string langId)
    {
        // Does nothing when the id is already loaded. An unsupported id falls back to "en", and
        // both branches save the choice and refresh the UI.
        if (currentLoadedLangId != langId)
        {
            if (!HasLanguage(langId))
            {
                currentLangId = DefaultLangId;
                LoadLang(DefaultLangId);
                Save();
                LangChangeHandler.RefreshUI();
            }
            else
            {
                currentLangId = langId;
                LoadLang(langId);
                Save();
                LangChangeHandler.RefreshUI();
            }
        }
    }

    /// <summary>
    /// Array.IndexOf compares strings case-sensitively, so "EN" does not count as supported.
    /// </summary>
    public static bool HasLanguage(string langId)
    {
        return Array.IndexOf(supportedLangs, langId) != -1 ? true : false;
    }

    public static void Save()
    {
        PlayerPrefs.SetString(PrefsKey, currentLangId);
        PlayerPrefs.Save();
    }

    static void CreateSwapper(string fullName)
    {
        // The swapper is renamed to fullName, and EnsureSwapperSpawned compares against that name
        // on later calls.
        fontSwapper = GlobalHelper.SpawnLocal<FontSwapper>(fullName, PersistentAnchor.Get(), new Vector3());
        fontSwapper.name = fullName;
    }

    static void ClearSwapper()
    {
        // Unity destroys the object at the end of the frame; the caller replaces the field
        // straight after.
        UnityEngine.Object.Destroy(fontSwapper.gameObject);
    }

    static void EnsureSwapperSpawned(string name)
    {
        string fullName = "FontSwapper-" + name;

        // Unity's bool check is false for a destroyed swapper as well as a null one, so either
        // case creates a new one. A swapper with the same name is reused.
        if (fontSwapper)
        {
            if (fontSwapper.name != fullName)
            {
                ClearSwapper();
                CreateSwapper(fullName);
            }
        }
        else
        {
            CreateSwapper(fullName);
        }
    }
    //===============================================================
    //load methods
    //===============================================================
    public static void Load()
    {
        // GetInt returns 0 for a missing key, so forceEnglish is true only when 1 was saved.
        forceEnglish = (PlayerPrefs.GetInt(ForcedPrefsKey) == 1);
        currentLangId = PlayerPrefs.GetString(PrefsKey);

        // With no saved language, it picks English when forced and the device language otherwise.
        if (string.IsNullOrEmpty(currentLangId))
        {
            currentLangId = forceEnglish ? DefaultLangId : StringManager.SystemLang;
        }


    }

    private static void LoadLang(string id)
    {
            // Recorded before loading, so SwitchTo treats this id as loaded even if a later step
            // throws.
            currentLoadedLangId = id;
        GameDataHolder.LoadTranslation();

            usesMainFont = Array.IndexOf(mainFontLangs, id) != -1;

            if (usesMainFont)
                EnsureSwapperSpawned("main");
            else
                EnsureSwapperSpawned("fake");

            // Runs after EnsureSwapperSpawned so fontSwapper is set. The size, font and materials
            // all come from that swapper.
            sizeOverride = fontSwapper.sizeOverride;
            CurrentFont = fontSwapper.font;
            fontSwapper.SwapMatsToCurrent();
    }

    public static void RefreshCurrentFont()
    {
        if (fontSwapper)
        {
            fontSwapper.SwapMatsToCurrent();
        }
    }

    private static string GetTag()
    {
        return "[StringManager] ";
    }



    //loading from csv
    internal static void LoadTranslation(TSVData internalData)
    {
        // Starts from empty, so no strings from the previous language remain.
        strings.Clear();

        Dictionary<string, string> data;
        // Declared outside the loop, so a row without a string_id column reuses the previous row's
        // id. That row is then dropped as a duplicate.
        string id = string.Empty;

        for (int i = 0; i < internalData.Count; i++)
        {
            StringData result = new StringData();
            data = internalData[i];

            if (data.ContainsKey("string"))
            {
                result.text = data["string"];
            }

            // A malformed size_mod makes float.Parse throw, which ends the load with only the
            // earlier rows added.
            if (data.ContainsKey("size_mod") && !string.IsNullOrEmpty(data["size_mod"]))
            {
                // float.Parse uses the invariant culture, so the data's dot decimal separator
                // reads the same whatever the device culture is.
                result.sizeMod = float.Parse(data["size_mod"], System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                // Rows without a size_mod value get the default factor 1.
                result.sizeMod = 1;
            }

            if (data.ContainsKey("string_id"))
            {
                id = data["string_id"];
            }

            // Rows read before any id has been seen are skipped.
            if (!string.IsNullOrEmpty(id))
            {
                // Keeps the first row for a repeated id and ignores later ones.
                if (strings.ContainsKey(id))
                {
                     continue;
                }

                strings.Add(id, result);
            }
        }
    }
}
