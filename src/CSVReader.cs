using System.Collections.Generic;
using System.Text;

public class CSVReader
{
    /// <summary>
    /// Splits CSV text into grid[column, row]. Fields may be quoted ("a, b", "" for a quote, line
    /// breaks inside quotes). The grid has one spare column and row, and every cell missing from a
    /// short row is "". With skipEmptyLines, blank lines give no row.
    /// </summary>
    public static string[,] SplitCsvGrid(string csvText, bool skipEmptyLines)
    {
        List<List<string>> rows = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i <= csvText.Length; i++)
        {
            char c = i < csvText.Length ? csvText[i] : '\n';
            if (quoted)
            {
                if (c != '"')
                {
                    cell.Append(c);
                }
                else if (i + 1 < csvText.Length && csvText[i + 1] == '"')
                {
                    cell.Append('"');
                    i++;
                }
                else
                {
                    quoted = false;
                }
            }
            else if (c == '"')
            {
                quoted = true;
            }
            else if (c == ',')
            {
                row.Add(cell.ToString());
                cell.Clear();
            }
            else if (c == '\n')
            {
                row.Add(cell.ToString());
                cell.Clear();
                bool empty = row.Count == 1 && row[0].Length == 0;
                if (!(empty && (skipEmptyLines || i >= csvText.Length))) rows.Add(row);
                row = new List<string>();
            }
            else if (c != '\r') cell.Append(c);
        }
        int width = 0;
        foreach (List<string> r in rows) width = System.Math.Max(width, r.Count);
        string[,] grid = new string[width + 1, rows.Count + 1];
        for (int y = 0; y <= rows.Count; y++)
            for (int x = 0; x <= width; x++)
                grid[x, y] = y < rows.Count && x < rows[y].Count ? rows[y][x] : "";
        return grid;
    }
}
