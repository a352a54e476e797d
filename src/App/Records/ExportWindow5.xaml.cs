/*
 * Opens a report window that collects a report date (NgayBaoCao) and a code (MaKhoa), then writes
 * report pages through a ReportPrinter as PDF or XPS output. Both constructors set up the same
 * shared connection, localizer, report builder and margin row, then call Initialize and show the
 * window. Initialize registers the two fields with a FormController whose load callback is
 * LoadForm and whose save callback is Export. Export looks for an optional archive database, runs
 * a query over the checked ids, and for each query row rebuilds the report rows and writes them as
 * one page. When at least one page was written, it previews the result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace App.Records {
  /// <summary>
  /// Interaction logic for ExportWindow5.xaml
  /// </summary>
  public sealed partial class ExportWindow5 : BaseWindow {
    private readonly CommonHelpers helpers;
    private readonly DataLookup lookup;

    /// <summary>
    /// Shared connection stored under "sql"; Export runs its main query on it and copies its
    /// server, login and password into the archive connection.
    /// </summary>
    private readonly Shared.MyConnect connection;

    private string firstArgument;
    private string secondArgument;
    private string thirdArgument;
    private string fourthArgument;

    private int countArgument;

    private FormController form;

    private List<LookupItem> items;

    private readonly LocalizedStrings localizer;

    private readonly ReportBuilder reportBuilder;

    private ReportPrinter printer;

    private string dataFolder;
    private string outputFolder;

    private DateTime exportTime;

    private string reportSource;

    private GridRow margins;

    public ExportWindow5(string first, string second, string third, string fourth, int count) {
      helpers = new CommonHelpers();
      lookup = new DataLookup();

      connection = (Shared.MyConnect)CommonHelpers.GetSharedValue("sql");

      firstArgument = string.Empty;
      secondArgument = string.Empty;
      thirdArgument = string.Empty;
      fourthArgument = string.Empty;

      localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));
      reportBuilder = new ReportBuilder();

      // Only the left value (195) is read back, in Export, where it is passed to the ReportPrinter
      // constructor.
      margins = new GridRow {
        Row = 999
      };

      margins.SetRight( 4 );
      margins.SetLeft( 195 );
      margins.SetTop( 270 );
      margins.SetBottom( 0 );

      // InitializeComponent must run before Initialize, because Initialize binds exportPanel, the
      // text boxes and the labels that it creates.
      InitializeComponent();

      Owner = Application.Current.MainWindow;

      firstArgument = first;
      secondArgument = second;

      countArgument = count;
      thirdArgument = third;
      fourthArgument = fourth;

      Initialize();

      // The window shows itself without blocking, so the constructor returns while the window
      // stays open.
      Show();
    }

    public ExportWindow5(Window owner) {
      helpers = new CommonHelpers();
      lookup = new DataLookup();

      connection = (Shared.MyConnect)CommonHelpers.GetSharedValue("sql");

      firstArgument = string.Empty;
      secondArgument = string.Empty;
      thirdArgument = string.Empty;
      fourthArgument = string.Empty;

      localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));
      reportBuilder = new ReportBuilder();

      margins = new GridRow {
        Row = 999
      };

      margins.SetRight( 4 );
      margins.SetLeft( 195 );
      margins.SetTop( 270 );
      margins.SetBottom( 0 );

      // Unlike the other constructor, this one sets Owner to the given window before
      // InitializeComponent instead of using the main window.
      Owner = owner;

      InitializeComponent();

      Initialize();

      Show();
    }

    /// <summary>
    /// The constructor already shows the window, so the local reference is never used again, and
    /// the method always returns an empty string.
    /// </summary>
    public static string OpenExport(QueryView view) {
      ExportWindow5 window = new ExportWindow5(view.ActiveWindow);
      return string.Empty;
    }

    private void Initialize() {
      // dataFolder is parsed as a number in Export to pick the archive database, and outputFolder
      // becomes part of the output file name.
      dataFolder = reportBuilder.SaveEntry("DataFolder", null, null, null);
      outputFolder = reportBuilder.SaveEntry("OutputFolder", null, null, null);

      form = new FormController {
        TableName = string.Empty,
        OwnerWindow = this,
        OnLoad = LoadForm,
        Mode = EditMode.Report,
        OnSave = Export,
        StatusControl = null,
        CloseButton = exportPanel.closeButton
      };

      // The date field defaults to the current time, and F1 opens the form's date picker.
      form.Fields.Add(form.CreateField("NgayBaoCao", DateTime.Now, localizer.Localize("622825557342546660"), "Inone: yyyy | Fdate: dd/MM/yyyy | Stamp: yyyyMMddHHmmssFFF | Edate: dd/MM/yyyy", 10, 0, "Edate: dd/MM/yyyy", form.ValidateInput, titleBlock, nameTextBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = Key.F1, handler = form.PickDate } }, null));
      // The code field is checked by ValidateCode, and F1 opens ShowLookup.
      form.Fields.Add(form.CreateField("MaKhoa", string.Empty, localizer.Localize("622825597573376174"), "Code", 2, 0, "Select: AspMivaRaPOS_SP_REPORT_00_SELECT", ValidateCode, labelBlock, valueTextBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = Key.F1, trigger = ConfigureButton, handler = ShowLookup } }, null));
      form.Build();
    }

    /// <summary>
    /// Shows a modal lookup that writes MaKhoa into valueTextBox and TenKhoa into resultTextBox. It
    /// returns true whatever the user picks.
    /// </summary>
    private bool ShowLookup() {
      LookupDialog dialog = new LookupDialog(
        "KHOA",
        new List<DialogField> {
          new DialogField { FieldName = "MaKhoa", Target = valueTextBox },
          new DialogField { FieldName = "TenKhoa", Target = resultTextBox }
        },
        DialogMode.Lookup
      );

      dialog.Owner = this;
      dialog.ShowDialog();

      return true;
    }

    private bool ValidateCode() {
      List<QueryParameter> parameters = new List<QueryParameter>();

      parameters.Add(new QueryParameter { Name = "MaKhoa", Value = string.Empty });

      // The MaKhoa parameter is sent empty; the value being checked comes from form.GetValue. The
      // message that comes back is shown in resultTextBox even when the check fails.
      bool xresult = lookup.ExecuteLookupValue(
        form,
        "MaKhoa",
        form.GetValue("MaKhoa"),
        2,
        ValidationMode.Ignore,
        "AspMivaRaPOS_SP_KHOA_CHECK_NEEDSELECT",
        parameters,
        "TenKhoa",
        out string xmessage
      );

      resultTextBox.Text = xmessage;

      return xresult;
    }

    private bool LoadForm() {
      exportPanel.extraButton.Visibility = Visibility.Hidden;

      // The first entry is preselected, and Export passes the selected value to BuildReport.
      items = reportBuilder.GetNumberedItems();

      formatComboBox.ItemsSource = items;
      formatComboBox.SelectedIndex = 0;

      return true;
    }

    private bool Export() {
      try {
        Shared.MyConnect archiveConnection = null;

        List<ReportRow2> rows;
        Shared.MyQuery query = null;

        // The bv key is the number in dataFolder minus one, formatted by PadNumber with 4. For
        // example, a dataFolder of "12" looks up 11.
        string databaseFile = reportBuilder.ReadSettingValue("SELECT CONCAT(MaBV, '.bvd') FROM bv WHERE Ma = '" + helpers.PadNumber(( helpers.ParseIntOrZero(dataFolder) - 1 ), 4 ), out string fileMessage);

        // When the file is not there, archiveConnection stays null and ValidateDatabase is given
        // null.
        if (FileSystemHelper.TryFileExists(databaseFile)) {
          archiveConnection = new Shared.MyConnect(
            connection.GetDatabaseType(),
            connection.GetServerAddress(),
            databaseFile,
            connection.GetLoginName(),
            connection.GetPassword(),
            string.Empty
          );

          if (archiveConnection != null) {
            archiveConnection.Connect(connection.GetLoginName(), connection.GetPassword(), string.Empty, string.Empty);
          }
        }

        // Nothing is exported unless ValidateDatabase accepts and at least one item is checked.
        if (reportBuilder.ValidateDatabase(this, archiveConnection)) {
          string ids = reportBuilder.JoinCheckedIds(exportPanel.GetItems());

          if (ids != string.Empty) {
            // The output goes under an OUTPUT folder next to the executable. For example, with
            // outputFolder "A" and Title "B" the name is "OUTPUT\A B", once ConvertSymbols has
            // been applied to both.
            string outputPath = System.IO.Path.Combine(
              System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName),
              string.Format(@"OUTPUT\{0} " + helpers.ConvertSymbols(Title), helpers.ConvertSymbols(outputFolder))
            );

            exportTime = DateTime.Now;

            reportSource = reportBuilder.ReadSettingValue("WebServiceUrl", out string sourceMessage);

            // An empty WebServiceUrl setting skips the whole print run; otherwise the value is
            // passed to every WriteRows call.
            if (reportSource != string.Empty) {
              // A source box value of "PDF" selects PDF output and the PDF name suffix; any other
              // value selects XPS.
              printer = new ReportPrinter(this, Title, PageOrientation3.A4, PageOrientation2.Left, null, Alignment.Portrait, (string)exportPanel.sourceBox.SelectedValue == "PDF" ? Orientation2.Pdf : Orientation2.Xps, margins.GetLeft(), outputPath, helpers.ConvertSymbols(Title) + ((string)exportPanel.sourceBox.SelectedValue == "PDF" ? " bản PDF" : " trên ứng dụng"));

              printer.Begin(true);

              // The {0} placeholder receives the joined ids through string.Format.
              string sql = @"
                SELECT DVT,
                       ISNULL(DuocBHTra, 0) SoLuongBH,
                       ISNULL(BNTra, 0) SoLuongBN,
                       ISNULL(BNG, 0) GiaBN,
                       DonGia,
                       ISNULL(PhuThu, 0) PhuThu,
                       PhanTram,
                       ISNULL(QUYDOI, 1) SD,
                       LOAI,
                       TenVT,
                       MaVT,
                       MaNhom
                FROM fDynamicQuery('{0}') ROOT

              ";
              // The rows are built once from the report date and reused for every record, which is
              // why each pass first clears their trailing rows.
              rows = reportBuilder.BuildAlternateSummaryRows(form.GetDate("NgayBaoCao"));

              query = connection.AddQuery(
                string.Format(
                  sql,
                  ids
                ),
                new List<QueryParameter>(),
                true
              );

              // Each query row becomes one page: rows are rebuilt, written, flushed, and the
              // printer is reset before Skip moves to the next row. Leaving out Skip would repeat
              // the same row forever.
              while (query.Status) {
                reportBuilder.ClearTrailingRows2(rows);

                reportBuilder.BuildReport(
                  rows,
                  archiveConnection,
                  query,
                  dataFolder,
                  valueTextBox.Text,
                  (string)formatComboBox.SelectedValue
                );

                printer.WriteRows(reportSource, rows, 0, rows.Count);

                printer.FlushPage();
                printer.ResetPage();

                printer.ClearRows();
                printer.NextRecord();

                query.Skip();
              }

              query.FreeQuery();

              printer.Finish();
              printer.Close();

              // The preview opens only when at least one page was written.
              if (printer.PageCount() > 0) {
                printer.Preview();
              }
            }
          }
        }
      } catch (Exception ex) {
        // Any exception during the export ends it with an error dialog that shows the exception
        // message.
        DialogService.ShowMessage(
          this,
          localizer.Localize("622825548007109281"),
          ex.Message,
          MessageIcon.Error
        );
      }

      // Export returns false on every path, including a completed export.
      return false;
    }
  }
}
