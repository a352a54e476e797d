using System;

/// <summary>A 64-bit unsigned integer value (kind 21). CopyFrom converts the other numeric kinds, bool,
/// enum and object values as casts do; other kinds throw ArgumentOutOfRangeException.</summary>
internal sealed class UIntValue : TypedValue
{
    private ulong value;

    public UIntValue() : base(21)
    {
    }

    public ulong GetValue()
    {
        return value;
    }

    public void SetValue(ulong value)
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
            SetValue((ulong)(short)value);
            return;
        }
        if (value is int)
        {
            SetValue((ulong)(int)value);
            return;
        }
        if (value is long)
        {
            SetValue((ulong)(long)value);
            return;
        }
        if (value is ushort)
        {
            SetValue((ulong)(ushort)value);
            return;
        }
        if (value is uint)
        {
            SetValue((ulong)(uint)value);
            return;
        }
        if (value is float)
        {
            SetValue((ulong)(float)value);
            return;
        }
        if (value is double)
        {
            SetValue((ulong)(double)value);
            return;
        }
        SetValue(Convert.ToUInt64(value));
    }

    public override TypedValue Clone()
    {
        UIntValue copy = new UIntValue();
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
                SetValue(Convert.ToUInt64(((BoolVariant)source).Value()));
                break;
            case 23:
                SetValue((ulong)((ByteValue)source).GetValue());
                break;
            case 26:
                SetValue((ulong)((ByteVariant)source).GetValue());
                break;
            case 20:
                SetValue((ulong)((ShortNode)source).GetShort());
                break;
            case 9:
                SetValue((ulong)((UnsignedShortValue)source).GetRawValue());
                break;
            case 15:
                SetValue((ulong)((Int32Value)source).GetValue());
                break;
            case 17:
                SetValue((ulong)((IntValue)source).GetValue());
                break;
            case 21:
                SetValue(((UIntValue)source).GetValue());
                break;
            case 22:
                SetValue((ulong)(long)((IntPtrValue)source).GetValue());
                break;
            case 14:
                SetValue((ulong)(ulong)((UnsignedSizeVariant)source).Size());
                break;
            case 24:
                SetValue((ulong)((SingleVariant)source).GetValue());
                break;
            case 11:
                SetValue((ulong)((DoubleValue)source).GetValue());
                break;
            case 18:
                SetValue((ulong)((DecimalVariant)source).GetValue());
                break;
            case 10:
                SetValue(Convert.ToUInt64(((EnumValue)source).GetValue()));
                break;
            case 7:
                SetValue(Convert.ToUInt64(((ArrayNode)source).GetValue()));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }
}
