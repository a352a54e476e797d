/*
 * Opens a record-list window over a data table and wires its shortcuts into a QueryView that
 * drives the grid. Both constructors store the window settings, call Setup and then show the
 * window. Setup builds the shortcut list from a per-position flag string and hands it to a new
 * QueryView. The static methods take a QueryView and open a further window from it: another list
 * window, a record editor or a commission window. Each of them returns an empty string.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace App.Records
{
    public sealed partial class MainMenuWindow : BaseWindow
    {
        private string dataTable;
        /// <summary>
        /// Each character enables one operation when it is 'I'. Setup reads positions 0, 1, 2 and
        /// 4, so the string needs at least five characters.
        /// </summary>
        private string enabledOperations;
        private string readOnlyRecords;
        private string indexName;
        private int keySort;

        private Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue("sql");
        private QueryView view;

        public MainMenuWindow(
            string data_table,
            string operations_enable,
            string records_read_only,
            string index_name,
            int key_sort
        )

        {
            // Owner is taken from the application's main window here; the other constructor takes
            // it from its caller instead.
            this.Owner = Application.Current.MainWindow;

            InitializeComponent();

            this.dataTable = data_table;
            this.enabledOperations = operations_enable;
            this.readOnlyRecords = records_read_only;
            this.indexName = index_name;
            this.keySort = key_sort;

            this.Setup();

            this.Show();
        }

        public MainMenuWindow(Window owner)
        {
            this.Owner = owner;

            InitializeComponent();

            // All nine positions are 'I', so every operation Setup checks is on. The table name
            // comes from shared state rather than from a parameter.
            this.dataTable = (string)CommonHelpers.GetSharedValue("ll11lIl1lIli.mqd.2");
            this.enabledOperations = "IIIIIIIII";
            this.readOnlyRecords = string.Empty;
            this.indexName = string.Empty;
            this.keySort = 0;

            this.Setup();

            this.Show();
        }

        private void Setup()
        {
            List<ShortcutBinding> operinfs = new List<ShortcutBinding>();

            // Position 0 gates this insert binding and also the F8 replace binding below, so
            // clearing it removes both.
            if (this.enabledOperations[0] == 'I')
            {
                operinfs.Add(new ShortcutBinding
                    { Label = "ln_insert",
                      TriggerButton = this.InsertButton,
                      TriggerKey = Key.Insert
                    }
                );
            }

            if (this.enabledOperations[1] == 'I')
            {
                operinfs.Add(new ShortcutBinding
                    { Label = "ln_edit",
                      TriggerButton = this.ReturnButton,
                      TriggerKey = Key.Return
                    }
                );
            }

            if (this.enabledOperations[2] == 'I')
            {
                operinfs.Add(new ShortcutBinding
                    { Label = "ln_delete",
                      TriggerButton = this.DeleteButton,
                      TriggerKey = Key.Delete
                    }
                );
            }

            if (this.enabledOperations[4] == 'I')
            {
                operinfs.Add(new ShortcutBinding
                    { Label = "ln_print",
                      TriggerButton = this.F9Button,
                      TriggerKey = Key.F9
                    }
                );
            }

            // Replace is the only binding that carries its own command, an ActionCommand set to
            // EditMode.Replace.
            if (this.enabledOperations[0] == 'I')
            {
                ActionCommand rd = new ActionCommand();
                rd.Mode = EditMode.Replace;
                operinfs.Add(new ShortcutBinding
                    { Label = "ln_replace",
                      TriggerButton = this.F8Button,
                      TriggerKey = Key.F8,
                      Command = rd
                    }
                );
            }

            // Select and exit are added whatever the flags say. Example: with flags "I..I."
            // position 3 is never read, so the list is insert, replace, select, exit.
            operinfs.Add(new ShortcutBinding
                { Label = "ln_select",
                  TriggerButton = this.F3Button,
                  TriggerKey = Key.F3
                }
            );

            operinfs.Add(new ShortcutBinding
                { Label = "ln_exit",
                  TriggerButton = this.EscapeButton,
                  TriggerKey = Key.Escape
                }
            );

            // The title is read back from the view, so it can only be set after the view has been
            // created.
            this.view =
                new QueryView(
                    this,
                    this.connection,
                    this.dataTable,
                    this.enabledOperations,
                    this.readOnlyRecords,
                    Host,
                    false, operinfs
                );

            this.Title = this.view.GetTitle();
        }

        private void F8Button_Click(object sender, RoutedEventArgs e)
        {
            // Moves the host grid's selection to the first row.
            Host.RecordGrid.SelectRow(0);
        }

        /// <summary>
        /// The owner-only constructor uses its default settings and shows the window itself, so no
        /// reference needs to be kept.
        /// </summary>
        public static string OpenMainWindow(QueryView source)
        {
            new MainMenuWindow(source.ActiveWindow);
            return string.Empty;
        }

        public static string OpenRecordEditor(QueryView source)
        {
            // A pending print runs the command of the action at the view's ScanIndex instead of
            // opening an editor.
            if (source.PendingAction == EditMode.Print)
            {
                source.Actions[source.ScanIndex].Command.Execute(source);
            }
            else if (
               source.PendingAction == EditMode.Add
                 ||
               source.GetSelectedValue("MSH_LIST_NUM") != string.Empty
                )
            {
                // The editor opens only for Add or when the selected row has a non-empty
                // MSH_LIST_NUM; otherwise nothing opens.
                new RecordEditWindow35(source)
                {
                    Owner = source.OwnerWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            }
            return string.Empty;
        }

        public static string OpenDetailWindow(QueryView source)
        {
            // Unlike the editor, this window is not centred on its owner.
            new CommissionWindow(source)
            {
                Owner = source.OwnerWindow
            }.Show();
            return string.Empty;
        }
    }
}
