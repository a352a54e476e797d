/*
 * A WPF window that adds, edits or deletes one record of a four-field table, following the parent
 * QueryView's pending action. The constructor builds a FormController whose fields pair labels
 * with text boxes and attach validators, an F1 shortcut, a load callback and a save callback. On
 * save, a query on the shared connection writes the text box values inside a transaction, commits
 * or rolls back depending on the result, and then has the owner refresh its grid. The path field's
 * F1 handler opens a picker chosen by the second field's current value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;

namespace App.Records {
	public sealed partial class RecordEditWindow16 : BaseWindow {
		private readonly QueryView owner;      // parent object
		private FormController form;    // edit form object
		/// <summary>
		/// Read from shared state when the window is constructed; the cast throws if the stored
		/// value is not a MyConnect.
		/// </summary>
		private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
		private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
		private readonly DataLookup lookup = new DataLookup();

	    public RecordEditWindow16(QueryView parent) {
			InitializeComponent();

			owner = parent;
			InitializeForm(parent);
		}

		private void InitializeForm(QueryView parent) {
			// Indexed by (int)parent.PendingAction when the title is built, so that value must
			// fall in 0 to 2 or the lookup throws.
			string[] modeTitles = { strings.Localize(StringTable.Get(-598084967)), strings.Localize(StringTable.Get(-598084972)), strings.Localize(StringTable.Get(-598084957)) };
			// In Add mode every field starts empty; in the other modes each field is filled from
			// the parent's selected row.
			string text = parent.PendingAction == EditMode.Add ? string.Empty : parent.GetSelectedValue(StringTable.Get(-598145658));
			Title = parent.GetTitle() + StringTable.Get(-598194988) + modeTitles[(int)parent.PendingAction];
			form = new FormController() {TableName = StringTable.Get(-598145803), Owner = this, LoadCallback = new LoadHandler(OnFormLoad), Mode = parent.PendingAction, SaveCallback = new SaveHandler(SaveRecord), StatusInfo = Status, SubmitControl = SubmitButton };
			form.Fields.Add(form.CreateField(StringTable.Get(-598145658), text, new ValidationHandler(ValidateKey), NameLabel, NameBox, null, null));
			form.Fields.Add(form.CreateField(StringTable.Get(-598146039), parent.PendingAction == EditMode.Add ? string.Empty : parent.GetSelectedValue(StringTable.Get(-598146039)), new ValidationHandler(form.ValidateRequired), SecondLabel, SecondBox, null, null));
			// Only the path field gets a shortcut: F1 runs OnBrowse.
			form.Fields.Add(form.CreateField(StringTable.Get(-598145641), parent.PendingAction == EditMode.Add ? string.Empty : parent.GetSelectedValue(StringTable.Get(-598145641)), new ValidationHandler(form.ValidateOptional), PathLabel, PathBox, new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, handler = OnBrowse }}, null));
			form.Fields.Add(form.CreateField(StringTable.Get(-598145998), parent.PendingAction == EditMode.Add ? string.Empty : parent.GetSelectedValue(StringTable.Get(-598145998)), new ValidationHandler(form.ValidateOptional), ThirdLabel, ThirdBox, null, null));
			form.Initialize();
		}

		/// <summary>
		/// Lowercases the second field's value and compares it with fixed strings, so the
		/// comparison ignores case. Each matching branch opens a different dialog, and only a
		/// non-null, non-empty result overwrites the path field. An unmatched value does nothing,
		/// and the method always returns true.
		/// </summary>
		private bool OnBrowse()
        {
			string buttonType = form.GetValue(StringTable.Get(-598146039));
			string dir;

			if (buttonType.ToLower() == StringTable.Get(-598025195))
			{
				dir = DialogService.PickDateForTextBox(PathBox);
				if (dir != null && dir != string.Empty) form.SetValue(StringTable.Get(-598145641), dir);
			}
			else if (buttonType.ToLower() == StringTable.Get(-598025170))
			{
				dir = DialogService.PickFromList(this, DialogMode.Browse);
				if (dir != null && dir != string.Empty) form.SetValue(StringTable.Get(-598145641), dir);
			}
			else if (buttonType.ToLower() == StringTable.Get(-598025157))
			{
				dir = DialogService.PromptText(this, form.GetValue(StringTable.Get(-598145641)) != string.Empty ? form.GetValue(StringTable.Get(-598145641)) : StringTable.Get(-598083451));
				if (dir != null && dir != string.Empty) form.SetValue(StringTable.Get(-598145641), dir);
			}
			else if (buttonType.ToLower() == StringTable.Get(-598025163))
			{
				// If the path names an existing file, the dialog starts in its folder, which is
				// the text before the last separator; for example, C:\data\a.txt becomes C:\data.
				// If the path is neither a file nor a directory, a fixed default is used.
				string sFile = form.GetValue(StringTable.Get(-598145641));
				if (FileSystemHelper.TryFileExists(sFile))
					sFile = sFile.Substring(0, sFile.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
				else if (!FileSystemHelper.TryDirectoryExists(sFile))
					sFile = StringTable.Get(-598100369);

				dir = DialogService.PromptInput(this, sFile, string.Empty, string.Empty, false);
				if (dir != null && dir != string.Empty) form.SetValue(StringTable.Get(-598145641), dir);
			}
			else if (buttonType.ToLower()== StringTable.Get(-598025010))
			{
				dir = DialogService.PickItem(this, DialogMode.Browse);
				if (dir != null && dir != string.Empty) form.SetValue(StringTable.Get(-598145641), dir);
			}
			else if (buttonType.ToLower() == StringTable.Get(-598024998))
			{
				var gen = new HelpWindow();
				gen.Show();
			}

			return true;
		}

		/// <summary>
		/// In Edit and Delete the key editor is disabled, because saving finds the record by the
		/// key box's text. Delete also disables the other three editors.
		/// </summary>
		private bool OnFormLoad() {
			if (form.Mode == EditMode.Edit || form.Mode == EditMode.Delete) {
				form.Fields[form.IndexOf(StringTable.Get(-598145658))].Editor.IsEnabled = false;

				if (form.Mode == EditMode.Delete) {
					form.Fields[form.IndexOf(StringTable.Get(-598146039))].Editor.IsEnabled = false;
					form.Fields[form.IndexOf(StringTable.Get(-598145641))].Editor.IsEnabled = false;
					form.Fields[form.IndexOf(StringTable.Get(-598145998))].Editor.IsEnabled = false;
				}
			}

			return true;
		}

		/// <summary>
		/// An empty key sets a localized status message and fails without a lookup. A non-empty key
		/// is passed to the lookup together with its original value and a unique-check mode, and
		/// that result decides validity.
		/// </summary>
		private bool ValidateKey() {
			bool ret = form.GetValue(StringTable.Get(-598145658)).Length > 0;

			if (ret) {
				List<QueryParameter> parameters = new List<QueryParameter>();
			    parameters.Add(new QueryParameter() { Name = StringTable.Get(-598145658), Value = string.Empty });

				ret = lookup.ExecuteUpdate(form, StringTable.Get(-598145658), form.GetOriginalValue(StringTable.Get(-598145658)), 10, ValidationMode.Unique, form.TableName, parameters);
			}
			else Status.statusLabel.Text = strings.Localize(StringTable.Get(-598057801));
			return ret;
		}

		/// <summary>
		/// Add writes all four fields. Edit writes the three non-key fields and matches the row by
		/// key. Any other mode deletes by key.
		/// </summary>
		private bool SaveRecord() {
			string key = StringTable.Get(-598145658);
			string sQuery = StringTable.Get(-598025004);

			Shared.MyQuery mq;
			mq = connection.AddQuery(StringTable.Get(-598024965) + sQuery, new List<QueryParameter>{ new QueryParameter() { Name = key, Value = NameBox.Text}}, true);
			DbTransaction iTran = connection.BeginTransaction();

			int ret;
			if (form.Mode == EditMode.Add)
			{
				mq.ClearFieldsInfo();
				mq.FieldPut(StringTable.Get(-598145658), NameBox.Text);
				mq.FieldPut(StringTable.Get(-598146039), SecondBox.Text);
				mq.FieldPut(StringTable.Get(-598145641), PathBox.Text);
				mq.FieldPut(StringTable.Get(-598145998), ThirdBox.Text);

				ret = mq.Insert(form.TableName, iTran);
			}
			else if (form.Mode == EditMode.Edit)
			{
				mq.ClearFieldsInfo();
				mq.FieldPut(StringTable.Get(-598146039), SecondBox.Text);
				mq.FieldPut(StringTable.Get(-598145641), PathBox.Text, true);
				mq.FieldPut(StringTable.Get(-598145998), ThirdBox.Text);

				ret = mq.Update(form.TableName, sQuery, new List<QueryParameter>() { new QueryParameter() { Name = key, Value = NameBox.Text }}, iTran);
			}
			else ret = mq.Delete(form.TableName, sQuery, new List<QueryParameter> { new QueryParameter() { Name = key, Value = NameBox.Text}}, iTran);

			// A negative count means failure and rolls the transaction back. Otherwise the commit
			// result becomes the owner's refresh flag before the grid is refreshed.
			if (ret >= 0) {
				owner.NeedsRefresh = connection.Commit(iTran);
				owner.RefreshGrid();
			} else connection.Rollback(iTran);

			// The query is freed on both the success and the failure path.
			mq.FreeQuery();
			return ret >= 0;
		}
	}
}
