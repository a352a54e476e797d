/// <summary>
/// The four 32-bit mixing keys of BlockTransform2, one for each 4-byte word of a 16-byte block.
/// </summary>
internal sealed class KeySchedule
{
    public readonly uint Key0;
    public readonly uint Key1;
    public readonly uint Key2;
    public readonly uint Key3;

    public KeySchedule(uint key0, uint key1, uint key2, uint key3)
    {
        this.Key0 = key0;
        this.Key1 = key1;
        this.Key2 = key2;
        this.Key3 = key3;
    }
}
