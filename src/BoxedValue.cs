/// <summary>
/// Holds a boxed value-type object, or null, as typed value kind 25; the constructor and
/// SetBoxedValue both reject reference types. CopyFrom copies the flags first, then takes the value
/// from an ArrayNode (kind 7), from another BoxedValue, or through ReadValue for any other kind.
/// Between two BoxedValues holding the same non-primitive, non-enum type, it copies the fields into
/// the existing box rather than replacing it.
/// </summary>
internal sealed class BoxedValue : TypedValue
{
    private object value;
    public BoxedValue(object value) : base(25)
    {
        if (null != value && !(value is System.ValueType))
        {
            throw new System.ArgumentException();
        }
        this.value = value;
    }
    public object GetBoxedValue()
    {
        return this.value;
    }
    public void SetBoxedValue(object value)
    {
        if (null != value && !(value is System.ValueType))
        {
            throw new System.ArgumentException();
        }
        this.value = value;
    }
    public override object ObjectValue()
    {
        return this.GetBoxedValue();
    }
    public override void ObjectValue(object value)
    {
        this.SetBoxedValue(value);
    }
    /// <summary>
    /// Rejects two generic type names within one namespace, all looked up in StringTable; such
    /// types are replaced whole instead of being copied field by field.
    /// </summary>
    private static bool CanCopyFields(System.Type type)
    {
        if (type.IsGenericType && type.Namespace == StringTable.Get(-598186463))
        {
            string name = type.Name;
            if (name == StringTable.Get(-598186436) || name == StringTable.Get(-598186293))
            {
                return false;
            }
        }
        return true;
    }
    public override TypedValue CopyFrom(TypedValue source)
    {
        this.SetFlags(source.GetFlags());
        switch (source.GetKind())
        {
            case 7:
            {
                this.SetBoxedValue(((ArrayNode)source).GetValue());
                break;
            }
            case 25:
            {
                object other = ((BoxedValue)source).GetBoxedValue(), current = this.GetBoxedValue();
                if (null != current && null != other)
                {
                    System.Type type = current.GetType();
                    if (!type.IsPrimitive && !type.IsEnum && object.ReferenceEquals(type, other.GetType()) && BoxedValue.CanCopyFields(type))
                    {
                        // FieldInfo.SetValue on a boxed struct changes the box itself, so anything
                        // holding this same box sees the new field values; the flags include both
                        // public and private instance fields.
                        foreach (System.Reflection.FieldInfo field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                        {
                            field.SetValue(current, field.GetValue(other));
                        }
                        break;
                    }
                }
                this.SetBoxedValue(other);
                break;
            }
            default:
            {
                this.SetBoxedValue(source.ReadValue());
                break;
            }
        }
        return this;
    }
    public override TypedValue Clone()
    {
        // The copy shares the same box object, so an in-place field copy made through either
        // wrapper shows in both.
        BoxedValue copy = new BoxedValue(this.value);
        copy.SetFlags(this.GetFlags());
        return copy;
    }
}
