/// <summary>
/// Wraps a reference to another TypedValue under kind 8. CopyFrom accepts only another kind-8
/// wrapper and copies its flags and inner reference. For any other kind it throws
/// ArgumentOutOfRangeException, after the flags have already been copied. Clone shares the inner
/// value rather than cloning it.
/// </summary>
internal sealed class ObjectWrapper : NonConvertibleVariant
{
    private TypedValue value;
    public ObjectWrapper() : base(8)
    {
    }
    public TypedValue GetValue()
    {
        return this.value;
    }
    public void SetValue(TypedValue value)
    {
        this.value = value;
    }
    public override TypedValue CopyFrom(TypedValue source)
    {
        this.SetFlags(source.GetFlags());
        switch (source.GetKind())
        {
            case 8:
            {
                this.SetValue(((ObjectWrapper)source).GetValue());
                break;
            }
            default:
            {
                throw new System.ArgumentOutOfRangeException();
            }
        }
        return this;
    }
    public override TypedValue Clone()
    {
        ObjectWrapper copy = new ObjectWrapper();
        copy.SetValue(this.GetValue());
        copy.SetFlags(this.GetFlags());
        return copy;
    }
}
