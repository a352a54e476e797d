using System.Data.Common;

/// <summary>Gives the image (or value) that a grid shows for a record of its QueryView.</summary>
public delegate object ImageFunc(DbDataRecord record, QueryView view);

/// <summary>An image function by name, as FunctionRegistry registers it.</summary>
public sealed class ImageFuncEntry
{
    public string Name;

    public ImageFunc Function;
}
