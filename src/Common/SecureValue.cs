/// <summary>
/// Bytes kept out of plain managed memory, read and written one position at a time.
/// </summary>
internal interface SecureValue
{
    int Length { get; }

    SecureValue CreateNew();

    void ReadAt(int index, out byte value);

    void WriteAt(int index, ref byte value);

    void Clear();
}
