/// <summary>One modifier of a type name (array of a rank, by-ref or pointer), as TypeUtil builds and applies them.</summary>
internal struct TypeModifier
{
    public omi cmo;

    public int cmp;
}

/// <summary>Kind of a type modifier.</summary>
internal enum omi
{
    RArray,
    RByRef,
    RPointer
}
