/*
 * Lets a user insert, update or delete one keyed record in a window, either for a row selected in
 * a QueryView or, when none is given, as a standalone insert. The constructor picks the view and
 * mode. SetupForm then builds a FormController with two fields, wires LoadRecord and SaveRecord as
 * its callbacks and calls Initialize. SaveRecord runs the write in one transaction on the shared
 * connection. It then refreshes the grid or, for a standalone insert, stores key and value in the
 * holder returned by GetRecordData.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Shared;

namespace App.Records
{
    /// <summary>
    /// Логика взаимодействия для ItemEditWindow2.xaml
    /// </summary>
	public sealed partial class ItemEditWindow2 : BaseWindow
	{
		private readonly QueryView view;

		public ItemEditWindow2(QueryView source)
		{
			InitializeComponent();
			// A null source means there is no grid row, so a private view is made in Insert mode
			// and fromView stays false. SaveRecord uses that flag to fill identity instead of
			// refreshing a grid.
			if (source != null)
			{
				view = source;
				fromView = true;
			}
			else
			{
				view = new QueryView(this, strings.Localize(StringTable.Get(-598084980)));
				view.PendingAction = EditMode.Insert;
				fromView = false;
			}
			SetupForm(view);
		}

		private void SetupForm(QueryView source)
		{
			string keyValue;
			List<ShortcutBinding2> shortcuts = new List<ShortcutBinding2>();
			string[] modeNames = new string[] { strings.Localize(StringTable.Get(-598084967)), strings.Localize(StringTable.Get(-598084972)), strings.Localize(StringTable.Get(-598084957)) };
			if (source.PendingAction == EditMode.Insert)
			{
				keyValue = string.Empty;
			}
			else
			{
				keyValue = source.GetSelectedValue(StringTable.Get(-598084930));
			}
			// The int value of PendingAction indexes the three-entry modeNames array, so it must
			// be 0, 1 or 2.
			Title = source.GetTitle() + StringTable.Get(-598194988) + modeNames[(int)source.PendingAction];
			form = new FormController
			{
				TableName = StringTable.Get(-598086793),
				Window = this,
				OnLoad = LoadRecord,
				Mode = source.PendingAction,
				OnSave = SaveRecord,
				InfoPanel = messagePanel,
				SaveButton = saveButton
			};
			shortcuts.Add(new ShortcutBinding2 { key = Key.F1, handler = ShowParameters });
			// Only the key field gets the F1 shortcut and ValidateKey; the value field only has to
			// be non-empty.
			form.Fields.Add(form.CreateField(StringTable.Get(-598084930), keyValue, ValidateKey, keyLabel, keyBox, shortcuts, null));
			form.Fields.Add(form.CreateField(StringTable.Get(-598085300), source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598085300)), form.RequireValue, valueLabel, valueBox, null, null));
			form.Initialize();
		}

		private bool ShowParameters()
		{
			ParameterDialog dialog = new ParameterDialog(StringTable.Get(-598085286), new List<string>() { StringTable.Get(-598084930) }, keyBox, DialogMode.Method);
			dialog.Owner = this;
			dialog.ShowDialog();
			// Always returns true, whatever the dialog result.
			return true;
		}

		private bool ValidateKey()
		{
			List<QueryParameter> parameters = new List<QueryParameter>();
			QueryParameter keyParameter = new QueryParameter();
			keyParameter.Name = StringTable.Get(-598084930);
			keyParameter.Value = string.Empty;
			parameters.Add(keyParameter);
			// The typed key text is checked against form.TableName; the parameter list carries the
			// key name with an empty value.
			return lookup.ExecuteUpdate(form, StringTable.Get(-598084930), form.GetFieldText(StringTable.Get(-598084930)), 8, ValidationMode.Record, form.TableName, parameters);
		}

		private bool SaveRecord()
		{
			MyQuery myQuery;
			DbTransaction transaction;
			int result;
			string tableKey = StringTable.Get(-598085292);
			List<QueryParameter> parameters = new List<QueryParameter>();
			QueryParameter keyParameter = new QueryParameter();
			keyParameter.Name = StringTable.Get(-598084930);
			keyParameter.Value = keyBox.Text;
			parameters.Add(keyParameter);
			myQuery = connection.AddQuery(StringTable.Get(-598085256) + tableKey, parameters, true);
			transaction = connection.BeginTransaction();
			myQuery.ClearFieldsInfo();
			// The key column is written only on insert; update and delete find the row through
			// parameters built from keyBox.
			if (form.Mode == EditMode.Insert)
			{
				myQuery.FieldPut(StringTable.Get(-598084930), keyBox.Text);
			}
			myQuery.FieldPut(StringTable.Get(-598085300), valueBox.Text);
			myQuery.FieldPut(StringTable.Get(-598085352), helpers.CheckBoxToFlag(flagCheck));
			if (form.Mode == EditMode.Insert)
			{
				result = myQuery.Insert(form.TableName, transaction);
			}
			else if (form.Mode == EditMode.Update)
			{
				result = myQuery.Update(form.TableName, tableKey, parameters, transaction);
			}
			else
			{
				List<QueryParameter> usageParameters = new List<QueryParameter>();
				QueryParameter firstUsage = new QueryParameter();
				firstUsage.Name = StringTable.Get(-598180197);
				firstUsage.Value = keyBox.Text;
				usageParameters.Add(firstUsage);
				QueryParameter secondUsage = new QueryParameter();
				secondUsage.Name = StringTable.Get(-598121010);
				secondUsage.Value = keyBox.Text;
				usageParameters.Add(secondUsage);
				MyQuery usageQuery = connection.AddQuery(transaction, StringTable.Get(-598085354), usageParameters, true);
				// A true Status on the usage query stops the delete: result becomes -1, so the
				// transaction is rolled back and the method returns false.
				if (!usageQuery.Status)
				{
					result = myQuery.Delete(form.TableName, tableKey, parameters, transaction);
				}
				else
				{
					result = -1;
				}
				usageQuery.FreeQuery();
			}
			if (result >= 0)
			{
				// If the commit fails, result is set to -1, so the caller gets false even though
				// the write itself succeeded.
				view.NeedsRefresh = connection.Commit(transaction);
				if (!view.NeedsRefresh)
				{
					result = -1;
				}
				else if (!fromView && view.PendingAction == EditMode.Insert)
				{
					identity.Id = keyBox.Text;
					identity.SetTag(valueBox.Text);
					// fromView is false in this branch, so the private view is marked as not
					// needing a refresh.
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
			return result >= 0;
		}

		private bool LoadRecord()
		{
			// In update and delete the key editor is disabled; delete also disables every field
			// and the checkbox, so the form becomes read-only.
			if (form.Mode == EditMode.Update || form.Mode == EditMode.Delete)
			{
				flagCheck.IsChecked = view.GetSelectedValue(StringTable.Get(-598085352)) == StringTable.Get(-598180542) ? true : false;
				form.Fields[form.IndexOfField(StringTable.Get(-598084930))].Editor.IsEnabled = false;
				if (form.Mode == EditMode.Delete)
				{
					flagCheck.IsEnabled = false;
					for (int index = 0; index < form.Fields.Count; index++)
					{
						form.Fields[index].Editor.IsEnabled = false;
					}
				}
			}
			return true;
		}

		public IdentityHolder GetRecordData()
		{
			// Holds data only after a successful standalone insert; otherwise it is the empty
			// holder created with the window.
			return identity;
		}

		private readonly CommonHelpers helpers = new CommonHelpers();

		/// <summary>
		/// The connection is read from shared state rather than created here; SaveRecord begins,
		/// commits and rolls back its transactions on it.
		/// </summary>
		private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));

		private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

		private readonly DataLookup lookup = new DataLookup();

		/// <summary>
		/// Assigned in SetupForm during construction; the load, save and validate callbacks all
		/// read it.
		/// </summary>
		private FormController form;

		private IdentityHolder identity = new IdentityHolder();

		private bool fromView;
	}
}
