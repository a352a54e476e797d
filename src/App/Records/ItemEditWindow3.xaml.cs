/*
 * Edits one record in a form whose mode comes from a QueryView's PendingAction, and writes the
 * change inside a database transaction. The constructor uses the caller's QueryView or, when given
 * none, builds its own one in insert mode. SetupForm then registers five fields with a
 * FormController and hands it OnFormLoaded as the load handler and SaveRecord as the save handler.
 * OnFormLoaded locks editors to suit the mode. After a successful insert without a parent view,
 * the id and date are kept in an IdentityHolder, which callers read through GetSelectionState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media.Media3D;
using Shared;

namespace App.Records
{
    /// <summary>
    /// Interaction logic for ItemEditWindow3.xaml
    /// </summary>
    public sealed partial class ItemEditWindow3 : BaseWindow
    {
        #region Atribut
        readonly CommonHelpers helpers = new CommonHelpers();
        /// <summary>
        /// Shared value looked up by a string-table key and cast to MyConnect. SaveRecord builds
        /// its query, transaction, commit and rollback on it.
        /// </summary>
        readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
        readonly QueryView queryView;
        /// <summary>
        /// True only when the constructor received a non-null QueryView. SaveRecord reads it to
        /// decide whether to store the saved key in identity or refresh the parent grid.
        /// </summary>
        readonly bool hasParent;
        /// <summary>
        /// Used to build the prompt text in ShowReferenceLookup and to read the validation text in
        /// OnFormLoaded.
        /// </summary>
        ReportBuilder reportBuilder = new ReportBuilder();
        readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));
        FormController form;
        readonly DataLookup lookup = new DataLookup();
        /// <summary>
        /// Filled only by SaveRecord after a committed insert made without a parent view.
        /// </summary>
        readonly IdentityHolder identity = new IdentityHolder();
        #endregion
        public ItemEditWindow3(QueryView parent)
        {
            InitializeComponent();
            // A null parent means the window was opened on its own, so there is no caller grid to
            // refresh afterwards.
            if (parent != null)
            {
                queryView = parent;
                hasParent = true;
            }
            else
            {
                // The window builds its own view with PendingAction set to InsertOper, so a window
                // without a parent can only insert.
                queryView = new QueryView(this, localizer.Localize(StringTable.akd(-598048903))) { PendingAction = EditMode.InsertOper };
                hasParent = false;
            }

            // Runs after InitializeComponent because the fields bind to named controls such as
            // idTextBox, which exist only once the XAML is loaded.
            SetupForm(queryView);
        }

        private void SetupForm(QueryView view)
        {
            DateTime now = DateTime.Now;
            String[] modeTitles = new String[] { localizer.Localize(StringTable.akd(-598084967)), localizer.Localize(StringTable.akd(-598084972)), localizer.Localize(StringTable.akd(-598084957)) };
            // Title is the view title, a separator and the entry of modeTitles picked by the
            // integer value of PendingAction. Only values 0 to 2 have an entry.
            Title = view.GetTitle() + StringTable.akd(-598194988) + modeTitles[(int)view.PendingAction];
            // SaveRecord later reads btn as the table for Insert, Update and Delete, and buf as
            // the mode that chooses among them.
            form = new FormController()
            {
                btn = StringTable.akd(-598082625),//table name
                btw = this,
                bua = new LoadHandler(OnFormLoaded),
                buf = view.PendingAction,
                btz = new SaveHandler(SaveRecord),
                bub = itemGrid,
                buc = cancelButton
            };


            // Key field: empty on insert, otherwise the selected row's value. ValidateId checks
            // it, and F1 or lookupButton opens ShowLookup.
            form.bud.Add(form.CreateField(StringTable.akd(-598096557)
                , (view.PendingAction == EditMode.InsertOper ? String.Empty : view.GetSelectedValue(StringTable.akd(-598096557)))
                , new ValidationHandler(ValidateId)
                , idLabel
                , idTextBox
                , new List<ShortcutBinding2>()
                    { new ShortcutBinding2()
                    { key = Key.F1, handler =  new KeyHandler(ShowLookup), trigger = lookupButton } }
                , null));
            // Defaults to today on insert. OnFormLoaded disables this editor in every mode, so the
            // value cannot be typed.
            form.bud.Add(form.CreateField(StringTable.akd(-598048910)
                , (view.PendingAction == EditMode.InsertOper ? helpers.FormatDate(now) : view.GetSelectedValue(StringTable.akd(-598048910)))
                , new ValidationHandler(form.AlwaysValid)
                , dateLabel
                , dateTextBox
                , null
                , null));
            // Defaults to the time of the same `now` as the date field, so both come from one
            // instant. It is also disabled on load.
            form.bud.Add(form.CreateField(StringTable.akd(-598049024)
                , (view.PendingAction == EditMode.InsertOper ? helpers.FormatTime(now) : view.GetSelectedValue(StringTable.akd(-598049024)))
                , new ValidationHandler(form.AlwaysValid)
                , descriptionLabel
                , descriptionTextBox
                , null
                , null));

            form.bud.Add(form.CreateField(StringTable.akd(-598048994)
                , (view.PendingAction == EditMode.InsertOper ? string.Empty : view.GetSelectedValue(StringTable.akd(-598048994)))
                , new ValidationHandler(form.AlwaysValid)
                , noteLabel
                , noteTextBox
                , null
                , null));


            // F1 or referenceLookupButton runs ShowReferenceLookup, which can overwrite this box.
            form.bud.Add(form.CreateField(StringTable.akd(-598048980)
                , (view.PendingAction == EditMode.InsertOper ? string.Empty : view.GetSelectedValue(StringTable.akd(-598048980)))
                , new ValidationHandler(form.AlwaysValid)
                , referenceLabel
                , referenceTextBox
                , new List<ShortcutBinding2>()
                    { new ShortcutBinding2()
                    { key = Key.F1, handler =  new KeyHandler(ShowReferenceLookup), trigger = referenceLookupButton}}, null));

            // Called only after every field has been added, so the controller sees the complete
            // field list.
            form.Initialize();
        }

        /// <summary>
        /// Opens a modal lookup that maps two result columns into idTextBox and validationTextBox.
        /// It returns true whether or not a row was chosen.
        /// </summary>
        private bool ShowLookup()
        {
            LookupDialog lookupDialog = new LookupDialog(
                StringTable.akd(-598095042)
                , new List<DialogField>
                {
                    new DialogField {bck = StringTable.akd(-598192960), bcl = idTextBox },
                    new DialogField {bck = StringTable.akd(-598180562), bcl = validationTextBox } }
                , DialogMode.Lookup);
            lookupDialog.Owner = this;
            lookupDialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Checks the typed id through DataLookup with a filter that holds one parameter with an
        /// empty value. The looked-up text lands in validationTextBox whatever the result, and the
        /// lookup's boolean becomes the field's validity.
        /// </summary>
        private bool ValidateId()
        {
            List<QueryParameter> filter = new List<QueryParameter>();
            filter.Add(new QueryParameter() { Name = StringTable.akd(-598192960), Value = String.Empty });
            string validationText;
            bool isValid = lookup.ExecuteLookupValue(form, StringTable.akd(-598096557), form.GetText(StringTable.akd(-598096557)), 5, ValidationMode.None, StringTable.akd(-598204694), filter, StringTable.akd(-598180562), out validationText);
            validationTextBox.Text = validationText;
            return isValid;

        }

        /// <summary>
        /// Asks for free text. An empty answer leaves referenceTextBox unchanged, so cancelling
        /// keeps the current value. It always reports success.
        /// </summary>
        private bool ShowReferenceLookup()
        {
            String value = DialogService.PromptInput(this, reportBuilder.SaveEntry(StringTable.akd(-598048966), null, null, null), String.Empty, String.Empty, false);
            if (value != String.Empty)
            {
                referenceTextBox.Text = value;
            }
            return true;
        }

        /// <summary>
        /// Writes the form to the table in one transaction. The row is addressed by the three key
        /// values id, date and time. The date is parsed from its box and re-formatted with slashes
        /// for both the filter and the insert.
        /// </summary>
        private bool SaveRecord()
        {
            Shared.MyQuery query;
            DbTransaction transaction;
            int result;
            DateTime date = helpers.ParseDateString(dateTextBox.Text);
            string condition = StringTable.akd(-598048824);
            List<QueryParameter> filter = new List<QueryParameter>();
            filter.Add(new QueryParameter() { Name = StringTable.akd(-598096557), Value = idTextBox.Text });
            filter.Add(new QueryParameter() { Name = StringTable.akd(-598048910), Value = helpers.FormatDateSlashed(date) });
            filter.Add(new QueryParameter() { Name = StringTable.akd(-598049024), Value = descriptionTextBox.Text });
            query = connection.AddQuery(StringTable.akd(-598048784) + condition, filter, true);
            transaction = connection.BeginTransaction();
            query.ClearFieldsInfo();
            // Key columns are put only on insert. Update and delete find the row through condition
            // and filter instead.
            if (form.buf == EditMode.InsertOper)
            {
                query.FieldPut(StringTable.akd(-598096557), idTextBox.Text);
                query.FieldPut(StringTable.akd(-598048910), helpers.FormatDateSlashed(date));
                query.FieldPut(StringTable.akd(-598049024), descriptionTextBox.Text);
            }
            // Note and reference are put in every mode. These two calls also pass an extra true
            // argument.
            query.FieldPut(StringTable.akd(-598048994), noteTextBox.Text, true);
            query.FieldPut(StringTable.akd(-598048980), referenceTextBox.Text, true);
            if (form.buf == EditMode.InsertOper)
                result = query.Insert(form.btn, transaction);
            else if (form.buf == EditMode.UpdateOper)
                result = query.Update(form.btn, condition, filter, transaction);
            else
                result = query.Delete(form.btn, condition, filter, transaction);
            // A negative result from Insert, Update or Delete counts as failure and leads to the
            // rollback branch.
            if (result >= 0)
            {
                // The result of Commit is stored as the refresh flag. A failed commit sets result
                // to -1, so the method returns false.
                queryView.NeedsRefresh = connection.Commit(transaction);
                if (!queryView.NeedsRefresh)
                {
                    result = -1;
                }
                else if (!hasParent && queryView.PendingAction == EditMode.InsertOper)
                {
                    // Standalone insert: the new id and date are kept for GetSelectionState.
                    // NeedsRefresh is reset to hasParent, which is false on this path.
                    identity.Id = idTextBox.Text;
                    identity.SetTag(dateTextBox.Text);
                    queryView.NeedsRefresh = hasParent;
                }
                else
                {
                    // With a parent view, or in update or delete mode, the parent's grid is
                    // reloaded right away.
                    queryView.RefreshGrid();
                }
            }
            else
            {
                connection.Rollback(transaction);
            }
            // The query is released on both the success and the failure path.
            query.FreeQuery();
            return result >= 0;
        }

        /// <summary>
        /// Date and time editors are disabled in every mode. Update and delete also fill
        /// validationTextBox from the stored id and lock the key and its lookup button. Delete
        /// additionally disables every editor and the reference button.
        /// </summary>
        private bool OnFormLoaded()
        {

            form.bud[form.IndexOf(StringTable.akd(-598048910))].Editor.IsEnabled = false;
            form.bud[form.IndexOf(StringTable.akd(-598049024))].Editor.IsEnabled = false;
            if (form.buf == EditMode.UpdateOper || form.buf == EditMode.DeleteXOper)
            {
                validationTextBox.Text = reportBuilder.ReadQueryValue(StringTable.akd(-598204694), StringTable.akd(-598192960), idTextBox.Text, StringTable.akd(-598180562), null);
                form.bud[form.IndexOf(StringTable.akd(-598096557))].Editor.IsEnabled = false;
                lookupButton.IsEnabled = false;
                if (form.buf == EditMode.DeleteXOper)
                {
                    referenceLookupButton.IsEnabled = false;
                    foreach (InputField field in form.bud)
                        field.Editor.IsEnabled = false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the holder that SaveRecord fills only after a standalone insert. In every other
        /// case its contents are left as they were constructed.
        /// </summary>
        public IdentityHolder GetSelectionState()
        {
            return identity;
        }

    }

}
