using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Controls;
using System.Windows.Data;

namespace App.Records {
	public sealed partial class DirectoryBrowser : System.Windows.Controls.UserControl {
		private List<string> directoryPaths;
		private ObservableCollection<DirectoryItem> directoryItems = new ObservableCollection<DirectoryItem>();
		private CollectionView directoryView;

		public DirectoryBrowser() {
			InitializeComponent();
		}

		private bool FilterItem(object item) {
			if (String.IsNullOrEmpty(filterTextBox.Text)) {
				return true;
			}

			DirectoryItem myItem = item as DirectoryItem;

			bool flag = myItem.Name.IndexOf(filterTextBox.Text, StringComparison.OrdinalIgnoreCase) >= 0 || myItem.Name == "zzz";
			myItem.Checked = flag;
			return flag;
		}

		private void OnFilterTextChanged(object sender, TextChangedEventArgs e) {
			if (directoryView == null) {
				directoryView = (CollectionView)CollectionViewSource.GetDefaultView(directoryList.ItemsSource);
				directoryView.Filter = FilterItem;
			}

			CollectionViewSource.GetDefaultView(directoryList.ItemsSource).Refresh();
		}

		public void LoadDirectories(string currentPath) {
			try {
				directoryPaths = new List<string>(Directory.EnumerateDirectories(currentPath));
				directoryPaths.Insert(0, "zzz");  // Add a pretend folder zzz so we can select the drop down drives

				if (directoryItems == null) {
					directoryItems = new ObservableCollection<DirectoryItem>();
				}
				else {
					directoryItems.Clear();
				}

				foreach (string item in directoryPaths) {
					directoryItems.Add(new DirectoryItem {
						FullPath = item,
						Name = item.Substring(item.LastIndexOf(Path.DirectorySeparatorChar) + 1)
					});
				}

				directoryList.ItemsSource = directoryItems;
			}
			catch (Exception e) {
				DialogService.ShowMessage(System.Windows.Application.Current.MainWindow, "", e.Message, MessageIcon.Error);
			}
		}

		/// <summary>
		/// Returns the full path of the selected folder
		/// </summary>
		/// <returns>The folder path</returns>
		public string GetSelectedPath() {
			if (directoryList.SelectedIndex != -1) {
				return ((DirectoryItem)directoryList.SelectedItem).FullPath;
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns the Folder name for the next level up (e.g. from D\ to D:\)
		/// </summary>
		/// <param name="filename">current filename whose parent we want</param>
		/// <returns>The filename of the parent folder for the current folder</returns>
		public string GetParentPath(string filename) {
			string parentFolder;

			if (filename != string.Empty) {
				// "zzz" is a pretend folder we need to select the drop down drives
				if (directoryPaths[directoryList.SelectedIndex] == "zzz") {
					if (filename.Substring(filename.Length - 1, 1) == "\\") {  // Is the last letter a slash?
						filename = filename.Substring(0, filename.Length - 1);   // remove the last slash
					}

					if (filename.Length == 2 && filename[1] == ':') {
						parentFolder = filename = (filename + "\\");  // If root is something like D: then add the final slash
					}
					else {
						parentFolder = filename.Substring(0, filename.LastIndexOf(Path.DirectorySeparatorChar) + 1);
					}
				}
				else {
					// Standard parent finder
					parentFolder = new DirectoryInfo(directoryPaths[directoryList.SelectedIndex]).Parent.FullName;
				}
			}
			else {
				parentFolder = string.Empty;
			}
			return parentFolder;
		}
	}
}
