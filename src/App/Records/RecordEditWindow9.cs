/*
 * Edits up to twelve per-month rows that share one key, name and category, in a WPF window. The
 * constructor picks a context and calls Setup, which registers the key, name, index and seven slot
 * fields with a RecordForm whose load and save callbacks are LoadForm and Save. LoadForm fills the
 * category list, locks the identifying controls and calls LoadItems, which reads stored rows into
 * the items collection or builds twelve blank ones. ShowSelectedItem copies one row into the
 * detail controls, and ApplyToRange copies those controls back into one row, into a row and every
 * row after it, or into all rows. Save runs its statements and inserts every row inside one
 * transaction, and it commits and closes the window only when every step succeeds.
 */
#pragma warning disable 1591

namespace App.Records
{
    public sealed partial class RecordEditWindow9 : BaseWindow
    {
        /// <summary>
        /// Category options built by LoadForm and used as the combo box's ItemsSource.
        /// </summary>
        private System.Collections.Generic.List<ChoiceItem> choiceItems;

        /// <summary>
        /// Set once in the constructor and never null afterwards. It supplies the title, the parent
        /// view and the refresh flag that Save updates.
        /// </summary>
        private readonly RecordContext context;

        private RecordForm form;

        /// <summary>
        /// Key passed to the constructor. It seeds the key field, and after a commit Save compares
        /// it with the parent view's selection.
        /// </summary>
        private readonly string keyValue;

        /// <summary>
        /// Rows shown in the list. LoadItems fills them, ApplyToRange edits them and Save writes
        /// them out. The list view is bound to this same instance.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<RecordItem> items = new System.Collections.ObjectModel.ObservableCollection<RecordItem>();

        private DataHelper helper = new DataHelper();

        /// <summary>
        /// Shared connection taken from DataHelper's shared values. Save and LoadItems run every
        /// query on it.
        /// </summary>
        private Shared.MyConnect connection = (Shared.MyConnect)DataHelper.GetSharedValue("CA4AC3AEE94D5989969FEC0C9C15EAF44AFA");

        private Localizer localizer = new Localizer((string)DataHelper.GetSharedValue("DA4AC3AEE94D5989969FEC0C9C15EAF44AFA"));

        private LookupService lookup = new LookupService();

        /// <summary>
        /// Created with the window. The methods shown only return it through GetSessionState.
        /// </summary>
        private EditResult sessionState = new EditResult();

        private QueryService queryService = new QueryService();

        
        /// <summary>
        /// A null context is allowed, and a key that is null or empty is passed on unchanged to the
        /// key field.
        /// </summary>
        public RecordEditWindow9(RecordContext context, string key)
        {
            // Must run before Setup, because Setup hands the generated controls to the form and
            // its fields.
            this.InitializeComponent();
            this.keyValue = key;
            // With no caller context, a new one owned by this window is created and its pending
            // action is Add.
            if (context != null)
            {
                this.context = context;
            }
            else
            {
                this.context = new RecordContext(this, this.localizer.Localize("DA4AC3AEE94D5989969FEC0C90"))
                {
                    PendingAction = EditMode.Add,
                };
            }
            
            this.Setup(this.context);
        }

