using System;
using System.Security.Cryptography;

/// <summary>
/// The AES block cipher, one 16-byte block at a time (hands each block on to
/// System.Security.Cryptography.Aes in ECB form; chaining is done by the mode around it).
/// </summary>
internal sealed class BlockCipherEngine : IBlockCipher
{
    private const int BlockSize = 16;
    private Aes aes;
    private bool encrypting;

    public string AlgorithmName
    {
        get { return "AES"; }
    }

    public bool IsPartialBlockOkay
    {
        get { return false; }
    }

    public int GetBlockSize()
    {
        return BlockSize;
    }

    public void Initialize(bool encrypting, IBinaryContainer parameters)
    {
        ByteBuffer key = parameters as ByteBuffer;
        if (key == null)
        {
            throw new ArgumentException("AES needs a key buffer.", nameof(parameters));
        }
        this.aes?.Dispose();
        this.aes = Aes.Create();
        this.aes.Key = key.ToArray();
        this.encrypting = encrypting;
    }

    public int TransformBlock(byte[] input, int inOff, byte[] output, int outOff)
    {
        if (this.aes == null)
        {
            throw new InvalidOperationException("AES engine not initialised.");
        }
        if (inOff + BlockSize > input.Length)
        {
            throw new DataLengthException("Input buffer too short.");
        }
        if (outOff + BlockSize > output.Length)
        {
            throw new DataLengthException("Output buffer too short.");
        }
        ReadOnlySpan<byte> block = new ReadOnlySpan<byte>(input, inOff, BlockSize);
        Span<byte> target = new Span<byte>(output, outOff, BlockSize);
        if (this.encrypting)
        {
            this.aes.EncryptEcb(block, target, PaddingMode.None);
        }
        else
        {
            this.aes.DecryptEcb(block, target, PaddingMode.None);
        }
        return BlockSize;
    }

    public void Reset()
    {
    }
}
