/// <summary>A byte payload as CryptoHelpers hands it on in a WeakPair: the bytes, whether the holder owns them and whether they may be changed.</summary>
public sealed class Holder
{
    public byte[] Data;

    public bool OwnsData;

    public bool IsReadOnly;
}
