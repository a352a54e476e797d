/*
 * Drives a record-editing window through a list of InputField entries, each tying a TextBox editor
 * to an optional label and hint, a validator and optional shortcut bindings. Initialize fills the
 * editors from each field's stored format, hooks key, focus and button events, runs the load
 * callback and focuses the first enabled editor. While typing, HandleKeyInput reshapes the text by
 * the field's kind and prompt mask; leaving a field runs its validator and recolors its label.
 * CurrentIndex is the shared cursor that focus handlers and ValidateAll set and the validators
 * here read. Save runs ValidateAll, then OnSave, and closes the owner window when both return
 * true.
 */
global using RecordForm = FormController;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

public sealed class FormController
{
	/// <summary>
	/// Window that Escape, a successful save, cancel and a confirmed delete all close.
	/// </summary>
	public Window Owner;

	/// <summary>
	/// Index into Fields read by the validation methods here and by OnEditorKeyDown; focus events,
	/// ValidateAll and RefreshField set it, so a validator gives a meaningful result only after one
	/// of these has pointed it at its field.
	/// </summary>
	public int CurrentIndex;

	public bool IsChanged;

	public SaveHandler OnSave;

	public LoadHandler OnLoad;

	public App.Records.InfoControl InfoPanel;

	public Button SaveButton;

	/// <summary>
	/// Loaded from the lookup by FormName the first time the short CreateField overload runs; while
	/// null, that overload builds fields with plain defaults.
	/// </summary>
	public ReportSection Section;

	public EditMode Mode;

	private readonly CommonHelpers helpers = new CommonHelpers();

	private readonly LookupHolder lookup = new LookupHolder();

	/// <summary>
	/// FormName and TableName are one value, and many aliases further down also point at TableName.
	/// </summary>
	public string FormName { get => TableName; set => TableName = value; }

	public string TableName = string.Empty;

	public string KeyField = string.Empty;

	public string KeyValue = string.Empty;

	public string Filter = string.Empty;

	public string SortOrder = string.Empty;

	public string Caption = string.Empty;

	public string Remark = string.Empty;

	/// <summary>
	/// Set on focus and during ValidateAll; cleared whenever any editor loses focus.
	/// </summary>
	public string CurrentFieldName = string.Empty;

	public List<InputField> Fields = new List<InputField>();

	/// <summary>
	/// Localizes the status messages and button captions, and is built from a shared value fetched
	/// when the controller is created.
	/// </summary>
	private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

	public void Initialize()
	{
		foreach (InputField item in Fields)
		{
			// The label's starting color is kept in BorderBrush so that validation can restore it
			// after showing InvalidBrush.
			if (item.Label != null)
			{
				item.BorderBrush = item.Label.Foreground;
			}
			// For this kind, the stored format is shown only if it parses to a nonzero number
			// after removing the string GetNumber also strips, so a zero value starts as an empty
			// editor.
			if (item.GetCaption() == StringTable.Get(-598201720))
			{
				if (helpers.ParseLocaleDouble(item.GetFormat().Replace(StringTable.Get(-598178689), string.Empty)) != 0.0)
				{
					item.Editor.Text = item.GetFormat();
				}
				else
				{
					item.Editor.Text = string.Empty;
				}
				item.Editor.HorizontalContentAlignment = HorizontalAlignment.Right;
			}
			else if (item.GetCaption() == StringTable.Get(-598181677))
			{
				item.Editor.Text = item.GetFormat();
			}
			else if (item.GetCaption() == StringTable.Get(-598187740))
			{
				item.Editor.Text = item.GetFormat();
			}
			else
			{
				item.Editor.Text = item.GetFormat();
			}
			// The mask comes from the text just shown. MaxLength comes from GetMinLength, which
			// the long CreateField overloads set from minLength and the fallback paths set to 30.
			item.SetMask(item.Editor.Text);
			item.Editor.MaxLength = item.GetMinLength();
			// Handlers are added each time this runs, so a second call, including one through an
			// alias, attaches every key, focus and click handler twice.
			item.Editor.LostFocus += OnEditorLostFocus;
			item.Editor.GotFocus += OnEditorGotFocus;
			item.Editor.KeyDown += OnEditorKeyDown;
			item.Editor.PreviewKeyDown += OnEditorPreviewKeyDown;
			if (item.Rules != null)
			{
				foreach (ShortcutBinding2 binding in item.Rules)
				{
					if (binding.trigger != null)
					{
						binding.trigger.Click += OnShortcutButtonClick;
					}
				}
			}
			// In View mode every editor is disabled, so ValidateAll skips them all and the final
			// focus loop finds none.
			if (Mode == EditMode.View)
			{
				item.Editor.IsEnabled = false;
			}
		}
		// Only New and View change the save button's caption; any other mode keeps the caption the
		// window gave it.
		if (Mode == EditMode.New)
		{
			SaveButton.Content = strings.Localize(StringTable.Get(-598057936));
		}
		else if (Mode == EditMode.View)
		{
			SaveButton.Content = strings.Localize(StringTable.Get(-598057789));
		}
		SaveButton.Click += OnSaveButtonClick;
		// The cancel and delete buttons are optional and are wired only if they were assigned
		// before this call.
		if (CancelButton != null)
		{
			CancelButton.Click += OnCancelButtonClick;
		}
		if (DeleteButton != null)
		{
			DeleteButton.Click += OnDeleteButtonClick;
		}
		// The load callback runs after the wiring and before the first focus, so values it sets
		// are already in place when OnEditorGotFocus selects the first enabled editor's text.
		this.OnLoad?.Invoke();
		foreach (InputField field in Fields)
		{
			if (field.Editor.IsEnabled)
			{
				field.Editor.Focus();
				break;
			}
		}
	}

	/// <summary>
	/// Runs every binding whose trigger raised the click, across all fields, calling its handler
	/// and then its context; unlike the key path, both are run.
	/// </summary>
	private void OnShortcutButtonClick(object sender, RoutedEventArgs e)
	{
		foreach (InputField item in Fields)
		{
			if (item.Rules == null)
			{
				continue;
			}
			foreach (ShortcutBinding2 binding in item.Rules)
			{
				if (e.OriginalSource.Equals(binding.trigger))
				{
					binding.handler?.Invoke();
					binding.context?.Invoke();
				}
			}
		}
	}

	/// <summary>
	/// Acts only when the current field has the kind ValidateDate also checks. An empty result from
	/// the dialog leaves the text as it was, and the method returns true in every case, so as a
	/// validator it never blocks.
	/// </summary>
	public bool PickDateForCurrent()
	{
		if (Fields[CurrentIndex].GetCaption() == StringTable.Get(-598181677))
		{
			string picked = DialogService.PickDateForTextBox(Fields[CurrentIndex].Editor);
			if (picked != string.Empty)
			{
				Fields[CurrentIndex].Editor.Text = picked;
			}
		}
		return true;
	}

	/// <summary>
	/// Fails for a field of any other kind, not only for a bad date. The message joins the label
	/// text, a separator string and a localized text.
	/// </summary>
	public bool ValidateDate()
	{
		bool valid;
		if (Fields[CurrentIndex].GetCaption() == StringTable.Get(-598181677))
		{
			valid = helpers.IsValidDateString(Fields[CurrentIndex].Editor.Text);
		}
		else
		{
			valid = false;
		}
		if (!valid && this.InfoPanel != null && Fields[CurrentIndex].Label != null)
		{
			this.InfoPanel.statusLabel.Text = Fields[CurrentIndex].Label.Text + StringTable.Get(-598192519) + strings.Localize(StringTable.Get(-598205201));
		}
		return valid;
	}

