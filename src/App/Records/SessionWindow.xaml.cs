/*
 * Shows one customer's query results in a WPF window as a master grid and a detail grid that are
 * linked as parent and child. Both constructors store the customer identifier, the action flags
 * and the list specification, then call Tablee and show the window. Tablee builds keyboard
 * shortcuts from the flags and creates one QueryView per grid. The two views share the connection
 * read from the shared store. Once the window has loaded, the first master row is selected.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace App.Records
{
    public sealed partial class SessionWindow : BaseWindow
    {
        QueryView PaymentListSet;
        QueryView PaymentListSetDetail;
        /// <summary>
        /// Read from the shared value store under the key "sql" when the window is constructed, and
        /// passed to both views.
        /// </summary>
        MyConnect myconnect = (MyConnect)CommonHelpers.GetSharedValue("sql");
        /// <summary>
        /// InteractionButtons is read by position. Characters 0 to 3 turn on Insert, Enter, Delete
        /// and Activate when they equal 'I', so the string needs at least four characters or Tablee
        /// throws IndexOutOfRangeException.
        /// </summary>
        string CustomerID, InteractionButtons, ListButtons, ListButtonsDetail;
        int type;
        /// <summary>
        /// Owned by the application's main window and sets up the detail list from
        /// ListButtonsDetail and the given type.
        /// </summary>
        public SessionWindow(string barsCode, string Key, string ListButtons, string ListButtonsDetail,int type)
        {
            this.Owner = Application.Current.MainWindow;
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            this.CustomerID = barsCode;
            this.InteractionButtons = Key;
            this.ListButtons = ListButtons;
            this.ListButtonsDetail = ListButtonsDetail;
            this.type=type;
            InitializeComponent();
            this.Tablee();
            Show();
        }
        /// <summary>
        /// Uses the caller's owner window, an empty detail list and type 0.
        /// </summary>
        public SessionWindow(Window Owner ,string barsCode, string Key, string ListButtons)
        {
            this.Owner = Owner;
            InitializeComponent();
            this.CustomerID = barsCode;
            this.InteractionButtons = Key;
            this.ListButtons = ListButtons;
            this.ListButtonsDetail =string.Empty;
            this.type = 0;

            InitializeComponent();
            this.Tablee();
            Show();
        }
        private void Tablee()
        {
            // The list specification needs at least one ';'. For example, "A;B" gives "A" to the
            // master view and "B" to the detail view, but with no ';' the read of listB[1] throws.
            string[] listB = ListButtons.Split(';');

            List<ShortcutBinding> ButtonSetMaster = new List<ShortcutBinding>();
            // For example, with the flags "IxIx" only Insert and Delete are added, because any
            // character other than 'I' leaves a shortcut out.
            if (InteractionButtons[0] == 'I')
                ButtonSetMaster.Add(new ShortcutBinding { Label = "Insert", TriggerButton = InsertButton,TriggerKey=Key.Insert });
            if (InteractionButtons[1] == 'I')
                ButtonSetMaster.Add(new ShortcutBinding { Label = "Enter", TriggerButton = ReturnButton,TriggerKey=Key.Return });
            if (InteractionButtons[2] == 'I')
                ButtonSetMaster.Add(new ShortcutBinding { Label = "Delete", TriggerButton = DeleteButton, TriggerKey = Key.Delete });
            if (InteractionButtons[3] == 'I')
                ButtonSetMaster.Add(new ShortcutBinding { Label = "Activate", TriggerButton = btnEditAct, TriggerKey = Key.F9 });
            // Refresh and Escape are added whatever the flags are.
            ButtonSetMaster.Add(new ShortcutBinding { Label = "RefreshButtons", TriggerButton = F3Button,TriggerKey=Key.F3 });
            ButtonSetMaster.Add(new ShortcutBinding { Label = "Esc", TriggerButton = EscapeButton, TriggerKey = Key.Escape });


            PaymentListSet = new QueryView(this, myconnect, CustomerID, InteractionButtons, listB[0], PrimaryView, false, ButtonSetMaster);
            // A flag only adds the shortcut. Each button is enabled only if the master view
            // reports an index of at least zero for that edit mode.
            InsertButton.IsEnabled = PaymentListSet.FindIndexByMode(EditMode.Insert) >= 0;
            ReturnButton.IsEnabled = PaymentListSet.FindIndexByMode(EditMode.Edit) >= 0;
            DeleteButton.IsEnabled = PaymentListSet.FindIndexByMode(EditMode.Delete) >= 0;
            btnEditAct.IsEnabled = PaymentListSet.FindIndexByMode(EditMode.Activate) >= 0;

            Title = PaymentListSet.GetTitle();
            // The detail bindings map keys to labels but set no TriggerButton.
            List<ShortcutBinding> ButtonSetDetail = new List<ShortcutBinding>();
            if (InteractionButtons[0] == 'I')
                ButtonSetDetail.Add(new ShortcutBinding { Label = "Insert", TriggerKey = Key.Insert });
            if (InteractionButtons[1] == 'I')
                ButtonSetDetail.Add(new ShortcutBinding { Label = "Enter", TriggerKey = Key.Return });
            if (InteractionButtons[2] == 'I')
                ButtonSetDetail.Add(new ShortcutBinding { Label = "Delete", TriggerKey = Key.Delete });
            if (InteractionButtons[3] == 'I')
                ButtonSetDetail.Add(new ShortcutBinding { Label = "Activate", TriggerKey = Key.F9 });
            ButtonSetDetail.Add(new ShortcutBinding { Label = "RefreshButtons", TriggerKey = Key.F3 });
            ButtonSetDetail.Add(new ShortcutBinding { Label = "Esc", TriggerKey = Key.Escape });
            // Passes true where the master view passes false and binds to SecondaryView.
            PaymentListSetDetail = new QueryView(this, myconnect, CustomerID, InteractionButtons, listB[1], SecondaryView, true, ButtonSetDetail);
            // Links the views both ways: the detail view knows its parent, and the master view
            // lists it as its only child.
            PaymentListSetDetail.SetParent(PaymentListSet);
            PaymentListSet.SetChildViews(new List<QueryView>() { PaymentListSetDetail });
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Selects the first master row after loading, once the grids exist.
            PrimaryView.RecordGrid.SelectRow(0);
        }
        public static string DescribeSession(QueryView PaymentList)
        {
            return string.Empty;
        }
    }
}
