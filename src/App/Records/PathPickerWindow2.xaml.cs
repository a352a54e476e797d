/*
 * A window for picking a file path: the user browses drives and folders, picks or types a file
 * name, and confirms with OK. The field currentPath is the shared state. Changing the drive,
 * double-clicking a folder or leaving the path box each set it, and most of them then reload both
 * lists from it. OK checks that the folder exists and that a name was given, and asks before
 * reusing an existing file. Only then does it store the full path in Tag and close, so Tag stays
 * empty if the user never confirms.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Records
{
    public sealed partial class PathPickerWindow2 : Window // Folder dialog 
    {
        /// <summary>
        /// The folder the lists show; every navigation handler writes it before reloading.
        /// </summary>
        private string currentPath; 
        /// <summary>
        /// Supplies the localized title and message texts for the warnings shown from OnOkClick.
        /// </summary>
        private LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));

        public PathPickerWindow2(string initialDirectory)
        {
            Owner = Application.Current.MainWindow;

            InitializeComponent();

            currentPath = initialDirectory;

            Tag = string.Empty; // navratova hodnota => prazdny string => neni stisknuto OK

            pathTextBox.Text = currentPath;

            pathTextBox.LostFocus += OnPathLostFocus;
            okButton.Click += OnOkClick;
            // The drive is selected before the SelectionChanged handler is attached, so this first
            // selection does not run OnDriveChanged and reload a second time.
            driveSelector.SelectDrive(currentPath);
            driveSelector.driveCombo.SelectionChanged += OnDriveChanged;
            folderBrowser.directoryList.MouseDoubleClick += OnDirectoryDoubleClick;
            fileList.fileListView.MouseDoubleClick += OnFileDoubleClick;

            RefreshLists();

        } // cons.

        /// <summary>
        /// Callers must set currentPath first, because both the folder list and the file list are
        /// reloaded from it.
        /// </summary>
        private void RefreshLists()
        {
            folderBrowser.LoadDirectories(currentPath);
            fileList.LoadFiles(currentPath, StringTable.akd(-598032145));
        } // proc.

#region | Actions

        private void OnDirectoryDoubleClick(object sender, MouseButtonEventArgs e)
        {
            string folder = folderBrowser.GetSelectedPath();
            string previousFolder = currentPath;

            // One special entry goes to whatever GetParentPath returns for the current folder,
            // instead of being used as a path.
            if (folder == StringTable.akd(-598032337))
            {
                currentPath = folderBrowser.GetParentPath(currentPath);
            }
            else
            {
                currentPath = folder;
            }

            // An empty result restores the previous folder, so currentPath never becomes empty and
            // the lists are not reloaded.
            if (currentPath != string.Empty)
            {
                pathTextBox.Text = currentPath;
                RefreshLists();
            }
            else
            {
                currentPath = previousFolder;
            }

            // The folder filter is cleared after every double-click, whether or not the folder
            // changed.
            folderBrowser.filterTextBox.Text = string.Empty;

        } // proc.

        private void OnDirectorySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string folder = folderBrowser.GetSelectedPath();

            if (folder == StringTable.akd(-598032337))
            {
                if (pathTextBox.Text != string.Empty)
                {
                    folder = pathTextBox.Text;
                    // If the box text ends with that string, its last character is dropped before
                    // it becomes currentPath.
                    if (folder.Substring(pathTextBox.Text.Length - 1, 1) == StringTable.akd(-598205223))
                    {
                        folder = folder.Substring(0, folder.Length - 1);
                    }
                    currentPath = folder;
                }
            }
            else
            {
                currentPath = folderBrowser.GetSelectedPath();
            }

            pathTextBox.Text = currentPath;
            // Only the file list is reloaded here; the folder list stays as it is.
            fileList.LoadFiles(currentPath, StringTable.akd(-598032145));
        } // proc.

        private void OnDriveChanged(object sender, SelectionChangedEventArgs e)
        {
            currentPath = driveSelector.GetSelectedDrive();
            pathTextBox.Text = currentPath;
            RefreshLists();
        } // proc.

        private void OnFileDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string s = fileList.GetSelectedFileName();
                // Keeps the text after the last directory separator. If there is none, LastIndexOf
                // gives -1 and the whole name stays. Any exception leaves the name box unchanged.
                s = s.Substring(s.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                nameTextBox.Text = s;
            }
            catch { }
        } // proc.

        private void OnOkClick(object sender, RoutedEventArgs e) // OK
        {
            try
            {

                string folder = pathTextBox.Text;

                // Makes sure the folder ends in a backslash so the name can be appended directly.
                // For example, "C:\Data\" with name "a.txt" gives "C:\Data\a.txt".
                if (folder[folder.Length - 1] != '\\')
                {
                    folder += StringTable.akd(-598205223); // \
                }

                if (FileSystemHelper.TryDirectoryExists(folder))
                {
                    if (nameTextBox.Text != string.Empty)
                    {

                        folder += nameTextBox.Text;
                        // If the file already exists the user must confirm; declining keeps the
                        // dialog open with Tag unchanged.
                        if (FileSystemHelper.TryFileExists(folder))
                        {
                            if (DialogService.ConfirmMessage(this, localizer.Localize(StringTable.akd(-598024402)), localizer.Localize(StringTable.akd(-598024398)) + StringTable.akd(-598193052) + folder, MessageIcon.Warning))
                            {
                                Tag = folder;
                                Close();
                            }
                        }
                        else
                        {
                            Tag = folder;
                            Close();
                        }

                    }
                    else
                    {
                        // With no file name, the dialog warns and stays open.
                        DialogService.ShowMessage(this, localizer.Localize(StringTable.akd(-598024402)), localizer.Localize(StringTable.akd(-598024228)), MessageIcon.Warning);
                    }
                }
                else
                {
                    DialogService.ShowMessage(this, localizer.Localize(StringTable.akd(-598024402)), localizer.Localize(StringTable.akd(-598024218)) + StringTable.akd(-598193052) + folder, MessageIcon.Warning);
                }
            }
            catch { }
        } // proc.

        private void OnPathLostFocus(object sender, RoutedEventArgs e)
        {
            // Whatever was typed becomes the current folder, without any check, as soon as the box
            // loses focus.
            currentPath = pathTextBox.Text;
            RefreshLists();
        } // proc.

#endregion

    }
}
