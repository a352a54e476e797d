/*
 * Turns a value into bytes and encrypts them block by block. Encrypt converts both the data and
 * the key to big-endian bytes. EncryptBytes pads the data to whole cipher input blocks, using
 * filler from KeyDerivation when the length is not a multiple of the block size, and runs the
 * padded buffer through TeaCipher.Encrypt with the key. It then encrypts each block with the
 * PaddedBlockCipher into slots of its output block size, using the supplied random source.
 */
using System;

internal static class CryptoHelper
{
    public static byte[] Encrypt(object data, ulong key, PaddedBlockCipher cipher, System.Security.Cryptography.RandomNumberGenerator random)
    {
        return CryptoHelper.EncryptBytes(CryptoHelper.ToByteArray(data), CryptoHelper.ToBytes(key), cipher, random);
    }

    public static byte[] EncryptBytes(byte[] data, byte[] key, PaddedBlockCipher cipher, System.Security.Cryptography.RandomNumberGenerator random)
    {
        int blockSize;
        byte[] padded;

        int dataLength = data.Length;
        // Empty data is rejected with ArgumentException.
        if (dataLength == 0)
        {
            throw new ArgumentException();
        }
        blockSize = cipher.GetInputBlockSize();
        int remainder = dataLength % blockSize;
        // blockCount rounds up; e.g. 20 bytes with a block size of 8 give remainder 4 and 3
        // blocks.
        int blockCount = (dataLength + (blockSize - 1)) / blockSize;
        if (remainder == 0)
        {
            padded = new byte[dataLength];
            System.Buffer.BlockCopy(data, 0, padded, 0, dataLength);
        }
        else
        {
            // The iteration count given to KeyDerivation is 200 for a remainder under 8 and 1
            // otherwise.
            int iterations = CryptoHelper.GetIterationCount(remainder);
            byte[] filler = new KeyDerivation(data, key, iterations).GetBytes(blockSize);
            if (blockCount == 1)
            {
                padded = filler;
            }
            else
            {
                // With several blocks the filler occupies only the last block, and the data copied
                // next overwrites its front; e.g. 20 data bytes in 24 leave filler in bytes 20 to
                // 23. With one block the filler array itself is used and overwritten.
                padded = new byte[blockSize * blockCount];
                System.Buffer.BlockCopy(filler, 0, padded, blockSize * (blockCount - 1), blockSize);
            }
            System.Buffer.BlockCopy(data, 0, padded, 0, data.Length);
        }
        // The length is rounded down to a multiple of four, so a 30-byte buffer would be passed as
        // 28.
        TeaCipher.Encrypt(padded, 0, padded.Length / 4 * 4, key);
        byte[] result = new byte[cipher.GetOutputBlockSize() * blockCount];
        for (int index = 0; index < blockCount; ++index)
        {
            // Each input block at blockSize * index goes to its own output slot at
            // GetOutputBlockSize() * index.
            cipher.EncryptBlock(padded, blockSize * index, blockSize, result, cipher.GetOutputBlockSize() * index, random);
        }
        return result;
    }

    private static int GetIterationCount(int remainder)
    {
        if (remainder < 8)
        {
            return 200;
        }
        return 1;
    }

    public static byte[] ToByteArray(object value)
    {
        // Null, or a type not listed such as short or string, falls to the default case and throws
        // InvalidOperationException, since type patterns never match null.
        switch (value)
        {
            case sbyte signedByte:
                return new byte[1]{ (byte) signedByte };
            case byte unsignedByte:
                return new byte[1]{ unsignedByte };
            case int intValue:
                return CryptoHelper.ToBytes(intValue);
            case uint uintValue:
                return CryptoHelper.ToBytes(uintValue);
            case long longValue:
                return CryptoHelper.ToBytes(longValue);
            case ulong ulongValue:
                return CryptoHelper.ToBytes(ulongValue);
            // The array is returned as is, not copied; EncryptBytes copies it before padding, so
            // the caller's data is not changed there.
            case byte[] bytes:
                return bytes;
            // Any other array is flattened by converting each element recursively and
            // concatenating the results; e.g. int[]{1, 2} gives 00 00 00 01 00 00 00 02.
            case Array array:
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                foreach (object item in array)
                {
                    byte[] itemBytes = CryptoHelper.ToByteArray(item);
                    memoryStream.Write(itemBytes, 0, itemBytes.Length);
                }
                return memoryStream.ToArray();
            default:
                throw new System.InvalidOperationException();
        }
    }

    /// <summary>
    /// Most significant byte first; e.g. 0x01020304 gives 01 02 03 04, and -1 gives FF FF FF FF.
    /// </summary>
    private static byte[] ToBytes(int value)
    {
        byte[] bytes = new byte[4];
        bytes[3] = (byte)value;
        bytes[2] = (byte)(value >> 8);
        bytes[1] = (byte)(value >> 16);
        bytes[0] = (byte)(value >> 24);
        return bytes;
    }

    private static byte[] ToBytes(uint value)
    {
        byte[] bytes = new byte[4];
        bytes[3] = (byte)value;
        bytes[2] = (byte)(value >> 8);
        bytes[1] = (byte)(value >> 16);
        bytes[0] = (byte)(value >> 24);
        return bytes;
    }

    private static byte[] ToBytes(long value)
    {
        byte[] bytes = new byte[8];
        bytes[7] = (byte)value;
        bytes[6] = (byte)(value >> 8);
        bytes[5] = (byte)(value >> 16);
        bytes[4] = (byte)(value >> 24);
        bytes[3] = (byte)(value >> 32);
        bytes[2] = (byte)(value >> 40);
        bytes[1] = (byte)(value >> 48);
        bytes[0] = (byte)(value >> 56);
        return bytes;
    }

    /// <summary>
    /// Encrypt uses this form for the key, in the same big-endian order; e.g. 1 gives seven zero
    /// bytes, then 01.
    /// </summary>
    private static byte[] ToBytes(ulong value)
    {
        byte[] bytes = new byte[8];
        bytes[7] = (byte)value;
        bytes[6] = (byte)(value >> 8);
        bytes[5] = (byte)(value >> 16);
        bytes[4] = (byte)(value >> 24);
        bytes[3] = (byte)(value >> 32);
        bytes[2] = (byte)(value >> 40);
        bytes[1] = (byte)(value >> 48);
        bytes[0] = (byte)(value >> 56);
        return bytes;
    }
}
