/*
 * Stores a string as a TypedValue that also carries a tag and a kind code. The text can be reached
 * through the Text methods, the BoxedValue property or the ObjectValue overrides, and the value
 * can be copied from other values or cloned.
 */
using System;

sealed class TypedStringValue : TypedValue
{
    string text;

    /// <summary>
    /// Kind 2 is also the code that CopyFrom matches when it reads another TypedStringValue.
    /// </summary>
    public TypedStringValue() : base(2)
    {
        
    }

    public string Text()
    {
        return text;
    }

    public void Text(string value)
    {
        text = value;
    }

    public object BoxedValue
    {
        get
        {
            return Text();
        }
        set
        {
            // A non-string object fails this cast with InvalidCastException, while null is stored
            // as it is.
            Text((string)value);
        }
    }

    public override object ObjectValue() => BoxedValue;

    public override void ObjectValue(object value) => BoxedValue = value;

    public override TypedValue
        CopyFrom(TypedValue value)
    {
        // The tag is copied before the kind is checked, so a source of an unsupported kind still
        // overwrites the tag before the exception is thrown.
        SetTag(value.GetTag());
        switch (value.GetKind())
        {
            case 2:
                Text(((TypedStringValue)value).Text());
                break;
            case 7:
                Text((string)((ArrayNode)value).GetValue());
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }

    public override TypedValue 
        Clone()
    {
        TypedStringValue 
            copy = new TypedStringValue();
        copy.Text(text);
        copy.SetTag(GetTag());
        return copy;
    }
}
