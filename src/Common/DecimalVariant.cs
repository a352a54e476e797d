using System;

/// <summary>A decimal value (kind 18). CopyFrom converts the other numeric kinds, bool,
/// enum and object values as casts do; other kinds throw ArgumentOutOfRangeException.</summary>
internal sealed class DecimalVariant : TypedValue
{
    private decimal value;

    public DecimalVariant() : base(18)
    {
    }

    public decimal GetValue()
    {
        return value;
    }


    public void SetValue(decimal value)
    {
        this.value = value;
    }

    public override object ObjectValue()
    {
        return GetValue();
    }

    public override void ObjectValue(object value)
    {
        SetValue(Convert.ToDecimal(value));
    }

    public override TypedValue Clone()
    {
        DecimalVariant copy = new DecimalVariant();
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
                SetValue(Convert.ToDecimal(((BoolVariant)source).Value()));
                break;
            case 23:
                SetValue((decimal)((ByteValue)source).GetValue());
                break;
            case 26:
                SetValue((decimal)((ByteVariant)source).GetValue());
                break;
            case 20:
                SetValue((decimal)((ShortNode)source).GetShort());
                break;
            case 9:
                SetValue((decimal)((UnsignedShortValue)source).GetRawValue());
                break;
            case 15:
                SetValue((decimal)((Int32Value)source).GetValue());
                break;
            case 17:
                SetValue((decimal)((IntValue)source).GetValue());
                break;
            case 21:
                SetValue((decimal)((UIntValue)source).GetValue());
                break;
            case 22:
                SetValue((decimal)(long)((IntPtrValue)source).GetValue());
                break;
            case 14:
                SetValue((decimal)(ulong)((UnsignedSizeVariant)source).Size());
                break;
            case 24:
                SetValue((decimal)((SingleVariant)source).GetValue());
                break;
            case 11:
                SetValue((decimal)((DoubleValue)source).GetValue());
                break;
            case 18:
                SetValue(((DecimalVariant)source).GetValue());
                break;
            case 10:
                SetValue(Convert.ToDecimal(((EnumValue)source).GetValue()));
                break;
            case 7:
                SetValue(Convert.ToDecimal(((ArrayNode)source).GetValue()));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }
}
