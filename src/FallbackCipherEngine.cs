/*
 * Runs cipher blocks through a native engine when one can be created, and switches to a managed
 * engine for good after the first exception from it. The engine is built on the first
 * ProcessBlock, under a lock. It is kept in a holder that is replaced whole, so its engine and its
 * fallback flag are read together. Block sizes come from the key's bit length at construction.
 */
using System;
using System.Security.Cryptography;

internal sealed class FallbackCipherEngine : CipherEngine, IDisposable
{
	/// <summary>
	/// Holds one engine and whether an exception from it may still trigger the switch to the
	/// managed engine.
	/// </summary>
	private sealed class EngineHolder
	{
		public bool allowFallback;

		public CipherEngine engine;
	}

	private readonly KeyPair key;

	private readonly bool forEncryption;

	private readonly bool managedOnly;

	private readonly int inputBlockSize;

	private readonly int outputBlockSize;

	private EngineHolder holder;

	private bool initialized;

	private readonly object syncRoot = new object();

	public FallbackCipherEngine(bool forEncryption, KeyPair key, bool managedOnly = false)
	{
		this.forEncryption = forEncryption;
		this.key = key;
		this.managedOnly = managedOnly;
		int bitLength = key.GetFirst().GetBitLength();
		inputBlockSize = ComputeInputBlockSize(bitLength, forEncryption);
		outputBlockSize = ComputeOutputBlockSize(bitLength, forEncryption);
	}

	public bool IsForEncryption()
	{
		return forEncryption;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int GetInputBlockSize()
	{
		return inputBlockSize;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int GetOutputBlockSize()
	{
		return outputBlockSize;
	}

	/// <summary>
	/// For a 2048-bit key, encrypting reads (2048 - 1) / 8 = 255 bytes and ComputeOutputBlockSize
	/// gives (2048 + 7) / 8 = 256; decrypting swaps the two sizes.
	/// </summary>
	private static int ComputeInputBlockSize(int bitLength, bool encrypting)
	{
		if (!encrypting)
		{
			return (bitLength + 7) / 8;
		}
		return (bitLength - 1) / 8;
	}

	private static int ComputeOutputBlockSize(int bitLength, bool encrypting)
	{
		if (!encrypting)
		{
			return (bitLength - 1) / 8;
		}
		return (bitLength + 7) / 8;
	}

	public int ProcessBlock(byte[] input, int inputOffset, int length, byte[] output, int outputOffset, RandomNumberGenerator random)
	{
		EnsureEngine();
		// The holder is read once, so the catch filter tests the flag of the holder whose engine
		// threw, even if another thread swaps the holder in the meantime.
		EngineHolder current = holder;
		try
		{
			return current.engine.ProcessBlock(input, inputOffset, length, output, outputOffset, random);
		}
		catch when (current.allowFallback)
		{
			SwitchToManagedEngine();
			// The managed holder has fallback off, so an exception from this retry reaches the
			// caller.
			current = holder;
			return current.engine.ProcessBlock(input, inputOffset, length, output, outputOffset, random);
		}
	}

	private void SwitchToManagedEngine()
	{
		lock (syncRoot)
		{
			EngineHolder current = holder;
			// A racing thread may already have switched; in that case its managed engine is kept
			// and no second one is built.
			if (!current.allowFallback)
			{
				return;
			}
			try
			{
				if (current.engine is IDisposable disposable)
				{
					disposable.Dispose();
				}
			}
			catch
			{
			}
			CipherEngine engine = CreateManagedEngine(forEncryption, key);
			if (engine == null)
			{
				throw new InvalidOperationException();
			}
			holder = new EngineHolder
			{
				allowFallback = false,
				engine = engine
			};
		}
	}

	private void EnsureEngine()
	{
		if (initialized)
		{
			return;
		}
		lock (syncRoot)
		{
			// Checked again under the lock so that first calls racing past the outer check build
			// only one engine.
			if (initialized)
			{
				return;
			}
			CipherEngine engine = null;
			if (!managedOnly)
			{
				engine = CreateNativeEngine(forEncryption, key);
			}
			if (engine != null)
			{
				holder = new EngineHolder
				{
					allowFallback = true,
					engine = engine
				};
			}
			else
			{
				engine = CreateManagedEngine(forEncryption, key);
				if (engine == null)
				{
					throw new InvalidOperationException();
				}
				holder = new EngineHolder
				{
					allowFallback = false,
					engine = engine
				};
			}
			initialized = true;
		}
	}

	protected CipherEngine CreateManagedEngine(bool encrypting, KeyPair keyPair)
	{
		return new ManagedCipherEngine(encrypting, keyPair);
	}

	protected CipherEngine CreateNativeEngine(bool encrypting, KeyPair keyPair)
	{
		return NativeCipherEngine.TryCreate(encrypting, keyPair);
	}

	public void Dispose()
	{
		if (holder?.engine is IDisposable disposable)
		{
			disposable.Dispose();
			holder = null;
		}
	}
}
