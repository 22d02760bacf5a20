/*
 * Loads a text asset from Resources and turns it into one Dictionary per data row, keyed by the
 * trimmed header names. Integer cells become int and all others stay strings. A missing asset
 * gives an empty list after a log line.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class CSVReader
{
  //A CSV under Resources: the first row names the columns, then one Dictionary a row
  public static List<Dictionary<string, object>> Read(string path)
  {
    List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();

    TextAsset data = Resources.Load(path) as TextAsset;
    if(data == null)
    {
      Debug.Log("CSVReader : " + path + " not found");
      return list;
    }

    // Carriage returns are dropped so CRLF files split the same way, and blank lines anywhere are
    // skipped, so the first non-blank line is always the header.
    string[] lines = data.text.Replace("\r", string.Empty).Split('\n');

    string[] header = null;
    for(int i = 0; i < lines.Length; i++)
    {
      if(lines[i].Trim() == string.Empty)
      {
        continue;
      }

      // Commas always split, with no quoting, so a cell cannot contain a comma.
      string[] values = lines[i].Split(',');

      if(header == null)
      {
        header = values;
        continue;
      }

      Dictionary<string, object> entry = new Dictionary<string, object>();
      for(int j = 0; j < header.Length; j++)
      {
        string value = string.Empty;
        // Short rows are padded with empty strings for the missing columns, and extra cells past
        // the header are ignored.
        if(j < values.Length)
        {
          value = values[j].Trim();
        }

        int n;
        // Only whole numbers with an optional sign become int: "12" and "-3" become int, while
        // "1.5" and "" stay strings.
        if(int.TryParse(value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out n))
        {
          entry[header[j].Trim()] = n;
        }
        else
        {
          entry[header[j].Trim()] = value;
        }
      }
      list.Add(entry);
    }
    return list;
  }
}
