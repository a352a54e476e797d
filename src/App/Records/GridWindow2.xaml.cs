/*
 * Builds a window with two linked query grids over one table: the second grid's view is made a
 * child of the first, and the window title comes from the second. Both constructors store the
 * table settings and call SetupTables after InitializeComponent, so the XAML grids and buttons
 * already exist. They then show the window themselves. SetupTables chooses keyboard shortcuts from
 * characters of the table name and passes each list to its QueryView. The static methods act on
 * the QueryView that raised an action, using its owner window, its selection and the shared
 * connection, and return an empty string on every path.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;

namespace App.Records
{
    /// <summary>Interaction logic for GridWindow2.xaml</summary>
    public sealed partial class GridWindow2 : BaseWindow
    {
        /// <summary>
        /// Read from the shared value store when the instance is created, before either constructor
        /// body runs; the cast throws if the stored value is not a MyConnect.
        /// </summary>
        private MyConnect Conn = (MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
        private QueryView firstView;
        private QueryView secondView;
        private string databaseName;
        private string tableName;
        private string privileges;
        private string windowTitle;
        private int recordId;

        /// <summary>Konstruktor pro závislou tabulku.</summary>
        /// <param name="databaseName">Název databáze, s kterou se bude pracovat.</param>
        /// <param name="tableName">Název tabulky, s kterou se bude pracovat.</param>
        /// <param name="actions">Povolené akce pouze ve formě řetězce ('IUD0C---R' nebo 'IUDXCFS-R')</param>
        /// <param name="title">Titulek okna.</param>
        /// <param name="id">ID záznamu v tabulce (nul, pokud se jedná o tabulku s n-m násobností).</param>
        public GridWindow2(string databaseName, string tableName, string actions, string title, int id)
        {
            Owner = Application.Current.MainWindow;

            // InitializeComponent must run before SetupTables, which uses firstGrid, secondGrid
            // and the buttons created by the XAML.
            InitializeComponent();

            this.databaseName = databaseName;
            this.tableName = tableName;
            // SetupTables splits this on ';' and reads parts 0 and 1, so it must contain at least
            // two parts.
            privileges = StringTable.akd(-598106403);
            windowTitle = title;
            recordId = id;

            SetupTables();

            // The window shows itself, so callers only need to construct it.
            Show();

        } // cons.

        /// <summary>Konstruktor pro n-m tabulku nebo číselník.</summary>
        public GridWindow2(Window owner)
        {
            Owner = owner;

            InitializeComponent();

            // The database name comes from the shared value store, and the record id is zero for
            // this case.
            databaseName = (string)CommonHelpers.GetSharedValue(StringTable.akd(-598187931));
            tableName = StringTable.akd(-598084566);
            privileges = StringTable.akd(-598106403);
            windowTitle = string.Empty;
            recordId = 0;

            SetupTables();

            Show();

        } // cons.

        public static string OpenChildWindow(QueryView sender)
        {
            // The constructor shows the window, so the instance is not kept; sender.ActiveWindow
            // becomes its owner.
            new GridWindow2(sender.ActiveWindow);
            return string.Empty;
        } // proc.

        /// <summary>Nastavení tabulek.</summary>
        private void SetupTables()
        {
            string[] privelieges = privileges.Split(new char[] { ';' });

            List<ShortcutBinding> firstShortcuts = new List<ShortcutBinding>();
            // Shortcuts for the first grid depend on characters 2 and 4 of tableName being 'I'.
            // tableName therefore needs at least five characters, or reading index 4 throws. None
            // of these bindings has a button.
            if (tableName[2] == 'I') { firstShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598083697), TriggerKey = System.Windows.Input.Key.Delete, }); }
            if (tableName[4] == 'I') { firstShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598083687), TriggerKey = System.Windows.Input.Key.F9, }); }
            firstShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598083533), TriggerKey = System.Windows.Input.Key.F3, });
            firstShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598083379), TriggerKey = System.Windows.Input.Key.Escape, });
            firstView = new QueryView(this, Conn, databaseName, tableName, privelieges[0], firstGrid, false, firstShortcuts);

            List<ShortcutBinding> secondShortcuts = new List<ShortcutBinding>();
            // Each shortcut in the second list is bound to a toolbar button as well as a key.
            // Characters 0, 1, 2 and 4 decide which ones are added: a name with 'I' only at index
            // 0 gets Insert and F8, plus the fixed F3 and Escape.
            if (tableName[0] == 'I') { secondShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598196612), TriggerButton = insertButton, TriggerKey = System.Windows.Input.Key.Insert, }); }
            if (tableName[1] == 'I') { secondShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598083527), TriggerButton = enterButton, TriggerKey = System.Windows.Input.Key.Return, }); }
            if (tableName[2] == 'I') { secondShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598083697), TriggerButton = deleteButton, TriggerKey = System.Windows.Input.Key.Delete, }); }
            if (tableName[4] == 'I') { secondShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598083687), TriggerButton = f9Button, TriggerKey = System.Windows.Input.Key.F9, }); }
            // F8 uses the same index-0 condition as Insert but carries an ActionCommand with
            // EditMode.Alt.
            if (tableName[0] == 'I') { secondShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598093435), TriggerButton = f8Button, TriggerKey = System.Windows.Input.Key.F8, Command = new ActionCommand { caj = EditMode.Alt, }, }); }
            secondShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598083533), TriggerButton = f3Button, TriggerKey = System.Windows.Input.Key.F3, });
            secondShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598083379), TriggerButton = escapeButton, TriggerKey = System.Windows.Input.Key.Escape, });
            secondView = new QueryView(this, Conn, databaseName, tableName, privelieges[1], secondGrid, true, secondShortcuts);

            // The title is set only after both views are built and comes from the second view.
            Title = secondView.GetTitle();

            // Linking in both directions lets the second view reach the first through ParentView,
            // as ShowLinkedView does.
            secondView.SetParent(firstView);
            firstView.SetChildViews(new List<QueryView> { secondView });
        } // proc.

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // Once the window has loaded, the first row of the first grid is selected.
            firstGrid.RecordGrid.SelectRow(0);
        } // proc.

        public static string InsertRecord(QueryView sender)
        {
            // Continues when no action is pending or the selected row has a non-empty value in the
            // read column; otherwise nothing happens.
            if (sender.PendingAction == 0 || sender.GetSelectedValue(StringTable.akd(-598187528)) != string.Empty)
            {
                LocalizedStrings nc = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));
                if (DialogService.ConfirmMessage(sender.OwnerWindow, nc.Localize(StringTable.akd(-598106389)), nc.Localize(StringTable.akd(-598106371)), MessageIcon.Question))
                {
                    Shared.MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
                    ReportBuilder l = new ReportBuilder();
                    // The selected index is saved before the change so it can be restored after
                    // the commit marks the view for refresh.
                    int selectedIndex = sender.Grid.SelectedIndex;
                    DbTransaction t = connection.BeginTransaction();
                    // Both parameters are filled inside transaction t: the first from
                    // ReportBuilder.QueryTrimmedField, the second from the selected row. A result
                    // of zero or more counts as success.
                    if (connection.Execute(StringTable.akd(-598106481), new List<QueryParameter> { new QueryParameter { Name = StringTable.akd(-598196090), Value = l.QueryTrimmedField(t, StringTable.akd(-598187662), null), }, new QueryParameter { Name = StringTable.akd(-598196076), Value = sender.GetSelectedValue(StringTable.akd(-598187528)) } }, t) >= 0)
                    {
                        // NeedsRefresh takes the commit result, so the selection is restored only
                        // when the commit returns true.
                        sender.NeedsRefresh = connection.Commit(t);
                        if (sender.NeedsRefresh)
                        {
                            sender.Grid.SelectedIndex = selectedIndex;
                        }
                    }
                    else
                    {
                        // A negative result from Execute undoes the transaction.
                        connection.Rollback(t);
                    }
                }
            }
            return string.Empty;
        } // proc.

        public static string ShowDetails(QueryView sender)
        {
            if (sender.PendingAction == 0 || sender.GetSelectedValue(StringTable.akd(-598196090)) != string.Empty)
            {
                RecordEditWindow25 w = new RecordEditWindow25(sender) { Owner = sender.OwnerWindow, };
                // The edit window is shown only if it reports itself open after construction.
                if (w.isOpen)
                {
                    w.Show();
                }
            }
            return string.Empty;
        } // proc.

        public static string ShowLinkedView(QueryView sender)
        {
            // Reads the selection of the parent view, not of sender, so sender must have a
            // ParentView.
            new QueryReportWindow(sender.OwnerWindow, sender.ParentView.GetSelectedValue(StringTable.akd(-598187528)));
            return string.Empty;
        } // proc.

        public static string ShowPreview(QueryView sender)
        {
            // The preview window is owned by the window that owns the sender's grid.
            PostingWindow mc = new PostingWindow(sender) { Owner = sender.OwnerWindow, };
            mc.Show();
            return string.Empty;
        } // proc.
    } // cls.
}