        /// <summary>
        /// Describes the form: its table, owner, status bar and close button, plus LoadForm as the
        /// load callback and Save as the save callback.
        /// </summary>
        private void Setup(RecordContext context)
        {
            this.Title = context.GetTitle();
            this.form = new RecordForm()
            {
                TableName = "BA4AC3AEE94D5989969FEC0C90", 
                OwnerWindow = this, 
                OnLoad = new RefreshHandler(this.LoadForm), 
                Mode = EditMode.Add, 
                OnSave = new SaveHandler(this.Save), 
                StatusBar = this.statusBar,
                CloseButton = this.closeButton,
            };            
            
            // The key field starts with the constructor's key and is checked by ValidateKey. F1 or
            // the lookup button runs OpenLookup.
            this.form.Fields.Add(this.form.CreateField("4DBE3AA79A9859EB80A5E361F60A", this.keyValue, new ActionHandler(this.ValidateKey), this.keyLabel, this.keyTextBox, new System.Collections.Generic.List<KeyBinding>()
            {
                new KeyBinding()
                {
                    key = System.Windows.Input.Key.F1, handler = new KeyHandler(this.OpenLookup), trigger = this.keyLookupButton,
                },
            }, null));

            // The name field's first value is whatever queryService.SaveEntry returns. Like the
            // remaining fields, it is checked by the form's own ValidateField.
            this.form.Fields.Add(this.form.CreateField("092CEF87FA845DD4D8E440E119C848", this.queryService.SaveEntry("DA4AC3AEE94D5989969FEC0C8C", null, null, null), new ActionHandler(this.form.ValidateField), this.nameLabel, this.nameTextBox));
            
            // The index field is bound to indexTextBox, whose text the move buttons parse as a
            // 1-based row number.
            this.form.Fields.Add(this.form.CreateField("092CEF87FA845DD4D8E440E119CA4C", string.Empty, new ActionHandler(this.form.ValidateField), this.codeLabel, this.indexTextBox));

            this.form.Fields.Add(this.form.CreateField("24D22E78C58E56A5B4FEFC03BE5B", string.Empty, new ActionHandler(this.form.ValidateField), this.slotOneLabel, this.slotOneTextBox));

            this.form.Fields.Add(this.form.CreateField("7B89B928F4F05CE3B4CE93B8D156", string.Empty, new ActionHandler(this.form.ValidateField), this.slotTwoLabel, this.slotTwoTextBox));

            this.form.Fields.Add(this.form.CreateField("D95F7E3B35234A3F9535E9DF54F7", string.Empty, new ActionHandler(this.form.ValidateField), this.slotThreeLabel, this.slotThreeTextBox));

            this.form.Fields.Add(this.form.CreateField("B2BD8F21C597B30191A1E6219737", string.Empty, new ActionHandler(this.form.ValidateField), this.slotFourLabel, this.slotFourTextBox));

            this.form.Fields.Add(this.form.CreateField("62924A42822F2BFC091245E45EE7", string.Empty, new ActionHandler(this.form.ValidateField), this.slotFiveLabel, this.slotFiveTextBox));

            this.form.Fields.Add(this.form.CreateField("908AEECA72E7E3C58FCE28FD3FDC", string.Empty, new ActionHandler(this.form.ValidateField), this.slotSixLabel, this.slotSixTextBox));

            this.form.Fields.Add(this.form.CreateField("C1AE6A07198D7E9596D2336E7251", string.Empty, new ActionHandler(this.form.ValidateField), this.slotSevenLabel, this.slotSevenTextBox));

            // Called only after every field is registered, so the form works with the complete
            // field list.
            this.form.Initialize();
        }

