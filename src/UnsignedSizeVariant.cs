/*
 * Holds a UIntPtr as the TypedValue with type code 14. CopyFrom takes the source's begin IP first,
 * then converts the source's value according to its type code, and throws
 * ArgumentOutOfRangeException for codes it does not list. Clone copies both the size and the begin
 * IP.
 */
using System;

internal sealed class UnsignedSizeVariant : TypedValue
{
    private UIntPtr size;

    public UnsignedSizeVariant() : base(14)
    {
    }

    public UIntPtr Size()
    {
        return size;
    }

    public void Size(UIntPtr b)
    {
        size = b;
    }

    public override TypedValue Clone()
    {
        UnsignedSizeVariant b = new UnsignedSizeVariant();
        b.Size(size);
        b.SetBeginIP(GetBeginIP());
        return b;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override object ObjectValue()
    {
        return Size();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override void ObjectValue(object b)
    {
        // Unboxing requires a boxed UIntPtr exactly; any other boxed type throws
        // InvalidCastException.
        Size((UIntPtr)b);
    }

    public override TypedValue CopyFrom(TypedValue b)
    {
        SetBeginIP(b.GetBeginIP());
        switch (b.GetEnumType())
        {
            case 14:
                Size(((UnsignedSizeVariant)b).Size());
                break;
            case 23:
                Size((UIntPtr)(uint)((ByteValue)b).GetValue());
                break;
            case 15:
                Size((UIntPtr)(ulong)((Int32Value)b).GetValue());
                break;
            case 9:
                Size((UIntPtr)(uint)((UnsignedShortValue)b).GetRawValue());
                break;
            case 21:
                Size((UIntPtr)((UIntValue)b).GetValue());
                break;
            case 26:
                Size((UIntPtr)(ulong)((ByteVariant)b).GetValue());
                break;
            case 17:
                Size((UIntPtr)((IntValue)b).GetValue());
                break;
            case 7:
                Size((UIntPtr)((ArrayNode)b).GetValue());
                break;
            case 24:
                // Float and double sources are truncated toward zero by the cast, so 3.9 becomes
                // 3.
                Size((UIntPtr)(ulong)((SingleVariant)b).GetValue());
                break;
            case 10:
                // A negative value makes Convert.ToUInt64 throw OverflowException.
                Size(new UIntPtr(Convert.ToUInt64((object)((EnumValue)b).GetValue())));
                break;
            case 11:
                Size((UIntPtr)(ulong)((DoubleValue)b).GetValue());
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }
}
