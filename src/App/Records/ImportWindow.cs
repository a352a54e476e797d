/*
 * Three pieces of the records UI. ImportWindow takes a path from an input prompt and passes it to
 * DataImporter.RunMigration. CalendarTemplateControl waits for the Calendar inside its template to
 * load, then resizes that calendar's header button. MonthCopyWindow copies rows from one chosen
 * month to another inside a single transaction, computing two fields from a separate price query.
 * It then commits or rolls back, refreshes the owning grid and reports the outcome. Both windows
 * build their localizer from a value in CommonHelpers' shared store, and MonthCopyWindow also
 * takes its database connection from there.
 */
namespace App.Records {
    public sealed partial class ImportWindow : BaseWindow {
        private string sourceName;
        private string targetName;
        private string keyName;
        private int mode;

        /// <summary>
        /// Built from a shared value looked up through CommonHelpers; used only to localize the
        /// browse prompt text.
        /// </summary>
        private readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

        public ImportWindow(string sourceName, string targetName, string keyName, string caption, int mode) {
            // The main window becomes the owner, so this window stays above it and minimizes with
            // it.
            Owner = System.Windows.Application.Current.MainWindow;
            InitializeComponent();
            this.sourceName = sourceName;
            this.targetName = targetName;
            this.keyName = keyName;
            this.mode = mode;
            // Show is non-modal and returns at once, so the constructor finishes while the window
            // stays open.
            Show();
        }

        private void OnBrowseClick(object sender, System.Windows.RoutedEventArgs e) {
            string path = DialogService.PromptInput((System.Windows.Window)this, StringTable.Get(-598083451), StringTable.Get(-598083425), localizer.Localize(StringTable.Get(-598083413)), true);
            // An empty result from the prompt leaves whatever path is already in the text box.
            if (path != string.Empty) {
                PathTextBox.Text = path;
            }
        }

        private void OnImportClick(object sender, System.Windows.RoutedEventArgs e) {
            // The text box content goes to a fresh importer as is, whether it came from Browse or
            // was typed by hand, with this window as parent.
            DataImporter importer = new DataImporter();
            importer.RunMigration((System.Windows.Window)this, PathTextBox.Text);
        }
    }

    public sealed partial class CalendarTemplateControl : System.Windows.Controls.UserControl {
        public CalendarTemplateControl() {
            InitializeComponent();
        }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
        }

        public override void EndInit() {
            base.EndInit();
        }

        /// <summary>
        /// A Calendar's own template parts exist only after it has loaded, so resizing is deferred
        /// to its Loaded event rather than done here.
        /// </summary>
        private void OnTemplateLoaded(object sender, System.Windows.RoutedEventArgs e) {
            (this.Template.FindName(StringTable.Get(-598025429), (System.Windows.FrameworkElement)this) as System.Windows.Controls.Calendar).Loaded += new System.Windows.RoutedEventHandler(OnCalendarLoaded);
        }

