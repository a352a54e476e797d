using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;

namespace App.Records
{
    /// <summary>
    /// Логика взаимодействия для ExportWindow.xaml
    /// </summary>
    public sealed partial class ExportWindow : BaseWindow
    {
        private readonly CommonHelpers helpers = new CommonHelpers();
        private readonly DataLookup lookup = new DataLookup();
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671)); // Работаем с базой данных
        private readonly System.String ownerName = System.String.Empty;
        private readonly System.String ownerCode = System.String.Empty;
        private readonly LocalizedStrings strings = new LocalizedStrings((System.String)CommonHelpers.GetSharedValue(StringTable.Get(-598187655))); // Словарь фраз
        private readonly ReportBuilder reports = new ReportBuilder();
        private readonly System.Int32 recordId;
        private FormController form;
        private System.String year;

        /// <summary>
        ///                               Открыть окно поверх главного окна программы
        /// </summary>
        public ExportWindow(System.String name, System.String code, System.String caption, System.String tabName, System.Int32 id)
        {
            InitializeComponent();
            Owner = System.Windows.Application.Current.MainWindow;
            ownerName = name;
            ownerCode = code;
            recordId = id;
            InitializeForm();
            Show();
        }

        /// <summary>
        ///                                          Открыть окно с указанным владельцем
        /// </summary>
        public ExportWindow(System.Windows.Window owner)
        {
            Owner = owner;
            InitializeComponent();
            InitializeForm();
            Show();
        }

        /// <summary>
        ///                                          Открыть окно из активного окна просмотра
        /// </summary>
        public static System.String OpenFromContext(QueryView view)
        {
            new ExportWindow(view.ActiveWindow);
            return System.String.Empty;
        }

        /// <summary>
        ///                                          Настройка полей формы
        /// </summary>
        private void InitializeForm()
        {
            year = reports.SaveEntry(StringTable.Get(-598187662), null, null, null);
            form = new FormController
            {
                TableName = System.String.Empty,
                Window = this,
                OnLoad = new LoadHandler(LoadForm),
                Mode = EditMode.Process,
                OnSave = new SaveHandler(Export),
                Toolbar = null,
                SaveButton = cancelButton
            };

            form.Fields.Add(form.CreateField(StringTable.Get(-598187763),
                                             System.String.Empty,
                                             strings.Localize(StringTable.Get(-598181139)),
                                             StringTable.Get(-598187740),
                                             2,
                                             0,
                                             StringTable.Get(-598187716),
                                             new ValidationHandler(ValidateMonth),
                                             monthLabel,
                                             monthBox,
                                             new List<ShortcutBinding2>
                                             {
                                                 new ShortcutBinding2
                                                 {
                                                     key = Key.F1,
                                                     trigger = monthPickButton,
                                                     handler = new KeyHandler(OpenMonthPicker)
                                                 }
                                             },
                                             null));

            form.Start();
        }

        /// <summary>
        ///                                          Выбор месяца из списка
        /// </summary>
        private System.Boolean OpenMonthPicker()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598187538),
                                                   new List<DialogField>
                                                   {
                                                       new DialogField { Key = StringTable.Get(-598187528), Target = monthBox },
                                                       new DialogField { Key = StringTable.Get(-598187530), Target = statusBox }
                                                   },
                                                   DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        ///                                          Проверка ввода месяца
        /// </summary>
        private System.Boolean ValidateMonth()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            parameters.Add(CreateParameter(StringTable.Get(-598187528), System.String.Empty));

            System.String info;
            System.Boolean valid = lookup.ExecuteLookupValue(form,
                                                             StringTable.Get(-598187763),
                                                             form.GetCaption(StringTable.Get(-598187763)),
                                                             2,
                                                             ValidationMode.Digits,
                                                             StringTable.Get(-598187644),
                                                             parameters,
                                                             StringTable.Get(-598187530),
                                                             out info);
            statusBox.Text = info;
            return valid;
        }

        /// <summary>
        ///                                          Заполнение полей при открытии формы
        /// </summary>
        private System.Boolean LoadForm()
        {
            statusBox.Text = reports.ReadQueryValue(StringTable.Get(-598187644),
                                                    StringTable.Get(-598187528),
                                                    monthBox.Text,
                                                    StringTable.Get(-598187530),
                                                    null);

            itemComboBox.ItemsSource = (IEnumerable)reports.LoadFilteredItemsWithTitle(StringTable.Get(-598187631),
                                                                                       StringTable.Get(-598187606),
                                                                                       System.String.Empty,
                                                                                       new List<QueryParameter>(),
                                                                                       new System.String[] { StringTable.Get(-598187606), StringTable.Get(-598187592) },
                                                                                       strings.Localize(StringTable.Get(-598187594)));
            itemComboBox.SelectedIndex = 0;
            return true;
        }

        /// <summary>
        ///                                          Сформировать файл выгрузки за месяц и записать его в журнал
        /// </summary>
        private System.Boolean Export()
        {
            DbTransaction transaction = null;

            try
            {
                //! Рабочая директория
                System.String targetDirectory = reports.ReadQueryValue(StringTable.Get(-598187944),
                                                                       StringTable.Get(-598187948),
                                                                       (System.String)CommonHelpers.GetSharedValue(StringTable.Get(-598187931)),
                                                                       StringTable.Get(-598187920),
                                                                       null);
                System.String senderCode = reports.LookupValue(StringTable.Get(-598181127), null);
                System.String branchCode = reports.LookupValue(StringTable.Get(-598188031), null);

                transaction = connection.BeginTransaction();

                System.String packageNumber = reports.AdvanceMonth(StringTable.Get(-598188015), transaction);
                if (packageNumber == System.String.Empty)
                {
                    connection.Rollback(transaction);
                    return false;
                }

                //! Проверим директорию, в случае отсутствия, попробуем создать
                FileSystemHelper.TryCreateDirectory(targetDirectory);
                System.String filePath = System.IO.Path.Combine(targetDirectory,
                                                                StringTable.Get(-598181240) + branchCode + StringTable.Get(-598180956)
                                                                + packageNumber + StringTable.Get(-598181224));
                FileWriter writer = new FileWriter(filePath, 512);

                if (!writer.Open(System.IO.FileMode.Create))
                {
                    connection.Rollback(transaction);
                    DialogService.ShowMessage(this,
                                              strings.Localize(StringTable.Get(-598180830)),
                                              strings.Localize(StringTable.Get(-598180656)),
                                              MessageIcon.Error);
                    return false;
                }

                LookupItem item = (LookupItem)itemComboBox.SelectedItem;
                System.String debitAccount = item.Item == System.String.Empty ? StringTable.Get(-598187976) : item.Item;
                System.String creditAccount = item.Item == System.String.Empty ? StringTable.Get(-598187979) : item.Item;
                System.String lineFormat = StringTable.Get(-598181230);
                System.DateTime now = System.DateTime.Now;
                System.String emptyAmount = StringTable.Get(-598181457).PadLeft(12, ' ');
                System.String lineEnd = StringTable.Get(-598181448);
                System.String description = (year + StringTable.Get(-598184861) + monthBox.Text + StringTable.Get(-598180956)
                                             + strings.Localize(StringTable.Get(-598181453))).PadRight(30, ' ');
                System.String lastDay = year + StringTable.Get(-598180956) + monthBox.Text + StringTable.Get(-598180956)
                                        + helpers.PadNumber(System.DateTime.DaysInMonth(helpers.ParseIntOrZero(year),
                                                                                        helpers.ParseIntOrZero(monthBox.Text)), 2);
                System.Int32 lineCount = 0;
                System.String line;

                senderCode = senderCode.PadRight(3, ' ');
                branchCode = branchCode.PadRight(3, ' ');
                packageNumber = packageNumber.PadRight(10, ' ');

                //! Заголовок файла
                line = System.String.Format(StringTable.Get(-598181542), StringTable.Get(-598181822));
                writer.SetEncoding(Encoding.Default);
                writer.Write(line, 0, line.Length);

                List<QueryParameter> parameters = new List<QueryParameter>
                {
                    CreateParameter(StringTable.Get(-598179859), debitAccount),
                    CreateParameter(StringTable.Get(-598179859), creditAccount),
                    CreateParameter(StringTable.Get(-598179845), year),
                    CreateParameter(StringTable.Get(-598179959), monthBox.Text)
                };
                MyQuery turnover = connection.AddQuery(StringTable.Get(-598181511), parameters, true, transaction);

                while (turnover.Status)
                {
                    System.String account = turnover.FieldGet(StringTable.Get(-598180127));

                    if (account == StringTable.Get(-598181777) ||
                        account == StringTable.Get(-598181768) ||
                        account == StringTable.Get(-598181771) ||
                        account == StringTable.Get(-598181874))
                    {
                        turnover.Skip();
                        continue;
                    }

                    System.String firstAccount = turnover.FieldGet(StringTable.Get(-598180197));
                    System.String secondAccount = turnover.FieldGet(StringTable.Get(-598180183));
                    System.Double amount = 0d;

                    while (turnover.Status && account == turnover.FieldGet(StringTable.Get(-598180127)))
                    {
                        if (turnover.FieldGet(StringTable.Get(-598180498)) != StringTable.Get(-598180484) ||
                            account != StringTable.Get(-598180518))
                            amount += turnover.FieldGetDouble(StringTable.Get(-598180492)) - turnover.FieldGetDouble(StringTable.Get(-598180606));
                        turnover.Skip();
                    }

                    System.String amountText = helpers.FormatFixed(amount, 2).PadLeft(12, ' ');
                    System.String dateText = helpers.FormatDateSlashed(now);

                    lineCount++;
                    line = System.String.Format(lineFormat, branchCode, firstAccount, lastDay, lastDay, senderCode, packageNumber,
                                                description, secondAccount, amountText, emptyAmount, dateText, lineEnd);
                    writer.Write(line, 0, line.Length);

                    lineCount++;
                    line = System.String.Format(lineFormat, branchCode, secondAccount, lastDay, lastDay, senderCode, packageNumber,
                                                description, firstAccount, emptyAmount, amountText, dateText, lineEnd);
                    writer.Write(line, 0, line.Length);
                }
                turnover.FreeQuery();

                //! Окончание файла
                line = System.String.Format(StringTable.Get(-598181528), StringTable.Get(-598181822));
                writer.Write(line, 0, line.Length);
                writer.Close();

                if (lineCount == 0)
                {
                    connection.Rollback(transaction);
                    FileSystemHelper.TryDeleteFile(filePath);
                    DialogService.ShowMessage(this,
                                              strings.Localize(StringTable.Get(-598180830)),
                                              strings.Localize(StringTable.Get(-598180671)),
                                              MessageIcon.Error);
                    return false;
                }

                //! Запись в журнал выгрузок
                MyQuery journal = connection.AddQuery(StringTable.Get(-598180548), new List<QueryParameter>(), false, transaction);
                journal.ClearFieldsInfo();
                journal.FieldPut(StringTable.Get(-598180372), packageNumber.Trim());
                journal.FieldPut(StringTable.Get(-598180358), helpers.FormatDateSlashed(now));
                journal.FieldPut(StringTable.Get(-598180472), debitAccount);
                journal.FieldPut(StringTable.Get(-598180474), creditAccount);
                journal.FieldPut(StringTable.Get(-598180460), year);
                journal.FieldPut(StringTable.Get(-598180446), monthBox.Text);
                journal.FieldPut(StringTable.Get(-598180432), filePath);
                journal.FieldPut(StringTable.Get(-598180786), System.Environment.MachineName);
                journal.FieldPut(StringTable.Get(-598180772), (System.String)CommonHelpers.GetSharedValue(StringTable.Get(-598187931)));
                journal.FieldPut(StringTable.Get(-598180758), helpers.FormatFixed(lineCount, 0));
                journal.FieldPut(StringTable.Get(-598180744), StringTable.Get(-598180746));
                System.Boolean saved = journal.Insert(StringTable.Get(-598180850), transaction) >= 0;
                journal.FreeQuery();

                if (saved)
                {
                    connection.Commit(transaction);
                    DialogService.ShowMessage(this,
                                              strings.Localize(StringTable.Get(-598180837)),
                                              System.String.Format(strings.Localize(StringTable.Get(-598180843)), filePath),
                                              MessageIcon.Information);
                }
                else
                {
                    connection.Rollback(transaction);
                    FileSystemHelper.TryDeleteFile(filePath);
                    DialogService.ShowMessage(this,
                                              strings.Localize(StringTable.Get(-598180830)),
                                              strings.Localize(StringTable.Get(-598180802)),
                                              MessageIcon.Error);
                }
            }
            catch (System.Exception exception)
            {
                if (transaction != null) connection.Rollback(transaction);
                DialogService.ShowMessage(this,
                                          strings.Localize(StringTable.Get(-598180830)),
                                          exception.Message,
                                          MessageIcon.Error);
            }
            return false;
        }

        /// <summary>
        ///                                       Печать отчета после проверки ввода
        /// </summary>
        private void OnRunClick(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (form.ValidateAll()) // Проверка правильности ввода
                new ReportPrinter2(this, year, monthBox.Text, monthBox.Text, ((LookupItem)itemComboBox.SelectedItem).Item);
        }

        private static QueryParameter CreateParameter(System.String name, System.String value)
        {
            QueryParameter parameter = new QueryParameter();
            parameter.Name = name;
            parameter.Value = value;
            return parameter;
        }

    } // ExportWindow
}
