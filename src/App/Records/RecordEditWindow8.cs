/*
 * Inserts, edits or deletes one record chosen in a QueryView. SetupForm registers eight fields
 * with a FormController and sets LoadRecord and SaveRecord as its load and save callbacks.
 * LoadRecord locks the key and code editors and sets three checkboxes from the selected row.
 * ValidateKey runs a list lookup, and ValidateCode queries the shared connection for the key and
 * code pair. SaveRecord writes inside a transaction, then either commits and refreshes the source
 * view or rolls back.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Shared;

namespace App.Records
{
    /// <summary>
    /// Логика взаимодействия для RecordEditWindow8.xaml
    /// </summary>
	public sealed partial class RecordEditWindow8 : BaseWindow
	{
		/// <summary>
		/// Kept so that LoadRecord can read the selected row and SaveRecord can refresh the grid.
		/// </summary>
		private readonly QueryView view;

		public RecordEditWindow8(QueryView source)
		{
			// InitializeComponent runs first because SetupForm hands the generated labels, boxes
			// and panel to the controller.
			InitializeComponent();
			view = source;
			SetupForm(source);
		}

		private void SetupForm(QueryView source)
		{
			string keyValue, codeValue;
			// The Title below indexes this array with the integer value of PendingAction, so any
			// mode whose value lies outside 0 to 2 throws there.
			string[] modeNames = new string[] { strings.Localize(StringTable.Get(-598084967)), strings.Localize(StringTable.Get(-598084972)), strings.Localize(StringTable.Get(-598084957)) };
			// The key is read from the selection in every mode, including Insert. The code and the
			// other fields start empty when inserting.
			keyValue = source.GetSelectedValue(StringTable.Get(-598058872));
			if (source.PendingAction == EditMode.Insert)
			{
				codeValue = string.Empty;
			}
			else
			{
				codeValue = source.GetSelectedValue(StringTable.Get(-598062161));
			}
			Title = source.GetTitle() + StringTable.Get(-598194988) + modeNames[(int)source.PendingAction];
			// Mode is copied from the view, so the callbacks branch on form.Mode from here on.
			form = new FormController
			{
				TableName = StringTable.Get(-598059435),
				Window = this,
				OnLoad = LoadRecord,
				Mode = source.PendingAction,
				OnSave = SaveRecord,
				InfoPanel = messagePanel,
				SaveButton = submitButton
			};
			// Only the key field has a lookup validator and an F1 binding. Its handler, OnHelpKey,
			// just returns true.
			form.Fields.Add(form.CreateField(StringTable.Get(-598058872), keyValue, ValidateKey, keyLabel, keyBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = Key.F1, handler = OnHelpKey } }, null));
			form.Fields.Add(form.CreateField(StringTable.Get(-598062161), codeValue, ValidateCode, codeLabel, codeBox, null, null));
			// The remaining fields accept any text through form.AcceptAny.
			form.Fields.Add(form.CreateField(StringTable.Get(-598058862), source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598058862)), form.AcceptAny, secondLabel, secondBox, null, null));
			form.Fields.Add(form.CreateField(StringTable.Get(-598058847), source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598058847)), form.AcceptAny, thirdLabel, thirdBox, null, null));
			form.Fields.Add(form.CreateField(StringTable.Get(-598059194), source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598059194)), form.AcceptAny, fourthLabel, fourthBox, null, null));
			form.Fields.Add(form.CreateField(StringTable.Get(-598058820), source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598058820)), form.AcceptAny, fifthLabel, fifthBox, null, null));
			form.Fields.Add(form.CreateField(StringTable.Get(-598059189), source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598059189)), form.AcceptAny, sixthLabel, sixthBox, null, null));
			form.Fields.Add(form.CreateField(StringTable.Get(-598059068), source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598059068)), form.AcceptAny, seventhLabel, seventhBox, null, null));
			// Called only after all eight fields are added, so it sees the complete list.
			form.Initialize();
		}

		/// <summary>
		/// A true Status from the query means the key and code pair is not free. In that case the
		/// method shows the localized message followed by the code text and returns false. A free
		/// pair clears the status line and returns true.
		/// </summary>
		private bool ValidateCode()
		{
			List<QueryParameter> parameters = new List<QueryParameter>();
			QueryParameter keyParameter = new QueryParameter();
			keyParameter.Name = StringTable.Get(-598058872);
			keyParameter.Value = keyBox.Text;
			parameters.Add(keyParameter);
			QueryParameter codeParameter = new QueryParameter();
			codeParameter.Name = StringTable.Get(-598062161);
			codeParameter.Value = codeBox.Text;
			parameters.Add(codeParameter);
			bool isFree = false;
			MyQuery myQuery = connection.AddQuery(StringTable.Get(-598029423), parameters, true);
			isFree = !myQuery.Status;
			// The query is freed straight after Status is read; nothing later in the method uses
			// it.
			myQuery.FreeQuery();
			if (!isFree)
			{
				messagePanel.statusLabel.Text = strings.Localize(StringTable.Get(-598097743)) + form.GetFieldText(StringTable.Get(-598062161));
			}
			else
			{
				messagePanel.statusLabel.Text = string.Empty;
			}
			return isFree;
		}

		private bool ValidateKey()
		{
			List<QueryParameter> parameters = new List<QueryParameter>();
			QueryParameter browseParameter = new QueryParameter();
			browseParameter.Name = StringTable.Get(-598058242);
			browseParameter.Value = string.Empty;
			parameters.Add(browseParameter);
			// Runs in list mode with the key field's current text and one parameter whose value is
			// empty. The lookup's output string is discarded, and only its boolean result is
			// returned.
			return lookup.ExecuteLookupValue(form, StringTable.Get(-598058872), form.GetFieldText(StringTable.Get(-598058872)), 3, ValidationMode.List, StringTable.Get(-598058788), parameters, StringTable.Get(-598058341), out string _);
		}

		private bool SaveRecord()
		{
			MyQuery myQuery;
			DbTransaction transaction;
			int result;
			// tableKey is appended to the query text and is also the key argument to Update and
			// Delete, which match the row with the same key and code parameters.
			string tableKey = StringTable.Get(-598030600);
			List<QueryParameter> parameters = new List<QueryParameter>();
			QueryParameter keyParameter = new QueryParameter();
			keyParameter.Name = StringTable.Get(-598058872);
			keyParameter.Value = keyBox.Text;
			parameters.Add(keyParameter);
			QueryParameter codeParameter = new QueryParameter();
			codeParameter.Name = StringTable.Get(-598062161);
			codeParameter.Value = codeBox.Text;
			parameters.Add(codeParameter);
			myQuery = connection.AddQuery(StringTable.Get(-598030692) + tableKey, parameters, true);
			// The transaction begins after the query is built and is passed to whichever write
			// runs. It is then committed or rolled back before the query is freed.
			transaction = connection.BeginTransaction();
			// Each checkbox is stored as one of two fixed strings, depending on whether it is
			// checked. The last column always gets the same fixed value. Update writes the same
			// columns except the key.
			if (form.Mode == EditMode.Insert)
			{
				myQuery.ClearFieldsInfo();
				myQuery.FieldPut(StringTable.Get(-598058872), keyBox.Text);
				myQuery.FieldPut(StringTable.Get(-598058862), secondBox.Text);
				myQuery.FieldPut(StringTable.Get(-598058847), thirdBox.Text);
				myQuery.FieldPut(StringTable.Get(-598058820), fifthBox.Text);
				myQuery.FieldPut(StringTable.Get(-598059189), sixthBox.Text);
				myQuery.FieldPut(StringTable.Get(-598059194), fourthBox.Text);
				myQuery.FieldPut(StringTable.Get(-598059179), flagOneCheck.IsChecked == true ? StringTable.Get(-598194948) : StringTable.Get(-598183900));
				myQuery.FieldPut(StringTable.Get(-598059260), flagTwoCheck.IsChecked == true ? StringTable.Get(-598194948) : StringTable.Get(-598183900));
				myQuery.FieldPut(StringTable.Get(-598059245), flagThreeCheck.IsChecked == true ? StringTable.Get(-598194948) : StringTable.Get(-598183900));
				myQuery.FieldPut(StringTable.Get(-598059218), sixthBox.Text);
				myQuery.FieldPut(StringTable.Get(-598062161), codeBox.Text);
				myQuery.FieldPut(StringTable.Get(-598059068), seventhBox.Text);
				myQuery.FieldPut(StringTable.Get(-598059444), StringTable.Get(-598194948));
				result = myQuery.Insert(form.TableName, transaction);
			}
			else if (form.Mode == EditMode.Update)
			{
				myQuery.ClearFieldsInfo();
				myQuery.FieldPut(StringTable.Get(-598058862), secondBox.Text);
				myQuery.FieldPut(StringTable.Get(-598058847), thirdBox.Text);
				myQuery.FieldPut(StringTable.Get(-598058820), fifthBox.Text);
				myQuery.FieldPut(StringTable.Get(-598059189), sixthBox.Text);
				myQuery.FieldPut(StringTable.Get(-598059194), fourthBox.Text);
				myQuery.FieldPut(StringTable.Get(-598059179), flagOneCheck.IsChecked == true ? StringTable.Get(-598194948) : StringTable.Get(-598183900));
				myQuery.FieldPut(StringTable.Get(-598059260), flagTwoCheck.IsChecked == true ? StringTable.Get(-598194948) : StringTable.Get(-598183900));
				myQuery.FieldPut(StringTable.Get(-598059245), flagThreeCheck.IsChecked == true ? StringTable.Get(-598194948) : StringTable.Get(-598183900));
				myQuery.FieldPut(StringTable.Get(-598059218), sixthBox.Text);
				myQuery.FieldPut(StringTable.Get(-598062161), codeBox.Text);
				myQuery.FieldPut(StringTable.Get(-598059068), seventhBox.Text);
				myQuery.FieldPut(StringTable.Get(-598059444), StringTable.Get(-598194948));
				result = myQuery.Update(form.TableName, tableKey, parameters, transaction);
			}
			else
			{
				// Any mode other than Insert or Update is treated as a delete.
				result = myQuery.Delete(form.TableName, tableKey, parameters, transaction);
			}
			// A negative result counts as failure. On success, NeedsRefresh takes the commit's
			// return value before the grid is refreshed.
			if (result >= 0)
			{
				view.NeedsRefresh = connection.Commit(transaction);
				view.RefreshGrid();
			}
			else
			{
				connection.Rollback(transaction);
			}
			myQuery.FreeQuery();
			return result >= 0;
		}

		private bool LoadRecord()
		{
			// For Update and Delete the key and code editors are disabled, so the values that
			// locate the row stay as loaded. A checkbox is checked only when its column equals one
			// fixed string. Delete also disables the checkboxes, Insert changes nothing, and the
			// method always returns true.
			if (form.Mode == EditMode.Update || form.Mode == EditMode.Delete)
			{
				form.Fields[form.IndexOfField(StringTable.Get(-598058872))].Editor.IsEnabled = false;
				form.Fields[form.IndexOfField(StringTable.Get(-598062161))].Editor.IsEnabled = false;
				flagOneCheck.IsChecked = view.GetSelectedValue(StringTable.Get(-598059179)) == StringTable.Get(-598080716) ? true : false;
				flagTwoCheck.IsChecked = view.GetSelectedValue(StringTable.Get(-598059260)) == StringTable.Get(-598080716) ? true : false;
				flagThreeCheck.IsChecked = view.GetSelectedValue(StringTable.Get(-598059245)) == StringTable.Get(-598080716) ? true : false;
				if (form.Mode == EditMode.Delete)
				{
					flagOneCheck.IsEnabled = false;
					flagTwoCheck.IsEnabled = false;
					flagThreeCheck.IsEnabled = false;
				}
			}
			return true;
		}

		private bool OnHelpKey()
		{
			return true;
		}

		/// <summary>
		/// Uses the same shared-store entry as the grid window's connection.
		/// </summary>
		private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));

		private FormController form;

		private readonly DataLookup lookup = new DataLookup();

		/// <summary>
		/// Built from another shared value; it supplies the mode names and the status message.
		/// </summary>
		private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
	}
}
