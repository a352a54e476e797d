/*
 * Adds, edits or deletes a row identified by one key column, with a description and a note, using
 * the mode set on the calling grid view. SetupFields registers the key and description with a
 * FormController. The note box sits outside the controller, so LoadRecord fills and locks it by
 * hand. ValidateKey requires a non-empty key before calling the lookup helper in Unique mode.
 * SaveRecord runs the mode's statement in a transaction and refreshes the view after any
 * non-negative result.
 */
using System.Collections.Generic;
using Shared;

namespace App.Records
{
    public sealed partial class SimpleEditWindow : BaseWindow
    {
        private readonly QueryView view;
        private FormController form;
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private readonly DataLookup lookup = new DataLookup();

        public SimpleEditWindow(QueryView queryView)
        {
            InitializeComponent();
            view = queryView;
            SetupFields(queryView);
        }

        private void SetupFields(QueryView source)
        {
            string[] modes = new string[] { strings.Localize(StringTable.Get(-598084967)), strings.Localize(StringTable.Get(-598084972)), strings.Localize(StringTable.Get(-598084957)) };
            // In add mode the key starts empty; otherwise it comes from the grid's selected row,
            // as does the description below.
            string key = source.PendingAction == EditMode.Add ? string.Empty : source.GetSelectedValue(StringTable.Get(-598142214));
            // Indexing modes by the mode's integer value requires PendingAction to convert to 0, 1
            // or 2.
            Title = source.GetTitle() + StringTable.Get(-598194988) + modes[(int)source.PendingAction];
            form = new FormController
            {
                TableName = StringTable.Get(-598142312),
                Window = this,
                OnLoad = new LoadHandler(LoadRecord),
                Mode = source.PendingAction,
                OnSave = new SaveHandler(SaveRecord),
                MessagePanel = ErrorPanel,
                SubmitButton = SaveButton
            };
            form.Fields.Add(form.CreateField(StringTable.Get(-598142214), key, new ValidationHandler(ValidateKey), LabelKey, KeyBox, null, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598142325), source.PendingAction == EditMode.Add ? string.Empty : source.GetSelectedValue(StringTable.Get(-598142325)), new ValidationHandler(form.ValidateOptional), LabelDescription, DescriptionBox, null, null));
            // Initialize is called only after both fields are added.
            form.Initialize();
        }

        private bool LoadRecord()
        {
            // The note is read from the selected row here because it is not a controller field.
            // The key input is disabled outside add mode since SaveRecord uses it in the
            // condition. Delete also locks the description and note.
            if (form.Mode == EditMode.Edit || form.Mode == EditMode.Delete)
            {
                NoteBox.Text = view.GetSelectedValue(StringTable.Get(-598188690));
                form.Fields[form.FieldIndex(StringTable.Get(-598142214))].Input.IsEnabled = false;
                if (form.Mode == EditMode.Delete)
                {
                    form.Fields[form.FieldIndex(StringTable.Get(-598142325))].Input.IsEnabled = false;
                    NoteBox.IsEnabled = false;
                }
            }
            return true;
        }

        /// <summary>
        /// An empty key sets the localized message and fails without any lookup. A non-empty key is
        /// checked in Unique mode against the form's own table.
        /// </summary>
        private bool ValidateKey()
        {
            bool valid = form.GetText(StringTable.Get(-598142214)).Length > 0;
            if (valid)
            {
                List<QueryParameter> parameters = new List<QueryParameter>
                {
                    new QueryParameter { Name = StringTable.Get(-598142214), Value = string.Empty }
                };
                valid = lookup.ExecuteUpdate(form, StringTable.Get(-598142214), form.GetValue(StringTable.Get(-598142214)), 10, ValidationMode.Unique, form.TableName, parameters);
            }
            else
            {
                ErrorPanel.statusLabel.Text = strings.Localize(StringTable.Get(-598057801));
            }
            return valid;
        }

        /// <summary>
        /// Add writes all three columns and inserts. Edit clears field info and writes only
        /// description and note, leaving the key to the condition. Delete writes no fields. A
        /// negative result rolls back; otherwise NeedsRefresh takes the commit outcome and the grid
        /// is refreshed whatever that outcome was.
        /// </summary>
        private bool SaveRecord()
        {
            string condition = StringTable.Get(-598142316);
            List<QueryParameter> keys = new List<QueryParameter>
            {
                new QueryParameter { Name = StringTable.Get(-598142214), Value = KeyBox.Text }
            };
            MyQuery record = connection.AddQuery(StringTable.Get(-598025405) + condition, keys, true);
            DbTransaction transaction = connection.BeginTransaction();
            int result;
            if (form.Mode == EditMode.Add)
            {
                record.ClearFieldsInfo();
                record.FieldPut(StringTable.Get(-598142214), KeyBox.Text);
                record.FieldPut(StringTable.Get(-598142325), DescriptionBox.Text);
                record.FieldPut(StringTable.Get(-598188690), NoteBox.Text);
                result = record.Insert(form.TableName, transaction);
            }
            else if (form.Mode == EditMode.Edit)
            {
                record.ClearFieldsInfo();
                record.FieldPut(StringTable.Get(-598142325), DescriptionBox.Text);
                record.FieldPut(StringTable.Get(-598188690), NoteBox.Text, true);
                result = record.Update(form.TableName, condition, keys, transaction);
            }
            else
            {
                result = record.Delete(form.TableName, condition, keys, transaction);
            }
            if (result >= 0)
            {
                view.NeedsRefresh = connection.Commit(transaction);
                view.RefreshGrid();
            }
            else
            {
                connection.Rollback(transaction);
            }
            // The query is freed on both the commit and the rollback path.
            record.FreeQuery();
            return result >= 0;
        }
    }
}
