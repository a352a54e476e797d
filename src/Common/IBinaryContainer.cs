/// <summary>
/// Marks the objects that carry key material to a cipher (a key buffer, or a key with its IV).
/// </summary>
internal interface IBinaryContainer
{
}
