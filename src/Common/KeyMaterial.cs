using System;
using System.Numerics;

/// <summary>
/// One number of an RSA key (the modulus or an exponent), unsigned, read from big-endian bytes.
/// </summary>
internal sealed class KeyMaterial
{
    private readonly BigInteger value;

    public KeyMaterial(byte[] bigEndian)
    {
        if (bigEndian == null)
        {
            throw new ArgumentNullException(nameof(bigEndian));
        }
        this.value = new BigInteger(bigEndian, isUnsigned: true, isBigEndian: true);
    }

    public int GetBitLength()
    {
        return (int)this.value.GetBitLength();
    }

    public BigInteger GetValue()
    {
        return this.value;
    }

    public byte[] ToByteArray()
    {
        return this.value.ToByteArray(isUnsigned: true, isBigEndian: true);
    }
}
