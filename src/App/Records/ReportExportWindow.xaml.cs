using App.Records;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;


namespace App.Records
{
    public sealed partial class ReportExportWindow
    {
        private readonly int option;
        private RecordForm recordForm;
        private string periodYear;
        private readonly DataHelper helper = new DataHelper();
        private readonly LookupService lookup = new LookupService();
        private readonly Shared.MyConnect connection = (Shared.MyConnect)DataHelper.GetSharedValue(StringTable.Get(-598187671));
        private readonly string primaryKey = string.Empty;
        private readonly string secondaryKey = string.Empty;
        private readonly Localizer localizer = new Localizer((string)DataHelper.GetSharedValue(StringTable.Get(-598187655)));
        private readonly QueryService queries = new QueryService();

        public ReportExportWindow(string primaryKey, string secondaryKey, string extraKey, string extraValue, int option)
        {
            InitializeComponent();

            Owner = Application.Current.MainWindow;

            this.primaryKey = primaryKey;
            this.secondaryKey = secondaryKey;
            this.option = option;

            this.SetupForm();

            Show();
        }

        public ReportExportWindow(Window owner)
        {
            this.Owner = owner;
            this.InitializeComponent();

            this.SetupForm();

            Show();
        }

        public static string OpenFromSource(RecordContext source)
        {
            ReportExportWindow window = new ReportExportWindow(source.ActiveWindow);

            return string.Empty;
        }

        private void SetupForm()
        {
            this.periodYear = this.queries.SaveEntry("halo", null, null, null);

            this.recordForm = new RecordForm()
            {
                Caption = string.Empty,
                ParentWindow = this,
                OnLoad = new RefreshHandler(this.LoadDefaults),
                Mode = EditMode.Process,
                OnSave = new SaveHandler(this.ExportReport),
                OnDelete = null,
                CloseButton = this.closeButton
            };

            this.recordForm.Fields.Add(this.recordForm.CreateField("10", string.Empty, this.localizer.Localize("Dari Tanggal"), StringTable.Get(-598187740), 2, 0, StringTable.Get(-598187716), new ActionHandler(this.ValidateStart), this.startLabel, this.startBox, new List<KeyBinding>()
            {
                        new KeyBinding()
                        {
                            key = Key.F1,
                            trigger = this.startHelpButton,
                            handler = new KeyHandler(this.ShowStartLookup)
                        }
            }, null));

            this.recordForm.Fields.Add(this.recordForm.CreateField("9", string.Empty, this.localizer.Localize("Sampai Tanggal"), StringTable.Get(-598187740), 2, 0, StringTable.Get(-598187716), new ActionHandler(this.ValidateEnd), this.endLabel, this.endBox, new List<KeyBinding>()
            {
                        new KeyBinding()
                        {
                            key = Key.F1,
                            trigger = this.endHelpButton,
                            handler = new KeyHandler(this.ShowEndLookup)
                        }
            }, null));

            this.recordForm.Initialize();
        }
        private bool ShowStartLookup()
        {
            ParameterDialog dialog = new ParameterDialog("TANGGAL", new List<DialogField>()
                    {
                        new DialogField()
                        {
                            Column = "sum(PMDTLJML)",
                            Target = this.startBox
                        },
                        new DialogField()
                        {
                            Column = "sum(PMDTLQTY)",
                            Target = this.startMessageBox
                        }
                    }, DialogMode.Lookup);

            dialog.Owner = this;

            dialog.ShowDialog();

            return true;
        }

        private bool ValidateStart()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();

            parameters.Add(new QueryParameter()
            {
                Name = "sum(PMDTLJML)",
                Value = string.Empty
            });

            string result;

            bool valid = this.lookup.ExecuteLookupValue(this.recordForm, "10",
                this.recordForm.GetFieldText("10"),
                2, ValidationMode.None, "PURMST", parameters, "sum(PMDTLQTY)", out result);

            this.startMessageBox.Text = result;

            return valid;
        }

        private bool ShowEndLookup()
        {
            ParameterDialog dialog = new ParameterDialog("TANGGAL", new List<DialogField>()
                    {
                        new DialogField()
                        {
                            Column = "sum(PMDTLJML)",
                            Target = this.endBox
                        },
                        new DialogField()
                        {
                            Column = "sum(PMDTLQTY)",
                            Target = this.endMessageBox
                        }
                    }, DialogMode.Lookup);

            dialog.Owner = this;

            dialog.ShowDialog();

            return true;
        }

