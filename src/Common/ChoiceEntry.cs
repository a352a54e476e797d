/// <summary>
/// One column of a QueryView grid as its definition rows give it: caption, column name, SQL
/// expression, data type, format, width and whether it is totalled and filterable. Other
/// windows read the same values under other names.
/// </summary>
public sealed class ChoiceEntry
{
    public string Caption { get; set; }

    public string Description { get; set; }

    public string ColumnName { get; set; }

    public string Expression { get; set; }

    public long Width { get; set; }

    public string Format { get; set; }

    public string DataType { get; set; }

    public bool HasTotal { get; set; }

    public bool IsFilterable { get; set; }

    public string Header => Caption;

    public string apv => Caption;

    public string FieldName => ColumnName;

    public string apt => ColumnName;

    public string ColumnType => DataType;

    public string apz => DataType;

    /// <summary>The column's key in the saved column widths.</summary>
    public string Text => Description;

    /// <summary>The column's width as the saved column widths hold it.</summary>
    public long Value => Width;
}
