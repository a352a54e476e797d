/// <summary>A folder in the directory browser's list: its name, full path and whether it is ticked.</summary>
public sealed class DirectoryItem
{
    public string Name { get; set; }

    public string FullPath { get; set; }

    public bool Checked { get; set; }
}
