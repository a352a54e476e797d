using System;

/// <summary>
/// A buffered block transform that pads the last block when encrypting and strips the padding
/// when decrypting; while decrypting it holds back the last full block until the end.
/// </summary>
internal sealed class PaddedCipherTransform : BufferedBlockTransform
{
    private readonly IPadding padding;

    public PaddedCipherTransform(IBlockCipher cipher, IPadding padding) : base(cipher)
    {
        if (padding == null)
        {
            throw new ArgumentNullException(nameof(padding));
        }
        this.padding = padding;
    }

    public override int GetOutputSize(int length)
    {
        int total = length + this.BufferCount;
        int leftOver = total % this.Buffer.Length;
        if (leftOver == 0)
        {
            return this.Encrypting ? total + this.Buffer.Length : total;
        }
        return total - leftOver + this.Buffer.Length;
    }

    public override int GetInputSize(int length)
    {
        int total = length + this.BufferCount;
        int leftOver = total % this.Buffer.Length;
        if (leftOver == 0)
        {
            return Math.Max(0, total - this.Buffer.Length);
        }
        return total - leftOver;
    }

    public override int TransformBlock(byte[] input, int inOff, int length, byte[] output, int outOff)
    {
        if (length < 0)
        {
            throw new ArgumentException("Can't have a negative input length.");
        }
        int blockSize = this.GetBlockSize();
        int outLength = this.GetInputSize(length);
        if (outLength > 0 && outOff + outLength > output.Length)
        {
            throw new DataLengthException("Output buffer too short.");
        }
        int resultLength = 0;
        int gapLength = this.Buffer.Length - this.BufferCount;
        if (length > gapLength)
        {
            Array.Copy(input, inOff, this.Buffer, this.BufferCount, gapLength);
            resultLength += this.InnerTransform.TransformBlock(this.Buffer, 0, output, outOff);
            this.BufferCount = 0;
            length -= gapLength;
            inOff += gapLength;
            while (length > this.Buffer.Length)
            {
                resultLength += this.InnerTransform.TransformBlock(input, inOff, output, outOff + resultLength);
                length -= blockSize;
                inOff += blockSize;
            }
        }
        Array.Copy(input, inOff, this.Buffer, this.BufferCount, length);
        this.BufferCount += length;
        return resultLength;
    }

    public override int TransformBlock(byte[] output, int outOff)
    {
        int blockSize = this.InnerTransform.GetBlockSize();
        int resultLength = 0;
        if (this.Encrypting)
        {
            if (this.BufferCount == blockSize)
            {
                if (outOff + 2 * blockSize > output.Length)
                {
                    this.Reset();
                    throw new DataLengthException("Output buffer too short.");
                }
                resultLength = this.InnerTransform.TransformBlock(this.Buffer, 0, output, outOff);
                this.BufferCount = 0;
            }
            this.padding.AddPadding(this.Buffer, this.BufferCount);
            resultLength += this.InnerTransform.TransformBlock(this.Buffer, 0, output, outOff + resultLength);
            this.Reset();
            return resultLength;
        }
        if (this.BufferCount != blockSize)
        {
            this.Reset();
            throw new DataLengthException("Last block incomplete in decryption.");
        }
        try
        {
            resultLength = this.InnerTransform.TransformBlock(this.Buffer, 0, this.Buffer, 0);
            resultLength -= this.padding.PadCount(this.Buffer);
            Array.Copy(this.Buffer, 0, output, outOff, resultLength);
            return resultLength;
        }
        finally
        {
            this.Reset();
        }
    }
}
