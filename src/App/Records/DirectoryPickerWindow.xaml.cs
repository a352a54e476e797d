/*
 * Lets the user choose a folder with a drive list, a folder browser and a path text box, all of
 * which track one current path. Each handler first updates currentPath and then reloads the folder
 * list from it. The chosen folder is returned in Tag, which stays an empty string unless the OK
 * button supplies a path.
 */
using System; // Environment
using System.Windows; // Window
using System.Windows.Controls; // TextBox

namespace App.Records
{
    /// <summary>
    /// Interaction logic for DirectoryPickerWindow.xaml
    /// </summary>
    public sealed partial class DirectoryPickerWindow : Window
    {
        private string currentPath;

        // Dialog to select a folder
        public DirectoryPickerWindow(string b)
        {
            InitializeComponent();

            // Start in the program's folder when no path or the marker is given
            if (b != string.Empty)
            {
                if (b == "2Bh70fZ6swc")
                    currentPath = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                else
                    currentPath = b;
            }
            else
                currentPath = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            // Tag stays empty until OK sets it, so a caller sees an empty Tag when the window is
            // closed any other way.
            this.Tag = string.Empty;
            PathTextBox.Text = currentPath;

            PathTextBox.LostFocus += this.PathTextBox_LostFocus;
            OkButton.Click += this.OkButton_Click;
            // The handlers are attached after the first drive selection and folder load, so these
            // setup calls do not run DriveCombo_SelectionChanged.
            DriveList.SelectDrive(currentPath);
            FolderBrowser.LoadDirectories(currentPath);
            FolderBrowser.directoryList.MouseDoubleClick += this.DirectoryList_MouseDoubleClick;
            DriveList.driveCombo.SelectionChanged += this.DriveCombo_SelectionChanged;
        }

        // Return the selected folder in Tag
        private void OkButton_Click(object b, RoutedEventArgs e)
        {
            this.Tag = FolderBrowser.GetSelectedPath();
            // If nothing is selected in the browser, the typed path is used only when it names an
            // existing folder; otherwise the result is empty.
            if (this.Tag == null || (string)this.Tag == string.Empty)
            {
                if (FileSystemHelper.TryDirectoryExists(PathTextBox.Text))
                    this.Tag = PathTextBox.Text;
                else
                    this.Tag = string.Empty;
            }
            Close();
        }

        // Folder list follows the text box
        private void PathTextBox_LostFocus(object b, RoutedEventArgs e)
        {
            currentPath = PathTextBox.Text;
            FolderBrowser.LoadDirectories(currentPath);
        }

        // Text box and folder list follow the double-clicked folder
        private void DirectoryList_MouseDoubleClick(object b, System.Windows.Input.MouseButtonEventArgs e)
        {
            string selectedPath = FolderBrowser.GetSelectedPath();
            // When the browser returns this fixed entry string, the parent of the current path is
            // used instead of the entry.
            if (selectedPath == "2BlckMvUFH")
                currentPath = FolderBrowser.GetParentPath(currentPath);
            else
                currentPath = selectedPath;
            // The filter is cleared on every navigation, before the list is reloaded for the new
            // path.
            FolderBrowser.filterTextBox.Text = string.Empty;
            PathTextBox.Text = currentPath;
            FolderBrowser.LoadDirectories(currentPath);
        }

        // Text box and folder list follow the selected drive
        private void DriveCombo_SelectionChanged(object b, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            currentPath = DriveList.GetSelectedDrive();
            PathTextBox.Text = currentPath;
            FolderBrowser.LoadDirectories(currentPath);
        }
    }
}
