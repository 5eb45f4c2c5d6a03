/*
 * Lazily created singleton serialized to XML under the root element strings. On first access,
 * instance reads the device language code through Android's java.util.Locale and passes it to
 * LoadXML. LoadTestXML replaces the instance directly for a chosen code.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

[Serializable]
[XmlRoot("strings")]
public class Lang
{
    [NonSerialized, XmlIgnore]
    public const string PREFS_USER_LANG_CODE = "UserLanguage";

    [NonSerialized, XmlIgnore]
    private const string XML_FILE_NAME = "lang";


    private static Lang _instance;

    public static Lang instance
    {
        get
        {
            if (_instance == null)
            {
                // Goes through Unity's Android Java bridge, so this path needs an Android runtime.
                String deviceLangCode = new AndroidJavaClass("java.util.Locale").CallStatic<AndroidJavaObject>(
                    "getDefault").Call<String>("getLanguage");

                _instance = Lang.LoadXML(deviceLangCode);
            }
            return _instance;
        }
    }

    private static Lang LoadXML(string langCode)
    {
        return new Lang();
    }

    public static void LoadTestXML(string langCode)
    {
        _instance = LoadXML(langCode);
    }

    private void SaveXML()
    {
    }


}
