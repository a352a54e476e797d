/*
 * Shows a WPF dialog that inserts, edits or deletes a row with one key field and one further text
 * field. As in the three-key window, the constructor adopts a parent QueryView or makes its own in
 * insert mode, and Setup hands the fields, OnLoaded and Save to a FormController. Delete first
 * runs a second query inside the same transaction and deletes only when that query reports no
 * result.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;

namespace App.Records;

public sealed partial class SingleFieldEditWindow2 : BaseWindow
{
	private readonly CommonHelpers helpers = new CommonHelpers();

	private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));

	private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

	private readonly DataLookup lookup = new DataLookup();

	private readonly QueryView view;

	private readonly IdentityHolder record = new IdentityHolder();

	private FormController form;

	private readonly bool fromView;

	public SingleFieldEditWindow2(QueryView parentView)
	{
		InitializeComponent();
		if (parentView != null)
		{
			view = parentView;
			fromView = true;
		}
		else
		{
			view = new QueryView(this, strings.Localize(StringTable.Get(-598092884)))
			{
				PendingAction = EditMode.Insert
			};
			fromView = false;
		}
		Setup(view);
	}

	private void Setup(QueryView queryView)
	{
		// The key is read from the selected row once, and Setup uses it as the name field's
		// starting value. Insert mode starts with an empty string.
		string text = ((queryView.PendingAction != EditMode.Insert) ? queryView.GetSelectedValue(StringTable.Get(-598187528)) : string.Empty);
		string[] array = new string[3]
		{
			strings.Localize(StringTable.Get(-598084967)),
			strings.Localize(StringTable.Get(-598084972)),
			strings.Localize(StringTable.Get(-598084957))
		};
		base.Title = queryView.GetTitle() + StringTable.Get(-598194988) + array[(int)queryView.PendingAction];
		form = new FormController
		{
			TableName = StringTable.Get(-598187644),
			Window = this,
			OnLoad = OnLoaded,
			Mode = queryView.PendingAction,
			OnSave = Save,
			InfoPanel = errorPanel,
			ActionButton = actionButton
		};
		form.Fields.Add(form.CreateField(StringTable.Get(-598187528), text, ValidateName, nameLabel, nameBox, new List<ShortcutBinding2>
		{
			new ShortcutBinding2
			{
				key = Key.F1,
				handler = ShowNameLookup
			}
		}, null));
		form.Fields.Add(form.CreateField(StringTable.Get(-598187530), (queryView.PendingAction == EditMode.Insert) ? string.Empty : queryView.GetSelectedValue(StringTable.Get(-598187530)), form.DefaultValidator, codeLabel, codeBox, null, null));
		form.Initialize();
	}

	private bool ShowNameLookup()
	{
		LookupDialog lookupDialog = new LookupDialog(StringTable.Get(-598187538), new List<string>
		{
			StringTable.Get(-598187528)
		}, nameBox, DialogMode.Select);
		lookupDialog.Owner = this;
		lookupDialog.ShowDialog();
		return true;
	}

	private bool ValidateName()
	{
		List<QueryParameter> list = new List<QueryParameter>();
		list.Add(new QueryParameter());
		list[0].Name = StringTable.Get(-598187528);
		list[0].Value = string.Empty;
		// The key is checked through ExecuteUpdate against this form's own table, with a required
		// value and an empty-valued parameter.
		return lookup.ExecuteUpdate(form, StringTable.Get(-598187528), form.GetFieldText(StringTable.Get(-598187528)), 2, ValidationMode.Required, form.TableName, list);
	}

	private bool Save()
	{
		string condition = StringTable.Get(-598092871);
		List<QueryParameter> parameters = new List<QueryParameter>();
		parameters.Add(new QueryParameter());
		parameters[0].Name = StringTable.Get(-598187528);
		parameters[0].Value = nameBox.Text;
		// One condition string and parameter list serve both this query and the later Update or
		// Delete calls.
		MyQuery myQuery = connection.AddQuery(StringTable.Get(-598093235) + condition, parameters, true);
		DbTransaction transaction = connection.BeginTransaction();
		myQuery.ClearFieldsInfo();
		if (form.Mode == EditMode.Insert)
		{
			// The key column is written only on insert, since OnLoaded locks it for edit and
			// delete.
			myQuery.FieldPut(StringTable.Get(-598187528), nameBox.Text);
		}
		myQuery.FieldPut(StringTable.Get(-598187530), codeBox.Text);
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
			List<QueryParameter> usageParameters = new List<QueryParameter>();
			usageParameters.Add(new QueryParameter());
			usageParameters[0].Name = StringTable.Get(-598191372);
			usageParameters[0].Value = nameBox.Text;
			// This query runs on the open transaction with the key as its only parameter.
			MyQuery usageQuery = connection.AddQuery(transaction, StringTable.Get(-598093203), usageParameters, true);
			// The delete happens only when the check query reports no result. Otherwise the result
			// is -1, which leads to a rollback below.
			num = ((!usageQuery.Status) ? myQuery.Delete(form.TableName, condition, parameters, transaction) : (-1));
			usageQuery.FreeQuery();
		}
		if (num >= 0)
		{
			// A commit that returns false is turned into a failure result of -1.
			view.NeedsRefresh = connection.Commit(transaction);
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
		// Reports success for any mode whose write and commit both succeeded.
		return num >= 0;
	}

	private bool OnLoaded()
	{
		if (form.Mode == EditMode.Edit || form.Mode == EditMode.Delete)
		{
			// The key editor is locked in edit and delete modes. Delete mode then disables every
			// editor.
			form.Fields[form.IndexOfField(StringTable.Get(-598187528))].Editor.IsEnabled = false;
			if (form.Mode == EditMode.Delete)
			{
				foreach (InputField item in form.Fields)
				{
					item.Editor.IsEnabled = false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Returns the holder filled after a standalone insert, or the empty holder in every other
	/// case.
	/// </summary>
	public IdentityHolder GetRecord()
	{
		return record;
	}
}
