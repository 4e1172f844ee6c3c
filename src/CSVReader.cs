/*
 * Fills a dictionary from tab-separated text, using the first column as the key and a chosen
 * column as the value.
 */
using UnityEngine;
using System.Collections.Generic;

public class CSVReader
{
    public static void LoadData(Dictionary<string, string> data, TextAsset file, int valueColumnIndex, int linesToSkip)
    {
        string[] textData = file.text.Split('\n');

        // Column 0 holds the key, so the value column must be 1 or higher. For any other index the
        // method logs a warning and adds nothing.
        if (valueColumnIndex <= 0)
        {
            Debug.LogWarning(string.Format("Do odczytania pliku {0} zostal podany niepoprawny indeks kolumny z danymi.", file.name));
            return;
        }

        if (linesToSkip < 0)
        {
            Debug.LogWarning("Wartosc linesToSkip jest nie poprawna. Zostaje ona ustawiona na wartosc 0.");
            linesToSkip = 0;
        }

        string[] tempData;
        string retrievedValue;

        // Rows are split on '\n'. With linesToSkip 2, reading starts at the third line. A skip
        // count past the end of the text gives an empty loop.
        for (int i = linesToSkip; i < textData.Length; ++i)
        {
            // Divide row to colummns
            tempData = textData[i].Split('\t');

            // Rows with too few columns or an empty first cell are skipped. For "KEY\tvalue" with
            // index 1, data gets "KEY" mapped to "value".
            if (tempData.Length > valueColumnIndex && string.IsNullOrEmpty(tempData[0]) == false)
            {
                // The key is trimmed after the empty check, so a first cell of only spaces becomes
                // an empty-string key.
                tempData[0] = tempData[0].Trim();
                // If a key already exists, whether from an earlier row or from data the caller
                // passed in, the first value is kept and later duplicates are ignored.
                if (data.TryGetValue(tempData[0], out retrievedValue) == false)
                {
                    data.Add(tempData[0], tempData[valueColumnIndex]);
                }
            }
        }
    }
}
