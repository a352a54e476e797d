/// <summary>
/// The padding of a SymmetricCipher's last block.
/// </summary>
internal enum PaddingChoice
{
    None,
    Pkcs7
}
