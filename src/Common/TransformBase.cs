/// <summary>
/// Base of the buffered byte transforms: the algorithm's name, its block size, the final
/// output of what is still buffered, and a reset to the state after configuration.
/// </summary>
internal abstract class TransformBase
{
    public abstract string AlgorithmName { get; }

    public abstract int GetBlockSize();

    public abstract byte[] TransformFinal();

    public abstract void Reset();
}
