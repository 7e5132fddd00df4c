using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

/// <summary>
/// Reads CSV text into objects. The first row names public fields of T; every other non-empty row
/// becomes one T. Cells hold numbers, strings and enum names, separated by commas; array fields hold
/// their values separated by '|'. Empty cells and columns that name no field leave the field at its
/// default.
/// </summary>
public static class CSVSerializer
{
    public const char ARRAY_SEPARATOR = '|';

    public static T[] Deserialize<T>(string text) where T : new()
    {
        List<List<string>> rows = ParseRows(text);
        List<T> result = new List<T>();
        if (rows.Count == 0)
        {
            return result.ToArray();
        }

        List<string> header = rows[0];
        FieldInfo[] fields = new FieldInfo[header.Count];
        for (int c = 0; c < header.Count; c++)
        {
            fields[c] = typeof(T).GetField(header[c], BindingFlags.Public | BindingFlags.Instance);
        }

        for (int r = 1; r < rows.Count; r++)
        {
            T item = new T();
            for (int c = 0; c < fields.Length && c < rows[r].Count; c++)
            {
                if (fields[c] != null && rows[r][c].Length > 0)
                {
                    fields[c].SetValue(item, ConvertValue(rows[r][c], fields[c].FieldType));
                }
            }
            result.Add(item);
        }
        return result.ToArray();
    }

    private static object ConvertValue(string cell, Type type)
    {
        if (type == typeof(string))
        {
            return cell;
        }
        if (type.IsArray)
        {
            string[] parts = cell.Split(ARRAY_SEPARATOR);
            Array array = Array.CreateInstance(type.GetElementType(), parts.Length);
            for (int i = 0; i < parts.Length; i++)
            {
                array.SetValue(ConvertValue(parts[i].Trim(), type.GetElementType()), i);
            }
            return array;
        }
        if (type.IsEnum)
        {
            return Enum.Parse(type, cell, true);
        }
        return Convert.ChangeType(cell, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Splits the text into rows of trimmed cells; blank lines are skipped.
    /// </summary>
    private static List<List<string>> ParseRows(string text)
    {
        List<List<string>> rows = new List<List<string>>();
        foreach (string line in text.Split('\n'))
        {
            if (line.Trim().Length > 0)
            {
                List<string> row = new List<string>();
                foreach (string cell in line.Split(','))
                {
                    row.Add(cell.Trim());
                }
                rows.Add(row);
            }
        }
        return rows;
    }
}
