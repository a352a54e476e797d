/// <summary>
/// Holds a single byte as a TypedValue with kind code 23, and converts into it from boxed numbers
/// or from other TypedValue kinds. ObjectValue(object) handles boxed CLR values. CopyFrom
/// dispatches on the source's kind code and also copies its flags. Clone builds a new instance with
/// the same value and flags.
/// </summary>
internal sealed class ByteValue : TypedValue
{
    private byte byteValue;

    /// <summary>
    /// Kind code 23 is the same code CopyFrom matches to read another ByteValue directly.
    /// </summary>
    public ByteValue() : base(23)
    {
    }

    public byte GetValue()
    {
        return byteValue;
    }

    public void SetValue(byte b)
    {
        byteValue = b;
    }

    public override TypedValue Clone()
    {
        ByteValue b = new ByteValue();
        b.SetValue(byteValue);
        b.SetFlags(GetFlags());
        return b;
    }

    public override object ObjectValue()
    {
        return GetValue();
    }

    /// <summary>
    /// Each listed numeric type is cast straight to byte. In the default unchecked context,
    /// integers keep their low eight bits (int 300 becomes 44), and in-range float and double
    /// values truncate toward zero (3.9 becomes 3).
    /// </summary>
    public override void ObjectValue(object b)
    {
        if (b is short)
        {
            SetValue((byte)(short)b);
            return;
        }

        if (b is int)
        {
            SetValue((byte)(int)b);
            return;
        }

        if (b is long)
        {
            SetValue((byte)(long)b);
            return;
        }

        if (b is ushort)
        {
            SetValue((byte)(ushort)b);
            return;
        }

        if (b is uint)
        {
            SetValue((byte)(uint)b);
            return;
        }

        if (b is ulong)
        {
            SetValue((byte)(ulong)b);
            return;
        }

        if (b is float)
        {
            SetValue((byte)(float)b);
            return;
        }

        if (b is double)
        {
            SetValue((byte)(double)b);
            return;
        }

        // Anything else, including a boxed byte, decimal, bool or string, goes through
        // Convert.ToByte. Unlike the casts above, it throws OverflowException on out-of-range
        // values instead of wrapping.
        SetValue(System.Convert.ToByte(b));
    }

    public override TypedValue CopyFrom(TypedValue b)
    {
        // Flags are taken before the kind is checked, so an unsupported kind still leaves them
        // replaced when the exception below is thrown.
        this.SetFlags(b.GetFlags());
        switch (b.GetKind())
        {
            case 19:
                SetValue(System.Convert.ToByte(((BoolVariant)b).Value()));
                break;
            case 23:
                SetValue(((ByteValue)b).GetValue());
                break;
            case 20:
                SetValue((byte)((ShortNode)b).GetShort());
                break;
            case 15:
                SetValue((byte)((Int32Value)b).GetValue());
                break;
            case 26:
                SetValue((byte)((ByteVariant)b).GetValue());
                break;
            case 18:
                SetValue((byte)((DecimalVariant)b).GetValue());
                break;
            case 10:
                SetValue(System.Convert.ToByte((object)((EnumValue)b).GetValue()));
                break;
            case 11:
                SetValue((byte)((DoubleValue)b).GetValue());
                break;
            case 24:
                SetValue((byte)((SingleVariant)b).GetValue());
                break;
            case 22:
                SetValue((byte)(int)((IntPtrValue)b).GetValue());
                break;
            case 14:
                SetValue((byte)(uint)((UnsignedSizeVariant)b).Size());
                break;
            case 9:
                SetValue((byte)((UnsignedShortValue)b).GetRawValue());
                break;
            case 21:
                SetValue((byte)((UIntValue)b).GetValue());
                break;
            case 17:
                SetValue((byte)((IntValue)b).GetValue());
                break;
            case 7:
                SetValue(System.Convert.ToByte(((ArrayNode)b).GetValue()));
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }

        return this;
    }
}
