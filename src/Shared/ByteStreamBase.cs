using System;

internal abstract partial class ByteStreamBase : IDisposable
{
    public abstract bool CanSeek();

    public abstract void Position(long value);

    public abstract long Seek2(long offset, int origin);

    public abstract void SetLength2(long length);

    protected ByteStreamBase()
    {
    }

    public virtual void Close()
    {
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
