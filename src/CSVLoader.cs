using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// A text table of lines "key,cell0,cell1,...". searchKey selects a row and puts a read cursor on
/// its first cell; the getters without an index read the cell at the cursor and move it on, and
/// the getters with an index read that cell and move the cursor past it. A cell may be quoted to
/// hold commas ("a, b"), with "" for a quote.
/// </summary>
public class CSVLoader
{
    private string m_allStr = string.Empty;
    private Dictionary<string, List<string>> m_rows = new Dictionary<string, List<string>>();
    private List<string> m_curRow;
    private int m_cursor;

    public string AllStr
    {
        get { return m_allStr; }
    }

    public void setAllStr(string text)
    {
        m_allStr = text;
        m_rows.Clear();
        m_curRow = null;
        foreach (string line in text.Split('\n'))
        {
            List<string> cells = splitLine(line.TrimEnd('\r'));
            if (cells.Count == 0 || cells[0].Length == 0 || m_rows.ContainsKey(cells[0]))
            {
                continue;
            }
            string key = cells[0];
            cells.RemoveAt(0);
            m_rows.Add(key, cells);
        }
    }

    private static List<string> splitLine(string line)
    {
        List<string> cells = new List<string>();
        if (line.Length == 0)
        {
            return cells;
        }
        StringBuilder cell = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (quoted)
            {
                if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                {
                    cell.Append('"');
                    i++;
                }
                else if (c == '"')
                {
                    quoted = false;
                }
                else
                {
                    cell.Append(c);
                }
            }
            else if (c == '"' && cell.Length == 0)
            {
                quoted = true;
            }
            else if (c == ',')
            {
                cells.Add(cell.ToString());
                cell.Length = 0;
            }
            else
            {
                cell.Append(c);
            }
        }
        cells.Add(cell.ToString());
        return cells;
    }

    /// <summary>
    /// False, with no row selected, when the key is absent.
    /// </summary>
    public bool searchKey(string key)
    {
        m_cursor = 0;
        return m_rows.TryGetValue(key, out m_curRow);
    }

    public int getParameterCount()
    {
        return m_curRow == null ? 0 : m_curRow.Count;
    }

    public string getString()
    {
        return getString(m_cursor, string.Empty);
    }

    public string getString(int index)
    {
        return getString(index, string.Empty);
    }

    public string getString(int index, string defaultValue)
    {
        m_cursor = index + 1;
        if (m_curRow == null || index < 0 || index >= m_curRow.Count)
        {
            return defaultValue;
        }
        return m_curRow[index];
    }

    public int getInt()
    {
        return toInt(getString());
    }

    public int getInt(int index)
    {
        return toInt(getString(index));
    }

    public float getFloat()
    {
        float f;
        float.TryParse(getString(), NumberStyles.Float, CultureInfo.InvariantCulture, out f);
        return f;
    }

    private static int toInt(string cell)
    {
        int i;
        if (int.TryParse(cell, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
        {
            return i;
        }
        float f;
        float.TryParse(cell, NumberStyles.Float, CultureInfo.InvariantCulture, out f);
        return (int)f;
    }
}
