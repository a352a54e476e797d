using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace App.Records
{
   public sealed partial class SaveFileWindow : Window
   {
      private QueryView view;
      private CommonHelpers helpers = new CommonHelpers();
      private ReportBuilder reportBuilder = new ReportBuilder();
      private readonly List<LookupItem> formats = new List<LookupItem>();
      private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));

      public SaveFileWindow(QueryView queryView)
      {
         InitializeComponent();
         view = queryView;
         Title = strings.Localize("TrainTestInfo.6.s01") + "TrainTestInfo.6.s02" + queryView.GetTitle();
         string folder = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format("TrainTestInfo.6.s03", helpers.ConvertSymbols(((TextBlock)CommonHelpers.GetSharedValue("TrainTestInfo.6.s04")).Text)));
         string path = Path.Combine(folder, helpers.ConvertSymbols(queryView.GetTitle()) + "TrainTestInfo.6.s05");
         FileSystemHelper.TryCreateDirectory(folder);
         pathTextBox.Text = path;
         formats.Add(new LookupItem { Item = "TrainTestInfo.6.s06", Desc = "TrainTestInfo.6.s07" });
         formats.Add(new LookupItem { Item = "TrainTestInfo.6.s08", Desc = "TrainTestInfo.6.s09" });
         formats.Add(new LookupItem { Item = "TrainTestInfo.6.s10", Desc = "TrainTestInfo.6.s10" });
         formatComboBox.ItemsSource = formats;
         formatComboBox.SelectedIndex = 0;
      }

      private void OkButton_Click(object sender, RoutedEventArgs e)
      {
         if (pathTextBox.Text != string.Empty)
         {
            view.OpenDetailView(pathTextBox.Text, formats[formatComboBox.SelectedIndex].Item);
         }
      }

      private void BrowseButton_Click(object sender, RoutedEventArgs e)
      {
         string selected;
         if (pathTextBox.Text == string.Empty)
         {
            selected = DialogService.PromptSelect(this, reportBuilder.SaveEntry("TrainTestInfo.6.s11", null, null, null));
         }
         else
         {
            int index = pathTextBox.Text.LastIndexOf(Path.DirectorySeparatorChar);
            string folder = index >= 0 ? pathTextBox.Text.Substring(0, index) : "TrainTestInfo.6.s12";
            selected = DialogService.PromptSelect(this, folder);
         }
         if (selected != string.Empty)
         {
            pathTextBox.Text = selected;
            int separator = selected.LastIndexOf(Path.DirectorySeparatorChar);
            if (separator >= 0)
            {
               reportBuilder.SaveEntry("TrainTestInfo.6.s11", "TrainTestInfo.6.s13", selected.Substring(0, separator), "TrainTestInfo.6.s14");
            }
         }
      }

      public static string ShowFor(QueryView queryView)
      {
         new SaveFileWindow(queryView)
         {
            Owner = queryView.OwnerWindow,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
         }.ShowDialog();
         return string.Empty;
      }

      private void FormatComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         int index = pathTextBox.Text.LastIndexOf('.');
         if (index >= 0)
         {
            string path = pathTextBox.Text.Substring(0, index) + (formatComboBox.SelectedIndex == 0 ? "TrainTestInfo.6.s05" : formatComboBox.SelectedIndex == 1 ? "TrainTestInfo.6.s15" : "TrainTestInfo.6.s16");
            pathTextBox.Text = path;
         }
      }
   }
}
