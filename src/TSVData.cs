/*
 * Parses tab-separated tables from Resources into a list of rows, each a dictionary from column
 * name to cell. descriptorRowNo picks the header row, data starts at row dataCount, "#IGNORE" in a
 * first cell skips the row and "#EOF" stops parsing. The Translation variants run the same steps
 * as the plain ones. GetMatrixFromTSVText splits on CRLF or LF and takes the column count from the
 * first line.
 */
using System;

using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TSVData
{
    public TSVData() { }


    /// <summary>
    /// Rows in file order, after skipped rows are removed.
    /// </summary>
    private List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
    public Dictionary<string, string> this[int rowIndex]
    {
        get { return list[rowIndex]; }
    }
    public int Count
    {
        get { return list.Count; }
    }

    /// <summary>
    /// Private, so only the static parsers fill the list.
    /// </summary>
    void Add(Dictionary<string, string> rowDict)
    {
        this.list.Add(rowDict);
    }


    //================================================================

    static string[] newlineChars = new string[] { "\r\n", "\n" };

    public static TSVData GetDataFromTSVFile(string filePath)
    {
        // Resources.Load takes paths without an extension. For example, "Data/items.txt" becomes
        // "Data/items". Every ".txt" occurrence is removed.
        filePath = filePath.Replace(".txt", string.Empty);
        return GetDataFromTSVText((Resources.Load<TextAsset>(filePath)).text);
    }

    public static TSVData GetDataFromTSVFileCustom(string filePath, int descriptorRowNo = 1, int dataCount = 2)
    {
        filePath = filePath.Replace(".txt", string.Empty);
        return GetDataFromTSVText((Resources.Load<TextAsset>(filePath)).text, descriptorRowNo, dataCount);
    }

    /// <summary>
    /// With the defaults, row 1 is the header and rows from 2 on are data. For example, header
    /// "id\tname\t#IGNORE" and row "sword\tBlade\tx" give {id: sword, name: Blade}.
    /// </summary>
    public static TSVData GetDataFromTSVText(String text, int descriptorRowNo = 1, int dataCount = 2)
    {
        TSVData data = new TSVData();

        string[][] stringMatrix = TSVData.GetMatrixFromTSVText(text);
        // With fewer than dataCount lines, or exactly dataCount lines, there are no data rows and
        // the result is empty.
        if (stringMatrix.Length < dataCount)
        {
            return data;
        }

        if (stringMatrix.Length != dataCount)
        {
            String[] descriptorRow = stringMatrix[descriptorRowNo];
            for (int i = dataCount; i < stringMatrix.Length; i++)
            {
                var dict = new Dictionary<string, string>(descriptorRow.Length);
                var arr = stringMatrix[i];

                if (arr[0] == "#IGNORE")
                {
                    continue;
                }
                if (arr[0] == "#EOF")
                {
                    break;
                }

                for (int j = 0; j < descriptorRow.Length; j++)
                {
                    var column = descriptorRow[j];
                    // Empty or "#IGNORE" header columns are dropped. For repeated header names,
                    // the first column's value wins.
                    if (!string.IsNullOrEmpty(column) && !column.Equals("#IGNORE"))
                    {
                        if (dict.ContainsKey(column))
                        {
                            continue;
                        }
                        // Literal backslash-n pairs in cells become real newlines.
                        dict.Add(column, arr[j].Replace("\\n", "\n"));
                    }
                }
                data.Add(dict);
            }
        }
        return data;
    }

    public static TSVData GetDataFromTSVFileTranslation(string filePath, int descriptorRowNo = 1, int dataCount = 2)
    {
        filePath = filePath.Replace(".txt", string.Empty);
        return GetDataFromTSVTextTranslation((Resources.Load<TextAsset>(filePath)).text, descriptorRowNo, dataCount);
    }

    /// <summary>
    /// Same steps as GetDataFromTSVText.
    /// </summary>
    public static TSVData GetDataFromTSVTextTranslation(String text, int descriptorRowNo = 1, int dataCount = 2)
    {
        TSVData data = new TSVData();

        string[][] stringMatrix = TSVData.GetMatrixFromTSVText(text);
        if (stringMatrix.Length < dataCount)
        {
            return data;
        }

        if (stringMatrix.Length != dataCount)
        {
            String[] descriptorRow = stringMatrix[descriptorRowNo];
            for (int i = dataCount; i < stringMatrix.Length; i++)
            {
                var dict = new Dictionary<string, string>(descriptorRow.Length);
                var arr = stringMatrix[i];

                if (arr[0] == "#IGNORE")
                {
                    continue;
                }
                if (arr[0] == "#EOF")
                {
                    break;
                }

                for (int j = 0; j < descriptorRow.Length; j++)
                {
                    var column = descriptorRow[j];
                    if (!string.IsNullOrEmpty(column) && !column.Equals("#IGNORE"))
                    {
                        if (dict.ContainsKey(column))
                        {
                            continue;
                        }
                        dict.Add(column, arr[j].Replace("\\n", "\n"));
                    }
                }
                data.Add(dict);
            }
        }
        return data;
    }

    public static String[][] GetMatrixFromTSVFile(String filePath)
    {
        using (StreamReader reader = File.OpenText(filePath))
        {
            return TSVData.GetMatrixFromTSVText(reader.ReadToEnd());
        }
    }

    public static String[][] GetMatrixFromTSVText(String text)
    {
        // "\r\n" is listed before "\n", so carriage returns do not stay at the ends of cells.
        String[] lines = text.Split(TSVData.newlineChars, StringSplitOptions.None);
        
        String[][] stringMatrix = new String[lines.Length][];

        if (lines.Length > 0)
        {
            // The first line sets the column count, and extra cells in later lines are ignored.
            int entryCount = lines[0].Split('\t').Length;
            for (int i = 0; i < stringMatrix.Length; i++) stringMatrix[i] = new String[entryCount];

            for (int line = 0; line < stringMatrix.Length; line++)
            {
                String[] entries = lines[line].Split('\t');
                for (int entry = 0; entry < entryCount; entry++)
                {
                    stringMatrix[line][entry] = (entries[entry]);
                }
            }
        }
        return stringMatrix;
    }

    //===============================

    private static string GetTag()
    {
        return "[TSVData] ";
    }
}
