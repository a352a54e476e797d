/*
 * Buffers input for a block cipher so that callers may pass data of any length. Bytes collect in a
 * one-block buffer, and each full block is handed to the inner IBlockCipher, while a trailing
 * partial block waits for a final call. Configure must run first; it records the direction, clears
 * state and initializes the inner cipher. The TransformBlock overloads emit only whole blocks and
 * keep the remainder in Buffer. The TransformFinal overloads flush that remainder through the
 * two-argument TransformBlock, which resets the buffer and the inner cipher afterwards even when
 * it throws.
 */
using System;

internal class BufferedBlockTransform : ByteTransform
{
    /// <summary>
    /// Pending input, sized to one cipher block by the public constructor; BufferCount is the
    /// number of leading bytes that are valid, and between calls it stays below the block size
    /// because a full buffer is flushed at once.
    /// </summary>
    internal byte[] Buffer;
    internal int BufferCount;
    internal bool Encrypting;
    internal IBlockCipher InnerTransform;
    protected BufferedBlockTransform()
    {
    }
    public BufferedBlockTransform(IBlockCipher cipher)
    {
        if (cipher == null)
        {
            throw new ArgumentNullException(StringTable.Get(-598186778));
        }
        this.InnerTransform = cipher;
        this.Buffer = new byte[cipher.GetBlockSize()];
        this.BufferCount = 0;
    }
    public override string AlgorithmName
    {
        get
        {
            return this.InnerTransform.AlgorithmName;
        }
    }
    public override void Configure(bool encrypting, IBinaryContainer parameters)
    {
        this.Encrypting = encrypting;
        this.Reset();
        this.InnerTransform.Initialize(encrypting, parameters);
    }
    public override int GetBlockSize()
    {
        return this.InnerTransform.GetBlockSize();
    }
    /// <summary>
    /// Output available now, which covers only the whole blocks among new plus buffered bytes; e.g.
    /// with block 8, 3 buffered and length 10, the total is 13, the leftover is 5, and 8 is
    /// returned.
    /// </summary>
    public override int GetInputSize(int length)
    {
        int total = length + this.BufferCount;
        int leftOver = total % this.Buffer.Length;
        return total - leftOver;
    }
    /// <summary>
    /// A final call also emits the partial block, so no rounding is applied: the result is buffered
    /// bytes plus new bytes.
    /// </summary>
    public override int GetOutputSize(int length)
    {
        return length + this.BufferCount;
    }
    /// <summary>
    /// Returns null for empty input or when the bytes don't yet complete a block; otherwise it
    /// returns just the whole blocks produced, trimmed if the inner cipher wrote fewer bytes than
    /// expected.
    /// </summary>
    public override byte[] TransformBlock(byte[] input, int inOff, int length)
    {
        if (input == null)
        {
            throw new ArgumentNullException(StringTable.Get(-598186763));
        }
        if (length < 1)
        {
            return null;
        }
        int outLength = this.GetInputSize(length);
        byte[] output = outLength > 0 ? new byte[outLength] : null;
        int written = this.TransformBlock(input, inOff, length, output, 0);
        if (outLength > 0 && written < outLength)
        {
            byte[] trimmed = new byte[written];
            Array.Copy(output, 0, trimmed, 0, written);
            output = trimmed;
        }
        return output;
    }
    public override int TransformBlock(byte[] input, int inOff, int length, byte[] output, int outOff)
    {
        if (length < 1)
        {
            if (length < 0)
            {
                throw new ArgumentException(StringTable.Get(-598186866));
            }
            return 0;
        }
        int blockSize = this.GetBlockSize();
        int outLength = this.GetInputSize(length);
        if (outLength > 0 && outOff + outLength > output.Length)
        {
            throw new DataLengthException(StringTable.Get(-598186792));
        }
        int resultLength = 0;
        // Room left in Buffer; when the input overflows it, the buffer is topped up and
        // transformed first so that buffered bytes keep their place ahead of the new ones.
        int gapLength = this.Buffer.Length - this.BufferCount;
        if (length > gapLength)
        {
            Array.Copy(input, inOff, this.Buffer, this.BufferCount, gapLength);
            resultLength += this.InnerTransform.TransformBlock(this.Buffer, 0, output, outOff);
            this.BufferCount = 0;
            length -= gapLength;
            inOff += gapLength;
            // Strictly greater leaves the last block, full or partial, for the buffer below, where
            // a full one is flushed at once; e.g. with block 8, 3 buffered and length 20, 5 bytes
            // fill the buffer, one block goes direct, 7 stay buffered, and 16 bytes come out.
            while (length > this.Buffer.Length)
            {
                resultLength += this.InnerTransform.TransformBlock(input, inOff, output, outOff + resultLength);
                length -= blockSize;
                inOff += blockSize;
            }
        }
        Array.Copy(input, inOff, this.Buffer, this.BufferCount, length);
        this.BufferCount += length;
        if (this.BufferCount == this.Buffer.Length)
        {
            resultLength += this.InnerTransform.TransformBlock(this.Buffer, 0, output, outOff + resultLength);
            this.BufferCount = 0;
        }
        return resultLength;
    }
    public override byte[] TransformFinal()
    {
        byte[] output = ByteTransform.emptyBytes;
        int length = this.GetOutputSize(0);
        if (length > 0)
        {
            output = new byte[length];
            int written = this.TransformBlock(output, 0);
            if (written < output.Length)
            {
                byte[] trimmed = new byte[written];
                Array.Copy(output, 0, trimmed, 0, written);
                output = trimmed;
            }
        }
        else
        {
            this.Reset();
        }
        return output;
    }
    /// <summary>
    /// Processes the last input, then flushes whatever remains; the output is sized for every byte,
    /// including the partial block, and when there is nothing to emit the state is only reset.
    /// </summary>
    public override byte[] TransformFinal(byte[] input, int inOff, int length)
    {
        if (input == null)
        {
            throw new ArgumentNullException(StringTable.Get(-598186824));
        }
        int outLength = this.GetOutputSize(length);
        byte[] output = ByteTransform.emptyBytes;
        if (outLength > 0)
        {
            output = new byte[outLength];
            int written = length > 0 ? this.TransformBlock(input, inOff, length, output, 0) : 0;
            // The flush writes at offset written so that the partial block follows the whole
            // blocks just produced.
            written += this.TransformBlock(output, written);
            if (written < output.Length)
            {
                byte[] trimmed = new byte[written];
                Array.Copy(output, 0, trimmed, 0, written);
                output = trimmed;
            }
        }
        else
        {
            this.Reset();
        }
        return output;
    }
    /// <summary>
    /// Flushes the partial block: the whole Buffer is transformed in place but only BufferCount
    /// bytes are copied out. An inner cipher that rejects partial blocks throws here, and
    /// CipherFeedbackMode is one such cipher.
    /// </summary>
    public override int TransformBlock(byte[] output, int outOff)
    {
        try
        {
            if (this.BufferCount != 0)
            {
                if (!this.InnerTransform.IsPartialBlockOkay)
                {
                    throw new DataLengthException(StringTable.Get(-598186827));
                }
                if (outOff + this.BufferCount > output.Length)
                {
                    throw new DataLengthException(StringTable.Get(-598187177));
                }
                this.InnerTransform.TransformBlock(this.Buffer, 0, this.Buffer, 0);
                Array.Copy(this.Buffer, 0, output, outOff, this.BufferCount);
            }
            // The count is read before the finally block resets it, so the caller gets the number
            // of bytes flushed.
            return this.BufferCount;
        }
        finally
        {
            this.Reset();
        }
    }
    public override void Reset()
    {
        Array.Clear(this.Buffer, 0, this.Buffer.Length);
        this.BufferCount = 0;
        this.InnerTransform.Reset();
    }
}
