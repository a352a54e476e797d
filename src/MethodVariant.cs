/*
 * Holds a reflected MethodBase as the TypedValue with type code 12. CopyFrom accepts only another
 * code-12 value and throws ArgumentOutOfRangeException for anything else.
 */
using System;
using System.Reflection;

internal sealed class MethodVariant : TypedValue
{
    private MethodBase method;

    public MethodVariant() : base(12)
    {
    }

    public MethodBase Method()
    {
        return method;
    }

    public void Method(MethodBase b)
    {
        method = b;
    }

    public IntPtr FunctionPointer()
    {
        // Reads the native entry point through the method's runtime handle, so a method must have
        // been set first.
        return Method().MethodHandle.GetFunctionPointer();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override object ObjectValue()
    {
        return Method();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override void ObjectValue(object b)
    {
        Method((MethodBase)b);
    }

    public override TypedValue CopyFrom(TypedValue b)
    {
        SetBeginIP(b.GetBeginIP());
        if (b.GetEnumType() == 12)
        {
            Method(((MethodVariant)b).Method());
        }
        else
        {
            throw new ArgumentOutOfRangeException();
        }
        return this;
    }

    public override TypedValue Clone()
    {
        MethodVariant b = new MethodVariant();
        // The clone shares the same MethodBase reference as this instance.
        b.Method(method);
        b.SetBeginIP(GetBeginIP());
        return b;
    }
}
