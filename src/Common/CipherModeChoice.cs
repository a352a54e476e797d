/// <summary>
/// The chaining mode of a SymmetricCipher.
/// </summary>
internal enum CipherModeChoice
{
    Cbc
}
