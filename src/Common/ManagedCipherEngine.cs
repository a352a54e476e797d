using System;
using System.Numerics;
using System.Security.Cryptography;

/// <summary>
/// Raw RSA in managed code: the block, read as a big-endian number, raised to the key's exponent
/// modulo the key's modulus (KeyPair: first = modulus, second = exponent).
/// </summary>
internal sealed class ManagedCipherEngine : CipherEngine
{
    private readonly bool forEncryption;
    private readonly BigInteger modulus;
    private readonly BigInteger exponent;
    private readonly int bitLength;

    public ManagedCipherEngine(bool forEncryption, KeyPair key)
    {
        if (key == null)
        {
            throw new ArgumentNullException(nameof(key));
        }
        this.forEncryption = forEncryption;
        this.modulus = key.GetFirst().GetValue();
        this.exponent = key.GetSecond().GetValue();
        this.bitLength = key.GetFirst().GetBitLength();
    }

    public int GetInputBlockSize()
    {
        return this.forEncryption ? (this.bitLength - 1) / 8 : (this.bitLength + 7) / 8;
    }

    public int GetOutputBlockSize()
    {
        return this.forEncryption ? (this.bitLength + 7) / 8 : (this.bitLength - 1) / 8;
    }

    public int ProcessBlock(byte[] input, int inputOffset, int length, byte[] output, int outputOffset, RandomNumberGenerator random)
    {
        if (length > this.GetInputBlockSize() + 1)
        {
            throw new DataLengthException("Input too large for RSA cipher.");
        }
        BigInteger block = new BigInteger(new ReadOnlySpan<byte>(input, inputOffset, length), isUnsigned: true, isBigEndian: true);
        if (block >= this.modulus)
        {
            throw new DataLengthException("Input too large for RSA cipher.");
        }
        byte[] result = BigInteger.ModPow(block, this.exponent, this.modulus).ToByteArray(isUnsigned: true, isBigEndian: true);
        int size = this.GetOutputBlockSize();
        if (result.Length > size)
        {
            throw new DataLengthException("RSA result does not fit the output block.");
        }
        if (outputOffset + size > output.Length)
        {
            throw new DataLengthException("Output buffer too short.");
        }
        Array.Clear(output, outputOffset, size - result.Length);
        Array.Copy(result, 0, output, outputOffset + size - result.Length, result.Length);
        return size;
    }
}
