/*
 * Edits a record made of a key in NameBox and a value in ValueBox, for insert, update or delete,
 * either for a caller's query view or standalone. SetupForm wires a FormController to the two
 * boxes and to OnFormLoaded, SaveRecord and ValidateName, following the same pattern as the
 * address editor. SaveRecord writes inside one transaction on the shared connection. Deletion
 * differs from that editor: a lookup check runs first in the same transaction, and the row is
 * deleted only if it passes.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Records
{
    public sealed partial class RecordEditorView : BaseWindow
    {
        /// <summary>
        /// Cast from the shared value store; the cast throws if another kind of object is stored
        /// under that key.
        /// </summary>
        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));

        private readonly LocalizedStrings localizer = new((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

        /// <summary>
        /// The caller's view or a standalone one; SaveRecord sets its NeedsRefresh flag and may
        /// call RefreshGrid on it.
        /// </summary>
        private readonly QueryView view;

        private FormController form;

        /// <summary>
        /// Set only when a view was supplied; SaveRecord uses it to route a standalone insert's
        /// outcome into result.
        /// </summary>
        private readonly bool hasParentView;

        private readonly DataLookup lookup = new();

        /// <summary>
        /// Holds the new name and value only after a successful standalone insert.
        /// </summary>
        private readonly IdentityHolder result = new();

        public RecordEditorView(QueryView parentView)
        {
            InitializeComponent();
            // Without a parent view, a new view with PendingAction Insert is built, so a
            // standalone window always adds a record.
            if (parentView is not null)
            {
                view = parentView;
                hasParentView = true;
            }
            else
            {
                view = new QueryView(this, localizer.Localize(StringTable.Get(-598114221)))
                {
                    PendingAction = EditMode.Insert
                };
                hasParentView = false;
            }

            SetupForm(view);
        }

        private void SetupForm(QueryView source)
        {
            string name;
            // Indexed by the integer value of PendingAction; any EditMode value outside 0 to 2
            // would throw.
            string[] modeTitles = [
                localizer.Localize(StringTable.Get(-598084967)),
                localizer.Localize(StringTable.Get(-598084972)),
                localizer.Localize(StringTable.Get(-598084957))
            ];
            // Insert starts with an empty name; other modes load the name of the selected row.
            name = source.PendingAction != EditMode.Insert ? source.GetSelectedValue(StringTable.Get(-598114196)) : "";
            Title = source.GetTitle() + StringTable.Get(-598194988) + modeTitles[(int)source.PendingAction];
            // The controller stores the load and save callbacks and takes its mode from the view's
            // pending action.
            form = new FormController()
            {
                TableName = StringTable.Get(-598114182),
                OwnerWindow = this,
                OnLoad = new LoadHandler(OnFormLoaded),
                Mode = source.PendingAction,
                OnSave = new SaveHandler(SaveRecord),
                InfoPanel = FieldList,
                ConfirmButton = SubmitButton
            };
            // The name field is checked by ValidateName and opens the lookup dialog on F1; the
            // value field is required.
            form.Fields.Add(form.CreateField(StringTable.Get(-598114196), name, new ValidationHandler(ValidateName), NameLabel, NameBox, [
           new ShortcutBinding2(){key = Key.F1, handler = new KeyHandler(OnLookupKey)}
           ]));
            form.Fields.Add(form.CreateField(StringTable.Get(-598114185), source.PendingAction == EditMode.Insert ? "" : source.GetSelectedValue(StringTable.Get(-598114185)), new ValidationHandler(form.ValidateRequired), ValueLabel, ValueBox));
            form.Initialize();
        }

        /// <summary>
        /// Shows a modal lookup bound to NameBox and always returns true.
        /// </summary>
        private bool OnLookupKey()
        {
            LookupDialog dialog = new(StringTable.Get(-598114299), [
              StringTable.Get(-598114196)
            ], NameBox, DialogMode.Right)
            {
                Owner = this
            };
            _ = dialog.ShowDialog();
            return true;
        }

        private bool ValidateName()
        {
            List<QueryParameter> parameters = [
            new QueryParameter { Name = StringTable.Get(-598114196), Value = "" }
            ];
            // Passes the current name, the number 4, Text mode and the table name to the lookup;
            // its boolean result accepts or rejects the field.
            return lookup.ExecuteUpdate(form, StringTable.Get(-598114196), form.GetFieldValue(StringTable.Get(-598114196)), 4, ValidationMode.Text, form.TableName, parameters);
        }

        private bool SaveRecord()
        {
            // The key comes from NameBox at save time; in update and delete that box is disabled,
            // so it still holds the loaded name.
            List<QueryParameter> keys =
            [
              new QueryParameter { Name = StringTable.Get(-598114196), Value = NameBox.Text }
            ];
            // The query text ends with the same entry that is later used as the condition for
            // Update and Delete.
            Shared.MyQuery query = connection.AddQuery($"{StringTable.Get(-598114269)}{StringTable.Get(-598114273)}", keys, true);
            DbTransaction transaction = connection.BeginTransaction();
            int affected;
            string condition = StringTable.Get(-598114273);
            query.ClearFieldsInfo();
            // The name is written as a field only on insert; otherwise it is matched through keys.
            if (form.Mode == EditMode.Insert)
            {
                _ = query.FieldPut(StringTable.Get(-598114196), NameBox.Text);
            }

            _ = query.FieldPut(StringTable.Get(-598114185), ValueBox.Text);
            if (form.Mode == EditMode.Insert)
            {
                affected = query.Insert(form.TableName, transaction);
            }
            else
            {
                if (form.Mode == EditMode.Update)
                {
                    affected = query.Update(form.TableName, condition, keys, transaction);
                }
                else
                {
                    // Delete first calls ExecuteDelete in the same transaction with the value
                    // field's content and a parameter set to the name. If that returns false,
                    // affected becomes -1 and the whole transaction rolls back, so the row stays.
                    affected = lookup.ExecuteDelete(transaction, form, form.GetFieldValue(StringTable.Get(-598114185)), StringTable.Get(-598082598), [
                        new QueryParameter { Name = StringTable.Get(-598163045), Value = NameBox.Text }
                    ]) ? query.Delete(form.TableName, condition, keys, transaction) : -1;
                }
            }

            // A negative count rolls back; zero or more counts as success.
            if (affected >= 0)
            {
                // A failed commit clears the refresh flag and sets affected to -1, so false is
                // returned.
                view.NeedsRefresh = connection.Commit(transaction);
                if (!view.NeedsRefresh)
                {
                    affected = -1;
                }
                else if (!hasParentView && view.PendingAction == EditMode.Insert)
                {
                    // Standalone insert: name and value go to result, and NeedsRefresh is reset to
                    // false because hasParentView is false here.
                    result.Id = NameBox.Text;
                    result.SetTag(ValueBox.Text);
                    view.NeedsRefresh = hasParentView;
                }
                else
                {
                    view.RefreshGrid();
                }
            }
            else
            {
                _ = connection.Rollback(transaction);
            }

            // Released on every path after commit or rollback.
            query.FreeQuery();
            return affected >= 0;
        }

        private bool OnFormLoaded()
        {
            // Update and Delete lock the name editor, which is the record key; Delete also
            // disables every field.
            if (form.Mode == EditMode.Update || form.Mode == EditMode.Delete)
            {
                form.Fields[form.IndexOfField(StringTable.Get(-598114196))].Editor.IsEnabled = false;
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
        /// Returns the same instance each time; it is empty unless a standalone insert succeeded.
        /// </summary>
        public IdentityHolder GetResult() => result;
    }
}