        /// <summary>
        /// Walks two template levels, the calendar's CalendarItem part and then a Button part
        /// inside it. The button is set to 120 by 30 device-independent units; if the button part
        /// isn't found, nothing changes.
        /// </summary>
        private void OnCalendarLoaded(object sender, System.Windows.RoutedEventArgs e) {
            System.Windows.Controls.Calendar calendar = sender as System.Windows.Controls.Calendar;
            System.Windows.Controls.Primitives.CalendarItem calendarItem = calendar.Template.FindName(StringTable.Get(-598025409), (System.Windows.FrameworkElement)calendar) as System.Windows.Controls.Primitives.CalendarItem;
            System.Windows.Controls.Button headerButton = calendarItem.Template.FindName(StringTable.Get(-598025273), (System.Windows.FrameworkElement)calendarItem) as System.Windows.Controls.Button;
            if (headerButton != null) {
                headerButton.Height = 30d;
                headerButton.Width = 120d;
            }
        }
    }

    public sealed partial class MonthCopyWindow : BaseWindow {
        /// <summary>
        /// Grid that opened this window; its ParentView selection and NeedsRefresh flag are read
        /// and set after a copy.
        /// </summary>
        private readonly QueryView queryView;
        private System.Collections.Generic.List<LookupItem> monthItems;
        /// <summary>
        /// Parent selection captured when months load, compared after commit to tell whether the
        /// grid still shows the same parent.
        /// </summary>
        private string parentKey;

        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private readonly ReportBuilder reportBuilder = new ReportBuilder();
        private readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

        /// <summary>
        /// The window is shown before LoadMonths, so it appears first and its month boxes fill
        /// afterwards.
        /// </summary>
        public MonthCopyWindow(QueryView view) {
            InitializeComponent();
            queryView = view;
            Show();
            LoadMonths();
        }

        private void LoadMonths()
        {
            parentKey = queryView.ParentView.GetSelectedValue(StringTable.Get(-598187528));

            // Read once, so both default selections come from the same month.
            System.DateTime now = System.DateTime.Now;
            monthItems = reportBuilder.GetMonthItems();
            // Both boxes share one list, so their indexes refer to the same items.
            FromMonthBox.ItemsSource = monthItems;
            ToMonthBox.ItemsSource = monthItems;

            // Index is month number minus one. In May, From gets index 3 (April) and To gets index
            // 4 (May); in January both fall back to index 0, so the default copies January onto
            // itself.
            if (now.Month > 1)
            {
                FromMonthBox.SelectedIndex = now.Month - 2;
                ToMonthBox.SelectedIndex = now.Month - 1;
            } else {
                FromMonthBox.SelectedIndex = 0;
                ToMonthBox.SelectedIndex = 0;
            }
        }

        private void OnCopyClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Shared.MyQuery targetQuery;
            // Stays null until a transaction begins, which lets the catch block skip the rollback
            // when none was started.
            DbTransaction transaction = null;

            try {
                // Confirmation is asked first; the selection checks only run after the user
                // agrees.
                if (DialogService.ConfirmMessage((System.Windows.Window)this, localizer.Localize(StringTable.Get(-598051126)), localizer.Localize(StringTable.Get(-598051110)), MessageIcon.Information) && FromMonthBox.SelectedIndex >= 0 && ToMonthBox.SelectedIndex >= 0)
                {
                    Shared.MyQuery sourceQuery, priceQuery;

                    // Result is the name parameter for the price, clear and source statements.
                    string distName = reportBuilder.SaveEntry(StringTable.Get(-598187662), (string)null, (string)null, (string)null);

                    string sourceSql = StringTable.Get(-598051089);
                    string targetSql = StringTable.Get(-598051471);
                    string clearSql = StringTable.Get(-598051551);
                    string priceSql = StringTable.Get(-598191022);

                    string fromMonth = ((LookupItem)FromMonthBox.SelectedItem).Item;
                    string toMonth = ((LookupItem)ToMonthBox.SelectedItem).Item;

                    // Price lookup, clearing, reads and inserts all run on this transaction, so
                    // they are committed or rolled back together.
                    transaction = connection.BeginTransaction();

                    priceQuery = connection.AddQuery(priceSql, new System.Collections.Generic.List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598191386), Value = distName }, new QueryParameter { Name = StringTable.Get(-598191372), Value = toMonth } }, true, transaction);
                    if (priceQuery.Status) {
                        // Any count of zero or more counts as success, so clearing no rows still
                        // continues the copy.
                        if (connection.Execute(clearSql, new System.Collections.Generic.List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598118655), Value = distName }, new QueryParameter { Name = StringTable.Get(-598118625), Value = toMonth } }, transaction) >= 0) {
                            bool success = true;
                            // Opened without parameters and used as an insert buffer: fields are
                            // reset, filled and inserted once per source row.
                            targetQuery = connection.AddQuery(targetSql, new System.Collections.Generic.List<QueryParameter>(), true, transaction);
                            sourceQuery = connection.AddQuery(sourceSql, new System.Collections.Generic.List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598118655), Value = distName }, new QueryParameter { Name = StringTable.Get(-598118625), Value = fromMonth } }, true, transaction);
                            // Stops at the end of the source rows or at the first failed insert.
                            // The month is replaced by toMonth, one field takes the price, and
                            // another takes price times a source value, e.g. price 2.5 and value 4
                            // give 10. The price is read from the same priceQuery row on every
                            // pass.
                            while (sourceQuery.Status && success) {
                                // Clears field values from the previous row so none carry into
                                // this insert.
                                targetQuery.ClearFieldsInfo();
                                targetQuery.FieldPut(StringTable.Get(-598118541), sourceQuery.FieldGet(StringTable.Get(-598118541)));
                                targetQuery.FieldPut(StringTable.Get(-598118655), sourceQuery.FieldGet(StringTable.Get(-598118655)));
                                targetQuery.FieldPut(StringTable.Get(-598118625), toMonth);
                                targetQuery.FieldPut(StringTable.Get(-598118597), sourceQuery.FieldGet(StringTable.Get(-598118597)));
                                targetQuery.FieldPut(StringTable.Get(-598051040), sourceQuery.FieldGet(StringTable.Get(-598051040)));
                                targetQuery.FieldPut(StringTable.Get(-598050845), priceQuery.FieldGetDouble(StringTable.Get(-598181750)), 0, false);
                                targetQuery.FieldPut(StringTable.Get(-598128765), priceQuery.FieldGetDouble(StringTable.Get(-598181750)) * sourceQuery.FieldGetDouble(StringTable.Get(-598200968)), 0, false);
                                targetQuery.FieldPut(StringTable.Get(-598118880), sourceQuery.FieldGetDouble(StringTable.Get(-598118880)), 0, false);
                                targetQuery.FieldPut(StringTable.Get(-598118611), sourceQuery.FieldGet(StringTable.Get(-598118611)));
                                // A negative result ends the loop after Skip has run, and leads to
                                // rollback below.
                                success = targetQuery.Insert(StringTable.Get(-598128681), transaction) >= 0;
                                sourceQuery.Skip();
                            }
                            // Both queries are freed before the commit or rollback decision.
                            sourceQuery.FreeQuery();
                            targetQuery.FreeQuery();
                            if (success) {
                                // NeedsRefresh takes Commit's result, so a failed commit leaves it
                                // false and produces the error message.
                                queryView.NeedsRefresh = connection.Commit(transaction);
                                // The grid reloads only if its parent selection is unchanged since
                                // LoadMonths; otherwise NeedsRefresh stays true without a reload
                                // here.
                                if (queryView.NeedsRefresh && parentKey == queryView.ParentView.GetSelectedValue(StringTable.Get(-598187528))) {
                                    queryView.RefreshGrid();
                                }
                                if (queryView.NeedsRefresh) {
                                    DialogService.ShowMessage((System.Windows.Window)this, localizer.Localize(StringTable.Get(-598180837)), localizer.Localize(StringTable.Get(-598051348)), MessageIcon.Information);
                                } else {
                                    DialogService.ShowMessage((System.Windows.Window)this, localizer.Localize(StringTable.Get(-598180830)), localizer.Localize(StringTable.Get(-598051343)), MessageIcon.Error);
                                }
                            } else {
                                connection.Rollback(transaction);
                                DialogService.ShowMessage((System.Windows.Window)this, localizer.Localize(StringTable.Get(-598180830)), localizer.Localize(StringTable.Get(-598051343)), MessageIcon.Error);
                            }
                        } else {
                            connection.Rollback(transaction);
                            DialogService.ShowMessage((System.Windows.Window)this, localizer.Localize(StringTable.Get(-598180830)), localizer.Localize(StringTable.Get(-598051343)), MessageIcon.Error);
                        }
                    } else {
                        connection.Rollback(transaction);
                        DialogService.ShowMessage((System.Windows.Window)this, localizer.Localize(StringTable.Get(-598180830)), localizer.Localize(StringTable.Get(-598051343)), MessageIcon.Error);
                    }
                    // Reached on every non-exception path through the confirmed branch, so the
                    // price query is freed whether the copy succeeded or not.
                    priceQuery.FreeQuery();
                }
            } catch (System.Exception ex) {
                // Rolls back only a transaction that was started, then shows the exception text
                // under the localized error caption.
                if (transaction != null)
                    connection.Rollback(transaction);
                DialogService.ShowMessage((System.Windows.Window)this, localizer.Localize(StringTable.Get(-598180830)), ex.Message, MessageIcon.Error);
            }
        }
    }
}
