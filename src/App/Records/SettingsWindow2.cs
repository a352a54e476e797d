/*
 * Builds a settings window that fills its text boxes, check boxes and combo boxes from values
 * returned by reports.SaveEntry, and writes them back inside database transactions. The
 * constructor loads everything through LoadSettings and then shows the window, so creating an
 * instance is enough to open it. LoadSettings computes rootPath and the folder list that
 * LoadImages and the folder combo box's selection handler depend on. Two save handlers each open a
 * transaction, issue one QueryTrimmedField call per control, and commit at the end. Other buttons
 * open child windows or prompt dialogs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Shared;

namespace App.Records
{
	public sealed partial class SettingsWindow2 : BaseWindow
	{
		/// <summary>
		/// Holds one list that backs all nine slot combo boxes, so their SelectedIndex values all
		/// index into the same items.
		/// </summary>
		private List<LookupItem> slotItems;

		/// <summary>
		/// Backs FolderComboBox; LoadImages indexes it by the combo box's selected position.
		/// </summary>
		private List<LookupItem> folderItems;

		/// <summary>
		/// Set once by LoadSettings to the parent directory of a shared path value, and passed to
		/// every LoadImages call.
		/// </summary>
		private string rootPath;

		private string code;

		private string caption;

		private string option;

		private int level;

		private readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));

		/// <summary>
		/// This one collection is cleared and refilled on each image load rather than replaced, so
		/// ImageListView keeps the same source object.
		/// </summary>
		private ObservableCollection<ImageItem> images = new ObservableCollection<ImageItem>();

		private CommonHelpers helpers = new CommonHelpers();

		/// <summary>
		/// Taken from the shared store when the window is built; SaveSlotsButton_Click uses it,
		/// while FolderSaveButton_Click fetches its own.
		/// </summary>
		private MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue("sql");

		private ReportBuilder reports = new ReportBuilder();

		private MarkupTree markupTree = new MarkupTree();

		public SettingsWindow2(string code, string caption, string option, string extra, int level)
		{
			// Owner is set before the layout loads, and Show is the last call, so the window is
			// already populated when it appears.
			base.Owner = Application.Current.MainWindow;
			this.code = code;
			this.caption = caption;
			this.option = option;
			this.level = level;
			InitializeComponent();
			LoadSettings();
			Show();
		}

		private void LoadSettings()
		{
			// The index array starts at zero and is set to -1 in the loop below; array2 holds the
			// nine strings that MatchIndexedItems compares against slotItems.
			int[] array = new int[9];
			string[] array2 = new string[]
			{
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty
			};
			MenuBar.CancelButton.Click += new RoutedEventHandler(OpenSearchWindow);
			GeneralTextBox1.Text = reports.SaveEntry("万", null, null, null);
			GeneralTextBox2.Text = reports.SaveEntry("万", null, null, null);
			GeneralTextBox3.Text = reports.SaveEntry("万", null, null, null);
			GeneralTextBox4.Text = reports.SaveEntry("万", null, null, null);
			PathTextBox.Text = reports.SaveEntry("万", null, null, null);
			// A check box is ticked only when the returned string equals the comparison literal
			// exactly; any other value, including null, leaves it unticked.
			GeneralCheckBox1.IsChecked = new bool?(reports.SaveEntry("万", null, null, null) == "万");
			GeneralCheckBox2.IsChecked = new bool?(reports.SaveEntry("万", null, null, null) == "万");
			GeneralCheckBox3.IsChecked = new bool?(reports.SaveEntry("万", null, null, null) == "万");
			GeneralCheckBox4.IsChecked = new bool?(reports.SaveEntry("万", null, null, null) == "万");
			// The loop fills the first eight positions, each key built by wrapping the counter in
			// literals; the ninth position is filled separately just after.
			for (int i = 1; i <= 8; i++)
			{
				array2[i - 1] = reports.SaveEntry("万" + i.ToString() + "万", null, null, null);
				// -1 is the WPF SelectedIndex for no selection, so a slot keeps that value unless
				// MatchIndexedItems writes a match into the array.
				array[i - 1] = -1;
			}
			array2[8] = reports.SaveEntry("万", null, null, null);
			// The index array is passed in and read back just afterwards, so its entries decide
			// which item each slot combo box starts on.
			slotItems = reports.MatchIndexedItems(array2, array);
			SlotComboBox1.ItemsSource = slotItems;
			SlotComboBox1.SelectedIndex = array[0];
			SlotComboBox2.ItemsSource = slotItems;
			SlotComboBox2.SelectedIndex = array[1];
			SlotComboBox3.ItemsSource = slotItems;
			SlotComboBox3.SelectedIndex = array[2];
			SlotComboBox4.ItemsSource = slotItems;
			SlotComboBox4.SelectedIndex = array[3];
			SlotComboBox5.ItemsSource = slotItems;
			SlotComboBox5.SelectedIndex = array[4];
			SlotComboBox6.ItemsSource = slotItems;
			SlotComboBox6.SelectedIndex = array[5];
			SlotComboBox7.ItemsSource = slotItems;
			SlotComboBox7.SelectedIndex = array[6];
			SlotComboBox8.ItemsSource = slotItems;
			SlotComboBox8.SelectedIndex = array[7];
			SlotComboBox9.ItemsSource = slotItems;
			SlotComboBox9.SelectedIndex = array[8];
			rootPath = (string)CommonHelpers.GetSharedValue("万");
			// Drops one trailing backslash and then the last path segment; for example
			// "C:\App\Data\" becomes "C:\App\Data" and then "C:\App".
			if (rootPath[rootPath.Length - 1] == '\\')
			{
				rootPath = rootPath.Substring(0, rootPath.Length - 1);
			}
			if (rootPath.LastIndexOf(Path.DirectorySeparatorChar) >= 0)
			{
				rootPath = rootPath.Substring(0, rootPath.LastIndexOf(Path.DirectorySeparatorChar));
			}
			folderItems = reports.ListDirectoryEntries(rootPath);
			FolderComboBox.ItemsSource = folderItems;
			// The folder selection, its settings and the image load run only when the directory
			// listing found at least one entry.
			if (folderItems.Count > 0)
			{
				AccountRecord accountRecord = reports.LoadRecordDetails(null, (string)CommonHelpers.GetSharedValue("万"));
				// FindItemIndex looks for the record's folder among folderItems with exact
				// matching; its result becomes the initial selection.
				FolderComboBox.SelectedIndex = helpers.FindItemIndex(accountRecord.GetFolder(), folderItems, MatchMode.Exact);
				FolderCheckBox.IsChecked = new bool?(reports.SaveEntry("万", null, null, null) == "万");
				FolderTextBox.Text = reports.SaveEntry("万", null, null, null);
				LoadImages(rootPath);
			}
			ConnectionTextBox1.Text = reports.SaveEntry("万", null, null, null);
			ConnectionTextBox2.Text = reports.SaveEntry("万", null, null, null);
			ConnectionTextBox3.Text = reports.SaveEntry("万", null, null, null);
			ConnectionTextBox4.Text = reports.SaveEntry("万", null, null, null);
			ConnectionTextBox5.Text = reports.SaveEntry("万", null, null, null);
			ConnectionTextBox6.Text = reports.SaveEntry("万", null, null, null);
			ConnectionTextBox7.Text = reports.SaveEntry("万", null, null, null);
			ConnectionTextBox8.Text = reports.SaveEntry("万", null, null, null);
			ConnectionTextBox9.Text = reports.SaveEntry("万", null, null, null);
			ConnectionTextBox10.Text = reports.SaveEntry("万", null, null, null);
			ConnectionTextBox11.Text = reports.SaveEntry("万", null, null, null);
			ConnectionTextBox12.Text = reports.SaveEntry("万", null, null, null);
			ConnectionTextBox13.Text = reports.SaveEntry("万", null, null, null);
			ConnectionTextBox14.Text = reports.SaveEntry("万", null, null, null);
			ConnectionTextBox15.Text = reports.SaveEntry("万", null, null, null);
			ConnectionTextBox16.Text = reports.SaveEntry("万", null, null, null);
			// The box shows the literal "20" followed by the stored string.
			ConnectionTextBox24.Text = "20" + reports.SaveEntry("万", null, null, null);
			ConnectionTextBox25.Text = reports.SaveEntry("万", null, null, null);
			ConnectionTextBox26.Text = reports.SaveEntry("万", null, null, null);
			ConnectionTextBox27.Text = reports.SaveEntry("万", null, null, null);
			DialogService.LoadRichText(this, LogTextBox, "", false);
			Title = localizer.Localize("万");
		}

		private void OpenSearchWindow(object sender, RoutedEventArgs e)
		{
			// This handler is attached to the menu bar's cancel button in LoadSettings; it opens a
			// search window owned by this one.
			new SearchWindow("万", false)
			{
				Owner = this
			}.Show();
		}

		private void LoadImages(string basePath)
		{
			// Any failure here, such as a missing folder, an empty folder list or an unreadable
			// image, is caught and ignored, leaving the list and preview as they were.
			try
			{
				// Falls back to the first folder when nothing is selected, as happens during the
				// first load.
				int num = (FolderComboBox.SelectedIndex >= 0) ? FolderComboBox.SelectedIndex : 0;
				string text = string.Concat(new string[]
				{
					basePath,
					"万",
					folderItems[num].Desc,
					"万"
				});
				// The preview path is the folder path with one more literal appended.
				string text2 = text + "万";
				List<string> list = new List<string>(Directory.EnumerateFiles(text, "万"));
				if (list.Count > 0)
				{
					images.Clear();
					foreach (string text3 in list)
					{
						images.Add(new ImageItem
						{
							FileName = text3.Substring(text3.LastIndexOf(Path.DirectorySeparatorChar) + 1),
							Thumbnail = new BitmapImage(new Uri(text3))
						});
					}
				}
				else
				{
					images.Clear();
				}
				ImageListView.ItemsSource = images;
				PreviewImage.Source = new BitmapImage(new Uri(text2));
			}
			catch
			{
			}
		}

		private void BrowsePathButton_Click(object sender, RoutedEventArgs e)
		{
			string text = DialogService.PromptText(this, PathTextBox.Text);
			// An empty string from the prompt keeps the current path.
			if (text != string.Empty)
			{
				PathTextBox.Text = text;
			}
		}

		private void TemplateButton_Click(object sender, RoutedEventArgs e)
		{
			new LookupWindow((string)CommonHelpers.GetSharedValue("万"), "万", "万", string.Empty, 0);
		}

		private void DetailButton_Click(object sender, RoutedEventArgs e)
		{
			new ExportWindow6((string)CommonHelpers.GetSharedValue("万"), "万", string.Empty, string.Empty, 0)
			{
				Owner = Application.Current.MainWindow,
				WindowStartupLocation = WindowStartupLocation.CenterOwner
			}.Show();
		}

		private void ReportButton_Click(object sender, RoutedEventArgs e)
		{
			new CommandWindow((string)CommonHelpers.GetSharedValue("万"), "万", "万", string.Empty, 0);
		}

		private void SaveSlotsButton_Click(object sender, RoutedEventArgs e)
		{
			string value = "万";
			// All eighteen writes share one transaction, and the commit comes only after the last
			// one.
			DbTransaction transaction = connection.BeginTransaction();
			reports.QueryTrimmedField(transaction, "万", GeneralTextBox1.Text);
			reports.QueryTrimmedField(transaction, "万", GeneralTextBox2.Text);
			reports.QueryTrimmedField(transaction, "万", GeneralTextBox3.Text);
			reports.QueryTrimmedField(transaction, "万", GeneralTextBox4.Text);
			reports.QueryTrimmedField(transaction, "万", PathTextBox.Text);
			// IsChecked is nullable; GetValueOrDefault treats an indeterminate check box as
			// unchecked.
			reports.QueryTrimmedField(transaction, "万", GeneralCheckBox1.IsChecked.GetValueOrDefault() ? value : "万");
			reports.QueryTrimmedField(transaction, "万", GeneralCheckBox2.IsChecked.GetValueOrDefault() ? value : "万");
			reports.QueryTrimmedField(transaction, "万", GeneralCheckBox3.IsChecked.GetValueOrDefault() ? value : "万");
			reports.QueryTrimmedField(transaction, "万", GeneralCheckBox4.IsChecked.GetValueOrDefault() ? value : "万");
			// The ninth slot is written before slots one to eight, in the same order LoadSettings
			// reads them: the loop first, then the ninth position.
			reports.QueryTrimmedField(transaction, "万", (string)SlotComboBox9.SelectedValue);
			reports.QueryTrimmedField(transaction, "万", (string)SlotComboBox1.SelectedValue);
			reports.QueryTrimmedField(transaction, "万", (string)SlotComboBox2.SelectedValue);
			reports.QueryTrimmedField(transaction, "万", (string)SlotComboBox3.SelectedValue);
			reports.QueryTrimmedField(transaction, "万", (string)SlotComboBox4.SelectedValue);
			reports.QueryTrimmedField(transaction, "万", (string)SlotComboBox5.SelectedValue);
			reports.QueryTrimmedField(transaction, "万", (string)SlotComboBox6.SelectedValue);
			reports.QueryTrimmedField(transaction, "万", (string)SlotComboBox7.SelectedValue);
			reports.QueryTrimmedField(transaction, "万", (string)SlotComboBox8.SelectedValue);
			connection.Commit(transaction);
		}

		private void FolderBrowseButton_Click(object sender, RoutedEventArgs e)
		{
			string text = DialogService.PromptText(this, FolderTextBox.Text);
			if (text != string.Empty)
			{
				FolderTextBox.Text = text;
			}
		}

		private void ExportButton_Click(object sender, RoutedEventArgs e)
		{
			string text = DialogService.PromptComment(this);
			// Nothing is saved when the comment prompt returns an empty string.
			if (text != string.Empty)
			{
				reports.SaveEntry("万", "万", text, localizer.Localize("万"));
			}
		}

		private void FolderSaveButton_Click(object sender, RoutedEventArgs e)
		{
			MyConnect myConnect = (MyConnect)CommonHelpers.GetSharedValue("sql");
			string text = (string)FolderComboBox.SelectedValue;
			// With no folder selected the handler returns before a transaction is opened.
			if (text == null)
			{
				return;
			}
			// Keeps only the last path segment; for example "C:\App\Data" gives "Data".
			text = text.Substring(text.LastIndexOf(Path.DirectorySeparatorChar) + 1);
			DbTransaction transaction = myConnect.BeginTransaction();
			reports.QueryTrimmedField(transaction, "万", FolderTextBox.Text);
			reports.QueryTrimmedField(transaction, "万", FolderCheckBox.IsChecked.GetValueOrDefault() ? "万" : "万");
			// list2 and list3 are the same list object, so both parameters end up in list, which
			// Execute receives.
			List<QueryParameter> list = new List<QueryParameter>();
			List<QueryParameter> list2 = list;
			QueryParameter parameter = new QueryParameter();
			parameter.Name = "万";
			parameter.Value = text;
			list2.Add(parameter);
			List<QueryParameter> list3 = list;
			QueryParameter parameter2 = new QueryParameter();
			parameter2.Name = "万";
			parameter2.Value = (string)CommonHelpers.GetSharedValue("万");
			list3.Add(parameter2);
			// The statement runs in the same transaction as the two field writes above, and the
			// commit covers all three.
			myConnect.Execute("万", list, transaction);
			myConnect.Commit(transaction);
		}

		private void FolderComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Each selection change reloads the thumbnails and preview for the newly selected
			// folder under rootPath.
			LoadImages(rootPath);
		}
	}
}
