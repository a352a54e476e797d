using System;

/// <summary>
/// The size in bytes of one element of a primitive type (throws for other types).
/// </summary>
internal static class ElementInfo<T>
{
    public static readonly int Size = Buffer.ByteLength(new T[1]);
}
