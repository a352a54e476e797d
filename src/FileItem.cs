/*
 * Holds one row of a file list for display: name, size, and creation and modification times kept
 * as ready-formatted strings, a checked flag for selection and an icon image. Each property only
 * reads or writes its backing field, with no validation or change notification.
 */
using System.Windows.Media;

public sealed class FileItem
{
	private string name;

	private string size;

	private string created;

	private string modified;

	private bool isChecked;

	private ImageSource icon;

	/// <summary>
	/// 文件名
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

	/// <summary>
	/// 文件大小
	/// </summary>
	public string Size
	{
		get
		{
			return this.size;
		}
		set
		{
			this.size = value;
		}
	}

	/// <summary>
	/// 文件创建时间
	/// </summary>
	public string Create
	{
		get
		{
			return this.created;
		}
		set
		{
			this.created = value;
		}
	}

	/// <summary>
	/// 文件最后的修改时间
	/// </summary>
	public string Modify
	{
		get
		{
			return this.modified;
		}
		set
		{
			this.modified = value;
		}
	}

	/// <summary>
	/// 是否已经被选择
	/// </summary>
	public bool Checked
	{
		get
		{
			return this.isChecked;
		}
		set
		{
			this.isChecked = value;
		}
	}

	/// <summary>
	/// 图标
	/// </summary>
	public ImageSource Icon
	{
		get
		{
			return this.icon;
		}
		set
		{
			this.icon = value;
		}
	}
}
