using System.Collections.Generic;

public sealed class GridRow
{
	public GridRow()
	{
	}

	public int GetLeft()
	{
		return this.left;
	}

	public void SetLeft(int value)
	{
		this.left = value;
	}

	public int GetTop()
	{
		return this.top;
	}

	public void SetTop(int value)
	{
		this.top = value;
	}

	public int GetRight()
	{
		return this.right;
	}

	public void SetRight(int value)
	{
		this.right = value;
	}

	public int GetBottom()
	{
		return this.bottom;
	}

	public void SetBottom(int value)
	{
		this.bottom = value;
	}

	public int Row
	{
		get
		{
			return this.row;
		}
		set
		{
			this.row = value;
		}
	}

	public string GetName()
	{
		return this.name;
	}

	public void SetName(string value)
	{
		this.name = value;
	}

	public string GetTitle()
	{
		return this.title;
	}

	public void SetTitle(string value)
	{
		this.title = value;
	}

	public string GetComment()
	{
		return this.comment;
	}

	public void SetComment(string value)
	{
		this.comment = value;
	}

	public string GetLabel()
	{
		return this.label;
	}

	public void SetLabel(string value)
	{
		this.label = value;
	}

	public string GetCode()
	{
		return this.code;
	}

	public void SetCode(string value)
	{
		this.code = value;
	}

	public List<LabelInfo2> GetItems()
	{
		return this.items;
	}

	public void SetEntries(List<LabelInfo2> value)
	{
		this.items = value;
	}

	public List<DetailColumn> GetEntries()
	{
		return this.entries;
	}

	public void SetEntries(List<DetailColumn> value)
	{
		this.entries = value;
	}

	public int GetPriority()
	{
		return this.priority;
	}

	public void SetPriority(int value)
	{
		this.priority = value;
	}

	private int left;

	private int top;

	private int right;

	private int bottom;

	private int row;

	public TextStyle primary;

	public TextStyle secondary;

	public TextStyle tertiary;

	private string name;

	private string title;

	private string comment;

	private string label;

	private string code;

	private List<LabelInfo2> items;

	private List<DetailColumn> entries;

	private int priority;
}
