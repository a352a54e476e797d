/*
 * Builds a four-level set of linked query views in one window: a main view over FirstPanel, two
 * views over SecondPanel and ThirdPanel that hang off it, and a fourth view over FourthPanel that
 * hangs off the third. All four share the connection from the shared-value store and the same
 * schema value, and each gets its own list of F9, F3 and Escape shortcuts. The views are built and
 * wired in the constructor, so the window is usable as soon as it exists.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace App.Records {
	/// <summary>
	/// Interaction logic for MenuWindow.xaml
	/// </summary>
	public sealed partial class MenuWindow : BaseWindow {
		/// <summary>
		/// Connection read once from the shared-value store when the window is constructed, then
		/// handed to every view below.
		/// </summary>
		readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
		QueryView mainView;
		QueryView sideView;
		QueryView detailView;
		QueryView subDetailView;

		public MenuWindow() {
			InitializeComponent();
			SetupViews();
		}

		private void SetupViews() {
			// Each view gets its own list instance, even though the three entries are the same, so
			// no two views share one list.
			List<ShortcutBinding> mainActions = new ();
			mainActions.Add(new ShortcutBinding { Label = StringTable.Get(-598083687), TriggerKey = Key.F9 });
			mainActions.Add(new ShortcutBinding { Label = StringTable.Get(-598083533), TriggerKey = Key.F3 });
			mainActions.Add(new ShortcutBinding { Label = StringTable.Get(-598083379), TriggerKey = Key.Escape });
			// Only the main view passes false for the flag that the three dependent views pass as
			// true.
			mainView = new(this, connection, (string)CommonHelpers.GetSharedValue(StringTable.Get(-598187931)), StringTable.Get(-598084566), StringTable.Get(-598084570), FirstPanel, false, mainActions);

			List<ShortcutBinding> sideActions = new ();
			sideActions.Add(new ShortcutBinding { Label = StringTable.Get(-598083687), TriggerKey = Key.F9 });
			sideActions.Add(new ShortcutBinding { Label = StringTable.Get(-598083533), TriggerKey = Key.F3 });
			sideActions.Add(new ShortcutBinding { Label = StringTable.Get(-598083379), TriggerKey = Key.Escape });
			sideView = new(this, connection, (string)CommonHelpers.GetSharedValue(StringTable.Get(-598187931)), StringTable.Get(-598084566), StringTable.Get(-598084560), SecondPanel, true, sideActions);

			List<ShortcutBinding> detailActions = new ();
			detailActions.Add(new ShortcutBinding { Label = StringTable.Get(-598083687), TriggerKey = Key.F9 });
			detailActions.Add(new ShortcutBinding { Label = StringTable.Get(-598083533), TriggerKey = Key.F3 });
			detailActions.Add(new ShortcutBinding { Label = StringTable.Get(-598083379), TriggerKey = Key.Escape });
			detailView = new(this, connection, (string)CommonHelpers.GetSharedValue(StringTable.Get(-598187931)), StringTable.Get(-598084566), StringTable.Get(-598084406), ThirdPanel, true, detailActions);

			List<ShortcutBinding> subDetailActions = new ();
			subDetailActions.Add(new ShortcutBinding { Label = StringTable.Get(-598083687), TriggerKey = Key.F9 });
			subDetailActions.Add(new ShortcutBinding { Label = StringTable.Get(-598083533), TriggerKey = Key.F3 });
			subDetailActions.Add(new ShortcutBinding { Label = StringTable.Get(-598083379), TriggerKey = Key.Escape });
			subDetailView = new(this, connection, (string)CommonHelpers.GetSharedValue(StringTable.Get(-598187931)), StringTable.Get(-598084566), StringTable.Get(-598084412), FourthPanel, true, subDetailActions);

			// Links are set in both directions, parent to children and each child to its parent;
			// the third view is both a child of the main view and the parent of the fourth.
			mainView.SetChildViews(new List<QueryView> { sideView, detailView });
			sideView.SetParent(mainView);
			detailView.SetParent(mainView);
			detailView.SetChildViews(new List<QueryView> { subDetailView });
			subDetailView.SetParent(detailView);
		}


		/// <summary>
		/// Selects the first row of the main panel's grid.
		/// </summary>
		private void OnFocusFirstRow(object sender, RoutedEventArgs e) {
			FirstPanel.RecordGrid.SelectRow(0);
        }
    }
}
