/// <summary>Base of the small record classes (FormatSettings, LabelInfo, TestEntry) that say which kind of record they are by a byte code.</summary>
internal abstract class ObjectBase
{
    /// <summary>The kind code of the record; 0 for a record of no particular kind, a subclass gives its own code.</summary>
    public virtual byte GetKind()
    {
        return 0;
    }
}
