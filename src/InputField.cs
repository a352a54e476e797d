/*
 * Bundles a field's settings with the public WPF controls that show it. Its text values, length
 * limits and two flags sit in private fields reached through plain get/set pairs or properties
 * that store whatever they are given. Alongside them are the caption TextBlock, editor and hint
 * boxes, brushes, a validation handler and a list of shortcut bindings.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

public sealed class InputField
{
	private string name;

	private string caption;

	private int minLength;

	private int maxLength;

	private bool required;

	private bool hidden;

	private string prompt;

	private string description;

	private string format;

	private string mask;

	private string helpText;

	/// <summary>
	/// 控件的着色画笔
	/// </summary>
	public Brush BorderBrush;

	public ValidationHandler Validator;

	/// <summary>
	/// Each instance creates its own solid red brush, so changing it affects only this field.
	/// </summary>
	public SolidColorBrush InvalidBrush = new SolidColorBrush(Color.FromRgb(255, 0, 0));

	/// <summary>
	///数据库中新列（当前列）标题名显示组件
	/// </summary>
	public TextBlock Label;

	public TextBox Editor;

	/// <summary>
	/// Input and aim are both aliases of Editor, so assigning through any of the three names
	/// replaces the same TextBox.
	/// </summary>
	public TextBox Input { get => Editor; set => Editor = value; }

	public TextBox aim { get => Editor; set => Editor = value; }

	public TextBox Hint;

	public List<ShortcutBinding2> Rules;

	/// <summary>
	/// 控件名称
	/// </summary>
	public string Name
	{
		get
		{
			return this.name;
		}
		set
		{
			this.name = value;
		}
	}

	public string GetCaption()
	{
		return this.caption;
	}

	public void SetCaption(string value)
	{
		this.caption = value;
	}

	public int GetMinLength()
	{
		return this.minLength;
	}

	public void SetMinLength(int value)
	{
		this.minLength = value;
	}

	public int GetMaxLength()
	{
		return this.maxLength;
	}

	/// <summary>
	/// No relation between minimum and maximum length is enforced; a minimum above the maximum is
	/// stored as given.
	/// </summary>
	public void SetMaxLength(int value)
	{
		this.maxLength = value;
	}

	public bool IsRequired()
	{
		return this.required;
	}

	public void SetRequired(bool value)
	{
		this.required = value;
	}

	public bool IsHidden()
	{
		return this.hidden;
	}

	public void SetHidden(bool value)
	{
		this.hidden = value;
	}

	public string GetPrompt()
	{
		return this.prompt;
	}

	public void SetPrompt(string value)
	{
		this.prompt = value;
	}

	public string Description
	{
		get
		{
			return this.description;
		}
		set
		{
			this.description = value;
		}
	}

	public string GetFormat()
	{
		return this.format;
	}

	public void SetFormat(string value)
	{
		this.format = value;
	}

	public string GetMask()
	{
		return this.mask;
	}

	public void SetMask(string value)
	{
		this.mask = value;
	}

	public string GetHelpText()
	{
		return this.helpText;
	}

	public void SetHelpText(string value)
	{
		this.helpText = value;
	}
}
