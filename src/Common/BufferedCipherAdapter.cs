using System;

/// <summary>
/// A BlockTransform over the project's own buffered block transforms (used when the
/// platform's AES is not available).
/// </summary>
internal sealed class BufferedCipherAdapter : BlockTransform
{
    private readonly BufferedBlockTransform transform;

    public BufferedCipherAdapter(BufferedBlockTransform transform)
    {
        if (transform == null)
        {
            throw new ArgumentNullException(nameof(transform));
        }
        this.transform = transform;
    }

    public override int TransformBlock(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
    {
        return this.transform.TransformBlock(input, inputOffset, inputCount, output, outputOffset);
    }

    public override byte[] TransformFinalBlock(byte[] input, int inputOffset, int inputCount)
    {
        return this.transform.TransformFinal(input, inputOffset, inputCount);
    }

    public override void Dispose()
    {
        this.transform.Reset();
    }
}
