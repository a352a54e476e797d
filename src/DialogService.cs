// The windows that call this helper MessageDialog (message, prompts, rich text, date picker, printing) reach the same class.
global using MessageDialog = DialogService;
global using MessageHelper = DialogService;

using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using App.Records;

/// <summary>
/// 弹出对话框
/// </summary>
internal sealed class DialogService
{
	/// <summary>
	/// 消息对话框
	/// </summary>
	public static void ShowMessage(Window owner, string title, string message, MessageIcon icon = MessageIcon.Message)
	{
		// The dialog is modal, so the call returns only after it closes.
		MessageDialog2 dialog = new MessageDialog2(title, message, icon);
		dialog.Owner = owner;
		dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
		// Forces the arrow cursor so a cursor override set elsewhere does not cover the dialog;
		// the override is not reset when the dialog closes.
		Mouse.OverrideCursor = Cursors.Arrow;
		dialog.ShowDialog();
	}

	/// <summary>
	/// 确定与取消对话框
	/// </summary>
	public static bool ConfirmMessage(Window owner, string title, string message, MessageIcon icon)
	{
		MessageWindow dialog = new MessageWindow(title, message, icon);
		dialog.Owner = owner;
		dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
		Mouse.OverrideCursor = Cursors.Arrow;
		dialog.ShowDialog();
		// Returns true only when the dialog left a Tag equal to the table string; a null Tag
		// compares unequal and yields false.
		return (string)dialog.Tag == StringTable.Get(-598180542);
	}

	/// <summary>
	/// 消息输入对话框
	/// </summary>
	public static string PromptText(Window owner, string title)
	{
		DirectoryPickerWindow dialog = new DirectoryPickerWindow(title);
		dialog.Owner = owner;
		Mouse.OverrideCursor = Cursors.Arrow;
		dialog.ShowDialog();
		// Returns whatever the dialog stored in Tag, which is null if it stored nothing; a
		// non-string Tag makes the cast throw.
		return (string)dialog.Tag;
	}

	/// <summary>
	/// 消息输入对话框
	/// </summary>
	public static string PromptTextOnly(string title)
	{
		string result = string.Empty;
		// Created without an owner, so it is not tied to any window, unlike PromptSelect, which
		// opens the same dialog with an owner.
		PathPickerWindow2 dialog = new PathPickerWindow2(title);
		Mouse.OverrideCursor = Cursors.Arrow;
		dialog.ShowDialog();
		// An empty Tag gives an empty result; a null Tag passes this check and is returned as
		// null.
		if ((string)dialog.Tag != string.Empty)
		{
			result = (string)dialog.Tag;
		}
		return result;
	}

	/// <summary>
	/// 输入默认值的输入框
	/// </summary>
	public static string PromptInput(Window owner, string title, string label, string defaultValue, bool flag)
	{
		// The label, default value and flag go straight to the dialog, and the entered text comes
		// back through Tag.
		PathPickerWindow dialog = new PathPickerWindow(title, label, defaultValue, flag);
		dialog.Owner = owner;
		Mouse.OverrideCursor = Cursors.Arrow;
		dialog.ShowDialog();
		return (string)dialog.Tag;
	}

	/// <summary>
	/// 消息数字对话框
	/// </summary>
	public static string PromptSelect(Window owner, string title)
	{
		string result = string.Empty;
		PathPickerWindow2 dialog = new PathPickerWindow2(title);
		dialog.Owner = owner;
		Mouse.OverrideCursor = Cursors.Arrow;
		dialog.ShowDialog();
		if ((string)dialog.Tag != string.Empty)
		{
			result = (string)dialog.Tag;
		}
		return result;
	}

	/// <summary>
	/// 资料录入框(实体)
	/// </summary>
	public static string PickItem(Window owner, DialogMode mode)
	{
		ColorPickerDialog dialog = new ColorPickerDialog(mode);
		dialog.Owner = owner;
		Mouse.OverrideCursor = Cursors.Arrow;
		dialog.ShowDialog();
		return (string)dialog.Tag;
	}

