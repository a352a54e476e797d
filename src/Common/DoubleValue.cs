using System;

/// <summary>A double-precision floating-point value (kind 11). CopyFrom converts the other numeric kinds, bool,
/// enum and object values as casts do; other kinds throw ArgumentOutOfRangeException.</summary>
internal sealed class DoubleValue : TypedValue
{
    private double value;

    public DoubleValue() : base(11)
    {
    }

    public double GetValue()
    {
        return value;
    }

    public void SetValue(double value)
    {
        this.value = value;
    }

    public override object ObjectValue()
    {
        return GetValue();
    }

    public override void ObjectValue(object value)
    {
        SetValue(Convert.ToDouble(value));
    }

    public override TypedValue Clone()
    {
        DoubleValue copy = new DoubleValue();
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
                SetValue(Convert.ToDouble(((BoolVariant)source).Value()));
                break;
            case 23:
                SetValue((double)((ByteValue)source).GetValue());
                break;
            case 26:
                SetValue((double)((ByteVariant)source).GetValue());
                break;
            case 20:
                SetValue((double)((ShortNode)source).GetShort());
                break;
            case 9:
                SetValue((double)((UnsignedShortValue)source).GetRawValue());
                break;
            case 15:
                SetValue((double)((Int32Value)source).GetValue());
                break;
            case 17:
                SetValue((double)((IntValue)source).GetValue());
                break;
            case 21:
                SetValue((double)((UIntValue)source).GetValue());
                break;
            case 22:
                SetValue((double)(long)((IntPtrValue)source).GetValue());
                break;
            case 14:
                SetValue((double)(ulong)((UnsignedSizeVariant)source).Size());
                break;
            case 24:
                SetValue((double)((SingleVariant)source).GetValue());
                break;
            case 11:
                SetValue(((DoubleValue)source).GetValue());
                break;
            case 18:
                SetValue((double)((DecimalVariant)source).GetValue());
                break;
            case 10:
                SetValue(Convert.ToDouble(((EnumValue)source).GetValue()));
                break;
            case 7:
                SetValue(Convert.ToDouble(((ArrayNode)source).GetValue()));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }
}
