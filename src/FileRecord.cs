/// <summary>
/// Holds title, label, Start and End, group and page index; PageSize reads and writes Start.
/// </summary>
public sealed class FileRecord
{
	public string Title = string.Empty;

	public string Label = string.Empty;

	public int Start;

	public int End;

	public RecordGroup Group;

	public int PageIndex;

	public int PageSize { get { return Start; } set { Start = value; } }
}
