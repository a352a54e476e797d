using System;

/// <summary>
/// PKCS#7 padding: every padding byte holds the number of padding bytes (1 to the block size).
/// </summary>
internal sealed class Pkcs7Padding : IPadding
{
    public int AddPadding(byte[] input, int inOff)
    {
        byte code = (byte)(input.Length - inOff);
        while (inOff < input.Length)
        {
            input[inOff] = code;
            inOff++;
        }
        return code;
    }

    public int PadCount(byte[] input)
    {
        int count = input[input.Length - 1];
        if (count < 1 || count > input.Length)
        {
            throw new ArgumentException("Pad block corrupted.");
        }
        for (int i = input.Length - count; i < input.Length; i++)
        {
            if (input[i] != count)
            {
                throw new ArgumentException("Pad block corrupted.");
            }
        }
        return count;
    }
}
