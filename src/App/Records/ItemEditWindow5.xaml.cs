/*
 * Shows a dialog that inserts or deletes one row, made of name, start date, end date, owner and
 * category, for the row selected in a QueryView. The constructor builds a FormController,
 * registers four text fields with their validators and F1 shortcuts, and passes OnFormLoad and
 * SaveItem to it as the load and save handlers. In non-insert modes the selected row is first read
 * into a temporary query that seeds the fields, and that query is freed once the fields hold their
 * text. SaveItem opens its own query and transaction, then tells the owning view to refresh after
 * a successful commit.
 */
#pragma warning disable CS1591

namespace App.Records {
    using Shared;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    
    
    /// <summary>
    /// ItemEditWindow5
    /// </summary>
    public sealed partial class ItemEditWindow5 : App.Records.BaseWindow {

        /// <summary>
        /// Built once in InitializeForm. It holds the field list, the edit mode and the table name
        /// that the validators, OnFormLoad and SaveItem read later.
        /// </summary>
        private FormController form;
        private readonly QueryView queryView;
        /// <summary>
        /// Assigned only when the pending action is not Insert, and freed at the end of
        /// InitializeForm, so nothing after construction may read it.
        /// </summary>
        private MyQuery record;
        /// <summary>
        /// Filled in OnFormLoad and bound to the category combo box. The same list is searched to
        /// find the index to preselect.
        /// </summary>
        private List<LookupItem> categories;

        /// <summary>
        /// Shared connection, used only by SaveItem to build the write query and run its
        /// transaction.
        /// </summary>
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private readonly CommonHelpers helpers = new CommonHelpers();
        private readonly ReportBuilder reports = new ReportBuilder();
        private readonly DataLookup lookup = new DataLookup();

        /// <summary>
        /// InitializeComponent has to run first, because InitializeForm wires the named XAML
        /// controls into the form fields.
        /// </summary>
        public ItemEditWindow5(QueryView view) {
            InitializeComponent();
            queryView = view;
            InitializeForm(queryView);
        }

