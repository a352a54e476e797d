/*
 * Edits one record through a FormController, opened from a QueryView whose PendingAction sets the
 * mode. For update or delete, the constructor reads the selected row through a query keyed by one
 * code and two dates, and uses it to seed four fields (codeBox, startDateBox, endDateBox,
 * quantityBox). It starts the form and then frees that query. LoadRecord and SaveRecord are handed
 * to the form as its load and save callbacks. SaveRecord writes inside a transaction and, after a
 * successful commit, flags the view and reloads its grid.
 */
#pragma warning disable 1591

namespace App.Records
{
    using Shared;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;

    public sealed partial class RecordEditWindow33 : BaseWindow
    {
        /// <summary>
        /// Resolved from CommonHelpers' shared values when the field is initialised, so it is ready
        /// before the constructor runs; SaveRecord uses it for the query, the transaction, and
        /// commit or rollback.
        /// </summary>
        private MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private CommonHelpers helpers = new CommonHelpers();
        private ReportBuilder reports = new ReportBuilder();
        private DataLookup lookup = new DataLookup();
        private FormController form;
        private readonly QueryView view;
        private MyQuery query;
        /// <summary>
        /// InitializeComponent must run before SetupForm, because SetupForm hands the XAML labels,
        /// boxes and buttons to the form controller.
        /// </summary>
        public RecordEditWindow33(QueryView view)
        {
            this.InitializeComponent();
            this.view = view;
            this.SetupForm(this.view);
        }
        private void SetupForm(QueryView view)
        {
            // The caption is chosen by indexing this array with the integer value of
            // PendingAction, so the order of these three entries must follow the EditMode values;
            // a value of 3 or more would throw IndexOutOfRangeException on the next line.
            string[] modes = new string[] { this.strings.Localize(StringTable.Get(-598084967)), this.strings.Localize(StringTable.Get(-598084972)), this.strings.Localize(StringTable.Get(-598084957)) };
            this.Title = view.GetTitle() + StringTable.Get(-598194988) + modes[(int)view.PendingAction];
            if (view.PendingAction != EditMode.Insert)
            {
                // Update and delete read the existing row, keyed by the selected grid row's code
                // and two dates; the dates are parsed from their display strings first.
                this.query = this.reports.BuildDateRangeQuery(view.GetSelectedValue(StringTable.Get(-598200970)), this.helpers.ParseDateString(view.GetSelectedValue(StringTable.Get(-598201084))), this.helpers.ParseDateString(view.GetSelectedValue(StringTable.Get(-598201070))), null);
            }
            // Mode is copied from PendingAction here, and SaveRecord and LoadRecord branch on
            // form.Mode rather than on the view.
            this.form = new FormController { TableName = StringTable.Get(-598082972), OwnerWindow = this, OnLoad = new LoadHandler(this.LoadRecord), Mode = view.PendingAction, OnSave = new SaveHandler(this.SaveRecord), StatusBar = this.statusBar, SaveButton = this.saveButton };
            // In insert mode every field starts empty; otherwise its first text is read from the
            // query while the field is created, which is why the query is freed only after Start.
            // F1 on the code box, or the lookup button, opens OpenLookup.
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598200970), view.PendingAction == EditMode.Insert ? string.Empty : this.query.FieldGet(StringTable.Get(-598200970)), new ValidationHandler(this.ValidateCode), this.codeLabel, this.codeBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(this.OpenLookup), trigger = this.lookupButton } }, null));
            // Dates from the query are turned back into display text with FormatDate, so
            // ValidateDate and ParseDateString can read them again on save.
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598201084), view.PendingAction == EditMode.Insert ? string.Empty : this.helpers.FormatDate(this.query.FieldGetDate(StringTable.Get(-598201084))), new ValidationHandler(this.form.ValidateDate), this.startDateLabel, this.startDateBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(this.form.PickDate) } }, null));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598201070), view.PendingAction == EditMode.Insert ? string.Empty : this.helpers.FormatDate(this.query.FieldGetDate(StringTable.Get(-598201070))), new ValidationHandler(this.form.ValidateDate), this.endDateLabel, this.endDateBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(this.form.PickDate) } }, null));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598201056), view.PendingAction == EditMode.Insert ? string.Empty : this.query.FieldGet(StringTable.Get(-598201056)), new ValidationHandler(this.form.ValidateNumber), this.quantityLabel, this.quantityBox, null, null));
            this.form.Start();
            if (view.PendingAction != EditMode.Insert)
            {
                // Only update and delete create the query; in insert mode this.query is still
                // null, so this guard is required.
                this.query.FreeQuery();
            }
        }
        /// <summary>
        /// Opens a modal selection dialog that writes the chosen row's two columns into codeBox and
        /// messageBox; it returns true whether or not a row was picked.
        /// </summary>
        private bool OpenLookup()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598095042), new List<DialogField> {new DialogField { ColumnName = StringTable.Get(-598192960), TargetBox = this.codeBox }, new DialogField { ColumnName = StringTable.Get(-598180562), TargetBox = this.messageBox }}, DialogMode.Select) { Owner = this };
            dialog.ShowDialog();
            return true;
        }
        private bool ValidateCode()
        {
            QueryParameter code = new QueryParameter();
            code.Name = StringTable.Get(-598192960);
            code.Value = string.Empty;
            List<QueryParameter> parameters = new List<QueryParameter> { code };
            string description;
            // The typed code is checked against the lookup source; the single parameter is passed
            // with an empty value. The out description is written to messageBox even when the
            // check fails.
            bool valid = this.lookup.ExecuteLookupValue(this.form, StringTable.Get(-598200970), this.form.GetText(StringTable.Get(-598200970)), 5, ValidationMode.None, StringTable.Get(-598204694), parameters, StringTable.Get(-598180562), out description);
            this.messageBox.Text = description;
            return valid;
        }
        /// <summary>
        /// One parameter list (code plus two dates) serves both as the key of the record query and
        /// as the condition for update and delete. The dates are parsed from the boxes and
        /// re-formatted with FormatDateSlashed, so key values and inserted values share one format.
        /// </summary>
        private bool SaveRecord()
        {
            MyQuery record;
            DbTransaction transaction;
            int result;
            DateTime startDate = this.helpers.ParseDateString(this.startDateBox.Text);
            DateTime endDate = this.helpers.ParseDateString(this.endDateBox.Text);
            string condition = StringTable.Get(-598052053);
            QueryParameter code = new QueryParameter();
            code.Name = StringTable.Get(-598200970);
            code.Value = this.codeBox.Text;
            QueryParameter start = new QueryParameter();
            start.Name = StringTable.Get(-598201084);
            start.Value = this.helpers.FormatDateSlashed(startDate);
            QueryParameter end = new QueryParameter();
            end.Name = StringTable.Get(-598201070);
            end.Value = this.helpers.FormatDateSlashed(endDate);
            List<QueryParameter> parameters = new List<QueryParameter> { code, start, end };
            // The same condition string is appended here and passed again to Update and Delete, so
            // both act on the row this query selects.
            record = connection.AddQuery(StringTable.Get(-598051885) + condition, parameters, true);
            transaction = connection.BeginTransaction();
            // Clearing field info first means only the values put below are written.
            record.ClearFieldsInfo();
            // The key fields are written only on insert; in update and delete they are disabled by
            // LoadRecord and act only as the condition. Quantity is put in every mode.
            if (form.Mode == EditMode.Insert)
            {
                record.FieldPut(StringTable.Get(-598200970), this.codeBox.Text);
                record.FieldPut(StringTable.Get(-598201084), this.helpers.FormatDateSlashed(startDate));
                record.FieldPut(StringTable.Get(-598201070), this.helpers.FormatDateSlashed(endDate));
            }
            record.FieldPut(StringTable.Get(-598201056), this.form.GetNumber(StringTable.Get(-598201056)), 0, false);
            if (form.Mode == EditMode.Insert)
            {
                result = record.Insert(this.form.TableName, transaction);
            }
            else if (this.form.Mode == EditMode.Update)
            {
                result = record.Update(this.form.TableName, condition, parameters, transaction);
            }
            else if (this.form.Mode == EditMode.Delete)
            {
                result = record.Delete(this.form.TableName, condition, parameters, transaction);
            }
            else
            {
                // An unexpected mode is given a negative result, so it takes the rollback path.
                result = -1;
            }
            if (result >= 0)
            {
                // NeedsRefresh holds the commit outcome, so a failed commit leaves the flag false
                // and the grid is not reloaded.
                this.view.NeedsRefresh = this.connection.Commit(transaction);
                if (this.view.NeedsRefresh)
                {
                    this.view.RefreshGrid();
                }
            }
            else
            {
                this.connection.Rollback(transaction);
            }
            // The query is freed on both paths. The boolean returned tells the form whether the
            // save succeeded.
            record.FreeQuery();
            return result >= 0;
        }
        /// <summary>
        /// Insert leaves every control editable. Update and delete show the description for the
        /// code and lock the key controls, because SaveRecord uses them as the row condition;
        /// delete also locks quantity. This always returns true.
        /// </summary>
        private bool LoadRecord()
        {
            if (this.form.Mode == EditMode.Delete || form.Mode == EditMode.Update)
            {
                this.messageBox.Text = this.reports.ReadQueryValue(StringTable.Get(-598204694), StringTable.Get(-598192960), this.codeBox.Text, StringTable.Get(-598180562), null);
                this.codeBox.IsEnabled = false;
                this.startDateBox.IsEnabled = false;
                this.endDateBox.IsEnabled = false;
                this.lookupButton.IsEnabled = false;
                if (this.form.Mode == EditMode.Delete)
                {
                    this.quantityBox.IsEnabled = false;
                }
            }
            return true;
        }
    }
}
