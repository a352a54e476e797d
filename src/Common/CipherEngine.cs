using System.Security.Cryptography;

/// <summary>
/// An asymmetric (RSA) cipher engine: one block in, one block out.
/// </summary>
internal interface CipherEngine
{
    int GetInputBlockSize();

    int GetOutputBlockSize();

    int ProcessBlock(byte[] input, int inputOffset, int length, byte[] output, int outputOffset, RandomNumberGenerator random);
}
