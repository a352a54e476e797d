/*
 * Shows a two-pane records window. The constructor stores its settings, then SetupViews builds a
 * main QueryView on the left grid and a detail QueryView on the right grid, and links the detail
 * view as the main view's child. The first four characters of the flag string decide which
 * shortcut keys each view gets, and the main view's actions decide which buttons are enabled. Each
 * static Open method takes a QueryView: in Execute mode it runs the action at ScanIndex, and
 * otherwise it opens its own editor window over that view.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Shared;

namespace App.Records
{
    /// <summary>
    /// Logika vzaimodejstviya dlya GridWindow.xaml
    /// </summary>
 
        public sealed partial class GridWindow : BaseWindow
    {

        /// <summary>
        /// Read from the shared store when the window is created, before the constructor body runs,
        /// so SetupViews can pass one connection to both views.
        /// </summary>
        private MyConnect mcn = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671)); //подключение connect

		/// <summary>
		/// The settings must be stored before SetupViews runs, and SetupViews must come after
		/// InitializeComponent because it uses the grids and buttons that call creates. str_crd
		/// needs at least four characters, or the indexing in SetupViews throws.
		/// </summary>
		public GridWindow(string str_form, string str_crd, string str_fld, string str_buttons, int int_cfv)
		{
			base.Owner = Application.Current.MainWindow;
			formName = str_form;
			cardFlags = str_crd;
			fieldList = str_fld;
			buttonList = str_buttons;
			cfv = int_cfv;
			InitializeComponent();
			this.SetupViews();
			base.Show();
		}

		private void SetupViews()
		{
			List<ShortcutBinding> list = new List<ShortcutBinding>();
			// Each of the first four flag positions adds its shortcut only when it holds 'I'. For
			// the flags "IIXI" the list gets Insert, Return and F9, followed by F3 and Escape,
			// which are always added.
			if (cardFlags[0] == 'I')
			{
				list.Add(new ShortcutBinding { Label = StringTable.Get(-598196612), TriggerButton = insertButton, TriggerKey = Key.Insert });
			}
			if (cardFlags[1] == 'I')
			{
				list.Add(new ShortcutBinding { Label = StringTable.Get(-598083527), TriggerButton = returnButton, TriggerKey = Key.Return });
			}
			if (cardFlags[2] == 'I')
			{
				list.Add(new ShortcutBinding { Label = StringTable.Get(-598083697), TriggerButton = deleteButton, TriggerKey = Key.Delete });
			}
			if (cardFlags[3] == 'I')
			{
				list.Add(new ShortcutBinding { Label = StringTable.Get(-598083687), TriggerButton = f9Button, TriggerKey = Key.F9 });
			}
			list.Add(new ShortcutBinding { Label = StringTable.Get(-598083533), TriggerButton = f3Button, TriggerKey = Key.F3 });
			list.Add(new ShortcutBinding { Label = StringTable.Get(-598083379), TriggerButton = escapeButton, TriggerKey = Key.Escape });
			this.mainView = new QueryView(this, this.mcn, this.formName, this.cardFlags, this.fieldList, this.leftGrid, false, list); //создание QueryView
			// These buttons are enabled from the main view's actions alone, not from the flags. A
			// negative index from FindIndexByMode disables the button.
			this.insertButton.IsEnabled = (this.mainView.FindIndexByMode(EditMode.Insert) >= 0);
			this.returnButton.IsEnabled = (this.mainView.FindIndexByMode(EditMode.Update) >= 0);
			this.deleteButton.IsEnabled = (this.mainView.FindIndexByMode(EditMode.Delete) >= 0);
			this.f9Button.IsEnabled = (this.mainView.FindIndexByMode(EditMode.Execute) >= 0);
			base.Title = this.mainView.GetTitle();
			// The detail view gets the same flag-driven keys but no TriggerButton, so its
			// shortcuts are not tied to this window's buttons.
			List<ShortcutBinding> list2 = new List<ShortcutBinding>();
			if (cardFlags[0] == 'I')
			{
				list2.Add(new ShortcutBinding { Label = StringTable.Get(-598196612), TriggerKey = Key.Insert });
			}
			if (cardFlags[1] == 'I')
			{
				list2.Add(new ShortcutBinding { Label = StringTable.Get(-598083527), TriggerKey = Key.Return });
			}
			if (cardFlags[2] == 'I')
			{
				list2.Add(new ShortcutBinding { Label = StringTable.Get(-598083697), TriggerKey = Key.Delete });
			}
			if (cardFlags[3] == 'I')
			{
				list2.Add(new ShortcutBinding { Label = StringTable.Get(-598083687), TriggerKey = Key.F9 });
			}
			list2.Add(new ShortcutBinding { Label = StringTable.Get(-598083533), TriggerKey = Key.F3 });
			list2.Add(new ShortcutBinding { Label = StringTable.Get(-598083379), TriggerKey = Key.Escape });
			// The detail view is built from buttonList instead of fieldList, sits on the right
			// grid, and is passed true where the main view gets false.
			this.detailView = new QueryView(this, this.mcn, this.formName, this.cardFlags, this.buttonList, this.rightGrid, true, list2); //создание QueryView
			// The link is set in both directions: the detail view knows its parent, and the main
			// view lists it as its only child.
			this.detailView.SetParent(this.mainView);
			this.mainView.SetChildViews(new List<QueryView>
			{
				this.detailView
			});
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			this.leftGrid.RecordGrid.SelectRow(0);
		}

		/// <summary>
		/// All five Open methods work the same way and differ only in the window they open. In
		/// Execute mode, the callback of the action at view.ScanIndex runs with the view. Otherwise
		/// the editor is shown without blocking, centred on the view's owner. Any exception,
		/// including one from a bad ScanIndex, is swallowed.
		/// </summary>
		public static string OpenItemDetail(QueryView view)
		{
			try
			{
				if (view.PendingAction == EditMode.Execute)
				{
					view.Actions[view.ScanIndex].Command.Callback.Invoke(view);
				}
				else
				{
					new RecordEditorWindow3(view)
					{
						Owner = view.OwnerWindow,
						WindowStartupLocation = WindowStartupLocation.CenterOwner
					}.Show();
				}
			}
			catch
			{
			}
			// The result is always an empty string, whether or not an exception was caught.
			return string.Empty;
		}

		public static string OpenItemList(QueryView view)
		{
			try
			{
				if (view.PendingAction == EditMode.Execute)
				{
					view.Actions[view.ScanIndex].Command.Callback.Invoke(view);
				}
				else
				{
					new ItemEditWindow(view)
					{
						Owner = view.OwnerWindow,
						WindowStartupLocation = WindowStartupLocation.CenterOwner
					}.Show();
				}
			}
			catch
			{
			}
			return string.Empty;
		}

		public static string OpenItemSearch(QueryView view)
		{
			try
			{
				if (view.PendingAction == EditMode.Execute)
				{
					view.Actions[view.ScanIndex].Command.Callback.Invoke(view);
				}
				else
				{
					new CodeWindow(view)
					{
						Owner = view.OwnerWindow,
						WindowStartupLocation = WindowStartupLocation.CenterOwner
					}.Show();
				}
			}
			catch
			{
			}
			return string.Empty;
		}

		public static string OpenItemHistory(QueryView view)
		{
			try
			{
				if (view.PendingAction == EditMode.Execute)
				{
					view.Actions[view.ScanIndex].Command.Callback.Invoke(view);
				}
				else
				{
					new RecordEditWindow11(view)
					{
						Owner = view.OwnerWindow,
						WindowStartupLocation = WindowStartupLocation.CenterOwner
					}.Show();
				}
			}
			catch
			{
			}
			return string.Empty;
		}

		public static string OpenItemReport(QueryView view)
		{
			try
			{
				if (view.PendingAction == EditMode.Execute)
				{
					view.Actions[view.ScanIndex].Command.Callback.Invoke(view);
				}
				else
				{
					new MultiFieldEditWindow(view)
					{
						Owner = view.OwnerWindow,
						WindowStartupLocation = WindowStartupLocation.CenterOwner
					}.Show();
				}
			}
			catch
			{
			}
			return string.Empty;
		}

		private QueryView mainView;

		private QueryView detailView;

		private string formName;

		private string cardFlags;

		private string fieldList;

		private string buttonList;

		private int cfv;
	}
}
