using System;
using System.Security.Cryptography;

/// <summary>
/// A BlockTransform over a System.Security.Cryptography transform.
/// </summary>
internal sealed class TransformAdapter : BlockTransform
{
    private readonly ICryptoTransform transform;

    public TransformAdapter(ICryptoTransform transform)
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
        return this.transform.TransformFinalBlock(input, inputOffset, inputCount);
    }

    public override void Dispose()
    {
        this.transform.Dispose();
    }
}
