/*
 * Adds, edits or deletes one record chosen in a parent QueryView, using five fields: a code, a
 * name, a type, a date and an amount. The constructor calls LoadRecord, which reads the selected
 * row unless adding, then registers each field with a FormController along with its validator and
 * optional F1 lookup, and hands the controller SaveRecord and OnFormLoaded as callbacks. In edit
 * and delete mode OnFormLoaded locks the first four fields, which SaveRecord uses to locate the
 * row. SaveRecord writes the change inside a transaction and refreshes the parent grid only while
 * the outer selection is unchanged.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Records
{
    /// <summary>
    /// Логика взаимодействия для RecordEditorWindow4.xaml
    /// </summary>
    public sealed partial class RecordEditorWindow4 : BaseWindow
    {
        /// <summary>
        /// The connection is fetched once from the shared value store, and SaveRecord runs its
        /// query and transaction on it.
        /// </summary>
        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private readonly ReportBuilder reportBuilder = new ReportBuilder();
        private readonly DataLookup lookup = new DataLookup();
        /// <summary>
        /// The view that opened the window supplies the mode and the selected row, and its grid is
        /// refreshed after a successful save.
        /// </summary>
        private readonly QueryView parentView;
        private FormController form;
        /// <summary>
        /// It stays null in add mode; otherwise it holds the loaded row until LoadRecord has read
        /// the field values from it.
        /// </summary>
        private Shared.MyQuery recordQuery = null;
        /// <summary>
        /// The outer view's selection as it was on opening, compared in SaveRecord to decide
        /// whether the parent grid may be refreshed.
        /// </summary>
        private string parentKey = null;

        public RecordEditorWindow4(QueryView obl)
        {
            InitializeComponent();
            parentView = obl;
            LoadRecord(parentView);
        }
        
        #region Функциональные методы
        private void LoadRecord(QueryView parent)
        {
            // The array is indexed by the integer value of PendingAction, so its three entries
            // must follow the enum's order; any value outside 0..2 would throw
            // IndexOutOfRangeException.
            string[] modeNames = { strings.Localize(StringTable.Get(-598084967)), strings.Localize(StringTable.Get(-598084972)), strings.Localize(StringTable.Get(-598084957)) };
            Title = parent.GetTitle() + StringTable.Get(-598194988) + modeNames[(int)parent.PendingAction];
            if (parent.PendingAction != EditMode.Add)
            {
                // Loads the row matching the four values selected in the parent grid; in add mode
                // there is nothing to load.
                recordQuery = reportBuilder.BuildFourFieldRange(parent.GetSelectedValue(StringTable.Get(-598116024)), parent.GetSelectedValue(StringTable.Get(-598116026)), parent.GetSelectedValue(StringTable.Get(-598116012)), parent.GetSelectedValue(StringTable.Get(-598139541)), null);
                // In edit and delete the key comes from the loaded row; in add mode it comes from
                // the outer view's current selection, so SaveRecord can compare it against that
                // selection either way.
                parentKey = recordQuery.FieldGet(StringTable.Get(-598116024));
            }
            else
                parentKey = parent.ParentView.GetSelectedValue(StringTable.Get(-598192960));
            #region Создание буфера записи и обработчиков событий
            // The controller holds the field list, the mode and the OK button, and calls back into
            // this window through OnLoad and OnSave.
            form = new FormController
            {
                TableName = StringTable.Get(-598082563),
                OwnerWindow = this,
                OnLoad = new LoadHandler(OnFormLoaded),
                Mode = parent.PendingAction,
                OnSave = new SaveHandler(SaveRecord),
                InfoPanel = StatusPanel,
                OkButton = ConfirmButton
            };
            #endregion
            #region Добавление полей редактирования
            // Each field binds a name, an initial value, a validator, a label and an input box;
            // here F1 or CodeHelpButton opens the code lookup.
            form.Fields.Add(form.CreateField(StringTable.Get(-598116024), parent.PendingAction == EditMode.Add ? string.Empty : recordQuery.FieldGet(StringTable.Get(-598116024)), new ValidationHandler(ValidateCode), CodeLabel, CodeBox, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = Key.F1,
                    handler = new KeyHandler(ShowCodeLookup),
                    trigger = CodeHelpButton
                }
            }, null));
            // In add mode the name's initial value comes from reportBuilder.SaveEntry rather than
            // being empty.
            form.Fields.Add(form.CreateField(StringTable.Get(-598116026), parent.PendingAction == EditMode.Add ? reportBuilder.SaveEntry(StringTable.Get(-598187662), null, null, null) : recordQuery.FieldGet(StringTable.Get(-598116026)), new ValidationHandler(form.ValidateNotEmpty), NameLabel, NameBox, null, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598116012), parent.PendingAction == EditMode.Add ? string.Empty : recordQuery.FieldGet(StringTable.Get(-598116012)), new ValidationHandler(ValidateType), TypeLabel, TypeBox, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = Key.F1,
                    handler = new KeyHandler(ShowTypeLookup),
                    trigger = TypeHelpButton
                }
            }, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598139541), parent.PendingAction == EditMode.Add ? string.Empty : recordQuery.FieldGet(StringTable.Get(-598139541)), new ValidationHandler(form.ValidateDate), DateLabel, DateBox, null, null));
            // The amount is numeric: it starts at 0.00 when adding, and otherwise it is read with
            // FieldGetDouble.
            form.Fields.Add(form.CreateField(StringTable.Get(-598055157), parent.PendingAction == EditMode.Add ? 0.00D : recordQuery.FieldGetDouble(StringTable.Get(-598055157)), new ValidationHandler(form.ValidateNumber), AmountLabel, AmountBox, null, null));
            #endregion
            form.Initialize();
            // Only edit and delete created recordQuery, so freeing it in add mode would
            // dereference null.
            if (parent.PendingAction != EditMode.Add)
                recordQuery.FreeQuery();
        }
        #endregion

        #region Методы, вызываемые кнопками формы
        /// <summary>
        /// CodeHelpButton
        /// </summary>
        private bool ShowCodeLookup()
        {
            // Opens a modal picker that writes the chosen row's two columns into CodeBox and
            // CodeResultBox.
            var dc = new LookupDialog(StringTable.Get(-598095042), new List<DialogField>
            {
                new DialogField { FieldName = StringTable.Get(-598192960), TargetBox = CodeBox },
                new DialogField { FieldName = StringTable.Get(-598180562), TargetBox = CodeResultBox }
            }, DialogMode.Select) { Owner = this };
            dc.ShowDialog();
            // Returns true whatever the user did in the dialog.
            return true;
        }

        private bool ValidateCode()
        {
            var parameters = new List<QueryParameter>
            {
                new QueryParameter{ Name = StringTable.Get(-598192960), Value = string.Empty }
            };
            // Checks the typed code through the lookup and returns the lookup's verdict, while the
            // matching description comes back through value.
            bool result = lookup.ExecuteLookupValue(form, StringTable.Get(-598116024), form.GetFieldText(StringTable.Get(-598116024)), 5, ValidationMode.None, StringTable.Get(-598204694), parameters, StringTable.Get(-598180562), out string value);
            // This is set regardless of the result, so the description box always tracks the last
            // check.
            CodeResultBox.Text = value;
            return result;
        }
        /// <summary>
        /// TypeHelpButton
        /// </summary>
        private bool ShowTypeLookup()
        {
            var dc = new LookupDialog(StringTable.Get(-598187538), new List<DialogField>
            {
            new DialogField { FieldName = StringTable.Get(-598187528), TargetBox = TypeBox },
            new DialogField { FieldName = StringTable.Get(-598187530), TargetBox = TypeResultBox }
            }, DialogMode.Select) { Owner = this };

            dc.ShowDialog();
            return true;
        }

        private bool ValidateType()
        {
            var parameters = new List<QueryParameter>
            {
                new QueryParameter{ Name = StringTable.Get(-598187528), Value = string.Empty }
            };
            // Follows the same pattern as ValidateCode for the type field, with its own source and
            // length argument, and fills TypeResultBox.
            bool result = lookup.ExecuteLookupValue(form, StringTable.Get(-598116012), form.GetFieldText(StringTable.Get(-598116012)), 2, ValidationMode.None, StringTable.Get(-598187644), parameters, StringTable.Get(-598187530), out string value);
            TypeResultBox.Text = value;
            return result;
        }
        /// <summary>
        /// Запись данных
        /// </summary>
        private bool SaveRecord()
        {
            // The key condition is used in the query text and again in Update and Delete, paired
            // with the parameters below.
            var keyCondition = StringTable.Get(-598055143);
            // In edit and delete mode these boxes are locked by OnFormLoaded, so they still hold
            // the loaded values and the condition matches the original row.
            var query = new List<QueryParameter>
            {
                new QueryParameter{ Name = StringTable.Get(-598116024), Value = CodeBox.Text},
                new QueryParameter{ Name = StringTable.Get(-598116026), Value = NameBox.Text},
                new QueryParameter{ Name = StringTable.Get(-598116012), Value = TypeBox.Text},
                new QueryParameter{ Name = StringTable.Get(-598139541), Value = DateBox.Text} 
            };
            Shared.MyQuery buf = connection.AddQuery(StringTable.Get(-598054957) + keyCondition, query, true);
            // The insert, update or delete below runs in this transaction and is then committed or
            // rolled back.
            DbTransaction transId = connection.BeginTransaction();
            buf.ClearFieldsInfo();
            // Only a new record writes the four key fields; an edit changes only the amount.
            if (form.Mode == EditMode.Add)
            {
                buf.FieldPut(StringTable.Get(-598116024), CodeBox.Text);
                buf.FieldPut(StringTable.Get(-598116026), NameBox.Text);
                buf.FieldPut(StringTable.Get(-598116012), TypeBox.Text);
                buf.FieldPut(StringTable.Get(-598139541), DateBox.Text);
            }
            // The amount is written in every mode, including delete.
            buf.FieldPut(StringTable.Get(-598055157), form.GetFieldDouble(StringTable.Get(-598055157)), 0, false);

            int affected;
            if (form.Mode == EditMode.Add)
                affected = buf.Insert(form.TableName, transId);
            else if (form.Mode == EditMode.Edit)
                affected = buf.Update(form.TableName, keyCondition, query, transId);
            else
                affected = buf.Delete(form.TableName, keyCondition, query, transId);

            // Any non-negative count is treated as success, including zero affected rows; only a
            // negative count rolls back.
            if (affected >= 0)
            {
                // The parent is marked for refresh only if the commit itself succeeds.
                parentView.NeedsRefresh = connection.Commit(transId);
                // If the outer selection has changed since opening, the grid is not refreshed
                // here, although NeedsRefresh stays set.
                if (parentView.NeedsRefresh && parentKey == parentView.ParentView.GetSelectedValue(StringTable.Get(-598192960))) parentView.RefreshGrid();
            }
            else
                connection.Rollback(transId);

            // The query is freed on both paths before returning.
            buf.FreeQuery();
            return affected >= 0;
        }
        private bool OnFormLoaded()
        {
            // For an existing row this shows the stored descriptions and then locks the key fields
            // and lookup buttons, since changing them would make SaveRecord's condition miss the
            // row.
            if (form.Mode == EditMode.Edit || form.Mode == EditMode.Delete)
            {
                CodeResultBox.Text = reportBuilder.ReadQueryValue(StringTable.Get(-598204694), StringTable.Get(-598192960), CodeBox.Text, StringTable.Get(-598180562), null);
                TypeResultBox.Text = reportBuilder.ReadQueryValue(StringTable.Get(-598187644), StringTable.Get(-598187528), TypeBox.Text, StringTable.Get(-598187530), null);
                CodeBox.IsEnabled = false;
                NameBox.IsEnabled = false;
                TypeBox.IsEnabled = false;
                DateBox.IsEnabled = false;
                CodeHelpButton.IsEnabled = false;
                TypeHelpButton.IsEnabled = false;
                
                // Delete also locks the amount, leaving nothing editable before confirmation.
                if (form.Mode == EditMode.Delete)
                    AmountBox.IsEnabled = false;
            }
         
            return true;
        }
        #endregion
    }
}
