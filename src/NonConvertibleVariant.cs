/*
 * Base for TypedValue kinds that have no object form. Both ObjectValue accessors throw
 * InvalidOperationException, and subclasses pass their type code to the base.
 */
using System;

internal abstract class NonConvertibleVariant : TypedValue
{
    public NonConvertibleVariant(int kind) : base(kind)
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override object ObjectValue()
    {
        throw new InvalidOperationException();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override void ObjectValue(object b)
    {
        throw new InvalidOperationException();
    }
}