        private void InitializeForm(QueryView view) {
            // The three localized mode titles are indexed by the integer value of PendingAction,
            // so this array's order has to follow the EditMode order.
            string[] modeTitles = new string[] {
                strings.Localize(StringTable.Get(-598084967)),
                strings.Localize(StringTable.Get(-598084972)),
                strings.Localize(StringTable.Get(-598084957))
            };
            // The title is the view title, a separator and the mode title. For example, a view
            // titled "Items" in the mode with index 2 gets "Items" + separator + the third entry.
            Title = view.GetTitle() + StringTable.Get(-598194988) + modeTitles[(int)view.PendingAction];
            if (view.PendingAction != EditMode.Insert) {
                // In every mode except Insert, the selected row's five values (with both dates
                // parsed) are read into a query that seeds the fields below. In Insert this is
                // skipped and record stays null, so each field expression below tests the mode
                // before touching record.
                record = reports.BuildDateRangeWithTextQuery(view.GetSelectedValue(StringTable.Get(-598175715)), helpers.ParseDateString(view.GetSelectedValue(StringTable.Get(-598175631))), helpers.ParseDateString(view.GetSelectedValue(StringTable.Get(-598175729))), view.GetSelectedValue(StringTable.Get(-598175701)), view.GetSelectedValue(StringTable.Get(-598175687)), null);
            }
            // The controller runs the window: OnFormLoad is the load handler, SaveItem the save
            // handler, and ItemActionButton the save button.
            form = new FormController {
                TableName = StringTable.Get(-598082959),
                Window = this,
                OnLoad = new LoadHandler(OnFormLoad),
                Mode = view.PendingAction,
                OnSave = new SaveHandler(SaveItem),
                InfoPanel = ItemGrid,
                SaveButton = ItemActionButton
            };
            // Name field: empty on insert, otherwise the stored value. F1 or NameLookupButton
            // opens LookupName, and ValidateName checks the typed text.
            form.Fields.Add(form.CreateField(StringTable.Get(-598175715), view.PendingAction == EditMode.Insert ? string.Empty : record.FieldGet(StringTable.Get(-598175715)), new ValidationHandler(ValidateName), NameLabel, NameTextBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(LookupName), trigger = NameLookupButton } }, null));
            // Both date fields turn the stored date back into display text with FormatDate and use
            // the controller's own date validator. F1 opens the controller's date picker, and
            // these fields have no trigger button.
            form.Fields.Add(form.CreateField(StringTable.Get(-598175631), view.PendingAction == EditMode.Insert ? string.Empty : helpers.FormatDate(record.FieldGetDate(StringTable.Get(-598175631))), new ValidationHandler(form.ValidateDate), StartDateLabel, StartDateTextBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(form.PickDate) } }, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598175729), view.PendingAction == EditMode.Insert ? string.Empty : helpers.FormatDate(record.FieldGetDate(StringTable.Get(-598175729))), new ValidationHandler(form.ValidateDate), EndDateLabel, EndDateTextBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(form.PickDate) } }, null));
            // Owner field: follows the same pattern as the name field, with LookupOwner,
            // OwnerLookupButton and ValidateOwner.
            form.Fields.Add(form.CreateField(StringTable.Get(-598175701), view.PendingAction == EditMode.Insert ? string.Empty : record.FieldGet(StringTable.Get(-598175701)), new ValidationHandler(ValidateOwner), OwnerLabel, OwnerTextBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(LookupOwner), trigger = OwnerLookupButton } }, null));
            // Initialize is called only after all four fields have been added to form.Fields.
            form.Initialize();
            if (view.PendingAction != EditMode.Insert) {
                // The field values are already copied into the fields as strings, so the seeding
                // query can be released here.
                record.FreeQuery();
            }
        }

        /// <summary>
        /// Opens a modal lookup that writes two columns into NameTextBox and NameDetailTextBox. It
        /// returns true whatever the user chooses.
        /// </summary>
        private bool LookupName() {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598095042), new List<DialogField> {
                new DialogField { FieldName = StringTable.Get(-598192960), Target = NameTextBox },
                new DialogField { FieldName = StringTable.Get(-598180562), Target = NameDetailTextBox }
            }, DialogMode.Lookup);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        private bool ValidateName() {
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.Name = StringTable.Get(-598192960);
            parameter.Value = string.Empty;
            parameters.Add(parameter);
            string description;
            // Checks the name against the lookup source in MustExist mode, with one parameter
            // whose value is empty. The returned description goes into NameDetailTextBox even when
            // the check fails, so the detail box shows what the lookup gave back.
            bool valid = lookup.ExecuteLookupValue(form, StringTable.Get(-598175715), form.GetFieldText(StringTable.Get(-598175715)), 5, ValidationMode.MustExist, StringTable.Get(-598204694), parameters, StringTable.Get(-598180562), out description);
            NameDetailTextBox.Text = description;
            return valid;
        }

        private bool LookupOwner() {
            // Same shape as LookupName, filling OwnerTextBox and OwnerDetailTextBox.
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598093459), new List<DialogField> {
                new DialogField { FieldName = StringTable.Get(-598141427), Target = OwnerTextBox },
                new DialogField { FieldName = StringTable.Get(-598192977), Target = OwnerDetailTextBox }
            }, DialogMode.Lookup);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        private bool ValidateOwner() {
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.Name = StringTable.Get(-598141427);
            parameter.Value = string.Empty;
            parameters.Add(parameter);
            string description;
            // Owner check: the same pattern as ValidateName, with a different source and
            // description column, writing into OwnerDetailTextBox.
            bool valid = lookup.ExecuteLookupValue(form, StringTable.Get(-598175701), form.GetFieldText(StringTable.Get(-598175701)), 2, ValidationMode.MustExist, StringTable.Get(-598093502), parameters, StringTable.Get(-598192977), out description);
            OwnerDetailTextBox.Text = description;
            return valid;
        }

        private bool SaveItem() {
            MyQuery query;
            DbTransaction transaction;
            int result;
            // The dates are parsed from the text boxes and reformatted with slashes. This way the
            // insert values and the parameters carry the same text.
            DateTime startDate = helpers.ParseDateString(StartDateTextBox.Text);
            DateTime endDate = helpers.ParseDateString(EndDateTextBox.Text);
            // The condition is appended to the base query text and reused as the delete's where
            // clause. It is bound to the five parameters built below: name, start, end, owner and
            // category.
            string condition = StringTable.Get(-598051932);
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter nameParameter = new QueryParameter();
            nameParameter.Name = StringTable.Get(-598175715);
            nameParameter.Value = NameTextBox.Text;
            parameters.Add(nameParameter);
            QueryParameter startParameter = new QueryParameter();
            startParameter.Name = StringTable.Get(-598175631);
            startParameter.Value = helpers.FormatDateSlashed(startDate);
            parameters.Add(startParameter);
            QueryParameter endParameter = new QueryParameter();
            endParameter.Name = StringTable.Get(-598175729);
            endParameter.Value = helpers.FormatDateSlashed(endDate);
            parameters.Add(endParameter);
            QueryParameter ownerParameter = new QueryParameter();
            ownerParameter.Name = StringTable.Get(-598175701);
            ownerParameter.Value = OwnerTextBox.Text;
            parameters.Add(ownerParameter);
            QueryParameter categoryParameter = new QueryParameter();
            categoryParameter.Name = StringTable.Get(-598175687);
            categoryParameter.Value = (string)CategoryComboBox.SelectedValue;
            parameters.Add(categoryParameter);
            query = connection.AddQuery(StringTable.Get(-598052352) + condition, parameters, true);
            // The transaction is begun before any write, and every path below ends in either
            // Commit or Rollback.
            transaction = connection.BeginTransaction();
            // Field info is cleared so that only the values put below reach the insert.
            query.ClearFieldsInfo();
            // Column values are put only for Insert. A delete finds its row through the condition
            // and parameters instead.
            if (form.Mode == EditMode.Insert) {
                query.FieldPut(StringTable.Get(-598175715), NameTextBox.Text);
                query.FieldPut(StringTable.Get(-598175631), helpers.FormatDateSlashed(startDate));
                query.FieldPut(StringTable.Get(-598175729), helpers.FormatDateSlashed(endDate));
                query.FieldPut(StringTable.Get(-598175701), OwnerTextBox.Text);
                query.FieldPut(StringTable.Get(-598175687), (string)CategoryComboBox.SelectedValue);
            }
            if (form.Mode == EditMode.Insert) {
                result = query.Insert(form.TableName, transaction);
            } else if (form.Mode == EditMode.Delete) {
                result = query.Delete(form.TableName, condition, parameters, transaction);
            } else {
                // Any mode other than Insert or Delete, including Edit, sets -1. That leads to a
                // rollback and a false return.
                result = -1;
            }
            if (result >= 0) {
                // NeedsRefresh takes the commit result, and the grid is refreshed only when the
                // commit reported true.
                queryView.NeedsRefresh = connection.Commit(transaction);
                if (queryView.NeedsRefresh) {
                    queryView.RefreshGrid();
                }
            } else {
                connection.Rollback(transaction);
            }
            // The query is freed on both the commit path and the rollback path.
            query.FreeQuery();
            return result >= 0;
        }

        private bool OnFormLoad() {
            // Categories are rebuilt on every load and bound before an index is selected, so
            // FindItemIndex searches the same list the combo box shows.
            categories = reports.BuildChoiceOptions(false);
            CategoryComboBox.ItemsSource = categories;
            if (form.Mode == EditMode.Delete) {
                // For delete, the category of the selected row is preselected. Both detail boxes
                // are read back from their sources using the current name and owner text, and the
                // text fields and lookup buttons are disabled so the row shown is the row removed.
                CategoryComboBox.SelectedIndex = helpers.FindItemIndex(queryView.GetSelectedValue(StringTable.Get(-598175687)), categories, MatchMode.Exact);
                NameDetailTextBox.Text = reports.ReadQueryValue(StringTable.Get(-598204694), StringTable.Get(-598192960), NameTextBox.Text, StringTable.Get(-598180562), null);
                OwnerDetailTextBox.Text = reports.ReadQueryValue(StringTable.Get(-598093502), StringTable.Get(-598141427), OwnerTextBox.Text, StringTable.Get(-598192977), null);
                NameTextBox.IsEnabled = false;
                StartDateTextBox.IsEnabled = false;
                EndDateTextBox.IsEnabled = false;
                OwnerTextBox.IsEnabled = false;
                NameLookupButton.IsEnabled = false;
                OwnerLookupButton.IsEnabled = false;
            } else {
                // In the other modes the combo box starts on a fixed default entry, looked up by
                // exact match in categories.
                CategoryComboBox.SelectedIndex = helpers.FindItemIndex(StringTable.Get(-598183900), categories, MatchMode.Exact);
            }
            return true;
        }
    }
}

#pragma warning restore CS1591
