/*
 * Defines an abstract byte stream whose subclasses supply reading, writing, seeking, length and
 * flushing. The single-byte ReadByte and WriteByte run through the block Read and Write. Both
 * Dispose() and Close end in Dispose(bool).
 */
using System;

internal abstract partial class ByteStreamBase : IDisposable
{
    public abstract bool CanRead { get; }

    public abstract bool CanSeek { get; }

    public abstract bool CanWrite { get; }

    public abstract long Length { get; }

    public abstract long Position { get; set; }

    public abstract void Flush2();

    public abstract int Read(byte[] buffer, int offset, int count);

    public abstract void Write(byte[] buffer, int offset, int count);

    public abstract long Seek2(long offset, int origin);

    public abstract void SetLength2(long length);

    protected ByteStreamBase()
    {
    }

    public virtual void Close()
    {
        // Dispose() calls Close, so both routes reach Dispose(true) and then suppress
        // finalization.
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public void Dispose()
    {
        Close();
    }

    protected virtual void Dispose(bool disposing)
    {
    }

    public virtual int ReadByte()
    {
        byte[] buffer = new byte[1];
        // A zero-byte Read means end of stream, which is returned as -1. Otherwise the byte comes
        // back as 0 to 255.
        if (Read(buffer, 0, 1) == 0)
        {
            return -1;
        }
        return buffer[0];
    }

    public virtual void WriteByte(byte value)
    {
        byte[] buffer = new byte[1];
        buffer[0] = value;
        Write(buffer, 0, 1);
    }
}
