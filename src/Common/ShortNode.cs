using System;

/// <summary>A 16-bit signed integer value (kind 20). CopyFrom converts the other numeric kinds, bool,
/// enum and object values as casts do; other kinds throw ArgumentOutOfRangeException.</summary>
internal sealed class ShortNode : TypedValue
{
    private short value;

    public ShortNode() : base(20)
    {
    }

    public short GetShort()
    {
        return value;
    }

    public void SetShort(short value)
    {
        this.value = value;
    }

    public override object ObjectValue()
    {
        return GetShort();
    }

    public override void ObjectValue(object value)
    {
        if (value is int)
        {
            SetShort((short)(int)value);
            return;
        }
        if (value is long)
        {
            SetShort((short)(long)value);
            return;
        }
        if (value is ushort)
        {
            SetShort((short)(ushort)value);
            return;
        }
        if (value is uint)
        {
            SetShort((short)(uint)value);
            return;
        }
        if (value is ulong)
        {
            SetShort((short)(ulong)value);
            return;
        }
        if (value is float)
        {
            SetShort((short)(float)value);
            return;
        }
        if (value is double)
        {
            SetShort((short)(double)value);
            return;
        }
        SetShort(Convert.ToInt16(value));
    }

    public override TypedValue Clone()
    {
        ShortNode copy = new ShortNode();
        copy.SetShort(value);
        copy.SetFlags(GetFlags());
        return copy;
    }

    public override TypedValue CopyFrom(TypedValue source)
    {
        SetFlags(source.GetFlags());
        switch (source.GetKind())
        {
            case 19:
                SetShort(Convert.ToInt16(((BoolVariant)source).Value()));
                break;
            case 23:
                SetShort((short)((ByteValue)source).GetValue());
                break;
            case 26:
                SetShort((short)((ByteVariant)source).GetValue());
                break;
            case 20:
                SetShort(((ShortNode)source).GetShort());
                break;
            case 9:
                SetShort((short)((UnsignedShortValue)source).GetRawValue());
                break;
            case 15:
                SetShort((short)((Int32Value)source).GetValue());
                break;
            case 17:
                SetShort((short)((IntValue)source).GetValue());
                break;
            case 21:
                SetShort((short)((UIntValue)source).GetValue());
                break;
            case 22:
                SetShort((short)(long)((IntPtrValue)source).GetValue());
                break;
            case 14:
                SetShort((short)(ulong)((UnsignedSizeVariant)source).Size());
                break;
            case 24:
                SetShort((short)((SingleVariant)source).GetValue());
                break;
            case 11:
                SetShort((short)((DoubleValue)source).GetValue());
                break;
            case 18:
                SetShort((short)((DecimalVariant)source).GetValue());
                break;
            case 10:
                SetShort(Convert.ToInt16(((EnumValue)source).GetValue()));
                break;
            case 7:
                SetShort(Convert.ToInt16(((ArrayNode)source).GetValue()));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }
}
