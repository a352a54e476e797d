/*
 * A window for adding, editing or deleting one record chosen in a QueryView grid. The constructor
 * builds a FormController with fourteen input fields, each filled from the grid selection, from a
 * per-record side table, or left blank in add mode. LoadData and SaveRecord are handed to the
 * controller as its load and save callbacks. LoadData fills the table list and enables or disables
 * controls according to the mode. The list-box handlers let the user build SelectedFields from the
 * items of the section tied to the chosen table. SaveRecord writes everything inside one
 * transaction, commits only when every step returns a non-negative result, rolls back otherwise,
 * and then refreshes the grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;
namespace App.Records
{
    public sealed partial class RecordEditWindow19 : BaseWindow
    {
        /// <summary>
        /// The grid that opened the window; its selected row supplies values for edit and delete,
        /// and it is flagged and refreshed after a commit.
        /// </summary>
        private QueryView view;
        private FormController form;
        /// <summary>
        /// Filled by LoadData. TablesBox is bound to this list, so a TablesBox index is used
        /// directly as an index into it by SaveRecord and TablesBox_SelectionChanged.
        /// </summary>
        public List<DatabaseTable> Tables;
        /// <summary>
        /// Set whenever a table is selected, and may be null when the table has no section; the
        /// AvailableBox handlers check it before indexing its items.
        /// </summary>
        private ReportSection section;
        /// <summary>
        /// Taken from the shared value store and cast to MyConnect; every query, transaction,
        /// commit and rollback in this window goes through it.
        /// </summary>
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue("sql");
        private LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));
        private readonly DataLookup lookup = new DataLookup();
        /// <summary>
        /// Fields the user picked from AvailableBox, bound to SelectedBox; in add mode each one
        /// becomes an inserted row, and its position in this list decides its order value.
        /// </summary>
        public FieldList SelectedFields = new FieldList();
        public RecordEditWindow19(QueryView b)
        {
            // Must run before SetupFields, which passes the named input controls to CreateField.
            InitializeComponent();
            view = b;
            SetupFields(b);
        }
        private void SetupFields(QueryView source)
        {
            string name;
            string extra1;
            string extra2;
            string extra3;
            string extra4;
            // Holds three titles indexed by the integer value of PendingAction at the Title
            // assignment, so that value has to be 0, 1 or 2 or indexing throws.
            string[] modeNames = new string[3]
            {
    strings.Localize(""),
    strings.Localize(""),
    strings.Localize("")
            };
            // In add mode every prefilled value starts blank, so no grid or side-table reads
            // happen.
            if (source.PendingAction == EditMode.Add)
            {
                name = string.Empty;
                extra1 = string.Empty;
                extra2 = string.Empty;
                extra3 = string.Empty;
                extra4 = string.Empty;
            }
            else
            {
                // For edit and delete, the selected record's name keys four side-table lookups;
                // when a lookup finds no row, GetExtraValue returns an empty string and the value
                // falls back to a grid column. For example, if no stored row exists for the first
                // extra key, extra1 comes from the grid selection instead.
                name = source.GetSelectedValue("");
                extra1 = GetExtraValue(name, "");
                if (extra1 == string.Empty)
                {
                    extra1 = source.GetSelectedValue("");
                }
                extra2 = GetExtraValue(name, "");
                if (extra2 == string.Empty)
                {
                    extra2 = source.GetSelectedValue("");
                }
                extra3 = GetExtraValue(name, "");
                if (extra3 == string.Empty)
                {
                    extra3 = source.GetSelectedValue("");
                }
                extra4 = GetExtraValue(name, "");
                if (extra4 == string.Empty)
                {
                    extra4 = source.GetSelectedValue("");
                }
            }
            Title = source.GetTitle() + "" + modeNames[(int)source.PendingAction];
            // Mode is copied from PendingAction, and LoadData, ValidateName and SaveRecord all
            // branch on form.Mode rather than on the view.
            form = new FormController
            {
                TableName = "",
                Window = this,
                OnLoad = LoadData,
                Mode = source.PendingAction,
                OnSave = SaveRecord,
                StatusPanel = StatusPanel,
                SaveButton = SaveButton
            };
            // The first six and the last four fields take a blank in add mode or a grid value
            // otherwise, while fields seven to ten take the side-table values resolved above.
            form.Fields.Add(form.CreateField("", source.PendingAction == EditMode.Add ? string.Empty : source.GetSelectedValue(""), form.ValidateField, InputLabel1, InputBox1));
            form.Fields.Add(form.CreateField("", source.PendingAction == EditMode.Add ? string.Empty : source.GetSelectedValue(""), form.ValidateField, InputLabel2, InputBox2));
            form.Fields.Add(form.CreateField("", source.PendingAction == EditMode.Add ? string.Empty : source.GetSelectedValue(""), form.ValidateField, InputLabel3, InputBox3));
            form.Fields.Add(form.CreateField("", source.PendingAction == EditMode.Add ? string.Empty : source.GetSelectedValue(""), form.ValidateField, InputLabel4, InputBox4));
            form.Fields.Add(form.CreateField("", source.PendingAction == EditMode.Add ? string.Empty : source.GetSelectedValue(""), form.ValidateField, InputLabel5, InputBox5));
            form.Fields.Add(form.CreateField("", source.PendingAction == EditMode.Add ? string.Empty : source.GetSelectedValue(""), form.ValidateField, InputLabel6, InputBox6));
            form.Fields.Add(form.CreateField("", extra1, form.ValidateField, InputLabel7, InputBox7));
            form.Fields.Add(form.CreateField("", extra2, form.ValidateField, InputLabel8, InputBox8));
            form.Fields.Add(form.CreateField("", extra3, form.ValidateField, InputLabel9, InputBox9));
            form.Fields.Add(form.CreateField("", extra4, form.ValidateField, InputLabel10, InputBox10));
            form.Fields.Add(form.CreateField("", source.PendingAction == EditMode.Add ? string.Empty : source.GetSelectedValue(""), form.ValidateField, InputLabel11, InputBox11));
            form.Fields.Add(form.CreateField("", source.PendingAction == EditMode.Add ? string.Empty : source.GetSelectedValue(""), form.ValidateField, InputLabel12, InputBox12));
            form.Fields.Add(form.CreateField("", source.PendingAction == EditMode.Add ? string.Empty : source.GetSelectedValue(""), form.ValidateField, InputLabel13, InputBox13));
            // The name field is the only one with its own validator and an F1 binding to
            // OnNameHelp.
            form.Fields.Add(form.CreateField("", source.PendingAction == EditMode.Add ? string.Empty : source.GetSelectedValue(""), ValidateName, NameLabel, NameBox, new List<ShortcutBinding2>
            {
    new ShortcutBinding2
    {
        key = Key.F1,
        handler = OnNameHelp
    }
            }));
            // Runs after all fourteen fields are registered, so the controller sees the full field
            // list.
            form.Initialize();
        }
        /// <summary>
        /// Returns true only when the last step's result is non-negative. result starts at -1, so a
        /// mode other than add, edit or delete reports failure without touching the database.
        /// </summary>
        private bool SaveRecord()
        {
            int result = -1;
            string order;
            if (form.Mode == EditMode.Add)
            {
                MyQuery recordQuery = connection.AddQuery("", new List<QueryParameter>(), true);
                MyQuery fieldQuery = connection.AddQuery("", new List<QueryParameter>(), true);
                MyQuery extraQuery = connection.AddQuery("", new List<QueryParameter>(), true);
                recordQuery.ClearFieldsInfo();
                recordQuery.FieldPut("", NameBox.Text);
                recordQuery.FieldPut("", InputBox6.Text, true);
                // The table column is written only when a table is selected; with no selection it
                // is left out of the insert.
                if (TablesBox.SelectedIndex >= 0)
                {
                    recordQuery.FieldPut("", Tables[TablesBox.SelectedIndex].Table);
                }
                recordQuery.FieldPut("", InputBox3.Text, true);
                recordQuery.FieldPut("", InputBox5.Text, true);
                recordQuery.FieldPut("", InputBox2.Text, true);
                recordQuery.FieldPut("", "");
                recordQuery.FieldPut("", "");
                recordQuery.FieldPut("", "");
                recordQuery.FieldPut("", form.GetFieldValue(""), 0, false);
                recordQuery.FieldPut("", InputBox9.Text, true);
                recordQuery.FieldPut("", InputBox10.Text, true);
                recordQuery.FieldPut("", InputBox7.Text, true);
                // IsChecked is a nullable bool, and GetValueOrDefault turns an indeterminate box
                // into unchecked.
                recordQuery.FieldPut("", FlagOneCheck.IsChecked.GetValueOrDefault() ? "" : "");
                recordQuery.FieldPut("", FlagTwoCheck.IsChecked.GetValueOrDefault() ? "" : "");
                recordQuery.FieldPut("", InputBox12.Text, true);
                recordQuery.FieldPut("", InputBox11.Text, true);
                recordQuery.FieldPut("", InputBox1.Text, true);
                recordQuery.FieldPut("", InputBox8.Text, true);
                recordQuery.FieldPut("", InputBox4.Text, true);
                // The transaction starts after the main record is staged; the record insert, every
                // field-row insert and the four extra values all share it, so a failure anywhere
                // undoes all of them.
                DbTransaction transaction = connection.BeginTransaction();
                result = recordQuery.Insert(form.TableName, transaction);
                if (result >= 0)
                {
                    fieldQuery.ClearFieldsInfo();
                    // The loop condition also checks result, so the first failing insert stops the
                    // loop and the rollback below runs.
                    for (int i = 0; i < SelectedFields.Count && result >= 0; i++)
                    {
                        int position;
                        // The spacing of order values depends on how many fields are selected: 50
                        // or more gives 1, 2, 3…; 34 to 49 gives 1, 3, 5…; 33 or fewer gives 1, 4,
                        // 7…. With 33 fields the last value is 32*3+1 = 97, and with 49 it is
                        // 48*2+1 = 97, so both stay within two digits.
                        if (SelectedFields.Count >= 50)
                        {
                            position = i + 1;
                            // PadLeft only pads, so 1 becomes "01", but a position of 100 or more
                            // (101 or more selected fields) stays three characters long.
                            order = position.ToString().PadLeft(2, '0');
                        }
                        else if (SelectedFields.Count > 33 && SelectedFields.Count < 50)
                        {
                            position = i * 2 + 1;
                            order = position.ToString().PadLeft(2, '0');
                        }
                        else
                        {
                            position = i * 3 + 1;
                            order = position.ToString().PadLeft(2, '0');
                        }
                        fieldQuery.FieldPut("", NameBox.Text);
                        // The description is cut to its first 20 characters; shorter ones pass
                        // through unchanged.
                        fieldQuery.FieldPut("", (SelectedFields[i].Description.Length > 20) ? SelectedFields[i].Description.Substring(0, 20) : SelectedFields[i].Description);
                        fieldQuery.FieldPut("", SelectedFields[i].GetPrompt());
                        fieldQuery.FieldPut("", SelectedFields[i].GetCaption());
                        // position is reused here to hold the minimum length; the order string was
                        // already computed from it above.
                        position = SelectedFields[i].GetMinLength();
                        fieldQuery.FieldPut("", position.ToString());
                        fieldQuery.FieldPut("", string.Format("", SelectedFields[i].Name));
                        fieldQuery.FieldPut("", "");
                        fieldQuery.FieldPut("", "");
                        fieldQuery.FieldPut("", "");
                        position = SelectedFields[i].GetMaxLength();
                        fieldQuery.FieldPut("", position.ToString());
                        fieldQuery.FieldPut("", order);
                        fieldQuery.FieldPut("", "");
                        result = fieldQuery.Insert("", transaction);
                    }
                    if (result >= 0)
                    {
                        // The four extra values are saved in a chain after the field rows, and
                        // each call runs only if the previous one succeeded.
                        result = SaveExtraValue(transaction, NameBox.Text, "", "", InputBox7.Text, "");
                        if (result >= 0)
                        {
                            result = SaveExtraValue(transaction, NameBox.Text, "", "", InputBox8.Text, "");
                        }
                        if (result >= 0)
                        {
                            result = SaveExtraValue(transaction, NameBox.Text, "", "", InputBox9.Text, "");
                        }
                        if (result >= 0)
                        {
                            result = SaveExtraValue(transaction, NameBox.Text, "", "", InputBox10.Text, "");
                        }
                        if (result >= 0)
                        {
                            // NeedsRefresh takes whatever Commit returns, and the grid is
                            // refreshed right after.
                            view.NeedsRefresh = connection.Commit(transaction);
                            view.RefreshGrid();
                        }
                        else
                        {
                            connection.Rollback(transaction);
                        }
                    }
                    else
                    {
                        connection.Rollback(transaction);
                    }
                }
                else
                {
                    connection.Rollback(transaction);
                }
                // The queries are freed on every path, whether the transaction was committed or
                // rolled back.
                recordQuery.FreeQuery();
                fieldQuery.FreeQuery();
                extraQuery.FreeQuery();
            }
            else if (form.Mode == EditMode.Edit)
            {
                // Edit writes the same columns as add except the name, which is used as the update
                // key. Field rows are not touched, which matches LoadData disabling the field
                // pickers in edit mode.
                MyQuery updateQuery = connection.AddQuery("", new List<QueryParameter>(), true);
                updateQuery.ClearFieldsInfo();
                updateQuery.FieldPut("", InputBox6.Text, true);
                if (TablesBox.SelectedIndex >= 0)
                {
                    updateQuery.FieldPut("", Tables[TablesBox.SelectedIndex].Table);
                }
                updateQuery.FieldPut("", InputBox3.Text, true);
                updateQuery.FieldPut("", InputBox5.Text, true);
                updateQuery.FieldPut("", InputBox2.Text, true);
                updateQuery.FieldPut("", "");
                updateQuery.FieldPut("", "");
                updateQuery.FieldPut("", "");
                updateQuery.FieldPut("", form.GetFieldValue(""), 0, false);
                updateQuery.FieldPut("", InputBox9.Text, true);
                updateQuery.FieldPut("", InputBox10.Text, true);
                updateQuery.FieldPut("", InputBox7.Text, true);
                updateQuery.FieldPut("", FlagOneCheck.IsChecked.GetValueOrDefault() ? "" : "");
                updateQuery.FieldPut("", FlagTwoCheck.IsChecked.GetValueOrDefault() ? "" : "");
                updateQuery.FieldPut("", InputBox12.Text, true);
                updateQuery.FieldPut("", InputBox11.Text, true);
                updateQuery.FieldPut("", InputBox1.Text, true);
                updateQuery.FieldPut("", InputBox8.Text, true);
                updateQuery.FieldPut("", InputBox4.Text, true);
                List<QueryParameter> keys = new List<QueryParameter>();
                QueryParameter key = new QueryParameter();
                key.Name = "";
                key.Value = NameBox.Text;
                keys.Add(key);
                DbTransaction updateTransaction = connection.BeginTransaction();
                result = updateQuery.Update("", "", keys, updateTransaction);
                if (result >= 0)
                {
                    // The four extra values go through SaveExtraValue, so an emptied box deletes
                    // its stored row and a filled one updates or inserts it.
                    result = SaveExtraValues(updateTransaction, NameBox.Text, InputBox7.Text, InputBox8.Text, InputBox9.Text, InputBox10.Text);
                    if (result >= 0)
                    {
                        view.NeedsRefresh = connection.Commit(updateTransaction);
                        view.RefreshGrid();
                    }
                    else
                    {
                        connection.Rollback(updateTransaction);
                    }
                }
                else
                {
                    connection.Rollback(updateTransaction);
                }
                updateQuery.FreeQuery();
            }
            else if (form.Mode == EditMode.Delete)
            {
                // One query and one key list serve three deletes. The key object's Name is
                // reassigned before the second and third delete, while its Value stays the record
                // name.
                MyQuery deleteQuery = connection.AddQuery("", new List<QueryParameter>(), true);
                List<QueryParameter> keys = new List<QueryParameter>();
                QueryParameter key = new QueryParameter();
                key.Name = "";
                key.Value = NameBox.Text;
                keys.Add(key);
                DbTransaction deleteTransaction = connection.BeginTransaction();
                result = deleteQuery.Delete("", "", keys, deleteTransaction);
                // All three deletes must succeed before commit; any negative result rolls back the
                // earlier ones too.
                if (result >= 0)
                {
                    keys[0].Name = "";
                    result = deleteQuery.Delete("", "", keys, deleteTransaction);
                    if (result >= 0)
                    {
                        keys[0].Name = "";
                        result = deleteQuery.Delete("", "", keys, deleteTransaction);
                        if (result >= 0)
                        {
                            view.NeedsRefresh = connection.Commit(deleteTransaction);
                            view.RefreshGrid();
                        }
                        else
                        {
                            connection.Rollback(deleteTransaction);
                        }
                    }
                    else
                    {
                        connection.Rollback(deleteTransaction);
                    }
                }
                else
                {
                    connection.Rollback(deleteTransaction);
                }
                deleteQuery.FreeQuery();
            }
            return result >= 0;
        }
        /// <summary>
        /// Saves four values in order and stops at the first negative result, which it returns;
        /// otherwise it returns the last call's result.
        /// </summary>
        private int SaveExtraValues(DbTransaction transaction, string name, string value1, string value2, string value3, string value4)
        {
            int result = SaveExtraValue(transaction, name, "", "", value1, "");
            if (result >= 0)
            {
                result = SaveExtraValue(transaction, name, "", "", value2, "");
            }
            if (result >= 0)
            {
                result = SaveExtraValue(transaction, name, "", "", value3, "");
            }
            if (result >= 0)
            {
                result = SaveExtraValue(transaction, name, "", "", value4, "");
            }
            return result;
        }
        /// <summary>
        /// Reads the row for this name and key inside the transaction and acts on it. When
        /// query.Status is true and value is empty, the row is deleted; when Status is true and
        /// value is non-empty, value, label and note are updated; when Status is false and value is
        /// non-empty, a new row with all five columns is inserted. An empty value with a false
        /// Status does nothing and returns 0, which callers count as success.
        /// </summary>
        private int SaveExtraValue(DbTransaction transaction, string name, string key, string label, string value, string note)
        {
            int result = 0;
            // tableName and condition are used both to build the select and as the target of
            // Delete and Update, so the read and the write cover the same rows.
            string tableName = "";
            string condition = "";
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter nameParameter = new QueryParameter();
            nameParameter.Name = "";
            nameParameter.Value = name;
            parameters.Add(nameParameter);
            QueryParameter keyParameter = new QueryParameter();
            keyParameter.Name = "";
            keyParameter.Value = key;
            parameters.Add(keyParameter);
            MyQuery query = connection.AddQuery(transaction, "" + condition, parameters, true);
            if (value == string.Empty)
            {
                if (query.Status)
                {
                    result = query.Delete(tableName, condition, parameters, transaction);
                }
            }
            else if (query.Status)
            {
                query.ClearFieldsInfo();
                query.FieldPut("", value, true);
                query.FieldPut("", label, true);
                query.FieldPut("", note, true);
                result = query.Update(tableName, condition, parameters, transaction);
            }
            else
            {
                query.ClearFieldsInfo();
                query.FieldPut("", name);
                query.FieldPut("", key);
                query.FieldPut("", value);
                query.FieldPut("", label);
                query.FieldPut("", note);
                result = query.Insert(tableName, transaction);
            }
            query.FreeQuery();
            return result;
        }
        /// <summary>
        /// Add mode calls ExecuteUpdate and every other mode calls ExecuteLookupValue on the name
        /// text; the looked-up value is discarded and only the bool result is returned to the
        /// controller.
        /// </summary>
        private bool ValidateName()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.Name = "";
            parameter.Value = string.Empty;
            parameters.Add(parameter);
            string value;
            bool result = (form.Mode == EditMode.Add) ? lookup.ExecuteUpdate(form, "", form.GetFieldText(""), 3, ValidationMode.None, form.TableName, parameters) : lookup.ExecuteLookupValue(form, "", form.GetFieldText(""), 3, ValidationMode.None, form.TableName, parameters, "", out value);
            return result;
        }
        /// <summary>
        /// Returns an empty string when query.Status is false; SetupFields relies on that empty
        /// result to fall back to the grid value.
        /// </summary>
        private string GetExtraValue(string name, string key)
        {
            string text = string.Empty;
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter nameParameter = new QueryParameter();
            nameParameter.Name = "";
            nameParameter.Value = name;
            parameters.Add(nameParameter);
            QueryParameter keyParameter = new QueryParameter();
            keyParameter.Name = "";
            keyParameter.Value = key;
            parameters.Add(keyParameter);
            MyQuery query = connection.AddQuery("", parameters, true);
            if (query.Status)
            {
                text = query.FieldGet("");
            }
            query.FreeQuery();
            return text;
        }
        private bool OnNameHelp()
        {
            return true;
        }
        private bool LoadData()
        {
            // The table list is reloaded each time the form loads and bound to TablesBox.
            Tables = connection.GetDatabaseTables();
            TablesBox.ItemsSource = Tables;
            SelectedBox.ItemsSource = SelectedFields;
            // For edit and delete, the table matching the grid's selected row is selected. If none
            // matches, no index is set and SaveRecord leaves the table column out.
            if (form.Mode == EditMode.Edit || form.Mode == EditMode.Delete)
            {
                for (int i = 0; i < Tables.Count; i++)
                {
                    if (Tables[i].Table == view.GetSelectedValue(""))
                    {
                        // Setting SelectedIndex raises TablesBox_SelectionChanged, which loads the
                        // section and fills AvailableBox.
                        TablesBox.SelectedIndex = i;
                        break;
                    }
                }
            }
            else if (Tables.Count > 0)
            {
                // In add mode the first table is preselected when any exist; an empty list leaves
                // nothing selected.
                TablesBox.SelectedIndex = 0;
            }
            if (form.Mode == EditMode.Edit)
            {
                // In edit mode one field editor and both field lists are disabled, since the edit
                // save path writes neither that field's column nor the field rows.
                form.Fields[form.IndexOfField("")].Editor.IsEnabled = false;
                AvailableBox.IsEnabled = false;
                SelectedBox.IsEnabled = false;
            }
            else if (form.Mode == EditMode.Delete)
            {
                // Delete mode disables the flags, the table list and the field lists, leaving the
                // loaded values as a read-only view of what is removed.
                FlagOneCheck.IsEnabled = false;
                FlagTwoCheck.IsEnabled = false;
                TablesBox.IsEnabled = false;
                AvailableBox.IsEnabled = false;
                SelectedBox.IsEnabled = false;
            }
            return true;
        }
        private void TablesBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int selectedIndex = TablesBox.SelectedIndex;
            // A negative index means the selection was cleared; the current section and
            // AvailableBox items are left as they are.
            if (selectedIndex < 0)
            {
                return;
            }
            LookupHolder holder = new LookupHolder();
            // A new LookupHolder is created on each change. If it returns null, section becomes
            // null and the AvailableBox handlers ignore clicks even though the old items are still
            // shown.
            section = holder.GetSection(Tables[selectedIndex].Table);
            if (section != null)
            {
                AvailableBox.ItemsSource = section.GetSectionItems();
            }
        }
        private void AvailableBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int selectedIndex = AvailableBox.SelectedIndex;
            if (selectedIndex >= 0 && section != null)
            {
                // Looks up the item at the same index in GetSectionItems, which assumes that call
                // returns the list in the order bound to AvailableBox.
                DetailsBox.Text = $";\r: ({section.GetSectionItems()[selectedIndex].Description}) {section.GetSectionItems()[selectedIndex].Name};\r: {section.GetSectionItems()[selectedIndex].GetCaption()};\r: {section.GetSectionItems()[selectedIndex].GetMinLength()};\r : {section.GetSectionItems()[selectedIndex].GetMaxLength()}.";
            }
            else
            {
                DetailsBox.Text = string.Empty;
            }
        }
        private void AvailableBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            int selectedIndex = AvailableBox.SelectedIndex;
            if (selectedIndex >= 0 && section != null)
            {
                // Copies the item's name, lengths, prompt, caption and description into a new
                // InputField rather than adding the section item itself. No duplicate check is
                // made, so double-clicking the same item twice adds two entries.
                InputField field = new InputField
                {
                    Name = section.GetSectionItems()[selectedIndex].Name
                };
                field.SetMaxLength(section.GetSectionItems()[selectedIndex].GetMaxLength());
                field.SetMinLength(section.GetSectionItems()[selectedIndex].GetMinLength());
                field.SetPrompt(section.GetSectionItems()[selectedIndex].GetPrompt());
                field.SetCaption(section.GetSectionItems()[selectedIndex].GetCaption());
                field.Description = section.GetSectionItems()[selectedIndex].Description;
                SelectedFields.Add(field);
            }
        }
        private void SelectedBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int selectedIndex = SelectedBox.SelectedIndex;
            if (selectedIndex >= 0)
            {
                // Shows the same details layout as AvailableBox, read from SelectedFields at the
                // selected index.
                DetailsBox.Text = $";\r: ({SelectedFields[selectedIndex].Description}) {SelectedFields[selectedIndex].Name};\r: {SelectedFields[selectedIndex].GetCaption()};\r: {SelectedFields[selectedIndex].GetMinLength()};\r : {SelectedFields[selectedIndex].GetMaxLength()}.";
            }
            else
            {
                DetailsBox.Text = string.Empty;
            }
        }
        private void SelectedBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (SelectedBox.SelectedIndex >= 0)
            {
                // Removing an entry shifts every later field up one place, which changes the order
                // values they get at save.
                SelectedFields.Remove(SelectedFields[SelectedBox.SelectedIndex]);
            }
        }
    }
}
