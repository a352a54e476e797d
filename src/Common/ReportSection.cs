using System.Collections.Generic;

/// <summary>
/// A table of the data dictionary: its name, its description and its fields (each an InputField
/// with caption kind, lengths and prompt). FormController takes a form's field settings from the
/// section of its table; the export and import windows walk the sections' fields.
/// </summary>
public sealed class ReportSection
{
    private readonly List<InputField> items = new List<InputField>();

    private readonly List<TableIndex> indexes = new List<TableIndex>();

    public string Table;

    public string Description;

    public List<InputField> GetSectionItems() { return items; }

    /// <summary>The table's indexes (MyConnect.CreateTable makes them).</summary>
    public List<TableIndex> GetNotes() { return indexes; }
}
