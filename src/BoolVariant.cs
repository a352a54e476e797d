/// <summary>
/// Holds a bool as the TypedValue kind with type code 19. CopyFrom first takes the source's begin
/// IP and then converts the source's value according to its type code, so a numeric zero becomes
/// false and any other number true. An unlisted code throws ArgumentOutOfRangeException. Clone
/// returns a new instance with the same value and begin IP.
/// </summary>
internal sealed class BoolVariant : TypedValue
{
    private bool _value;

    public BoolVariant()
            : base(19)
    {
        _value = false;
    }

    public bool Value()
    {
        return _value;
    }

    public void Value(bool value)
    {
        _value = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public sealed override object ObjectValue()
    {
        return Value();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public sealed override void ObjectValue(object value)
    {
        // Convert.ToBoolean accepts bools, numbers and the strings "True" or "False" in any case;
        // other objects make it throw.
        Value(System.Convert.ToBoolean(value));
    }

    public sealed override TypedValue CopyFrom(TypedValue value)
    {
        // The begin IP is set before the type switch, so it is already overwritten when an
        // unsupported source makes the method throw.
        SetBeginIP(value.GetBeginIP());

        // Each case casts the source to the class that belongs to that type code, so the code and
        // the runtime class must agree or the cast throws InvalidCastException.
        switch (value.GetEnumType())
        {
            case 19:
                Value(((BoolVariant)value).Value());
                break;
            case 15:
                Value(System.Convert.ToBoolean(((Int32Value)value).GetValue()));
                break;
            case 26:
                Value(System.Convert.ToBoolean(((ByteVariant)value).GetValue()));
                break;
            case 20:
                Value(System.Convert.ToBoolean(((ShortNode)value).GetShort()));
                break;
            case 21:
                Value(System.Convert.ToBoolean(((UIntValue)value).GetValue()));
                break;
            case 17:
                Value(System.Convert.ToBoolean(((IntValue)value).GetValue()));
                break;
            case 9:
                Value(System.Convert.ToBoolean(((UnsignedShortValue)value).GetRawValue()));
                break;
            case 22:
                Value(System.Convert.ToBoolean((object)((IntPtrValue)value).GetValue()));
                break;
            case 14:
                Value(System.Convert.ToBoolean((object)((UnsignedSizeVariant)value).Size()));
                break;
            case 7:
                Value(System.Convert.ToBoolean(((ArrayNode)value).GetValue()));
                break;
            case 18:
                Value(System.Convert.ToBoolean(((DecimalVariant)value).GetValue()));
                break;
            case 23:
                Value(System.Convert.ToBoolean(((ByteValue)value).GetValue()));
                break;
            case 10:
                Value(System.Convert.ToBoolean((object)((EnumValue)value).GetValue()));
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }

        return this;
    }

    public sealed override TypedValue Clone()
    {
        BoolVariant enumObject = new BoolVariant();
        enumObject.Value(Value());
        enumObject.SetBeginIP(GetBeginIP());
        return enumObject;
    }
}
