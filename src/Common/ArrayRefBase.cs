/// <summary>A value that stands for a place elsewhere (an array element, ...): Value reads and
/// writes that place, Duplicate makes a second reference to the same place, IsEqual tells
/// whether two references name the same place.</summary>
internal abstract class ArrayRefBase : TypedValue
{
    protected ArrayRefBase(int kind) : base(kind)
    {
    }

    public abstract object Value { get; set; }

    public abstract TypedValue Duplicate();

    public abstract bool IsEqual(ArrayRefBase value);

    public override object ObjectValue()
    {
        return Value;
    }

    public override void ObjectValue(object value)
    {
        Value = value;
    }

    public override TypedValue Clone()
    {
        return Duplicate();
    }
}
