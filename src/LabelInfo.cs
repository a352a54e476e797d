/// <summary>
/// Derives from ObjectBase and holds only a private text string.
/// </summary>
internal sealed class LabelInfo : ObjectBase
{
	private string text;
}
