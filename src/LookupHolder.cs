// Stand-in for the program's data dictionary (every table of its database with its fields). The
// dictionary is written in the program's hidden strings, which are not decoded here, so this holder
// knows no table: the list of tables is empty, and a table looked up by name is null.
internal sealed partial class LookupHolder { public LookupHolder() {} 
static LocalizedStrings sharedStrings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

/// <summary>Every table of the data dictionary.</summary>
public System.Collections.Generic.List<ReportSection> qf() { return new System.Collections.Generic.List<ReportSection>(); }

public ReportSection qf(string table) { return GetSection(table); }

public ReportSection Lookup(string table) { return GetSection(table); }

/// <summary>The table of that name, or null when the dictionary has none.</summary>
public ReportSection GetSection(string table) { return null; }
}
