/*
 * Edits one record in add, edit or delete mode. The constructor picks the mode: a given grid view
 * means the selected row is edited or deleted, and no view means a new record is added.
 * SetupFields then hands the XAML editors, validators and F1 pick handlers to a FormController,
 * and passes LoadForm and SaveRecord to it as callbacks. LoadForm fills the three combo lists and
 * the checkboxes, and SaveRecord writes every field inside one transaction. After a successful add
 * from a window opened without a view, the new key and name are kept for GetSelectedKey; otherwise
 * the source grid is refreshed.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Records
{
    public sealed partial class RecordEditWindow31 : BaseWindow
    {
        /// <summary>
        /// Shared helper used to find combo indexes by stored code, to turn checkbox states into
        /// stored flag values and to adjust decimal separators before saving.
        /// </summary>
        private readonly CommonHelpers helpers = new CommonHelpers();

        /// <summary>
        /// Taken from the shared value store with a direct cast, so a stored object of another type
        /// throws while the window is being constructed.
        /// </summary>
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));

        /// <summary>
        /// Localizer built from a shared string; it supplies the three mode names in the title and
        /// the descriptions of the fixed combo items.
        /// </summary>
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

        /// <summary>
        /// Used only in LoadForm, to load the accrual type list from the database.
        /// </summary>
        private readonly ReportBuilder reports = new ReportBuilder();

        /// <summary>
        /// Performs the database checks behind the field validators ValidateKey, ValidateContact,
        /// ValidateGroup, ValidateReference and ValidateValue.
        /// </summary>
        private readonly DataLookup lookup = new DataLookup();
        /// <summary>
        /// Assigned in SetupFields and null before it, so LoadForm, SaveRecord, the validators and
        /// the pick handlers all rely on SetupFields having run first.
        /// </summary>
        private FormController form;

        /// <summary>
        /// Filled in LoadForm and bound to RoleCombo; SaveRecord reads the list at
        /// RoleCombo.SelectedIndex, so the list order must stay the same as the combo order.
        /// </summary>
        private readonly List<LookupItem> accessGroups = new List<LookupItem>();
        /// <summary>
        /// Not readonly because LoadForm replaces the whole list with the result of
        /// LoadFilteredItems instead of appending to it.
        /// </summary>
        private List<LookupItem> accrualTypes = new List<LookupItem>();
        /// <summary>
        /// Bound to LevelCombo; like the other lists it is appended to in LoadForm without being
        /// cleared, so LoadForm is expected to run once per window.
        /// </summary>
        private readonly List<LookupItem> accountingGoals = new List<LookupItem>();

        private System.Globalization.NumberFormatInfo numberFormat = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;

        /// <summary>
        /// The grid the record comes from, or a view built in the constructor for a new record;
        /// SaveRecord sets NeedsRefresh on it and may call RefreshGrid.
        /// </summary>
        private readonly QueryView queryView;

        /// <summary>
        /// True only when the constructor received a non-null view; SaveRecord combines it with
        /// PendingAction to choose between storing the new identity and refreshing the grid.
        /// </summary>
        private bool isExisting;

        // Новые значения полей сотрудника
        private readonly IdentityHolder identity = new IdentityHolder();
        /// <summary>
        /// Passing null opens the window for a new record, and passing a view edits or deletes that
        /// view's selected row, in the mode already set in its PendingAction.
        /// </summary>
        public RecordEditWindow31(QueryView view)
        {
            // Must run before SetupFields, because SetupFields hands the generated controls such
            // as KeyBox and KeyLabel to the form controller.
            InitializeComponent();

            this.queryView = view;

            if (view != null)
            {
                this.queryView = view;
                // In this branch the mode is not set here, so the caller must have set
                // PendingAction on the view before opening the window.
                isExisting = true;
            }
            else
            { // Регистрация нового сотрудника
                // With no source grid, a view is created with this window as owner and a localized
                // caption, and its mode is set to Add so every field starts empty.
                this.queryView = new QueryView(this, strings.Localize(StringTable.Get(-598097234)));
                queryView.PendingAction = EditMode.Add;
                isExisting = false;
            }
            // Runs last, once queryView is definitely non-null.
            SetupFields(queryView);
        }

        /// <summary>
        /// Builds the window title and the form controller, registers thirteen fields, then
        /// initializes the controller. Each field gets a name, a start value (empty in Add mode,
        /// otherwise the value from the grid's selected row), a validator, a label, an editor and
        /// optional shortcut bindings.
        /// </summary>
        private void SetupFields(QueryView view)
        {
            string keyValue;
            // Indexed by (int)view.PendingAction, so with three entries only mode values 0, 1 and
            // 2 have a title text.
            string[] modeNames = new string[]{strings.Localize(StringTable.Get(-598084967)), strings.Localize(StringTable.Get(-598084972)), strings.Localize(StringTable.Get(-598084957))};

            // В заголовке окна указываем, что выполняется:
            if (view.PendingAction == EditMode.Add)
                keyValue = string.Empty;
            else
                keyValue = view.GetSelectedValue(StringTable.Get(-598203769));
            // Title is the view's title, a fixed separator and the name of the current mode.
            this.Title = view.GetTitle() + StringTable.Get(-598194988) + modeNames[(int)view.PendingAction];
            // LoadForm and SaveRecord are handed to the controller as its load and save delegates;
            // nothing in this class calls them directly.
            this.form = new FormController() { TableName = StringTable.Get(-598199333),

                OwnerWindow = this,

                OnLoad = LoadForm, 
                Mode = view.PendingAction,

                OnSave = SaveRecord,

                InfoPanel = Attachments,

                CheckButton = ReferenceCheckButton};

            // The key field uses the keyValue worked out above and F1 calls PickKey; in Edit or
            // Delete mode LoadForm disables this editor.
            this.form.Fields.Add(form.CreateField(StringTable.Get(-598203769), keyValue , ValidateKey, KeyLabel, KeyBox, new List<ShortcutBinding2>() {  new ShortcutBinding2 {key = Key.F1, handler = PickKey}}));
            // Name uses the controller's RequireText check and Code uses its CheckCode check,
            // while most of the remaining fields use AcceptAny.
            this.form.Fields.Add(form.CreateField(StringTable.Get(-598180097), (view.PendingAction == EditMode.Add) ? string.Empty : view.GetSelectedValue(StringTable.Get(-598180097)), this.form.RequireText, NameLabel, NameBox));
            this.form.Fields.Add(form.CreateField(StringTable.Get(-598121658), (view.PendingAction == EditMode.Add) ? string.Empty : view.GetSelectedValue(StringTable.Get(-598121658)), this.form.CheckCode, CodeLabel, CodeBox));
            this.form.Fields.Add(form.CreateField(StringTable.Get(-598211117), (view.PendingAction == EditMode.Add) ? string.Empty : view.GetSelectedValue(StringTable.Get(-598211117)), this.form.AcceptAny, TitleLabel, TitleBox, new List<ShortcutBinding2>() {  new ShortcutBinding2 {key = Key.F1, handler = PickTitle}}));
            this.form.Fields.Add(form.CreateField(StringTable.Get(-598180197), (view.PendingAction == EditMode.Add) ? string.Empty : view.GetSelectedValue(StringTable.Get(-598180197)), ValidateContact, ContactLabel, ContactBox, new List<ShortcutBinding2>() {  new ShortcutBinding2 {key = Key.F1, handler = PickContact}}));
            this.form.Fields.Add(form.CreateField(StringTable.Get(-598121010), (view.PendingAction == EditMode.Add) ? string.Empty : view.GetSelectedValue(StringTable.Get(-598121010)), ValidateGroup, GroupLabel, GroupBox, new List<ShortcutBinding2>() {  new ShortcutBinding2 {key = Key.F1, handler = PickGroup}}));
            this.form.Fields.Add(form.CreateField(StringTable.Get(-598120996), (view.PendingAction == EditMode.Add) ? string.Empty : view.GetSelectedValue(StringTable.Get(-598120996)), this.form.AcceptAny, PhoneLabel, PhoneBox));
            this.form.Fields.Add(form.CreateField(StringTable.Get(-598121412), (view.PendingAction == EditMode.Add) ? string.Empty : view.GetSelectedValue(StringTable.Get(-598121412)), this.form.AcceptAny, EmailLabel, EmailBox));
            this.form.Fields.Add(form.CreateField(StringTable.Get(-598121714), (view.PendingAction == EditMode.Add) ? string.Empty : view.GetSelectedValue(StringTable.Get(-598121714)), this.form.AcceptAny, NotesLabel, NotesBox));
            this.form.Fields.Add(form.CreateField(StringTable.Get(-598121270), (view.PendingAction == EditMode.Add) ? string.Empty : view.GetSelectedValue(StringTable.Get(-598121270)), this.form.AcceptAny, ExtraLabel, ExtraBox));
            this.form.Fields.Add(form.CreateField(StringTable.Get(-598121518), (view.PendingAction == EditMode.Add) ? string.Empty : view.GetSelectedValue(StringTable.Get(-598121518)),this.form.AcceptAny, LevelLabel, LevelBox));
            // Unlike the other bindings, the Reference and Value bindings also pass their pick
            // button as trigger.
            this.form.Fields.Add(form.CreateField(StringTable.Get(-598121256), (view.PendingAction == EditMode.Add) ? string.Empty : view.GetSelectedValue(StringTable.Get(-598121256)), ValidateReference, ReferenceLabel, ReferenceBox, new List<ShortcutBinding2>() {  new ShortcutBinding2 {key = Key.F1, handler = PickReference, trigger = ReferencePickButton}}));
            this.form.Fields.Add(form.CreateField(StringTable.Get(-598196548), (view.PendingAction == EditMode.Add) ? string.Empty : view.GetSelectedValue(StringTable.Get(-598196548)), ValidateValue, ValueLabel, ValueBox, new List<ShortcutBinding2>() {  new ShortcutBinding2 {key = Key.F1, handler = PickValue, trigger = ValuePickButton}}));
            // Called only after all fields are added, so the controller sees the complete field
            // list.
            this.form.Initialize();
        }

        // =========================== Обработчик события "Загрузка формы" ===========================
        private bool LoadForm()
        {
            // Поле "Группа доступа"
            this.accessGroups.Add(new LookupItem() {Item = StringTable.Get(-598200993), Desc = this.strings.Localize(StringTable.Get(-598097221))});
            // Each item pairs a stored code (Item) with a localized description (Desc); SaveRecord
            // writes the Item of the selected entry.
            this.accessGroups.Add(new LookupItem() {Item = StringTable.Get(-598194793), Desc = this.strings.Localize(StringTable.Get(-598097590))});
            this.accessGroups.Add(new LookupItem() {Item = StringTable.Get(-598194769), Desc = this.strings.Localize(StringTable.Get(-598097571))});
            this.accessGroups.Add(new LookupItem() {Item = StringTable.Get(-598166861), Desc = this.strings.Localize(StringTable.Get(-598097556))});
            this.accessGroups.Add(new LookupItem() {Item = StringTable.Get(-598193052), Desc = this.strings.Localize(StringTable.Get(-598097537))});
            this.RoleCombo.ItemsSource = this.accessGroups;

            // Поле "Тип начисления", установка соответстующего источника данных и тд
            this.accrualTypes = this.reports.LoadFilteredItems(StringTable.Get(-598097650), StringTable.Get(-598097637), string.Empty, new List<QueryParameter>(),new String[]{StringTable.Get(-598097637), StringTable.Get(-598097623)}, false);

            // The status combo shows the list just loaded, so its items and their order come from
            // the database query.
            this.StatusCombo.ItemsSource = this.accrualTypes;

            // Поле "Цель учета"
            this.accountingGoals.Add(new LookupItem() { Item = StringTable.Get(-598175089), Desc = this.strings.Localize(StringTable.Get(-598097625)) });
            // The third goal uses the same code as the fifth access group; in Add mode LoadForm
            // preselects that code in both combos.
            this.accountingGoals.Add(new LookupItem() { Item = StringTable.Get(-598206497), Desc = this.strings.Localize(StringTable.Get(-598097610)) });
            this.accountingGoals.Add(new LookupItem() { Item = StringTable.Get(-598193052), Desc = this.strings.Localize(StringTable.Get(-598097447)) });
            this.LevelCombo.ItemsSource = this.accountingGoals;

            // In Edit and Delete modes every control is loaded from the selected grid row, and
            // Delete mode then locks them all.
            if (form.Mode == EditMode.Edit || form.Mode == EditMode.Del)
            { // Режим корректировки или удаления
                // A checkbox is ticked only when the row value equals one fixed marker string; any
                // other value, an empty one included, leaves it unticked.
                Flag01.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598120982)) == StringTable.Get(-598180542));
                Flag02.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598121370)) == StringTable.Get(-598180542));
                Flag03.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598120968)) == StringTable.Get(-598180542));
                Flag04.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598121356)) == StringTable.Get(-598180542));
                Flag05.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598120970)) == StringTable.Get(-598180542));
                Flag06.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598121470)) == StringTable.Get(-598180542));
                Flag07.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598121084)) == StringTable.Get(-598180542));
                Flag08.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598121300)) == StringTable.Get(-598180542));
                Flag09.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598121070)) == StringTable.Get(-598180542));
                Flag10.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598121426)) == StringTable.Get(-598180542));
                Flag11.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598097432)) == StringTable.Get(-598180542));
                Flag12.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598180592)) == StringTable.Get(-598180542));
                Flag13.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598121700)) == StringTable.Get(-598180542));
                // Flag14 has three states: the true marker ticks it, a second marker clears it,
                // and any other value leaves it indeterminate (null), which SaveRecord writes back
                // as its own code.
                if (queryView.GetSelectedValue(StringTable.Get(-598097434)) == StringTable.Get(-598180542))
                    Flag14.IsChecked = true;
                else
                  if (queryView.GetSelectedValue(StringTable.Get(-598097434)) == StringTable.Get(-598201720))
                        Flag14.IsChecked = false;
                    else
                        Flag14.IsChecked = null;
                Flag15.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598200667)) == StringTable.Get(-598180542));
                Flag16.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598180172)) == StringTable.Get(-598180542));
                Flag17.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598121686)) == StringTable.Get(-598180542));
                Flag18.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598201606)) == StringTable.Get(-598180542));
                Flag19.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598121616)) == StringTable.Get(-598180542));
                Flag20.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598121396)) == StringTable.Get(-598180542));
                Flag21.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598121368)) == StringTable.Get(-598180542));
                Flag22.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598121672)) == StringTable.Get(-598180542));
                Flag24.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598121674)) == StringTable.Get(-598180542));
                Flag26.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598121532)) == StringTable.Get(-598180542));
                Flag23.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598121244)) == StringTable.Get(-598180542));
                Flag25.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598121230)) == StringTable.Get(-598180542));
                Flag27.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598201698)) == StringTable.Get(-598180542));
                Flag28.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598201684)) == StringTable.Get(-598180542));
                Flag29.IsChecked = (queryView.GetSelectedValue(StringTable.Get(-598201670)) == StringTable.Get(-598180542));
                // Each combo is positioned by finding the stored code among the Item values of its
                // list; SaveRecord later uses SelectedIndex to index those lists, so a usable
                // selection is needed when saving.
                this.RoleCombo.SelectedIndex = helpers.FindItemIndex(queryView.GetSelectedValue(StringTable.Get(-598194791)), this.accessGroups);
                this.StatusCombo.SelectedIndex = helpers.FindItemIndex(queryView.GetSelectedValue(StringTable.Get(-598121456)), this.accrualTypes);
                this.LevelCombo.SelectedIndex = helpers.FindItemIndex(queryView.GetSelectedValue(StringTable.Get(-598121656)), this.accountingGoals);
                // The key identifies the row that SaveRecord updates or deletes, so both its
                // editor and its pick button are locked outside Add mode.
                form.Fields[form.IndexOfField(StringTable.Get(-598203769))].Editor.IsEnabled = false;
                KeyPickButton.IsEnabled = false;
                // In delete mode every checkbox, combo, pick button and field editor is disabled,
                // so the window only shows the record for confirmation.
                if (form.Mode == EditMode.Del)
                {   // Режим удаления записи
                    TitlePickButton.IsEnabled = false;
                    ContactPickButton.IsEnabled = false;
                    GroupPickButton.IsEnabled = false;
                    ReferencePickButton.IsEnabled = false;
                    ValuePickButton.IsEnabled = false;
                    Flag01.IsEnabled = false;
                    Flag02.IsEnabled = false;
                    Flag03.IsEnabled = false;
                    Flag04.IsEnabled = false;
                    Flag05.IsEnabled = false;
                    Flag06.IsEnabled = false;
                    Flag07.IsEnabled = false;
                    Flag08.IsEnabled = false;
                    Flag09.IsEnabled = false;
                    Flag10.IsEnabled = false;
                    Flag11.IsEnabled = false;
                    Flag12.IsEnabled = false;
                    Flag13.IsEnabled = false;
                    Flag14.IsEnabled = false;
                    Flag15.IsEnabled = false;
                    Flag16.IsEnabled = false;
                    Flag17.IsEnabled = false;
                    Flag18.IsEnabled = false;
                    Flag19.IsEnabled = false;
                    Flag20.IsEnabled = false;
                    Flag21.IsEnabled = false;
                    Flag22.IsEnabled = false;
                    Flag24.IsEnabled = false;
                    Flag26.IsEnabled = false;
                    Flag23.IsEnabled = false;
                    Flag25.IsEnabled = false;
                    Flag27.IsEnabled = false;
                    Flag28.IsEnabled = false;
                    Flag29.IsEnabled = false;
                    RoleCombo.IsEnabled = false;
                    StatusCombo.IsEnabled = false;
                    LevelCombo.IsEnabled = false;
                    // Covers all registered text fields, the key field included, after the
                    // individual controls above.
                    foreach (var field in form.Fields)
                        field.Editor.IsEnabled = false;
                                 
                }
            }
            else
            { // Заполняем поля по умолчанию
                // New records start with the shared default code in the role and goal combos and
                // the first loaded accrual type.
                this.RoleCombo.SelectedIndex = helpers.FindItemIndex(StringTable.Get(-598193052), this.accessGroups);
                this.StatusCombo.SelectedIndex = 0;
                this.LevelCombo.SelectedIndex = helpers.FindItemIndex(StringTable.Get(-598193052), this.accountingGoals);
            }
            // Always reports success to the controller.
            return true;
        }
        // ======================= End Загрузка формы =======================

        // =========================== Обработчик события "OnAccept" ===========================
        private bool SaveRecord()
        {
            // SpName is used twice: as the suffix of the query text and as the name passed to
            // Update and Delete.
            string SpName = StringTable.Get(-598097420);
            List<QueryParameter> spParams = new List<QueryParameter>();
            // The key parameter holds KeyBox.Text and selects the row that Update and Delete act
            // on.
            spParams.Add( new QueryParameter() { Name = StringTable.Get(-598203769), Value = KeyBox.Text } );
            MyQuery qry = connection.AddQuery(StringTable.Get(-598097512) + SpName, spParams, true);
            // The transaction starts before any write; every path below ends in either Commit or
            // Rollback.
            DbTransaction tranCard = connection.BeginTransaction();
            // Field values are cleared before the FieldPut calls, so the query carries only the
            // values set in this save.
            qry.ClearFieldsInfo();
            if (form.Mode == EditMode.Add)
            { // Режим добавления записи
                // The key is written only for inserts; in Edit mode it stays in spParams as the
                // row filter instead.
                qry.FieldPut(StringTable.Get(-598203769), KeyBox.Text);
            }
            // Обновляем основную информацию в таблице сотрудников
            qry.FieldPut(StringTable.Get(-598180097), NameBox.Text);
            qry.FieldPut(StringTable.Get(-598121658), CodeBox.Text);
            qry.FieldPut(StringTable.Get(-598211117), TitleBox.Text);
            qry.FieldPut(StringTable.Get(-598180197), ContactBox.Text);
            qry.FieldPut(StringTable.Get(-598121010), GroupBox.Text);
            qry.FieldPut(StringTable.Get(-598120996), PhoneBox.Text);
            qry.FieldPut(StringTable.Get(-598121412), EmailBox.Text);
            // Combo values are written as the Item code of the selected list entry, not as the
            // visible description.
            qry.FieldPut(StringTable.Get(-598194791), this.accessGroups[this.RoleCombo.SelectedIndex].Item);
            qry.FieldPut(StringTable.Get(-598121456), this.accrualTypes[this.StatusCombo.SelectedIndex].Item);
            // Two-state checkboxes go through CheckBoxToFlag; only Flag14 below gets its own
            // handling for the null state.
            qry.FieldPut(StringTable.Get(-598120982), helpers.CheckBoxToFlag(Flag01));
            qry.FieldPut(StringTable.Get(-598121370), helpers.CheckBoxToFlag(Flag02));
            qry.FieldPut(StringTable.Get(-598120968), helpers.CheckBoxToFlag(Flag03));
            qry.FieldPut(StringTable.Get(-598121356), helpers.CheckBoxToFlag(Flag04));
            qry.FieldPut(StringTable.Get(-598120970), helpers.CheckBoxToFlag(Flag05));
            qry.FieldPut(StringTable.Get(-598121470), helpers.CheckBoxToFlag(Flag06));
            qry.FieldPut(StringTable.Get(-598121084), helpers.CheckBoxToFlag(Flag07));
            qry.FieldPut(StringTable.Get(-598121300), helpers.CheckBoxToFlag(Flag08));
            qry.FieldPut(StringTable.Get(-598121070), helpers.CheckBoxToFlag(Flag09));
            qry.FieldPut(StringTable.Get(-598121426), helpers.CheckBoxToFlag(Flag10));
            qry.FieldPut(StringTable.Get(-598097432), helpers.CheckBoxToFlag(Flag11));
            qry.FieldPut(StringTable.Get(-598180592), helpers.CheckBoxToFlag(Flag12));
            qry.FieldPut(StringTable.Get(-598121700), helpers.CheckBoxToFlag(Flag13));
            // A ticked or cleared Flag14 is converted like the others, while the indeterminate
            // state writes the code that LoadForm maps back to null.
            if (Flag14.IsChecked == true || Flag14.IsChecked == false)
                qry.FieldPut(StringTable.Get(-598097434), helpers.CheckBoxToFlag(Flag14));
            else
                qry.FieldPut(StringTable.Get(-598097434), StringTable.Get(-598166861));
            qry.FieldPut(StringTable.Get(-598200667), helpers.CheckBoxToFlag(Flag15));
            qry.FieldPut(StringTable.Get(-598180172), helpers.CheckBoxToFlag(Flag16));
            qry.FieldPut(StringTable.Get(-598121686), helpers.CheckBoxToFlag(Flag17));
            qry.FieldPut(StringTable.Get(-598201606), helpers.CheckBoxToFlag(Flag18));
            qry.FieldPut(StringTable.Get(-598121616), helpers.CheckBoxToFlag(Flag19));
            qry.FieldPut(StringTable.Get(-598121396), helpers.CheckBoxToFlag(Flag20));
            qry.FieldPut(StringTable.Get(-598121368), helpers.CheckBoxToFlag(Flag21));
            qry.FieldPut(StringTable.Get(-598121672), helpers.CheckBoxToFlag(Flag22));
            qry.FieldPut(StringTable.Get(-598121674), helpers.CheckBoxToFlag(Flag24));
            qry.FieldPut(StringTable.Get(-598121532), helpers.CheckBoxToFlag(Flag26));
            qry.FieldPut(StringTable.Get(-598121244), helpers.CheckBoxToFlag(Flag23));
            qry.FieldPut(StringTable.Get(-598121230), helpers.CheckBoxToFlag(Flag25));
            // Notes, Extra and Level are the only text boxes passed through
            // LocalizeDecimalSeparator before being written; the others are written as typed.
            qry.FieldPut(StringTable.Get(-598121714), helpers.LocalizeDecimalSeparator(NotesBox.Text));
            qry.FieldPut(StringTable.Get(-598121270), helpers.LocalizeDecimalSeparator(ExtraBox.Text));
            qry.FieldPut(StringTable.Get(-598201698), helpers.CheckBoxToFlag(Flag27));
            qry.FieldPut(StringTable.Get(-598201684), helpers.CheckBoxToFlag(Flag28));
            qry.FieldPut(StringTable.Get(-598201670), helpers.CheckBoxToFlag(Flag29));
            qry.FieldPut(StringTable.Get(-598121656), this.accountingGoals[this.LevelCombo.SelectedIndex].Item);
            qry.FieldPut(StringTable.Get(-598121518), helpers.LocalizeDecimalSeparator(LevelBox.Text));
            qry.FieldPut(StringTable.Get(-598121256), ReferenceBox.Text);
            qry.FieldPut(StringTable.Get(-598196548), ValueBox.Text);
            // Holds the result of Insert, Update or Delete; it is set to -1 when a delete is
            // blocked or the commit fails, and only values of 0 or more count as success.
            int res;
            if (form.Mode == EditMode.Add)
            {   // Для действия "ADD"
                // Insert needs only the table name, because the key is already among the written
                // fields.
                res = qry.Insert(form.TableName, tranCard);
            }
            else
                if (form.Mode == EditMode.Edit)
                {   // Для действия "EDIT"
                    // Update targets the row chosen by the key in spParams.
                    res = qry.Update(form.TableName, SpName, spParams, tranCard);
                }
                else
                {   // Для действия "REMOVE"
                    // A second parameter list carries the same key under another parameter name
                    // for the linked-record check, which runs in the same transaction.
                    List<QueryParameter> spParams2 = new List<QueryParameter>();
                    spParams2.Add( new QueryParameter() { Name = StringTable.Get(-598180127), Value = KeyBox.Text }  );
                    if (!connection.AddQuery(tranCard, StringTable.Get(-598097480), spParams2, true).Status)
                    { // Удаление выполняется только при отсутствии связанных записей
                        // The delete runs only when the check query's Status is false; when Status
                        // is true, res becomes -1 and the transaction is rolled back below.
                        res = qry.Delete(form.TableName, SpName, spParams, tranCard);
                    }
                    else
                        res = -1;
                    // Frees the query used in the delete branch; the query is also freed at the
                    // end of the method.
                    qry.FreeQuery();
                }
            // Выполнение операции
            if (res >= 0)
            {
                // NeedsRefresh takes the commit result, so a failed commit turns res into -1 and
                // the method returns false even though the database call succeeded.
                this.queryView.NeedsRefresh = connection.Commit(tranCard);
                if (!this.queryView.NeedsRefresh)
                {
                    res = -1;
                }
                else if (!isExisting && queryView.PendingAction == EditMode.Add)
                {
                    // Reached only for a window opened without a view: the new key and name are
                    // stored for GetSelectedKey, and NeedsRefresh is reset to isExisting, which is
                    // false here; every other successful save refreshes the grid instead.
                    identity.Id = KeyBox.Text;
                    identity.SetTag(NameBox.Text);
                    queryView.NeedsRefresh = isExisting;
                }
                else
                    queryView.RefreshGrid();
            }
            else // При ошибке операция отменяется
                connection.Rollback(tranCard);
            // Runs on every path, after the commit or rollback.
            qry.FreeQuery();
            // The controller receives true only when the write and the commit both succeeded.
            return res >= 0;
        }
        // ======================= End Обработчик события "OnAccept" =======================

        // Вызов формы выбора сотрудника (по ID)
        private bool ValidateKey()
        {
            // The key parameter is sent with an empty value, and the value being checked is passed
            // separately as the key field's current text.
            List<QueryParameter> spParams = new List<QueryParameter>();
            spParams.Add( new QueryParameter() { Name = StringTable.Get(-598203769), Value = string.Empty }  );
            // ExecuteUpdate receives the key field name, its current text and this form's own
            // table name.
            return this.lookup.ExecuteUpdate(this.form, StringTable.Get(-598203769), this.form.GetFieldValue(StringTable.Get(-598203769)), 4, ValidationMode.Default, this.form.TableName, spParams);
        }

        // Вызов формы выбора должности (по ID)
        private bool ValidateContact()
        {
            List<QueryParameter> spParams = new List<QueryParameter>();
            spParams.Add( new QueryParameter() { Name = StringTable.Get(-598084930), Value = string.Empty } );
            // Contact and Group use the same lookup source, parameter and Linked mode and differ
            // only in the field they check; the looked-up name is thrown away.
            return this.lookup.ExecuteLookupValue(this.form, StringTable.Get(-598180197), this.form.GetFieldValue(StringTable.Get(-598180197)), 8, ValidationMode.Linked, StringTable.Get(-598086793), spParams, StringTable.Get(-598085300), out string name);
        }

        // Вызов формы выбора должности льгот (по ID)
        private bool ValidateGroup()
        {
            List<QueryParameter> spParams = new List<QueryParameter>();
            spParams.Add( new QueryParameter() { Name = StringTable.Get(-598084930), Value = string.Empty } );
            return this.lookup.ExecuteLookupValue(this.form, StringTable.Get(-598121010), this.form.GetFieldValue(StringTable.Get(-598121010)), 8, ValidationMode.Linked, StringTable.Get(-598086793), spParams, StringTable.Get(-598085300), out string name);
        }

        // Вызов формы выбора пользователя (по ID)
        private bool ValidateReference()
        {
            List<QueryParameter> spParams = new List<QueryParameter>();
            spParams.Add( new QueryParameter() { Name = StringTable.Get(-598203769), Value = string.Empty } );
            // The reference is checked against the same table as this form, using the key
            // parameter; the matching name comes back through name.
            bool res = lookup.ExecuteLookupValue(form, StringTable.Get(-598121256), form.GetFieldValue(StringTable.Get(-598121256)), 4, ValidationMode.Default, StringTable.Get(-598199333), spParams, StringTable.Get(-598180097), out string name);
            // The name box is overwritten even when the check fails, so it always shows the result
            // of the latest lookup.
            ReferenceResultBox.Text = name;
            return res;
        }

        // Вызов формы выбора бухгалтерского счета (по ID)
        private bool ValidateValue()
        {
            List<QueryParameter> spParams = new List<QueryParameter>();
            spParams.Add( new QueryParameter() { Name = StringTable.Get(-598203729), Value = string.Empty } );
            // Same pattern as ValidateReference but with another source and parameter; the
            // returned name fills ValueResultBox.
            bool res = lookup.ExecuteLookupValue(form, StringTable.Get(-598196548), form.GetFieldValue(StringTable.Get(-598196548)), 3, ValidationMode.Default, StringTable.Get(-598097833), spParams, StringTable.Get(-598097824), out string name);
            ValueResultBox.Text = name;
            return res;
        }

        // Вызов формы выбора бухгалтерского счета-аналога (по номеру счета)
        private bool PickValue()
        {
            // With Shift held nothing is opened, and the method still returns true.
            if (!Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
            {
                // Marks the Value field as current before the modal dialog fills ValueBox and
                // ValueResultBox.
                form.CurrentField = form.IndexOfField(StringTable.Get(-598196548));
                var dialog = new LookupDialog(StringTable.Get(-598203755), new List<DialogField>() { new DialogField() { FieldName = StringTable.Get(-598203729), Target = ValueBox }, new DialogField() { FieldName = StringTable.Get(-598196918), Target = ValueResultBox } }, DialogMode.Account);
                dialog.Owner = this;
                dialog.ShowDialog();
            }
            return true;
        }

        // Вызов формы выбора пользователя
        private bool PickReference()
        {
            // Same Shift rule as PickValue; the dialog fills both the reference key and its name
            // box.
            if (!Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
            {
                form.CurrentField = form.IndexOfField(StringTable.Get(-598121256));
                var dialog = new LookupDialog(StringTable.Get(-598203763), new List<DialogField>() { new DialogField() { FieldName = StringTable.Get(-598203769), Target = ReferenceBox }, new DialogField() { FieldName = StringTable.Get(-598180097), Target = ReferenceResultBox } }, DialogMode.Account);
                dialog.Owner = this;
                dialog.ShowDialog();
            }
            return true;
        }

        // Вызов формы выбора сотрудника
        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            // Opened with Show, not ShowDialog, so the search window stays open alongside this one
            // and writes nothing into the form's fields.
            SearchWindow search = new SearchWindow(StringTable.Get(-598097794), false);
            search.Owner = this;
            search.Show();
        }

        private bool PickKey()
        {
            // Unlike the other pickers there is no Shift check: the dialog always opens and writes
            // the chosen key into KeyBox.
            var dialog = new LookupDialog(StringTable.Get(-598203763), new List<string>() { StringTable.Get(-598203769) }, KeyBox, DialogMode.Account);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        private void KeyPickButton_Click(object sender, RoutedEventArgs e)
        {
            // The button sets the current field itself before opening the same picker that F1
            // uses.
            form.CurrentField = form.IndexOfField(StringTable.Get(-598203769));
            PickKey();
        }

        private bool PickContact()
        {
            // With Shift held, a new item is created in a modal editor instead of picking an
            // existing one.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                var editor = new ItemEditWindow2(null);
                editor.Owner = this;
                editor.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                editor.ShowDialog();
                var record = editor.GetRecordData();
                // An empty or null Id leaves ContactBox unchanged, for example when the editor is
                // closed without saving.
                if (record.Id != null && record.Id != string.Empty)
                {
                    ContactBox.Text = record.Id;
                }
            }
            else
            {
                // Without Shift, a lookup dialog writes the selected item into ContactBox.
                var dialog = new LookupDialog(StringTable.Get(-598085286), new List<string>() { StringTable.Get(-598084930) }, ContactBox, DialogMode.Account);
                dialog.Owner = this;
                dialog.ShowDialog();
            }

            return true;
        }

        private void ContactPickButton_Click(object sender, RoutedEventArgs e)
        {
            form.CurrentField = form.IndexOfField(StringTable.Get(-598180197));
            PickContact();
        }

        private bool PickTitle()
        {
            // A null or empty result leaves TitleBox as it was; the method always returns true.
            var value = DialogService.PickItem(this, DialogMode.Account);
            if (value != null && value != string.Empty)
                TitleBox.Text = value;
            return true;
        }

        private void TitlePickButton_Click(object sender, RoutedEventArgs e)
        {
            form.CurrentField = form.IndexOfField(StringTable.Get(-598211117));
            PickTitle();
        }

        /// <summary>
        /// Same as PickContact, with the same editor and lookup source, but the result goes into
        /// GroupBox.
        /// </summary>
        private bool PickGroup()
        {
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                var editor = new ItemEditWindow2(null);
                editor.Owner = this;
                editor.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                editor.ShowDialog();
                var record = editor.GetRecordData();
                if (record.Id != null && record.Id != string.Empty)
                {
                    GroupBox.Text = record.Id;
                }
            }
            else
            {
                var dialog = new LookupDialog(StringTable.Get(-598085286), new List<string>() { StringTable.Get(-598084930) }, GroupBox, DialogMode.Account);
                dialog.Owner = this;
                dialog.ShowDialog();
            }

            return true;
        }

        private void GroupPickButton_Click(object sender, RoutedEventArgs e)
        {
            form.CurrentField = form.IndexOfField(StringTable.Get(-598121010));
            PickGroup();
        }

        private void ReferenceCheckButton_Click(object sender, RoutedEventArgs e)
        {}

        /// <summary>
        /// Holds the new record's key and name only after a successful add from a window opened
        /// without a view; after any other outcome it returns the holder as it was when the window
        /// was built.
        /// </summary>
        public IdentityHolder GetSelectedKey()
        {
            return identity;
        }
    }
}
