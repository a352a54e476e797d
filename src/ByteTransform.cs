/// <summary>
/// Base for byte transforms that are configured with a direction and parameters. Subclasses supply
/// the size calculations and the two array-returning operations. The virtual overloads here adapt
/// those operations to whole arrays or to writing into a caller's buffer at outputOffset. The
/// buffer-writing overloads return the count written and throw DataLengthException instead of
/// overrunning.
/// </summary>
internal abstract class ByteTransform : TransformBase
{
    public abstract void Configure(bool forward, IBinaryContainer parameters);

    public abstract int GetOutputSize(int length);

    public abstract int GetInputSize(int length);

    public abstract byte[] TransformBlock(byte[] input, int offset, int length);

    public abstract byte[] TransformFinal(byte[] input, int offset, int length);

    protected ByteTransform()
    {
    }

    /// <summary>
    /// Shared zero-length array that subclasses can return instead of allocating.
    /// </summary>
    protected static readonly byte[] emptyBytes = new byte[0];

    public virtual byte[] TransformBlock(byte[] input)
    {
        return TransformBlock(input, 0, input.Length);
    }

    public virtual int TransformBlock(byte[] input, byte[] output, int outputOffset)
    {
        return TransformBlock(input, 0, input.Length, output, outputOffset);
    }

    /// <summary>
    /// A null result means nothing was produced, so 0 is returned and output is untouched. The
    /// length is checked before copying, so 16 bytes at offset 8 in a 20-byte buffer throw without
    /// writing anything.
    /// </summary>
    public virtual int TransformBlock(byte[] input, int offset, int length, byte[] output, int outputOffset)
    {
        byte[] result = TransformBlock(input, offset, length);
        if (result == null)
        {
            return 0;
        }
        if (outputOffset + result.Length > output.Length)
        {
            throw new DataLengthException(StringTable.Get(-598186792));
        }
        result.CopyTo(output, outputOffset);
        return result.Length;
    }

    public virtual byte[] TransformFinal(byte[] input)
    {
        return TransformFinal(input, 0, input.Length);
    }

    /// <summary>
    /// This overload writes what the parameterless TransformFinal returns, which makes it the flush
    /// step.
    /// </summary>
    public virtual int TransformBlock(byte[] output, int outputOffset)
    {
        byte[] result = TransformFinal();
        if (outputOffset + result.Length > output.Length)
        {
            throw new DataLengthException(StringTable.Get(-598186792));
        }
        result.CopyTo(output, outputOffset);
        return result.Length;
    }

    public virtual int TransformFinal(byte[] input, byte[] output, int outputOffset)
    {
        return TransformFinal(input, 0, input.Length, output, outputOffset);
    }

    /// <summary>
    /// Processes the input and then places the final bytes right after it, returning the total; for
    /// example, 16 bytes then 4 bytes give 20.
    /// </summary>
    public virtual int TransformFinal(byte[] input, int offset, int length, byte[] output, int outputOffset)
    {
        int written = TransformBlock(input, offset, length, output, outputOffset);
        written += TransformBlock(output, outputOffset + written);
        return written;
    }
}
