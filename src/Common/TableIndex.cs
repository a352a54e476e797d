/// <summary>An index of a data-dictionary table: MyConnect.CreateTable makes it after the table.</summary>
public sealed class TableIndex
{
    /// <summary>True for a unique index.</summary>
    public bool IsEnabled;

    /// <summary>The index name.</summary>
    public string Title;

    /// <summary>The indexed columns, comma separated.</summary>
    public string Subtitle;
}
