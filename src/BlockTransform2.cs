/*
 * Scrambles primitive arrays in fixed-size groups, using a permutation from a key chain and
 * per-word mixing from a key schedule. TransformBytes works through the input in three stages:
 * 16-byte blocks, then 4-byte groups, then a tail of up to 3 bytes. In each block it first
 * permutes the bytes and then mixes them. TransformArray runs the same three stages in the
 * opposite order: it mixes first, then scatters the bytes through the same key-chain positions
 * into a typed result. Each call requests the key chain at most once and zeroes it before
 * returning. FlipEndian swaps the byte order of each element on big-endian hosts when the caller
 * asks for little-endian output.
 */
using System;

internal static class BlockTransform2 {
    /// <summary>
    /// Returns a new byte array as long as the input's byte size, so an int[5] yields 20 bytes; the
    /// input array is not modified.
    /// </summary>
    public static byte[] TransformBytes(Array inputBuffer, KeySchedule keySchedule, Func<byte[]> keysChainFactory) {
        if (inputBuffer == null) return  null;
        if (inputBuffer.Length == 0) return new byte[0];

        // Buffer.ByteLength counts bytes rather than elements and throws for arrays of
        // non-primitive element type.
        int len = Buffer.ByteLength(inputBuffer);
        var result = new byte[len];
        byte[] src = null;
        // A non-byte input is copied one group at a time into the small src staging array so that
        // it can be indexed bytewise; a byte[] input is indexed in place at the running offset
        // instead.
        if (!(inputBuffer is byte[] bytes)) {
            src = new byte[Math.Min(len, 16)];
            bytes = src;
        }

        int offset = 0;
        byte[] allKeys = null;
        // For a 23-byte input this gives 1 block of 16; the 4-byte stage then handles 1 group, and
        // 3 tail bytes remain.
        int blockCount = len / 16;
        if (blockCount > 0) {
            allKeys = keysChainFactory();
            for (int b = 0; b < blockCount; b++) {
                int inOffs = 0;
                if (ReferenceEquals(bytes, inputBuffer)) {
                    inOffs = offset;
                } else {
                    Buffer.BlockCopy(inputBuffer, offset, src, 0, 16);
                }
                int o = offset;
                // Gathers output byte n from input byte allKeys[n] of the same block, so entries 0
                // to 15 must lie in 0..15; anything larger reads from the next block or overruns
                // the staging array.
                result[o++] = bytes[inOffs + allKeys[0]];
                result[o++] = bytes[inOffs + allKeys[1]];
                result[o++] = bytes[inOffs + allKeys[2]];
                result[o++] = bytes[inOffs + allKeys[3]];
                result[o++] = bytes[inOffs + allKeys[4]];
                result[o++] = bytes[inOffs + allKeys[5]];
                result[o++] = bytes[inOffs + allKeys[6]];
                result[o++] = bytes[inOffs + allKeys[7]];
                result[o++] = bytes[inOffs + allKeys[8]];
                result[o++] = bytes[inOffs + allKeys[9]];
                result[o++] = bytes[inOffs + allKeys[10]];
                result[o++] = bytes[inOffs + allKeys[11]];
                result[o++] = bytes[inOffs + allKeys[12]];
                result[o++] = bytes[inOffs + allKeys[13]];
                result[o++] = bytes[inOffs + allKeys[14]];
                result[o++] = bytes[inOffs + allKeys[15]];
                // Mixing runs on the already permuted bytes in result, one 4-byte word per
                // schedule key.
                BlockMixer.Linear(result, offset, keySchedule.Key0);
                BlockMixer.Linear(result, offset + 4, keySchedule.Key1);
                BlockMixer.Linear(result, offset + 8, keySchedule.Key2);
                BlockMixer.Linear(result, offset + 12, keySchedule.Key3);
                offset += 16;
            }
        }
        if (offset < len) {
            // After the full blocks, up to three leftover 4-byte groups are each permuted with
            // chain entries 16 to 19, which must lie in 0..3, and then mixed with Key0 only.
            blockCount = (len - offset) / 4;
            if (blockCount > 0) {
                // The chain is requested here only when the input was shorter than 16 bytes, so no
                // block loop ran.
                if (allKeys is null) {
                    allKeys = keysChainFactory();
                }
                for (int b = 0; b < blockCount; b++) {
                    int inOffs = 0;
                    if (ReferenceEquals(bytes, inputBuffer)) {
                        inOffs = offset;
                    } else {
                        Buffer.BlockCopy(inputBuffer, offset, src, 0, 4);
                    }
                    int o = offset;
                    result[o++] = bytes[inOffs + allKeys[16]];
                    result[o++] = bytes[inOffs + allKeys[17]];
                    result[o++] = bytes[inOffs + allKeys[18]];
                    result[o++] = bytes[inOffs + allKeys[19]];
                    BlockMixer.Linear(result, offset, keySchedule.Key0);
                    offset += 4;
                }
            }
        }

        // The final 0 to 3 bytes are copied without permutation and passed only through
        // BlockMixer.Final.
        int remaining = len - offset;
        if (remaining > 0) {
            Buffer.BlockCopy(inputBuffer, offset, result, offset, remaining);
            BlockMixer.Final(result, offset, keySchedule.Key0);
        }

        // Zeroes the key chain and the staging copy of the input before returning.
        if (allKeys != null) {
            Array.Clear(allKeys, 0, allKeys.Length);
        }
        if (src != null) {
            Array.Clear(src, 0, src.Length);
        }
        return result;
    }

