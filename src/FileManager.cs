/*
 * Converts between tab-separated text, XML translation files and XML-serialized objects. In the
 * editor, CreateAllTranslations finds raw "Translations -" text files under Resources/Raw,
 * GetMatrixFromTSVFile turns each into a cell matrix, and CreateTranslationFromRaw writes one XML
 * file per language under Resources/XML/Translation. Each file has a strings root whose children
 * are named by key and hold the text in a tl attribute, followed by an allchars entry. At runtime
 * ParseTranslationFile reads that same layout back into a key-to-text dictionary. The generic
 * helpers wrap XmlSerializer to read and write any object as tab-indented text or files.
 */
using System.Collections.Generic;

using UnityEngine;

using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using System.Xml.Schema;

public class FileManager 
{
    public FileManager()
    {
    }

    /// <summary>
    /// Loads a translation XML from Resources, using a path without extension as Resources.Load
    /// expects. It maps each child element name of the first strings element to its tl attribute.
    /// Literal backslash-n pairs become real newlines, and when an element name repeats, the first
    /// value is kept.
    /// </summary>
    public static Dictionary<string, string> ParseTranslationFile(string filePath)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();

        TextAsset asset = Resources.Load(filePath) as TextAsset;
        string text = asset.text;
        // The text is already copied into a string, so the asset can be unloaded before parsing.
        Resources.UnloadAsset(asset);
        XmlDocument doc = new XmlDocument();
        // A null resolver keeps LoadXml from resolving external DTDs or entities.
        doc.XmlResolver = null;
        doc.LoadXml(text);

        XmlElement parentNode = doc.GetElementsByTagName("strings")[0] as XmlElement;

