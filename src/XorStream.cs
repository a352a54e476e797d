/*
 * Wraps another stream and XORs each byte read or written with a mask built from a per-instance
 * key and the byte's position in the wrapped stream, so the same transform both encodes and
 * decodes. Reads and writes take the wrapped stream's Position at call time as the starting
 * offset, so data must be read back at the offsets where it was written for the masks to line up.
 * Length, seeking, flushing and position pass straight through to the wrapped stream.
 */
using System;
using System.IO;

/// <summary>
/// 数据读取写入流
/// </summary>
internal sealed class XorStream : ByteStreamBase
{
	private readonly int key;
	private readonly Stream stream;

	public XorStream(Stream stream, int key)
	{
		this.stream = stream;
		this.key = (key ^ -559030707);
	}

	public Stream GetStream()
	{
		return this.stream;
	}

	public override bool CanRead
	{
		get
		{
			return this.GetStream().CanRead;
		}
	}

	public override bool CanSeek
	{
		get
		{
			return this.GetStream().CanSeek;
		}
	}

	public override bool CanWrite
	{
		get
		{
			return this.GetStream().CanWrite;
		}
	}

	public override void Flush2()
	{
		this.GetStream().Flush();
	}

	public override long Length
	{
		get
		{
			return this.GetStream().Length;
		}
	}

	public override long Position
	{
		get
		{
			return this.GetStream().Position;
		}
		set
		{
			this.GetStream().Position = value;
		}
	}

	private byte Transform(byte value, uint position)
	{
		// Only the low 8 bits of key XOR position are used, so positions p and p + 256 get the
		// same mask, and truncating Position to uint never changes a mask.
		int mask = (int)((byte)((this.key ^ (int)position) & 255));
		return (byte)((int)(value ^ (byte)mask));
	}

	public override void Write(byte[] buffer, int offset, int count)
	{
		uint start = (uint)this.Position;
		// Encodes into a new buffer, leaving the caller's bytes unchanged.
		byte[] output = new byte[count];
		for (uint i = 0u; (ulong)i < (ulong)((long)count); i += 1u)
		{
			output[(int)i] = this.Transform(buffer[checked((int)((ulong)i + (ulong)((long)offset)))], start + i);
		}
		this.GetStream().Write(output, 0, count);
	}

	public override int Read(byte[] buffer, int offset, int count)
	{
		uint position = (uint)this.Position;
		int read = this.GetStream().Read(buffer, offset, count);
		int end = offset + read;
		// Decodes in place and covers only the bytes actually read.
		for (int i = offset; i < end; i++)
		{
			buffer[i] = this.Transform(buffer[i], position++);
		}
		return read;
	}

	public override long Seek2(long offset, int origin)
	{
		SeekOrigin seekOrigin;
		switch (origin)
		{
		case 0:
			seekOrigin = SeekOrigin.Begin;
			break;
		case 1:
			seekOrigin = SeekOrigin.Current;
			break;
		case 2:
			seekOrigin = SeekOrigin.End;
			break;
		default:
			// Only origins 0, 1 and 2 are accepted.
			throw new ArgumentException();
		}
		return this.GetStream().Seek(offset, seekOrigin);
	}

	public override void SetLength2(long value)
	{
		this.GetStream().SetLength(value);
	}
}
