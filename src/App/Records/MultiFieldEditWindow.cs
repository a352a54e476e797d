/*
 * Shows a WPF dialog that inserts, edits or deletes one row keyed by three fields (name, code,
 * owner), along with notes, a date and an active flag. The constructor either adopts a parent
 * QueryView or builds its own in insert mode. Setup then registers each input with a
 * FormController, which calls back into the validators, OnLoaded and Save. The validators are
 * chained: the code check reruns the name check, and the owner check reruns both, so a later key
 * is accepted only when the earlier ones pass. Save writes through one transaction and either
 * refreshes the parent grid or, for a standalone insert, keeps the new key for GetRecord.
 */
using System;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Shared;

namespace App.Records;

public sealed partial class MultiFieldEditWindow : BaseWindow
{
	private readonly CommonHelpers helpers = new CommonHelpers();

	/// <summary>
	/// The shared connection is used by the validation queries and by Save's transaction.
	/// </summary>
	private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));

	private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

	private readonly DataLookup lookup = new DataLookup();

	private readonly QueryView view;

	/// <summary>
	/// Filled only by a successful insert when no parent view was given, and handed back through
	/// GetRecord.
	/// </summary>
	private readonly IdentityHolder record = new IdentityHolder();

	private FormController form;

	/// <summary>
	/// True when a caller's grid owns this dialog. False when the window made its own view.
	/// </summary>
	private readonly bool fromView;

	public MultiFieldEditWindow(QueryView parentView)
	{
		InitializeComponent();
		if (parentView != null)
		{
			view = parentView;
			fromView = true;
		}
		else
		{
			// Without a parent grid the window creates its own view and always starts in insert
			// mode, so Save later fills record instead of refreshing a grid.
			view = new QueryView(this, strings.Localize(StringTable.Get(-598053971)))
			{
				PendingAction = EditMode.Insert
			};
			fromView = false;
		}
		Setup(view);
	}

	private void Setup(QueryView queryView)
	{
		string[] array = new string[3]
		{
			strings.Localize(StringTable.Get(-598084967)),
			strings.Localize(StringTable.Get(-598084972)),
			strings.Localize(StringTable.Get(-598084957))
		};
		// The mode's integer value picks one of the three localized labels, so it must be 0, 1 or
		// 2 or the indexing throws IndexOutOfRangeException.
		base.Title = queryView.GetTitle() + StringTable.Get(-598194988) + array[(int)queryView.PendingAction];
		form = new FormController
		{
			TableName = StringTable.Get(-598053978),
			Window = this,
			OnLoad = OnLoaded,
			Mode = queryView.PendingAction,
			OnSave = Save,
			InfoPanel = errorPanel,
			ActionButton = actionButton
		};
		// In insert mode each field starts empty. Otherwise it is seeded from the parent view's
		// selected row under the same column name. F1 in the box runs the lookup handler.
		form.Fields.Add(form.CreateField(StringTable.Get(-598170018), (queryView.PendingAction == EditMode.Insert) ? string.Empty : queryView.GetSelectedValue(StringTable.Get(-598170018)), ValidateName, nameLabel, nameBox, new List<ShortcutBinding2>
		{
			new ShortcutBinding2
			{
				key = Key.F1,
				handler = ShowNameLookup
			}
		}, null));
		form.Fields.Add(form.CreateField(StringTable.Get(-598086568), (queryView.PendingAction == EditMode.Insert) ? string.Empty : queryView.GetSelectedValue(StringTable.Get(-598086568)), ValidateCode, codeLabel, codeBox, new List<ShortcutBinding2>
		{
			new ShortcutBinding2
			{
				key = Key.F1,
				handler = ShowCodeLookup
			}
		}, null));
		form.Fields.Add(form.CreateField(StringTable.Get(-598086570), (queryView.PendingAction == EditMode.Insert) ? string.Empty : queryView.GetSelectedValue(StringTable.Get(-598086570)), ValidateOwner, ownerLabel, ownerBox, new List<ShortcutBinding2>
		{
			new ShortcutBinding2
			{
				key = Key.F1,
				handler = ShowOwnerLookup
			}
		}, null));
		form.Fields.Add(form.CreateField(StringTable.Get(-598170004), (queryView.PendingAction == EditMode.Insert) ? string.Empty : queryView.GetSelectedValue(StringTable.Get(-598170004)), form.TextValidator, notesLabel, notesBox, null, null));
		form.Fields.Add(form.CreateField(StringTable.Get(-598164453), (queryView.PendingAction == EditMode.Insert) ? string.Empty : queryView.GetSelectedValue(StringTable.Get(-598164453)), form.TextValidator, dateLabel, dateBox, null, null));
		form.Initialize();
	}

	private bool ShowNameLookup()
	{
		// Holding Shift while pressing F1 opens a record window where the user can pick or create
		// an entry, instead of the plain lookup list.
		if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
		{
			CodeWindow codeWindow = new CodeWindow(null)
			{
				Owner = this,
				WindowStartupLocation = WindowStartupLocation.CenterOwner
			};
			codeWindow.ShowDialog();
			IdentityHolder selected = codeWindow.GetModel();
			// The box is copied only when a non-empty id comes back, so closing the window without
			// a choice leaves the current text alone.
			if (selected.Id != null && selected.Id != string.Empty)
			{
				nameBox.Text = selected.Id;
				nameDetailBox.Text = selected.GetTag();
			}
		}
		else
		{
			// The lookup dialog is given nameBox and writes the chosen value into it directly.
			LookupDialog lookupDialog = new LookupDialog(StringTable.Get(-598109717), new List<string>
			{
				StringTable.Get(-598109902)
			}, nameBox, DialogMode.Select);
			lookupDialog.Owner = this;
			lookupDialog.ShowDialog();
		}
		return true;
	}

	private void NameLookupButton_Click(object sender, RoutedEventArgs e)
	{
		LookupDialog lookupDialog = new LookupDialog(StringTable.Get(-598109717), new List<string>
		{
			StringTable.Get(-598109902)
		}, nameBox, DialogMode.Select);
		lookupDialog.Owner = this;
		lookupDialog.ShowDialog();
		nameBox.Focus();
	}

	private bool ValidateName()
	{
		List<QueryParameter> list = new List<QueryParameter>();
		list.Add(new QueryParameter());
		list[0].Name = StringTable.Get(-598109902);
		list[0].Value = string.Empty;
		string text;
		// The typed name is checked against the lookup source under ValidationMode.MustExist. The
		// matching description comes back through the out parameter and is shown next to the box,
		// even when the check fails.
		bool result = lookup.ExecuteLookupValue(form, StringTable.Get(-598170018), form.GetFieldText(StringTable.Get(-598170018)), 10, ValidationMode.MustExist, StringTable.Get(-598109760), list, StringTable.Get(-598109731), out text);
		nameDetailBox.Text = text;
		return result;
	}

	private bool ShowCodeLookup()
	{
		if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
		{
			RecordEditWindow11 recordEditWindow = new RecordEditWindow11(null)
			{
				Owner = this,
				WindowStartupLocation = WindowStartupLocation.CenterOwner
			};
			recordEditWindow.ShowDialog();
			IdentityHolder selected = recordEditWindow.GetResult();
			if (selected.Id != null && selected.Id != string.Empty)
			{
				codeBox.Text = selected.Id;
				codeDetailBox.Text = selected.GetTag();
			}
		}
		else
		{
			// Single quotes in the name are doubled so that it can sit inside a quoted literal in
			// the formatted filter given to the code lookup.
			string text = string.Format(StringTable.Get(-598053965), nameBox.Text.Replace("'", "''"));
			LookupDialog lookupDialog = new LookupDialog(StringTable.Get(-598054309), new List<string>
			{
				StringTable.Get(-598110005)
			}, text, codeBox, DialogMode.Select);
			lookupDialog.Owner = this;
			lookupDialog.ShowDialog();
			codeBox.Focus();
		}
		return true;
	}

	private void CodeLookupButton_Click(object sender, RoutedEventArgs e)
	{
		string text = string.Format(StringTable.Get(-598053965), nameBox.Text.Replace("'", "''"));
		LookupDialog lookupDialog = new LookupDialog(StringTable.Get(-598054309), new List<string>
		{
			StringTable.Get(-598110005)
		}, text, codeBox, DialogMode.Select);
		lookupDialog.Owner = this;
		lookupDialog.ShowDialog();
		codeBox.Focus();
	}

	private bool ValidateCode()
	{
		// The code is only checked once the name passes, because the query below uses the current
		// name as a parameter.
		bool num = ValidateName();
		if (num)
		{
			List<QueryParameter> list = new List<QueryParameter>();
			list.Add(new QueryParameter());
			list[0].Name = StringTable.Get(-598109783);
			list[0].Value = nameBox.Text;
			list.Add(new QueryParameter());
			list[1].Name = StringTable.Get(-598110005);
			list[1].Value = codeBox.Text;
			// The query runs with name and code as parameters. A true Status is taken as a match,
			// and the description column is then read into the detail box.
			MyQuery myQuery = connection.AddQuery(StringTable.Get(-598109984), list, true);
			num = myQuery.Status;
			if (num)
			{
				codeDetailBox.Text = myQuery.FieldGet(StringTable.Get(-598109998));
			}
			else
			{
				errorPanel.statusLabel.Text = strings.Localize(StringTable.Get(-598054315)) + codeBox.Text;
			}
			// The query is freed on both the success and the failure path.
			myQuery.FreeQuery();
		}
		return num;
	}

	private bool ShowOwnerLookup()
	{
		if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
		{
			ItemEditWindow4 itemEditWindow = new ItemEditWindow4(null)
			{
				Owner = this,
				WindowStartupLocation = WindowStartupLocation.CenterOwner
			};
			itemEditWindow.ShowDialog();
			IdentityHolder selected = itemEditWindow.GetRecord();
			if (selected.Id != null && selected.Id != string.Empty)
			{
				ownerBox.Text = selected.Id;
				ownerDetailBox.Text = selected.GetTag();
			}
		}
		else
		{
			LookupDialog lookupDialog = new LookupDialog(StringTable.Get(-598052902), new List<string>
			{
				StringTable.Get(-598053083)
			}, ownerBox, DialogMode.Select);
			lookupDialog.Owner = this;
			lookupDialog.ShowDialog();
			ownerBox.Focus();
		}
		return true;
	}

	private void OwnerLookupButton_Click(object sender, RoutedEventArgs e)
	{
		LookupDialog lookupDialog = new LookupDialog(StringTable.Get(-598052902), new List<string>
		{
			StringTable.Get(-598053083)
		}, ownerBox, DialogMode.Select);
		lookupDialog.Owner = this;
		lookupDialog.ShowDialog();
		ownerBox.Focus();
	}

	private bool ValidateOwner()
	{
		// Name and code are validated again first (ValidateCode itself reruns ValidateName), so
		// the owner is accepted only when the whole key chain is valid.
		bool num = ValidateName();
		if (num)
		{
			num = ValidateCode();
			if (num)
			{
				List<QueryParameter> list = new List<QueryParameter>();
				list.Add(new QueryParameter());
				list[0].Name = StringTable.Get(-598053083);
				list[0].Value = string.Empty;
				string text;
				// The owner must be filled in (ValidationMode.Required), and its description is
				// shown beside the box through the out value.
				num = lookup.ExecuteLookupValue(form, StringTable.Get(-598086570), form.GetFieldText(StringTable.Get(-598086570)), 3, ValidationMode.Required, StringTable.Get(-598053069), list, StringTable.Get(-598052916), out text);
				ownerDetailBox.Text = text;
				if (num)
				{
					string text2 = StringTable.Get(-598054300);
					list.Clear();
					list.Add(new QueryParameter());
					list[0].Name = StringTable.Get(-598170018);
					list[0].Value = nameBox.Text;
					list.Add(new QueryParameter());
					list[1].Name = StringTable.Get(-598086568);
					list[1].Value = codeBox.Text;
					list.Add(new QueryParameter());
					list[2].Name = StringTable.Get(-598086570);
					list[2].Value = ownerBox.Text;
					MyQuery myQuery = connection.AddQuery(text2, list, true);
					// This is the opposite of ValidateCode: the field passes only when the query
					// on all three keys reports no result. Otherwise a localized message appears
					// in the status label.
					num = !myQuery.Status;
					if (!num)
					{
						errorPanel.statusLabel.Text = strings.Localize(StringTable.Get(-598110252));
					}
					myQuery.FreeQuery();
				}
				else
				{
					errorPanel.statusLabel.Text = strings.Localize(StringTable.Get(-598054315)) + ownerBox.Text;
				}
			}
		}
		return num;
	}

	private bool Save()
	{
		string condition = StringTable.Get(-598054345);
		List<QueryParameter> parameters = new List<QueryParameter>();
		parameters.Add(new QueryParameter());
		parameters[0].Name = StringTable.Get(-598170018);
		parameters[0].Value = nameBox.Text;
		parameters.Add(new QueryParameter());
		parameters[1].Name = StringTable.Get(-598086568);
		parameters[1].Value = codeBox.Text;
		parameters.Add(new QueryParameter());
		parameters[2].Name = StringTable.Get(-598086570);
		parameters[2].Value = ownerBox.Text;
		// The same condition text and parameter list drive this query and the later Update or
		// Delete, so all three target the same three-key row.
		MyQuery myQuery = connection.AddQuery(StringTable.Get(-598054145) + condition, parameters, true);
		DbTransaction transaction = connection.BeginTransaction();
		// Field info is cleared before FieldPut. The key columns are written only on insert,
		// because OnLoaded locks them in the other modes.
		myQuery.ClearFieldsInfo();
		if (form.Mode == EditMode.Insert)
		{
			myQuery.FieldPut(StringTable.Get(-598170018), nameBox.Text);
			myQuery.FieldPut(StringTable.Get(-598086568), codeBox.Text);
			myQuery.FieldPut(StringTable.Get(-598086570), ownerBox.Text);
		}
		myQuery.FieldPut(StringTable.Get(-598170004), notesBox.Text);
		myQuery.FieldPut(StringTable.Get(-598169990), helpers.CheckBoxToFlag(activeCheckBox));
		myQuery.FieldPut(StringTable.Get(-598164453), dateBox.Text, true);
		int num;
		if (form.Mode == EditMode.Insert)
		{
			num = myQuery.Insert(form.TableName, transaction);
		}
		else if (form.Mode == EditMode.Edit)
		{
			num = myQuery.Update(form.TableName, condition, parameters, transaction);
		}
		else
		{
			// Any mode other than Insert or Edit is handled as a delete.
			num = myQuery.Delete(form.TableName, condition, parameters, transaction);
		}
		// A non-negative result is committed. A negative one rolls the transaction back.
		if (num >= 0)
		{
			view.NeedsRefresh = connection.Commit(transaction);
			// A commit that returns false is turned into a failure result of -1.
			if (!view.NeedsRefresh)
			{
				num = -1;
			}
			else if (!fromView && view.PendingAction == EditMode.Insert)
			{
				record.Id = nameBox.Text;
				record.SetTag(codeBox.Text);
				view.NeedsRefresh = fromView;
			}
			else
			{
				view.RefreshGrid();
			}
		}
		else
		{
			connection.Rollback(transaction);
		}
		myQuery.FreeQuery();
		return form.Mode != EditMode.Insert && num >= 0;
	}

	private bool OnLoaded()
	{
		if (form.Mode == EditMode.Edit || form.Mode == EditMode.Delete)
		{
			// The name description comes from the parent of the parent view. The code and owner
			// descriptions come from the view itself.
			nameDetailBox.Text = view.ParentView.GetSelectedValue(StringTable.Get(-598109731));
			codeDetailBox.Text = view.GetSelectedValue(StringTable.Get(-598109998));
			ownerDetailBox.Text = view.GetSelectedValue(StringTable.Get(-598052916));
			nameLookupButton.IsEnabled = false;
			codeLookupButton.IsEnabled = false;
			ownerLookupButton.IsEnabled = false;
			// In edit and delete modes the three key editors and lookup buttons are disabled,
			// because those values identify the row being changed.
			form.Fields[form.IndexOfField(StringTable.Get(-598170018))].Editor.IsEnabled = false;
			form.Fields[form.IndexOfField(StringTable.Get(-598086568))].Editor.IsEnabled = false;
			form.Fields[form.IndexOfField(StringTable.Get(-598086570))].Editor.IsEnabled = false;
			// The box is ticked only when the stored flag text equals one particular table string.
			// Any other value leaves it unticked.
			activeCheckBox.IsChecked = view.GetSelectedValue(StringTable.Get(-598169990)) == StringTable.Get(-598180542);
			if (form.Mode == EditMode.Delete)
			{
				activeCheckBox.IsEnabled = false;
				// Delete mode also disables every field editor and the checkbox, leaving the form
				// read-only before confirmation.
				foreach (InputField item in form.Fields)
				{
					item.Editor.IsEnabled = false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Returns the holder filled by a standalone insert. In every other case it is the empty holder
	/// created with the window.
	/// </summary>
	public IdentityHolder GetRecord()
	{
		return record;
	}
}
