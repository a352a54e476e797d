/*
 * Lets the user walk drives and folders and pick a file, then hands the choice back through the
 * window's Tag. The folder being shown is held in currentPath. Each handler that changes it (drive
 * combo, folder double-click, typing in the path box) then calls RefreshView, which reloads the
 * folder list and the file list using the entry selected in sourceCombo. A file double-click or
 * the OK button writes the file name, or the full path when combine was asked for, into Tag and
 * closes the window.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Input = System.Windows.Input;

namespace App.Records
{
    /// <summary>
    /// Interaction logic for PathPickerWindow.xaml
    /// </summary>
    public sealed partial class PathPickerWindow: System.Windows.Window
    {
        private LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

        private List<LookupItem> filters = new List<LookupItem>();
        /// <summary>
        /// Folder whose contents are shown; every handler reads or replaces it, and it is the base
        /// of the combined result.
        /// </summary>
        private string currentPath;
        /// <summary>
        /// When true, Tag gets currentPath joined with the file name; otherwise it gets the bare
        /// file name.
        /// </summary>
        private bool combinePath = false;
   

        public PathPickerWindow(string pathPar, string title = "", string message = "", bool combine = false)
        {
            this.InitializeComponent();
            this.currentPath = pathPar;
            this.combinePath = combine;

            this.filters.Add(new LookupItem { 
                Item = StringTable.Get(-598032145), 
                Desc = this.strings.Localize(StringTable.Get(-598032135))
            });

            // The caller's own filter, with title as its item and message as its description, is
            // added only when a message is given.
            if (message != string.Empty) 
            {
                this.filters.Add(new LookupItem { 
                    Item = title, 
                    Desc = message
                });
            }

            // Stays empty unless a file is chosen, so a caller reading Tag after the window closes
            // can tell a choice from a cancel.
            this.Tag = string.Empty;

            // ست کردن لیست کشویی در پوشه های مورد نظر
            sourceCombo.ItemsSource = this.filters;
            // Preselects the last entry: index 0 with only the built-in filter, index 1 when the
            // caller's filter was added. The handler is attached afterwards, so this selection
            // does not run OnFilterChanged; RefreshView below does the first load.
            sourceCombo.SelectedIndex = this.filters.Count - 1;
            sourceCombo.SelectionChanged += this.OnFilterChanged;

            pathBox.Text = this.currentPath;
            pathBox.LostFocus += this.OnPathLostFocus;

            browser.directoryList.MouseDoubleClick += this.OnDirectoryDoubleClick;
            resultView.fileListView.MouseDoubleClick += this.OnFileDoubleClick;
            okButton.Click += this.OnOkClick;

            // نمایش لیست درایو ها
            profileSelector.SelectDrive(this.currentPath);
            // Attached only after SelectDrive, so the initial drive selection does not run
            // OnDriveChanged and replace currentPath.
            profileSelector.driveCombo.SelectionChanged += this.OnDriveChanged;
            
            // نمایش ایتم های مربوط به درایو فعلی
            this.RefreshView();
        }

        #region - Events -
        private void OnFilterChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // ست کردن پسوند های مربوط به فایل را انجام می دهد
            this.resultView.LoadFiles(this.currentPath, (string)sourceCombo.SelectedValue);
        }

        private void RefreshView()
        {
            this.browser.LoadDirectories(this.currentPath);
            this.resultView.LoadFiles(this.currentPath, (string)sourceCombo.SelectedValue);
        }

        private void OnDirectoryDoubleClick(object sender, Input.MouseButtonEventArgs e)
        {
            string txt = this.browser.GetSelectedPath();
            string previousPath = this.currentPath;
            // This entry stands for going up a level, so the parent of the current folder is used
            // instead of the selected text.
            if (txt == StringTable.Get(-598032337))
                this.currentPath = this.browser.GetParentPath(this.currentPath);
            else
                this.currentPath = txt;
            // بررسی و در صورتی که مسیر ایتم 
            if (this.currentPath != string.Empty)
            {

                pathBox.Text = this.currentPath;

                // نمایش ایتم های مربوط به درایو فعلی
                this.RefreshView();
            }
            else
            {
                // An empty result from the selection or from GetParentPath keeps the previous
                // folder and skips the refresh.
                this.currentPath = previousPath;
            }
            // The folder filter text is cleared after every double-click, whether or not the
            // folder changed.
            this.browser.filterTextBox.Text = string.Empty;
        }

        private void OnDriveChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            
            this.currentPath = this.profileSelector.GetSelectedDrive();

            pathBox.Text = this.currentPath;
            this.RefreshView();
        }

        private void OnFileDoubleClick(object sender, Input.MouseButtonEventArgs e)
        {
            // Same rule as OnOkClick: with combine set, folder C:\Data and file a.txt put
            // C:\Data\a.txt into Tag.
            if (this.combinePath)
                this.Tag = Path.Combine(this.currentPath, this.resultView.GetSelectedFileName());
            else
                this.Tag = this.resultView.GetSelectedFileName();
            Close();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            if (this.combinePath)
                this.Tag = Path.Combine(this.currentPath, this.resultView.GetSelectedFileName());
            else
                this.Tag = this.resultView.GetSelectedFileName();
            Close();
        }

        private void OnPathLostFocus(object sender, RoutedEventArgs e)
        {
            // The typed text is taken as it stands as the new folder, and both lists are reloaded
            // from it.
            this.currentPath = pathBox.Text;
            this.RefreshView();
        }
        #endregion

    }
}
