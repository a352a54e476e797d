using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Xunit;

public class SchemaTests
{
    private static string Schema([CallerFilePath] string here = "")
    {
        return File.ReadAllText(Path.Combine(Path.GetDirectoryName(here), "..", "src", "schema.sql"));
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
    public void StartQueriesNameOnlyTablesAndColumnsOfTheSchema()
    {
        string schema = Schema();
        int[] startSql = { -598145559, -598145292, -598064432, -598146176, -598129473, -598145628, -598020012, -598020091, -598019460, -598146258 };
        foreach (int id in startSql)
        {
            foreach (Match name in Regex.Matches(StringTable.Get(id), "`([^`]+)`"))
            {
                Assert.Contains("`" + name.Groups[1].Value + "`", schema);
            }
        }
    }
}