	/// <summary>
	/// Passes the mode to its dialog and returns the dialog's Tag unchanged, in the same way as
	/// PickItem.
	/// </summary>
	public static string PickFromList(Window owner, DialogMode mode)
	{
		PositionedDialog dialog = new PositionedDialog(mode);
		dialog.Owner = owner;
		Mouse.OverrideCursor = Cursors.Arrow;
		dialog.ShowDialog();
		return (string)dialog.Tag;
	}

	/// <summary>
	/// 日期选择器
	/// </summary>
	public static string PickDate()
	{
		string text = string.Empty;
		CalendarPickerWindow picker = new CalendarPickerWindow();
		Mouse.OverrideCursor = Cursors.Arrow;
		picker.ShowDialog();
		// The calendar stores a DateTime in Tag; a null Tag leaves the result empty.
		if (picker.Tag != null)
		{
			CommonHelpers helpers = new CommonHelpers();
			text = helpers.FormatDate((DateTime)picker.Tag);
		}
		return text;
	}

	/// <summary>
	/// 日期选择器
	/// </summary>
	public static string PickDateFromButton(Button button)
	{
		string result = string.Empty;
		CalendarPickerWindow picker = new CalendarPickerWindow(button);
		Mouse.OverrideCursor = Cursors.Arrow;
		picker.ShowDialog();
		if (picker.Tag != null)
		{
			CommonHelpers helpers = new CommonHelpers();
			result = helpers.FormatDate((DateTime)picker.Tag);
		}
		return result;
	}

	/// <summary>
	/// 日期选择器
	/// </summary>
	public static string PickDateForTextBox(TextBox box)
	{
		string result = string.Empty;
		try
		{
			// Any exception, whether from building the calendar or formatting the date, is
			// swallowed and an empty string is returned.
			CalendarPickerWindow picker = new CalendarPickerWindow(box);
			Mouse.OverrideCursor = Cursors.Arrow;
			picker.ShowDialog();
			if (picker.Tag != null)
			{
				CommonHelpers helpers = new CommonHelpers();
				result = helpers.FormatDate((DateTime)picker.Tag);
			}
		}
		catch
		{
		}
		return result;
	}

	/// <summary>
	/// 数据订阅表
	/// </summary>
	public static string PromptComment(Window owner)
	{
		string result = string.Empty;
		NotePromptDialog dialog = new NotePromptDialog();
		dialog.Owner = owner;
		Mouse.OverrideCursor = Cursors.Arrow;
		dialog.ShowDialog();
		// Null is checked before the cast, so a null Tag returns empty.
		if (dialog.Tag != null && (string)dialog.Tag != string.Empty)
		{
			result = (string)dialog.Tag;
		}
		return result;
	}

	/// <summary>
	/// 载入RTF文本文件
	/// </summary>
	public static void LoadRichText(Window owner, RichTextBox box, string source, bool fromFile)
	{
		try
		{
			DataLookup lookup = new DataLookup();
			string text = string.Empty;
			string title = string.Empty;
			// When fromFile is false, source is a key passed to FetchField, whose description
			// output becomes the window title; otherwise source is a file path.
			if (!fromFile)
			{
				text = lookup.FetchField(source, out title);
			}
			else
			{
				// File errors are swallowed, leaving text empty, so nothing is loaded and no
				// message appears.
				try
				{
					LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
					FileWriter file = new FileWriter(source, 512);
					file.Open(FileMode.Open);
					text = file.ReadAll();
					file.Close();
				}
				catch
				{
				}
			}
			if (text.Length > 0)
			{
				if (title != string.Empty)
				{
					owner.Title = title;
				}
				// The text is encoded as UTF-8 bytes so the RichTextBox loader can read it from a
				// stream.
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				MemoryStream memoryStream = new MemoryStream(bytes);
				try
				{
					memoryStream.Position = 0L;
					// Byte 123 is the ASCII opening brace that RTF content starts with; any other
					// first byte loads the content as plain text.
					if (bytes.Length != 0 && bytes[0] == 123)
					{
						// Selection.Load replaces only the current selection, so the content goes
						// in at the selection rather than replacing the whole document.
						box.Selection.Load(memoryStream, DataFormats.Rtf);
					}
					else
					{
						box.Selection.Load(memoryStream, DataFormats.Text);
					}
					box.ScrollToHome();
					box.CaretPosition = box.CaretPosition.DocumentStart;
				}
				finally
				{
					if (memoryStream != null)
					{
						((IDisposable)memoryStream).Dispose();
					}
				}
			}
		}
		catch (Exception er)
		{
			LocalizedStrings strings2 = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
			// Errors from the key lookup or from parsing the content are shown as an error dialog
			// with the exception message.
			DialogService.ShowMessage(owner, strings2.Localize(StringTable.Get(-598180830)), er.Message, MessageIcon.Error);
		}
	}

