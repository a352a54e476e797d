using System;

/// <summary>
/// An encryptor or decryptor made by SymmetricCipher: whole blocks through TransformBlock,
/// the rest (with padding) through TransformFinalBlock.
/// </summary>
internal abstract class BlockTransform : IDisposable
{
    public abstract int TransformBlock(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);

    public abstract byte[] TransformFinalBlock(byte[] input, int inputOffset, int inputCount);

    public abstract void Dispose();
}
