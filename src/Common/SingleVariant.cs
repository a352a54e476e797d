using System;

/// <summary>A single-precision floating-point value (kind 24). CopyFrom converts the other numeric kinds, bool,
/// enum and object values as casts do; other kinds throw ArgumentOutOfRangeException.</summary>
internal sealed class SingleVariant : TypedValue
{
    private float value;

    public SingleVariant() : base(24)
    {
    }

    public float GetValue()
    {
        return value;
    }

    public void SetValue(float value)
    {
        this.value = value;
    }

    public override object ObjectValue()
    {
        return GetValue();
    }

    public override void ObjectValue(object value)
    {
        SetValue(Convert.ToSingle(value));
    }

    public override TypedValue Clone()
    {
        SingleVariant copy = new SingleVariant();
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
                SetValue(Convert.ToSingle(((BoolVariant)source).Value()));
                break;
            case 23:
                SetValue((float)((ByteValue)source).GetValue());
                break;
            case 26:
                SetValue((float)((ByteVariant)source).GetValue());
                break;
            case 20:
                SetValue((float)((ShortNode)source).GetShort());
                break;
            case 9:
                SetValue((float)((UnsignedShortValue)source).GetRawValue());
                break;
            case 15:
                SetValue((float)((Int32Value)source).GetValue());
                break;
            case 17:
                SetValue((float)((IntValue)source).GetValue());
                break;
            case 21:
                SetValue((float)((UIntValue)source).GetValue());
                break;
            case 22:
                SetValue((float)(long)((IntPtrValue)source).GetValue());
                break;
            case 14:
                SetValue((float)(ulong)((UnsignedSizeVariant)source).Size());
                break;
            case 24:
                SetValue(((SingleVariant)source).GetValue());
                break;
            case 11:
                SetValue((float)((DoubleValue)source).GetValue());
                break;
            case 18:
                SetValue((float)((DecimalVariant)source).GetValue());
                break;
            case 10:
                SetValue(Convert.ToSingle(((EnumValue)source).GetValue()));
                break;
            case 7:
                SetValue(Convert.ToSingle(((ArrayNode)source).GetValue()));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }
}
