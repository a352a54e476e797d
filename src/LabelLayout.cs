/*
 * Holds one label's placement, size, offsets, alignments, text and two text styles as plain
 * fields, whose accessors store and return values unchanged with no validation or derived values.
 * The global alias lets every file in the project refer to this type as ReportColumn.
 */
global using ReportColumn = LabelLayout;
using System.Windows;

public sealed class LabelLayout
{
	private int rowIndex;

	private double left;

	private double top;

	private string desc;

	private string label;

	private double width;

	private double height;

	private double offsetX;

	private double offsetY;

	private TextAlignment horizontalAlignment;

	private TextAlignment verticalAlignment;

	/// <summary>
	/// These two styles are public fields rather than accessors, so callers assign them directly.
	/// </summary>
	public TextStyle PrimaryStyle;

	public TextStyle SecondaryStyle;

	public int GetRowIndex()
	{
		return rowIndex;
	}

	public void SetRowIndex(int value)
	{
		rowIndex = value;
	}

	/// <summary>
	/// Left and Desc are properties, unlike the other values, so callers use property syntax for
	/// them instead of Get and Set methods.
	/// </summary>
	public double Left
	{
		get
		{
			return left;
		}
		set
		{
			left = value;
		}
	}

	public double GetTop()
	{
		return top;
	}

	public void SetTop(double value)
	{
		top = value;
	}

	public string Desc
	{
		get
		{
			return desc;
		}
		set
		{
			desc = value;
		}
	}

	public string GetLabel()
	{
		return label;
	}

	public void SetLabel(string value)
	{
		label = value;
	}

	public double GetWidth()
	{
		return width;
	}

	public void SetWidth(double value)
	{
		width = value;
	}

	public double GetHeight()
	{
		return height;
	}

	public void SetHeight(double value)
	{
		height = value;
	}

	public double GetOffsetX()
	{
		return offsetX;
	}

	public void SetOffsetX(double value)
	{
		offsetX = value;
	}

	public double GetOffsetY()
	{
		return offsetY;
	}

	public void SetOffsetY(double value)
	{
		offsetY = value;
	}

	public TextAlignment GetHorizontalAlignment()
	{
		return horizontalAlignment;
	}

	public void SetHorizontalAlignment(TextAlignment value)
	{
		horizontalAlignment = value;
	}

	public TextAlignment GetVerticalAlignment()
	{
		return verticalAlignment;
	}

	/// <summary>
	/// Vertical alignment uses the same TextAlignment enum as horizontal alignment.
	/// </summary>
	public void SetVerticalAlignment(TextAlignment value)
	{
		verticalAlignment = value;
	}
}
