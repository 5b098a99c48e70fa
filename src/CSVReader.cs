using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

public static class CSVReader
{
    /// <summary>
    /// One list for each non-blank line, its fields split at ',' with empty fields kept.
    /// </summary>
    public static List<List<string>> ReadCSV(string path)
    {
        return File.ReadAllLines(path, Encoding.UTF8)
            .Where(line => line.Trim() != string.Empty)
            .Select(line => line.Split(',').ToList())
            .ToList();
    }
}
