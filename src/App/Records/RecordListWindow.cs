/*
 * Shows a table in two linked QueryViews, a main grid and a related grid, whose grid names come
 * from the alias string split on ';'. The first four characters of tableSelect switch insert,
 * return, delete and F9 shortcuts on when they are 'I'; F3 and Escape are always added. The static
 * handlers take a QueryView and return an empty string: in Action mode they run the current
 * action's command, otherwise they open a window when inserting or when the selected row has a
 * value in a given field. ColorRow paints rows from a packed RGB value.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Media;
using System.Data.SqlClient;
using System.Data;
using Shared;

namespace App.Records {
    public sealed partial class RecordListWindow : BaseWindow {
        #region "Variables"
        QueryView mainView;
        QueryView relatedView;
        readonly string tableName;
        readonly string tableSelect;
        readonly string tableAlias;
        readonly string windowTitle;
        readonly int code;
        readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
        #endregion

        #region "Métodos"
        public RecordListWindow(string fromTable, string fromTableSelect, string fromTableAlias, string title, int cd) {
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            tableName = fromTable;
            tableSelect = fromTableSelect;
            tableAlias = fromTableAlias;
            windowTitle = title;
            code = cd;
            InitializeComponent();
            InitGrids();
            Show();
        }

        /// <summary>
        /// Used with an owner window; the title is left empty and code is zero.
        /// </summary>
        public RecordListWindow(Window window, string fromTable, string fromTableSelect, string fromTableAlias) {
            Owner = window;
            InitializeComponent();
            tableName = fromTable;
            tableSelect = fromTableSelect;
            tableAlias = fromTableAlias;
            windowTitle = string.Empty;
            code = 0;
            InitializeComponent();
            InitGrids();
            Show();
        }

        /// <summary>
        /// tableSelect must have at least four characters and tableAlias at least one ';', or
        /// indexing throws. For "II-I" the main view gets insert, return, F9, F3 and Escape
        /// shortcuts, but no delete.
        /// </summary>
        private void InitGrids() {
            string[] gridNames = tableAlias.Split(';');
            var mainShortcuts = new List<ShortcutBinding>();
            if(tableSelect[0] == 'I') {
                mainShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598196612), TriggerButton = insertButton, TriggerKey = Key.Insert });
            }
            if(tableSelect[1] == 'I') {
                mainShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598083527), TriggerButton = returnButton, TriggerKey = Key.Return });
            }
            if(tableSelect[2] == 'I') {
                mainShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598083697), TriggerButton = deleteButton, TriggerKey = Key.Delete });
            }
            if(tableSelect[3] == 'I') {
                mainShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598083687), TriggerButton = f9Button, TriggerKey = Key.F9 });
            }
            mainShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598083533), TriggerButton = f3Button, TriggerKey = Key.F3 });
            mainShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598083379), TriggerButton = escapeButton, TriggerKey = Key.Escape });
            mainView = new QueryView(this, connection, tableName, tableSelect, gridNames[0], primaryGrid, false, mainShortcuts);
            // Button enablement depends on whether the view defines an action for each mode, not
            // on the tableSelect flags above.
            insertButton.IsEnabled = mainView.FindIndexByMode(EditMode.Insert) >= 0;
            returnButton.IsEnabled = mainView.FindIndexByMode(EditMode.Edit) >= 0;
            deleteButton.IsEnabled = mainView.FindIndexByMode(EditMode.Delete) >= 0;
            f9Button.IsEnabled = mainView.FindIndexByMode(EditMode.Action) >= 0;
            Title = mainView.GetTitle();
            // The related view gets the same flag-driven keys but no trigger buttons.
            var relatedShortcuts = new List<ShortcutBinding>();
            if(tableSelect[0] == 'I') {
                relatedShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598196612), TriggerKey = Key.Insert });
            }
            if(tableSelect[1] == 'I') {
                relatedShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598083527), TriggerKey = Key.Return });
            }
            if(tableSelect[2] == 'I') {
                relatedShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598083697), TriggerKey = Key.Delete });
            }
            if(tableSelect[3] == 'I') {
                relatedShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598083687), TriggerKey = Key.F9 });
            }
            relatedShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598083533), TriggerKey = Key.F3 });
            relatedShortcuts.Add(new ShortcutBinding { Label = StringTable.akd(-598083379), TriggerKey = Key.Escape });
            relatedView = new QueryView(this, connection, tableName, tableSelect, gridNames[1], secondaryGrid, true, relatedShortcuts);
            // The views are linked both ways: the related view records its parent, and the main
            // view lists it as a child.
            relatedView.SetParent(mainView);
            mainView.SetChildViews(new List<QueryView>() { relatedView });
        }
        #endregion

        #region "Events"
        private void OnWindowLoaded(object sender, RoutedEventArgs e) {
            // Selects the first row of the main grid once the window has loaded.
            primaryGrid.RecordGrid.SelectRow(0);
        }

        /// <summary>
        /// Any exception from the command or the new window is swallowed, and an empty string is
        /// returned either way.
        /// </summary>
        public static string OpenFilterWindow(QueryView sender) {
            try {
                if(sender.PendingAction == EditMode.Action) {
                    // Runs the command of the action at ScanIndex, passing the same view.
                    sender.Actions[sender.ScanIndex].Command.cah.Invoke(sender);
                } else if(sender.PendingAction == EditMode.Insert || sender.GetSelectedValue(StringTable.akd(-598203769)) != string.Empty) {
                    new RecordEditWindow31(sender) { Owner = sender.OwnerWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.Show();
                }
            } catch {

            }
            return string.Empty;
        }

        public static string RefreshContext(QueryView sender) {
            // Only shows the view's filter dialog, then returns an empty string.
            sender.ShowFilterDialog();
            return string.Empty;
        }

        public static void ColorRow(QueryView sender, DataGridRowEventArgs e) {
            // Color de acuerdo al campo auxiliar color
            DataGridRow row = e.Row;
            // The item must be an IDataRecord; a value that does not parse, or is zero or below,
            // leaves the background unchanged.
            bool parsed = int.TryParse(((IDataRecord)row.Item)[StringTable.akd(-598211117)].ToString(), out int rowColor);
            if(parsed && rowColor > 0) {
                // Each byte cast keeps the low 8 bits, so 16711680 (0xFF0000) gives red 255, green
                // 0 and blue 0.
                row.Background = new SolidColorBrush(Color.FromRgb((byte)(rowColor >> 16), (byte)(rowColor >> 8), (byte)rowColor));
            }
        }
        /// <summary>
        /// Same flow as OpenFilterWindow, but opens a FindRecordWindow and checks a different
        /// field.
        /// </summary>
        public static string OpenSearchWindow(QueryView sender) {
            try {
                if(sender.PendingAction == EditMode.Action) {
                    sender.Actions[sender.ScanIndex].Command.cah.Invoke(sender);
                } else if(sender.PendingAction == EditMode.Insert || sender.GetSelectedValue(StringTable.akd(-598084088)) != string.Empty) {
                    new FindRecordWindow(sender) { Owner = sender.OwnerWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.Show();
                }
            } catch {

            }
            return string.Empty;
        }

        /// <summary>
        /// Unlike the two handlers above, exceptions here are not caught.
        /// </summary>
        public static string OpenSortWindow(QueryView sender) {
            if(sender.PendingAction == EditMode.Action) {
                sender.Actions[sender.ScanIndex].Command.cah.Invoke(sender);
            } else if(sender.PendingAction == EditMode.Insert || sender.GetSelectedValue(StringTable.akd(-598084090)) != string.Empty) {
                new DetailWindow(sender) { Owner = sender.OwnerWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Opens a RecordEditWindow37 under the same Action, Insert or selected-value rules,
        /// without catching exceptions.
        /// </summary>
        public static string OpenDetailWindow(QueryView sender) {
            if(sender.PendingAction == EditMode.Action) {
                sender.Actions[sender.ScanIndex].Command.cah.Invoke(sender);
            } else if(sender.PendingAction == EditMode.Insert || sender.GetSelectedValue(StringTable.akd(-598084076)) != string.Empty) {
                new RecordEditWindow37(sender) { Owner = sender.OwnerWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.Show();
            }
            return string.Empty;
        }
        #endregion
    }
}
