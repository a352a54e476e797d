using System;
using System.Buffers.Binary;
using System.Security.Cryptography;

/// <summary>
/// AES in counter mode over framed data: a frame is a 4-byte little-endian length, the data,
/// and fill up to whole 16-byte blocks. The counter block is the 8-byte nonce and the 8-byte
/// block number (both big-endian); the same keystream encrypts and decrypts.
/// </summary>
internal abstract class CipherBase
{
    private const int BlockSize = 16;

    private readonly byte[] key;
    private readonly long nonce;

    protected CipherBase(byte[] key, long nonce)
    {
        if (key == null)
        {
            throw new ArgumentNullException(nameof(key));
        }
        this.key = (byte[])key.Clone();
        this.nonce = nonce;
    }

    public static int ReadInt32(byte[] buffer, int offset)
    {
        return BinaryPrimitives.ReadInt32LittleEndian(new ReadOnlySpan<byte>(buffer, offset, 4));
    }

    public static int DecLenFromBlockLen(int length)
    {
        if (length < 0 || length > int.MaxValue - 4 - BlockSize)
        {
            throw new System.IO.InvalidDataException("Bad frame length.");
        }
        return (length + 4 + BlockSize - 1) / BlockSize * BlockSize;
    }

    public byte[] Transform(byte[] data, bool encrypt)
    {
        byte[] result = new byte[data.Length];
        byte[] counter = new byte[BlockSize];
        byte[] keystream = new byte[BlockSize];
        BinaryPrimitives.WriteInt64BigEndian(new Span<byte>(counter, 0, 8), this.nonce);
        using (Aes aes = Aes.Create())
        {
            aes.Key = this.key;
            for (int offset = 0; offset < data.Length; offset += BlockSize)
            {
                BinaryPrimitives.WriteInt64BigEndian(new Span<byte>(counter, 8, 8), offset / BlockSize);
                aes.EncryptEcb(counter, keystream, PaddingMode.None);
                int count = Math.Min(BlockSize, data.Length - offset);
                for (int i = 0; i < count; i++)
                {
                    result[offset + i] = (byte)(data[offset + i] ^ keystream[i]);
                }
            }
        }
        Array.Clear(keystream, 0, keystream.Length);
        return result;
    }
}
