using System;
using System.Security.Cryptography;

/// <summary>
/// PKCS#1 v1.5 encryption padding (block type 2: 0x02, random non-zero bytes, 0x00, data)
/// over an RSA cipher engine.
/// </summary>
internal sealed class PaddedBlockCipher
{
    private const int HeaderLength = 10;

    private readonly CipherEngine engine;

    public PaddedBlockCipher(CipherEngine engine)
    {
        if (engine == null)
        {
            throw new ArgumentNullException(nameof(engine));
        }
        this.engine = engine;
    }

    public int GetInputBlockSize()
    {
        return this.engine.GetInputBlockSize() - HeaderLength;
    }

    public int GetOutputBlockSize()
    {
        return this.engine.GetOutputBlockSize();
    }

    public int EncryptBlock(byte[] input, int inputOffset, int length, byte[] output, int outputOffset, RandomNumberGenerator random)
    {
        if (length > this.GetInputBlockSize())
        {
            throw new ArgumentException("Input data too large.");
        }
        byte[] block = new byte[this.engine.GetInputBlockSize()];
        int fillLength = block.Length - length - 2;
        block[0] = 2;
        random.GetNonZeroBytes(new Span<byte>(block, 1, fillLength));
        block[fillLength + 1] = 0;
        Array.Copy(input, inputOffset, block, block.Length - length, length);
        return this.engine.ProcessBlock(block, 0, block.Length, output, outputOffset, random);
    }
}