        private bool ValidateEnd()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();

            parameters.Add(new QueryParameter()
            {
                Name = "sum(PMDTLJML)",
                Value = string.Empty
            });

            string result;

            bool valid = this.lookup.ExecuteLookupValue(this.recordForm, "9",
                this.recordForm.GetFieldText("9"),
                2, ValidationMode.None, "PURMST", parameters, "sum(PMDTLQTY)", out result);

            this.endMessageBox.Text = result;

            return valid;
        }

        private bool LoadDefaults()
        {
            this.startMessageBox.Text = this.queries.ReadQueryValue("PURMST", "sum(PMDTLJML)", this.startBox.Text, "sum(PMDTLQTY)", null);
            this.endMessageBox.Text = this.queries.ReadQueryValue("PURMST", "sum(PMDTLJML)", this.endBox.Text, "sum(PMDTLQTY)", null);

            this.reportTypeBox.ItemsSource = this.queries.LoadFilteredItemsWithTitle("BACAVALIDREGISTRY", "EXEC", string.Empty, new List<QueryParameter>(), new string[] { "EXEC", "NAMAREGISTRY" }, this.localizer.Localize("ACTIVE"));
            this.reportTypeBox.SelectedIndex = 0;

            return true;
        }

        private bool ExportReport()
        {
            DbTransaction transaction = null;

            try
            {
                string folder = this.queries.ReadQueryValue(StringTable.Get(-598187944), StringTable.Get(-598187948), (string)DataHelper.GetSharedValue(StringTable.Get(-598187931)), StringTable.Get(-598187920), null);
                string filePrefix = this.queries.LookupValue(StringTable.Get(-598188031), null);

                transaction = this.connection.BeginTransaction();

                string batchCode = this.queries.AdvanceMonth(StringTable.Get(-598188015), transaction);

                if (batchCode != string.Empty)
                {
                    FileHelper.TryCreateDirectory(folder);

                    string filePath = Path.Combine(folder, string.Concat(filePrefix, StringTable.Get(-598187992)));
                    ErrorLogger writer = new ErrorLogger(filePath, 512);

                    if (writer.Open(FileMode.Create))
                    {
                        writer.SetEncoding(Encoding.Default);

                        ChoiceItem choice = (ChoiceItem)this.reportTypeBox.SelectedItem;
                        string fromCode = choice.Item == string.Empty ? StringTable.Get(-598187976) : choice.Item;
                        string toCode = choice.Item == string.Empty ? StringTable.Get(-598187979) : choice.Item;

                        int lineCount = 0;
                        string queryTemplate = StringTable.Get(-598187826);
                        string detailSource = StringTable.Get(-598180085);
                        DateTime exportTime = DateTime.Now;
                        string reference = string.Format(StringTable.Get(-598180041), this.periodYear, this.startBox.Text);

                        int year = this.helper.ParseIntOrZero(this.periodYear);
                        int month = this.helper.ParseIntOrZero(this.startBox.Text);
                        DateTime periodEnd = new DateTime(year, month, DateTime.DaysInMonth(year, month));

                        Shared.MyQuery query = this.connection.AddQuery(string.Format(queryTemplate, StringTable.Get(-598179900), string.Empty), this.CreateExportParameters(fromCode, toCode), true, transaction);

                        if (query.Status && query.FieldGetDouble(StringTable.Get(-598179961)) > 0d)
                        {
                            double total = query.FieldGetDouble(StringTable.Get(-598179961));
                            lineCount = (int)total;
                            int sequence = 0;
                            string lineFormat = StringTable.Get(-598179938);
                            string flag = StringTable.Get(-598180313);
                            string debit = string.Format(StringTable.Get(-598180146), this.helper.FormatFixed(1, 2).PadLeft(18, ' '));
                            string credit = string.Format(StringTable.Get(-598180146), this.helper.FormatFixed(total, 2).PadLeft(18, ' '));

                            string line = FormatExportLine(lineFormat, 0.ToString(), string.Empty.PadLeft(8, ' '), StringTable.Get(-598180136), string.Empty, string.Empty, string.Empty, string.Empty, debit, credit, flag);

                            writer.Write(line, 0, line.Length);
                            query.FreeQuery();

                            query = this.connection.AddQuery(string.Format(queryTemplate, StringTable.Get(-598186282), detailSource), this.CreateExportParameters(fromCode, toCode), true, transaction);

                            while (query.Status)
                            {
                                double amount = 0d;
                                string account = query.FieldGet(StringTable.Get(-598180127));
                                string name = query.FieldGet(StringTable.Get(-598180097));
                                string firstKey = query.FieldGet(StringTable.Get(-598180197));
                                string secondKey = query.FieldGet(StringTable.Get(-598180183));
                                string thirdKey = query.FieldGet(StringTable.Get(-598180186));
                                string linkedCode = query.FieldGet(StringTable.Get(-598180172)) == StringTable.Get(-598180542)
                                    ? query.FieldGet(StringTable.Get(-598180186))
                                    : string.Empty;
                                string description = string.Empty;

                                while (query.Status
                                    && account == query.FieldGet(StringTable.Get(-598180127))
                                    && firstKey == query.FieldGet(StringTable.Get(-598180197))
                                    && secondKey == query.FieldGet(StringTable.Get(-598180183))
                                    && thirdKey == query.FieldGet(StringTable.Get(-598180186)))
                                {
                                    sequence++;

                                    string kind = query.FieldGet(StringTable.Get(-598180211));
                                    bool counted = (account != StringTable.Get(-598180518) || kind != StringTable.Get(-598180521))
                                        && (query.FieldGet(StringTable.Get(-598180498)) != StringTable.Get(-598180484) || account != StringTable.Get(-598180518));

                                    if (counted)
                                    {
                                        amount += query.FieldGetDouble(StringTable.Get(-598180492)) - query.FieldGetDouble(StringTable.Get(-598180606));

                                        if (query.FieldGet(StringTable.Get(-598180592)) == StringTable.Get(-598180542))
                                        {
                                            description = string.Concat(name, StringTable.Get(-598184856), query.FieldGet(StringTable.Get(-598180562)));
                                            query.Skip();
                                            break;
                                        }
                                    }

                                    description = name;
                                    query.Skip();
                                }

                                if (description.Length > 40)
                                {
                                    description = description.Substring(0, 40);
                                }

                                string firstCode = this.helper.TrimTrailingZeros(firstKey);
                                string secondCode = this.helper.TrimTrailingZeros(secondKey);
                                linkedCode = this.helper.TrimTrailingZeros(linkedCode);

                                amount = Math.Round(amount, 0, MidpointRounding.AwayFromZero);
                                debit = this.helper.FormatFixed(amount, 2).PadLeft(18, ' ');
                                credit = this.helper.FormatFixed(0d, 2).PadLeft(18, ' ');

                                if (amount > 0d)
                                {
                                    string sequenceText = this.helper.FormatFixed(sequence, 0);
                                    string dateText = this.helper.FormatDateDotted(periodEnd);

                                    line = linkedCode == string.Empty
                                        ? FormatExportLine(lineFormat, sequenceText, dateText, reference, description, firstCode, secondCode, linkedCode, debit, credit, flag)
                                        : FormatExportLine(lineFormat, sequenceText, dateText, reference, description, linkedCode, secondCode, firstCode, debit, credit, flag);

                                    writer.Write(line, 0, line.Length);
                                }
                            }

                            query.FreeQuery();
                        }

                        writer.Close();

                        if (lineCount > 0)
                        {
                            Shared.MyQuery logQuery = this.connection.AddQuery(StringTable.Get(-598180548), new List<QueryParameter>(), false, transaction);

                            logQuery.ClearFieldsInfo();
                            logQuery.FieldPut(StringTable.Get(-598180372), batchCode.Trim());
                            logQuery.FieldPut(StringTable.Get(-598180358), this.helper.FormatDateSlashed(exportTime));
                            logQuery.FieldPut(StringTable.Get(-598180472), fromCode);
                            logQuery.FieldPut(StringTable.Get(-598180474), toCode);
                            logQuery.FieldPut(StringTable.Get(-598180460), this.periodYear);
                            logQuery.FieldPut(StringTable.Get(-598180446), this.startBox.Text);
                            logQuery.FieldPut(StringTable.Get(-598180432), filePath);
                            logQuery.FieldPut(StringTable.Get(-598180786), Environment.MachineName);
                            logQuery.FieldPut(StringTable.Get(-598180772), (string)DataHelper.GetSharedValue(StringTable.Get(-598187931)));
                            logQuery.FieldPut(StringTable.Get(-598180758), this.helper.FormatFixed(lineCount, 0));
                            logQuery.FieldPut(StringTable.Get(-598180744), StringTable.Get(-598180746));

                            bool inserted = logQuery.Insert(StringTable.Get(-598180850), transaction) >= 0;

                            logQuery.FreeQuery();

                            if (inserted)
                            {
                                this.connection.Commit(transaction);
                                MessageDialog.ShowMessage(this, this.localizer.Localize(StringTable.Get(-598180837)), string.Format(this.localizer.Localize(StringTable.Get(-598180843)), filePath), MessageKind.Information);
                            }
                            else
                            {
                                this.connection.Rollback(transaction);
                                FileHelper.TryDeleteFile(filePath);
                                MessageDialog.ShowMessage(this, this.localizer.Localize(StringTable.Get(-598180830)), this.localizer.Localize(StringTable.Get(-598180802)), MessageKind.Error);
                            }
                        }
                        else
                        {
                            this.connection.Rollback(transaction);
                            FileHelper.TryDeleteFile(filePath);
                            MessageDialog.ShowMessage(this, this.localizer.Localize(StringTable.Get(-598180830)), this.localizer.Localize(StringTable.Get(-598180671)), MessageKind.Error);
                        }
                    }
                    else
                    {
                        this.connection.Rollback(transaction);
                        MessageDialog.ShowMessage(this, this.localizer.Localize(StringTable.Get(-598180830)), this.localizer.Localize(StringTable.Get(-598180656)), MessageKind.Error);
                    }
                }
                else
                {
                    this.connection.Rollback(transaction);
                    MessageDialog.ShowMessage(this, this.localizer.Localize(StringTable.Get(-598180830)), this.localizer.Localize("Kode batch tidak tersedia"), MessageKind.Error);
                }
            }
            catch (Exception ex)
            {
                if (transaction != null)
                {
                    this.connection.Rollback(transaction);
                }

                MessageDialog.ShowMessage(this, this.localizer.Localize(StringTable.Get(-598180830)), ex.Message, MessageKind.Error);
            }

            return false;
        }

        private List<QueryParameter> CreateExportParameters(string fromCode, string toCode)
        {
            return new List<QueryParameter>()
            {
                new QueryParameter() { Name = StringTable.Get(-598179859), Value = fromCode },
                new QueryParameter() { Name = StringTable.Get(-598179859), Value = toCode },
                new QueryParameter() { Name = StringTable.Get(-598179845), Value = this.periodYear },
                new QueryParameter() { Name = StringTable.Get(-598179959), Value = this.startBox.Text },
                new QueryParameter() { Name = StringTable.Get(-598179959), Value = this.endBox.Text }
            };
        }

        private static string FormatExportLine(string format, string sequenceText, string dateText, string reference, string description, string firstCode, string secondCode, string thirdCode, string debit, string credit, string flag)
        {
            string blank3 = string.Empty.PadLeft(3, ' ');
            string blank6 = string.Empty.PadLeft(6, ' ');
            string blank9 = string.Empty.PadLeft(9, ' ');
            string blank12 = string.Empty.PadLeft(12, ' ');
            string blank40 = string.Empty.PadLeft(40, ' ');

            return string.Format(format, new object[]
            {
                sequenceText.PadLeft(7, ' '), dateText, reference.PadRight(20, ' '), description.PadRight(40, ' '),
                firstCode.PadRight(9, ' '), secondCode.PadRight(9, ' '), thirdCode.PadRight(9, ' '), blank9,
                blank12, blank12, blank12, blank12,
                debit, credit,
                flag, blank6, flag, blank6, flag, blank3, flag, blank3,
                StringTable.Get(-598180119),
                blank40, blank40, blank40, blank40, blank40,
                blank12, blank12, blank12, blank12, blank12, blank12, blank12, blank12, blank12, blank12
            });
        }

        private void OnExportClick(object sender, RoutedEventArgs e)
        {
            if (this.recordForm.ValidateAll())
            {
                new ReportPrinter2(this, this.periodYear,
                    this.startBox.Text,
                    this.endBox.Text,
                    ((ChoiceItem)this.reportTypeBox.SelectedItem).Item);
            }
        }
    }
}
