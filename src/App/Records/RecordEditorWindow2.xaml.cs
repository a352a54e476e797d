/*
 * Edits one record of a table in insert, update or delete mode, driven by a FormController. The
 * constructor either edits the selected row of a caller's QueryView or builds its own view in
 * Insert mode. InitEdit registers three validated fields (key, code, description) and gives the
 * controller FormLoaded and SaveClick as its load and save callbacks. FormLoaded fills the
 * category list, radio buttons and check boxes from the selected row, and SaveClick writes every
 * control back in one transaction. After an insert in a window opened without a view, the new key
 * and code are exposed through GetRecord instead of refreshing a grid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace App.Records
{
    /// <summary>
    /// Логика взаимодействия для RecordEditorWindow2.xaml
    /// </summary>
    public sealed partial class RecordEditorWindow2 : BaseWindow
    {
        private readonly CommonHelpers helpers = new CommonHelpers();
        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private ReportBuilder reports = new ReportBuilder();
        private readonly DataLookup lookup = new DataLookup();
        /// <summary>
        /// Filled only by SaveClick after a successful insert in a window opened without a view;
        /// GetRecord returns it.
        /// </summary>
        private IdentityHolder record = new IdentityHolder();
        //
        private readonly QueryView view;
        private FormController form;
        private List<LookupItem> categories;
        //
        private bool addForm;
        public RecordEditorWindow2(QueryView view)
        {
            InitializeComponent();

            //
            if (view != null)
            {
                this.view = view;
                this.addForm = true;
            }
            else
            {
                // With no view given, the window makes its own in Insert mode, so InitEdit starts
                // with an empty key and SaveClick fills record instead of refreshing a grid.
                this.view = new QueryView(this, strings.Localize(StringTable.Get(-598092162)))
                {
                    PendingAction = EditMode.Insert
                };
                this.addForm = false;
            }

            //
            InitEdit(this.view);
        }
        private void InitEdit(QueryView view)
        {
            string key;
            // Looked up by the integer value of PendingAction when building the title, so the
            // order of these three entries must follow the numeric order of EditMode; a value
            // outside 0..2 would be out of range.
            string[] titles = { strings.Localize(StringTable.Get(-598084967)), strings.Localize(StringTable.Get(-598084972)), strings.Localize(StringTable.Get(-598084957)) };
            if (view.PendingAction == EditMode.Insert)
            {
                key = string.Empty;
            }
            else
            {
                // Update and delete take the key from the view's selected row; insert starts
                // empty.
                key = view.GetSelectedValue(StringTable.Get(-598170128));
            }
            this.Title = view.GetTitle() + StringTable.Get(-598194988) + titles[(int)view.PendingAction];
            form = new FormController
            {
                TableName = StringTable.Get(-598170137),
                OwnerWindow = this,
                OnLoad = new LoadHandler(FormLoaded),
                Mode = view.PendingAction,
                OnSave = new SaveHandler(SaveClick),
                InfoPanel = validationPanel,
                SaveButton = saveButton
            };
            // The key field is checked by ValidateKey, and F1 in it opens FindKey to pick an
            // existing key.
            form.Fields.Add(form.CreateField(StringTable.Get(-598170128), key, new ValidationHandler(ValidateKey),
                keyLabel, keyBox, new List<ShortcutBinding2>()
                { new ShortcutBinding2() { key = Key.F1, handler = new KeyHandler(FindKey) }
                }, null));
            // Code must not be empty and description may be; in Insert mode both start empty,
            // otherwise they come from the selected row.
            form.Fields.Add(form.CreateField(StringTable.Get(-598131900), view.PendingAction == EditMode.Insert ? string.Empty : view.GetSelectedValue(StringTable.Get(-598131900)), new ValidationHandler(form.ValidateNotEmpty),
                codeLabel, codeBox, null, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598200968), view.PendingAction == EditMode.Insert ? string.Empty : view.GetSelectedValue(StringTable.Get(-598200968)), new ValidationHandler(form.ValidateOptional),
                descriptionLabel, descriptionBox, null, null));

            form.Initialize();
        }
        private bool FindKey()
        {
            // Modal lookup bound to keyBox in select mode. The method returns true whatever the
            // user does in the dialog.
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598095314), new List<string>() { StringTable.Get(-598170128) }, keyBox, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        private bool ValidateKey()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();

            QueryParameter parameter = new QueryParameter();
            parameter.Name = StringTable.Get(-598170128);
            parameter.Value = string.Empty;
            parameters.Add(parameter);

            // Passes the key column with an empty parameter value plus the field's current text to
            // lookup.ExecuteUpdate; its bool result is the field's validation outcome.
            return lookup.ExecuteUpdate(form, StringTable.Get(-598170128), form.GetFieldValue(StringTable.Get(-598170128)), 2, ValidationMode.None, form.TableName, parameters);
        }

        /// <summary>
        /// Сохранение записи: вставка, изменение или удаление
        /// </summary>
        /// <returns></returns>
        private bool SaveClick()
        {
            Shared.MyQuery query;
            DbTransaction transaction;
            int result;
            string tableName = StringTable.Get(-598092277);

            // One parameter, the key column set to keyBox.Text. It is used both to open the query
            // and as the row filter for Update and Delete.
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.Name = StringTable.Get(-598170128);
            parameter.Value = keyBox.Text;
            parameters.Add(parameter);

            query = connection.AddQuery(StringTable.Get(-598092257) + tableName, parameters, true);
            // Every write below runs in this transaction; later it is committed when result is not
            // negative and rolled back otherwise.
            transaction = connection.BeginTransaction();
            query.ClearFieldsInfo();
            // The key is written only on insert; in other modes it identifies the row through
            // parameters, and FormLoaded disables its editor.
            if (form.Mode == EditMode.Insert)
            {
                query.FieldPut(StringTable.Get(-598170128), keyBox.Text);
            }
            query.FieldPut(StringTable.Get(-598131900), codeBox.Text);
            // The description is passed through LocalizeDecimalSeparator before it is stored.
            query.FieldPut(StringTable.Get(-598200968), helpers.LocalizeDecimalSeparator(descriptionBox.Text));
            query.FieldPut(StringTable.Get(-598115584), helpers.CheckBoxToFlag(flagNineCheck));
            query.FieldPut(StringTable.Get(-598115554), helpers.CheckBoxToFlag(flagTenCheck));
            // Three radio buttons map to three stored values: the first value if typeOneRadio is
            // checked, the second if typeTwoRadio is, otherwise the third. FormLoaded does the
            // reverse mapping.
            query.FieldPut(StringTable.Get(-598115498), typeOneRadio.IsChecked.GetValueOrDefault()
                ? StringTable.Get(-598116293)
                : typeTwoRadio.IsChecked.GetValueOrDefault() ? StringTable.Get(-598180119) : StringTable.Get(-598201720));
            query.FieldPut(StringTable.Get(-598115484), helpers.CheckBoxToFlag(flagOneCheck));
            query.FieldPut(StringTable.Get(-598177613), helpers.CheckBoxToFlag(flagTwoCheck));
            query.FieldPut(StringTable.Get(-598115470), helpers.CheckBoxToFlag(flagThreeCheck));
            query.FieldPut(StringTable.Get(-598127650), helpers.CheckBoxToFlag(flagFourCheck));
            query.FieldPut(StringTable.Get(-598115540), helpers.CheckBoxToFlag(flagFiveCheck));
            query.FieldPut(StringTable.Get(-598092225), helpers.CheckBoxToFlag(flagSixCheck));
            query.FieldPut(StringTable.Get(-598170212), helpers.CheckBoxToFlag(flagSevenCheck));
            query.FieldPut(StringTable.Get(-598114636), (string)categoryBox.SelectedValue);
            query.FieldPut(StringTable.Get(-598115006), helpers.CheckBoxToFlag(flagEightCheck));

            if (form.Mode == EditMode.Insert)
            {
                result = query.Insert(form.TableName, transaction);
            }
            else if (form.Mode == EditMode.Update)
            {
                result = query.Update(form.TableName, tableName, parameters, transaction);
            }
            else
            {
                // Удаление возможно, только если запись нигде не используется
                List<QueryParameter> usageParameters = new List<QueryParameter>();
                QueryParameter usageParameter = new QueryParameter();
                usageParameter.Name = StringTable.Get(-598114962);
                usageParameter.Value = keyBox.Text;
                usageParameters.Add(usageParameter);

                // Delete mode runs a usage query in the same transaction, with the record key as
                // parameter. Only when its Status is false is the row deleted; otherwise result
                // becomes -1 and the whole transaction is rolled back.
                Shared.MyQuery usageQuery = connection.AddQuery(transaction, StringTable.Get(-598092083), usageParameters, true);
                if (!usageQuery.Status)
                {
                    result = query.Delete(form.TableName, tableName, parameters, transaction);
                }
                else
                {
                    result = -1;
                }
                usageQuery.FreeQuery();
            }

            // A non-negative result counts as success. A failed commit turns it into -1 so the
            // method still returns false.
            if (result >= 0)
            {
                view.NeedsRefresh = connection.Commit(transaction);
                if (!view.NeedsRefresh)
                {
                    result = -1;
                }
                else if (!addForm && view.PendingAction == EditMode.Insert)
                {
                    // Reached only for an insert in a window opened without a view. The new key
                    // and code go into record for GetRecord, and NeedsRefresh is set to addForm,
                    // which is false here.
                    record.Id = keyBox.Text;
                    record.SetTag(codeBox.Text);
                    view.NeedsRefresh = addForm;
                }
                else
                {
                    // Every other successful save refreshes the caller's grid.
                    view.RefreshGrid();
                }
            }
            else
            {
                connection.Rollback(transaction);
            }
            // The query is freed on every path. The return value tells the FormController whether
            // the save succeeded.
            query.FreeQuery();
            return result >= 0;
        }

        private bool FormLoaded()
        {
            // The category list is rebuilt on every load; in Insert mode the first item is
            // preselected.
            categories = reports.BuildFourCodeOptions();
            categoryBox.ItemsSource = categories;
            if (form.Mode == EditMode.Update || form.Mode == EditMode.Delete)
            {
                string flagOn = StringTable.Get(-598180542);

                // The stored category goes through ParseDoubleInvariant and FormatFixed with 0
                // before an exact match against categories, and the index found becomes the
                // selection.
                categoryBox.SelectedIndex = helpers.FindItemIndex(
                    helpers.FormatFixed(helpers.ParseDoubleInvariant(view.GetSelectedValue(StringTable.Get(-598114636))), 0),
                    categories, MatchMode.Exact);

                // Reverse of the mapping in SaveClick: any value other than the first two,
                // including empty, selects typeThreeRadio.
                string type = view.GetSelectedValue(StringTable.Get(-598115498));
                if (type == StringTable.Get(-598116293))
                {
                    typeOneRadio.IsChecked = true;
                }
                else if (type == StringTable.Get(-598180119))
                {
                    typeTwoRadio.IsChecked = true;
                }
                else
                {
                    typeThreeRadio.IsChecked = true;
                }

                // A box is ticked only when the stored value equals flagOn exactly; any other
                // value, including empty, leaves it clear.
                flagOneCheck.IsChecked = view.GetSelectedValue(StringTable.Get(-598115484)) == flagOn;
                flagTwoCheck.IsChecked = view.GetSelectedValue(StringTable.Get(-598177613)) == flagOn;
                flagThreeCheck.IsChecked = view.GetSelectedValue(StringTable.Get(-598115470)) == flagOn;
                flagFourCheck.IsChecked = view.GetSelectedValue(StringTable.Get(-598127650)) == flagOn;
                flagFiveCheck.IsChecked = view.GetSelectedValue(StringTable.Get(-598115540)) == flagOn;
                flagSixCheck.IsChecked = view.GetSelectedValue(StringTable.Get(-598092225)) == flagOn;
                flagNineCheck.IsChecked = view.GetSelectedValue(StringTable.Get(-598115584)) == flagOn;
                flagTenCheck.IsChecked = view.GetSelectedValue(StringTable.Get(-598115554)) == flagOn;
                flagSevenCheck.IsChecked = view.GetSelectedValue(StringTable.Get(-598170212)) == flagOn;
                flagEightCheck.IsChecked = view.GetSelectedValue(StringTable.Get(-598115006)) == flagOn;

                // The key cannot be edited in update or delete mode, because SaveClick uses it as
                // the row filter.
                form.Fields[form.IndexOfField(StringTable.Get(-598170128))].Editor.IsEnabled = false;

                // In delete mode every control is locked, so the user sees the row being removed
                // but cannot change it.
                if (form.Mode == EditMode.Delete)
                {
                    flagOneCheck.IsEnabled = false;
                    flagTwoCheck.IsEnabled = false;
                    flagThreeCheck.IsEnabled = false;
                    flagFourCheck.IsEnabled = false;
                    flagFiveCheck.IsEnabled = false;
                    flagSixCheck.IsEnabled = false;
                    flagNineCheck.IsEnabled = false;
                    flagTenCheck.IsEnabled = false;
                    flagSevenCheck.IsEnabled = false;
                    flagEightCheck.IsEnabled = false;
                    typeOneRadio.IsEnabled = false;
                    typeTwoRadio.IsEnabled = false;
                    typeThreeRadio.IsEnabled = false;
                    categoryBox.IsEnabled = false;
                    foreach (InputField field in form.Fields)
                    {
                        field.Editor.IsEnabled = false;
                    }
                }
            }
            else
            {
                categoryBox.SelectedIndex = 0;
            }
            return true;
        }

        public IdentityHolder GetRecord()
        {
            // Before a successful insert in a window opened without a view, this is the empty
            // IdentityHolder made when the window was constructed.
            return record;
        }
    }
}
