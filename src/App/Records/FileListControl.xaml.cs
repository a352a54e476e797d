using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace App.Records
{
   public sealed partial class FileListControl : UserControl
   {
      private CollectionView filterView;
      private string folderPath = string.Empty;
      private ObservableCollection<FileItem> files = new ObservableCollection<FileItem>();
      private bool sortAscending = true;

      public FileListControl()
      {
         InitializeComponent();
      }

      private bool FilterFile(object item)
      {
         if (string.IsNullOrEmpty(filterTextBox.Text))
         {
            return true;
         }
         FileItem file = item as FileItem;
         bool matches = file.Name.IndexOf(filterTextBox.Text, StringComparison.OrdinalIgnoreCase) >= 0;
         file.Checked = matches;
         return matches;
      }

      private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
      {
         if (filterView == null)
         {
            filterView = (CollectionView)CollectionViewSource.GetDefaultView(fileListView.ItemsSource);
            filterView.Filter = FilterFile;
         }
         CollectionViewSource.GetDefaultView(fileListView.ItemsSource).Refresh();
      }

      public void LoadFiles(string path, string pattern)
      {
         try
         {
            System.Drawing.Icon icon;
            CommonHelpers helpers = new CommonHelpers();
            folderPath = path;
            if (folderPath != string.Empty)
            {
               if (folderPath[folderPath.Length - 1] != '\\')
               {
                  folderPath += "TrainTestInfo.3.s01";
               }
               fileListView.ItemsSource = null;
               if (files == null)
               {
                  files = new ObservableCollection<FileItem>();
               }
               else
               {
                  files.Clear();
               }
               DirectoryInfo directory = new DirectoryInfo(path);
               foreach (FileInfo file in directory.GetFiles(pattern))
               {
                  if (path.Length >= 2 && path.Substring(0, 2) != "TrainTestInfo.3.s02")
                  {
                     icon = System.Drawing.Icon.ExtractAssociatedIcon(file.FullName);
                  }
                  else
                  {
                     icon = null;
                  }
                  files.Add(new FileItem
                  {
                     Name = file.Name,
                     Size = file.Length.ToString().PadLeft(14, ' '),
                     Create = helpers.FormatDateTimeFull(file.CreationTime),
                     Modify = helpers.FormatDateTimeFull(file.LastWriteTime),
                     Icon = icon != null ? Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()) : null,
                  });
               }
               fileListView.ItemsSource = files;
            }
         }
         catch (Exception)
         {
         }
      }

      public string GetSelectedFileName()
      {
         if (fileListView.SelectedIndex != -1)
         {
            return ((FileItem)fileListView.SelectedItem).Name;
         }
         return string.Empty;
      }

      private void HeaderClick(object sender, RoutedEventArgs e)
      {
         GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
         if (header == null || header.Column == null)
         {
            return;
         }
         LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));
         string caption = header.Column.Header.ToString();
         CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(fileListView.ItemsSource);
         sortAscending = !sortAscending;
         view.SortDescriptions.Clear();
         if (caption == strings.Localize("TrainTestInfo.3.s03"))
         {
            view.SortDescriptions.Add(new SortDescription("TrainTestInfo.3.s04", sortAscending ? ListSortDirection.Ascending : ListSortDirection.Descending));
            return;
         }
         if (caption == strings.Localize("TrainTestInfo.3.s05"))
         {
            view.SortDescriptions.Add(new SortDescription("TrainTestInfo.3.s06", sortAscending ? ListSortDirection.Ascending : ListSortDirection.Descending));
            return;
         }
         if (caption == strings.Localize("TrainTestInfo.3.s07"))
         {
            view.SortDescriptions.Add(new SortDescription("TrainTestInfo.3.s08", sortAscending ? ListSortDirection.Ascending : ListSortDirection.Descending));
            return;
         }
         if (caption == strings.Localize("TrainTestInfo.3.s09"))
         {
            view.SortDescriptions.Add(new SortDescription("TrainTestInfo.3.s10", sortAscending ? ListSortDirection.Ascending : ListSortDirection.Descending));
         }
      }
   }
}