	/// <summary>
	/// Same as ValidateDate, except that an empty editor passes; fields of other kinds still fail.
	/// </summary>
	public bool ValidateOptionalDate()
	{
		bool valid;
		if (Fields[CurrentIndex].GetCaption() == StringTable.Get(-598181677))
		{
			valid = Fields[CurrentIndex].Editor.Text == string.Empty;
			if (!valid)
			{
				valid = helpers.IsValidDateString(Fields[CurrentIndex].Editor.Text);
			}
		}
		else
		{
			valid = false;
		}
		if (!valid && this.InfoPanel != null && Fields[CurrentIndex].Label != null)
		{
			this.InfoPanel.statusLabel.Text = Fields[CurrentIndex].Label.Text + StringTable.Get(-598192519) + strings.Localize(StringTable.Get(-598205201));
		}
		return valid;
	}

	/// <summary>
	/// Pads with '0' up to GetMinLength: "42" with a minimum of 5 becomes "00042". Text that is
	/// already that long, and fields of other kinds, stay unchanged; the result is always true.
	/// </summary>
	public bool PadCurrentLeft()
	{
		bool result = true;
		if (Fields[CurrentIndex].GetCaption() == StringTable.Get(-598187740))
		{
			Fields[CurrentIndex].Editor.Text = Fields[CurrentIndex].Editor.Text.PadLeft(Fields[CurrentIndex].GetMinLength(), '0');
		}
		return result;
	}

	/// <summary>
	/// Mirror of PadCurrentLeft: "42" with a minimum of 5 becomes "42000".
	/// </summary>
	public bool PadCurrentRight()
	{
		bool result = true;
		if (Fields[CurrentIndex].GetCaption() == StringTable.Get(-598187740))
		{
			Fields[CurrentIndex].Editor.Text = Fields[CurrentIndex].Editor.Text.PadRight(Fields[CurrentIndex].GetMinLength(), '0');
		}
		return result;
	}

	// F1 on a time field: the current time, in the field's prompt format (hours and minutes when the
	// prompt is empty or a key mask, "@T").
	public bool PickTime()
	{
		string format = Fields[CurrentIndex].GetPrompt();
		// The empty check comes first, so format[0] is never read on an empty prompt.
		if (format == string.Empty || format[0] == '@')
		{
			format = System.Globalization.DateTimeFormatInfo.InvariantInfo.ShortTimePattern;
		}
		Fields[CurrentIndex].Editor.Text = DateTime.Now.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
		return true;
	}

	// Checks a field again (as when it loses the focus) and shows the result on its label and the status line.
	public void RefreshField(string name)
	{
		int index = IndexOf(name);
		if (index < 0)
		{
			return;
		}
		InputField item = Fields[index];
		CurrentIndex = index;
		// A field without a validator counts as valid. Unlike OnEditorLostFocus, this leaves
		// CurrentIndex on the field and does not touch CurrentFieldName.
		bool valid = item.Validator == null || item.Validator();
		if (valid && this.InfoPanel != null)
		{
			this.InfoPanel.statusLabel.Text = string.Empty;
		}
		if (item.Label != null)
		{
			item.Label.Foreground = valid ? item.BorderBrush : item.InvalidBrush;
		}
	}

	/// <summary>
	/// Requires InfoPanel to be set.
	/// </summary>
	public void ShowStatus(string message)
	{
		InfoPanel.statusLabel.Text = message;
	}

	/// <summary>
	/// Accepts only seven-character text of this kind, reading a year from characters 0-3 and a
	/// month from characters 5-6. Year 1999 with month 07 passes; year 1899, month 00 or month 13
	/// fails. The character at index 4 is not checked, and non-numeric parts parse as zero and
	/// fail.
	/// </summary>
	public bool ValidateMonth()
	{
		bool valid;
		if (Fields[CurrentIndex].GetCaption() == StringTable.Get(-598166861) && Fields[CurrentIndex].Editor.Text.Length == 7)
		{
			valid = helpers.ParseIntOrZero(Fields[CurrentIndex].Editor.Text.Substring(0, 4)) >= 1900 && helpers.ParseIntOrZero(Fields[CurrentIndex].Editor.Text.Substring(5, 2)) >= 1 && helpers.ParseIntOrZero(Fields[CurrentIndex].Editor.Text.Substring(5, 2)) <= 12;
		}
		else
		{
			valid = false;
		}
		if (!valid && this.InfoPanel != null && Fields[CurrentIndex].Label != null)
		{
			this.InfoPanel.statusLabel.Text = Fields[CurrentIndex].Label.Text + StringTable.Get(-598192519) + strings.Localize(StringTable.Get(-598057774));
		}
		return valid;
	}

	/// <summary>
	/// Empty text passes. Otherwise the text must be exactly two digits, a colon and two digits,
	/// such as "12:30"; digits are checked as characters, not as values. Text longer than five
	/// characters gets one message, and a wrong shape of five or fewer gets another.
	/// </summary>
	public bool ValidateTime()
	{
		bool valid = Fields[CurrentIndex].Editor.Text.Length == 0;
		if (!valid)
		{
			valid = Fields[CurrentIndex].Editor.Text.Length <= 5;
			if (valid)
			{
				valid = Fields[CurrentIndex].Editor.Text.Length == 5;
				for (int i = 0; i < 2 && valid; i++)
				{
					valid = Fields[CurrentIndex].Editor.Text[i] >= '0' && Fields[CurrentIndex].Editor.Text[i] <= '9';
				}
				if (valid)
				{
					valid = Fields[CurrentIndex].Editor.Text[2] == ':';
				}
				for (int i = 3; i < 5 && valid; i++)
				{
					valid = Fields[CurrentIndex].Editor.Text[i] >= '0' && Fields[CurrentIndex].Editor.Text[i] <= '9';
				}
				if (!valid && this.InfoPanel != null && Fields[CurrentIndex].Label != null)
				{
					this.InfoPanel.statusLabel.Text = Fields[CurrentIndex].Label.Text + StringTable.Get(-598192519) + strings.Localize(StringTable.Get(-598057733));
				}
			}
			else if (this.InfoPanel != null && Fields[CurrentIndex].Label != null)
			{
				this.InfoPanel.statusLabel.Text = Fields[CurrentIndex].Label.Text + StringTable.Get(-598192519) + strings.Localize(StringTable.Get(-598057846));
			}
		}
		return valid;
	}

