using System;
using System.Security.Cryptography;

/// <summary>
/// The SHA-1 digest with a state that can be copied and restored (for HMAC's inner and outer
/// states); hands on to System.Security.Cryptography.IncrementalHash.
/// </summary>
internal sealed class HashAlgorithm
{
    private const int DigestLength = 20;
    private const int ByteLength = 64;

    private IncrementalHash hash;

    public HashAlgorithm()
    {
        this.hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA1);
    }

    private HashAlgorithm(IncrementalHash hash)
    {
        this.hash = hash;
    }

    public int GetDigestSize()
    {
        return DigestLength;
    }

    public int GetByteLength()
    {
        return ByteLength;
    }

    public void Reset()
    {
        this.hash.Dispose();
        this.hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA1);
    }

    public void BlockUpdate(byte[] input, int offset, int length)
    {
        this.hash.AppendData(input, offset, length);
    }

    public int DoFinal(byte[] output, int offset)
    {
        return this.hash.GetHashAndReset(new Span<byte>(output, offset, DigestLength));
    }

    public HashAlgorithm Copy()
    {
        return new HashAlgorithm(this.hash.Clone());
    }

    public void Restore(HashAlgorithm state)
    {
        this.hash.Dispose();
        this.hash = state.hash.Clone();
    }
}