        foreach (XmlElement curNode in parentNode.ChildNodes)
        {
            string s = curNode.GetAttribute("tl").Replace("\\n", "\n");
            if (!dict.ContainsKey(curNode.Name))
            {
                dict.Add(curNode.Name, s);
            }
        }
        return dict;
    }

    /// <summary>
    /// Builds one XML per matching file. For example, "Translations - de.txt" gives the path
    /// "Assets/Resources/Raw/Translations - de.txt" and the language name "de". Nothing happens if
    /// the folder does not exist.
    /// </summary>
    public static void CreateAllTranslations()
    {
        DirectoryInfo dirInfo = new DirectoryInfo(Application.dataPath + "/Resources/Raw/");
        if (dirInfo.Exists)
        {
            FileInfo[] files = dirInfo.GetFiles("*.txt");
            foreach (FileInfo info in files)
            {
                if (info.Name.Contains("Translations -"))
                {
                    // Replaces the absolute data path prefix with "Assets", which gives a path
                    // relative to the project folder.
                    String path = info.Directory.FullName.Replace(Application.dataPath, "Assets");
                    path += "/" + info.Name;
                    
                    String name = info.Name.Replace("Translations - ", String.Empty).Replace(info.Extension, String.Empty);

                    CreateTranslationFromRaw(path, name);
                }
            }
        }
    }

    /// <summary>
    /// Default build: reads strings.tsv and writes en.xml.
    /// </summary>
    public static void CreateTranslationFromRaw()
    {
        CreateTranslationFromRaw("Assets/Resources/Raw/strings.tsv", "en");
    }
    /// <summary>
    /// Row 0 is a header. Every later row with a non-empty first cell becomes an element named by
    /// column 0, with column 1 as its tl text. CreateElement throws if a key is not a valid XML
    /// name.
    /// </summary>
    public static void CreateTranslationFromRaw(string path, string name)
    {
        String[][] stringMatrix = FileManager.GetMatrixFromTSVFile(path);

        XmlDocument doc = new XmlDocument();
        // A new XmlDocument has no DocumentElement, so the strings element becomes the root.
        XmlElement root = doc.DocumentElement;
        XmlElement node = doc.CreateElement("strings");
        if (root != null)
        {
            root.AppendChild(node);
        }
        else
        {
            doc.AppendChild(node);
        }

        // used for compiling list of all used character (for font texture)
        List<char> charList = new List<char>() {
            'o',
            '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
        };

        // i = 1 to skip descriptor row
        for (int i = 1; i < stringMatrix.Length; i++)
        {
            string[] data = stringMatrix[i];
            if (!String.IsNullOrEmpty(data[0]))
            {
                XmlElement element = doc.CreateElement(data[0]);
                element.SetAttribute("tl", data[1]);
                node.AppendChild(element);

                // Collects every character used by the translated text, so allchars ends up
                // covering all glyphs the font needs.
                AddDistinctChars(charList, data[1]);
            }
        }

        StringBuilder sb = new StringBuilder();
        foreach (char c in charList)
        {
            sb.Append(c);
        }
        // The allchars entry is appended last, with characters in first-seen order after the seed
        // characters. For example, rows "ab" and "ba" add only 'a' and 'b' after 'o' and the
        // digits.
        XmlElement allChars = doc.CreateElement("allchars");
        allChars.SetAttribute("tl", sb.ToString());
        node.AppendChild(allChars);

        // Overwrites any existing file for that language.
        doc.Save("Assets/Resources/XML/Translation/" + name + ".xml");
    }

    /// <summary>
    /// The linear Contains check keeps first-seen order, at a cost that is quadratic in the number
    /// of distinct characters.
    /// </summary>
    private static void AddDistinctChars(List<char> distinctCharList, string line)
    {
        foreach (char c in line)
        {
            if (!distinctCharList.Contains(c)) distinctCharList.Add(c);
        }
    }

    //========================================================================================
    // load one single xml file into memory
    //========================================================================================

    public static T GetFromXMLText<T>(String text, Type[] extraTypes = null)
    {
        using (StringReader reader = new StringReader(text))
        {
            XmlSerializer serializer = null;
            if (extraTypes != null)
            {
                // extraTypes tells the serializer about derived types it must accept in the XML.
                serializer = new XmlSerializer(typeof(T), extraTypes);
            }
            else
            {
                serializer = new XmlSerializer(typeof(T));
            }
            T result = (T)serializer.Deserialize(reader);
            return result;
        }
    }
    
    public static T GetFromXMLFile<T>(TextAsset file, Type[] extraTypes = null)
    {
        return FileManager.GetFromXMLText<T>(file.text, extraTypes);
    }

    public static T GetFromXMLFile<T>(String filePath, Type[] extraTypes = null)
    {
        using (StreamReader reader = File.OpenText(filePath))
        {
            return FileManager.GetFromXMLText<T>(reader.ReadToEnd(), extraTypes);
        }
    }

    //========================================================================================
    // saves xml into a new or existing file
    //========================================================================================

    public static string XMLTextFromObject<T>(T serializableObject, Type[] extraTypes = null)
    {
        string text = null;
        using (StringWriter textWriter = new StringWriter())
        {
            XmlSerializer serializer = null;
            if (extraTypes != null)
            {
                serializer = new XmlSerializer(typeof(T), extraTypes);
            }
            else
            {
                serializer = new XmlSerializer(typeof(T));
            }

            // Output is indented with one tab per level.
            XmlTextWriter xmlw = new XmlTextWriter(textWriter);
            xmlw.Formatting = Formatting.Indented;
            xmlw.Indentation = 1;
            xmlw.IndentChar = '\t';
            serializer.Serialize(xmlw, serializableObject);
            // Closing the writer flushes it before the StringWriter contents are read.
            xmlw.Close();

            text = textWriter.ToString();
        }
        return text;
    }

    /// <summary>
    /// Creates any missing directories, then writes the serialized text, replacing previous
    /// content.
    /// </summary>
    public static void XMLFileFromObject<T>(string path, T serializableObject, Type[] extraTypes = null)
    {
        DirectoryInfo dir = new DirectoryInfo(Path.GetDirectoryName(path));
        if (!dir.Exists) dir.Create();

        if (!File.Exists(path))
        {
            // Creates the empty file and releases its handle before StreamWriter opens the path.
            File.Create(path).Dispose();
        }
        StreamWriter writer = new StreamWriter(path);
        writer.Write(FileManager.XMLTextFromObject<T>(serializableObject, extraTypes));
        writer.Close();
    }

    //========================================================================================
    // tsv parsing
    //========================================================================================

    public static String[][] GetMatrixFromTSVFile(String filePath)
    {
        using (StreamReader reader = File.OpenText(filePath))
        {
            return FileManager.GetMatrixFromTSVText(reader.ReadToEnd());
        }
    }

    /// <summary>
    /// Splits only on '\n', so with CRLF files a '\r' stays at the end of each row's last cell. For
    /// example, with header "id\ten": the line "x" gives ["x",""], and "a\tb\tc" gives ["a","b"].
    /// </summary>
    public static String[][] GetMatrixFromTSVText(String text)
    {
        String[] lines = text.Split('\n');
        String[][] stringMatrix = new String[lines.Length][];

        // String.Split always returns at least one element, so empty text still yields one row.
        if (lines.Length > 0)
        {
            // Column count comes from the header row. A later row with fewer tabs gets empty
            // cells, and extra cells are ignored.
            int entryCount = lines[0].Split('\t').Length;
            for (int i = 0; i < stringMatrix.Length; i++) stringMatrix[i] = new String[entryCount];

            for (int line = 0; line < stringMatrix.Length; line++)
            {
                String[] entries = lines[line].Split('\t');
                for (int entry = 0; entry < entryCount; entry++)
                {
                    stringMatrix[line][entry] = entry < entries.Length ? entries[entry] : String.Empty;
                }
            }

            String s = String.Empty;
            for (int i = 0; i < stringMatrix[0].Length; i++)
            {
                s += i + " - " + stringMatrix[0][i] + "\n";
            }
        }
        return stringMatrix;
    }




    public static bool DoesFileExist(string path)
    {
        if (File.Exists(path))
        {
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Copies a file such as "saves/data.xml" to "saves/data_backup.xml", overwriting any earlier
    /// backup. The last ".xml" occurrence is the one replaced. A path without ".xml" makes Remove
    /// throw.
    /// </summary>
    public static void BackupFile(string path)
    {
        if (File.Exists(path))
        {
            int index = path.LastIndexOf(".xml");
            String backupPath = path.Remove(index, 4).Insert(index, "_backup.xml");
            File.Copy(path, backupPath, true);
        }
    }

    public static String GetTag()
    {
        return "[FileManager] ";
    }
    
}
