/// <summary>
/// Block padding: fills the rest of a last block, and counts the padding bytes of a decrypted one.
/// </summary>
internal interface IPadding
{
    int AddPadding(byte[] input, int inOff);

    int PadCount(byte[] input);
}
