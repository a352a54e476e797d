/*
 * A WPF window that takes a start and end value, validates each against a lookup, and exports a
 * pivot-style query result to an .xlsx file through Excel COM automation. FormController owns the
 * two input fields, calls LoadForm to fill the description boxes and the item combo, and calls
 * SaveForm, which drives ExportToExcel. The export runs a header query whose rows become column
 * headers and an ordered key list, then a data query whose rows are grouped into one sheet row per
 * group and summed per key. Both queries share one connection, and the cursor is reset on both the
 * success and error paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Excel = Microsoft.Office.Interop.Excel;

namespace App.Records
{
    /// <summary>
    /// Interaction logic for OlapStockSum.xaml
    /// </summary>
    public sealed partial class QueryExportWindow : BaseWindow
    {
        /// <summary>
        /// Set only by the key/title/data constructor; the owner-only constructor leaves these menu
        /// fields at their defaults.
        /// </summary>
        private readonly int menuIndex;
        private FormController formController;
        private readonly CommonHelpers helpers = new CommonHelpers();
        private readonly DataLookup dataLookup = new DataLookup();
        /// <summary>
        /// One shared connection object is read once here, and both export queries run on this same
        /// instance.
        /// </summary>
        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue("ygSKWXeafJI=");
        private readonly string menuKey = string.Empty;
        private readonly string menuTitle = string.Empty;
        private readonly string menuData = string.Empty;
        /// <summary>
        /// Filled in InitializeForm; sent as the first parameter of both export queries.
        /// </summary>
        private string settingValue;
        /// <summary>
        /// Filled in InitializeForm; it names the output subfolder after ConvertSymbols is applied.
        /// </summary>
        private string folderName;
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue("xDstofrsSJosBKFeVxaKFk39Kz/a5EkaRbEDec9mGs4="));
        /// <summary>
        /// Rebuilt on every LoadForm, with a blank entry always at index 0.
        /// </summary>
        private List<LookupItem> items = new List<LookupItem>();
        private readonly ReportBuilder reportBuilder = new ReportBuilder();

        /// <summary>
        /// Sets the owner after InitializeComponent, then builds the form and shows the window
        /// without blocking, so the caller returns at once.
        /// </summary>
        public QueryExportWindow(string key, string title, string data, string extra, int index)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            menuKey = key;
            menuTitle = title;
            menuData = data;
            menuIndex = index;
            InitializeForm();
            Show();
        }

        /// <summary>
        /// Sets the owner before InitializeComponent and leaves the menu fields empty; it also
        /// shows the window itself.
        /// </summary>
        public QueryExportWindow(Window owner)
        {
            Owner = owner;
            InitializeComponent();
            InitializeForm();
            Show();
        }

        /// <summary>
        /// The window opens and shows itself from its constructor, so the variable is not used
        /// afterward; the method always returns an empty string.
        /// </summary>
        public static string OpenFromRequest(QueryView request)
        {
            var window = new QueryExportWindow(request.ActiveWindow);
            return string.Empty;
        }

        /// <summary>
        /// InitializeForm must run after InitializeComponent because it binds the named controls
        /// from the XAML to the controller fields.
        /// </summary>
        private void InitializeForm()
        {
            this.settingValue = this.reportBuilder.SaveEntry("GT5ujxpuD8j36ggC7x3/8osWtTzUowR08fJjQiepT2U=", null, null, null);
            this.folderName = this.reportBuilder.SaveEntry("GI8ZCuJmNeEjz5P6YcDGKA==", null, null, null);

            // Query mode with no delete handler; exportButton acts as the save button, so pressing
            // it calls SaveForm.
            this.formController = new FormController()
            {
                Title = string.Empty,
                Window = this,
                OnLoad = this.LoadForm,
                Mode = EditMode.Query,
                OnSave = this.SaveForm,
                OnDelete = null,
                SaveButton = this.exportButton
            };
            // Each field ties together its validator, label, text box and an F1 shortcut that
            // fires the matching picker button and handler; the end field repeats this pattern.
            this.formController.Fields.Add(this.formController.CreateField("hQrKki+ZRf5bCLgipBaqLwV8MQf5hbfVbGz9Ruf7nvo=", "0kWQdBkHQEKC/GzL0gJ5uUYNP0mFteTmj0Tutfe6vT8=", this.strings.Localize("4aKFJVbbNAB/u04HBn65JFPEKBKLqH0LWzgPym7+bXI="), "uSPx/BlNuWHyk9eSMUrGGkuMt0mFMvFkt7K7n3zlVGE=", 2, 0, "qE5EphKtk0ud8v7C3jasZw==", this.ValidateStart, this.startLabel, this.startBox, new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, trigger = this.startButton, handler = this.PickStart } }, null));
            this.formController.Fields.Add(this.formController.CreateField("4ksud49XmPCxtNeSLbAQ9g==", "Aw9qMH/BLfJX3mcWgaHXzMCw9PfyltNbThWTL2lBEQo=", this.strings.Localize("b44mYVOXKrquBAw2yqheBi0SnFSh07jdxH/DDamUayc="), "uSPx/BlNuWHyk9eSMUrGGkuMt0mFMvFkt7K7n3zlVGE=", 2, 0, "qE5EphKtk0ud8v7C3jasZw==", this.ValidateEnd, this.endLabel, this.endBox, new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, trigger = this.endButton, handler = this.PickEnd } }, null));
            // Runs only after both fields have been added, so the controller sees the full field
            // list.
            this.formController.Initialize();
        }

        /// <summary>
        /// Opens a modal lookup that writes one column into startBox and another into
        /// startResultBox; returns true whatever the dialog outcome.
        /// </summary>
        private bool PickStart()
        {
            var dialog = new LookupDialog("v6eGihfxZ4EaW4lVUn47MjPM4MS9MNv3Y2VM+9t4yhqUVotvsXu7f+nrJu9Bi7B/", new List<DialogField>() { new DialogField() { Column = "5qn9aS05O689+dXY8BcOMg==", Target = this.startBox }, new DialogField() { Column = "GI8ZCuJmNeEjz5P6YcDGKA==", Target = this.startResultBox } }, DialogMode.Select) { Owner = this };
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Looks up the current start field value and shows the resolved text next to it; the
        /// lookup's boolean is the validation result.
        /// </summary>
        private bool ValidateStart()
        {
            List<QueryParameter> parameters = new List<QueryParameter>()
            { new QueryParameter(){Name="5qn9aS05O689+dXY8BcOMg==",Value=string.Empty} };
            string value;
            bool result = this.dataLookup.ExecuteLookupValue(this.formController, "hQrKki+ZRf5bCLgipBaqLwV8MQf5hbfVbGz9Ruf7nvo=", this.formController.GetFieldValue("hQrKki+ZRf5bCLgipBaqLwV8MQf5hbfVbGz9Ruf7nvo="), 2, ValidationMode.None, "5ZGEHQrdOyUGv/E/N8Sxcg==", parameters, "GI8ZCuJmNeEjz5P6YcDGKA==", out value);
            this.startResultBox.Text = value;
            return result;
        }

        /// <summary>
        /// Same as PickStart, but targets endBox and endResultBox.
        /// </summary>
        private bool PickEnd()
        {
            var dialog = new LookupDialog("v6eGihfxZ4EaW4lVUn47MjPM4MS9MNv3Y2VM+9t4yhqUVotvsXu7f+nrJu9Bi7B/", new List<DialogField>() { new DialogField() { Column = "5qn9aS05O689+dXY8BcOMg==", Target = this.endBox }, new DialogField() { Column = "GI8ZCuJmNeEjz5P6YcDGKA==", Target = this.endResultBox } }, DialogMode.Select) { Owner = this };
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Same as ValidateStart, applied to the end field and its result box.
        /// </summary>
        private bool ValidateEnd()
        {
            List<QueryParameter> parameters = new List<QueryParameter>()
            { new QueryParameter(){Name="5qn9aS05O689+dXY8BcOMg==",Value=string.Empty} };
            string value;
            bool result = this.dataLookup.ExecuteLookupValue(this.formController, "4ksud49XmPCxtNeSLbAQ9g==", this.formController.GetFieldValue("4ksud49XmPCxtNeSLbAQ9g=="), 2, ValidationMode.None, "5ZGEHQrdOyUGv/E/N8Sxcg==", parameters, "GI8ZCuJmNeEjz5P6YcDGKA==", out value);
            this.endResultBox.Text = value;
            return result;
        }

        /// <summary>
        /// Refreshes both description boxes from the current box text, then rebuilds the item list.
        /// </summary>
        private bool LoadForm()
        {
            this.startResultBox.Text = this.reportBuilder.ReadQueryValue("5ZGEHQrdOyUGv/E/N8Sxcg==", "5qn9aS05O689+dXY8BcOMg==", this.startBox.Text, "GI8ZCuJmNeEjz5P6YcDGKA==", null);
            this.endResultBox.Text = this.reportBuilder.ReadQueryValue("5ZGEHQrdOyUGv/E/N8Sxcg==", "5qn9aS05O689+dXY8BcOMg==", this.endBox.Text, "GI8ZCuJmNeEjz5P6YcDGKA==", null);

            this.items = this.reportBuilder.BuildChoiceOptions(true);
            // The blank Item inserted first is selected by default; in the export a blank Item
            // means the filter carries no extra item suffix.
            this.items.Insert(0, new LookupItem() { Item = string.Empty, Desc = this.strings.Localize("J2/4iCn9tQXaCKKfDyr1Hw==") });
            this.itemCombo.ItemsSource = this.items;
            this.itemCombo.SelectedIndex = 0;

            return true;
        }

        /// <summary>
        /// The file name is built from the raw start and end text; the export shows its own
        /// messages, and false is returned in every case.
        /// </summary>
        private bool SaveForm()
        {
            ExportToExcel("Результат запроса C " + this.startBox.Text + " по " + this.endBox.Text + ".xlsx");
            return false;
        }

        /// <summary>
        /// Shows the user any exception as an error message and does not rethrow it.
        /// </summary>
        private void ExportToExcel(string fileName)
        {
            try
            {
                // The output folder sits under a fixed subfolder next to the running executable
                // and is created if it does not exist.
                string folder = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format("SQL-запросы\\{0}", this.helpers.ConvertSymbols(this.folderName)));
                FileSystemHelper.TryCreateDirectory(folder);
                string filePath = Path.Combine(folder, fileName);

                // If the COM object comes back null, the method returns before the wait cursor is
                // set, so no cursor reset is needed on that path.
                Excel.Application excel = (Excel.Application)System.Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
                if (excel == null)
                {
                    DialogService.ShowMessage(this, this.strings.Localize("tg2Toxw95uZ6d1RExmqtCQ=="), this.strings.Localize("eqtZAbgi8YaVLHInvLVEfg=="), MessageIcon.Error);
                    return;
                }

                LookupItem selected = (LookupItem)this.itemCombo.SelectedItem;
                // The filter is substituted into the {0} placeholder of headerQuery and is also
                // passed to the data query text.
                string filter = ((selected.Item == string.Empty) ? "ОФРЕСКА" : string.Format("ОФРЕСКА;{0}", selected.Item));
                string headerQuery = "doc_id:{0};type_doc:Чек;use_echo:Да;echo_server_name:(local);cash_num:Все;cashier_code:;cashier_name:;cashier_type:;is_return:Да;customer_name:;customer_key_type:0;customer_key:0;count:0;event:S;srect:0;erect:0;session:;group_type:0;group_centryid:0;firm_key:[firm$firm_code=0];filter_firm:*;iweight:-1;report_view:Артикул,Признак объекта,Наименование,Поставщик,Дата,Кол-во,Сумма,Себ-сть,Прибыль,Рентаб,;currency_view:Наименовние,Номинал,Курс,;";
                string dataQuery = "wH/vdyfYYH5Ohj6QpR8SDc1PxBeXymDENMAMmokNpcc=";
                List<string> keys = new List<string>();
                int row, column, totalColumn;

                row = 1;
                column = 1;
                Mouse.OverrideCursor = Cursors.Wait;
                var missing = Type.Missing;
                excel.Visible = false;
                Excel.Workbook workbook = excel.Workbooks.Add(missing);
                Excel.Worksheet sheet = (Excel.Worksheet)workbook.Worksheets[1];
                sheet.Cells[row, column].Interior.Color = System.Drawing.Color.FromArgb(0xEF, 0xE4, 0xB0);
                // Column 1 of row 1 is a fixed label; key headers start at column 2.
                sheet.Cells[row, column++] = this.strings.Localize("XW+uQs2sNUcWgglc0mmIFw==");

                Shared.MyConnect headerConnection = this.connection;
                string headerText = string.Format(headerQuery, filter);
                List<QueryParameter> headerParameters = new List<QueryParameter>()
                {new QueryParameter(){Name="PDPJ8aLCEeUvWtZ12/w3aw==",Value=this.settingValue},
                    new QueryParameter(){Name="5qn9aS05O689+dXY8BcOMg==",Value=this.startBox.Text},
                    new QueryParameter(){Name="5qn9aS05O689+dXY8BcOMg==",Value=this.endBox.Text}};
                var headerRows = headerConnection.AddQuery(headerText, headerParameters, true);

                // Each header row adds a key to keys and writes its caption to the next column, so
                // the key at position i maps to sheet column i + 2.
                while (headerRows.Status)
                {
                    keys.Add(headerRows.FieldGet("P21VZOpUTyqIDTLxz36izg=="));
                    sheet.Cells[row, column].Interior.Color = System.Drawing.Color.FromArgb(0xEF, 0xE4, 0xB0);
                    sheet.Cells[row, column++] = headerRows.FieldGet("drwdZZ1QWY7QJq8d/Uy0AA==");
                    headerRows.Skip();
                }

                // The header result is released before the data query runs on the same connection.
                headerRows.FreeQuery();
                // Holds the column after the last key header, where the total label and each row
                // total go. For example, with 3 keys the headers fill columns 2–4, so totalColumn
                // is 5.
                totalColumn = column;
                sheet.Cells[row, column].Interior.Color = System.Drawing.Color.FromArgb(0xEF, 0xE4, 0xB0);
                sheet.Cells[row, column++] = this.strings.Localize("l2LZEufGvoUWvd2kwU/0dQ==");

                row++;

                Shared.MyConnect dataConnection = this.connection;
                string dataText = string.Format(dataQuery, filter);
                List<QueryParameter> dataParameters = new List<QueryParameter>()
                {new QueryParameter(){Name="PDPJ8aLCEeUvWtZ12/w3aw==",Value=this.settingValue},
                    new QueryParameter(){Name="5qn9aS05O689+dXY8BcOMg==",Value=this.startBox.Text},
                    new QueryParameter(){Name="5qn9aS05O689+dXY8BcOMg==",Value=this.endBox.Text}};
                var dataRows = dataConnection.AddQuery(dataText, dataParameters, true);

                // Each pass handles one group: it writes one sheet row, consumes all rows of that
                // group, and moves row forward by one.
                while (dataRows.Status)
                {
                    double rowTotal = 0.0;
                    System.Drawing.Color color;
                    column = 1;

                    // A nonzero colour field is parsed as a packed ARGB integer; otherwise the row
                    // is white.
                    if (dataRows.FieldGetDouble("CO4piJJVuvkXkva7RilMdA==") != 0)
                    {
                        color = System.Drawing.Color.FromArgb(this.helpers.ParseIntOrZero(dataRows.FieldGet("CO4piJJVuvkXkva7RilMdA==")));
                    }
                    else
                    {
                        color = System.Drawing.Color.FromArgb(0xFF, 0xFF, 0xFF);
                    }

                    sheet.Cells[row, column].Interior.Color = color;
                    sheet.Cells[row, column++] = dataRows.FieldGet("DRHieGBYThNYZWiCbHLDfw==");

                    string group = dataRows.FieldGet("f5wi0vIVGlxqGnDW5VOSlw==");
                    int index = 0;

                    // The walk assumes the rows within a group come in the same key order as keys.
                    // It ends when the group changes, the data runs out or index reaches the key
                    // count.
                    while (dataRows.Status && group == dataRows.FieldGet("f5wi0vIVGlxqGnDW5VOSlw==") && keys.Count > index)
                    {
                        // Repaints columns 1 through totalColumn on each inner pass, so the whole
                        // row, total included, takes the group colour.
                        for (int cell = 1; cell <= totalColumn; cell++)
                        {
                            sheet.Cells[row, cell].Interior.Color = color;
                        }

                        if (keys[index] == dataRows.FieldGet("P21VZOpUTyqIDTLxz36izg=="))
                        {
                            double amount = 0;
                            string key = dataRows.FieldGet("P21VZOpUTyqIDTLxz36izg==");
                            // Adds up the difference of the two amount fields over every
                            // consecutive row with this group and key.
                            while (dataRows.Status && group == dataRows.FieldGet("f5wi0vIVGlxqGnDW5VOSlw==") && key == dataRows.FieldGet("P21VZOpUTyqIDTLxz36izg=="))
                            {
                                amount += dataRows.FieldGetDouble("ryOg3G94Eb31RKVtv5Y3fg==") - dataRows.FieldGetDouble("i24x7Bm0xmd7jFMW2fLDXQ==");
                                dataRows.Skip();
                            }

                            // Only a positive sum is written and counted, so zero or negative keys
                            // leave an empty cell. For example, rows A(10−2) and A(5−0) give 13 in
                            // column 2.
                            if (amount > 0)
                            {
                                sheet.Cells[row, index + 2] = amount.ToString("N2");
                                rowTotal += amount;
                            }

                            index++;
                        }
                        else
                        {
                            // If the row's key doesn't match, index moves to the position where
                            // that key appears. If the key is not found later, index reaches
                            // keys.Count and the inner loop stops.
                            while (keys.Count > index && keys[index] != dataRows.FieldGet("P21VZOpUTyqIDTLxz36izg=="))
                            {
                                index++;
                            }
                        }
                    }
                    // Skips any rows of this group that were not used, such as keys outside the
                    // list, so the next pass starts on a new group.
                    while (dataRows.Status && group == dataRows.FieldGet("f5wi0vIVGlxqGnDW5VOSlw=="))
                    {
                        dataRows.Skip();
                    }
                    // The row total is the sum of the positive key amounts, for example 13 + 6 =
                    // 19 written at totalColumn.
                    sheet.Cells[row, totalColumn] = rowTotal.ToString("N2");
                    row++;
                }

                this.connection.FreeQuery(dataRows);

                sheet.Columns.AutoFit();

                // The Open XML workbook format matches the .xlsx name, and the file is saved with
                // exclusive access.
                workbook.SaveAs(filePath, Excel.XlFileFormat.xlOpenXMLWorkbook, missing, missing, missing, missing, Excel.XlSaveAsAccessMode.xlExclusive, missing, missing, missing, missing, missing);
                workbook.Close(true, missing, missing);
                excel.Quit();

                // COM objects are released from the innermost to the outermost, after Excel has
                // quit.
                Marshal.ReleaseComObject(sheet);
                Marshal.ReleaseComObject(workbook);
                Marshal.ReleaseComObject(excel);

                Mouse.OverrideCursor = Cursors.Arrow;

                // If the user confirms, the saved file is opened with its default associated
                // program.
                if (DialogService.ConfirmMessage(this, this.strings.Localize("oH+uIt11Ghub5uurweCqrA=="), string.Format(this.strings.Localize("l/TC64KZlZjFF3IVxChgOWcl+J6d2/J6Se3Wv+FlecY="), filePath), MessageIcon.Question))
                    System.Diagnostics.Process.Start(filePath);
            }
            catch (Exception exc)
            {
                // The cursor is reset here too, because an exception may be raised after it was
                // set to wait.
                Mouse.OverrideCursor = Cursors.Arrow;
                DialogService.ShowMessage(this, this.strings.Localize("tg2Toxw95uZ6d1RExmqtCQ=="), exc.Message, MessageIcon.Error);
            }
        }
    }
}
