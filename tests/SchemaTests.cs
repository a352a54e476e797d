using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Xunit;

public class SchemaTests
{
    private static string SourceDir([CallerFilePath] string here = "")
    {
        return Path.Combine(Path.GetDirectoryName(here), "..", "src");
    }

    private static string Schema()
    {
        return File.ReadAllText(Path.Combine(SourceDir(), "schema.sql"));
    }

    private static string[] Columns(string schema, string table)
    {
        Match create = Regex.Match(schema, "CREATE TABLE `" + table + "` \\((.*?)\\n\\);", RegexOptions.Singleline);
        Assert.True(create.Success, "no table " + table);
        return Regex.Matches(create.Groups[1].Value, "^\\s*`([^`]+)`", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
    }

    [Fact]
    public void FirstUserLogsInWithTheDocumentedPassword()
    {
        string schema = Schema();
        string[] users = Columns(schema, "users");
        Assert.Contains("SELECT * FROM `users` WHERE `" + StringTable.Get(-598187948) + "` = ?", StringTable.Get(-598145292));
        Assert.Contains(StringTable.Get(-598145371), users);

        Match row = Regex.Match(schema, "INSERT INTO `users` \\(([^)]*)\\)\\s*VALUES \\(([^)]*)\\);");
        string[] names = row.Groups[1].Value.Split(',').Select(n => n.Trim().Trim('`')).ToArray();
        string[] values = Regex.Matches(row.Groups[2].Value, "'((?:[^'\\\\]|\\\\.)*)'|(\\d+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
        string stored = values[System.Array.IndexOf(names, StringTable.Get(-598145371))];

        Assert.Equal("sa", values[System.Array.IndexOf(names, StringTable.Get(-598187948))]);
        Assert.Equal("records", CommonHelpers.DecodeEightChars(stored));
    }

    [Fact]
    public void DatabaseVersionRowMatchesTheProgramVersion()
    {
        string version = typeof(StringTable).Assembly.GetName().Version.ToString();
        string code = StringTable.Get(-598088600);

        Assert.Matches("\\('" + Regex.Escape(code) + "', '[^']*', '" + Regex.Escape(version) + "'", Schema());
    }

    [Fact]
    public void EverySqlTextNamesOnlyTablesAndColumnsOfTheSchema()
    {
        string schema = Schema();
        System.Collections.Generic.HashSet<string> names = new System.Collections.Generic.HashSet<string>(
            Regex.Matches(schema, "`([^`]+)`").Select(m => m.Groups[1].Value));
        string src = SourceDir();
        System.Collections.Generic.HashSet<int> ids = new System.Collections.Generic.HashSet<int>();
        foreach (string file in Directory.EnumerateFiles(src, "*.cs", SearchOption.AllDirectories))
        {
            foreach (Match id in Regex.Matches(File.ReadAllText(file), "-598\\d{6}\\b"))
            {
                ids.Add(int.Parse(id.Value));
            }
        }
        foreach (int id in ids)
        {
            string text = StringTable.Get(id);
            if (!Regex.IsMatch(text, "^\\s*(SELECT|UPDATE|DELETE|INSERT)\\b") || text.Contains("{"))
            {
                continue;
            }
            foreach (Match name in Regex.Matches(text, "`([^`]+)`"))
            {
                Assert.True(names.Contains(name.Groups[1].Value), id + ": " + name.Groups[1].Value);
            }
        }
    }
}
