namespace MIVEFEN.GoogleDriveAccess {
	using System.Collections;
	using System.Collections.Generic;
	using System.Text;
	using System.IO;
	using System.Linq;
	using UnityEngine;


	//Many rows with keys.
	//This data structure is used to store the data read from a tsv file.
	public class TSVData : IEnumerable<TSVData.Row>
    {
		/// <summary>
		/// One-based number of the header row. Rows above it are skipped, and rows below it are
		/// data.
		/// </summary>
		const int DefaultDescriptorRowNumber = 2;

		/******* ROW CLASS MEMBER *************************/
		public class Row : IEnumerable<KeyValuePair<string, string>>
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();

			IEnumerator IEnumerable.GetEnumerator()
			{
				return dict.GetEnumerator();
			}

			/// <summary>
			/// Throws KeyNotFoundException for a missing column. Use TryGetValue when a column may
			/// be absent.
			/// </summary>
			public string this[string key] {
				get {
					return dict[key];
				}
			}

			public bool ContainsKey(string key)
			{
				return dict.ContainsKey(key);
			}

			public bool TryGetValue(string key, out string val)
			{
				if (dict.ContainsKey(key))
				{
					val = dict[key];
					return true;
				}
				val = null;
				return false;
			}

			public void Add(string key, string value)
			{
				dict.Add(key, value);
			}

			public int Count {
				get {
					return dict.Count;
				}
			}

			public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
			{
				return dict.GetEnumerator();
			}

			public string DebugKeysString()
			{
				return dict.Keys.ToList().ToPrintableString();
			}
			public string DebugValsString()
			{
				return dict.Values.ToList().ToPrintableString();
			}
			public string ToDebugString()
			{
				string ret = "{";
				foreach (var kvp in dict)
				{
					ret += "\n\t" + kvp.Key + ": " + kvp.Value;
				}
				ret += "\n}";
				return ret;
			}

			public static string ToPrintableString<T>(List<T> list)
			{
				if (list.Count > 0)
				{
					StringBuilder sb = new StringBuilder();
					sb.Append('[').Append(list[0]);
					for (int i = 1; i < list.Count; i++)
					{
						sb.Append(',').Append(' ').Append(list[i]);
					}
					sb.Append(']');
					return sb.ToString();
				}
				return "[]";
			}
		}
		/******* END ROW CLASS MEMBER *************************/


		/******* TSV DATA CONTENTS *************************/
		private List<Row> rows = new List<Row>();

		IEnumerator IEnumerable.GetEnumerator()
		{
			return rows.GetEnumerator();
		}
		public Row this[int rowIndex] {
			get
			{
				return rows[rowIndex];
			}
		}

		public int Count {
			get {
				return rows.Count;
			}
		}

		private void Add(Row rowDict)
		{
			rows.Add(rowDict);
		}

		public Row FindRow(System.Predicate<Row> predicate)
		{
			foreach(Row row in rows)
			{
				if(predicate.Invoke(row))
				{
					return row;
				}
			}
			return null;
		}

		public IEnumerator<Row> GetEnumerator()
		{
			return rows.GetEnumerator();
		}


		/******* END TSV DATA CONTENTS *************************/

		//==============================================================
		/******* TSV CONVERSION METHODS *************************/
		//==============================================================

		public static TSVData GetDataFromTSVFile(string filePath, int descriptorRowNumber = -1)
		{
			string text = null;
			using (StreamReader sr = System.IO.File.OpenText(filePath))
			{
				text = sr.ReadToEnd();
				return GetDataFromTSVText(text, descriptorRowNumber);
			}
		}

		//Takes the full text of a TSV and returns the corresponding TSVData
		public static TSVData GetDataFromTSVText(string text, int descriptorRowNumber = -1)
		{
			int descriptorRow = descriptorRowNumber == -1 ? DefaultDescriptorRowNumber : descriptorRowNumber;

			TSVData tsvData = new TSVData();
			string[][] splitMat = GetMatrixFromTSVText(text);

			//If there are less rows than the descriptor row number than the tsv
			//doesn't have enough rows to have its data read, and we should return an empty tsv.
			if (splitMat.Length < descriptorRow)
			{
				// A text with only the header row also yields no rows, via the check below.
				return tsvData;
			}

			//If there are more rows than the descriptor row number, then there is data
			//in the text that needs to be gathered into a Row object and added to the TSVData object.
			if (splitMat.Length > descriptorRow)
			{
				string[] headers = splitMat[descriptorRow - 1]; //WARNING! the ROW index inside splitMat begins at 0
				for (int i = descriptorRow; i < splitMat.Length; i++)
				{
					Row row = new Row();
					string[] row_data = splitMat[i];
					// "#IGNORE" in the first cell skips the row, and "#EOF" stops reading so that
					// later lines are dropped. A blank line, such as the one after a trailing
					// newline, still becomes a row, with an empty first cell and nulls elsewhere.
					if (row_data[0] == "#IGNORE")
					{
						continue;
					}
					if (row_data[0] == "#EOF")
					{
						break; //We are done!
					}

					// Columns whose header cell is empty or missing are left out. Keys are trimmed
					// but values are not.
					for (int j = 0; j < headers.Length; j++)
					{
						string key = headers[j];
						if (!string.IsNullOrEmpty(key))
						{
							if (row.ContainsKey(key.Trim()))
							{
								continue;
							}
							row.Add(key.Trim(), row_data[j]);
						}
					}
					tsvData.Add(row);
				}
			}
			return tsvData;
		}

		static string[] newlineChars = {"\r\n", "\n" };
		public static string[][] GetMatrixFromTSVFile(string filePath)
		{
			string text = null;
			using (StreamReader sr = System.IO.File.OpenText(filePath))
			{
				text = sr.ReadToEnd();
				return GetMatrixFromTSVText(text);
			}
		}

		//Takes the TSV text and splits it into a string matrix that we extract data from.
		public static string[][] GetMatrixFromTSVText(string text)
		{
			// "\r\n" is listed first so CRLF endings don't leave a stray "\r" in the last cell.
			// Empty text still yields one empty row.
			string[] rows = text.Split(newlineChars, System.StringSplitOptions.None);
			string[][] splitMat = new string[rows.Length][];
			if (rows.Length > 0)
			{
				// The column count comes from the first line only. Longer later lines are cut, and
				// shorter ones leave nulls, e.g. with 3 columns "a\tb" becomes ["a","b",null].
				int cols = rows[0].Split('\t').Length;
				for (int i = 0; i < splitMat.Length; i++)
				{
					splitMat[i] = new string[cols];
				}
				for(int i = 0; i < splitMat.Length; i++)
				{
					string[] strArr = rows[i].Split('\t');
					for(int j = 0; j < cols && j < strArr.Length; j++)
					{
						splitMat[i][j] = strArr[j];
					}
				}
			}
			return splitMat;
		}

		static string GetTag(){
			return "[TSVData] ";
		}
	}
}
