using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Shared;

namespace App.Records
{
   public sealed partial class ExportWindow3 : BaseWindow
   {
      private string keyValue;
      private string nameValue;
      private string filterValue;
      private string extraValue;
      private int modeValue;
      private FormController form;
      private List<LookupItem> formatOptions;
      private readonly LocalizedStrings strings;
      private readonly ReportBuilder reportBuilder;
      private ReportPrinter printer;
      private string dataPath;
      private string userInfoName;
      private DateTime printDate;
      private string firstLayout;
      private string secondLayout;
      private string thirdLayout;
      private GridRow pageRow;
      private readonly CommonHelpers helpers = new CommonHelpers();
      private readonly DataLookup lookup = new DataLookup();
      private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue("sql");

      public ExportWindow3(string key, string name, string filter, string extra, int mode)
      {
         keyValue = string.Empty;
         nameValue = string.Empty;
         filterValue = string.Empty;
         extraValue = string.Empty;
         strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));
         reportBuilder = new ReportBuilder();
         pageRow = new GridRow
         {
            Row = 999,
         };
         pageRow.SetRight(4);
         pageRow.SetLeft(195);
         pageRow.SetTop(270);
         pageRow.SetBottom(0);
         InitializeComponent();
         Owner = System.Windows.Application.Current.MainWindow;
         keyValue = key;
         nameValue = name;
         modeValue = mode;
         filterValue = filter;
         extraValue = extra;
         InitializeForm();
         Show();
      }

      public ExportWindow3(Window owner)
      {
         keyValue = string.Empty;
         nameValue = string.Empty;
         filterValue = string.Empty;
         extraValue = string.Empty;
         strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));
         reportBuilder = new ReportBuilder();
         pageRow = new GridRow
         {
            Row = 999,
         };
         pageRow.SetRight(4);
         pageRow.SetLeft(195);
         pageRow.SetTop(270);
         pageRow.SetBottom(0);
         Owner = owner;
         InitializeComponent();
         InitializeForm();
         Show();
      }

      public static string OpenFor(QueryView view)
      {
         new ExportWindow3(view.ActiveWindow);
         return string.Empty;
      }

      private void InitializeForm()
      {
         content.extraButton.Click += ExtraButton_Click;
         content.extraButton.IsEnabled = true;
         content.extraButton.Visibility = Visibility.Visible;
         dataPath = reportBuilder.SaveEntry("Velsavex.TrainTestInfo.2.ni1i", (string)null, (string)null, (string)null);
         userInfoName = reportBuilder.SaveEntry("Velsavex.TrainTestInfo.2.Test_User_Info.dbf", (string)null, (string)null, (string)null);
         form = new FormController
         {
            btn = string.Empty,
            btw = this,
            bua = new LoadHandler(LoadData),
            buf = EditMode.FormTabFirst,
            btz = new SaveHandler(PrintReports),
            bub = null,
            buc = content.closeButton,
         };
         form.bud.Add(form.CreateField("Velsavex.TrainTestInfo.2.ni2", DateTime.Now, strings.Localize("Velsavex.TrainTestInfo.2.ni3"), "Velsavex.TrainTestInfo.2.ni4", 10, 0, "Velsavex.TrainTestInfo.2.ni5", new ValidationHandler(form.ValidateDate), infoLabel, pathTextBox, new List<ShortcutBinding2>
         {
            new ShortcutBinding2
            {
               key = Key.F1,
               handler = form.PickDateForCurrent,
            },
         }, null));
         form.Initialize();
      }

      private bool LoadData()
      {
         formatOptions = reportBuilder.GetGenderOptions();
         formatComboBox.ItemsSource = formatOptions;
         formatComboBox.SelectedIndex = 0;
         content.categoryBox.SelectedIndex = helpers.FindItemIndex(string.Empty, (List<LookupItem>)content.categoryBox.ItemsSource, MatchMode.Exact);
         return true;
      }

      private bool PrintReports()
      {
         try
         {
            string text = reportBuilder.JoinCheckedIds(content.GetItems());
            if (text != string.Empty)
            {
               string folder = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format("Velsavex.TrainTestInfo.2.ni6",
                  helpers.ConvertSymbols(userInfoName)));
               LookupItem selected = (LookupItem)formatComboBox.SelectedItem;
               firstLayout = reportBuilder.ReadSettingValue("Velsavex.TrainTestInfo.2.ni7", out string settingValue);
               secondLayout = reportBuilder.ReadSettingValue("Velsavex.TrainTestInfo.2.ni8", out settingValue);
               thirdLayout = reportBuilder.ReadSettingValue("Velsavex.TrainTestInfo.2.ni9", out settingValue);
               printDate = DateTime.Now;
               printer = new ReportPrinter(this, Title, PageOrientation3.Portrait, PageOrientation2.Landscape, null, Alignment.Portrait, (string)content.sourceBox.SelectedValue == "Velsavex.TrainTestInfo.2.nx1" ? Orientation2.Landscape : Orientation2.Portrait, pageRow.GetLeft(), folder, helpers.ConvertSymbols(Title) + "Velsavex.TrainTestInfo.2.ni10" + helpers.FormatDateTimeSeparated(DateTime.Now) + ((string)content.sourceBox.SelectedValue == "Velsavex.TrainTestInfo.2.nx1" ? "Velsavex.TrainTestInfo.2.ni11" : "Velsavex.TrainTestInfo.2.ni12"));
               string value = "Velsavex.TrainTestInfo.2.ni13";
               List<ReportRow2> list = reportBuilder.BuildRecords(form.GetDate("Velsavex.TrainTestInfo.2.ni2"));
               QueryParameter parameter = new QueryParameter();
               parameter.Name = "Velsavex.TrainTestInfo.2.nx3";
               parameter.Value = reportBuilder.SaveEntry("Velsavex.TrainTestInfo.2.ni1i", null, null, null);
               MyQuery myQuery = connection.AddQuery(string.Format(value,
                  text),
                  new List<QueryParameter>
                  {
                     parameter,
                  }, true);
               while (myQuery.Status)
               {
                  reportBuilder.ClearDetailValues(list);
                  reportBuilder.PopulateRowsFromQuery(list, myQuery, dataPath);
                  if (selected.Item == "Velsavex.TrainTestInfo.2.nx2" || selected.Item == "Velsavex.TrainTestInfo.2.nx4")
                  {
                     printer.sj(firstLayout, list, 0, list.Count);
                     printer.BeginPage();
                     printer.PrintRows();
                     if (selected.Item == "Velsavex.TrainTestInfo.2.nx2")
                     {
                        printer.PrintFooter();
                     }
                     printer.EndPage();
                  }

                  if (selected.Item == "Velsavex.TrainTestInfo.2.nx2" || selected.Item == "Velsavex.TrainTestInfo.2.nx3")
                  {
                     printer.sj(secondLayout, list, 0, list.Count);
                     printer.BeginPage();
                     printer.PrintRows();
                     if (selected.Item == "Velsavex.TrainTestInfo.2.nx2")
                     {
                        printer.PrintFooter();
                     }
                     printer.EndPage();
                  }

                  if (selected.Item == "Velsavex.TrainTestInfo.2.nx2" || selected.Item == "Velsavex.TrainTestInfo.2.nx5")
                  {
                     printer.sj(thirdLayout, list, 0, list.Count);
                     printer.BeginPage();
                     printer.PrintRows();
                     if (selected.Item == "Velsavex.TrainTestInfo.2.nx2")
                     {
                        printer.PrintFooter();
                     }
                     printer.EndPage();
                  }

                  myQuery.Skip();
               }
               myQuery.FreeQuery();
               printer.WriteDocument();
               printer.CloseDocument();
               if (printer.GetPageCount() > 0)
               {
                  printer.ShowDocument();
               }
            }
         }
         catch (Exception ex)
         {
            DialogService.ShowMessage(this, strings.Localize("Velsavex.DBToDoubleBookingSR.ni144"), ex.Message, MessageIcon.Error);
         }

         return false;
      }

      private void ExtraButton_Click(object sender, RoutedEventArgs e)
      {
         new SearchWindow("Velsavex.TrainTestInfo.2.nx6", false) { Owner = this }.Show();
      }

      private void BrowseButton_Click(object sender, RoutedEventArgs e)
      {
         RecordBrowserWindow browser = new RecordBrowserWindow(this);
         browser.Owner = this;
      }

      private void OpenFolderButton_Click(object sender, RoutedEventArgs e)
      {
         string text = reportBuilder.SaveEntry("Velsavex.TrainTestInfo.2.nx7", null, null, null).Trim();
         if (text == string.Empty)
         {
            text = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "Velsavex.TrainTestInfo.2.nx8";
         }
         ReportExporter exporter = new ReportExporter();
         exporter.ExportReport(this, content.GetItems(), dataPath, text);
      }
   }
}
