using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Shared;

namespace App.Records
{
    /// <summary>
    /// The collection of list reports (REPORT01 … REPORT16, and ReportWindow16/17 built on it): a report
    /// is the query definition of its name. The window runs it, shows its rows and prints them as the
    /// lists print. Opened from a grid's command (OpenReportNN) the report takes the grid's selected row
    /// through its definition's link; opened from the menu (RecordWindow) the menu row names the definition.
    /// </summary>
    public partial class ReportCollectionWindow : BaseWindow
    {
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));

        private QueryView view;

        // Menu program: user, rights, the definition named in the menu row (else the report's own), argument, menu number.
        public ReportCollectionWindow(string user, string rights, string report, string argument, int menu)
            : this(user, rights, report, string.Empty)
        {
        }

        protected ReportCollectionWindow(string user, string rights, string report, string ownReport)
        {
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            Open(user, rights, report != string.Empty ? report : ownReport);
            Show();
        }

        // Grid command: the report over the source grid's selected row.
        protected ReportCollectionWindow(QueryView source, string report)
        {
            Owner = source.ActiveWindow ?? source.OwnerWindow;
            InitializeComponent();
            // Only looking is allowed: no insert, change or delete rights, the fifth (view) right set.
            Open((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187931)), string.Empty.PadLeft(4, '-') + StringTable.Get(-598180542), report);
            view.SetParent(source);
            view.RefreshChild(source, view);
            Show();
        }

        private void Open(string user, string rights, string report)
        {
            List<ShortcutBinding> shortcuts = new List<ShortcutBinding>
            {
                new ShortcutBinding { Label = StringTable.Get(-598083533), TriggerKey = Key.F3 },
                new ShortcutBinding { Label = StringTable.Get(-598083379), TriggerKey = Key.Escape },
            };
            view = new QueryView(this, connection, user, rights, report, reportView, false, shortcuts);
            Title = view.GetTitle();
        }

        private static string Open(QueryView source, string report)
        {
            new ReportCollectionWindow(source, report);
            return string.Empty;
        }

        public static string OpenReport01(QueryView view) => Open(view, StringTable.Get(-598104378));

        public static string OpenReport02(QueryView view) => Open(view, StringTable.Get(-598104025));

        public static string OpenReport03(QueryView view) => Open(view, StringTable.Get(-598104291));

        public static string OpenReport04(QueryView view) => Open(view, StringTable.Get(-598104085));

        public static string OpenReport05(QueryView view) => Open(view, StringTable.Get(-598104132));

        public static string OpenReport06(QueryView view) => Open(view, StringTable.Get(-598104567));

        public static string OpenReport07(QueryView view) => Open(view, StringTable.Get(-598104405));

        public static string OpenReport08(QueryView view) => Open(view, StringTable.Get(-598104732));

        public static string OpenReport09(QueryView view) => Open(view, StringTable.Get(-598105082));

        public static string OpenReport10(QueryView view) => Open(view, StringTable.Get(-598104851));

        public static string OpenReport11(QueryView view) => Open(view, StringTable.Get(-598105432));

        public static string OpenReport12(QueryView view) => Open(view, StringTable.Get(-598105646));

        public static string OpenReport13(QueryView view) => Open(view, StringTable.Get(-598105667));

        public static string OpenReport14(QueryView view) => Open(view, StringTable.Get(-598103810));

        public static string OpenReport15(QueryView view) => Open(view, StringTable.Get(-598104248));

        public static string OpenReport16(QueryView view) => Open(view, StringTable.Get(-598105926));

        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            view.ShowFilterDialog();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
