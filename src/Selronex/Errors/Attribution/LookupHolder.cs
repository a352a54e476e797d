internal sealed partial class LookupHolder { public LookupHolder() {} 
static LocalizedStrings sharedStrings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

/// <summary>The data dictionary: every table of the program's database with its fields, as the
/// embedded src/schema.sql creates them. Read once.</summary>
static System.Collections.Generic.List<ReportSection> sections;

/// <summary>Every table of the data dictionary.</summary>
public System.Collections.Generic.List<ReportSection> qf() { return LoadSections(); }

public ReportSection qf(string table) { return GetSection(table); }

public ReportSection Lookup(string table) { return GetSection(table); }

/// <summary>The table of that name (case ignored), or null when the dictionary has none.</summary>
public ReportSection GetSection(string table)
{
    foreach (ReportSection section in LoadSections())
        if (string.Equals(section.Table, table, System.StringComparison.OrdinalIgnoreCase))
            return section;
    return null;
}

static System.Collections.Generic.List<ReportSection> LoadSections()
{
    if (sections == null)
    {
        using (System.IO.Stream stream = typeof(LookupHolder).Assembly.GetManifestResourceStream("schema.sql"))
        using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
            sections = ReadSections(reader.ReadToEnd());
    }
    return sections;
}

/// <summary>One section per CREATE TABLE: a field per column (kind, lengths, NOT NULL as required)
/// and the primary key as a unique index.</summary>
static System.Collections.Generic.List<ReportSection> ReadSections(string schema)
{
    var result = new System.Collections.Generic.List<ReportSection>();
    var tables = System.Text.RegularExpressions.Regex.Matches(schema, @"CREATE TABLE `(\w+)` \((.*?)\r?\n\);", System.Text.RegularExpressions.RegexOptions.Singleline);
    foreach (System.Text.RegularExpressions.Match table in tables)
    {
        ReportSection section = new ReportSection { Table = table.Groups[1].Value, Description = sharedStrings.Localize(table.Groups[1].Value) };
        string key = string.Empty;
        foreach (string raw in table.Groups[2].Value.Split('\n'))
        {
            string line = raw.Trim().TrimEnd(',');
            var primary = System.Text.RegularExpressions.Regex.Match(line, @"^PRIMARY KEY \((.*)\)$");
            if (primary.Success)
            {
                key = primary.Groups[1].Value.Replace("`", string.Empty).Replace(" ", string.Empty);
                continue;
            }
            var column = System.Text.RegularExpressions.Regex.Match(line, @"^`(\w+)` (\w+)(?:\((\d+)(?:,\s*\d+)?\))?(.*)$");
            if (!column.Success)
                continue;
            string name = column.Groups[1].Value;
            string type = column.Groups[2].Value.ToUpperInvariant();
            string rest = column.Groups[4].Value.ToUpperInvariant();
            int length = column.Groups[3].Success ? int.Parse(column.Groups[3].Value) : 0;
            string kind;
            if (rest.Contains("AUTO_INCREMENT"))
                kind = GeneralFunction.FN_AUTOINCREMENT;
            else if (string.Equals(name, "SyncID", System.StringComparison.OrdinalIgnoreCase))
                kind = GeneralFunction.FN_SYNCID;
            else if (type == "DECIMAL" || type == "NUMERIC" || type == "INTEGER" || type == "INT" || type == "SMALLINT" || type == "BIGINT")
                kind = GeneralFunction.FN_DECIMAL;
            else if (type == "DATE" || type == "DATETIME" || type == "TIMESTAMP")
                kind = GeneralFunction.FN_DATE;
            else if (type == "BIT" || type == "BOOLEAN")
                kind = "logical";
            else
                kind = "text";
            if (length == 0)
                length = kind == GeneralFunction.FN_DATE ? (type == "DATE" ? 10 : 19) : kind == "logical" ? 1 : kind == "text" ? 255 : 11;
            bool required = rest.Contains("NOT NULL");
            InputField field = new InputField { Name = name, Description = name };
            field.SetCaption(kind);
            field.SetMinLength(required ? 1 : 0);
            field.SetMaxLength(length);
            field.SetRequired(required);
            field.SetPrompt(sharedStrings.Localize(name));
            section.GetSectionItems().Add(field);
            if (rest.Contains("PRIMARY KEY"))
                key = name;
        }
        if (key.Length > 0)
            section.GetNotes().Add(new TableIndex { IsEnabled = true, Title = "PK_" + section.Table, Subtitle = key });
        result.Add(section);
    }
    return result;
}
}