    /// <summary>
    /// Transforms a byte array into an array of a primitive type.
    /// </summary>
    /// <typeparam name="T">Type of result elements, must be a primitive type.</typeparam>
    /// <param name="b">input bytes.</param>
    /// <param name="offset">offset of the first input byte.</param>
    /// <param name="keySchedule">key schedule used for mixing.</param>
    /// <param name="keysChainFactory">Factory to create the required keys chain.</param>
    /// <param name="toLittleEndian">whether to convert result to little endian.</param>
    /// <returns>Transformed data as an array of the requested type.</returns>
    public static T[] TransformArray<T>(byte[] b, int offset, KeySchedule keySchedule, Func<byte[]> keysChainFactory, bool toLittleEndian) {
        if (b == null) return null;

        // Bytes are taken from offset up to the end of b; an offset at or past the end yields an
        // empty array.
        int byteCount = b.Length - offset;
        if (byteCount <= 0) return new T[0];

        int blockLen = ElementInfo<T>.Size;
        // Rounds up to whole elements. For example, 10 bytes with a 4-byte T give 3 elements, and
        // the last 2 bytes of the third element stay zero.
        T[] result = new T[(byteCount + blockLen - 1) / blockLen];

        int inOffs = 0;
        // src holds one group of input while it is mixed in place, so b itself is never modified.
        var src = new byte[Math.Min(byteCount, 16)];
        byte[] buf = null;
        byte[] scratch = null;
        // When T is byte, the scatter writes straight into result at inOffs; for other types it
        // writes into a scratch array at position 0, which is then block-copied into result.
        if (result is byte[]) {
            buf = result as byte[];
        } else {
            scratch = new byte[src.Length];
            buf = scratch;
        }
        byte[] allKeys = null;
        int blockCount = (byteCount - inOffs) / 16;
        if (blockCount > 0) {
            allKeys = keysChainFactory();
            for (int b2 = 0; b2 < blockCount; b2++) {
                // The reverse order of TransformBytes applies here: copy, mix the four words with
                // Key0 to Key3, then scatter.
                Array.Copy(b, inOffs + offset, src, 0, 16);
                BlockMixer.Linear(src, 0, keySchedule.Key0);
                BlockMixer.Linear(src, 4, keySchedule.Key1);
                BlockMixer.Linear(src, 8, keySchedule.Key2);
                BlockMixer.Linear(src, 12, keySchedule.Key3);
                int k = 0;
                int i = 0;
                if (ReferenceEquals(buf, result)) {
                    i = inOffs;
                }
                // Scatters mixed byte k to position allKeys[k], so the chain entries must form a
                // permutation of 0..15 or some output bytes are never written.
                buf[i + allKeys[0]] = src[k++];
                buf[i + allKeys[1]] = src[k++];
                buf[i + allKeys[2]] = src[k++];
                buf[i + allKeys[3]] = src[k++];
                buf[i + allKeys[4]] = src[k++];
                buf[i + allKeys[5]] = src[k++];
                buf[i + allKeys[6]] = src[k++];
                buf[i + allKeys[7]] = src[k++];
                buf[i + allKeys[8]] = src[k++];
                buf[i + allKeys[9]] = src[k++];
                buf[i + allKeys[10]] = src[k++];
                buf[i + allKeys[11]] = src[k++];
                buf[i + allKeys[12]] = src[k++];
                buf[i + allKeys[13]] = src[k++];
                buf[i + allKeys[14]] = src[k++];
                buf[i + allKeys[15]] = src[k++];
                if (!ReferenceEquals(buf, result)) {
                    Buffer.BlockCopy(buf, 0, result, inOffs, 16);
                }
                inOffs += 16;
            }
        }

        // Leftover 4-byte groups use chain entries 16 to 19 and Key0, matching the second stage of
        // TransformBytes.
        blockCount = (byteCount - inOffs) / 4;
        if (blockCount > 0) {
            if (allKeys is null) {
                allKeys = keysChainFactory();
            }
            for (int b3 = 0; b3 < blockCount; b3++) {
                Array.Copy(b, inOffs + offset, src, 0, 4);
                BlockMixer.Linear(src, 0, keySchedule.Key0);
                int k = 0;
                int i = 0;
                if (ReferenceEquals(buf, result)) {
                    i = inOffs;
                }
                buf[i + allKeys[16]] = src[k++];
                buf[i + allKeys[17]] = src[k++];
                buf[i + allKeys[18]] = src[k++];
                buf[i + allKeys[19]] = src[k++];
                if (!ReferenceEquals(buf, result)) {
                    Buffer.BlockCopy(buf, 0, result, inOffs, 4);
                }
                inOffs += 4;
            }
        }
        int remaining = byteCount - inOffs;
        if (remaining > 0) {
            // The 0 to 3 tail bytes are unpermuted; they pass through Final and land at the same
            // byte position in result.
            Array.Copy(b, inOffs + offset, src, 0, remaining);
            BlockMixer.Final(src, 0, keySchedule.Key0);
            Buffer.BlockCopy(src, 0, result, inOffs, remaining);
        }

        if (allKeys != null) {
            Array.Clear(allKeys, 0, allKeys.Length);
        }
        Array.Clear(src, 0, src.Length);
        if (scratch != null) {
            Array.Clear(scratch, 0, scratch.Length);
        }
        // Byte order is swapped only when little-endian output is requested, the host is
        // big-endian, and elements are wider than one byte.
        if (toLittleEndian && !BitConverter.IsLittleEndian && result.Length > 0 && blockLen != 1) {
            FlipEndian(result);
        }
        return result;
    }

