/*
 * Checks once, in the static constructor, whether a named type can be resolved; any exception
 * during the lookup counts as unavailable.
 */
using System;

internal static class TypeAvailability
{
    private static readonly bool available;

    static TypeAvailability()
    {
        try
        {
            available = Type.GetType(StringTable.Get(-598184302)) != null;
        }
        catch
        {
            available = false;
        }
    }

    public static bool IsAvailable()
    {
        return available;
    }
}
