using System;

/// <summary>
/// Mixes bytes with a 32-bit key (XOR with its little-endian bytes): Linear mixes one 4-byte
/// word, Final mixes the up to 3 bytes left at the end of the data. Each is its own inverse.
/// </summary>
internal static class BlockMixer
{
    public static void Linear(byte[] data, int offset, uint key)
    {
        data[offset] ^= (byte)key;
        data[offset + 1] ^= (byte)(key >> 8);
        data[offset + 2] ^= (byte)(key >> 16);
        data[offset + 3] ^= (byte)(key >> 24);
    }

    public static void Final(byte[] data, int offset, uint key)
    {
        int count = Math.Min(4, data.Length - offset);
        for (int i = 0; i < count; i++)
        {
            data[offset + i] ^= (byte)(key >> (8 * i));
        }
    }
}
