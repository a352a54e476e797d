using System;

/// <summary>A signed byte value (kind 26). CopyFrom converts the other numeric kinds, bool,
/// enum and object values as casts do; other kinds throw ArgumentOutOfRangeException.</summary>
internal sealed class ByteVariant : TypedValue
{
    private sbyte value;

    public ByteVariant() : base(26)
    {
    }

    public sbyte GetValue()
    {
        return value;
    }


    public void SetValue(sbyte value)
    {
        this.value = value;
    }

    public override object ObjectValue()
    {
        return GetValue();
    }

    public override void ObjectValue(object value)
    {
        if (value is short)
        {
            SetValue((sbyte)(short)value);
            return;
        }
        if (value is int)
        {
            SetValue((sbyte)(int)value);
            return;
        }
        if (value is long)
        {
            SetValue((sbyte)(long)value);
            return;
        }
        if (value is ushort)
        {
            SetValue((sbyte)(ushort)value);
            return;
        }
        if (value is uint)
        {
            SetValue((sbyte)(uint)value);
            return;
        }
        if (value is ulong)
        {
            SetValue((sbyte)(ulong)value);
            return;
        }
        if (value is float)
        {
            SetValue((sbyte)(float)value);
            return;
        }
        if (value is double)
        {
            SetValue((sbyte)(double)value);
            return;
        }
        SetValue(Convert.ToSByte(value));
    }

    public override TypedValue Clone()
    {
        ByteVariant copy = new ByteVariant();
        copy.SetValue(value);
        copy.SetFlags(GetFlags());
        return copy;
    }

    public override TypedValue CopyFrom(TypedValue source)
    {
        SetFlags(source.GetFlags());
        switch (source.GetKind())
        {
            case 19:
                SetValue(Convert.ToSByte(((BoolVariant)source).Value()));
                break;
            case 23:
                SetValue((sbyte)((ByteValue)source).GetValue());
                break;
            case 26:
                SetValue(((ByteVariant)source).GetValue());
                break;
            case 20:
                SetValue((sbyte)((ShortNode)source).GetShort());
                break;
            case 9:
                SetValue((sbyte)((UnsignedShortValue)source).GetRawValue());
                break;
            case 15:
                SetValue((sbyte)((Int32Value)source).GetValue());
                break;
            case 17:
                SetValue((sbyte)((IntValue)source).GetValue());
                break;
            case 21:
                SetValue((sbyte)((UIntValue)source).GetValue());
                break;
            case 22:
                SetValue((sbyte)(long)((IntPtrValue)source).GetValue());
                break;
            case 14:
                SetValue((sbyte)(ulong)((UnsignedSizeVariant)source).Size());
                break;
            case 24:
                SetValue((sbyte)((SingleVariant)source).GetValue());
                break;
            case 11:
                SetValue((sbyte)((DoubleValue)source).GetValue());
                break;
            case 18:
                SetValue((sbyte)((DecimalVariant)source).GetValue());
                break;
            case 10:
                SetValue(Convert.ToSByte(((EnumValue)source).GetValue()));
                break;
            case 7:
                SetValue(Convert.ToSByte(((ArrayNode)source).GetValue()));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }
}
