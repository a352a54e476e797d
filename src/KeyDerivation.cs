/*
 * Derives key bytes from a password and salt in the PBKDF2 pattern, with HmacCore keyed by the
 * password as the pseudo-random function. Each GetBytes call rekeys and restarts at block 1, so
 * repeated calls with the same count return the same bytes.
 */
using System;
using System.Security.Cryptography;

internal sealed class KeyDerivation : DeriveBytes
{
	private byte[] password;

	private byte[] salt;

	private int iterations;

	private readonly byte[] block;

	private readonly HmacCore hmac = new HmacCore();

	public KeyDerivation(byte[] password, byte[] salt, int iterations)
	{
		if (password == null)
		{
			throw new ArgumentNullException(StringTable.Get(-598184130));
		}
		if (salt == null)
		{
			throw new ArgumentNullException(StringTable.Get(-598183989));
		}
		if (iterations < 1)
		{
			throw new ArgumentException(StringTable.Get(-598183996));
		}
		// Inputs are cloned so later changes to the caller's arrays don't alter the derivation.
		this.password = (byte[])password.Clone();
		this.salt = (byte[])salt.Clone();
		this.iterations = iterations;
		this.block = new byte[this.hmac.GetHashSize()];
	}

	private void DeriveBlock(byte[] salt, int iterations, byte[] counter, byte[] output, int offset)
	{
		if (salt != null)
		{
			this.hmac.Update(salt, 0, salt.Length);
		}
		this.hmac.Update(counter, 0, counter.Length);
		this.hmac.Finish(this.block, 0);
		Buffer.BlockCopy(this.block, 0, output, offset, this.block.Length);
		// Each further round hashes the previous round's output and XORs it into the block, so an
		// iterations value of 1 means a single HMAC.
		for (int i = 1; i < iterations; i++)
		{
			this.hmac.Update(this.block, 0, this.block.Length);
			this.hmac.Finish(this.block, 0);
			for (int j = 0; j < this.block.Length; j++)
			{
				output[offset + j] ^= this.block[j];
			}
		}
	}

	/// <summary>Returns the pseudo-random key for this object.</summary>
	/// <returns>A byte array filled with pseudo-random key bytes.</returns>
	public override byte[] GetBytes(int count)
	{
		byte[] result;
		int hashSize = this.hmac.GetHashSize();
		// Rounds up. With a 32-byte hash and a count of 40, blockCount is 2, result holds 64
		// bytes, and it is then trimmed to 40.
		int blockCount = (count + hashSize - 1) / hashSize;
		byte[] counter = new byte[4];
		result = new byte[blockCount * hashSize];
		int offset = 0;
		this.hmac.Initialize(this.password);
		for (int blockIndex = 1; blockIndex <= blockCount; blockIndex++)
		{
			// Increments the 4-byte big-endian counter, carrying into higher bytes on wrap, so
			// blocks are numbered 1, 2, 3 and so on.
			int index = 3;
			while (++counter[index] == 0)
			{
				index--;
			}
			this.DeriveBlock(this.salt, this.iterations, counter, result, offset);
			offset += hashSize;
		}
		if (count < result.Length)
		{
			byte[] trimmed = new byte[count];
			Buffer.BlockCopy(result, 0, trimmed, 0, count);
			result = trimmed;
		}
		return result;
	}

	/// <summary>Always throws <see cref="T:System.NotSupportedException" />.</summary>
	/// <exception cref="T:System.NotSupportedException">The method is not supported.</exception>
	public override void Reset()
	{
		throw new NotSupportedException();
	}
}
