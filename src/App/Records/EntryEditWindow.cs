/*
 * Edits one record of a two-field table (a key and a description) in insert, edit or delete mode,
 * as set by the parent QueryView's PendingAction. The constructor either attaches to the caller's
 * view or, when none is given, builds its own QueryView in insert mode, then SetupForm registers
 * both fields with a FormController whose OnLoad and OnSave callbacks call back into this window.
 * Save does its write inside one transaction, then commits or rolls back and tells the parent view
 * whether to refresh. After a standalone insert, the new key and description go into selection,
 * which callers read through GetRecord.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Shared;

namespace App.Records
{
    public sealed partial class EntryEditWindow : BaseWindow
    {
        private readonly QueryView parentView;

        /// <summary>
        /// Save uses this shared connection for both the query and the transaction, so the two
        /// always share a database session.
        /// </summary>
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));

        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

        private FormController form;

        private readonly DataLookup lookup = new DataLookup();

        private readonly IdentityHolder selection = new IdentityHolder();

        /// <summary>
        /// Save reads this to choose between refreshing a caller's grid and keeping the new record
        /// for GetRecord.
        /// </summary>
        private readonly bool hasParent;

        public EntryEditWindow(QueryView view)
        {
            InitializeComponent();
            if (view != null)
            {
                parentView = view;
                hasParent = true;
            }
            else
            {
                // With no caller view, a private view in Insert mode lets SetupForm and Save
                // follow the same path, so this window can then only create records.
                parentView = new QueryView(this, strings.Localize(StringTable.Get(-598114060))){PendingAction = EditMode.Insert};
                hasParent = false;
            }
            SetupForm(parentView);
        }

        private void SetupForm(QueryView view)
        {
            string[] modeTitles = new string[]
            {
                strings.Localize(StringTable.Get(-598084967)),
                strings.Localize(StringTable.Get(-598084972)),
                strings.Localize(StringTable.Get(-598084957))
            };
            // In Insert mode the key starts empty; otherwise it is prefilled from the parent
            // view's selected row.
            string text = ((view.PendingAction != EditMode.Insert) ? view.GetSelectedValue(StringTable.Get(-598114175)) : string.Empty);
            Title = view.GetTitle() + StringTable.Get(-598194988) + modeTitles[(int)view.PendingAction];
            form = new FormController
            {
                TableName = StringTable.Get(-598114145),
                OwnerWindow = this,
                OnLoad = OnFormLoaded,
                Mode = view.PendingAction,
                OnSave = Save,
                InfoPane = editorPane,
                SaveButton = saveButton
            };
            // The key field uses ValidateKey as its check and binds F1 to OpenLookup.
            form.Fields.Add(form.CreateField(StringTable.Get(-598114175), text, ValidateKey, nameLabel, nameTextBox, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = Key.F1,
                    handler = OpenLookup
                }
            }, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598114136), (view.PendingAction != EditMode.Insert) ? view.GetSelectedValue(StringTable.Get(-598114136)) : string.Empty, form.ValidateRequired, descriptionLabel, descriptionTextBox, null, null));
            // Called only after both fields are added, so initialization sees the complete field
            // list.
            form.Initialize();
        }

        private bool OpenLookup()
        {
            // The dialog receives nameTextBox, the same editor the key field uses. OpenLookup
            // returns true whatever the dialog's outcome.
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598114138), new List<string>
            {
                StringTable.Get(-598114175)
            }, nameTextBox, DialogMode.Select)
            {
                Owner = this
            };
            dialog.ShowDialog();
            return true;
        }

        private bool ValidateKey()
        {
            List<QueryParameter> list = new List<QueryParameter> { new QueryParameter
            {
                Name = StringTable.Get(-598114175),
                Value = string.Empty
            } };
            // Whether the key is accepted depends entirely on lookup.ExecuteUpdate, which gets the
            // field's current text, the form's table and the parameter list above.
            return lookup.ExecuteUpdate(form, StringTable.Get(-598114175), form.GetFieldText(StringTable.Get(-598114175)), 4, ValidationMode.AnyField, form.TableName, list);
        }

        private bool Save()
        {
            // keyField is separate from the key column name. It is appended to the query text and
            // passed as the key argument to Update and Delete.
            string keyField = StringTable.Get(-598114128);
            int result = 0;
            List<QueryParameter> keys = new List<QueryParameter>
            {
                new QueryParameter
                {
                    Name = StringTable.Get(-598114175),
                    Value = nameTextBox.Text
                }
            };
            MyQuery query = connection.AddQuery(StringTable.Get(-598106300) + keyField, keys, true);
            DbTransaction transaction = connection.BeginTransaction();
            query.ClearFieldsInfo();
            // The key column is written only on insert. In edit mode OnFormLoaded disables the key
            // editor, so only the description changes.
            if (form.Mode == EditMode.Insert)
            {
                query.FieldPut(StringTable.Get(-598114175), nameTextBox.Text);
            }
            query.FieldPut(StringTable.Get(-598114136), descriptionTextBox.Text);
            if (form.Mode == EditMode.Insert)
            {
                result = query.Insert(form.TableName, transaction);
            }
            else if (form.Mode == EditMode.Edit)
            {
                result = query.Update(form.TableName, keyField, keys, transaction);
            }
            else
            {
                string description = form.GetFieldText(StringTable.Get(-598114136));
                string referenceTable = StringTable.Get(-598082598);
                List<QueryParameter> references = new List<QueryParameter> { new QueryParameter
                {
                    Name = StringTable.Get(-598163033),
                    Value = nameTextBox.Text
                } };
                // Before deleting, lookup.ExecuteDelete runs against referenceTable with the
                // current key. If it returns false, result becomes -1, nothing is deleted and the
                // transaction is rolled back below.
                result = (lookup.ExecuteDelete(transaction, form, description, referenceTable, references) ? query.Delete(form.TableName, keyField, keys, transaction) : (-1));
            }
            if (result >= 0)
            {
                // NeedsRefresh doubles as the commit result. A failed commit forces result to -1,
                // so Save returns false.
                parentView.NeedsRefresh = connection.Commit(transaction);
                if (!parentView.NeedsRefresh)
                {
                    result = -1;
                }
                else if (!hasParent && parentView.PendingAction == EditMode.Insert)
                {
                    selection.Id = nameTextBox.Text;
                    selection.SetTag(descriptionTextBox.Text);
                    // hasParent is false here, so this clears NeedsRefresh: the private view has
                    // no grid to reload.
                    parentView.NeedsRefresh = hasParent;
                }
                else
                {
                    parentView.RefreshGrid();
                }
            }
            else
            {
                connection.Rollback(transaction);
            }
            // Released on every path: commit, failed commit and rollback.
            query.FreeQuery();
            return result >= 0;
        }

        private bool OnFormLoaded()
        {
            // In Edit and Delete modes the key is locked. Delete also locks every field, so the
            // form only confirms the removal.
            if (form.Mode == EditMode.Edit || form.Mode == EditMode.Delete)
            {
                form.Fields[form.IndexOfField(StringTable.Get(-598114175))].Editor.IsEnabled = false;
                if (form.Mode == EditMode.Delete)
                {
                    foreach (InputField field in form.Fields)
                    {
                        field.Editor.IsEnabled = false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Filled only after a committed standalone insert; otherwise it returns the IdentityHolder
        /// created with the window, left unchanged.
        /// </summary>
        public IdentityHolder GetRecord()
        {
            return selection;
        }
    }
}
