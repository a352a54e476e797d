/// <summary>
/// A plain settable holder for a description, a table name and a checked flag. Nothing validates
/// the values, and they start as null, null and false.
/// </summary>
public sealed class FieldDescriptor
{
    private string description;
    private string table;
    private bool isChecked;

    public FieldDescriptor()
    {
    }

    public string Description
    {
        get
        {
            return this.description;
        }
        set
        {
            this.description = value;
        }
    }

    public string Table
    {
        get
        {
            return this.table;
        }
        set
        {
            this.table = value;
        }
    }

    public bool Checked
    {
        get
        {
            return this.isChecked;
        }
        set
        {
            this.isChecked = value;
        }
    }
}
