using System.Collections.Generic;
using System.Windows.Controls;
using Shared;

namespace App.Records
{
    /// <summary>
    /// Record editor of a code table, as the command grid opens it (CommandWindow.OpenDialogNN): the
    /// grid's selected row in a form whose first field is the table's key, saved on the table by
    /// insert, update or delete according to the grid's pending action, like SimpleEditWindow.
    /// </summary>
    public abstract class CodeTableWindow : BaseWindow
    {
        private QueryView view;
        private FormController form;
        private string[] names;
        private TextBox[] inputs;
        private InfoControl messagePanel;
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private readonly DataLookup lookup = new DataLookup();

        // Builds the form: fieldNames[0] is the key; each field has its label and its box.
        protected void SetupForm(QueryView source, string table, string[] fieldNames, TextBlock[] labels, TextBox[] boxes, InfoControl panel, Button saveButton)
        {
            view = source;
            names = fieldNames;
            inputs = boxes;
            messagePanel = panel;
            string[] modes = new string[] { strings.Localize(StringTable.Get(-598084967)), strings.Localize(StringTable.Get(-598084972)), strings.Localize(StringTable.Get(-598084957)) };
            Title = source.GetTitle() + StringTable.Get(-598194988) + modes[(int)source.PendingAction];
            form = new FormController
            {
                TableName = table,
                Window = this,
                OnLoad = new LoadHandler(LoadRecord),
                Mode = source.PendingAction,
                OnSave = new SaveHandler(SaveRecord),
                MessagePanel = panel,
                SubmitButton = saveButton
            };
            for (int i = 0; i < names.Length; i++)
            {
                string value = source.PendingAction == EditMode.Add ? string.Empty : source.GetSelectedValue(names[i]);
                ValidationHandler validator = i == 0 ? new ValidationHandler(ValidateKey) : new ValidationHandler(form.ValidateOptional);
                form.Fields.Add(form.CreateField(names[i], value, validator, labels[i], boxes[i], null, null));
            }
            form.Initialize();
        }

        // A changed or deleted record keeps its key; a deleted one shows its fields read-only.
        private bool LoadRecord()
        {
            if (form.Mode == EditMode.Edit || form.Mode == EditMode.Delete)
            {
                form.Fields[form.FieldIndex(names[0])].Input.IsEnabled = false;
                if (form.Mode == EditMode.Delete)
                {
                    for (int i = 1; i < names.Length; i++)
                    {
                        form.Fields[form.FieldIndex(names[i])].Input.IsEnabled = false;
                    }
                }
            }
            return true;
        }

        // The key is required and, for a new record, not yet in the table.
        private bool ValidateKey()
        {
            bool valid = form.GetText(names[0]).Length > 0;
            if (valid)
            {
                if (form.Mode == EditMode.Add)
                {
                    List<QueryParameter> parameters = new List<QueryParameter>
                    {
                        new QueryParameter { Name = names[0], Value = string.Empty }
                    };
                    valid = lookup.ExecuteUpdate(form, names[0], form.GetValue(names[0]), 10, ValidationMode.Unique, form.TableName, parameters);
                }
            }
            else
            {
                messagePanel.statusLabel.Text = strings.Localize(StringTable.Get(-598057801));
            }
            return valid;
        }

        private bool SaveRecord()
        {
            string condition = string.Format("`{0}` = ?", names[0]);
            List<QueryParameter> keys = new List<QueryParameter>
            {
                new QueryParameter { Name = names[0], Value = inputs[0].Text }
            };
            MyQuery record = connection.AddQuery(string.Format("SELECT * FROM `{0}` WHERE {1}", form.TableName, condition), keys, true);
            DbTransaction transaction = connection.BeginTransaction();
            int result;
            if (form.Mode == EditMode.Add)
            {
                record.ClearFieldsInfo();
                for (int i = 0; i < names.Length; i++)
                {
                    record.FieldPut(names[i], inputs[i].Text);
                }
                result = record.Insert(form.TableName, transaction);
            }
            else if (form.Mode == EditMode.Edit)
            {
                record.ClearFieldsInfo();
                for (int i = 1; i < names.Length; i++)
                {
                    record.FieldPut(names[i], inputs[i].Text, true);
                }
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
            record.FreeQuery();
            return result >= 0;
        }
    }
}
