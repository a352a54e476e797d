/*
 * Edits one record made of a key, a description and a third value, in insert, update or delete
 * mode taken from a QueryView. The constructor uses the caller's view or builds its own in insert
 * mode, then SetupForm registers the three fields with a FormController. OnFormLoaded is given to
 * the controller as the load handler and SaveRecord as the save handler. Delete runs a DataLookup
 * check inside the same transaction before the row is removed, and a failed check rolls everything
 * back. A standalone insert leaves the new key and description in an IdentityHolder for
 * GetSelectionState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;

namespace App.Records
{
    /// <summary>
    /// Interaction logic for SimpleEditWindow2.xaml
    /// </summary>
    public sealed partial class SimpleEditWindow2 : BaseWindow
    {
        #region Atribut
        readonly CommonHelpers helpers = new CommonHelpers();
        /// <summary>
        /// Shared value fetched by a string-table key and cast to MyConnect. It supplies the query,
        /// transaction, commit and rollback used by SaveRecord.
        /// </summary>
        readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
        readonly QueryView queryView;
        /// <summary>
        /// True only for a non-null parent view. It decides between storing identity and refreshing
        /// the parent grid after a commit.
        /// </summary>
        readonly bool hasParent;
        FormController form;
        readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));
        readonly DataLookup lookup = new DataLookup();
        /// <summary>
        /// Set only after a committed insert made without a parent view.
        /// </summary>
        readonly IdentityHolder identity = new IdentityHolder();

        #endregion

        public SimpleEditWindow2(QueryView parent)
        {
            InitializeComponent();
            if (parent != null)
            {
                queryView = parent;
                hasParent = true;
            }
            else
            {
                // Without a parent the window creates its own view fixed to InsertOper, so it can
                // only add a record.
                queryView = new QueryView(this, localizer.Localize(StringTable.akd(-598055580))) { PendingAction = EditMode.InsertOper };
                hasParent = false;
            }

            SetupForm(queryView);
        }

        private void SetupForm(QueryView view)
        {
            String initialId;
            String[] modeTitles = new String[] { localizer.Localize(StringTable.akd(-598084967)), localizer.Localize(StringTable.akd(-598084972)), localizer.Localize(StringTable.akd(-598084957)) };
            // The key starts empty for insert. For update and delete it is the selected row's
            // value.
            if (view.PendingAction == EditMode.InsertOper) initialId = String.Empty; else initialId = view.GetSelectedValue(StringTable.akd(-598055567));
            // modeTitles is indexed by the integer value of PendingAction, and only values 0 to 2
            // have an entry.
            Title = view.GetTitle() + StringTable.akd(-598194988) + modeTitles[(int)view.PendingAction];
            form = new FormController()
            {
                btn = StringTable.akd(-598055665),//table name
                btw = this,
                bua = new LoadHandler(OnFormLoaded),
                buf = view.PendingAction,
                btz = new SaveHandler(SaveRecord),
                bub = itemGrid,
                buc = cancelButton
            };

            // F1 runs ShowLookup. This binding sets no trigger control.
            form.bud.Add(form.CreateField(StringTable.akd(-598055567)
            , initialId
            , new ValidationHandler(ValidateId)
                , idLabel
                , idTextBox
                , new List<ShortcutBinding2>()
                {
                    new ShortcutBinding2()
                    {
                        key=Key.F1,
                        handler = new KeyHandler(ShowLookup)
                    }
                }
                , null));

            // The description must pass form.ValidateRequired, while the third field is accepted
            // as typed.
            form.bud.Add(form.CreateField(StringTable.akd(-598200805)
            , (view.PendingAction == EditMode.InsertOper ? String.Empty : view.GetSelectedValue(StringTable.akd(-598200805)))
                , new ValidationHandler(form.ValidateRequired)
                , descriptionLabel
                , descriptionTextBox
                , null
                , null));

            // Text from this box passes through helpers.LocalizeDecimalSeparator before SaveRecord
            // writes it.
            form.bud.Add(form.CreateField(StringTable.akd(-598055656)
            , (view.PendingAction == EditMode.InsertOper ? String.Empty : view.GetSelectedValue(StringTable.akd(-598055656)))
                , new ValidationHandler(form.AlwaysValid)
                , dateLabel
                , dateTextBox
                , null
                , null));
            form.Initialize();
        }

        #region Delegate
        /// <summary>
        /// Modal lookup that writes one result column into idTextBox. It returns true regardless of
        /// the user's choice.
        /// </summary>
        private bool ShowLookup()
        {
            LookupDialog win = new LookupDialog(
                StringTable.akd(-598055658)
                , new List<String>() { StringTable.akd(-598055567) }
                , idTextBox
                , DialogMode.Lookup);
            win.Owner = this;
            win.ShowDialog();
            return true;
        }

        /// <summary>
        /// Validates the typed key with one filter parameter whose value is empty, against
        /// form.btn. The DataLookup result is returned directly as the field's validity.
        /// </summary>
        private bool ValidateId()
        {
            List<QueryParameter> filter = new List<QueryParameter>();
            filter.Add(new QueryParameter() { Name = StringTable.akd(-598055567), Value = String.Empty });
            return lookup.ExecuteUpdate(form, StringTable.akd(-598055567), form.GetText(StringTable.akd(-598055567)), 3, ValidationMode.None, form.btn, filter);
        }

        /// <summary>
        /// Saves the form in one transaction, addressing the row by its key through condition and
        /// filter.
        /// </summary>
        private bool SaveRecord()
        {
            Shared.MyQuery query;
            DbTransaction transaction;
            int result;
            string condition = StringTable.akd(-598055648);
            List<QueryParameter> filter = new List<QueryParameter>();
            filter.Add(new QueryParameter() { Name = StringTable.akd(-598055567), Value = idTextBox.Text });
            query = connection.AddQuery(StringTable.akd(-598055628) + condition, filter, true);
            transaction = connection.BeginTransaction();
            query.ClearFieldsInfo();
            // The key column is put only on insert. Update and delete locate the row through the
            // filter.
            if (form.buf == EditMode.InsertOper)
            {
                query.FieldPut(StringTable.akd(-598055567), idTextBox.Text);
            }
            // Description and the third value are put before the mode branch, so this happens in
            // every mode.
            query.FieldPut(StringTable.akd(-598200805), descriptionTextBox.Text);
            query.FieldPut(StringTable.akd(-598055656), helpers.LocalizeDecimalSeparator(dateTextBox.Text));
            if (form.buf == EditMode.InsertOper)
            {
                result = query.Insert(form.btn, transaction);
            }
            else if (form.buf == EditMode.UpdateOper)
            {
                result = query.Update(form.btn, condition, filter, transaction);
            }
            else
            {
                // In delete mode a DataLookup check runs first, in the same transaction, with its
                // own filter on the key. Only if it returns true is the row deleted. Otherwise
                // result becomes -1 and the rollback branch runs.
                List<QueryParameter> deleteFilter = new List<QueryParameter>();
                deleteFilter.Add(new QueryParameter() { Name = StringTable.akd(-598139275), Value = idTextBox.Text });
                if (lookup.ExecuteDelete(transaction, form, form.GetText(StringTable.akd(-598055567)) + StringTable.akd(-598181267) + idTextBox.Text, StringTable.akd(-598082685), deleteFilter))
                    result = query.Delete(form.btn, condition, filter, transaction);
                else
                    result = -1;
            }
            if (result >= 0)
            {
                // Commit's result is the refresh flag. If the commit fails, result is forced to -1
                // and the method returns false.
                queryView.NeedsRefresh = connection.Commit(transaction);
                if (!queryView.NeedsRefresh)
                {
                    result = -1;
                }
                else if (!hasParent && queryView.PendingAction == EditMode.InsertOper)
                {
                    // Standalone insert: the key and description are kept for GetSelectionState.
                    // NeedsRefresh then takes hasParent's value, false here.
                    identity.Id = idTextBox.Text;
                    identity.SetTag(descriptionTextBox.Text);
                    queryView.NeedsRefresh = hasParent;
                }
                else
                {
                    // With a parent view, or for update and delete, the parent grid is reloaded.
                    queryView.RefreshGrid();
                }
            }
            else
            {
                connection.Rollback(transaction);
            }
            // The query is released whether the save committed or rolled back.
            query.FreeQuery();
            return result >= 0;
        }



        /// <summary>
        /// Update and delete lock the key editor. Delete also disables every editor, so the form
        /// only confirms. Insert leaves all fields editable.
        /// </summary>
        private bool OnFormLoaded()
        {
            if (form.buf == EditMode.UpdateOper || form.buf == EditMode.DeleteXOper)
            {
                form.bud[form.IndexOf(StringTable.akd(-598055567))].Editor.IsEnabled = false;
                if (form.buf == EditMode.DeleteXOper)
                {
                    foreach (InputField field in form.bud)
                        field.Editor.IsEnabled = false;
                }
            }
            return true;
        }
        #endregion
        /// <summary>
        /// Gives callers the holder that a standalone insert fills. It is unchanged after any other
        /// path.
        /// </summary>
        public IdentityHolder GetSelectionState()
        {
            return identity;
        }
    }
}
