using System;
using System.Security.Cryptography;

/// <summary>
/// Raw RSA encryption with a public key through Windows CNG (ncrypt.dll, no padding).
/// TryCreate gives null where CNG or the key does not serve (not Windows, private key, decryption).
/// </summary>
internal sealed class NativeCipherEngine : CipherEngine, IDisposable
{
    private const uint RsaPublicMagic = 0x31415352;
    private const int NoPaddingFlag = 1;

    private readonly NCryptNative.ProviderHandle provider;
    private readonly NCryptNative.KeyHandle keyHandle;
    private readonly int bitLength;

    private NativeCipherEngine(NCryptNative.ProviderHandle provider, NCryptNative.KeyHandle keyHandle, int bitLength)
    {
        this.provider = provider;
        this.keyHandle = keyHandle;
        this.bitLength = bitLength;
    }

    public static CipherEngine TryCreate(bool encrypting, KeyPair keyPair)
    {
        if (!encrypting || keyPair.GetFlag() || !OperatingSystem.IsWindows())
        {
            return null;
        }
        byte[] modulus = keyPair.GetFirst().ToByteArray();
        byte[] exponent = keyPair.GetSecond().ToByteArray();
        byte[] blob = new byte[24 + exponent.Length + modulus.Length];
        BitConverter.TryWriteBytes(new Span<byte>(blob, 0, 4), RsaPublicMagic);
        BitConverter.TryWriteBytes(new Span<byte>(blob, 4, 4), keyPair.GetFirst().GetBitLength());
        BitConverter.TryWriteBytes(new Span<byte>(blob, 8, 4), exponent.Length);
        BitConverter.TryWriteBytes(new Span<byte>(blob, 12, 4), modulus.Length);
        Buffer.BlockCopy(exponent, 0, blob, 24, exponent.Length);
        Buffer.BlockCopy(modulus, 0, blob, 24 + exponent.Length, modulus.Length);
        NCryptNative.ProviderHandle provider = null;
        NCryptNative.KeyHandle keyHandle = null;
        try
        {
            NCryptNative.ThrowIfFailed(NCryptNative.NCryptOpenStorageProvider(out provider, "Microsoft Software Key Storage Provider", 0u));
            NCryptNative.ThrowIfFailed(NCryptNative.NCryptImportKey(provider, IntPtr.Zero, "RSAPUBLICBLOB", IntPtr.Zero, out keyHandle, blob, blob.Length, 0u));
            return new NativeCipherEngine(provider, keyHandle, keyPair.GetFirst().GetBitLength());
        }
        catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException || e is InvalidOperationException)
        {
            keyHandle?.Dispose();
            provider?.Dispose();
            return null;
        }
    }

    public int GetInputBlockSize()
    {
        return (this.bitLength - 1) / 8;
    }

    public int GetOutputBlockSize()
    {
        return (this.bitLength + 7) / 8;
    }

    public int ProcessBlock(byte[] input, int inputOffset, int length, byte[] output, int outputOffset, RandomNumberGenerator random)
    {
        int size = this.GetOutputBlockSize();
        if (length > size)
        {
            throw new DataLengthException("Input too large for RSA cipher.");
        }
        if (outputOffset + size > output.Length)
        {
            throw new DataLengthException("Output buffer too short.");
        }
        byte[] block = new byte[size];
        Buffer.BlockCopy(input, inputOffset, block, size - length, length);
        byte[] result = new byte[size];
        NCryptNative.ThrowIfFailed(NCryptNative.NCryptEncrypt(this.keyHandle, block, size, IntPtr.Zero, result, size, out int written, NoPaddingFlag));
        Array.Clear(output, outputOffset, size - written);
        Buffer.BlockCopy(result, 0, output, outputOffset + size - written, written);
        return size;
    }

    public void Dispose()
    {
        this.keyHandle.Dispose();
        this.provider.Dispose();
    }
}
