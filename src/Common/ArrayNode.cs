using System;

/// <summary>An object reference value (kind 7): holds any object. CopyFrom takes the other value
/// as an object; the non-convertible kinds throw InvalidOperationException there.</summary>
internal sealed class ArrayNode : TypedValue
{
    private object value;

    public ArrayNode() : base(7)
    {
    }

    public object GetValue()
    {
        return value;
    }


    public void SetValue(object value)
    {
        this.value = value;
    }

    public override object ObjectValue()
    {
        return GetValue();
    }

    public override void ObjectValue(object value)
    {
        SetValue(value);
    }

    public override TypedValue Clone()
    {
        ArrayNode copy = new ArrayNode();
        copy.SetValue(value);
        copy.SetFlags(GetFlags());
        return copy;
    }

    public override TypedValue CopyFrom(TypedValue source)
    {
        SetFlags(source.GetFlags());
        if (source.GetKind() == 7)
            SetValue(((ArrayNode)source).GetValue());
        else
            SetValue(source.ObjectValue());
        return this;
    }
}