        /// <summary>
        /// Shows a modal lookup dialog that writes its two results straight into keyTextBox and
        /// resultTextBox. It returns true whatever the user chooses.
        /// </summary>
        private bool OpenLookup()
        {
            ParameterDialog dialog = new ParameterDialog("442FB357F2AE07B7D5763C8CAECB", new System.Collections.Generic.List<DialogField>()
            {
                new DialogField() { Name = "CA7CA203BE59CD243D8E783F88", Target = this.keyTextBox },
                new DialogField() { Name = "DA4AC3AEE94D5989969FEC0C90", Target = this.resultTextBox },
            }, DialogMode.Lookup);

            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Looks up the current key-field value with a limit of 5 and one parameter whose value is
        /// empty. It writes the returned text into resultTextBox even when nothing is found and
        /// returns the found flag.
        /// </summary>
        private bool ValidateKey()
        {
            System.Collections.Generic.List<QueryParameter> parameters = new System.Collections.Generic.List<QueryParameter>();
            parameters.Add(new QueryParameter() { Name = "CA7CA203BE59CD243D8E783F88", Value = string.Empty });

            string result;
            bool found;
            found = this.lookup.ExecuteLookupValue(this.form, "4DBE3AA79A9859EB80A5E361F60A", this.form.GetFieldValue("4DBE3AA79A9859EB80A5E361F60A"), 5, ValidationMode.Default, "B501C5CDC38549C9AFBBF35632DFC3", parameters, "DA4AC3AEE94D5989969FEC0C90", out result);
            this.resultTextBox.Text = result;
            return found;
        }

        private bool Save()
        {
            System.Collections.Generic.List<QueryParameter> fields;
            DbTransaction transaction;
            System.Collections.Generic.List<QueryParameter> parameters;
            int index;

            fields = new System.Collections.Generic.List<QueryParameter>()
            {
                new QueryParameter() { Name = "4DBE3AA79A9859EB80A5E361F60A", Value = this.keyTextBox.Text }, 
                new QueryParameter() { Name = "092CEF87FA845DD4D8E440E119C848", Value = this.nameTextBox.Text }, 
                new QueryParameter() { Name = "4F9FB08898F5ACE8F8112B72F442", Value = (string)this.categoryComboBox.SelectedValue },
            };
            // Both names refer to one list, so the prepared query and Execute receive the same
            // three values.
            parameters = fields;
            // Started before any query so the statement and every row insert either commit or roll
            // back together.
            transaction = this.connection.BeginTransaction();

            Shared.MyQuery query = this.connection.AddQuery(transaction, "6919DF9535E374CAA1F1E0A58F1D", parameters, true);

            bool success = true;
            // Execute runs only when the prepared query reports success. If the status is false,
            // success stays true and the inserts still run.
            if (query.Status == true)
            {
                // Any count of zero or more counts as success, so affecting no rows does not stop
                // the save.
                success = (this.connection.Execute("442FB357F2AE07B7D5763C8CAECB", parameters, transaction) >= 0);
            }

            if (success == true)
            {
                // Numbering starts at 1 and follows collection order. With the post-increment, the
                // third row is written with PadNumber(3, 2).
                index = 1;
                foreach (RecordItem item in this.items)
                {
                    // Clearing first stops values from the previous row from carrying into this
                    // insert.
                    query.ClearFieldsInfo();
                    query.FieldPut("4DBE3AA79A9859EB80A5E361F60A", this.keyTextBox.Text);
                    query.FieldPut("092CEF87FA845DD4D8E440E119C848", this.nameTextBox.Text);
                    query.FieldPut("092CEF87FA845DD4D8E440E119CA4C", this.helper.PadNumber(index++, 2));
                    query.FieldPut("4F9FB08898F5ACE8F8112B72F442", (string)this.categoryComboBox.SelectedValue);
                    // Slots one, two, four and five pass through LocalizeDecimalSeparator. Slots
                    // three, six and seven and the selection code are written as they are.
                    query.FieldPut("24D22E78C58E56A5B4FEFC03BE5B", this.helper.LocalizeDecimalSeparator(item.SlotOne));
                    query.FieldPut("7B89B928F4F05CE3B4CE93B8D156", this.helper.LocalizeDecimalSeparator(item.SlotTwo));
                    query.FieldPut("B2BD8F21C597B30191A1E6219737", this.helper.LocalizeDecimalSeparator(item.SlotFour));
                    query.FieldPut("908AEECA72E7E3C58FCE28FD3FDC", item.SlotSix);
                    query.FieldPut("C1AE6A07198D7E9596D2336E7251", item.SlotSeven);
                    // Boolean flags are stored as "+" for true and "-" for anything else, which
                    // matches how LoadItems reads them back.
                    query.FieldPut("F43D233F26A9E2FBB0E0D0275A06", item.Visible == true ? "+" : "-");
                    // These two fields are always written as "-", whatever the row holds.
                    query.FieldPut("073627037A5EE7BAE66AA2F80FE4", "-", true);
                    query.FieldPut("E179E2253822FCAC8E701CE02B4F", "-", true);
                    query.FieldPut("2445F3577FC668CDDDE608720B30", item.Locked == true ? "+" : "-");
                    query.FieldPut("BE2C93C7BA2E37341FB4B7D9E40E", item.Enabled == true ? "+" : "-");
                    query.FieldPut("C1530C58F48AF40AE93ABC045B57", item.SelectionCode, true);
                    query.FieldPut("62924A42822F2BFC091245E45EE7", this.helper.LocalizeDecimalSeparator(item.SlotFive));
                    query.FieldPut("D95F7E3B35234A3F9535E9DF54F7", item.SlotThree, 0, false);

                    // Stops at the first failed insert, so later rows are skipped and the whole
                    // transaction is rolled back below.
                    success = query.Insert("BA4AC3AEE94D5989969FEC0C90", transaction) >= 0;
                    if (success == false)
                    {
                        break;
                    }
                }

                if (success == true)
                {
                    // The refresh flag takes the commit's result, so a failed commit leaves
                    // NeedsRefresh false even though the window still closes.
                    this.context.NeedsRefresh = this.connection.Commit(transaction);

                    // The grid is refreshed only when the parent view still has this window's key
                    // selected, compared as string values.
                    if (this.context.ParentView.GetSelectedValue("CA7CA203BE59CD243D8E783F88") == this.keyValue)
                    {
                        this.context.RefreshGrid();
                    }

                    this.Close();
                }
                else
                {
                    // A failed insert rolls back the prepared statement's work as well.
                    this.connection.Rollback(transaction);
                }
            }
            else
            {
                this.connection.Rollback(transaction);
            }
            
            // The query is released on every path, after the commit or rollback.
            query.FreeQuery();
            
            // On failure the window stays open with the user's edits still in place.
            return success;
        }

        /// <summary>
        /// Runs as the form's load callback and always returns true.
        /// </summary>
        private bool LoadForm()
        {
            this.choiceItems = this.queryService.BuildChoiceOptions(true);
            this.categoryComboBox.ItemsSource = this.choiceItems;
            // SelectedIndex is set to 0 further down, so the first option ends up selected before
            // LoadItems reads SelectedValue.
            this.categoryComboBox.SelectedItem = 0;

            // New edits default to enabled, visible and locked until a row is shown.
            this.enabledCheckBox.IsChecked = true;
            this.visibleCheckBox.IsChecked = true;
            this.lockedCheckBox.IsChecked = true;

            // Shows the stored description for the current key text, read through queryService.
            this.resultTextBox.Text = this.queryService.ReadQueryValue("B501C5CDC38549C9AFBBF35632DFC3", "CA7CA203BE59CD243D8E783F88", this.keyTextBox.Text, "DA4AC3AEE94D5989969FEC0C90", null);

            // Key, name and index are made read-only here, so every row keeps the identity it was
            // loaded with.
            this.keyTextBox.IsEnabled = false;
            this.nameTextBox.IsEnabled = false;
            this.indexTextBox.IsEnabled = false;
            this.keyLookupButton.IsEnabled = false;
            this.indexButton.IsEnabled = false;

            this.categoryComboBox.SelectedIndex = 0;

            // Loads rows for the values now in the controls, with the category taken from the
            // first combo entry.
            this.LoadItems(this.keyTextBox.Text, this.nameTextBox.Text, (string)this.categoryComboBox.SelectedValue);
            return true;
        }

        /// <summary>
        /// Reads stored rows for the key, name and category. When the query reports failure, it
        /// instead appends twelve default rows, one for each month number from 1 to 12.
        /// </summary>
        private void LoadItems(string key, string name, string category)
        {
            Shared.MyQuery query;
            int row, month;

            string sql = "D3DF963E2352E635987C30E9CF38";
            System.Collections.Generic.List<QueryParameter> parameters = new System.Collections.Generic.List<QueryParameter>()
            {
                new QueryParameter() { Name = "4DBE3AA79A9859EB80A5E361F60A", Value = key }, 
                new QueryParameter() { Name = "092CEF87FA845DD4D8E440E119C848", Value = name }, 
                new QueryParameter() { Name = "4F9FB08898F5ACE8F8112B72F442", Value = category }, 
            };

            // This query runs outside any transaction.
            query = this.connection.AddQuery(sql, parameters, true);

            if (query.Status == true)
            {
                // The row counter supplies Index and MonthName. Each one comes from the row's
                // position in the result, not from a stored value, so the third record read gets
                // row 3.
                row = 1;

                this.items.Clear();

                // Stops after 12 rows even when more records exist, or earlier once Skip leaves
                // the query without a current record.
                while (query.Status == true && row <= 12)
                {
                    // Checked and Visible both read the same "+" field, and any value other than
                    // "+" becomes false.
                    this.items.Add(new RecordItem()
                    {
                        Checked = query.FieldGet("F43D233F26A9E2FBB0E0D0275A06") == "+" ? true : false,
                        KeyCode = key,
                        Name = name,
                        Index = this.helper.PadNumber(row, 2),
                        MonthName = this.helper.GetMonthName(row),
                        Category = query.FieldGet("4F9FB08898F5ACE8F8112B72F442"),
                        SlotOne = query.FieldGet("24D22E78C58E56A5B4FEFC03BE5B"),
                        SlotTwo = query.FieldGet("7B89B928F4F05CE3B4CE93B8D156"),
                        SlotFour = query.FieldGet("B2BD8F21C597B30191A1E6219737"),
                        SlotSix = query.FieldGet("908AEECA72E7E3C58FCE28FD3FDC"),
                        SlotSeven = query.FieldGet("C1AE6A07198D7E9596D2336E7251"),
                        Visible = query.FieldGet("F43D233F26A9E2FBB0E0D0275A06") == "+" ? true : false,
                        Reference = null,
                        Remark = null,
                        Locked = query.FieldGet("2445F3577FC668CDDDE608720B30") == "+" ? true : false,
                        Enabled = query.FieldGet("BE2C93C7BA2E37341FB4B7D9E40E") == "+" ? true : false,
                        SelectionCode = query.FieldGet("C1530C58F48AF40AE93ABC045B57"),
                        SlotFive = query.FieldGet("62924A42822F2BFC091245E45EE7"),
                        SlotThree = query.FieldGet("D95F7E3B35234A3F9535E9DF54F7"),
                    });

                    row++;
                    query.Skip();
                }
            }
            else
            {
                // The default rows are checked but not visible, locked or enabled, and all their
                // slots and the selection code are empty.
                for (month = 1; month <= 12; month++)
                {
                    this.items.Add(new RecordItem()
                    {
                        Checked = true,
                        KeyCode = key,
                        Name = name,
                        Index = this.helper.PadNumber(month, 2),
                        MonthName = this.helper.GetMonthName(month),
                        Category = category,
                        SlotOne = string.Empty,
                        SlotTwo = string.Empty,
                        SlotFour = string.Empty,
                        SlotSix = string.Empty,
                        SlotSeven = string.Empty,
                        Visible = false,
                        Reference = null,
                        Remark = null,
                        Locked = false,
                        Enabled = false,
                        SelectionCode = string.Empty,
                        SlotFive = string.Empty,
                        SlotThree = string.Empty,
                    });
                }
            }

            // Rebinding the same collection on both paths keeps the list pointing at the rows Save
            // will write.
            this.itemsListView.ItemsSource = this.items;

            // Released after both branches, including when the status was false.
            query.FreeQuery();
        }

        /// <summary>
        /// The three-state box uses a different localized label for true, for null and for false.
        /// ShowSelectedItem uses the same mapping.
        /// </summary>
        private void SelectAllCheckBox_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.selectAllCheckBox.IsChecked == true)
            {
                this.selectAllCheckBox.Content = this.localizer.Localize("E086C0BC");
            }
            else if (this.selectAllCheckBox.IsChecked == null)
            {
                this.selectAllCheckBox.Content = this.localizer.Localize("13DBD0F3");            
            }
            else
            {
                this.selectAllCheckBox.Content = this.localizer.Localize("63C5277A");
            }
        }

