/*
 * Edits one record in Add, Edit or Delete mode for a QueryView, whose PendingAction chooses the
 * mode. For Edit and Delete, the constructor reads the row by four key values, caches the values
 * for the combo boxes, and registers every editor with a FormController; LoadRecord is its load
 * handler and SaveRecord its save handler. Each field's validator runs a lookup and, on success,
 * may fill other boxes that are still empty from related queries. F1 shortcuts open lookup or
 * search dialogs. SaveRecord writes inside one transaction, then commits or rolls back and may
 * refresh the calling grid.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace App.Records {
    public sealed partial class RecordEditWindow14 : BaseWindow {
        /// <summary>
        /// Shared connection taken from the common value store and cast to MyConnect. SaveRecord
        /// uses it to build the write query and to begin, commit or roll back the transaction.
        /// </summary>
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        /// <summary>
        /// Localizer built from a culture value in the same shared store. It supplies the title
        /// suffixes and the status messages shown in infoControl.
        /// </summary>
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private readonly CommonHelpers helpers = new CommonHelpers();
        private readonly ReportBuilder reports = new ReportBuilder();
        private readonly DataLookup lookup = new DataLookup();
        /// <summary>
        /// Controller that owns the field list, the edit mode, the table name and the load and save
        /// handlers. InitializeFields assigns it, and every validator and SaveRecord read it.
        /// </summary>
        private FormController form;
        /// <summary>
        /// Grid that opened this window. Its PendingAction sets the mode, and its selected row
        /// supplies the keys. SaveRecord sets its NeedsRefresh flag and may call RefreshGrid.
        /// </summary>
        private readonly QueryView view;
        /// <summary>
        /// Row being edited, read only when the mode is not Add. It is freed at the end of
        /// InitializeFields, so no later method reads it. Values needed afterwards are copied into
        /// the fields and the cached strings below.
        /// </summary>
        private MyQuery record;
        /// <summary>
        /// Value selected in the parent view when the window opened. After a commit, SaveRecord
        /// compares it with the current selection to decide whether to refresh.
        /// </summary>
        private string parentKey;
        /// <summary>
        /// Item lists for the five combo boxes. LoadRecord fills them, and FindItemIndex searches
        /// them in LoadRecord and ValidateKey.
        /// </summary>
        private List<LookupItem> typeItems;
        private List<LookupItem> categoryItems;
        private List<LookupItem> subcategoryItems;
        private List<LookupItem> regionItems;
        private List<LookupItem> statusItems;
        /// <summary>
        /// Stored combo values read from the record in Edit and Delete mode. They stay null in Add
        /// mode. LoadRecord turns them into selected indexes once the item lists exist.
        /// </summary>
        private string typeValue;
        private string categoryValue;
        private string subcategoryValue;
        private string regionValue;
        private string statusValue;

        /// <summary>
        /// InitializeComponent runs first because InitializeFields reads the XAML controls (boxes,
        /// labels, buttons) to wire up the fields.
        /// </summary>
        public RecordEditWindow14(QueryView queryView) {
            InitializeComponent();
            view = queryView;
            InitializeFields(view);
        }

        /// <summary>
        /// Builds the title, loads the existing row for non-Add modes, caches the combo values and
        /// registers every editor with the form in a fixed order, then calls form.Initialize.
        /// </summary>
        private void InitializeFields(QueryView queryView) {
            // Three localized mode names, indexed by the numeric value of PendingAction. The
            // EditMode values in use must therefore map to 0, 1 and 2. Any other value makes the
            // index below throw IndexOutOfRangeException.
            var titles = new string[] { strings.Localize(StringTable.Get(-598084967)), strings.Localize(StringTable.Get(-598084972)), strings.Localize(StringTable.Get(-598084957)) };
            Title = queryView.GetTitle() + StringTable.Get(-598194988) + titles[(int)queryView.PendingAction];
            if(queryView.PendingAction != EditMode.Add) {
                // The row is located by the same four grid values that SaveRecord later uses as
                // its key parameters: key, name, year and type.
                record = reports.BuildFourFieldSearch(queryView.GetSelectedValue(StringTable.Get(-598192244)), queryView.GetSelectedValue(StringTable.Get(-598192216)), queryView.GetSelectedValue(StringTable.Get(-598193138)), queryView.GetSelectedValue(StringTable.Get(-598192218)));
                typeValue = record.FieldGet(StringTable.Get(-598192218));
                categoryValue = record.FieldGet(StringTable.Get(-598209731));
                subcategoryValue = record.FieldGet(StringTable.Get(-598118243));
                // Region is stored as two columns and joined here into one combo value. SaveRecord
                // splits the combo value back into its first and second characters. For example,
                // parts A and B give AB, which is saved as A and B again.
                regionValue = (record.FieldGet(StringTable.Get(-598127571)) + record.FieldGet(StringTable.Get(-598127415)));
                // Status is normalised by parsing it with ParseIntOrZero and formatting it with
                // zero decimals, so it compares equal to the status item values. If the parsed
                // number is zero, a fixed default status string replaces it.
                statusValue = helpers.FormatFixed(helpers.ParseIntOrZero(record.FieldGet(StringTable.Get(-598127403))), 0);
                if(helpers.ParseIntOrZero(statusValue) == 0) {
                    statusValue = StringTable.Get(-598129756);
                }
                // The active box is checked only when the stored flag equals one fixed string. Any
                // other value, including an empty one, leaves it unchecked.
                isActiveBox.IsChecked = (record.FieldGet(StringTable.Get(-598115184)) == StringTable.Get(-598180542));
                // In Delete mode the extra isActiveCheck box is shown. Its state is passed to
                // TryExecuteScripts when SaveRecord runs in that mode.
                if(queryView.PendingAction == EditMode.Delete) {
                    isActiveCheck.Visibility = Visibility.Visible;
                }
            }
            // Captured now so that SaveRecord can tell whether the parent selection changed while
            // this window was open.
            parentKey = queryView.ParentView.GetSelectedValue(StringTable.Get(-598187528));
            // Wires the controller: the table used by Insert and Update, the owner window,
            // LoadRecord as the load handler, SaveRecord as the save handler, and the info panel
            // and save button it drives.
            form = new FormController() {
                TableName = StringTable.Get(-598118310), Window = this, OnLoad = new LoadHandler(LoadRecord), Mode = queryView.PendingAction, OnSave = new SaveHandler(SaveRecord), InfoPanel = infoControl,
                SaveButton = saveButton
            };
            // Each CreateField call takes a column name, an initial value, a validator, a label,
            // an editor and optional F1 bindings. In Add mode, text fields start empty, numeric
            // fields start at 0.0 and date fields start at DateTime(1,1,1). Otherwise the value
            // comes from the record.
            form.Fields.Add(form.CreateField(StringTable.Get(-598192244), (queryView.PendingAction == EditMode.Add) ? string.Empty : record.FieldGet(StringTable.Get(-598192244)),
                new ValidationHandler(ValidateKey), keyLabel, keyBox, new List<ShortcutBinding2>() { new ShortcutBinding2() {key = Key.F1, handler = new KeyHandler(ShowKeyLookup), trigger = keyLookupButton } }));
            // In Add mode the name field starts from a value returned by reports.SaveEntry rather
            // than an empty string. Its validator only checks that the value is numeric.
            form.Fields.Add(form.CreateField(StringTable.Get(-598192216), (queryView.PendingAction == EditMode.Add) ? reports.SaveEntry(StringTable.Get(-598187662), null, null, null) : record.FieldGet(StringTable.Get(-598192216)), new ValidationHandler(form.ValidateNumber), nameLabel, nameBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598193138), (queryView.PendingAction == EditMode.Add) ? string.Empty : record.FieldGet(StringTable.Get(-598193138)),
                new ValidationHandler(ValidateYear), yearLabel, yearBox, new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, handler = new KeyHandler(ShowYearLookup), trigger = yearLookupButton } }));
            // The code field's validator, ValidateCode, can fill the rate, total and third row
            // boxes when it succeeds.
            form.Fields.Add(form.CreateField(StringTable.Get(-598115198), (queryView.PendingAction == EditMode.Add) ? string.Empty : record.FieldGet(StringTable.Get(-598115198)),
                new ValidationHandler(ValidateCode), codeLabel, codeBox, new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, handler = new KeyHandler(ShowCodeLookup), trigger = codeLookupButton } }));
            // Amount, rate and total are plain numeric fields. ValidateKey and ValidateCode may
            // pre-fill them when they are empty.
            form.Fields.Add(form.CreateField(StringTable.Get(-598200609), (queryView.PendingAction == EditMode.Add) ? 0.0 : record.FieldGetDouble(StringTable.Get(-598200609)),
                new ValidationHandler(form.ValidateNumber), amountLabel, amountBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598181738), (queryView.PendingAction == EditMode.Add) ? 0.0 : record.FieldGetDouble(StringTable.Get(-598181738)),
                new ValidationHandler(form.ValidateNumber), rateLabel, rateBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598181724), (queryView.PendingAction == EditMode.Add) ? 0.0 : record.FieldGetDouble(StringTable.Get(-598181724)),
                new ValidationHandler(form.ValidateNumber), totalLabel, totalBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598170226), (queryView.PendingAction == EditMode.Add) ? string.Empty : record.FieldGet(StringTable.Get(-598170226)),
                new ValidationHandler(ValidateOwner), ownerLabel, ownerBox, new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, handler = new KeyHandler(ShowOwnerLookup), trigger = ownerLookupButton } }));
            form.Fields.Add(form.CreateField(StringTable.Get(-598180211), (queryView.PendingAction == EditMode.Add) ? string.Empty : record.FieldGet(StringTable.Get(-598180211)),
                new ValidationHandler(ValidateContact), contactLabel, contactBox, new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, handler = new KeyHandler(ShowContactLookup), trigger = contactLookupButton } }));
            form.Fields.Add(form.CreateField(StringTable.Get(-598192007), (queryView.PendingAction == EditMode.Add) ? string.Empty : record.FieldGet(StringTable.Get(-598192007)),
                new ValidationHandler(ValidatePostal), addressLabel, postalBox, new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, handler = new KeyHandler(ShowPostalLookup), trigger = postalLookupButton } }));
            // The start and end date shortcuts have no trigger button, so only F1 opens
            // form.PickDate. In Add mode both start at DateTime(1,1,1), and ValidateYear fills
            // them when they are empty.
            form.Fields.Add(form.CreateField(StringTable.Get(-598200361), (queryView.PendingAction == EditMode.Add) ? new DateTime(1, 1, 1) : record.FieldGetDate(StringTable.Get(-598200361)),
                new ValidationHandler(form.ValidateDate), startDateLabel, startDateBox, new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, handler = new KeyHandler(form.PickDate) } }));
            form.Fields.Add(form.CreateField(StringTable.Get(-598200347), (queryView.PendingAction == EditMode.Add) ? new DateTime(1, 1, 1) : record.FieldGetDate(StringTable.Get(-598200347)),
                new ValidationHandler(form.ValidateDate), endDateLabel, endDateBox, new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, handler = new KeyHandler(form.PickDate) } }));
            form.Fields.Add(form.CreateField(StringTable.Get(-598156736), (queryView.PendingAction == EditMode.Add) ? string.Empty : record.FieldGet(StringTable.Get(-598156736)),
                new ValidationHandler(ValidateNote), noteLabel, noteBox, new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, handler = new KeyHandler(ShowNoteLookup), trigger = noteLookupButton } }));
            form.Fields.Add(form.CreateField(StringTable.Get(-598156704), (queryView.PendingAction == EditMode.Add) ? string.Empty : record.FieldGet(StringTable.Get(-598156704)),
                new ValidationHandler(ValidateNoteTwo), noteLabel, noteTwoBox, new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, handler = new KeyHandler(ShowNoteTwoLookup), trigger = noteTwoLookupButton } }));
            form.Fields.Add(form.CreateField(StringTable.Get(-598164755), (queryView.PendingAction == EditMode.Add) ? string.Empty : record.FieldGet(StringTable.Get(-598164755)),
                new ValidationHandler(ValidateRoute), noteLabel, routeBox, new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, handler = new KeyHandler(ShowRouteSearch), trigger = routeLookupButton } }));
            // The zone field has no custom validator and is checked only by form.ValidateText. F1
            // opens a non-modal search window.
            form.Fields.Add(form.CreateField(StringTable.Get(-598156800), (queryView.PendingAction == EditMode.Add) ? string.Empty : record.FieldGet(StringTable.Get(-598156800)),
                new ValidationHandler(form.ValidateText), noteLabel, zoneBox, new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, handler = new KeyHandler(ShowZoneSearch), trigger = zoneLookupButton } }));
            form.Fields.Add(form.CreateField(StringTable.Get(-598180186), (queryView.PendingAction == EditMode.Add) ? string.Empty : record.FieldGet(StringTable.Get(-598180186)),
                new ValidationHandler(ValidatePageKey), detailLabel, pageKeyBox, new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, handler = new KeyHandler(ShowPageKeyLookup), trigger = pageKeyLookupButton } }));
            form.Fields.Add(form.CreateField(StringTable.Get(-598118229), (queryView.PendingAction == EditMode.Add) ? string.Empty : record.FieldGet(StringTable.Get(-598118229)),
                new ValidationHandler(ValidatePage), pageLabel, pageBox, new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, handler = new KeyHandler(ShowPageLookup), trigger = pageLookupButton } }));
            // Numeric row fields one to nineteen, in a fixed order. All use form.ValidateNumber,
            // and SaveRecord copies all of them through CopyRecordFields.
            form.Fields.Add(form.CreateField(StringTable.Get(-598118215), (queryView.PendingAction == EditMode.Add) ? 0.0 : record.FieldGetDouble(StringTable.Get(-598118215)),
                new ValidationHandler(form.ValidateNumber), rowOneLabel, rowOneBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598181710), (queryView.PendingAction == EditMode.Add) ? 0.0 : record.FieldGetDouble(StringTable.Get(-598181710)),
                new ValidationHandler(form.ValidateNumber), rowTwoLabel, rowTwoBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598182136), (queryView.PendingAction == EditMode.Add) ? 0.0 : record.FieldGetDouble(StringTable.Get(-598182136)),
                new ValidationHandler(form.ValidateNumber), rowThreeLabel, rowThreeBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598182138), (queryView.PendingAction == EditMode.Add) ? 0.0 : record.FieldGetDouble(StringTable.Get(-598182138)),
                new ValidationHandler(form.ValidateNumber), rowFourLabel, rowFourBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598182080), (queryView.PendingAction == EditMode.Add) ? 0.0 : record.FieldGetDouble(StringTable.Get(-598182080)),
                new ValidationHandler(form.ValidateNumber), rowFiveLabel, rowFiveBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598182050), (queryView.PendingAction == EditMode.Add) ? 0.0 : record.FieldGetDouble(StringTable.Get(-598182050)),
                new ValidationHandler(form.ValidateNumber), rowSixLabel, rowSixBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598182124), (queryView.PendingAction == EditMode.Add) ? 0.0 : record.FieldGetDouble(StringTable.Get(-598182124)),
                new ValidationHandler(form.ValidateNumber), rowSevenLabel, rowSevenBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598182110), (queryView.PendingAction == EditMode.Add) ? 0.0 : record.FieldGetDouble(StringTable.Get(-598182110)),
                new ValidationHandler(form.ValidateNumber), rowEightLabel, rowEightBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598182096), (queryView.PendingAction == EditMode.Add) ? 0.0 : record.FieldGetDouble(StringTable.Get(-598182096)),
                new ValidationHandler(form.ValidateNumber), rowNineLabel, rowNineBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598201273), (queryView.PendingAction == EditMode.Add) ? 0.0 : record.FieldGetDouble(StringTable.Get(-598201273)),
                new ValidationHandler(form.ValidateNumber), rowTenLabel, rowTenBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598181938), (queryView.PendingAction == EditMode.Add) ? 0.0 : record.FieldGetDouble(StringTable.Get(-598181938)),
                new ValidationHandler(form.ValidateNumber), rowElevenLabel, rowElevenBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598181924), (queryView.PendingAction == EditMode.Add) ? 0.0 : record.FieldGetDouble(StringTable.Get(-598181924)),
                new ValidationHandler(form.ValidateNumber), rowTwelveLabel, rowTwelveBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598182036), (queryView.PendingAction == EditMode.Add) ? 0.0 : record.FieldGetDouble(StringTable.Get(-598182036)),
                new ValidationHandler(form.ValidateNumber), rowThirteenLabel, rowThirteenBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598182022), (queryView.PendingAction == EditMode.Add) ? 0.0 : record.FieldGetDouble(StringTable.Get(-598182022)),
                new ValidationHandler(form.ValidateNumber), rowFourteenLabel, rowFourteenBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598181910), (queryView.PendingAction == EditMode.Add) ? 0.0 : record.FieldGetDouble(StringTable.Get(-598181910)),
                new ValidationHandler(form.ValidateNumber), rowFifteenLabel, rowFifteenBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598181896), (queryView.PendingAction == EditMode.Add) ? 0.0 : record.FieldGetDouble(StringTable.Get(-598181896)),
                new ValidationHandler(form.ValidateNumber), rowSixteenLabel, rowSixteenBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598181898), (queryView.PendingAction == EditMode.Add) ? 0.0 : record.FieldGetDouble(StringTable.Get(-598181898)),
                new ValidationHandler(form.ValidateNumber), rowSeventeenLabel, rowSeventeenBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598181998), (queryView.PendingAction == EditMode.Add) ? 0.0 : record.FieldGetDouble(StringTable.Get(-598181998)),
                new ValidationHandler(form.ValidateNumber), rowEighteenLabel, rowEighteenBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598182012), (queryView.PendingAction == EditMode.Add) ? 0.0 : record.FieldGetDouble(StringTable.Get(-598182012)),
                new ValidationHandler(form.ValidateNumber), rowNineteenLabel, rowNineteenBox));
            // Runs only after every field is in form.Fields, so the controller works on the
            // complete list.
            form.Initialize();
            // The record exists only outside Add mode, so it is freed only there. Nothing after
            // this point reads it.
            if(queryView.PendingAction != EditMode.Add) {
                record.FreeQuery();
            }
        }

        /// <summary>
        /// Opens a modal lookup that writes the chosen key and its description into keyBox and
        /// keyMessageBox. Like the other Show handlers, it returns true whether or not the user
        /// picked anything, so F1 handling never fails.
        /// </summary>
        private bool ShowKeyLookup() {
            LookupDialog dialog=new LookupDialog(StringTable.Get(-598095042), new List<DialogField> { 
            new DialogField {Field=StringTable.Get(-598192960), Target=keyBox }, 
            new DialogField {Field=StringTable.Get(-598180562), Target=keyMessageBox}}, 
            DialogMode.Lookup);
            dialog.Owner=this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Validates the key with a lookup (length 5, required). The name it finds goes into
        /// keyMessageBox even when validation fails. When the key is valid, combos are set from the
        /// key's source row, and only the text boxes that are still empty are filled, so values the
        /// user already typed are kept.
        /// </summary>
        private bool ValidateKey() {
            var parameters = new List<QueryParameter>() { new QueryParameter() { Name = StringTable.Get(-598192960),Value = string.Empty} };
            bool valid = lookup.ExecuteLookupValue(form,StringTable.Get(-598192244),form.GetFieldText(StringTable.Get(-598192244)),5,ValidationMode.Required,StringTable.Get(-598204694),
            parameters,StringTable.Get(-598180562),out string name);
            keyMessageBox.Text = name;
            if(valid) {
                // Source data for the key. When it is not found (Status false), nothing is filled,
                // but the query is still freed below.
                MyQuery source = reports.CreateByCodeQuery(keyBox.Text, null);
                if(source.Status) {
                    // FindItemIndex returns -1 when the value is not in the list. In WPF,
                    // SelectedIndex -1 clears the selection, so these combos may end up with
                    // nothing selected.
                    categoryCombo.SelectedIndex=helpers.FindItemIndex(source.FieldGet(StringTable.Get(-598118355)), categoryItems);
                    subcategoryCombo.SelectedIndex=helpers.FindItemIndex(source.FieldGet(StringTable.Get(-598127615)), subcategoryItems);
                    // The region value is built from two source columns joined together, the same
                    // way InitializeFields builds regionValue.
                    regionCombo.SelectedIndex=helpers.FindItemIndex(source.FieldGet(StringTable.Get(-598127557)) + source.FieldGet(StringTable.Get(-598127417)), regionItems);
                    // Status is normalised the same way as in InitializeFields. If it is not
                    // found, the combo falls back to its first item instead of having no
                    // selection.
                    int index = helpers.FindItemIndex(helpers.FormatFixed(helpers.ParseIntOrZero(source.FieldGet(StringTable.Get(-598127389))), 0), statusItems);
                    statusCombo.SelectedIndex = index != -1 ? index : 0;
                    if(pageKeyBox.Text == string.Empty) {
                        pageKeyBox.Text = source.FieldGet(StringTable.Get(-598118187));
                        // The description box is re-read through ReadQueryValue, using the value
                        // just copied into pageKeyBox.
                        pageNameBox.Text = reports.ReadQueryValue(StringTable.Get(-598086793), StringTable.Get(-598084930), source.FieldGet(StringTable.Get(-598118187)), StringTable.Get(-598085300), null);
                    }
                    if(pageBox.Text == string.Empty) {
                        pageBox.Text = source.FieldGet(StringTable.Get(-598127585));
                        // Page and page name are filled together. The page description comes from
                        // one fixed lookup source here, whatever subcategory is currently
                        // selected.
                        pageNameEditBox.Text = reports.ReadQueryValue(StringTable.Get(-598091321), StringTable.Get(-598091515), source.FieldGet(StringTable.Get(-598127585)), StringTable.Get(-598091501), null);
                    }
                    if(codeBox.Text == string.Empty) {
                        codeBox.Text = source.FieldGet(StringTable.Get(-598200428));
                        codeNameBox.Text = reports.ReadQueryValue(StringTable.Get(-598205875), StringTable.Get(-598205882), codeBox.Text, StringTable.Get(-598192843), null);
                    }
                    if(amountBox.Text == string.Empty) {
                        // The amount is copied from a numeric source column and formatted with
                        // zero decimals.
                        amountBox.Text = helpers.FormatFixed(source.FieldGetDouble(StringTable.Get(-598192743)), 0);
                    }
                    if(ownerBox.Text == string.Empty) {
                        ownerBox.Text = source.FieldGet(StringTable.Get(-598114962));
                        // Owner and contact names are copied straight from the source row rather
                        // than re-read through a lookup.
                        ownerNameBox.Text = source.FieldGet(StringTable.Get(-598131900));
                    }
                    if(contactBox.Text == string.Empty) {
                        contactBox.Text = source.FieldGet(StringTable.Get(-598201656));
                        contactNameBox.Text = source.FieldGet(StringTable.Get(-598181636));
                    }
                    if(noteBox.Text == string.Empty) {
                        noteBox.Text = source.FieldGet(StringTable.Get(-598114948));
                    }
                    if(noteTwoBox.Text == string.Empty) {
                        noteTwoBox.Text = source.FieldGet(StringTable.Get(-598118918));
                    }
                    if(routeBox.Text == string.Empty) {
                        routeBox.Text = source.FieldGet(StringTable.Get(-598115062));
                    }
                    if(zoneBox.Text == string.Empty) {
                        zoneBox.Text = source.FieldGet(StringTable.Get(-598115048));
                    }
                    if(postalBox.Text == string.Empty) {
                        postalBox.Text = source.FieldGet(StringTable.Get(-598118369));
                        // The postal description is looked up using the postal code just written
                        // into postalBox.
                        postalNameBox.Text = reports.ReadQueryValue(StringTable.Get(-598086689), StringTable.Get(-598191936), postalBox.Text, StringTable.Get(-598191892), null);
                    }
                }
                // Freed whether or not the source row was found, but only inside the valid branch,
                // because the query is created only there.
                source.FreeQuery();
            }
            return valid;
        }

        /// <summary>
        /// Opens a modal lookup that writes the chosen year and its description into yearBox and
        /// yearMessageBox.
        /// </summary>
        private bool ShowYearLookup() {
            LookupDialog dialog=new LookupDialog(StringTable.Get(-598187538), new List<DialogField> { 
            new DialogField {Field=StringTable.Get(-598187528), Target=yearBox }, 
            new DialogField {Field=StringTable.Get(-598187530), Target=yearMessageBox}}, 
            DialogMode.Lookup);
            dialog.Owner=this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Validates the year (length 2, required). It then rejects the entry if a row with the
        /// same key, name, year and type already exists. When no such row exists, it fills empty
        /// start and end dates from the entered values.
        /// </summary>
        private bool ValidateYear() {
            var parameters = new List<QueryParameter>() { new QueryParameter() { Name = StringTable.Get(-598187528), Value = string.Empty } };
            bool valid = lookup.ExecuteLookupValue(form, StringTable.Get(-598193138), form.GetFieldText(StringTable.Get(-598193138)), 2, ValidationMode.Required, StringTable.Get(-598187644),
            parameters, StringTable.Get(-598187530), out string name);
            yearMessageBox.Text = name;
            if(valid) {
                MyQuery existing = reports.BuildFourFieldSearch(keyBox.Text, nameBox.Text, yearBox.Text, (string)typeCombo.SelectedValue);
                // A Status of true means the four-key combination is already taken. The else
                // branch shows a message and turns the result to false.
                if(!existing.Status) {
                    // Two fixed year values are skipped, so the dates are not derived for them.
                    if(yearBox.Text != StringTable.Get(-598193129) && yearBox.Text != StringTable.Get(-598193124)) {
                        // The start date is the first day of a month, taking nameBox as the year
                        // and yearBox as the month. A month outside 1 to 12, or a year of 0, makes
                        // the DateTime constructor throw ArgumentOutOfRangeException.
                        DateTime start = new DateTime(helpers.ParseIntOrZero(nameBox.Text), helpers.ParseIntOrZero(yearBox.Text), 1);
                        if(startDateBox.Text == string.Empty) {
                            startDateBox.Text = helpers.FormatDate(start);
                        }
                        if(endDateBox.Text == string.Empty) {
                            // The end date is the last day of the same month. For example, month 2
                            // of a leap year gives day 29, and month 4 gives day 30.
                            DateTime end = new DateTime(start.Year, start.Month, DateTime.DaysInMonth(start.Year, start.Month));
                            endDateBox.Text = helpers.FormatDate(end);
                        }
                    }
                }
                else {
                    infoControl.statusLabel.Text = strings.Localize(StringTable.Get(-598102716));
                    valid = false;
                }
                // Freed on both paths, once the duplicate check is done.
                existing.FreeQuery();
            }
            return valid;
        }

        /// <summary>
        /// Opens a modal lookup that writes the chosen code and its description into codeBox and
        /// codeNameBox.
        /// </summary>
        private bool ShowCodeLookup() {
            LookupDialog dialog=new LookupDialog(StringTable.Get(-598095158), new List<DialogField> { 
            new DialogField {Field=StringTable.Get(-598205882), Target=codeBox }, 
            new DialogField {Field=StringTable.Get(-598192843), Target=codeNameBox}}, 
            DialogMode.Lookup);
            dialog.Owner=this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Validates the code (length 2, required) and shows its description. On success, it
        /// pre-fills rate, total and the third row from a rates query. This happens only when
        /// rateBox or ownerBox is empty.
        /// </summary>
        private bool ValidateCode() {
            var parameters = new List<QueryParameter>() { new QueryParameter() { Name = StringTable.Get(-598205882), Value = string.Empty } };
            bool valid = lookup.ExecuteLookupValue(form, StringTable.Get(-598115198), form.GetFieldText(StringTable.Get(-598115198)), 2, ValidationMode.Required, StringTable.Get(-598205875),
            parameters, StringTable.Get(-598192843), out string name);
            codeNameBox.Text = name;
            if(valid) {
                if(rateBox.Text == string.Empty || ownerBox.Text == string.Empty) {
                    // The rates row is found by the name and year currently in their boxes.
                    MyQuery rates = reports.BuildQueryA(nameBox.Text, yearBox.Text, null);
                    if(rates.Status) {
                        if(rateBox.Text == string.Empty && codeBox.Text != string.Empty) {
                            // Each target is filled only while it is empty. Rate and total also
                            // require a non-empty code.
                            rateBox.Text = rates.FieldGet(StringTable.Get(-598181750));
                        }
                        if(totalBox.Text == string.Empty && codeBox.Text != string.Empty) {
                            MyQuery source = reports.CreateByCodeQuery(keyBox.Text, null);
                            if(source.Status) {
                                // Total is the rate multiplied by a numeric column of the key's
                                // source row, formatted with zero decimals. For example, rate 3
                                // and source value 40 give 120.
                                totalBox.Text = helpers.FormatFixed(rates.FieldGetDouble(StringTable.Get(-598181750)) * source.FieldGetDouble(StringTable.Get(-598200968)), 0);
                            }
                            // This inner source query is freed even when no row was found.
                            source.FreeQuery();
                        }
                        if(rowThreeBox.Text == string.Empty) {
                            // The third row value comes from a separate rates column and needs no
                            // code check.
                            rowThreeBox.Text = helpers.FormatFixed(rates.FieldGetDouble(StringTable.Get(-598115358)), 0);
                        }
                    }
                    rates.FreeQuery();
                }
            }
            return valid;
        }

        /// <summary>
        /// Opens a modal lookup that writes the chosen owner and owner name into ownerBox and
        /// ownerNameBox.
        /// </summary>
        private bool ShowOwnerLookup() {
            LookupDialog dialog=new LookupDialog(StringTable.Get(-598095314), new List<DialogField> { 
            new DialogField {Field=StringTable.Get(-598170128), Target=ownerBox }, 
            new DialogField {Field=StringTable.Get(-598131900), Target=ownerNameBox}}, 
            DialogMode.Lookup);
            dialog.Owner=this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Validates the owner (length 2, required) and always copies the description it finds into
        /// ownerNameBox.
        /// </summary>
        private bool ValidateOwner() {
            var parameters = new List<QueryParameter>() { new QueryParameter() { Name = StringTable.Get(-598170128), Value = string.Empty } };
            bool valid = lookup.ExecuteLookupValue(form, StringTable.Get(-598170226), form.GetFieldText(StringTable.Get(-598170226)), 2, ValidationMode.Required, StringTable.Get(-598170137),
            parameters, StringTable.Get(-598131900), out string name);
            ownerNameBox.Text = name;
            return valid;
        }

        /// <summary>
        /// Opens a modal lookup that writes the chosen contact and contact name into contactBox and
        /// contactNameBox.
        /// </summary>
        private bool ShowContactLookup() {
            LookupDialog dialog=new LookupDialog(StringTable.Get(-598095164), new List<DialogField> { 
            new DialogField {Field=StringTable.Get(-598193821), Target=contactBox }, 
            new DialogField {Field=StringTable.Get(-598181636), Target=contactNameBox}}, 
            DialogMode.Lookup);
            dialog.Owner=this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Validates the contact (length 2, required) and always copies the description it finds
        /// into contactNameBox.
        /// </summary>
        private bool ValidateContact() {
            var parameters = new List<QueryParameter>() { new QueryParameter() { Name = StringTable.Get(-598193821), Value = string.Empty } };
            bool valid = lookup.ExecuteLookupValue(form, StringTable.Get(-598180211), form.GetFieldText(StringTable.Get(-598180211)), 2, ValidationMode.Required, StringTable.Get(-598193834),
            parameters, StringTable.Get(-598181636), out string name);
            contactNameBox.Text = name;
            return valid;
        }

        /// <summary>
        /// Opens a modal lookup that writes the chosen postal code and its name into postalBox and
        /// postalNameBox.
        /// </summary>
        private bool ShowPostalLookup() {
            LookupDialog dialog=new LookupDialog(StringTable.Get(-598095138), new List<DialogField> { 
            new DialogField {Field=StringTable.Get(-598191936), Target=postalBox }, 
            new DialogField {Field=StringTable.Get(-598191892), Target=postalNameBox}}, 
            DialogMode.Lookup);
            dialog.Owner=this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Postal is optional in practice. When the parsed value is zero, the lookup is skipped,
        /// the name is cleared and the field passes. Any non-zero value must pass a required lookup
        /// of length 4.
        /// </summary>
        private bool ValidatePostal() {
            bool flag;
            if(helpers.ParseIntOrZero(postalBox.Text) != 0) {
                var parameters = new List<QueryParameter>() { new QueryParameter() { Name = StringTable.Get(-598191936), Value = string.Empty } };
                flag = lookup.ExecuteLookupValue(form, StringTable.Get(-598192007), form.GetFieldText(StringTable.Get(-598192007)), 4, ValidationMode.Required, StringTable.Get(-598086689),
                parameters, StringTable.Get(-598191892), out string name);
                postalNameBox.Text = name;
            }
            else {
                postalNameBox.Text = string.Empty;
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Opens a modal single-column lookup that writes straight into noteBox.
        /// </summary>
        private bool ShowNoteLookup() {
            LookupDialog dialog=new LookupDialog(StringTable.Get(-598094942), new List<string>() { StringTable.Get(-598094916) }, noteBox, 
            DialogMode.Lookup);
            dialog.Owner=this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// The note lookup runs in Free mode (length 2). Its returned description is discarded, and
        /// only the pass or fail result is used.
        /// </summary>
        private bool ValidateNote() {
            var parameters = new List<QueryParameter>() { new QueryParameter() { Name = StringTable.Get(-598094916), Value = string.Empty } };
            return lookup.ExecuteLookupValue(form, StringTable.Get(-598156736), form.GetFieldText(StringTable.Get(-598156736)), 2, ValidationMode.Free, StringTable.Get(-598095286),
            parameters, StringTable.Get(-598095289), out string name);
        }

        /// <summary>
        /// Opens a modal single-column lookup that writes straight into noteTwoBox.
        /// </summary>
        private bool ShowNoteTwoLookup() {
            LookupDialog dialog=new LookupDialog(StringTable.Get(-598095275), new List<string>() { StringTable.Get(-598095249) }, noteTwoBox, 
            DialogMode.Lookup);
            dialog.Owner=this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Same as ValidateNote, but with length 3 and its own lookup source. The description is
        /// again discarded.
        /// </summary>
        private bool ValidateNoteTwo() {
            var parameters = new List<QueryParameter>() { new QueryParameter() { Name = StringTable.Get(-598095249), Value = string.Empty } };
            return lookup.ExecuteLookupValue(form, StringTable.Get(-598156704), form.GetFieldText(StringTable.Get(-598156704)), 3, ValidationMode.Free, StringTable.Get(-598095235),
            parameters, StringTable.Get(-598135411), out string name);
        }

        /// <summary>
        /// Opens a search window with Show, not ShowDialog, so it is non-modal and the handler
        /// returns immediately without waiting for a choice.
        /// </summary>
        private bool ShowRouteSearch() {
            var dialog=new SearchWindow(StringTable.Get(-598082461), false);
            dialog.Owner=this;
            dialog.Show();
            return true;
        }

        /// <summary>
        /// The route must be exactly six characters long. An empty box also fails and shows the
        /// localized message.
        /// </summary>
        private bool ValidateRoute() {
            if(routeBox.Text.Length != 6) {
                infoControl.statusLabel.Text=strings.Localize(StringTable.Get(-598095242));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the same non-modal search window as ShowRouteSearch.
        /// </summary>
        private bool ShowZoneSearch() {
            var dialog=new SearchWindow(StringTable.Get(-598082461), false);
            dialog.Owner=this;
            dialog.Show();
            return true;
        }

        /// <summary>
        /// Opens a modal lookup that writes the chosen page key and its name into pageKeyBox and
        /// pageNameBox.
        /// </summary>
        private bool ShowPageKeyLookup() {
            LookupDialog dialog=new LookupDialog(StringTable.Get(-598085286), new List<DialogField> { 
            new DialogField {Field=StringTable.Get(-598084930), Target=pageKeyBox }, 
            new DialogField {Field=StringTable.Get(-598085300), Target=pageNameBox}}, 
            DialogMode.Lookup);
            dialog.Owner=this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Validates the page key with the Optional mode and a length of 8, and copies the
        /// description into pageNameBox.
        /// </summary>
        private bool ValidatePageKey() {
            var parameters = new List<QueryParameter>() { new QueryParameter() { Name = StringTable.Get(-598084930), Value = string.Empty } };
            bool valid = lookup.ExecuteLookupValue(form, StringTable.Get(-598180186), form.GetFieldText(StringTable.Get(-598180186)), 8, ValidationMode.Optional, StringTable.Get(-598086793),
            parameters, StringTable.Get(-598085300), out string name);
            pageNameBox.Text = name;
            return valid;
        }

        /// <summary>
        /// Which dialog opens depends on the selected subcategory. The first two recognised values
        /// use different dialog titles but fill the same columns. The third uses another column
        /// pair. Any other value, or no selection, opens nothing.
        /// </summary>
        private bool ShowPageLookup() {
            var item = (LookupItem)subcategoryCombo.SelectedItem;
            if(item != null) {
                if(item.Item == StringTable.Get(-598183884)) {
                    var dialog=new LookupDialog(StringTable.Get(-598091487), new List<DialogField> { 
                    new DialogField {Field=StringTable.Get(-598091515), Target=pageBox }, 
                    new DialogField {Field=StringTable.Get(-598091501), Target=pageNameEditBox}}, 
                    DialogMode.Lookup);
                    dialog.Owner=this;
                    dialog.ShowDialog();
                }
                else if(item.Item == StringTable.Get(-598183876)) {
                    var dialog=new LookupDialog(StringTable.Get(-598091509), new List<DialogField> { 
                    new DialogField {Field=StringTable.Get(-598091515), Target=pageBox }, 
                    new DialogField {Field=StringTable.Get(-598091501), Target=pageNameEditBox}}, 
                    DialogMode.Lookup);
                    dialog.Owner=this;
                    dialog.ShowDialog();
                }
                else if(item.Item == StringTable.Get(-598194948)) {
                    var dialog=new LookupDialog(StringTable.Get(-598088519), new List<DialogField> { 
                    new DialogField {Field=StringTable.Get(-598091461), Target=pageBox }, 
                    new DialogField {Field=StringTable.Get(-598091319), Target=pageNameEditBox}}, 
                    DialogMode.Lookup);
                    dialog.Owner=this;
                    dialog.ShowDialog();
                }
            }
            return true;
        }

        /// <summary>
        /// Mirrors ShowPageLookup. The first two subcategories validate against one lookup source,
        /// and the third against another. Any other subcategory, or none, makes the page pass
        /// automatically, clears its name and resets pageBox to a fixed value.
        /// </summary>
        private bool ValidatePage() {
            bool valid;
            var item = (LookupItem)subcategoryCombo.SelectedItem;
            if(item != null) {
                if(item.Item == StringTable.Get(-598183884) || item.Item == StringTable.Get(-598183876)) {
                    var parameters = new List<QueryParameter>() { new QueryParameter() { Name = StringTable.Get(-598091515), Value = string.Empty } };
                    valid = lookup.ExecuteLookupValue(form, StringTable.Get(-598118229), form.GetFieldText(StringTable.Get(-598118229)), 3, ValidationMode.Required, StringTable.Get(-598091321),
                    parameters, StringTable.Get(-598091501), out string name);
                    pageNameEditBox.Text = name;
                }
                else if(item.Item == StringTable.Get(-598194948)) {
                    var parameters = new List<QueryParameter>() { new QueryParameter() { Name = StringTable.Get(-598091461), Value = string.Empty } };
                    valid = lookup.ExecuteLookupValue(form, StringTable.Get(-598118229), form.GetFieldText(StringTable.Get(-598118229)), 3, ValidationMode.Required, StringTable.Get(-598091312),
                    parameters, StringTable.Get(-598091319), out string name);
                    pageNameEditBox.Text = name;
                }
                else {
                    valid = true;
                    pageNameEditBox.Text = string.Empty;
                    pageBox.Text = StringTable.Get(-598195545);
                }
            }
            else {
                valid = true;
                pageNameEditBox.Text = string.Empty;
                pageBox.Text = StringTable.Get(-598195545);
            }
            return valid;
        }

        /// <summary>
        /// Writes the record in one transaction. Add inserts the row, Edit updates it by the four
        /// key parameters, and any other mode runs TryExecuteScripts. The transaction is committed
        /// only when the result count is not negative, and both queries are freed on every path.
        /// </summary>
        private bool SaveRecord() {
            var where = StringTable.Get(-598117199);
            // Key parameters built from the current boxes and type combo. They serve as the WHERE
            // parameters for Update and are also handed to AddQuery.
            var keys = new List<QueryParameter>() {
                new QueryParameter() { Name = StringTable.Get(-598192244), Value = keyBox.Text },
                new QueryParameter() { Name = StringTable.Get(-598192216), Value = nameBox.Text },
                new QueryParameter() { Name = StringTable.Get(-598193138), Value = yearBox.Text },
                new QueryParameter() { Name = StringTable.Get(-598192218), Value = (string)typeCombo.SelectedValue }
            };
            MyQuery query = connection.AddQuery(StringTable.Get(-598102697) + where, keys, true);
            // The transaction is opened before the source row is read, so the source query runs
            // inside it.
            DbTransaction transaction = connection.BeginTransaction();
            MyQuery source = reports.CreateByNameQuery(keyBox.Text, transaction);
            // Clears any field information on the query before the FieldPut calls, so only the
            // fields written below are sent.
            query.ClearFieldsInfo();
            // Key columns, plus one column copied from the source row, are written only in Add
            // mode. In Edit mode the keys identify the row through the WHERE clause instead.
            if(form.Mode == EditMode.Add) {
                query.FieldPut(StringTable.Get(-598192244), keyBox.Text);
                query.FieldPut(StringTable.Get(-598192216), nameBox.Text);
                query.FieldPut(StringTable.Get(-598193138), yearBox.Text);
                query.FieldPut(StringTable.Get(-598192218), (string)typeCombo.SelectedValue);
                query.FieldPut(StringTable.Get(-598180498), source.FieldGet(StringTable.Get(-598179615)));
            }
            // Copies every registered form field into the query. Combo-backed and checkbox values
            // are added separately below, because they are not form fields.
            reports.CopyRecordFields(form, query);
            query.FieldPut(StringTable.Get(-598118243), (string)subcategoryCombo.SelectedValue);
            query.FieldPut(StringTable.Get(-598209731), (string)categoryCombo.SelectedValue);
            query.FieldPut(StringTable.Get(-598115184), helpers.CheckBoxToFlag(isActiveBox));
            if(regionCombo.SelectedValue != null) {
                // Splits the region combo value into its first and second characters, reversing
                // the join made when the value was read. A value shorter than two characters would
                // make Substring throw.
                query.FieldPut(StringTable.Get(-598127571), ((string)regionCombo.SelectedValue).Substring(0, 1));
                query.FieldPut(StringTable.Get(-598127415), ((string)regionCombo.SelectedValue).Substring(1, 1));
            }
            else {
                // When no region is selected, both parts are set to the same fixed value.
                query.FieldPut(StringTable.Get(-598127571), StringTable.Get(-598183900));
                query.FieldPut(StringTable.Get(-598127415), StringTable.Get(-598183900));
            }
            query.FieldPut(StringTable.Get(-598127403), (string)statusCombo.SelectedValue);
            // For one fixed type, this column always comes from the source row. For other types, a
            // pair query on key and type is tried first, and the source row is used when the pair
            // query finds nothing.
            if((string)typeCombo.SelectedValue == StringTable.Get(-598183900)) {
                query.FieldPut(StringTable.Get(-598126653), source.FieldGet(StringTable.Get(-598156453)));
            }
            else {
                MyQuery codes = reports.BuildPairQueryOptional(keyBox.Text, (string)typeCombo.SelectedValue, transaction);
                if(codes.Status){
                    query.FieldPut(StringTable.Get(-598126653), codes.FieldGet(StringTable.Get(-598127527)));
                }
                else {
                    query.FieldPut(StringTable.Get(-598126653), source.FieldGet(StringTable.Get(-598156453)));
                }
                codes.FreeQuery();
            }
            // Count of affected rows. For the script path, success maps to 1 and failure to -1, so
            // zero counts as success and only a negative value rolls back.
            int n;
            if(form.Mode == EditMode.Add) {
                n=query.Insert(form.TableName, transaction);
            }
            else if(form.Mode == EditMode.Edit) {
                n=query.Update(form.TableName, where, keys, transaction);
            }
            else {
                // The nullable IsChecked is compared with true, so an indeterminate (null) state
                // is passed as false.
                n=reports.TryExecuteScripts(transaction, 
                keyBox.Text, nameBox.Text, 
                yearBox.Text, (string)typeCombo.SelectedValue, (Nullable<bool>)isActiveCheck.IsChecked==true) ? 1:-1;
            }
            if(n >= 0) {
                // NeedsRefresh takes the commit result. The grid is reloaded only if the commit
                // succeeded and the parent selection still matches parentKey, the value captured
                // when the window opened.
                view.NeedsRefresh=connection.Commit(transaction);
                if(view.NeedsRefresh && parentKey == view.ParentView.GetSelectedValue(StringTable.Get(-598187528))) {
                    view.RefreshGrid();
                }
            }
            else {
                // Rolls back the transaction when the count is negative, so nothing from this save
                // is kept.
                connection.Rollback(transaction);
            }
            // Both queries are freed after commit or rollback. The result tells the controller
            // whether the save succeeded.
            query.FreeQuery();
            source.FreeQuery();
            return n >= 0;
        }

        /// <summary>
        /// Load handler. It builds and binds the five combo lists. In Edit and Delete mode it
        /// selects the values cached by InitializeFields, reads each description box and locks the
        /// key editors. In Add mode it selects fixed defaults.
        /// </summary>
        private bool LoadRecord() {
            typeItems = reports.BuildChoiceOptions(false);
            categoryItems = reports.BuildFourteenOptions();
            subcategoryItems = reports.LoadFilteredItems(StringTable.Get(-598091554), StringTable.Get(-598091541), string.Empty, new List<QueryParameter>(),
            new string[] { StringTable.Get(-598091541), StringTable.Get(-598091527) }, false);
            regionItems = reports.ReadConcatenatedItems();
            statusItems = reports.GetStatusOptions();
            typeCombo.ItemsSource = typeItems;
            categoryCombo.ItemsSource = categoryItems;
            subcategoryCombo.ItemsSource = subcategoryItems;
            regionCombo.ItemsSource = regionItems;
            statusCombo.ItemsSource = statusItems;
            // The cached values are used only here. In Add mode they are null and are never read.
            if(form.Mode == EditMode.Edit || form.Mode == EditMode.Delete) {
                typeCombo.SelectedIndex=helpers.FindItemIndex(typeValue, typeItems);
                categoryCombo.SelectedIndex=helpers.FindItemIndex(categoryValue, categoryItems);
                subcategoryCombo.SelectedIndex=helpers.FindItemIndex(subcategoryValue, subcategoryItems);
                regionCombo.SelectedIndex=helpers.FindItemIndex(regionValue, regionItems);
                statusCombo.SelectedIndex=helpers.FindItemIndex(statusValue, statusItems);
                keyMessageBox.Text=reports.ReadQueryValue(StringTable.Get(-598204694), StringTable.Get(-598192960), keyBox.Text, StringTable.Get(-598180562), null);
                yearMessageBox.Text=reports.ReadQueryValue(StringTable.Get(-598187644), StringTable.Get(-598187528), yearBox.Text, StringTable.Get(-598187530), null);
                codeNameBox.Text=reports.ReadQueryValue(StringTable.Get(-598205875), StringTable.Get(-598205882), codeBox.Text, StringTable.Get(-598192843), null);
                ownerNameBox.Text=reports.ReadQueryValue(StringTable.Get(-598170137), StringTable.Get(-598170128), ownerBox.Text, StringTable.Get(-598131900), null);
                contactNameBox.Text=reports.ReadQueryValue(StringTable.Get(-598193834), StringTable.Get(-598193821), contactBox.Text, StringTable.Get(-598181636), null);
                postalNameBox.Text=reports.ReadQueryValue(StringTable.Get(-598086689), StringTable.Get(-598191936), postalBox.Text, StringTable.Get(-598191892), null);
                pageNameBox.Text=reports.ReadQueryValue(StringTable.Get(-598086793), StringTable.Get(-598084930), pageKeyBox.Text, StringTable.Get(-598085300), null);
                // The page description source depends on the stored subcategory. The first two
                // values share one source, and every other value, including the third page
                // subcategory, uses the other.
                if((subcategoryValue == StringTable.Get(-598183884)) || (subcategoryValue == StringTable.Get(-598183876))) {
                    pageNameEditBox.Text=reports.ReadQueryValue(StringTable.Get(-598091321), StringTable.Get(-598091515), pageBox.Text, StringTable.Get(-598091501), null);
                }
                else {
                    pageNameEditBox.Text=reports.ReadQueryValue(StringTable.Get(-598091312), StringTable.Get(-598091461), pageBox.Text, StringTable.Get(-598091319), null);
                }
                // Key, name, year and type identify the row for SaveRecord's WHERE clause, so they
                // are locked in Edit and Delete mode. FieldIndex finds each field by its column
                // name.
                form.Fields[form.FieldIndex(StringTable.Get(-598192244))].Editor.IsEnabled = false;
                form.Fields[form.FieldIndex(StringTable.Get(-598192216))].Editor.IsEnabled = false;
                form.Fields[form.FieldIndex(StringTable.Get(-598193138))].Editor.IsEnabled = false;
                keyLookupButton.IsEnabled = false;
                yearLookupButton.IsEnabled = false;
                typeCombo.IsEnabled = false;
                // In Delete mode every combo, checkbox and lookup button is disabled as well,
                // leaving only isActiveCheck and the save button usable.
                if(form.Mode == EditMode.Delete) {
                    categoryCombo.IsEnabled = false;
                    subcategoryCombo.IsEnabled = false;
                    regionCombo.IsEnabled = false;
                    statusCombo.IsEnabled = false;
                    isActiveBox.IsEnabled = false;
                    codeLookupButton.IsEnabled = false;
                    ownerLookupButton.IsEnabled = false;
                    contactLookupButton.IsEnabled = false;
                    noteTwoLookupButton.IsEnabled = false;
                    noteLookupButton.IsEnabled = false;
                    routeLookupButton.IsEnabled = false;
                    zoneLookupButton.IsEnabled = false;
                    postalLookupButton.IsEnabled = false;
                    pageLookupButton.IsEnabled = false;
                    pageKeyLookupButton.IsEnabled = false;
                    // Disables every registered editor in one pass, including ones already
                    // disabled above.
                    foreach(var field in form.Fields) {
                        field.Editor.IsEnabled=false;
                    }
                }
            }
            else {
                // Add-mode defaults. Each combo selects a fixed value, and a value missing from
                // its list leaves that combo with nothing selected (index -1).
                typeCombo.SelectedIndex=helpers.FindItemIndex(StringTable.Get(-598183900), typeItems);
                categoryCombo.SelectedIndex=helpers.FindItemIndex(StringTable.Get(-598144232), categoryItems);
                subcategoryCombo.SelectedIndex=helpers.FindItemIndex(StringTable.Get(-598183900), subcategoryItems);
                regionCombo.SelectedIndex=helpers.FindItemIndex(StringTable.Get(-598193807), regionItems);
                statusCombo.SelectedIndex=helpers.FindItemIndex(StringTable.Get(-598129756), statusItems);
            }
            // Always reports success. The lookup calls above return values or indexes and never
            // stop the load.
            return true;
        }
    }
}
