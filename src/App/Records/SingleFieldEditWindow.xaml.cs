/*
 * Edits one record of a table through two fields, a key code and a second text value, in insert,
 * update or delete mode. The constructor uses the caller's QueryView or builds its own in insert
 * mode, then InitializeForm wires a FormController to this class's load, save, validation and F1
 * lookup handlers. SaveRecord writes inside a transaction and either commits or rolls back. On
 * success it refreshes the view's grid or, for a standalone insert, fills the IdentityHolder that
 * GetRecordModel returns.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace App.Records
{
    public sealed partial class SingleFieldEditWindow : BaseWindow
    {
        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private readonly DataLookup lookup = new DataLookup();
        private readonly IdentityHolder record = new IdentityHolder();
        private readonly QueryView view;
        /// <summary>
        /// Whether the caller supplied the view. SaveRecord uses it to choose between refreshing a
        /// grid and filling record.
        /// </summary>
        private readonly bool hasView;
        private FormController form;

        public SingleFieldEditWindow(QueryView view)
        {
            InitializeComponent();
            if (view != null)
            {
                this.view = view;
                hasView = true;
            }
            else
            {
                // With no caller view the window makes its own and forces insert mode, so a
                // standalone window can only add records.
                this.view = new QueryView(this, strings.Localize(StringTable.Get(-598114045))) { PendingAction = EditMode.Insert };
                hasView = false;
            }
            InitializeForm(this.view);
        }

        private void InitializeForm(QueryView source)
        {
            string[] modeTitles = new string[]
            {
                strings.Localize(StringTable.Get(-598084967)),
                strings.Localize(StringTable.Get(-598084972)),
                strings.Localize(StringTable.Get(-598084957))
            };
            bool isNew = source.PendingAction == EditMode.Insert;
            // In insert mode both fields start empty; otherwise they are filled from the view's
            // selected row.
            string code = isNew ? string.Empty : source.GetSelectedValue(StringTable.Get(-598114020));
            Title = source.GetTitle() + StringTable.Get(-598194988) + modeTitles[(int)source.PendingAction];

            form = new FormController
            {
                TableName = StringTable.Get(-598114006),
                OwnerWindow = this,
                OnLoad = new LoadHandler(OnFormLoaded),
                Mode = source.PendingAction,
                OnSave = new SaveHandler(SaveRecord),
                InfoPanel = ItemPicker,
                ActionButton = PickButton
            };

            // The code field is checked by ValidateCode, and F1 on it opens LookupDialog through
            // LookupCode.
            form.Fields.Add(form.CreateField(StringTable.Get(-598114020), code,
                new ValidationHandler(ValidateCode), FieldLabel, FieldBox,
                new List<ShortcutBinding2> { new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(LookupCode) } },
                null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598114009),
                isNew ? string.Empty : source.GetSelectedValue(StringTable.Get(-598114009)),
                new ValidationHandler(form.ValidateText), SecondLabel, SecondBox,
                null,
                null));
            form.Initialize();
        }

        private bool LookupCode()
        {
            // FieldBox is handed to the dialog. The handler returns true whatever the user does in
            // it.
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598113995), new List<string> { StringTable.Get(-598114020) }, FieldBox, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        private bool ValidateCode()
        {
            List<QueryParameter> parameters = new List<QueryParameter>
            {
                new QueryParameter { Name = StringTable.Get(-598114020), Value = string.Empty }
            };
            // The result of ExecuteUpdate for the code field's current text becomes the field's
            // validation result.
            return lookup.ExecuteUpdate(form, StringTable.Get(-598114020), form.GetText(StringTable.Get(-598114020)), 2, ValidationMode.Default, form.TableName, parameters);
        }

        private bool SaveRecord()
        {
            string condition = StringTable.Get(-598113841);
            List<QueryParameter> keys = new List<QueryParameter>
            {
                new QueryParameter { Name = StringTable.Get(-598114020), Value = FieldBox.Text }
            };
            // The same condition and keys, built from FieldBox, serve both the update and the
            // delete below.
            Shared.MyQuery query = connection.AddQuery(StringTable.Get(-598113837) + condition, keys, true);
            DbTransaction transaction = connection.BeginTransaction();
            // Field info is cleared so only the values put next are written.
            query.ClearFieldsInfo();
            // The code is put only on insert, so an update never changes the key.
            if (form.Mode == EditMode.Insert)
            {
                query.FieldPut(StringTable.Get(-598114020), FieldBox.Text);
            }
            query.FieldPut(StringTable.Get(-598114009), SecondBox.Text);

            int result;
            if (form.Mode == EditMode.Insert)
            {
                result = query.Insert(form.TableName, transaction);
            }
            else if (form.Mode == EditMode.Update)
            {
                result = query.Update(form.TableName, condition, keys, transaction);
            }
            else
            {
                // In delete mode a second query runs in the same transaction. If its Status is
                // true the delete is refused with result -1, which leads to a rollback.
                List<QueryParameter> usageParameters = new List<QueryParameter>
                {
                    new QueryParameter { Name = StringTable.Get(-598163433), Value = FieldBox.Text }
                };
                Shared.MyQuery usage = connection.AddQuery(transaction, StringTable.Get(-598113805), usageParameters, true);
                if (!usage.Status)
                {
                    result = query.Delete(form.TableName, condition, keys, transaction);
                }
                else
                {
                    result = -1;
                }
                usage.FreeQuery();
            }

            if (result >= 0)
            {
                // The commit's result doubles as the refresh flag, and a failed commit turns
                // result to -1 so the method returns false.
                view.NeedsRefresh = connection.Commit(transaction);
                if (!view.NeedsRefresh)
                {
                    result = -1;
                }
                else if (!hasView && view.PendingAction == EditMode.Insert)
                {
                    // For a standalone insert the new values go to record for the caller.
                    // NeedsRefresh is reset to hasView, which is false here, because there is no
                    // grid to refresh.
                    record.Id = FieldBox.Text;
                    record.SetTag(SecondBox.Text);
                    view.NeedsRefresh = hasView;
                }
                else
                {
                    view.RefreshGrid();
                }
            }
            else
            {
                // Every negative result rolls back, including a refused delete.
                connection.Rollback(transaction);
            }
            query.FreeQuery();
            // Returns true only when the write and the commit both succeeded.
            return result >= 0;
        }

        private bool OnFormLoaded()
        {
            // The key is locked in update and delete mode. Delete also locks every field, so the
            // record is only shown.
            if (form.Mode == EditMode.Update || form.Mode == EditMode.Delete)
            {
                form.Fields[form.IndexOf(StringTable.Get(-598114020))].Editor.IsEnabled = false;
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
        /// Holds values only after a successful standalone insert; otherwise it is the empty holder
        /// created with the window.
        /// </summary>
        public IdentityHolder GetRecordModel()
        {
            return record;
        }
    }
}