    /// <summary>
    /// Reverses the bytes of each element in place, using two temporary element-sized buffers that
    /// are zeroed afterwards.
    /// </summary>
    static void FlipEndian<T>(T[] array) {
        int elemSize = ElementInfo<T>.Size;
        if (elemSize == 1) {
            return;
        }
        byte[] padding1 = new byte[elemSize];
        byte[] padding2 = new byte[elemSize];
        for (int i = 0; i < array.Length; i++) {
            Buffer.BlockCopy(array, i * elemSize, padding1, 0, elemSize);
            // For float and double, when the respective layout flag is false, the element is
            // rebuilt through EndianConverter from its raw bytes instead of by plain reversal.
            if (typeof(T) == typeof(float) && !PlatformFlags.SingleLayoutMatches) {
                array[i] = (T)(object)EndianConverter.ReadSingle(padding1, 0);
            } else if (typeof(T) == typeof(double) && !DoubleBitLayoutCheck.DoubleLayoutMatches) {
                array[i] = (T)(object)EndianConverter.ReadDouble(padding1, 0);
            } else {
                for (int j = 0; j < elemSize; j++) {
                    padding2[elemSize - j - 1] = padding1[j];
                }
                Buffer.BlockCopy(padding2, 0, array, i * elemSize, elemSize);
            }
        }
        Array.Clear(padding1, 0, padding1.Length);
        Array.Clear(padding2, 0, padding2.Length);
    }

}
