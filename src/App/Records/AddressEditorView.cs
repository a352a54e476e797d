/*
 * Edits one address-style record in a form that can insert, update or delete it, either for a
 * caller's query view or standalone. The constructor adopts or creates the QueryView, then
 * SetupForm builds a FormController that binds the ID, name and note boxes and calls back into
 * OnFormLoaded, SaveRecord and ValidateId. SaveRecord writes every change inside one transaction
 * on the shared connection. It then either refreshes the view or, for a standalone insert, stores
 * the new ID and name in the result that GetResult returns.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Records
{
    public sealed partial class AddressEditorView : BaseWindow
    {
        private readonly CommonHelpers helpers = new();

        /// <summary>
        /// Taken from the shared value store and cast, so the cast throws if another kind of object
        /// is stored under that key; SaveRecord opens its query and transaction here.
        /// </summary>
        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));

        private readonly LocalizedStrings localizer = new((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

        /// <summary>
        /// Either the caller's view or one built in the constructor; its PendingAction picks the
        /// form mode, and SaveRecord sets its NeedsRefresh flag.
        /// </summary>
        private readonly QueryView view;

        /// <summary>
        /// Assigned in SetupForm, not directly in the constructor, so it cannot be readonly; every
        /// handler below reads it.
        /// </summary>
        private FormController form;

        /// <summary>
        /// True only when a view was passed in; SaveRecord uses it to tell a standalone insert,
        /// whose outcome goes to result, from an edit whose grid should refresh.
        /// </summary>
        private readonly bool hasParentView;

        private readonly DataLookup lookup = new();

        /// <summary>
        /// Filled only after a successful standalone insert; otherwise it stays as constructed.
        /// </summary>
        private readonly IdentityHolder result = new();

        public AddressEditorView(QueryView parentView)
        {
            InitializeComponent();
            // With no parent view, the window creates its own view with PendingAction set to
            // Insert, so a standalone window always opens as a new-record form.
            if (parentView is not null)
            {
                view = parentView;
                hasParentView = true;
            }
            else
            {
                view = new QueryView(this, localizer.Localize(StringTable.Get(-598090009)))
                {
                    PendingAction = EditMode.Insert
                };
                hasParentView = false;
            }

            SetupForm(view);
        }

        private void SetupForm(QueryView source)
        {
            string id;
            // Indexed by the integer value of PendingAction, so an EditMode value outside 0 to 2
            // would throw when the title is built.
            string[] modeTitles = [
                localizer.Localize(StringTable.Get(-598084967)),
                localizer.Localize(StringTable.Get(-598084972)),
                localizer.Localize(StringTable.Get(-598084957))
            ];
            // Insert starts with an empty ID; the other modes take the ID of the row selected in
            // the source view.
            id = source.PendingAction != EditMode.Insert ? source.GetSelectedValue(StringTable.Get(-598145860)) : "";
            Title = source.GetTitle() + StringTable.Get(-598194988) + modeTitles[(int)source.PendingAction];
            // The controller keeps the callbacks it runs later, OnFormLoaded on load and
            // SaveRecord on save, and its Mode is fixed here from the view's pending action.
            form = new FormController()
            {
                TableName = StringTable.Get(-598089135),
                OwnerWindow = this,
                OnLoad = new LoadHandler(OnFormLoaded),
                Mode = source.PendingAction,
                OnSave = new SaveHandler(SaveRecord),
                InfoPanel = FieldList,
                ConfirmButton = SubmitButton
            };
            // The ID field is checked by ValidateId and gets an F1 binding that opens the lookup
            // dialog; the name is required and the note optional.
            form.Fields.Add(form.CreateField(StringTable.Get(-598145860), id, new ValidationHandler(ValidateId), IdLabel, IdBox, [
           new ShortcutBinding2(){key = Key.F1, handler = new KeyHandler(OnLookupKey)}
           ]));
            form.Fields.Add(form.CreateField(StringTable.Get(-598090000), source.PendingAction == EditMode.Insert ? "" : source.GetSelectedValue(StringTable.Get(-598090000)), new ValidationHandler(form.ValidateRequired), NameLabel, NameBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598146230), source.PendingAction == EditMode.Insert ? "" : source.GetSelectedValue(StringTable.Get(-598146230)), new ValidationHandler(form.ValidateOptional), NoteLabel, NoteBox));
            form.Initialize();
        }

        /// <summary>
        /// Opens a modal lookup bound to IdBox and returns true whether or not a value was chosen.
        /// </summary>
        private bool OnLookupKey()
        {
            LookupDialog dialog = new(StringTable.Get(-598090098), [
              StringTable.Get(-598145860)
            ], IdBox, DialogMode.Right)
            {
                Owner = this
            };
            _ = dialog.ShowDialog();
            return true;
        }

        private bool ValidateId()
        {
            List<QueryParameter> parameters = [
            new QueryParameter { Name = StringTable.Get(-598145860), Value = "" }
            ];
            // Passes the current ID, the number 10, Digits mode and the table name to the lookup;
            // its boolean result decides whether the field is accepted.
            return lookup.ExecuteUpdate(form, StringTable.Get(-598145860), form.GetFieldValue(StringTable.Get(-598145860)), 10, ValidationMode.Digits, form.TableName, parameters);
        }

        private bool SaveRecord()
        {
            Shared.MyQuery query;
            DbTransaction transaction;
            int affected;
            // The same condition text is appended to the query text and reused as the condition
            // for Update and Delete, with keys supplying the ID value.
            string condition = StringTable.Get(-598090088);
            List<QueryParameter> keys = [
            new QueryParameter { Name = StringTable.Get(-598145860), Value = IdBox.Text }
            ];
            query = connection.AddQuery($"{StringTable.Get(-598090068)}{condition}", keys, true);
            // The query and transaction are created before branching, so every path below must end
            // in Commit or Rollback and then FreeQuery.
            transaction = connection.BeginTransaction();
            query.ClearFieldsInfo();
            // The ID is written as a field only on insert; update and delete match it through keys
            // instead.
            if (form.Mode == EditMode.Insert)
            {
                _ = query.FieldPut(StringTable.Get(-598145860), IdBox.Text);
            }

            _ = query.FieldPut(StringTable.Get(-598090000), NameBox.Text);
            _ = query.FieldPut(StringTable.Get(-598146230), NoteBox.Text, true);
            // Any mode other than Insert or Update falls through to Delete.
            if (form.Mode == EditMode.Insert)
            {
                affected = query.Insert(form.TableName, transaction);
            }
            else if (form.Mode == EditMode.Update)
            {
                affected = query.Update(form.TableName, condition, keys, transaction);
            }
            else
            {
                affected = query.Delete(form.TableName, condition, keys, transaction);
            }

            // A negative count means failure and rolls back; zero or more counts as success.
            if (affected >= 0)
            {
                // The commit result becomes the refresh flag, and a failed commit forces affected
                // to -1 so the method returns false.
                view.NeedsRefresh = connection.Commit(transaction);
                if (!view.NeedsRefresh)
                {
                    affected = -1;
                }
                else if (!hasParentView && view.PendingAction == EditMode.Insert)
                {
                    // Standalone insert: the new ID and name go to result, and because
                    // hasParentView is false here, NeedsRefresh ends up false.
                    result.Id = IdBox.Text;
                    result.SetTag(NameBox.Text);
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

            // Runs after either commit or rollback, on every path.
            query.FreeQuery();
            return affected >= 0;
        }

        private bool OnFormLoaded()
        {
            // Update and Delete lock the ID editor so the key read by SaveRecord stays the
            // selected row's; Delete also locks every other field, making the form read-only.
            if (form.Mode == EditMode.Update || form.Mode == EditMode.Delete)
            {
                form.Fields[form.IndexOfField(StringTable.Get(-598145860))].Editor.IsEnabled = false;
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
        /// Returns the same instance on each call; it holds data only after a successful standalone
        /// insert.
        /// </summary>
        public IdentityHolder GetResult() => result;
    }
}