	/// <summary>
	/// Enter, Tab and Down move focus forward, and backward when left Shift is held, or right Shift
	/// together with Tab. Up moves back and Escape closes the owner. Because these keys are handled
	/// in the preview event, OnEditorKeyDown's handler does not receive them. Leaving a field this
	/// way runs OnEditorLostFocus, and focus moves on even when validation fails.
	/// </summary>
	private void OnEditorPreviewKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Return || e.Key == Key.Tab || e.Key == Key.Down)
		{
			TraversalRequest traversalRequest;
			if (Keyboard.IsKeyDown(Key.LeftShift) || (Keyboard.IsKeyDown(Key.RightShift) && e.Key == Key.Tab))
			{
				traversalRequest = new TraversalRequest(FocusNavigationDirection.Previous);
			}
			else
			{
				traversalRequest = new TraversalRequest(FocusNavigationDirection.Next);
			}
			if (Keyboard.FocusedElement is UIElement focused)
			{
				focused.MoveFocus(traversalRequest);
			}
			e.Handled = true;
		}
		else if (e.Key == Key.Up)
		{
			TraversalRequest previousRequest = new TraversalRequest(FocusNavigationDirection.Previous);
			if (Keyboard.FocusedElement is UIElement focusedElement)
			{
				focusedElement.MoveFocus(previousRequest);
			}
			e.Handled = true;
		}
		else if (e.Key == Key.Escape)
		{
			e.Handled = true;
			Owner.Close();
		}
	}

	private void OnSaveButtonClick(object sender, RoutedEventArgs e)
	{
		// ValidateAll runs first and short-circuits, so OnSave is not called while an enabled
		// field fails; a false result from OnSave keeps the window open.
		if (ValidateAll() && OnSave())
		{
			Owner.Close();
		}
	}

	private void OnEditorKeyDown(object sender, KeyEventArgs e)
	{
		// The field comes from CurrentIndex, which OnEditorGotFocus set, not from the sender. A
		// binding for the pressed key runs its handler if it has one, else its context, and
		// e.Handled is left unset; only keys with no matching binding reach HandleKeyInput.
		if (Fields[CurrentIndex].Rules != null)
		{
			foreach (ShortcutBinding2 binding in Fields[CurrentIndex].Rules)
			{
				if (binding.key == e.Key && binding.handler != null)
				{
					binding.handler();
					return;
				}
				if (binding.key == e.Key && binding.context != null)
				{
					binding.context();
					return;
				}
			}
		}
		e.Handled = HandleKeyInput(Fields[CurrentIndex], e.Key);
	}

	/// <summary>
	/// Returns the value for e.Handled: true where the key is rejected or the result has already
	/// been written into the editor, false where the key is left to the editor.
	/// </summary>
	private bool HandleKeyInput(InputField field, Key key)
	{
		string text = field.Editor.Text;
		int caretIndex = field.Editor.CaretIndex;
		string prompt = field.GetPrompt();
		string kind = field.GetCaption();
		string keyText = helpers.GetKeyLabel(key);
		bool handled = false;
		// While Key.System is down, keys that have a label are left to the window.
		if (Keyboard.IsKeyDown(Key.System) && keyText != string.Empty)
		{
			return false;
		}
		if (keyText == string.Empty)
		{
			keyText = key.ToString();
		}
		// Labels longer than one character are swallowed; Key.F5, for example, yields "F5" from
		// ToString. DeadCharProcessed is the one such key let through.
		if (keyText.Length > 1)
		{
			if (key == Key.DeadCharProcessed)
			{
				return false;
			}
			return true;
		}
		// For the kind handled last below, Return goes straight to the editor.
		if (kind == StringTable.Get(-598200993) && key == Key.Return)
		{
			return false;
		}
		switch (key)
		{
			case Key.Tab:
			case Key.Return:
			case Key.Left:
			case Key.Right:
				return false;
		}
		// Without a prompt every remaining key is left to the editor, so no kind branch below
		// runs; fields built by the fallback paths have an empty prompt.
		if (prompt.Length == 0)
		{
			return false;
		}
		int length = text.Length;
		int promptLength = field.GetPrompt().Length;
		// Keys typed past the end of the prompt go to the editor unchanged, unless the prompt
		// starts with '@'.
		if (caretIndex >= prompt.Length && prompt[0] != '@')
		{
			return false;
		}
		// From here on the prompt needs at least two characters; a second character of 'T' or 'E'
		// replaces the caption as the kind.
		if (prompt[1] == 'T' || prompt[1] == 'E')
		{
			kind = prompt[1].ToString();
		}
		if (kind == StringTable.Get(-598187740))
		{
			int position = 2;
			string rule = string.Empty;
			string limitText = string.Empty;
			// The first two characters are skipped either way. When they equal the head string,
			// the digits after them become the limit, and the characters up to the next space
			// become the rule. For example, the head, then 12, then A9 and a space give limit 12
			// and rule "A9".
			if (prompt.Substring(0, 2) == StringTable.Get(-598057838))
			{
				position = 2;
				for (int i = 0; position < prompt.Length && helpers.IsDigitChar(prompt[position]); i++)
				{
					limitText += prompt[position];
					position++;
				}
			}
			for (int i = 0; position < prompt.Length && prompt[position] != ' '; i++)
			{
				rule += prompt[position];
				position++;
			}
			int.TryParse(limitText, out var limit);
			string selectedText = field.Editor.SelectedText;
			int selectionStart = field.Editor.SelectionStart;
			text = text.Remove(selectionStart, selectedText.Length);
			// The limit is 0 when no digits were read. In that case every key is left to the
			// editor, as is any key once the text without its selection reaches the limit.
			if (limit <= text.Length)
			{
				return false;
			}
			// What follows the space becomes the mask used by the switch below.
			if (position + 1 < prompt.Length && prompt[position] == ' ')
			{
				prompt = prompt.Substring(position + 1);
			}
			// A rule starting with '!' inserts letters and the listed OEM punctuation keys at the
			// caret and uppercases the whole text; every other key is left to the editor.
			if (rule.Length > 0 && rule[0] == '!')
			{
				if ((keyText[0] >= 'A' && keyText[0] <= 'Z') || (keyText[0] >= 'a' && keyText[0] <= 'z') || key == Key.Oem3 || key == Key.Oem2 || key == Key.OemPlus || key == Key.Oem4 || key == Key.Oem6 || key == Key.Oem1 || key == Key.Oem7 || key == Key.Oem5 || key == Key.Oem102)
				{
					text = text.Insert(caretIndex, keyText).ToUpper();
					field.Editor.Text = text;
					field.Editor.CaretIndex = caretIndex + 1;
					return true;
				}
				return false;
			}
			// An unchanged prompt means there was no mask after a space, so the key is left to the
			// editor.
			if (prompt.Length == promptLength)
			{
				return false;
			}
			// The mask character at the caret decides. X marks every key handled. A marks digit
			// keys handled. 9 lets through only digits, Add and Subtract, and # also lets through
			// Space. ! inserts the key uppercased. ':' appends a colon and '.' or ',' appends a
			// '.' to the end of the text, whatever key was pressed. Any other mask character
			// leaves handled false.
			switch (prompt[caretIndex])
			{
				case 'X':
					handled = true;
					break;
				case 'A':
					handled = helpers.IsDigitKey(key);
					break;
				case '9':
					handled = !(helpers.IsDigitKey(key) || key == Key.Add || key == Key.Subtract);
					break;
				case '#':
					handled = !(helpers.IsDigitKey(key) || key == Key.Add || key == Key.Subtract || key == Key.Space);
					break;
				case '!':
					text = text.Insert(caretIndex, keyText.ToUpper());
					field.Editor.Text = text;
					field.Editor.CaretIndex = caretIndex + 1;
					handled = true;
					break;
				case ':':
					text += ':';
					field.Editor.Text = text;
					field.Editor.CaretIndex = caretIndex + 1;
					handled = true;
					break;
				case '.':
				case ',':
					text += '.';
					field.Editor.Text = text;
					field.Editor.CaretIndex = caretIndex + 1;
					handled = true;
					break;
			}
		}
		else if (kind == StringTable.Get(-598201720))
		{
			// Only digit keys and characters in the allowed string are taken, and every other key
			// is swallowed. The key is inserted into the text with the selection removed, and two
			// ApplyFormatMask passes produce the new text: one with a fixed mask and one with the
			// field's prompt.
			string allowedChars = StringTable.Get(-598057811);
			if (helpers.IsDigitKey(key) || allowedChars.Contains(keyText))
			{
				string formatted = string.Empty;
				string selectedText = field.Editor.SelectedText;
				int selectionStart = field.Editor.SelectionStart;
				text = text.Remove(selectionStart, selectedText.Length);
				string decimalSeparator = helpers.GetLabelValue(20);
				string groupSeparator = helpers.GetLabelValue(21);
				// A decimal-separator key, or the string GetNumber strips, moves the insertion
				// point to the existing decimal separator, or to the end of the text when there is
				// none.
				if (keyText == decimalSeparator || keyText == StringTable.Get(-598178689))
				{
					int separatorIndex = text.IndexOf(decimalSeparator);
					if (separatorIndex >= 0)
					{
						caretIndex = separatorIndex;
					}
					else
					{
						caretIndex = text.Length;
					}
				}
				else
				{
					caretIndex = field.Editor.CaretIndex;
				}
				int groupsBefore = text.Split(groupSeparator[0]).Length - 1;
				// groupSeparator[0] requires GetLabelValue(21) to be non-empty. Into non-empty
				// text, the one key string checked here is not inserted; into empty text, any
				// accepted key is.
				if (text == string.Empty)
				{
					text += keyText;
				}
				else if (keyText != StringTable.Get(-598184861))
				{
					text = text.Insert(caretIndex, keyText);
				}
				// Leading spaces left by the prompt pass are trimmed.
				helpers.ApplyFormatMask(ref formatted, text, StringTable.Get(-598082396), true);
				text = helpers.ApplyFormatMask(ref text, formatted, prompt, false).TrimStart();
				int groupsAfter = text.Split(groupSeparator[0]).Length - 1;
				// The caret moves by the change in group-separator count and starts from the
				// editor's caret, not the adjusted one. Typing at caret 3 where separators go from
				// 0 to 1 gives 3 + 1 - 0 = 4, and then caret 5. The one special key string puts
				// the caret at 2.
				int newCaret = ((!(keyText == StringTable.Get(-598180956))) ? (field.Editor.CaretIndex + groupsAfter - groupsBefore) : 1);
				field.Editor.Text = text;
				field.Editor.CaretIndex = newCaret + 1;
				handled = true;
			}
			else
			{
				handled = true;
			}
		}
		else if (kind == StringTable.Get(-598181677))
		{
			// Only digits are taken. The digits before the caret, the typed digit and the digits
			// after the caret are joined, every other character is dropped, and the fixed mask
			// lays them out again.
			string digits = string.Empty;
			if (helpers.IsDigitChar(keyText[0]))
			{
				string selectedText = field.Editor.SelectedText;
				int selectionStart = field.Editor.SelectionStart;
				text = text.Remove(selectionStart, selectedText.Length);
				int i;
				for (i = 0; i < caretIndex; i++)
				{
					if (text[i] >= '0' && text[i] <= '9')
					{
						digits += text[i];
					}
				}
				digits += keyText;
				for (i = caretIndex; i < length; i++)
				{
					if (text.Length > i && text[i] >= '0' && text[i] <= '9')
					{
						digits += text[i];
					}
				}
				helpers.ApplyFormatMask(ref text, digits, StringTable.Get(-598181653), false);
				field.Editor.Text = text;
				// The caret skips a separator: +2 from positions 4-6, +2 from position 7 on unless
				// the text is already 10 long (then +1), and +1 before position 4. A digit typed
				// at caret 5 lands the caret on 7.
				if (caretIndex >= 4 && caretIndex <= 6)
				{
					field.Editor.CaretIndex = caretIndex + 2;
				}
				else if (caretIndex >= 7)
				{
					if (text.Length == 10)
					{
						field.Editor.CaretIndex = caretIndex + 1;
					}
					else
					{
						field.Editor.CaretIndex = caretIndex + 2;
					}
				}
				else
				{
					field.Editor.CaretIndex = caretIndex + 1;
				}
				handled = true;
			}
			else
			{
				handled = true;
			}
		}
		else if (kind == StringTable.Get(-598180119) || kind == StringTable.Get(-598166861))
		{
			// Fullness is judged on the length before the selection is removed, so overtyping a
			// selection in a full field is swallowed too. The kind ValidateMonth checks is full at
			// 7 characters and the other kind at 5.
			if (!(kind == StringTable.Get(-598180119) && length < 5) && !(kind == StringTable.Get(-598166861) && length < 7))
			{
				handled = true;
			}
			else
			{
				string digits = string.Empty;
				if (helpers.IsDigitChar(keyText[0]))
				{
					string selectedText = field.Editor.SelectedText;
					int selectionStart = field.Editor.SelectionStart;
					text = text.Remove(selectionStart, selectedText.Length);
					int i;
					for (i = 0; i < caretIndex; i++)
					{
						if (text[i] >= '0' && text[i] <= '9')
						{
							digits += text[i];
						}
					}
					digits += keyText;
					for (i = caretIndex; i < length; i++)
					{
						if (text.Length > i && text[i] >= '0' && text[i] <= '9')
						{
							digits += text[i];
						}
					}
					// Only the digits are kept, and a separator is inserted at index 2 or 4 when
					// one is missing. Typing 3 at caret 2 after "12" in the five-character kind
					// gives "123", then the separator at index 2, and the caret moves to 4.
					text = digits;
					if (kind == StringTable.Get(-598180119))
					{
						if (text.Length > 2 && text[2] != ':')
						{
							text = text.Insert(2, StringTable.Get(-598192519));
						}
					}
					else if (text.Length > 4 && text[4] != '.')
					{
						text = text.Insert(4, StringTable.Get(-598184861));
					}
					field.Editor.Text = text;
					if (caretIndex >= ((kind == StringTable.Get(-598180119)) ? 2 : 4))
					{
						field.Editor.CaretIndex = caretIndex + 2;
					}
					else
					{
						field.Editor.CaretIndex = caretIndex + 1;
					}
					handled = true;
				}
				else
				{
					handled = true;
				}
			}
		}
		else if (!(kind == StringTable.Get(-598180484)) && !(kind == StringTable.Get(-598200993)))
		{
			// Any other kind leaves every key to the editor.
			handled = false;
		}
		else if (!(keyText == StringTable.Get(-598156223)) && !(keyText == StringTable.Get(-598180119)) && !(keyText == StringTable.Get(-598057817)) && !(keyText == StringTable.Get(-598057793)) && !(kind == StringTable.Get(-598200993)))
		{
			// For the first of the two kinds, keys other than the four listed strings are
			// swallowed. For the second, whose Return was already let through above, no key is.
			handled = true;
		}
		return handled;
	}

	public void SetValue(string name, DateTime value)
	{
		// Unlike the short CreateField overload, year 1 is not turned into empty text here.
		SetValue(name, helpers.FormatDate(value));
	}

	public void SetValue(string name, double value, int decimals)
	{
		// Zero clears the field. Other values are formatted in the invariant culture, with
		// decimals appended to the numeric-kind format string; decimals 2 appends "2".
		SetValue(name, (value == 0.0) ? string.Empty : value.ToString(StringTable.Get(-598201720) + decimals, System.Globalization.CultureInfo.InvariantCulture));
	}

	public void SetValue(string name, string value)
	{
		// Only the first field with a matching name is set; an unknown name does nothing.
		foreach (InputField item in Fields)
		{
			if (item.Name == name)
			{
				item.Editor.Text = value;
				break;
			}
		}
	}

	public TextBox GetEditor(string name)
	{
		foreach (InputField item in Fields)
		{
			if (item.Name == name)
			{
				return item.Editor;
			}
		}
		return null;
	}

	/// <summary>
	/// An unknown name, like an out-of-range index in the overload below, gives an empty string,
	/// the same as an empty editor.
	/// </summary>
	public string GetText(string name)
	{
		foreach (InputField item in Fields)
		{
			if (item.Name == name)
			{
				return item.Editor.Text;
			}
		}
		return string.Empty;
	}

	public string GetText(int index)
	{
		if (index >= 0 && index < Fields.Count)
		{
			return Fields[index].Editor.Text;
		}
		return string.Empty;
	}

	public double GetNumber(int index)
	{
		if (index >= 0 && index < Fields.Count)
		{
			// The same string Initialize strips is removed before parsing. An out-of-range index
			// gives 0.0, which is the same value a field holding zero gives.
			return helpers.ParseLocaleDouble(Fields[index].Editor.Text.Replace(StringTable.Get(-598178689), string.Empty));
		}
		return 0.0;
	}

	public double GetNumber(string name)
	{
		foreach (InputField item in Fields)
		{
			if (item.Name == name)
			{
				return helpers.ParseLocaleDouble(item.Editor.Text.Replace(StringTable.Get(-598178689), string.Empty));
			}
		}
		return 0.0;
	}

	/// <summary>
	/// An unknown name gives year 1, the value the short CreateField overload shows as empty.
	/// </summary>
	public DateTime GetDate(string name)
	{
		foreach (InputField item in Fields)
		{
			if (item.Name == name)
			{
				return helpers.ParseDateString(item.Editor.Text);
			}
		}
		return new DateTime(1, 1, 1);
	}

	/// <summary>
	/// Returns empty both for an unknown name and for a field without a label.
	/// </summary>
	public string GetLabelText(string name)
	{
		foreach (InputField item in Fields)
		{
			if (item.Name == name)
			{
				return (item.Label != null) ? item.Label.Text : string.Empty;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Focusing an enabled editor runs OnEditorGotFocus, which moves CurrentIndex and selects all
	/// the text.
	/// </summary>
	public void FocusField(string name)
	{
		foreach (InputField item in Fields)
		{
			if (item.Name == name)
			{
				item.Editor.Focus();
				break;
			}
		}
	}

	/// <summary>
	/// Clears editors and hints without running validators, so labels keep their current color.
	/// </summary>
	public void ClearAll()
	{
		foreach (InputField item in Fields)
		{
			if (item.Editor != null)
			{
				item.Editor.Text = string.Empty;
			}
			if (item.Hint != null)
			{
				item.Hint.Text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Shortcut buttons follow their editors. Disabled editors are skipped by ValidateAll and are
	/// not matched by OnEditorGotFocus.
	/// </summary>
	public void SetEnabled(bool enabled)
	{
		foreach (InputField item in Fields)
		{
			item.Editor.IsEnabled = enabled;
			if (item.Rules == null)
			{
				continue;
			}
			foreach (ShortcutBinding2 binding in item.Rules)
			{
				if (binding.trigger != null)
				{
					binding.trigger.IsEnabled = enabled;
				}
			}
		}
	}

	/// <summary>
	/// The first match wins, and the result is -1 when no field has the name; on -1 RefreshField
	/// does nothing.
	/// </summary>
	public int IndexOf(string name)
	{
		int index = 0;
		foreach (InputField item in Fields)
		{
			if (item.Name == name)
			{
				return index;
			}
			index++;
		}
		return -1;
	}

	/// <summary>
	/// Walks the fields in list order and points CurrentIndex and CurrentFieldName at each one, so
	/// its validator reads the right editor. It stops at the first enabled field that fails, colors
	/// that field's label with InvalidBrush and focuses it; earlier fields that passed get their
	/// BorderBrush back. Every enabled field needs a Validator. Disabled fields are skipped, and if
	/// none is enabled the result is true.
	/// </summary>
	public bool ValidateAll()
	{
		bool valid = true;
		int index = 0;
		foreach (InputField item in Fields)
		{
			CurrentIndex = index;
			CurrentFieldName = item.Name;
			if (Fields[index].Editor.IsEnabled)
			{
				valid = item.Validator();
				if (!valid)
				{
					if (item.Label != null)
					{
						item.Label.Foreground = item.InvalidBrush;
					}
					item.Editor.Focus();
					break;
				}
				if (item.Label != null)
				{
					item.Label.Foreground = item.BorderBrush;
				}
			}
			index++;
		}
		return valid;
	}

	/// <summary>
	/// Validator for fields that accept any value; many aliases further down point here.
	/// </summary>
	public bool AlwaysValid()
	{
		return true;
	}

	/// <summary>
	/// Empty text passes; otherwise the text must contain both of the first two strings and not the
	/// third. No status message is written.
	/// </summary>
	public bool ValidateSeparators()
	{
		if (Fields[CurrentIndex].Editor.Text == string.Empty)
		{
			return true;
		}
		if (Fields[CurrentIndex].Editor.Text.Contains(StringTable.Get(-598184861)) && Fields[CurrentIndex].Editor.Text.Contains(StringTable.Get(-598095128)) && !Fields[CurrentIndex].Editor.Text.Contains(StringTable.Get(-598193052)))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// What counts as filled depends on the kind: non-empty text, a parsed number other than zero
	/// (so 0 fails), or a date that IsValidDateString accepts. Any other kind needs non-empty text.
	/// </summary>
	public bool ValidateRequired()
	{
		bool valid;
		if (Fields[CurrentIndex].GetCaption() == StringTable.Get(-598187740))
		{
			valid = Fields[CurrentIndex].Editor.Text != string.Empty;
		}
		else if (Fields[CurrentIndex].GetCaption() == StringTable.Get(-598201720))
		{
			valid = helpers.ParseLocaleDouble(Fields[CurrentIndex].Editor.Text.Replace(StringTable.Get(-598178689), string.Empty)) != 0.0;
		}
		else if (Fields[CurrentIndex].GetCaption() == StringTable.Get(-598181677))
		{
			valid = helpers.IsValidDateString(Fields[CurrentIndex].Editor.Text);
		}
		else
		{
			valid = Fields[CurrentIndex].Editor.Text != string.Empty;
		}
		if (!valid && this.InfoPanel != null && Fields[CurrentIndex].Label != null)
		{
			this.InfoPanel.statusLabel.Text = Fields[CurrentIndex].Label.Text + StringTable.Get(-598192519) + strings.Localize(StringTable.Get(-598057801));
		}
		return valid;
	}

	private void OnEditorGotFocus(object sender, RoutedEventArgs e)
	{
		// Disabled editors are not matched, so focusing one leaves CurrentIndex where it was.
		// Selecting all the text lets HandleKeyInput remove it before inserting the next key in
		// the kinds that rebuild text.
		int index = 0;
		foreach (InputField item in Fields)
		{
			if (sender == item.Editor && item.Editor.IsEnabled)
			{
				CurrentIndex = index;
				CurrentFieldName = item.Name;
				item.Editor.SelectAll();
				break;
			}
			index++;
		}
	}

	private void OnEditorLostFocus(object sender, RoutedEventArgs e)
	{
		// The validator runs with CurrentIndex on this field, even when the editor is disabled. A
		// pass clears the status line and restores the label color; a fail only recolors the label
		// and leaves the message the validator wrote. CurrentFieldName is cleared whether or not
		// the sender was found.
		int index = 0;
		foreach (InputField item in Fields)
		{
			if (sender == item.Editor)
			{
				CurrentIndex = index;
				if (item.Validator())
				{
					if (this.InfoPanel != null)
					{
						this.InfoPanel.statusLabel.Text = string.Empty;
					}
					if (item.Label != null)
					{
						item.Label.Foreground = item.BorderBrush;
					}
				}
				else if (item.Label != null)
				{
					item.Label.Foreground = item.InvalidBrush;
				}
				break;
			}
			index++;
		}
		CurrentFieldName = string.Empty;
	}

	/// <summary>
	/// The long overloads set every attribute from their arguments and never consult Section; this
	/// one formats the date, year 1 included.
	/// </summary>
	public InputField CreateField(string name, DateTime value, string description, string caption, int minLength, int maxLength, string prompt, ValidationHandler validator, TextBlock label, TextBox editor, List<ShortcutBinding2> rules = null, TextBox hint = null)
	{
		string text = helpers.FormatDate(value);
		return CreateField(name, text, description, caption, minLength, maxLength, prompt, validator, label, editor, rules, hint);
	}

	public InputField CreateField(string name, double value, string description, string caption, int minLength, int maxLength, string prompt, ValidationHandler validator, TextBlock label, TextBox editor, List<ShortcutBinding2> rules = null, TextBox hint = null)
	{
		// The number becomes text in the invariant culture, using the numeric-kind format string
		// followed by maxLength; maxLength 2 appends "2".
		string text = value.ToString(StringTable.Get(-598201720) + maxLength, System.Globalization.CultureInfo.InvariantCulture);
		return CreateField(name, text, description, caption, minLength, maxLength, prompt, validator, label, editor, rules, hint);
	}

	/// <summary>
	/// The result is not added to Fields, and it has to be in Fields before Initialize for the
	/// controller to wire it. Required and hidden start as false.
	/// </summary>
	public InputField CreateField(string name, string value, string description, string caption, int minLength, int maxLength, string prompt, ValidationHandler validator, TextBlock label, TextBox editor, List<ShortcutBinding2> rules = null, TextBox hint = null)
	{
		InputField field = new InputField
		{
			Name = name
		};
		field.SetCaption(caption);
		field.SetMinLength(minLength);
		field.SetMaxLength(maxLength);
		field.SetRequired(false);
		field.SetHidden(false);
		field.SetPrompt(prompt);
		field.Description = description;
		field.SetFormat(value);
		field.Validator = validator;
		field.Label = label;
		field.Editor = editor;
		field.Hint = hint;
		field.Rules = rules;
		return field;
	}

	public InputField CreateField(string name, DateTime value, ValidationHandler validator, TextBlock label, TextBox editor, List<ShortcutBinding2> rules = null, TextBox hint = null)
	{
		// A DateTime with year 1 becomes empty text.
		string text = ((value.Year != 1) ? helpers.FormatDate(value) : string.Empty);
		return CreateField(name, text, validator, label, editor, rules, hint);
	}

	public InputField CreateField(string name, double value, ValidationHandler validator, TextBlock label, TextBox editor, List<ShortcutBinding2> rules = null, TextBox hint = null)
	{
		// Zero becomes empty text. Other values use the current culture's ToString, and one string
		// in the result is then replaced with another.
		string text = ((value == 0.0) ? string.Empty : value.ToString()).Replace(StringTable.Get(-598178689), StringTable.Get(-598184861));
		return CreateField(name, text, validator, label, editor, rules, hint);
	}

	public InputField CreateField(string name, string value, ValidationHandler validator, TextBlock label, TextBox editor, List<ShortcutBinding2> rules = null, TextBox hint = null)
	{
		// When the lookup returns null, it is tried again on the next call.
		if (Section == null)
		{
			Section = lookup.GetSection(FormName);
		}
		InputField result;
		if (Section != null)
		{
			// A template field with the same name supplies the caption, lengths, flags, prompt and
			// description, while the value, validator, label, editor and rules come from the
			// arguments. Copying field by field leaves the section's own item unchanged.
			InputField template = FindSectionField(name);
			if (template != null)
			{
				InputField copy = new InputField
				{
					Name = template.Name
				};
				copy.SetCaption(template.GetCaption());
				copy.SetMinLength(template.GetMinLength());
				copy.SetMaxLength(template.GetMaxLength());
				copy.SetRequired(template.IsRequired());
				copy.SetHidden(template.IsHidden());
				copy.SetPrompt(template.GetPrompt());
				copy.Description = template.Description;
				copy.SetFormat(value);
				copy.Validator = validator;
				copy.Label = label;
				copy.Editor = editor;
				copy.Rules = rules;
				result = copy;
			}
			else
			{
				// Without a template, or further down without a Section, the field gets the text
				// kind, an empty prompt and minimum length 30, which Initialize turns into
				// MaxLength 30.
				InputField created = new InputField
				{
					Name = name
				};
				created.SetFormat(value);
				created.Validator = validator;
				created.Label = label;
				created.Editor = editor;
				created.SetCaption(StringTable.Get(-598187740));
				created.SetPrompt(string.Empty);
				created.SetMinLength(30);
				created.Rules = rules;
				result = created;
			}
		}
		else
		{
			InputField fallback = new InputField
			{
				Name = name
			};
			fallback.SetFormat(value);
			fallback.Validator = validator;
			fallback.Label = label;
			fallback.Editor = editor;
			fallback.SetCaption(StringTable.Get(-598187740));
			fallback.SetPrompt(string.Empty);
			fallback.SetMinLength(30);
			fallback.Rules = rules;
			result = fallback;
		}
		return result;
	}

	/// <summary>
	/// Requires Section to be set; returns the first item with the name, or null.
	/// </summary>
	public InputField FindSectionField(string name)
	{
		foreach (InputField item in Section.GetSectionItems())
		{
			if (item.Name == name)
			{
				return item;
			}
		}
		return null;
	}

	// The other names that the windows give the form's parts and steps.

	public Button CancelButton;

	public Button DeleteButton;

	public SaveHandler OnCancel;

	public SaveHandler OnDelete;

	private void OnCancelButtonClick(object sender, RoutedEventArgs e)
	{
		// Without an OnCancel handler the window closes; with one, it closes only when the handler
		// returns true.
		if (OnCancel == null || OnCancel())
		{
			Owner.Close();
		}
	}

	private void OnDeleteButtonClick(object sender, RoutedEventArgs e)
	{
		// Unlike cancel, delete closes the window only when a handler exists and returns true.
		if (OnDelete != null && OnDelete())
		{
			Owner.Close();
		}
	}

	/// <summary>
	/// DeleteCallback and helpButton both read and write OnDelete.
	/// </summary>
	public SaveHandler DeleteCallback { get => OnDelete; set => OnDelete = value; }

	public SaveHandler helpButton { get => OnDelete; set => OnDelete = value; }

	/// <summary>
	/// Each name from here down reads and writes one field above, so setting any alias changes that
	/// field for all the others.
	/// </summary>
	public Window Window { get => Owner; set => Owner = value; }

	public Window OwnerWindow { get => Owner; set => Owner = value; }

	public Window ParentWindow { get => Owner; set => Owner = value; }

	public Window HostWindow { get => Owner; set => Owner = value; }

	public Window Host { get => Owner; set => Owner = value; }

	public Window FormWindow { get => Owner; set => Owner = value; }

	public Window FormBaseWindow { get => Owner; set => Owner = value; }

	public Window View { get => Owner; set => Owner = value; }

	public Window ownWindow { get => Owner; set => Owner = value; }

	public Window btw { get => Owner; set => Owner = value; }

	/// <summary>
	/// These share TableName with FormName, so setting any of them before Section is loaded changes
	/// the name CreateField looks Section up by.
	/// </summary>
	public string Title { get => TableName; set => TableName = value; }

	public string SettingsName { get => TableName; set => TableName = value; }

	public string FormBaseID { get => TableName; set => TableName = value; }

	public string SourceName { get => TableName; set => TableName = value; }

	public string TableCode { get => TableName; set => TableName = value; }

	public string tmpMaskName { get => TableName; set => TableName = value; }

	public string btn { get => TableName; set => TableName = value; }

	/// <summary>
	/// Both read and write CurrentIndex, the field the validators read.
	/// </summary>
	public int CurrentField { get => CurrentIndex; set => CurrentIndex = value; }

	public int btx { get => CurrentIndex; set => CurrentIndex = value; }

	/// <summary>
	/// Initialize reads the mode once, so changing it afterwards neither enables nor disables
	/// editors.
	/// </summary>
	public EditMode FormSwitch { get => Mode; set => Mode = value; }

	public EditMode MethodId { get => Mode; set => Mode = value; }

	public EditMode buf { get => Mode; set => Mode = value; }

	/// <summary>
	/// These all hold the single callback that Initialize invokes once after wiring.
	/// </summary>
	public LoadHandler LoadAction { get => OnLoad; set => OnLoad = value; }

	public LoadHandler LoadCallback { get => OnLoad; set => OnLoad = value; }

	public LoadHandler Loader { get => OnLoad; set => OnLoad = value; }

	public LoadHandler OnRefresh { get => OnLoad; set => OnLoad = value; }

	public LoadHandler Refresh { get => OnLoad; set => OnLoad = value; }

	public LoadHandler RefreshMethod { get => OnLoad; set => OnLoad = value; }

	public LoadHandler OnPrepare { get => OnLoad; set => OnLoad = value; }

	public LoadHandler clsHelper { get => OnLoad; set => OnLoad = value; }

	public LoadHandler bua { get => OnLoad; set => OnLoad = value; }

	/// <summary>
	/// Every Save alias holds the callback that OnSaveButtonClick calls after ValidateAll passes.
	/// </summary>
	public SaveHandler Save { get => OnSave; set => OnSave = value; }

	public SaveHandler SaveAction { get => OnSave; set => OnSave = value; }

	public SaveHandler SaveCallback { get => OnSave; set => OnSave = value; }

	public SaveHandler SaveMethod { get => OnSave; set => OnSave = value; }

	public SaveHandler Saver { get => OnSave; set => OnSave = value; }

	public SaveHandler catchAction { get => OnSave; set => OnSave = value; }

	public SaveHandler btz { get => OnSave; set => OnSave = value; }

	/// <summary>
	/// All of these names hold the one InfoPanel whose status label the validators write.
	/// </summary>
	public App.Records.InfoControl Info { get => InfoPanel; set => InfoPanel = value; }

	public App.Records.InfoControl InfoBar { get => InfoPanel; set => InfoPanel = value; }

	public App.Records.InfoControl InfoControl { get => InfoPanel; set => InfoPanel = value; }

	public App.Records.InfoControl InfoPane { get => InfoPanel; set => InfoPanel = value; }

	public App.Records.InfoControl MessagePanel { get => InfoPanel; set => InfoPanel = value; }

	public App.Records.InfoControl StatusBar { get => InfoPanel; set => InfoPanel = value; }

	public App.Records.InfoControl StatusControl { get => InfoPanel; set => InfoPanel = value; }

	public App.Records.InfoControl StatusInfo { get => InfoPanel; set => InfoPanel = value; }

	public App.Records.InfoControl StatusPane { get => InfoPanel; set => InfoPanel = value; }

	public App.Records.InfoControl StatusPanel { get => InfoPanel; set => InfoPanel = value; }

	public App.Records.InfoControl Toolbar { get => InfoPanel; set => InfoPanel = value; }

	public App.Records.InfoControl ButtonBar { get => InfoPanel; set => InfoPanel = value; }

	public App.Records.InfoControl ExtraHost { get => InfoPanel; set => InfoPanel = value; }

	public App.Records.InfoControl PreviewControl { get => InfoPanel; set => InfoPanel = value; }

	public App.Records.InfoControl ParentForm { get => InfoPanel; set => InfoPanel = value; }

	public App.Records.InfoControl bub { get => InfoPanel; set => InfoPanel = value; }

	public App.Records.InfoControl FormWindowClick { get => InfoPanel; set => InfoPanel = value; }

	/// <summary>
	/// Every button alias here, CloseButton and ExitButton included, is the save button: its click
	/// validates and saves before the window closes.
	/// </summary>
	public Button ActionButton { get => SaveButton; set => SaveButton = value; }

	public Button ConfirmButton { get => SaveButton; set => SaveButton = value; }

	public Button ConfirmControl { get => SaveButton; set => SaveButton = value; }

	public Button OkButton { get => SaveButton; set => SaveButton = value; }

	public Button SubmitButton { get => SaveButton; set => SaveButton = value; }

	public Button SubmitControl { get => SaveButton; set => SaveButton = value; }

	public Button SaveControl { get => SaveButton; set => SaveButton = value; }

	public Button CommitButton { get => SaveButton; set => SaveButton = value; }

	public Button DefaultButton { get => SaveButton; set => SaveButton = value; }

	public Button CheckButton { get => SaveButton; set => SaveButton = value; }

	public Button ExecuteButton { get => SaveButton; set => SaveButton = value; }

	public Button ExitButton { get => SaveButton; set => SaveButton = value; }

	public Button ExtraButton { get => SaveButton; set => SaveButton = value; }

	public Button CloseButton { get => SaveButton; set => SaveButton = value; }

	public Button closeButton { get => SaveButton; set => SaveButton = value; }

	public Button CurrentComponent { get => SaveButton; set => SaveButton = value; }

	public Button buc { get => SaveButton; set => SaveButton = value; }

	/// <summary>
	/// Replacing the list through any alias after Initialize leaves the old editors' handlers
	/// attached and the new editors unwired.
	/// </summary>
	public List<InputField> bud { get => Fields; set => Fields = value; }

	public List<InputField> FormComponents { get => Fields; set => Fields = value; }

	public List<InputField> Parameters { get => Fields; set => Fields = value; }

	public List<InputField> lfInput { get => Fields; set => Fields = value; }

	/// <summary>
	/// Each of these runs Initialize, including the parameterless CreateField, which creates no
	/// field.
	/// </summary>
	public void Build() => Initialize();

	public void Start() => Initialize();

	public void InitializeFields() => Initialize();

	public void FormReady() => Initialize();

	public void Activate() => Initialize();

	public void PrepareFields() => Initialize();

	public void CreateField() => Initialize();




	public void SetFieldValue(string name, string value) => SetValue(name, value);







	/// <summary>
	/// Build, AddField, FormComponent and CreateDateField forward to the long CreateField overload
	/// for the same value type, and none of them adds the field to Fields.
	/// </summary>
	public InputField Build(string name, string value, string description, string caption, int minLength, int maxLength, string prompt, ValidationHandler validator, TextBlock label, TextBox editor, List<ShortcutBinding2> rules = null, TextBox hint = null) => CreateField(name, value, description, caption, minLength, maxLength, prompt, validator, label, editor, rules, hint);

	public InputField Build(string name, double value, string description, string caption, int minLength, int maxLength, string prompt, ValidationHandler validator, TextBlock label, TextBox editor, List<ShortcutBinding2> rules = null, TextBox hint = null) => CreateField(name, value, description, caption, minLength, maxLength, prompt, validator, label, editor, rules, hint);

	public InputField Build(string name, DateTime value, string description, string caption, int minLength, int maxLength, string prompt, ValidationHandler validator, TextBlock label, TextBox editor, List<ShortcutBinding2> rules = null, TextBox hint = null) => CreateField(name, value, description, caption, minLength, maxLength, prompt, validator, label, editor, rules, hint);

	public InputField AddField(string name, DateTime value, string description, string caption, int minLength, int maxLength, string prompt, ValidationHandler validator, TextBlock label, TextBox editor, List<ShortcutBinding2> rules = null, TextBox hint = null) => CreateField(name, value, description, caption, minLength, maxLength, prompt, validator, label, editor, rules, hint);

	public InputField AddField(string name, double value, string description, string caption, int minLength, int maxLength, string prompt, ValidationHandler validator, TextBlock label, TextBox editor, List<ShortcutBinding2> rules = null, TextBox hint = null) => CreateField(name, value, description, caption, minLength, maxLength, prompt, validator, label, editor, rules, hint);

	public InputField AddField(string name, string value, string description, string caption, int minLength, int maxLength, string prompt, ValidationHandler validator, TextBlock label, TextBox editor, List<ShortcutBinding2> rules = null, TextBox hint = null) => CreateField(name, value, description, caption, minLength, maxLength, prompt, validator, label, editor, rules, hint);

	public InputField FormComponent(string name, DateTime value, string description, string caption, int minLength, int maxLength, string prompt, ValidationHandler validator, TextBlock label, TextBox editor, List<ShortcutBinding2> rules = null, TextBox hint = null) => CreateField(name, value, description, caption, minLength, maxLength, prompt, validator, label, editor, rules, hint);

	public InputField FormComponent(string name, string value, string description, string caption, int minLength, int maxLength, string prompt, ValidationHandler validator, TextBlock label, TextBox editor, List<ShortcutBinding2> rules = null, TextBox hint = null) => CreateField(name, value, description, caption, minLength, maxLength, prompt, validator, label, editor, rules, hint);

	public InputField CreateDateField(string name, DateTime value, string description, string caption, int minLength, int maxLength, string prompt, ValidationHandler validator, TextBlock label, TextBox editor, List<ShortcutBinding2> rules = null, TextBox hint = null) => CreateField(name, value, description, caption, minLength, maxLength, prompt, validator, label, editor, rules, hint);

	/// <summary>
	/// All of these forward to GetText(name), so GetOriginalValue also returns the editor's current
	/// text.
	/// </summary>
	public string GetFieldText(string name) => GetText(name);

	public string GetFieldValue(string name) => GetText(name);

	public string GetValue(string name) => GetText(name);

	/// <summary>
	/// GetValue without arguments is the date validator, not a getter, and it reads the current
	/// field.
	/// </summary>
	public bool GetValue() => ValidateDate();

	public string GetString(string name) => GetText(name);

	public string GetTextValue(string name) => GetText(name);

	public string GetFieldData(string name) => GetText(name);

	public string GetOriginalValue(string name) => GetText(name);



	/// <summary>
	/// These parse the same way as GetNumber(name), and an unknown name gives 0.
	/// </summary>
	public double GetDouble(string name) => GetNumber(name);

	public double GetNumericValue(string name) => GetNumber(name);

	public double GetFieldDouble(string name) => GetNumber(name);

	public double GetNumberText(string name) => GetNumber(name);


	public DateTime GetDateValue(string name) => GetDate(name);

	public DateTime GetFieldDate(string name) => GetDate(name);


	public int IndexOfField(string name) => IndexOf(name);

	public int FieldIndex(string name) => IndexOf(name);

	public int FindField(string name) => IndexOf(name);


	/// <summary>
	/// These return the label's text, not the caption that picks the field's kind.
	/// </summary>
	public string GetFieldCaption(string name) => GetLabelText(name);

	public string GetLabel(string name) => GetLabelText(name);

	public string GetCaption(string name) => GetLabelText(name);

	/// <summary>
	/// All of these, ShowLookup and HandleKey included, open the date picker for the current field
	/// and return true.
	/// </summary>
	public bool PickDate() => PickDateForCurrent();

	public bool OpenPicker() => PickDateForCurrent();

	public bool ShowCalendar() => PickDateForCurrent();

	public bool OnDatePickerKey() => PickDateForCurrent();


	public bool ShowLookup() => PickDateForCurrent();

	public bool HandleKey() => PickDateForCurrent();







	/// <summary>
	/// Same five-character shape check as ValidateTime.
	/// </summary>
	public bool ValidateClock() => ValidateTime();

	/// <summary>
	/// These accept every value, ValidateOptional and DefaultValidation included.
	/// </summary>
	public bool AcceptAny() => AlwaysValid();

	public bool AcceptText() => AlwaysValid();

	public bool AcceptValue() => AlwaysValid();

	public bool DefaultAction() => AlwaysValid();

	public bool ValidateOptional() => AlwaysValid();

	public bool CheckOptional() => AlwaysValid();

	public bool ValidateDefault() => AlwaysValid();

	public bool DefaultValidate() => AlwaysValid();

	public bool DefaultValidation() => AlwaysValid();

	public bool DefaultValidator() => AlwaysValid();

	public bool TextValidator() => AlwaysValid();

	/// <summary>
	/// All of these apply ValidateRequired, so ValidateNumber, ValidateYear and the rest check only
	/// that the field is filled for its kind, not the range of its value.
	/// </summary>
	public bool ValidateField() => ValidateRequired();

	public bool ValidateText() => ValidateRequired();

	public bool ValidateNotEmpty() => ValidateRequired();

	public bool CheckRequired() => ValidateRequired();

	public bool RequireText() => ValidateRequired();

	public bool RequireValue() => ValidateRequired();

	public bool ValidateInput() => ValidateRequired();

	public bool CheckField() => ValidateRequired();

	public bool ValidateCode() => ValidateRequired();

	public bool CheckCode() => ValidateRequired();

	public bool ValidateNumber() => ValidateRequired();

	public bool ValidateDecimal() => ValidateRequired();

	public bool ValidateAmount() => ValidateRequired();

	public bool ValidateInteger() => ValidateRequired();

	public bool ValidateDigits() => ValidateRequired();

	public bool ValidateYear() => ValidateRequired();
}