        /// <summary>
        /// A double-click and the preview button do the same thing: copy the selected row into the
        /// detail controls.
        /// </summary>
        private void ItemsListView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.ShowSelectedItem();
        }

        private void PreviewButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.ShowSelectedItem();
        }

        /// <summary>
        /// Applies the detail controls to rows 0 through 11, that is, every loaded row. It does not
        /// save to the database.
        /// </summary>
        private void SaveButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.ApplyToRange(0, 11);
        }

        private void MoveUpButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.itemsListView.SelectedItem != null)
            {
                // An empty or unparsable index becomes 0 and then -1, so nothing changes. Text
                // such as "03" becomes 2, which is the third row.
                int index = this.helper.ParseIntOrZero(this.indexTextBox.Text) - 1;
                if (index >= 0)
                {
                    // Only that single row receives the control values.
                    this.ApplyToRange(index, index);
                }
            }
        }

        private void MoveDownButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.itemsListView.SelectedItem != null)
            {
                int index = this.helper.ParseIntOrZero(this.indexTextBox.Text) - 1;
                if (index >= 0)
                {
                    // Copies the control values into the chosen row and every row after it, up to
                    // the twelfth.
                    this.ApplyToRange(index, 11);
                }
            }
        }

        /// <summary>
        /// Copies the checkbox states, the selection code and the seven slot texts into rows first
        /// through last. The Count bound keeps a short list safe: with 5 rows, ApplyToRange(3, 11)
        /// changes only rows 3 and 4.
        /// </summary>
        private void ApplyToRange(int first, int last)
        {
            for (int i = first; i <= last && i < this.items.Count; i++)
            {
                this.items[i].Enabled = this.enabledCheckBox.IsChecked == true;
                this.items[i].Visible = this.visibleCheckBox.IsChecked == true;
                this.items[i].Locked = this.lockedCheckBox.IsChecked == true;

                // Encodes the three-state box as "-11" for true, "-13" for null and "-" for false.
                // ShowSelectedItem decodes these same codes.
                if (this.selectAllCheckBox.IsChecked == true)
                {
                    this.items[i].SelectionCode = "-11";
                }
                else if (this.selectAllCheckBox.IsChecked == null)
                {
                    this.items[i].SelectionCode = "-13";
                }
                else
                {
                    this.items[i].SelectionCode = "-";
                }

                this.items[i].SlotOne = this.slotOneTextBox.Text;
                this.items[i].SlotTwo = this.slotTwoTextBox.Text;
                this.items[i].SlotFour = this.slotFourTextBox.Text;
                this.items[i].SlotSix = this.slotSixTextBox.Text;
                this.items[i].SlotSeven = this.slotSevenTextBox.Text;
                this.items[i].SlotFive = this.slotFiveTextBox.Text;
                this.items[i].SlotThree = this.slotThreeTextBox.Text;
            }

            // Refreshes the default view so the list shows the changed row values.
            System.Windows.Data.CollectionViewSource.GetDefaultView(this.items).Refresh();
        }

        /// <summary>
        /// Does nothing when no row is selected. Otherwise it fills the index, description,
        /// checkboxes and slots from that row.
        /// </summary>
        private void ShowSelectedItem()
        {
            RecordItem item;
            item = (RecordItem)this.itemsListView.SelectedItem;
            if (item != null)
            {
                this.indexTextBox.Text = item.GetIndexText();
                this.descriptionTextBox.Text = item.MonthName;
                this.enabledCheckBox.IsChecked = item.Enabled;
                this.visibleCheckBox.IsChecked = item.Visible;
                this.lockedCheckBox.IsChecked = item.Locked; 

                // Any code other than "-11" or "-13" leaves the three-state box unchecked, so an
                // empty code from a default row reads as false.
                if (item.SelectionCode == "-11")
                {
                    this.selectAllCheckBox.IsChecked = true;
                    this.selectAllCheckBox.Content = this.localizer.Localize("E086C0BC");
                }
                else if (item.SelectionCode == "-13")
                {
                    this.selectAllCheckBox.IsChecked = null;
                    this.selectAllCheckBox.Content = this.localizer.Localize("13DBD0F3");
                }
                else
                {
                    this.selectAllCheckBox.IsChecked = false;
                    this.selectAllCheckBox.Content = this.localizer.Localize("63C5277A");
                }

                this.slotOneTextBox.Text = item.SlotOne;
                this.slotTwoTextBox.Text = item.SlotTwo;
                this.slotFourTextBox.Text = item.SlotFour;
                this.slotSixTextBox.Text = item.SlotSix;
                this.slotSevenTextBox.Text = item.SlotSeven;
                this.slotFiveTextBox.Text = item.SlotFive;
                this.slotThreeTextBox.Text = item.SlotThree;
            }
        }

        /// <summary>
        /// Opens a non-modal search window owned by this one. The info button does the same with a
        /// different identifier.
        /// </summary>
        private void AddPageButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SearchWindow window = new SearchWindow("E45F70EC8817C17BE300ADD0FA23", false) { Owner = this };
            window.Show();
        }

        private void InfoButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SearchWindow window = new SearchWindow("E45F70EC8817C17BE300ADD00626", false) { Owner = this };
            window.Show();
        }

        
        /// <summary>
        /// Returns the field's existing instance, not a copy.
        /// </summary>
        public EditResult GetSessionState()
        {
            return this.sessionState;
        }
    }
}
