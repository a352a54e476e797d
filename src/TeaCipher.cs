/*
 * Encrypts a run of bytes in place with the XXTEA block cipher, using a key of up to 16 bytes.
 * Encrypt checks the range, packs data and key into little-endian 32-bit words, runs EncryptBlock
 * over the whole run as one block and writes the words back at the same offset.
 */
using System;

internal static class TeaCipher
{
    private static uint Mix(uint sum, uint y, uint z, int index, uint selector, uint[] key)
    {
        // The key word is picked by (index & 3) ^ selector, which always falls within 0 to 3 of
        // the four-word key.
        return (z >> 5 ^ y << 2) + (y >> 3 ^ z << 4) ^ (sum ^ y) + (key[index & 3 ^ selector] ^ z);
    }

    public static void Encrypt(byte[] data, int offset, int count, byte[] key)
    {
        // Empty data returns untouched, before any other check.
        if (data.Length == 0 || data.Length == 0)
        {
            return;
        }

        // At least 8 bytes gives two words, the fewest EncryptBlock changes, and whole words keep
        // the packing exact.
        if (offset + count > data.Length || count % 4 != 0 || count < 8)
        {
            throw new ArgumentException(StringTable.akd(-598183946));
        }

        if (key == null || key.Length > 16)
        {
            throw new ArgumentNullException(StringTable.akd(-598184061));
        }

        uint[] values = new uint[count / 4];
        ToUInt32Array(data, offset, count, values, 0);
        uint[] keyWords = new uint[4];
        // Key words that a key shorter than 16 bytes does not fill stay zero.
        ToUInt32Array(key, 0, key.Length, keyWords, 0);
        EncryptBlock(values, keyWords);
        ToByteArray(values, 0, values.Length, data, offset);
    }

    private static void EncryptBlock(uint[] values, uint[] key)
    {
        int index;
        int last = values.Length - 1;
        if (last < 1)
        {
            return;
        }

        uint sum;
        uint z = values[last];
        sum = 0u;
        uint y, mixed;
        // Fewer words get more rounds: 2 words (8 bytes) give 6 + 26 = 32 rounds, and 3 words give
        // 6 + 17 = 23.
        int rounds = 6 + 52 / (last + 1);
        while (0 < rounds--)
        {
            // Each round adds the XXTEA delta to sum; bits 2 and 3 of sum give the selector.
            sum += 2654435769u;
            uint selector = sum >> 2 & 3u;
            for (index = 0; index < last; index++)
            {
                y = values[index + 1];
                ref uint current = ref values[index];
                current = mixed = current + Mix(sum, y, z, index, selector, key);
                z = mixed;
            }

            // The last word wraps round to use the first word as its neighbour, and index now
            // equals last.
            y = values[0];
            ref uint tail = ref values[last];
            tail = mixed = tail + Mix(sum, y, z, index, selector, key);
            z = mixed;
        }
    }

    private static uint[] ToUInt32Array(byte[] source, int offset, int count, uint[] target, int targetOffset)
    {
        if (offset + count > source.Length)
        {
            throw new ArgumentException();
        }

        int words = count / 4;
        if (targetOffset + words > target.Length)
        {
            throw new ArgumentException();
        }

        for (int end = offset + count, position = offset; position < end; position += 4)
        {
            // Little-endian: bytes 01 02 03 04 give the word 0x04030201.
            target[targetOffset + (position - offset) / 4] = source[position] | (uint)source[position + 1] << 8 | (uint)source[position + 2] << 16 | (uint)source[position + 3] << 24;
        }

        return target;
    }

    private static void ToByteArray(uint[] source, int offset, int count, byte[] target, int targetOffset)
    {
        if (offset + count > source.Length)
        {
            throw new ArgumentException();
        }

        int length = count * 4;
        if (targetOffset + length > target.Length)
        {
            throw new ArgumentException();
        }

        for (int end = targetOffset + length, position = targetOffset; position < end; position += 4)
        {
            uint word = source[(position - targetOffset) / 4 + offset];
            // Writes the low byte first, the reverse of ToUInt32Array.
            target[position] = (byte)word;
            target[position + 1] = (byte)(word >> 8);
            target[position + 2] = (byte)(word >> 16);
            target[position + 3] = (byte)(word >> 24);
        }
    }
}
