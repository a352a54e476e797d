/*
 * Computes HMAC over a HashAlgorithm digest. Initialize prepares the keyed inner and outer states,
 * Update feeds message bytes, and Finish writes the tag and rewinds to the keyed inner state, so
 * one key can tag several messages. Initialize must run before the first Update.
 */
using System;

internal sealed class HmacCore
{
	private readonly HashAlgorithm digest = new HashAlgorithm();

	private readonly int digestSize;

	private readonly int blockSize;

	private HashAlgorithm innerState;

	private HashAlgorithm outerState;

	private readonly byte[] inputPad;

	private readonly byte[] outputBuffer;

	public HmacCore()
	{
		this.digestSize = this.digest.GetDigestSize();
		this.blockSize = this.digest.GetByteLength();
		this.inputPad = new byte[this.blockSize];
		// The first blockSize bytes hold the outer-padded key, and Finish writes the inner hash
		// into the tail.
		this.outputBuffer = new byte[this.blockSize + this.digestSize];
	}

	public void Initialize(byte[] key)
	{
		this.digest.Reset();
		int length = key.Length;
		// A key longer than one block is hashed first and its digest used as the key, then
		// zero-padded to the block size.
		if (length > this.blockSize)
		{
			this.digest.BlockUpdate(key, 0, length);
			this.digest.DoFinal(this.inputPad, 0);
			length = this.digestSize;
		}
		else
		{
			Array.Copy(key, 0, this.inputPad, 0, length);
		}
		Array.Clear(this.inputPad, length, this.blockSize - length);
		Array.Copy(this.inputPad, 0, this.outputBuffer, 0, this.blockSize);
		// 54 and 92 are the standard HMAC inner and outer pad bytes, 0x36 and 0x5C.
		HmacCore.XorPad(this.inputPad, this.blockSize, 54);
		HmacCore.XorPad(this.outputBuffer, this.blockSize, 92);
		this.outerState = this.digest.Copy();
		this.outerState.BlockUpdate(this.outputBuffer, 0, this.blockSize);
		this.digest.BlockUpdate(this.inputPad, 0, this.inputPad.Length);
		this.innerState = this.digest.Copy();
	}

	public int GetHashSize()
	{
		return this.digestSize;
	}

	public void Update(byte[] input, int offset, int length)
	{
		this.digest.BlockUpdate(input, offset, length);
	}

	public int Finish(byte[] output, int offset)
	{
		this.digest.DoFinal(this.outputBuffer, this.blockSize);
		this.digest.Restore(this.outerState);
		this.digest.BlockUpdate(this.outputBuffer, this.blockSize, this.digest.GetDigestSize());
		int result = this.digest.DoFinal(output, offset);
		Array.Clear(this.outputBuffer, this.blockSize, this.digestSize);
		this.digest.Restore(this.innerState);
		return result;
	}

	private static void XorPad(byte[] pad, int length, byte value)
	{
		for (int i = 0; i < length; i++)
		{
			pad[i] ^= value;
		}
	}
}
