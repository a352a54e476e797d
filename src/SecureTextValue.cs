/*
 * Stores a byte sequence inside a SecureString, one char per byte shifted up by one. ReadAt
 * decodes a single byte from a temporary unmanaged copy, and WriteAt overwrites an existing byte
 * or grows the sequence.
 */
using System;

/// <summary>
/// 按二进制安全方式保存字符串
/// </summary>
internal sealed class SecureTextValue : SecureValue, IDisposable
{
	private System.Security.SecureString buffer = new System.Security.SecureString();

	public SecureTextValue()
	{
	}

	public int Length
	{
		get
		{
			return this.buffer.Length;
		}
	}

	public SecureValue CreateNew()
	{
		return new SecureTextValue();
	}

	public void ReadAt(int index, out byte value)
	{
		if (index < 0 || index >= this.Length)
		{
			throw new ArgumentOutOfRangeException();
		}
		IntPtr pointer = IntPtr.Zero;
		char ch = '\0';
		try
		{
			// Each UTF-16 char takes two bytes, hence the offset of index * 2, and the copy is
			// zeroed and freed in finally even if reading fails.
			pointer = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(this.buffer);
			ch = (char)System.Runtime.InteropServices.Marshal.ReadInt16(pointer, index * 2);
			value = SecureTextValue.Decode(ch, index);
		}
		finally
		{
			BufferHelper.LoadCounter(ref ch);
			if (pointer != IntPtr.Zero)
			{
				System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(pointer);
			}
		}
	}

	public void WriteAt(int index, ref byte value)
	{
		if (index < this.buffer.Length)
		{
			this.buffer.SetAt(index, SecureTextValue.Encode(value, index));
			return;
		}
		// Writing past the end pads with encoded zeros. Starting from length 2, WriteAt(4, 7)
		// appends chars 1, 1 and 8.
		for (int position = this.buffer.Length; position <= index; position++)
		{
			this.buffer.AppendChar(position == index ? SecureTextValue.Encode(value, position) : SecureTextValue.Encode((byte)0, position));
		}
	}

	private static char Encode(byte value, int index)
	{
		// Byte 0 becomes char 1 and 255 becomes char 256, and Decode subtracts the one back.
		return (char)(int)(value + 1);
	}

	private static byte Decode(char value, int index)
	{
		return unchecked((byte)(checked((int)value - 1)));
	}

	public void Clear()
	{
		this.buffer.Clear();
	}

	public void Dispose()
	{
		this.buffer.Dispose();
		this.buffer = null;
	}
}
