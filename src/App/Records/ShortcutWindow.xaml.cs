/*
 * Shows a master view and a detail view of one schema, with the actions each view offers filtered
 * by a permissions string. SetupViews builds the master view over PrimaryPanel and the detail view
 * over SecondaryPanel, takes the window title from the detail view and links the two as parent and
 * child. Two static callbacks receive a QueryView and either run its pending custom command, open
 * an edit window, or open a results panel over the view's owner window.
 */
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Controls;

namespace App.Records {
	/// <summary>
	/// Interaction logic for ShortcutWindow.xaml
	/// </summary>
	public sealed partial class ShortcutWindow : BaseWindow {

		readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));

		string schema;
		/// <summary>
		/// Each character at index 0, 1, 2 or 4 switches one action on when it is 'I'.
		/// </summary>
		string permissions;
		string masterQuery;
		string detailQuery;
		int level;


		QueryView masterView;

		QueryView detailView;

		/// <summary>
		/// Opens over the application's main window; the other constructor takes an explicit owner.
		/// Both store their arguments before SetupViews, which reads them.
		/// </summary>
		public ShortcutWindow(string schemaName, string accessFlags, string masterSource, string detailSource, int depth) {
			Owner = Application.Current.MainWindow;
			InitializeComponent();
        schema = schemaName;
        permissions = accessFlags;
        masterQuery = masterSource;
        detailQuery = detailSource;
        level = depth;
        InitializeComponent();
        SetupViews();
        Show();
        }

		public ShortcutWindow(Window owner, string schemaName, string accessFlags, string masterSource, string detailSource, int depth) {

			InitializeComponent();
        schema = schemaName;
        permissions = accessFlags;
        masterQuery = masterSource;
        detailQuery = detailSource;
        level = depth;
        Owner = owner;
        InitializeComponent();
			SetupViews();
        Show();
        }

		/// <summary>
		/// permissions must hold at least five characters, or the index 4 check throws; with
		/// "IIIII" the master view gets Insert, Return, Delete, F9, F3 and Escape. F3 and Escape
		/// are added whatever the flags say.
		/// </summary>
		private void SetupViews() {
			List<ShortcutBinding> masterActions = new List<ShortcutBinding>();
			if (permissions[0] == 'I') {
				masterActions.Add(new ShortcutBinding { Label = StringTable.Get(-598196612), TriggerKey = Key.Insert });
			}
			if (permissions[1] == 'I') {
				masterActions.Add(new ShortcutBinding { Label = StringTable.Get(-598083527), TriggerKey = Key.Return });
			}
			if (permissions[2] == 'I') {
				masterActions.Add(new ShortcutBinding { Label = StringTable.Get(-598083697), TriggerKey = Key.Delete });
			}
			if (permissions[4] == 'I') {
				masterActions.Add(new ShortcutBinding { Label = StringTable.Get(-598083687), TriggerKey = Key.F9 });
			}

			masterActions.Add(new ShortcutBinding { Label = StringTable.Get(-598083533), TriggerKey = Key.F3 });
			masterActions.Add(new ShortcutBinding { Label = StringTable.Get(-598083379), TriggerKey = Key.Escape });

			masterView = new QueryView(this, connection, schema, permissions, masterQuery, PrimaryPanel, false, masterActions);

			// The detail list repeats the master's keys, ties each to an on-screen button, and
			// adds an F8 action carrying a Copy-mode command whenever index 0 allows insert.
			List<ShortcutBinding> detailActions = new List<ShortcutBinding>();
			if (permissions[0] == 'I') {
				detailActions.Add(new ShortcutBinding { Label = StringTable.Get(-598196612), TriggerButton = InsertButton, TriggerKey = Key.Insert });
			}
			if (permissions[1] == 'I') {
				detailActions.Add(new ShortcutBinding { Label = StringTable.Get(-598083527), TriggerButton = ReturnButton, TriggerKey = Key.Return });
			}
			if (permissions[2] == 'I') {
				detailActions.Add(new ShortcutBinding { Label = StringTable.Get(-598083697), TriggerButton = DeleteButton, TriggerKey = Key.Delete });
			}
			if (permissions[4] == 'I') {
				detailActions.Add(new ShortcutBinding { Label = StringTable.Get(-598083687), TriggerButton = F9Button, TriggerKey = Key.F9 });
			}
			if (permissions[0] == 'I') {
				ActionCommand copyCommand = new ActionCommand();
				copyCommand.Mode = EditMode.Copy;
				detailActions.Add(new ShortcutBinding { Label = StringTable.Get(-598093435), TriggerButton = F8Button, TriggerKey = Key.F8, Command = copyCommand });
			}
			detailActions.Add(new ShortcutBinding { Label = StringTable.Get(-598083533), TriggerButton = F3Button, TriggerKey = Key.F3 });
			detailActions.Add(new ShortcutBinding { Label = StringTable.Get(-598083379), TriggerButton = EscapeButton, TriggerKey = Key.Escape });

			detailView = new QueryView(this, connection, schema, permissions, detailQuery, SecondaryPanel, true, detailActions);

			// The title is read from the detail view once it has been built.
			Title = detailView.GetTitle();

			// Linked in both directions so each view can reach the other.
			detailView.SetParent(masterView);
			masterView.SetChildViews(new List<QueryView> { detailView });
		}

		private void OnFocusFirstRow(object sender, RoutedEventArgs e) {
			PrimaryPanel.RecordGrid.SelectRow(0);
		}

		/// <summary>
		/// Runs the view's pending action: Custom invokes the handler of the action at ScanIndex,
		/// any other mode opens ItemEditWindow3 centered over the view's owner window. Exceptions
		/// are caught and an empty string is returned either way.
		/// </summary>
		public static string ExecuteOrOpen(QueryView view) {
			try {
				if (view.PendingAction == EditMode.Custom) {
					view.Actions[view.ScanIndex].Command.Handler(view);
				}
				else {
					new ItemEditWindow3(view) {
						Owner = view.OwnerWindow,
						WindowStartupLocation = WindowStartupLocation.CenterOwner
					}.Show();
				}
			}
			catch {
			}
			return string.Empty;
		}

		/// <summary>
		/// Opens a QueryPanel for the view, centered over its owner window, and returns an empty
		/// string.
		/// </summary>
		public static string OpenResults(QueryView view) {
			try {
				new QueryPanel(view) {
					Owner = view.OwnerWindow,
					WindowStartupLocation = WindowStartupLocation.CenterOwner
				}.Show();

			}
			catch {
			}
			return string.Empty;
		}
    }
}
