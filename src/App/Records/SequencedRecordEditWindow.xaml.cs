/*
 * Edits a record keyed by a code and a sequence number, and creates an insert-mode QueryView when
 * none is given. The FormController built in InitializeForm holds five fields and calls
 * OnFormLoaded and SaveRecord. The sequence read from the selected row is kept in a field and used
 * as part of the save key. SaveRecord works inside one transaction: when no row matches the code
 * and sequence, it takes the next sequence from a last-number query before writing. On success it
 * commits, refreshes the view's grid and closes the window; otherwise it rolls back.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace App.Records
{
    public sealed partial class SequencedRecordEditWindow : BaseWindow
    {
        private readonly CommonHelpers helpers = new CommonHelpers();
        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private readonly DataLookup lookup = new DataLookup();
        private readonly IdentityHolder record = new IdentityHolder();
        private readonly ReportBuilder reports = new ReportBuilder();
        private readonly QueryView view;
        private FormController form;
        /// <summary>
        /// Empty for inserts and set from the selected row otherwise; SaveRecord replaces it when
        /// it assigns a new sequence.
        /// </summary>
        private string sequence = string.Empty;

        public SequencedRecordEditWindow(QueryView view)
        {
            InitializeComponent();
            if (view != null)
            {
                this.view = view;
            }
            else
            {
                // With no view from the caller, a new view in insert mode is created, so the
                // title, starting values and refresh all have a target.
                this.view = new QueryView(this, strings.Localize(StringTable.Get(-598050387))) { PendingAction = EditMode.Insert };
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
            // The same rule applies as for the mode titles: PendingAction must map to 0, 1 or 2.
            Title = source.GetTitle() + StringTable.Get(-598194988) + modeTitles[(int)source.PendingAction];
            if (source.PendingAction != EditMode.Insert)
            {
                sequence = source.GetSelectedValue(StringTable.Get(-598050394));
            }

            form = new FormController
            {
                TableName = StringTable.Get(-598086852),
                OwnerWindow = this,
                OnLoad = new LoadHandler(OnFormLoaded),
                Mode = source.PendingAction,
                OnSave = new SaveHandler(SaveRecord),
                InfoPanel = ItemPicker,
                ActionButton = PickButton
            };

            // Here the starting values come from the selected row in every mode, including insert.
            form.Fields.Add(form.CreateField(StringTable.Get(-598085501), source.GetSelectedValue(StringTable.Get(-598085501)),
                new ValidationHandler(ValidateCode), CodeLabel, CodeBox,
                new List<ShortcutBinding2> { new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(LookupCode), trigger = CodeLookupButton } },
                null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598050380), source.GetSelectedValue(StringTable.Get(-598050380)),
                new ValidationHandler(form.ValidateText), NameLabel, NameBox,
                null,
                null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598050750), source.GetSelectedValue(StringTable.Get(-598050750)),
                new ValidationHandler(form.ValidateNumber), AmountLabel, AmountBox,
                null,
                null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598050736), source.GetSelectedValue(StringTable.Get(-598050736)),
                new ValidationHandler(form.ValidateNumber), RateLabel, RateBox,
                null,
                null));
            // The date field's F1 binding is set without a trigger button.
            form.Fields.Add(form.CreateField(StringTable.Get(-598050706), source.GetSelectedValue(StringTable.Get(-598050706)),
                new ValidationHandler(form.ValidateDate), DateLabel, DateBox,
                new List<ShortcutBinding2> { new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(PickDate) } },
                null));
            form.Initialize();
        }

        private bool LookupCode()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598095042), new List<DialogField>
            {
                new DialogField { FieldName = StringTable.Get(-598192960), Target = CodeBox },
                new DialogField { FieldName = StringTable.Get(-598180562), Target = CodeNameBox }
            }, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        private bool ValidateCode()
        {
            List<QueryParameter> parameters = new List<QueryParameter>
            {
                new QueryParameter { Name = StringTable.Get(-598192960), Value = string.Empty }
            };
            string name;
            // The name returned by the lookup is shown even when the code fails validation.
            bool valid = lookup.ExecuteLookupValue(form, StringTable.Get(-598085501), form.GetText(StringTable.Get(-598085501)), 5, ValidationMode.Default, StringTable.Get(-598204694), parameters, StringTable.Get(-598180562), out name);
            CodeNameBox.Text = name;
            return valid;
        }

        private bool PickDate()
        {
            DateBox.Text = DialogService.PickDateForTextBox(DateBox);
            return true;
        }

        private bool SaveRecord()
        {
            string selectText = StringTable.Get(-598050692);
            string condition = StringTable.Get(-598050788);
            List<QueryParameter> keys = new List<QueryParameter>
            {
                new QueryParameter { Name = StringTable.Get(-598085501), Value = CodeBox.Text },
                new QueryParameter { Name = StringTable.Get(-598050394), Value = sequence }
            };
            // The transaction starts before the select, so the existence check and the sequence
            // numbering both run inside it.
            DbTransaction transaction = connection.BeginTransaction();
            Shared.MyQuery query = connection.AddQuery(transaction, selectText + condition, keys, true);
            bool success = query.Status;
            // When no row matches the code and sequence, the record is treated as new: the last
            // used number is read and incremented.
            if (!success)
            {
                Shared.MyQuery lastQuery = connection.AddQuery(transaction, StringTable.Get(-598050766), new List<QueryParameter>(), true);
                int lastNumber;
                // If the value is missing or not an integer, TryParse leaves lastNumber at 0, so
                // the new number is 1. A stored 41 becomes 42, which is then passed to
                // PadLeftZeros with width 5.
                int.TryParse(lastQuery.FieldGet(StringTable.Get(-598050394)), out lastNumber);
                lastQuery.FreeQuery();
                lastNumber++;
                sequence = helpers.PadLeftZeros(lastNumber.ToString(), 5);
                query.ClearFieldsInfo();
                query.FieldPut(StringTable.Get(-598085501), CodeBox.Text);
                // The keys list still holds the old sequence; only the written field receives the
                // new one.
                query.FieldPut(StringTable.Get(-598050394), sequence);
                // No matching row does not count as a failure here, so success is set back to
                // true.
                success = true;
            }

            // The non-key fields are written in every mode, including delete; the numeric fields
            // use the three-argument FieldPut, and the date goes through FieldPutDate.
            query.FieldPut(StringTable.Get(-598050380), NameBox.Text);
            query.FieldPut(StringTable.Get(-598050750), AmountBox.Text, true);
            query.FieldPut(StringTable.Get(-598050736), RateBox.Text, true);
            query.FieldPutDate(StringTable.Get(-598050706), DateBox.Text);
            if (form.Mode == EditMode.Insert)
            {
                success = query.Insert(form.TableName, transaction) >= 0;
            }
            else if (form.Mode == EditMode.Update)
            {
                // Update passes the same table key that form.TableName holds; any mode other than
                // Insert or Update takes the delete branch.
                success = query.Update(StringTable.Get(-598086852), condition, keys, transaction) >= 0;
            }
            else
            {
                success = query.Delete(form.TableName, condition, keys, transaction) >= 0;
            }

            // The window closes only after a successful write; on failure it stays open after the
            // rollback.
            if (success)
            {
                view.NeedsRefresh = connection.Commit(transaction);
                if (view.NeedsRefresh)
                {
                    view.RefreshGrid();
                }
                Close();
            }
            else
            {
                connection.Rollback(transaction);
            }
            query.FreeQuery();
            return success;
        }

        private bool OnFormLoaded()
        {
            if (view.PendingAction == EditMode.Update || view.PendingAction == EditMode.Delete)
            {
                CodeNameBox.Text = reports.ReadQueryValue(StringTable.Get(-598204694), StringTable.Get(-598192960), CodeBox.Text, StringTable.Get(-598180562), null);
                // The code editor is found by its column key in the controller's field list.
                form.Fields[form.IndexOf(StringTable.Get(-598085501))].Editor.IsEnabled = false;
                CodeLookupButton.IsEnabled = false;
                if (view.PendingAction == EditMode.Delete)
                {
                    // Delete locks every editor, not only the key.
                    foreach (InputField field in form.Fields)
                    {
                        field.Editor.IsEnabled = false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the holder created with the window; nothing in this class fills it.
        /// </summary>
        public IdentityHolder GetRecordModel()
        {
            return record;
        }
    }
}
