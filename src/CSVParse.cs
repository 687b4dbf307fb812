/*
 * Turns CSV text into rows of string cells and writes rows back to a file. ReadCSV fetches the
 * text with a blocking WWW request. ReadString takes the text directly and drops rows whose cells
 * are all empty. Both split lines on '\n' and pass each trimmed line to getArrayWithText, which
 * rejoins comma-split pieces of quoted fields. SaveCsv quotes fields that hold a comma.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CSVParse
{
    //Read data to csv;
    public static List<List<string>> ReadCSV(string pPath)
    {
        List<List<string>> datas = new List<List<string>>();

        WWW www = new WWW(pPath);
        // Busy-waits, blocking the calling thread until the whole file is loaded.
        while (!www.isDone)
        { }

        // On a request error the result is an empty list.
        if (www.error == null)
        {
            string text = www.text;
            // Trimming each line removes the '\r' of CRLF files. A trailing newline leaves an
            // empty last line, which ReadCSV keeps as a row with one empty cell.
            string[] lines = text.Split('\n');
            if (lines.Length >= 1)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    List<string> tmpArray = new List<string>();
                    string[] texts = CSVParse.getArrayWithText(lines[i].Trim());
                    for (int j = 0; j < texts.Length; j++)
                    {
                        tmpArray.Add(texts[j]);
                    }

                    datas.Add(tmpArray);
                }
            }
        }

        return datas;
    }

    //Read data to csv;
    public static List<List<string>> ReadString(string pText)
    {
        List<List<string>> datas = new List<List<string>>();

        string[] lines = pText.Split('\n');
        if (lines.Length >= 1)
        {
            for (int i = 0; i < lines.Length; i++)
            {
                List<string> tmpArray = new List<string>();
                string[] texts = CSVParse.getArrayWithText(lines[i].Trim());

                // Only rows where some cell has text are kept. For example, ",," gives three empty
                // cells and is skipped.
                bool hasText = false;
                for (int j = 0; j < texts.Length; j++)
                {
                    if (texts[j] != string.Empty)
                    {
                        hasText = true;
                    }
                }

                if (!hasText)
                    continue;

                for (int j = 0; j < texts.Length; j++)
                {
                    tmpArray.Add(texts[j]);
                }

                datas.Add(tmpArray);
            }
        }



        return datas;
    }

    // pData is not a matrix, have lines,every line have x length datas;
    public static void SaveCsv(string pPath, List<List<string>> pData)
    {
        //get csv data length;
        int r = pData.Count;
        // The column count comes from the first row and every row is written with that many cells.
        // An empty pData throws here, and a shorter row throws at pData[i][j].
        int c = pData[0].Count;

        //Make csv string
        string sb = string.Empty;
        for (int i = 0; i < r; i++)
        {
            if (i != 0)
                sb += "\n";
            for (int j = 0; j < c; j++)
            {
                if (j != 0)
                    sb += ",";

                string text = pData[i][j];

                // A text with a comma anywhere is quoted. For example, a,b is written as "a,b".
                if (text.IndexOf(",") >= 0)
                {
                    sb += "\"";
                    sb += text;
                    sb += "\"";
                }
                else
                {
                    sb += text;
                }
            }
        }

        //write csv to file.
        if (File.Exists(pPath))
            File.Delete(pPath);
        File.Create(pPath).Dispose();

        File.WriteAllText(pPath, sb);
    }

    /// <summary>
    /// Splits on every comma, trims each piece, strips quotes, and rebuilds quoted fields. A piece
    /// with two or more quotes is a whole cell. A piece with one quote opens a pending cell in
    /// saveStr; unquoted pieces join it with commas, and the next one-quote piece closes it.
    /// Example: x,"a,b",y gives the pieces x, "a and b", which become the cells x, a,b and y. A
    /// pending cell not closed by the end of the line is never added.
    /// </summary>
    public static string[] getArrayWithText(string pText)
    {
        string[] texts = pText.Split(',');
        string saveStr = string.Empty;
        List<string> datas = new List<string>();
        for (int i = 0; i < texts.Length; i++)
        {
            string text = texts[i].Trim();
            if (text.IndexOf("\"") >= 0)
            {
                int quotes = 0;
                foreach (char c in text)
                {
                    if (c == '\"')
                        quotes++;
                }

                text = text.Replace("\"", string.Empty);

                if (quotes > 1)
                {
                    datas.Add(text);
                    continue;
                }

                if (saveStr == string.Empty)
                {
                    saveStr = text;
                }
                else
                {
                    saveStr += ",";
                    saveStr += text;
                    datas.Add(saveStr);
                    saveStr = string.Empty;
                }
            }
            else
            {
                if (saveStr == string.Empty)
                {
                    datas.Add(text);
                }
                else
                {
                    saveStr += ",";
                    saveStr += text;
                }
            }
        }

        return datas.ToArray();
    }
}
