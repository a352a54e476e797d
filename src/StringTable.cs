using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>The program's string table: int id -> text, read once from the embedded StringTable.txt.</summary>
public static class StringTable
{
    private static Dictionary<int, string> entries;

    public static string Get(int id)
    {
        if (entries == null)
            entries = Load();
        string text;
        return entries.TryGetValue(id, out text) ? text : string.Empty;
    }

    public static string akd(int id) => Get(id);

    public static string GetString(int id) => Get(id);

    public static string ChangeStringIndex(int id) => Get(id);

    private static Dictionary<int, string> Load()
    {
        var table = new Dictionary<int, string>();
        using (Stream stream = typeof(StringTable).Assembly.GetManifestResourceStream("StringTable.txt"))
        using (var reader = new StreamReader(stream, Encoding.UTF8))
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                int tab = line.IndexOf('\t');
                int id;
                if (tab > 0 && int.TryParse(line.Substring(0, tab), out id))
                    table[id] = Unescape(line.Substring(tab + 1));
            }
        }
        return table;
    }

    private static string Unescape(string text)
    {
        if (text.IndexOf('\\') < 0) return text;
        var sb = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '\\' && i + 1 < text.Length)
            {
                char n = text[++i];
                sb.Append(n == 'n' ? '\n' : n == 't' ? '\t' : n == 'r' ? '\r' : n);
            }
            else sb.Append(c);
        }
        return sb.ToString();
    }
}
