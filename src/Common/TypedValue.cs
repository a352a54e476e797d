/// <summary>
/// A value of one kind (string, bool, the integer and floating types, enum, method, boxed
/// struct, object reference, ...), the base of the value family. Every value carries its kind
/// (fixed by the subclass) and flags that travel with it: Clone and CopyFrom copy them.
/// ObjectValue reads and writes the value as an object; CopyFrom takes the value of another
/// kind and converts it to this one, or throws ArgumentOutOfRangeException for a kind that
/// does not convert.
/// </summary>
internal abstract class TypedValue
{
    private readonly int kind;

    private int flags;

    protected TypedValue(int kind)
    {
        this.kind = kind;
    }

    public int GetKind()
    {
        return kind;
    }

    public int GetEnumType() => GetKind();


    public int GetFlags()
    {
        return flags;
    }

    public void SetFlags(int value)
    {
        flags = value;
    }

    public int GetTag() => GetFlags();

    public void SetTag(int value) => SetFlags(value);

    public int GetName() => GetFlags();

    public void SetName(int value) => SetFlags(value);

    public int GetBeginIP() => GetFlags();

    public void SetBeginIP(int value) => SetFlags(value);



    public abstract object ObjectValue();

    public abstract void ObjectValue(object value);

    public object ReadValue() => ObjectValue();

    public abstract TypedValue Clone();

    public abstract TypedValue CopyFrom(TypedValue source);
}
