using System;

internal sealed class FramedDecoder : CipherBase {
    public FramedDecoder(byte[] b, long e) : base(b, e) {
    }

    /// <summary>
    /// Reads a length-prefixed encrypted frame from the stream and decrypts it into a new byte buffer.
    /// </summary>
    /// <param name="stream">Source Stream</param>
    /// <param name="options">Read options.</param>
    /// <returns>Resulting Buffer.</returns>
    public byte[] ReadFrame(ByteStreamBase stream, ReadOptions options) {
        byte[] lenbuf = new byte[4];
        Read(stream, lenbuf, 0, lenbuf.Length);
        // Decrypting only the four prefix bytes yields the plaintext length, which sizes the rest
        // of the frame.
        int pos = CipherBase.ReadInt32(Transform(lenbuf, false), 0);
        int dataLen = CipherBase.DecLenFromBlockLen(pos);
        var buf2 = new byte[dataLen];
        Read(stream, buf2, 4, dataLen - 4);
        // The still-encrypted prefix goes back in front so the whole frame is decrypted from its
        // start.
        Buffer.BlockCopy(lenbuf, 0, buf2, 0, 4);
        byte[] resbuf = Transform(buf2, false);
        var res = new byte[pos];
        // Skips the 4-byte length prefix and keeps exactly pos payload bytes.
        Buffer.BlockCopy(resbuf, 4, res, 0, pos);
        return res;
    }

    /// <summary>
    /// Decrypts a buffer and strips its length prefix.
    /// </summary>
    /// <param name="buf">Buffer Content</param>
    /// <returns>Decrypted data.</returns>
    public byte[] StripLengthPrefix(byte[] buf) {
        byte[] resbuf = Transform(buf, false);
        int pos = CipherBase.ReadInt32(resbuf, 0);
        var res = new byte[pos];
        Buffer.BlockCopy(resbuf, 4, res, 0, pos);
        return res;
    }

    /// <summary>
    /// Reads the requested data from the stream.
    /// </summary>
    /// <param name="stream">Source Stream</param>
    /// <param name="buffer">Buffer to read bytes into.</param>
    /// <param name="offset">Offset in the buffer.</param>
    /// <param name="count">Number of bytes to read, or null for the rest of the buffer.</param>
    private static void Read(ByteStreamBase stream, byte[] buffer, int offset, int? count) {
        int remaining = count ?? buffer.Length - offset;
        int r;
        // Stops when the stream returns 0, leaving any unread tail as zeros.
        while (remaining > 0 && (r = stream.Read(buffer, offset, remaining)) > 0) {
            offset += r;
            remaining -= r;
        }
    }
}
