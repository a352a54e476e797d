/// <summary>
/// A block cipher (or a mode over one) that works one block at a time.
/// </summary>
internal interface IBlockCipher
{
    string AlgorithmName { get; }

    bool IsPartialBlockOkay { get; }

    int GetBlockSize();

    void Initialize(bool encrypting, IBinaryContainer parameters);

    int TransformBlock(byte[] input, int inOff, byte[] output, int outOff);

    void Reset();
}
