/*
 * Edits one record, made of a name key and three text fields, in insert, modify or delete mode
 * according to the PendingAction of the QueryView it is given. Without a view, it builds its own
 * view in insert mode and notes that no parent grid exists. SetupForm seeds the fields from the
 * view's selected row unless inserting, and PrepareFields locks the key, or every field when
 * deleting. SaveRecord writes the change inside a transaction and commits or rolls back by the
 * result. A successful commit refreshes the source grid except after a standalone insert.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;
namespace App.Records
{
    public sealed partial class RecordEditWindow17 : BaseWindow
    {
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));

        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

        private readonly QueryView sourceView;

        private FormController form;

        private readonly DataLookup lookup = new DataLookup();

        /// <summary>
        /// False when the window built its own QueryView; SaveRecord then skips the grid refresh
        /// after an insert.
        /// </summary>
        private bool hasParentView;

        public RecordEditWindow17(QueryView view)
        {
            InitializeComponent();
            if (view != null)
            {
                sourceView = view;
                hasParentView = true;
            }
            else
            {
                sourceView = new QueryView(this, strings.Localize(StringTable.Get(-598051702)));
                sourceView.PendingAction = EditMode.INSERT;
                hasParentView = false;
            }
            SetupForm(sourceView);
        }

        private void SetupForm(QueryView view)
        {
            string name;
            // Title suffixes are indexed by (int)PendingAction, so the mode's integer value must
            // be 0, 1 or 2; any other value throws IndexOutOfRangeException.
            var array = new[]
            {
                strings.Localize(StringTable.Get(-598084967)),
                strings.Localize(StringTable.Get(-598084972)),
                strings.Localize(StringTable.Get(-598084957))
            };
            // A new record starts with an empty name; otherwise the key comes from the selected
            // row.
            if (view.PendingAction == EditMode.INSERT)
            {
                name = string.Empty;
            }
            else
            {
                name = view.GetSelectedValue(StringTable.Get(-598191936));
            }
            Title = view.GetTitle() + StringTable.Get(-598194988) + array[(int)view.PendingAction];
            form = new FormController
            {
                TableName = StringTable.Get(-598086689),
                OwnerWindow = this,
                OnLoad = new LoadHandler(PrepareFields),
                Mode = view.PendingAction,
                OnSave = new SaveHandler(SaveRecord),
                InfoPanel = lookupBox,
                CommitButton = commitButton
            };
            // The name is the key field: ValidateName checks it and F1 opens PickName.
            form.Fields.Add(form.CreateField(StringTable.Get(-598191936), name, new ValidationHandler(ValidateName), nameLabel, nameBox, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = Key.F1,
                    handler = new KeyHandler(PickName)
                }
            }, null));
            // The remaining fields are empty on insert and copied from the selected row otherwise.
            form.Fields.Add(form.CreateField(StringTable.Get(-598191906), view.PendingAction == EditMode.INSERT ? string.Empty : view.GetSelectedValue(StringTable.Get(-598191906)), new ValidationHandler(form.ValidateText), valueLabel, valueBox, null, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598191892), view.PendingAction == EditMode.INSERT ? string.Empty : view.GetSelectedValue(StringTable.Get(-598191892)), new ValidationHandler(form.ValidateText), detailLabel, detailBox, null, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598191878), view.PendingAction == EditMode.INSERT ? string.Empty : view.GetSelectedValue(StringTable.Get(-598191878)), new ValidationHandler(form.ValidateText), noteLabel, noteBox, null, null));
            form.Initialize();
        }

        /// <summary>
        /// Lookup dialog that writes the chosen name straight into nameBox.
        /// </summary>
        private bool PickName()
        {
            var dialog = new LookupDialog(StringTable.Get(-598095138), new List<string>
            {
                StringTable.Get(-598191936)
            }, nameBox, DialogMode.Year2M);

            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Passes the typed name and one empty-valued parameter to ExecuteUpdate against the form's
        /// own table; its boolean result decides whether the name is valid.
        /// </summary>
        private bool ValidateName()
        {
            var list = new List<QueryParameter>();
            var list2 = list;
            var parameter = new QueryParameter();
            parameter.Name = StringTable.Get(-598191936);
            parameter.Value = string.Empty;
            list2.Add(parameter);
            var data = list;
            return lookup.ExecuteUpdate(form, StringTable.Get(-598191936), form.GetText(StringTable.Get(-598191936)), 4, ValidationMode.Acc_Not_Eq, form.TableName, data);
        }

        /// <summary>
        /// Returns true only when the write succeeded and the commit went through; a failed write
        /// rolls the transaction back.
        /// </summary>
        private bool SaveRecord()
        {
            var text = StringTable.Get(-598051705);
            var list = new List<QueryParameter>();
            var list2 = list;
            var parameter = new QueryParameter();
            parameter.Name = StringTable.Get(-598191936);
            parameter.Value = nameBox.Text;
            list2.Add(parameter);
            var data = list;
            // Query keyed on the name in nameBox; the same where text and parameters are reused
            // for Update and Delete.
            MyQuery myQuery = connection.AddQuery(StringTable.Get(-598051669) + text, data, true);
            DbTransaction transaction = connection.BeginTransaction();
            myQuery.ClearFieldsInfo();
            // The name is written only on insert; on modify it stays as the row's key.
            if (form.Mode == EditMode.INSERT)
            {
                myQuery.FieldPut(StringTable.Get(-598191936), nameBox.Text);
            }
            myQuery.FieldPut(StringTable.Get(-598191906), valueBox.Text);
            myQuery.FieldPut(StringTable.Get(-598191892), detailBox.Text);
            myQuery.FieldPut(StringTable.Get(-598191878), noteBox.Text);
            int num;
            if (form.Mode == EditMode.INSERT)
            {
                num = myQuery.Insert(form.TableName, transaction);
            }
            else if (form.Mode == EditMode.MODIFY)
            {
                num = myQuery.Update(form.TableName, text, data, transaction);
            }
            else
            {
                // Every mode other than insert and modify is handled as a delete. A second query
                // on the name runs in the same transaction first; if its Status is true the delete
                // is skipped, num becomes -1 and the transaction is rolled back.
                var list3 = new List<QueryParameter>();
                var list4 = list3;
                var parameter2 = new QueryParameter();
                parameter2.Name = StringTable.Get(-598192007);
                parameter2.Value = nameBox.Text;
                list4.Add(parameter2);
                var data2 = list3;
                MyQuery myQuery2 = connection.AddQuery(transaction, StringTable.Get(-598052021), data2, true);
                if (myQuery2.Status)
                {
                    num = -1;
                }
                else
                {
                    num = myQuery.Delete(form.TableName, text, data, transaction);
                }
                // Freed in both branches once its Status has been read.
                myQuery2.FreeQuery();
            }
            if (num >= 0)
            {
                // The commit's result becomes the refresh flag; a failed commit sets num to -1, so
                // the method returns false.
                sourceView.NeedsRefresh = connection.Commit(transaction);
                if (!sourceView.NeedsRefresh)
                {
                    num = -1;
                }
                else if (!hasParentView && sourceView.PendingAction == EditMode.INSERT)
                {
                    // A standalone insert has no parent grid, so the flag is reset to false
                    // (hasParentView is false here) and RefreshGrid is not called.
                    sourceView.NeedsRefresh = hasParentView;
                }
                else
                {
                    sourceView.RefreshGrid();
                }
            }
            else
            {
                connection.Rollback(transaction);
            }
            // Freed on every path, whether the save succeeded or not.
            myQuery.FreeQuery();
            return num >= 0;
        }

        /// <summary>
        /// On modify and delete the key field is locked so the record's identity can't change.
        /// Delete also disables every other field, leaving the form read-only.
        /// </summary>
        private bool PrepareFields()
        {
            if (form.Mode == EditMode.MODIFY || form.Mode == EditMode.DELETE)
            {
                form.Fields[form.IndexOf(StringTable.Get(-598191936))].Editor.IsEnabled = false;
                if (form.Mode == EditMode.DELETE)
                {
                    foreach (InputField current in form.Fields)
                    {
                        current.Editor.IsEnabled = false;
                    }
                }
            }
            return true;
        }
    }
}
