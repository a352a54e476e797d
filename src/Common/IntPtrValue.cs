using System;

/// <summary>A native signed integer value (kind 22). CopyFrom converts the other numeric kinds, bool,
/// enum and object values as casts do; other kinds throw ArgumentOutOfRangeException.</summary>
internal sealed class IntPtrValue : TypedValue
{
    private IntPtr value;

    public IntPtrValue() : base(22)
    {
    }

    public IntPtr GetValue()
    {
        return value;
    }

    public void SetValue(IntPtr value)
    {
        this.value = value;
    }

    public override object ObjectValue()
    {
        return GetValue();
    }

    public override void ObjectValue(object value)
    {
        if (value is IntPtr)
        {
            SetValue((IntPtr)value);
            return;
        }
        SetValue((IntPtr)Convert.ToInt64(value));
    }

    public override TypedValue Clone()
    {
        IntPtrValue copy = new IntPtrValue();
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
                SetValue((IntPtr)Convert.ToInt64(((BoolVariant)source).Value()));
                break;
            case 23:
                SetValue((IntPtr)(long)((ByteValue)source).GetValue());
                break;
            case 26:
                SetValue((IntPtr)(long)((ByteVariant)source).GetValue());
                break;
            case 20:
                SetValue((IntPtr)(long)((ShortNode)source).GetShort());
                break;
            case 9:
                SetValue((IntPtr)(long)((UnsignedShortValue)source).GetRawValue());
                break;
            case 15:
                SetValue((IntPtr)(long)((Int32Value)source).GetValue());
                break;
            case 17:
                SetValue((IntPtr)(long)((IntValue)source).GetValue());
                break;
            case 21:
                SetValue((IntPtr)(long)((UIntValue)source).GetValue());
                break;
            case 22:
                SetValue(((IntPtrValue)source).GetValue());
                break;
            case 14:
                SetValue((IntPtr)(long)(ulong)((UnsignedSizeVariant)source).Size());
                break;
            case 24:
                SetValue((IntPtr)(long)((SingleVariant)source).GetValue());
                break;
            case 11:
                SetValue((IntPtr)(long)((DoubleValue)source).GetValue());
                break;
            case 18:
                SetValue((IntPtr)(long)((DecimalVariant)source).GetValue());
                break;
            case 10:
                SetValue((IntPtr)Convert.ToInt64(((EnumValue)source).GetValue()));
                break;
            case 7:
                SetValue((IntPtr)Convert.ToInt64(((ArrayNode)source).GetValue()));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }
}