	/// <summary>
	/// 载入RTF串（同INIT设定）
	/// </summary>
	public static void SetRichText(RichTextBox box, string text, string format)
	{
		// Empty text leaves the box unchanged; null text throws.
		if (text.Length > 0)
		{
			MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(text));
			try
			{
				memoryStream.Position = 0L;
				// Selecting everything first makes the load replace the whole document, unlike
				// LoadRichText.
				box.SelectAll();
				// RTF is used only when format equals the table string; any other value loads as
				// plain text.
				box.Selection.Load(memoryStream, (format == StringTable.Get(-598084538)) ? DataFormats.Rtf : DataFormats.Text);
				box.ScrollToHome();
				box.CaretPosition = box.CaretPosition.DocumentStart;
			}
			finally
			{
				if (memoryStream != null)
				{
					((IDisposable)memoryStream).Dispose();
				}
			}
		}
	}

	/// <summary>
	/// 保存RTF成字符串
	/// </summary>
	public static string GetRichText(RichTextBox box)
	{
		string result;
		try
		{
			MemoryStream memoryStream = new MemoryStream();
			try
			{
				// The range spans the whole document, not just the selection.
				TextRange textRange = new TextRange(box.Document.ContentStart, box.Document.ContentEnd);
				textRange.Save(memoryStream, DataFormats.Rtf);
				// Rewinds after saving so the reader starts at the first byte.
				memoryStream.Seek(0L, SeekOrigin.Begin);
				StreamReader streamReader = new StreamReader(memoryStream);
				try
				{
					result = streamReader.ReadToEnd();
					return result;
				}
				finally
				{
					if (streamReader != null)
					{
						((IDisposable)streamReader).Dispose();
					}
				}
			}
			finally
			{
				if (memoryStream != null)
				{
					((IDisposable)memoryStream).Dispose();
				}
			}
		}
		catch
		{
			// Any failure while saving or reading yields an empty string rather than an exception.
			result = string.Empty;
		}
		return result;
	}

	/// <summary>
	/// 调出片前置查看窗口
	/// </summary>
	public static bool TryPrintDocument(RichTextBox box)
	{
		bool result;
		try
		{
			XpsDocumentBuilder builder = new XpsDocumentBuilder(Window.GetWindow(box), StringTable.Get(-598058147), PageOrientation3.Portrait, PageOrientation2.Landscape, null, Alignment.Left, 195.0, string.Empty, string.Empty);
			builder.WriteRichText(box);
			// The rich text is written and the document closed before the viewer window is given
			// the output path.
			builder.WriteDocument();
			builder.CloseDocument();
			builder.ShowWindowMaximized(new XpsViewerWindow(builder.GetOutputPath(), builder, Window.GetWindow(box), Alignment.Left, true), Alignment.Left);
			result = true;
		}
		catch
		{
			// Any failure while building or showing the preview returns false instead of throwing.
			result = false;
		}
		return result;
	}
}
