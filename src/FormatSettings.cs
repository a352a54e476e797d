/// <summary>
/// Holds two integers, date and font, through get and set pairs, and reports 1 from GetKind.
/// </summary>
internal sealed class FormatSettings : ObjectBase
{
	private int date;

	private int font;

	public int GetDate()
	{
		return date;
	}

	public void SetDate(int value)
	{
		date = value;
	}

	public int GetFont()
	{
		return font;
	}

	public void SetFont(int value)
	{
		font = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override byte GetKind()
	{
		return 1;
	}
}
