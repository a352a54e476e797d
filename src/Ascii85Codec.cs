/*
 * Decodes Ascii85 text to bytes. Characters are read as base-85 digits, five to a 32-bit group,
 * and WriteTuple writes each group most significant byte first. A 'z' at a group boundary gives
 * four zero bytes, and a short final group is padded so that only the bytes it really carries are
 * written.
 */
using System;
using System.IO;

internal static class Ascii85Codec
{
    /// <summary>
    /// Place values 85^4 down to 1, indexed by a digit's position in the current group.
    /// </summary>
    private static readonly uint[] powers = new uint[] { 52200625u, 614125u, 7225u, 85u, 1u };

    public static byte[] Decode(string text)
    {
        if (text == null)
        {
            throw new Exception();
        }
        using (MemoryStream stream = new MemoryStream(text.Length * 4 / 5))
        {
            int count = 0;
            uint tuple = 0u;
            foreach (char c in text)
            {
                // 'z' is accepted only at the start of a group, where tuple is still zero, so four
                // zero bytes come out. Anywhere else it fails the range check below.
                if (c == 'z' && count == 0)
                {
                    WriteTuple(stream, tuple, 0);
                }
                else
                {
                    // Whitespace is below '!' and is rejected like any other character outside the
                    // digit range.
                    if (c < '!' || c > 'u')
                    {
                        throw new Exception();
                    }
                    // The digit is c - 33, from 0 to 84. Checked arithmetic throws
                    // OverflowException when a five-digit group exceeds uint.MaxValue.
                    tuple = checked(tuple + (uint)((long)powers[count] * (c - 33)));
                    count++;
                    if (count == 5)
                    {
                        WriteTuple(stream, tuple, 0);
                        count = 0;
                        tuple = 0u;
                    }
                }
            }
            // A single leftover character cannot encode even one byte, so it is rejected.
            if (count == 1)
            {
                throw new Exception();
            }
            // Missing digits are filled with 84 and only count - 1 bytes are kept. For example,
            // three leftover characters give skip 2, so two bytes are written.
            if (count > 1)
            {
                for (int i = count; i < 5; i++)
                {
                    tuple = checked(tuple + 84u * powers[i]);
                }
                WriteTuple(stream, tuple, 5 - count);
            }
            return stream.ToArray();
        }
    }

    /// <summary>
    /// Writes the group big-endian and drops skip low-order bytes: skip 0 writes four bytes, 1
    /// writes three, 2 writes two and 3 writes one.
    /// </summary>
    private static void WriteTuple(Stream stream, uint tuple, int skip)
    {
        stream.WriteByte((byte)(tuple >> 24));
        if (skip == 3)
        {
            return;
        }
        stream.WriteByte((byte)(tuple >> 16));
        if (skip == 2)
        {
            return;
        }
        stream.WriteByte((byte)(tuple >> 8));
        if (skip == 1)
        {
            return;
        }
        stream.WriteByte((byte)tuple);
    }
}
