/*
 * Shows a monthly chart window with three combo boxes for chart kind, category and detail. Each
 * change rebuilds an OxyPlot model from database queries that return per-month rows. LoadOptions
 * fills the combos and preselects the values stored under the Sort01–Sort03 keys, which
 * SaveSelections writes back. RefreshChart copies the selections into from/to fields that both
 * chart builders send as query parameters, then picks a column or a line chart. The model built
 * last is kept in plotModel, and ExportChart renders that model to a PNG and places it on a
 * one-page PDF.
 */
#nullable disable
namespace App.Records;

using Shared;

using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PlotModel = OxyPlot.PlotModel;

public sealed partial class MonthlyChartWindow : BaseWindow
   {
   /// <summary>
   /// Option lists bound to the three combos; LoadOptions assigns them once, and RefreshChart reads
   /// the selected entries back as ChoiceItem.
   /// </summary>
   private List<ChoiceItem> categoryItems;
   private List<ChoiceItem> detailItems;
   private List<ChoiceItem> chartKindItems;
   /// <summary>
   /// Selection state written by RefreshChart and read by the chart builders: the raw Item, a
   /// from/to pair sent as query parameters, and the description shown in the subtitle.
   /// </summary>
   private string categoryItem;
   private string categoryFrom;
   private string categoryTo;
   private string categoryDesc;
   private string detailItem;
   private string detailFrom;
   private string detailTo;
   private string detailDesc;
   /// <summary>
   /// Value read under key "001" in LoadOptions; it feeds the SchoolYear query parameter and
   /// appears under the chart kind in the PDF header.
   /// </summary>
   private string yearValue;
   /// <summary>
   /// Model built last by BuildColumnModel or BuildLineModel; ExportChart renders this one, so it
   /// stays null until a chart has been drawn.
   /// </summary>
   private PlotModel plotModel;
   private QueryService queryService = new();
   private DataHelper helper = new();
   /// <summary>
   /// Supplies the text for titles, legends and the error dialog, built once from the shared
   /// "Language" value.
   /// </summary>
   private readonly Localizer localizer = new Localizer((string)DataHelper.GetSharedValue("Language"));
   /// <summary>
   /// Connection taken from the shared "sql" value; every chart query runs through it.
   /// </summary>
   private MyConnect connection = (MyConnect)DataHelper.GetSharedValue("sql");
   /// <summary>
   /// Shows itself before returning, so creating the object is enough to open the window.
   /// </summary>
   public MonthlyChartWindow()
      {
      this.InitializeComponent();
      this.LoadOptions();
      this.Show();
      }
   /// <summary>
   /// Same steps as the parameterless constructor, with Owner assigned first so the window belongs
   /// to the caller's window before it is shown.
   /// </summary>
   public MonthlyChartWindow(Window owner)
      {
      this.Owner = owner;
      this.InitializeComponent();
      this.LoadOptions();
      this.Show();
      }
   /// <summary>
   /// Opens a window owned by context.ActiveWindow; the constructor already shows it, so the
   /// instance is not kept, and the result is always an empty string.
   /// </summary>
   public static string OpenWindow( RecordContext context)
      {
      new MonthlyChartWindow(context.ActiveWindow);
      return string.Empty;
      }
   /// <summary>
   /// Order matters here: each list must exist before it becomes an ItemsSource. The stored
   /// selections are applied before the explicit RefreshChart at the end draws the first chart.
   /// </summary>
   private void LoadOptions()
      {
      // Read with null arguments; the result becomes the year value used by both queries and the
      // PDF header.
      this.yearValue = this.queryService.SaveEntry("001", null, null, null);
      this.chartKindItems = this.queryService.BuildPairOptions();
      this.detailItems = this.queryService.LoadFilteredItems("03", "統計圖類型", string.Empty, new List<QueryParameter>(), new string[] { "Prpg3", "統計圖類型" }, true);
      this.categoryItems = this.queryService.LoadFilteredItems("01", "正確槪念達成紀錄表", string.Empty, new List<QueryParameter>(), new string[] { "Prpg1", "正確槪念達成紀錄表" }, true);
      this.chartKindCombo.ItemsSource = this.chartKindItems;
      // Preselects the entry whose value exactly matches the one SaveSelections stored under
      // Sort02; Sort01 and Sort03 below do the same for the other two combos.
      this.chartKindCombo.SelectedIndex = this.helper.FindItemIndex(this.queryService.SaveEntry("Sort02", null, null, null), this.chartKindItems, MatchMode.Exact);
      this.categoryCombo.ItemsSource = this.categoryItems;
      this.categoryCombo.SelectedIndex = this.helper.FindItemIndex(this.queryService.SaveEntry("Sort01", null, null, null), this.categoryItems, MatchMode.Exact);
      this.detailCombo.ItemsSource = this.detailItems;
      this.detailCombo.SelectedIndex = this.helper.FindItemIndex(this.queryService.SaveEntry("Sort03", null, null, null), this.detailItems, MatchMode.Exact);
      this.RefreshChart();
      }
   /// <summary>
   /// Every combo change redraws at once; RefreshChart ignores the event while any combo is still
   /// without a selection.
   /// </summary>
   private void ChartKindCombo_SelectionChanged( object sender, SelectionChangedEventArgs e)
      {
      this.RefreshChart();
      }
   private void CategoryCombo_SelectionChanged( object sender, SelectionChangedEventArgs e)
      {
      this.RefreshChart();
      }
   private void DetailCombo_SelectionChanged( object sender, SelectionChangedEventArgs e)
      {
      this.RefreshChart();
      }
   /// <summary>
   /// Rebuilds plotView.Model from the current selections. When any combo has no selection, nothing
   /// changes and the previous chart stays on screen.
   /// </summary>
   private void RefreshChart()
      {
      if( (this.categoryCombo.SelectedItem != null) &&
         (this.chartKindCombo.SelectedItem != null) &&
         (this.detailCombo.SelectedItem != null))
         {
         ChoiceItem category = (ChoiceItem)this.categoryCombo.SelectedItem;
         this.categoryItem = category.Item;
         // An empty Item means no filter, so from/to become a fixed pair of default strings;
         // otherwise both ends equal the item, e.g. Item "A" gives from "A" and to "A".
         this.categoryFrom = this.categoryItem == string.Empty ? "百分比" : this.categoryItem;
         this.categoryTo = this.categoryItem == string.Empty ? "次數" : this.categoryItem;
         this.categoryDesc = category.Desc;
         ChoiceItem detail = (ChoiceItem)this.detailCombo.SelectedItem;
         this.detailItem = detail.Item;
         // The detail pair follows the same rule, with its own two default strings.
         this.detailFrom = this.detailItem == string.Empty ? "本週" : this.detailItem;
         this.detailTo = this.detailItem == string.Empty ? "統計" : this.detailItem;
         this.detailDesc = detail.Desc;
         //判斷圖表
         if((string)this.chartKindCombo.SelectedValue == "1")
            {
            // A chart kind value of "1" selects the column chart; any other value, including null,
            // falls through to the line chart.
            this.plotView.Model = this.BuildColumnModel();
            }
         else
            {
            this.plotView.Model = this.BuildLineModel();
            }
         }
      }
   /// <summary>
   /// Builds the column chart from three queries that share one parameter list. Each query becomes
   /// one series with its own fill color, added in order against a twelve-month category axis.
   /// </summary>
   private PlotModel BuildColumnModel()
      {
      int monthCount = 12;
      string firstQuery, secondQuery, thirdQuery;
      OxyColor[] fillColors, strokeColors;
      List<QueryParameter> parameters;
      CategoryAxis monthAxis;
      firstQuery = "正負輸出_A加工";
      secondQuery = "正負輸出_A組裝";
      thirdQuery = "正負輸出_A異常";
      fillColors = new OxyColor[] {
         OxyColor.FromRgb( byte.Parse("240"), byte.Parse("240"), byte.Parse("157")),
         OxyColor.FromRgb( byte.Parse("245"), byte.Parse("211"), byte.Parse("186")),
         OxyColor.FromRgb( byte.Parse("186"), byte.Parse("245"), byte.Parse("201"))
         };
      strokeColors = new OxyColor[] {
         OxyColor.FromRgb( byte.Parse("0"), byte.Parse("0"), byte.Parse("0")),
         OxyColor.FromRgb( byte.Parse("0"), byte.Parse("0"), byte.Parse("0")),
         OxyColor.FromRgb( byte.Parse("0"), byte.Parse("0"), byte.Parse("0"))
         };
      // Joins the title with the category and detail descriptions, substituting the localized
      // "all" texts when the selection's Item is empty.
      string subtitle = string.Format("{0}、{1}、{2}",
         this.localizer.Localize("ColumnChartTitle"),
         (this.categoryItem == string.Empty) ? this.localizer.Localize("AllCategories") : this.categoryDesc,
         (this.detailItem == string.Empty) ? this.localizer.Localize("AllDetails") : this.detailDesc
         );
      this.plotModel = new PlotModel {
         Title = this.localizer.Localize("ColumnChartTitle"),
         Subtitle = subtitle,
         LegendPlacement = LegendPlacement.Inside,
         LegendPosition = LegendPosition.RightTop,
         LegendOrientation = LegendOrientation.Vertical,
         LegendBorderThickness = 0
         };
      // Month labels 1–12 come from GetMonthName and are rotated 90 degrees; panning and zooming
      // are off so all twelve columns stay in view.
      monthAxis = new CategoryAxis {
         AxislineColor = OxyColors.Black,
         TextColor = OxyColors.Black,
         IsPanEnabled = false,
         IsZoomEnabled = false,
         UseSuperExponentialFormat = false,
         Angle = 90
         };
      for(int i = 0; i < monthCount; i++)
         {
         monthAxis.Labels.Add(this.helper.GetMonthName(i + 1));
         }
      this.plotModel.Axes.Add(monthAxis);
      // Five parameters: the category pair and the detail pair each reuse one name, listed
      // from-value first, then the to-value, followed by the year.
      parameters = new List<QueryParameter> {
         new QueryParameter {
            Name = "iiilii1iI",
            Value = this.categoryFrom
            },
         new QueryParameter {
            Name = "iiilii1iI",
            Value = this.categoryTo
            },
         new QueryParameter {
            Name = "ili1Ii1iilII",
            Value = this.detailFrom
            },
         new QueryParameter {
            Name = "ili1Ii1iilII",
            Value = this.detailTo
            },
         new QueryParameter {
            Name = "SchoolYear",
            Value = this.yearValue
            }
         };
      // Call order sets the order of the series in the legend.
      this.AddColumnSeries(this.plotModel, firstQuery, parameters, this.localizer.Localize("Prpg6"), fillColors[0], strokeColors[0]);
      this.AddColumnSeries(this.plotModel, secondQuery, parameters, this.localizer.Localize("Prpg4"), fillColors[1], strokeColors[1]);
      this.AddColumnSeries(this.plotModel, thirdQuery, parameters, this.localizer.Localize("Prpg5"), fillColors[2], strokeColors[2]);
      return this.plotModel;
      }
   /// <summary>
   /// Runs one named query and, when it succeeds, adds a twelve-column series of per-month totals.
   /// On a failed query no series is added and 0 is returned; the query is freed in both cases.
   /// </summary>
   private double AddColumnSeries( PlotModel model, string queryName, List<QueryParameter> parameters, string title, OxyColor fill, OxyColor stroke)
      {
      const int monthCount = 12;
      MyQuery query;
      int month;
      double maxValue = 0; //累計每月最高時間長度
      List<MonthlyValue> values = new List<MonthlyValue>();
      ColumnSeries series = new ColumnSeries();
      series.Title = string.Empty;
      series.FillColor = fill;
      series.BaseValue = 1;
      query = this.connection.AddQuery(queryName, parameters, true);
      if(query.Status)
         {
         // Twelve zeroed slots come first, so a month with no rows still gets a zero column.
         for(month = 0; month < monthCount; month++)
            {
            MonthlyValue value = new MonthlyValue {
               Name = this.helper.PadNumber( month + 1, 2)
               };
            value.SetAmount(0);
            values.Add(value);
            }
         while(query.Status)
            {
            //each month
            int index = (int)query.FieldGetDouble( "SortA") - 1;
            // Allsecond is divided by 1000 and summed per month; e.g. two rows with SortA 3 and
            // Allsecond 45000 and 15000 give values[2] = 60.
            values[index].SetAmount(values[index].GetAmount() + query.FieldGetDouble("Allsecond") / 1000);
            // maxValue tracks the largest single row rather than the largest monthly sum: with the
            // rows above it becomes 45.
            if(maxValue < (query.FieldGetDouble("Allsecond") / 1000))
               {
               maxValue = (query.FieldGetDouble("Allsecond") / 1000);
               }
            // Skip moves to the next row; the loop ends once Status turns false.
            query.Skip();
            }
         series.Title = title;
         for(month = 0; month < monthCount; month++)
            {
            // Each column also gets the fill color set directly, matching the series fill.
            series.Items.Add(new ColumnItem { Value = values[month].GetAmount(), Color = fill });
            }
         model.Series.Add(series);
         }
      query.FreeQuery();
      return maxValue;
      }
   /// <summary>
   /// Builds the line chart from one query whose rows carry a total (Allsecond) and twelve more
   /// fields. Each field is summed per month into its own list and becomes one line. Lists whose
   /// twelve sums are all zero are left out.
   /// </summary>
   private PlotModel BuildLineModel()
      {
      MyQuery query;
      int month, index;
      List<MonthlyValue> totalValues = new List<MonthlyValue>();
      List<MonthlyValue> aa1Values = new List<MonthlyValue>();
      List<MonthlyValue> aa2Values = new List<MonthlyValue>();
      List<MonthlyValue> aa3Values = new List<MonthlyValue>();
      List<MonthlyValue> aaaValues = new List<MonthlyValue>();
      List<MonthlyValue> aabValues = new List<MonthlyValue>();
      List<MonthlyValue> aacValues = new List<MonthlyValue>();
      List<MonthlyValue> ab1Values = new List<MonthlyValue>();
      List<MonthlyValue> ab2Values = new List<MonthlyValue>();
      List<MonthlyValue> ab3Values = new List<MonthlyValue>();
      List<MonthlyValue> abaValues = new List<MonthlyValue>();
      List<MonthlyValue> abbValues = new List<MonthlyValue>();
      List<MonthlyValue> abcValues = new List<MonthlyValue>();
      string queryName;
      queryName = "正負輸出_A";
      string subtitle = string.Format("{0}、{1}、{2}",
         this.localizer.Localize("LineChartTitle"),
         (this.categoryItem == string.Empty) ? this.localizer.Localize("AllCategories") : this.categoryDesc,
         (this.detailItem == string.Empty) ? this.localizer.Localize("AllDetails") : this.detailDesc
         );
      this.plotModel = new PlotModel {
         Title = this.localizer.Localize("LineChartTitle"),
         Subtitle = subtitle,
         LegendPlacement = LegendPlacement.Inside,
         LegendPosition = LegendPosition.RightTop,
         LegendOrientation = LegendOrientation.Vertical,
         LegendBorderThickness = 0
         };
      // Same parameters as BuildColumnModel: category pair, detail pair, then the year.
      query = this.connection.AddQuery(queryName, new List<QueryParameter> {
         new QueryParameter {
            Name = "iiilii1iI",
            Value = this.categoryFrom
            },
         new QueryParameter {
            Name = "iiilii1iI",
            Value = this.categoryTo
            },
         new QueryParameter {
            Name = "ili1Ii1iilII",
            Value = this.detailFrom
            },
         new QueryParameter {
            Name = "ili1Ii1iilII",
            Value = this.detailTo
            },
         new QueryParameter {
            Name = "SchoolYear",
            Value = this.yearValue
            }
         }, true);
      // The axes below are added even after a failed query, so the chart then shows empty axes
      // under its title.
      if(query.Status)
         {
         // Each list gets twelve zeroed slots in month order, kept index-aligned with the category
         // axis.
         for(month = 1; month <= 12; month++)
            {
            totalValues.Add(this.NewMonthlyValue(month));
            aa1Values.Add(this.NewMonthlyValue(month));
            aa2Values.Add(this.NewMonthlyValue(month));
            aa3Values.Add(this.NewMonthlyValue(month));
            aaaValues.Add(this.NewMonthlyValue(month));
            aabValues.Add(this.NewMonthlyValue(month));
            aacValues.Add(this.NewMonthlyValue(month));
            ab1Values.Add(this.NewMonthlyValue(month));
            ab2Values.Add(this.NewMonthlyValue(month));
            ab3Values.Add(this.NewMonthlyValue(month));
            abaValues.Add(this.NewMonthlyValue(month));
            abbValues.Add(this.NewMonthlyValue(month));
            abcValues.Add(this.NewMonthlyValue(month));
            }
         while(query.Status)
            {
            // SortA gives the month 1–12, made 0-based so one index serves all thirteen lists.
            index = this.helper.ParseIntOrZero(query.FieldGet("SortA")) - 1;
            // Unlike the column chart, Allsecond is summed as read, without dividing by 1000.
            AddAmount(totalValues[index], query.FieldGetDouble("Allsecond"));
            AddAmount(aa1Values[index], query.FieldGetDouble("AA1"));
            AddAmount(aa2Values[index], query.FieldGetDouble("AA2"));
            AddAmount(aa3Values[index], query.FieldGetDouble("AA3"));
            AddAmount(aaaValues[index], query.FieldGetDouble("AAA"));
            AddAmount(aabValues[index], query.FieldGetDouble("AAB"));
            AddAmount(aacValues[index], query.FieldGetDouble("AAC"));
            AddAmount(ab1Values[index], query.FieldGetDouble("AB1"));
            AddAmount(ab2Values[index], query.FieldGetDouble("AB2"));
            AddAmount(ab3Values[index], query.FieldGetDouble("AB3"));
            AddAmount(abaValues[index], query.FieldGetDouble("ABA"));
            AddAmount(abbValues[index], query.FieldGetDouble("ABB"));
            AddAmount(abcValues[index], query.FieldGetDouble("ABC"));
            query.Skip();
            }
         // Each call adds a line only when its list holds a non-zero month; the colors are fixed
         // per metric, so a line keeps its color whichever other lines are missing.
         this.AddLineSeries(this.plotModel, totalValues, this.localizer.Localize("Prpg18"), OxyColor.FromRgb(byte.Parse("34"), byte.Parse("177"), byte.Parse("76")));
         this.AddLineSeries(this.plotModel, aa1Values, this.localizer.Localize("Prpg12"), OxyColor.FromRgb(byte.Parse("252"), byte.Parse("130"), byte.Parse("112")));
         this.AddLineSeries(this.plotModel, aa2Values, this.localizer.Localize("Prpg7"), OxyColor.FromRgb(byte.Parse("255"), byte.Parse("0"), byte.Parse("0")));
         this.AddLineSeries(this.plotModel, aa3Values, this.localizer.Localize("Prpg8"), OxyColor.FromRgb(byte.Parse("14"), byte.Parse("157"), byte.Parse("169")));
         this.AddLineSeries(this.plotModel, aaaValues, this.localizer.Localize("Prpg9"), OxyColor.FromRgb(byte.Parse("125"), byte.Parse("255"), byte.Parse("125")));
         this.AddLineSeries(this.plotModel, aabValues, this.localizer.Localize("Prpg17"), OxyColor.FromRgb(byte.Parse("86"), byte.Parse("203"), byte.Parse("106")));
         this.AddLineSeries(this.plotModel, aacValues, this.localizer.Localize("Prpg13"), OxyColor.FromRgb(byte.Parse("86"), byte.Parse("153"), byte.Parse("106")));
         this.AddLineSeries(this.plotModel, ab1Values, this.localizer.Localize("Prpg13"), OxyColor.FromRgb(byte.Parse("86"), byte.Parse("103"), byte.Parse("106")));
         this.AddLineSeries(this.plotModel, ab2Values, this.localizer.Localize("Prpg10"), OxyColor.FromRgb(byte.Parse("57"), byte.Parse("121"), byte.Parse("55")));
         this.AddLineSeries(this.plotModel, ab3Values, this.localizer.Localize("Prpg11"), OxyColor.FromRgb(byte.Parse("197"), byte.Parse("124"), byte.Parse("75")));
         this.AddLineSeries(this.plotModel, abaValues, this.localizer.Localize("Prpg16"), OxyColor.FromRgb(byte.Parse("241"), byte.Parse("79"), byte.Parse("31")));
         this.AddLineSeries(this.plotModel, abbValues, this.localizer.Localize("Prpg15"), OxyColor.FromRgb(byte.Parse("0"), byte.Parse("255"), byte.Parse("0")));
         this.AddLineSeries(this.plotModel, abcValues, this.localizer.Localize("Prpg14"), OxyColor.FromRgb(byte.Parse("9"), byte.Parse("196"), byte.Parse("153")));
         }
      query.FreeQuery();
      // Twelve month labels whose positions 0–11 match the x values that AddLineSeries gives its
      // points.
      this.plotModel.Axes.Add(
         new CategoryAxis {
            Labels =
               {
               this.helper.GetMonthName( 1),
               this.helper.GetMonthName( 2),
               this.helper.GetMonthName( 3),
               this.helper.GetMonthName( 4),
               this.helper.GetMonthName( 5),
               this.helper.GetMonthName( 6),
               this.helper.GetMonthName( 7),
               this.helper.GetMonthName( 8),
               this.helper.GetMonthName( 9),
               this.helper.GetMonthName( 10),
               this.helper.GetMonthName( 11),
               this.helper.GetMonthName( 12)
               },
            Key = "items",
            AxislineStyle = LineStyle.Solid,
            UseSuperExponentialFormat = false,
            FormatAsFractions = false,
            Angle = 90
            });
      // The left value axis is hidden; it still scales the lines, but shows no numbers.
      this.plotModel.Axes.Add(
         new LinearAxis {
            Position = AxisPosition.Left,
            UseSuperExponentialFormat = false,
            FormatAsFractions = false,
            IsAxisVisible = false
            });
      return (this.plotModel);
      }
   /// <summary>
   /// Returns a slot named by GetMonthName for the month with amount 0, ready for AddAmount.
   /// </summary>
   private MonthlyValue NewMonthlyValue( int month)
      {
      MonthlyValue value = new MonthlyValue {
         Name = this.helper.GetMonthName( month)
         };
      value.SetAmount(0);
      return value;
      }
   /// <summary>
   /// Adds to the running amount, so several rows for the same month keep summing into one slot.
   /// </summary>
   private static void AddAmount( MonthlyValue value, double amount)
      {
      value.SetAmount(value.GetAmount() + amount);
      }
   /// <summary>
   /// Adds a circle-marked line with one point per month at x = 0..11, but only when at least one
   /// month is non-zero; the list must hold at least twelve items.
   /// </summary>
   private void AddLineSeries( PlotModel model, List<MonthlyValue> values, string title, OxyColor color)
      {
      // The scan stops at the first non-zero month; an all-zero list adds nothing, so it gets no
      // legend entry.
      bool hasData = false;
      foreach(MonthlyValue value in values)
         {
         if(value.GetAmount() != 0)
            {
            hasData = true;
            break;
            }
         }
      if(hasData)
         {
         const int monthCount = 12;
         LineSeries series = new LineSeries {
            Title = title,
            MarkerType = MarkerType.Circle,
            Color = color
            };
         for(int month = 0; month < monthCount; month++)
            {
            series.Points.Add(new DataPoint(month, values[month].GetAmount()));
            }
         model.Series.Add(series);
         }
      }
   /// <summary>
   /// Stores each combo's SelectedValue under the keys LoadOptions reads, so the next window opens
   /// with the same chart kind, category and detail.
   /// </summary>
   private void SaveSelections( object sender, RoutedEventArgs e)
      {
      //1.4 存放目前的測試資訊到程式資料庫
      this.queryService.SaveEntry("Sort02", "SaveIt", (string)this.chartKindCombo.SelectedValue, null);
      this.queryService.SaveEntry("Sort01", "SaveIt", (string)this.categoryCombo.SelectedValue, null);
      this.queryService.SaveEntry("Sort03", "SaveIt", (string)this.detailCombo.SelectedValue, null);
      }
   private void ExportButton_Click( object sender, RoutedEventArgs e)
      {
      this.ExportChart();
      }
   /// <summary>
   /// Exports the current plotModel as an 800x600 PNG on white into a folder beside the executable.
   /// It then lays out a one-page A4 portrait PDF around that image and opens it if a page was
   /// written.
   /// </summary>
   private void ExportChart()
      {
      string exportFolder, pngPath, fontName;
      int textHeight;
      int margin = 5;
      const int pageWidth = 200;
      const int pageHeight = 280;
      try
         {
         ChoiceItem chartKind = (ChoiceItem)this.chartKindCombo.SelectedItem;
         // The folder is the executable's directory joined with "Export" plus the converted shared
         // value; the PNG and the PDF both go there, named after the chart kind's Desc.
         exportFolder = System.IO.Path.Combine(
            System.IO.Path.GetDirectoryName(
               System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName
               ),
            string.Format("Export{0}",
               this.helper.ConvertSymbols((string)DataHelper.GetSharedValue("a01-待改善"))
               )
            );
         pngPath = System.IO.Path.Combine(exportFolder, chartKind.Desc + ".png");
         OxyPlot.Wpf.PngExporter exporter = new OxyPlot.Wpf.PngExporter { Width = 800, Height = 600, Background = OxyColors.White };
         // The directory must exist before ExportToFile writes the PNG, which DrawImage later
         // reads back from pngPath.
         FileHelper.TryCreateDirectory(exportFolder);
         OxyPlot.Wpf.ExporterExtensions.ExportToFile(exporter, this.plotModel, pngPath);
         PageWriter writer = new PageWriter(this,
            chartKind.Desc,
            PageFormat.A4,
            PageOrientation2.Portrait,
            null, PaperSize.A4, Alignment.Left, pageWidth,
            exportFolder, chartKind.Desc + ".pdf");
         writer.SetUnicode(true);
         writer.SetMargin(margin);
         fontName = "Arial Unicode MS";
         TextStyle headerStyle = new TextStyle();
         headerStyle.Name = fontName;
         headerStyle.Family = new System.Windows.Media.FontFamily(fontName);
         headerStyle.SetBold(true);
         headerStyle.SetItalic(false);
         headerStyle.SetUnderline(false);
         // Header text uses a scaled size 16; the footer style below uses a scaled size 7 with the
         // same font name.
         headerStyle.Size = writer.ScaleFontSize(16);
         headerStyle.Font = writer.LoadFont(fontName, false, true, false);

         TextStyle footerStyle = new TextStyle();
         footerStyle.Name = fontName;
         footerStyle.Family = new System.Windows.Media.FontFamily(fontName);
         footerStyle.SetBold(false);
         footerStyle.SetItalic(false);
         footerStyle.SetUnderline(false);
         footerStyle.Size = writer.ScaleFontSize(7);
         footerStyle.Font = writer.LoadFont(fontName, false, false, false);

         // With textHeight 0, the header cells are margin*2 = 10 units high, which matches the
         // frame that starts at y 10.
         textHeight = 0;
         writer.AddPage();
         // The left header shows the chart kind and the year on two lines, split by "<br>".
         writer.DrawText( new CellRect { Left = 0, Top = 0, Width = 100, Height = (textHeight + (margin * 2)) },
            chartKind.Desc + "<br>" + this.yearValue,
            headerStyle, System.Windows.Media.Color.FromRgb(byte.Parse("0"), byte.Parse("0"), byte.Parse("0")),
            System.Windows.TextAlignment.Left);
         // The right header shows the same shared value that names the export folder.
         writer.DrawText( new CellRect { Left = 100, Top = 0, Width = pageWidth, Height = (textHeight + (margin * 2)) },
            (string)DataHelper.GetSharedValue("a01-待改善"),
            headerStyle, System.Windows.Media.Color.FromRgb(byte.Parse("0"), byte.Parse("0"), byte.Parse("0")),
            System.Windows.TextAlignment.Right);
         // Frame runs from y 10 down to the page height, as wide as pageWidth.
         writer.DrawRectangle( 0, 10, pageWidth, pageHeight - 10,
            System.Windows.Media.Color.FromRgb(byte.Parse("0"), byte.Parse("0"), byte.Parse("0")),
            1);
         // The image sits at y = margin*3 = 15, 190 wide (pageWidth - 10) and 140 high (half of
         // 280).
         writer.DrawImage( 1, textHeight + (margin * 3), pageWidth - 10, pageHeight / 2, pngPath);
         writer.DrawText( new CellRect { Left = 0, Top = pageHeight - 10, Width = pageWidth, Height = pageHeight - 5 },
            (string)DataHelper.GetSharedValue("列印系統：Velsavex2016版本"),
            footerStyle, System.Windows.Media.Color.FromRgb(byte.Parse("0"), byte.Parse("0"), byte.Parse("0")),
            System.Windows.TextAlignment.Right);
         // The page is ended before saving, and the document is closed before it is opened for
         // viewing.
         writer.EndPage();
         writer.SaveDocument();
         writer.CloseDocument();
         if(writer.GetPageCount() > 0)
            {
            writer.OpenDocument();
            }
         }
      catch(Exception ex)
         {
         // Any failure during export, such as no chart kind being selected, is shown with the
         // exception message instead of propagating.
         MessageDialog.ShowMessage(this, this.localizer.Localize("列印時發生了錯誤！"), ex.Message, MessageKind.Error);
         }
      }
   }
