/*
 * Stores its own copy of a byte array or of one slice of it, and ToArray returns a new copy each
 * time, so callers never share the stored bytes.
 */
using System;

internal sealed class ByteBuffer : IBinaryContainer
{
    private readonly byte[] bytes;

    public ByteBuffer(byte[] buffer)
    {
        if (buffer == null)
        {
            throw new ArgumentNullException(StringTable.akd(-598187358));
        }
        this.bytes = (byte[])buffer.Clone();
    }

    public ByteBuffer(byte[] buffer, int offset, int count)
    {
        if (buffer == null)
        {
            throw new ArgumentNullException(StringTable.akd(-598187329));
        }
        if (offset < 0 || offset > buffer.Length)
        {
            throw new ArgumentOutOfRangeException(StringTable.akd(-598187704));
        }
        // An offset equal to Length with a count of 0 passes both checks and gives an empty
        // buffer.
        if (count < 0 || offset + count > buffer.Length)
        {
            throw new ArgumentOutOfRangeException(StringTable.akd(-598187707));
        }
        this.bytes = new byte[count];
        Array.Copy(buffer, offset, this.bytes, 0, count);
    }

    public byte[] ToArray()
    {
        return (byte[])this.bytes.Clone();
    }
}
