using System;

/// <summary>A 64-bit signed integer value (kind 17). CopyFrom converts the other numeric kinds, bool,
/// enum and object values as casts do; other kinds throw ArgumentOutOfRangeException.</summary>
internal sealed class IntValue : TypedValue
{
    private long value;

    public IntValue() : base(17)
    {
    }

    public long GetValue()
    {
        return value;
    }


    public void SetValue(long value)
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
            SetValue((long)(short)value);
            return;
        }
        if (value is int)
        {
            SetValue((long)(int)value);
            return;
        }
        if (value is ushort)
        {
            SetValue((long)(ushort)value);
            return;
        }
        if (value is uint)
        {
            SetValue((long)(uint)value);
            return;
        }
        if (value is ulong)
        {
            SetValue((long)(ulong)value);
            return;
        }
        if (value is float)
        {
            SetValue((long)(float)value);
            return;
        }
        if (value is double)
        {
            SetValue((long)(double)value);
            return;
        }
        SetValue(Convert.ToInt64(value));
    }

    public override TypedValue Clone()
    {
        IntValue copy = new IntValue();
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
                SetValue(Convert.ToInt64(((BoolVariant)source).Value()));
                break;
            case 23:
                SetValue((long)((ByteValue)source).GetValue());
                break;
            case 26:
                SetValue((long)((ByteVariant)source).GetValue());
                break;
            case 20:
                SetValue((long)((ShortNode)source).GetShort());
                break;
            case 9:
                SetValue((long)((UnsignedShortValue)source).GetRawValue());
                break;
            case 15:
                SetValue((long)((Int32Value)source).GetValue());
                break;
            case 17:
                SetValue(((IntValue)source).GetValue());
                break;
            case 21:
                SetValue((long)((UIntValue)source).GetValue());
                break;
            case 22:
                SetValue((long)(long)((IntPtrValue)source).GetValue());
                break;
            case 14:
                SetValue((long)(ulong)((UnsignedSizeVariant)source).Size());
                break;
            case 24:
                SetValue((long)((SingleVariant)source).GetValue());
                break;
            case 11:
                SetValue((long)((DoubleValue)source).GetValue());
                break;
            case 18:
                SetValue((long)((DecimalVariant)source).GetValue());
                break;
            case 10:
                SetValue(Convert.ToInt64(((EnumValue)source).GetValue()));
                break;
            case 7:
                SetValue(Convert.ToInt64(((ArrayNode)source).GetValue()));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }
}
