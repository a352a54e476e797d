/*
 * Wraps an Enum as a TypedValue of kind 10 and converts values of other kinds into the wrapped
 * enum's own type. CopyFrom reads the source's kind, casts the source to the matching class and
 * passes its number to Enum.ToObject, so the stored value keeps its enum type across copies. Clone
 * gives a new instance with the same value and flags.
 */
using System;

internal sealed class EnumValue : TypedValue
{
    /// <summary>
    /// Stands in when the enum constructor gets null, so that instance still has a type for later
    /// conversions.
    /// </summary>
    private enum DefaultHolder
    {
        Value,
    }

    private Enum enumValue;

    public EnumValue() : base(10)
    {
    }

    public EnumValue(Enum @enum) : this()
    {
        this.enumValue = @enum ?? DefaultHolder.Value;
    }

    public Enum GetValue()
    {
        return this.enumValue;
    }

    public void SetValue(Enum @enum)
    {
        if (@enum == null)
        {
            throw new ArgumentException();
        }

        this.enumValue = @enum;
    }

    public override object ObjectValue()
    {
        return this.GetValue();
    }

    public override void ObjectValue(object @object)
    {
        // Parses the object's ToString text against the current value's enum type, so the type
        // never changes; Enum.Parse accepts member names or numeric text.
        this.SetValue((Enum)Enum.Parse(this.GetValue().GetType(), @object.ToString()));
    }

    public override TypedValue CopyFrom(TypedValue item)
    {
        // Flags are copied before the kind is checked, so an unsupported kind throws with the
        // source's flags already applied.
        this.SetFlags(item.GetFlags());
        int id = item.GetKind();
        switch (id)
        {
            case 10:
                {
                    Type type = this.enumValue.GetType();
                    Enum obj = ((EnumValue)item).GetValue();
                    if (obj.GetType() == type)
                    {
                        this.SetValue(obj);
                    }
                    else
                    {
                        // A different enum type is converted by its underlying number: a source
                        // whose value is 2 becomes this type's member with value 2, or an unnamed
                        // value 2 if none exists.
                        this.SetValue((Enum)Enum.ToObject(type, obj));
                    }
                    break;
                }
            case 20:
                this.SetValue((Enum)Enum.ToObject(this.enumValue.GetType(), ((ShortNode)item).GetShort()));
                break;
            case 15:
                this.SetValue((Enum)Enum.ToObject(this.enumValue.GetType(), ((Int32Value)item).GetValue()));
                break;
            case 26:
                this.SetValue((Enum)Enum.ToObject(this.enumValue.GetType(), ((ByteVariant)item).GetValue()));
                break;
            case 9:
                this.SetValue((Enum)Enum.ToObject(this.enumValue.GetType(), ((UnsignedShortValue)item).GetRawValue()));
                break;
            case 21:
                this.SetValue((Enum)Enum.ToObject(this.enumValue.GetType(), ((UIntValue)item).GetValue()));
                break;
            case 17:
                this.SetValue((Enum)Enum.ToObject(this.enumValue.GetType(), ((IntValue)item).GetValue()));
                break;
            case 18:
                this.SetValue((Enum)Enum.ToObject(this.enumValue.GetType(), ((DecimalVariant)item).GetValue()));
                break;
            case 23:
                this.SetValue((Enum)Enum.ToObject(this.enumValue.GetType(), ((ByteValue)item).GetValue()));
                break;
            case 7:
                this.SetValue((Enum)Enum.ToObject(this.enumValue.GetType(), ((ArrayNode)item).GetValue()));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }

    public override TypedValue Clone()
    {
        EnumValue copy = new EnumValue(this.enumValue);
        copy.SetFlags(this.GetFlags());
        return copy;
    }
}
