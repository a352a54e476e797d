/*
 * Opens a window with two linked QueryView grids that share one connection taken from a shared
 * value. The constructor stores its arguments, and BuildViews creates a primary and a secondary
 * view with their keyboard shortcuts and makes the secondary a child of the primary. The window is
 * shown only after that. The static ExecuteAction carries out a view's pending action: it either
 * runs a custom command or opens a record window.
 */
using System;
using System.Windows; // Application, WindowStartupLocation
using System.Windows.Input; // Key
using Shared;
using System.Collections.Generic;

namespace App.Records
{
    /// <summary>
    /// Interaction logic for ShortcutDialogWindow.xaml
    /// </summary>
    public sealed partial class ShortcutDialogWindow : BaseWindow
    {
        private QueryView primaryView;
        private QueryView secondaryView;
        private string dialogKey;
        private string accessFlags;
        private string sourceList;
        private string extraText;
        private int extraValue;

        /// <summary>
        /// This field initializer runs before either constructor body, so the connection is ready
        /// when BuildViews passes it to both views.
        /// </summary>
        private Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue("2Bhyl0JfUYtHsbV7l7D2");
        // Constructors
        public ShortcutDialogWindow(string b, string e, string g, string r, int @as)
        {
            this.Owner = Application.Current.MainWindow;
            InitializeComponent();

            dialogKey = b;
            accessFlags = e;
            sourceList = g;
            extraText = r;
            extraValue = @as;

            this.BuildViews();
            this.Show();
        }

        public ShortcutDialogWindow(Window b, string e, string g, string r, string @as, int by)
        {
            this.Owner = b;
            InitializeComponent();

            dialogKey = e;
            accessFlags = g;
            sourceList = r;
            extraText = @as;
            extraValue = by;

            this.BuildViews();
            this.Show();
        }

        private void BuildViews()
        {

            // The source list needs at least two parts separated by ';' and accessFlags needs at
            // least four characters, or the indexing below throws.
            string[] sources = sourceList.Split(';');
            System.Collections.Generic.List<ShortcutBinding> bindings;

            // shortcuts of the primary view
            bindings = new System.Collections.Generic.List<ShortcutBinding>();
            // Each of the first four flag positions adds one optional shortcut when it holds 'I';
            // F3 and Escape are always added. For example, the flags "IxIx" give Insert, Delete,
            // F3 and Escape.
            if (accessFlags[0] == 'I') bindings.Add(new ShortcutBinding() { Label = "2BlckJfUYtHsbV7lllm2", TriggerKey = Key.Insert });
            if (accessFlags[1] == 'I') bindings.Add(new ShortcutBinding() { Label = "2BlckJfUYtHsbV7lJlwsJ9", TriggerKey = Key.Return });
            if (accessFlags[2] == 'I') bindings.Add(new ShortcutBinding() { Label = "2BlckJfUYtHsbV7lJlwsHI", TriggerKey = Key.Delete });
            if (accessFlags[3] == 'I') bindings.Add(new ShortcutBinding() { Label = "2BlckJfUYtHsbV7lJlwsHJ", TriggerKey = Key.F9 });
            bindings.Add(new ShortcutBinding() { Label = "2BlckJfUYtHsbV7lJlwsZ6", TriggerKey = Key.F3 });
            bindings.Add(new ShortcutBinding() { Label = "2BlckJfUYtHsbV7lJlwsZ4", TriggerKey = Key.Escape });


            primaryView = new QueryView(this, connection, dialogKey, accessFlags, sources[0], PrimaryGrid, false, bindings);
            // This title is replaced below by the secondary view's title, which is the one the
            // window keeps.
            this.Title = primaryView.GetTitle();

            // shortcuts of the secondary view, tied to the buttons
            bindings = new System.Collections.Generic.List<ShortcutBinding>();
            // These are the same shortcuts as in the primary view, but each is also tied to its
            // button on the window.
            if (accessFlags[0] == 'I') bindings.Add(new ShortcutBinding() { Label = "2BlckJfUYtHsbV7lllm2", TriggerButton = InsertButton, TriggerKey = Key.Insert });
            if (accessFlags[1] == 'I') bindings.Add(new ShortcutBinding() { Label = "2BlckJfUYtHsbV7lJlwsJ9", TriggerButton = ReturnButton, TriggerKey = Key.Return });
            if (accessFlags[2] == 'I') bindings.Add(new ShortcutBinding() { Label = "2BlckJfUYtHsbV7lJlwsHI", TriggerButton = DeleteButton, TriggerKey = Key.Delete });
            if (accessFlags[3] == 'I') bindings.Add(new ShortcutBinding() { Label = "2BlckJfUYtHsbV7lJlwsHJ", TriggerButton = F9Button, TriggerKey = Key.F9 });
            bindings.Add(new ShortcutBinding() { Label = "2BlckJfUYtHsbV7lJlwsZ6", TriggerButton = F3Button, TriggerKey = Key.F3 });
            bindings.Add(new ShortcutBinding() { Label = "2BlckJfUYtHsbV7lJlwsZ4", TriggerButton = EscapeButton, TriggerKey = Key.Escape });


            secondaryView = new QueryView(this, connection, dialogKey, accessFlags, sources[1], SecondaryGrid, true, bindings);

            // Each button is enabled only when FindIndexByMode finds an entry for that mode (an
            // index of zero or more), whatever the flags above say.
            InsertButton.IsEnabled = (secondaryView.FindIndexByMode(EditMode.Insert) >= 0);
            ReturnButton.IsEnabled = (secondaryView.FindIndexByMode(EditMode.Edit) >= 0);
            DeleteButton.IsEnabled = (secondaryView.FindIndexByMode(EditMode.Delete) >= 0);
            F9Button.IsEnabled = (secondaryView.FindIndexByMode(EditMode.Custom) >= 0);

            this.Title = secondaryView.GetTitle();

            // The link goes both ways: the secondary view gets the primary as its parent, and the
            // primary gets a one-item child list.
            secondaryView.SetParent(primaryView);
            primaryView.SetChildViews(new System.Collections.Generic.List<QueryView>() { secondaryView });
        }

        private void FirstRecord_Click(object b, RoutedEventArgs e)
        {
            this.PrimaryGrid.RecordGrid.SelectRow(0);
        }

        public static string ExecuteAction(QueryView b)
        {
            try
            {
                // A custom action runs the command at ScanIndex and passes it the view. Otherwise
                // a record window opens for an insert, or for any other mode only when the
                // selected value of the given column is not empty.
                if (b.PendingAction == EditMode.Custom)
                    b.Actions[b.ScanIndex].Command.Handler(b);
                else if (b.PendingAction == EditMode.Insert || b.GetSelectedValue("2BlckJfUYsx_mtr2A") != string.Empty)
                {
                    // The record window is owned by the view's owner window, centered on it, and
                    // shown modelessly.
                    new PrimaryRecordWindow(b)
                    {
                        Owner = b.OwnerWindow,
                        // Set window start position to parent's center
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    }.Show();
                }
            }
            catch
            { }
            // Any exception above is discarded, and the result is an empty string whichever branch
            // ran.
            return string.Empty
            ;
        }
    }
}
