using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace App.Records
{
    public sealed partial class ReportWindow12 : BaseWindow
    {
        private readonly DataHelper helper = new DataHelper();
        private readonly LookupService lookup = new LookupService();
        private readonly Shared.MyConnect connection = (Shared.MyConnect)DataHelper.GetSharedValue(StringTable.akd(-598187671));
        private string recordKey = string.Empty;
        private string recordTitle = string.Empty;
        private string recordFilter = string.Empty;
        private int recordMode;
        private RecordForm form;
        private List<ChoiceItem> items;
        private readonly Localizer localizer = new Localizer((string)DataHelper.GetSharedValue(StringTable.akd(-598187655)));
        private readonly QueryService queryService = new QueryService();
        private PageWriter writer;
        private TextStyle titleStyle;
        private TextStyle textStyle;
        private TextStyle boldStyle;
        private TextStyle smallStyle;
        private string year;
        private string titleInfo;
        private DateTime printDate;
        private PageSettings page = CreatePage();

        public ReportWindow12(string key, string title, string filter, string extra, int mode)
        {
            this.InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            this.recordKey = key;
            this.recordTitle = title;
            this.recordMode = mode;
            this.SetupForm();
            this.Show();
        }

        public ReportWindow12(Window owner)
        {
            this.Owner = owner;
            this.InitializeComponent();
            this.SetupForm();
            this.Show();
        }

        /// <summary>
        /// Rapor ekranını açar.
        /// </summary>
        /// <param name="context">Rapor bilgileri.</param>
        public static string OpenReport(RecordContext context)
        {
            new ReportWindow12(context.ActiveWindow);
            return string.Empty;
        }

        private static PageSettings CreatePage()
        {
            PageSettings settings = new PageSettings { Row = 999 };
            settings.SetRight(4);
            settings.SetLeft(195);
            settings.SetTop(270);
            settings.SetBottom(0);
            return settings;
        }

        private void SetupForm()
        {
            this.year = queryService.SaveEntry(StringTable.akd(-598187662), null, null, null);
            this.titleInfo = queryService.SaveEntry(StringTable.akd(-598180885), null, null, null);
            int reportYear = helper.ParseIntOrZero(this.year) > 0 ? helper.ParseIntOrZero(this.year) : DateTime.Now.Year;
            DateTime start = new DateTime(reportYear, 1, 1);
            DateTime end = new DateTime(reportYear, 12, 31);
            this.form = new RecordForm
            {
                btn = string.Empty,
                btw = this,
                bua = SetupControls,
                buf = EditMode.Report,
                btz = new SaveHandler(PrintReport),
                bub = null,
                buc = this.parameterPanel.closeButton
            };
            this.form.bud.Add(this.form.CreateField(StringTable.akd(-598193270), start, localizer.Localize(StringTable.akd(-598203806)), StringTable.akd(-598181677), 10, 0, StringTable.akd(-598181653), new ActionHandler(this.form.ValidateDate), startLabel, startYearBox, new List<KeyBinding>
            {
                new KeyBinding {key = Key.F1, trigger = startHelpButton, handler = new KeyHandler(this.form.PickDateForCurrent)}
            }, null));
            this.form.bud.Add(this.form.CreateField(StringTable.akd(-598193235), end, localizer.Localize(StringTable.akd(-598203806)), StringTable.akd(-598181677), 10, 0, StringTable.akd(-598181653), new ActionHandler(this.form.ValidateDate), startLabel, endYearBox, new List<KeyBinding>
            {
                new KeyBinding {key = Key.F1, trigger = endHelpButton, handler = new KeyHandler(this.form.PickDateForCurrent)}
            }, null));
            this.form.bud.Add(this.form.CreateField(StringTable.akd(-598203788), StringTable.akd(-598187976), this.localizer.Localize(StringTable.akd(-598203898)), StringTable.akd(-598187740), 4, 0, StringTable.akd(-598203863), new ActionHandler(this.form.PadCurrentLeft), secondLabel, secondStartBox, new List<KeyBinding>
            {
                new KeyBinding {key = Key.F1, trigger = secondStartHelpButton, handler = new KeyHandler(OpenSecondStartLookup)}
            }, null));
            this.form.bud.Add(this.form.CreateField(StringTable.akd(-598203866), StringTable.akd(-598187979), this.localizer.Localize(StringTable.akd(-598203898)), StringTable.akd(-598187740), 4, 0, StringTable.akd(-598203863), new ActionHandler(this.form.PadCurrentLeft), secondLabel, secondEndBox, new List<KeyBinding>
            {
                new KeyBinding {key = Key.F1, trigger = secondEndHelpButton, handler = new KeyHandler(OpenSecondEndLookup)}
            }, null));
            this.form.bud.Add(this.form.CreateField(StringTable.akd(-598203850), StringTable.akd(-598195545), this.localizer.Localize(StringTable.akd(-598203705)), StringTable.akd(-598187740), 3, 0, StringTable.akd(-598203690), new ActionHandler(this.form.PadCurrentLeft), thirdLabel, thirdFromBox, new List<KeyBinding>
            {
                new KeyBinding {key = Key.F1, trigger = thirdFromHelpButton, handler = new KeyHandler(OpenThirdFromLookup)}
            }, null));
            this.form.bud.Add(this.form.CreateField(StringTable.akd(-598203676), StringTable.akd(-598203661), this.localizer.Localize(StringTable.akd(-598203705)), StringTable.akd(-598187740), 3, 0, StringTable.akd(-598203690), new ActionHandler(this.form.PadCurrentLeft), thirdLabel, thirdToBox, new List<KeyBinding>
            {
                new KeyBinding {key = Key.F1, trigger = thirdToHelpButton, handler = new KeyHandler(OpenThirdToLookup)}
            }, null));
            this.form.Initialize();
        }

        /// <summary>
        /// Kod bulucu ekranını açar.
        /// </summary>
        private bool OpenSecondStartLookup()
        {
            ParameterDialog dialog = new ParameterDialog(StringTable.akd(-598203763), new List<DialogField>
            {
                new DialogField {bck = StringTable.akd(-598203769), bcl = secondStartBox}
            }, DialogMode.Lookup);

            dialog.Owner = this;
            dialog.ShowDialog();

            return true;
        }

        /// <summary>
        /// Kod bulucu ekranını açar.
        /// </summary>
        private bool OpenSecondEndLookup()
        {
            ParameterDialog dialog = new ParameterDialog(StringTable.akd(-598203763), new List<DialogField>
            {
                new DialogField {bck = StringTable.akd(-598203769), bcl = secondEndBox}
            }, DialogMode.Lookup);

            dialog.Owner = this;
            dialog.ShowDialog();

            return true;
        }

        /// <summary>
        /// Kod bulucu ekranını açar.
        /// </summary>
        private bool OpenThirdFromLookup()
        {
            ParameterDialog dialog = new ParameterDialog(StringTable.akd(-598203755), new List<DialogField>
            {
                new DialogField {bck = StringTable.akd(-598203729), bcl = thirdFromBox}
            }, DialogMode.Lookup);

            dialog.Owner = this;
            dialog.ShowDialog();

            return true;
        }

        /// <summary>
        /// Kod bulucu ekranını açar.
        /// </summary>
        private bool OpenThirdToLookup()
        {
            ParameterDialog dialog = new ParameterDialog(StringTable.akd(-598203755), new List<DialogField>
            {
                new DialogField {bck = StringTable.akd(-598203729), bcl = thirdToBox}
            }, DialogMode.Lookup);

            dialog.Owner = this;
            dialog.ShowDialog();

            return true;
        }

        /// <summary>
        /// Form üzerindeki nesnelerin kurulumlarını yapar.
        /// </summary>
        private bool SetupControls()
        {
            this.items = queryService.BuildChoiceOptions(true);
            this.items.Insert(0, new ChoiceItem { Item = string.Empty, Desc = localizer.Localize(StringTable.akd(-598203715)) });
            this.itemCombo.ItemsSource = this.items;
            this.itemCombo.SelectedIndex = 0;
            this.parameterPanel.categoryBox.SelectedIndex = helper.FindItemIndex(string.Empty, (List<ChoiceItem>)this.parameterPanel.categoryBox.ItemsSource, MatchMode.Exact);

            return true;
        }

        /// <summary>
        /// Rapor sorgusu yapar.
        /// </summary>
        private bool PrintReport()
        {
            try
            {

                string ids = this.queryService.JoinCheckedIds(this.parameterPanel.GetItems());

                if (ids != string.Empty)
                {
                    ids = ids.Replace(StringTable.akd(-598204094), StringTable.akd(-598204066));

                    ChoiceItem type = (ChoiceItem)this.parameterPanel.typeBox.SelectedItem;
                    ChoiceItem item = (ChoiceItem)this.itemCombo.SelectedItem;

                    bool detailed = this.detailedRadio.IsChecked.GetValueOrDefault();

                    string typeFrom = (type.Item == string.Empty ? StringTable.akd(-598187976) : type.Item);
                    string typeTo = (type.Item == string.Empty ? StringTable.akd(-598187979) : type.Item);
                    string itemFilter = (item.Item == string.Empty ? StringTable.akd(-598204034) : StringTable.akd(-598204054) + item.Item + StringTable.akd(-598185155));
                    string text;

                    string fileName = Path.Combine(
                        Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName),
                        string.Format(StringTable.akd(-598193224) + (detailed ? StringTable.akd(-598203928) : StringTable.akd(-598203953)), this.helper.ConvertSymbols(this.titleInfo)));

                    this.printDate = DateTime.Now;

                    string fontName = this.queryService.SaveEntry(StringTable.akd(-598203919), null, null, null);
                    List<QueryParameter> parameters = new List<QueryParameter>();

                    this.page.Row = 999;
                    this.page.SetBottom(0);

                    AddParameter(parameters, StringTable.akd(-598179845), this.year);
                    AddParameter(parameters, StringTable.akd(-598200347), this.helper.FormatDateSlashed(this.form.GetDate(StringTable.akd(-598193270))));
                    AddParameter(parameters, StringTable.akd(-598200347), this.helper.FormatDateSlashed(this.form.GetDate(StringTable.akd(-598193235))));
                    AddParameter(parameters, StringTable.akd(-598180127), this.form.GetText(StringTable.akd(-598203788)));
                    AddParameter(parameters, StringTable.akd(-598180127), this.form.GetText(StringTable.akd(-598203866)));

                    AddParameter(parameters, StringTable.akd(-598179859), typeFrom);
                    AddParameter(parameters, StringTable.akd(-598179859), typeTo);

                    AddParameter(parameters, StringTable.akd(-598196626), detailed == false && this.form.GetText(StringTable.akd(-598203850)) == StringTable.akd(-598195545) ? StringTable.akd(-598196612) : this.form.GetText(StringTable.akd(-598203850)));
                    AddParameter(parameters, StringTable.akd(-598196626), this.form.GetText(StringTable.akd(-598203676)));

                    if (detailed)
                    {
                        text = String.Format(StringTable.akd(-598204018), ids, itemFilter);

                    }
                    else
                    {
                        text = String.Format(StringTable.akd(-598204249), ids, itemFilter);
                    }

                    Shared.MyQuery query = this.connection.AddQuery(text, parameters, true);

                    if (query.Status)
                    {
                        this.writer = new PageWriter(this, detailed ? localizer.Localize(StringTable.akd(-598196708)) : localizer.Localize(StringTable.akd(-598196618)), PageFormat.A4, PageOrientation2.Portrait, new Action(this.PrintPageHeader), PaperSize.A4, (string)this.parameterPanel.sourceBox.SelectedValue == StringTable.akd(-598183685) ? Alignment.Landscape : Alignment.Portrait, this.page.GetLeft(), fileName, (detailed ? StringTable.akd(-598196686) : StringTable.akd(-598196714)) + this.startYearBox.Text.Replace('.', '-') + StringTable.akd(-598180956) + this.endYearBox.Text.Replace('.', '-') + ((string)this.parameterPanel.sourceBox.SelectedValue == StringTable.akd(-598183685) ? StringTable.akd(-598183804) : StringTable.akd(-598180932)));
                        this.titleStyle = new TextStyle { Name = fontName, ccr = new FontFamily(fontName) };
                        this.titleStyle.SetBold(true);
                        this.titleStyle.SetItalic(false);
                        this.titleStyle.SetUnderline(false);
                        this.titleStyle.Size = this.writer.sj(14);
                        this.titleStyle.ccs = this.writer.sj(fontName, false, true, false);

                        this.textStyle = new TextStyle { Name = fontName, ccr = new FontFamily(fontName) };
                        this.textStyle.SetBold(false);
                        this.textStyle.SetItalic(false);
                        this.textStyle.SetUnderline(false);
                        this.textStyle.Size = this.writer.sj(9);
                        this.textStyle.ccs = this.writer.sj(fontName, false, false, false);

                        this.boldStyle = new TextStyle { Name = fontName, ccr = new FontFamily(fontName) };
                        this.boldStyle.SetBold(true);
                        this.boldStyle.SetItalic(false);
                        this.boldStyle.SetUnderline(false);
                        this.boldStyle.Size = this.writer.sj(9);
                        this.boldStyle.ccs = this.writer.sj(fontName, false, true, false);

                        this.smallStyle = new TextStyle { Name = fontName, ccr = new FontFamily(fontName) };
                        this.smallStyle.SetBold(false);
                        this.smallStyle.SetItalic(false);
                        this.smallStyle.SetUnderline(false);
                        this.smallStyle.Size = this.writer.sj(7);
                        this.smallStyle.ccs = this.writer.sj(fontName, false, false, false);
                        this.page.Row = 999;
                        this.page.SetName(detailed ? this.localizer.Localize(StringTable.akd(-598196708)) : this.localizer.Localize(StringTable.akd(-598196618)));
                        this.page.SetTitle(string.Empty);
                        this.page.SetComment(this.localizer.Localize(StringTable.akd(-598189146)) + StringTable.akd(-598181267) + this.titleInfo);
                        this.page.SetLabel(this.helper.FormatDate(printDate));
                        this.page.SetCode(string.Empty);
                        this.page.primary = this.titleStyle;
                        this.page.secondary = this.boldStyle;
                        this.page.tertiary = this.smallStyle;

                        this.page.SetEntries(new List<LabelInfo2>());
                        this.page.GetItems().Add(this.CreateColumn(1, 75, StringTable.akd(-598203898), TextAlignment.Left));
                        this.page.GetItems().Add(this.CreateColumn(80, 97, StringTable.akd(-598196518), TextAlignment.Left));
                        this.page.GetItems().Add(this.CreateColumn(98, 115, StringTable.akd(-598196497), TextAlignment.Left));
                        this.page.GetItems().Add(this.CreateColumn(115, 140, StringTable.akd(-598196495), TextAlignment.Right));
                        this.page.GetItems().Add(this.CreateColumn(140, 165, StringTable.akd(-598196594), TextAlignment.Right));
                        this.page.GetItems().Add(this.CreateColumn(165, 194, StringTable.akd(-598196578), TextAlignment.Right));

                        this.page.SetPriority(0);
                        this.page.SetEntries(new List<DataCell>());
                        DataCell cell = new DataCell();
                        cell.Desc = this.localizer.Localize(StringTable.akd(-598203806)) + StringTable.akd(-598192519) + this.startYearBox.Text + StringTable.akd(-598180956) + this.endYearBox.Text + StringTable.akd(-598194988)
                            + this.localizer.Localize(StringTable.akd(-598203898)) + StringTable.akd(-598192519) + this.secondStartBox.Text + StringTable.akd(-598180956) + this.secondEndBox.Text + StringTable.akd(-598194988)
                            + this.localizer.Localize(StringTable.akd(-598196564)) + StringTable.akd(-598192519) + typeFrom + StringTable.akd(-598180956) + typeTo + StringTable.akd(-598194988)
                            + this.localizer.Localize(StringTable.akd(-598203705)) + StringTable.akd(-598192519) + this.thirdFromBox.Text + StringTable.akd(-598180956) + this.thirdToBox.Text;
                        cell.bzk(TextAlignment.Center);
                        cell.Left = 1;
                        cell.bzk(this.page.GetLeft() - 1d);
                        cell.bzj = this.smallStyle;
                        int priority = this.page.GetPriority();
                        this.page.SetPriority(priority + 1);
                        cell.bzk(priority);
                        this.page.GetEntries().Add(cell);

                        double amount;

                        while (query.Status)
                        {
                            if (this.page.Row > this.page.GetTop() - this.page.GetRight())
                            {
                                this.writer.BeginPage();
                            }

                            text = query.FieldGet(detailed ? StringTable.akd(-598180127) : StringTable.akd(-598196548)) + StringTable.akd(-598193052) + query.FieldGet(detailed ? StringTable.akd(-598180097) : StringTable.akd(-598196918));
                            if (text.Length > 40)
                            {
                                text = text.Substring(0, 40);
                            }
                            this.writer.sj(this.CreateRect(1, 75), text, this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            if (query.FieldGetDouble(StringTable.akd(-598180197)) > 0)
                            {
                                this.writer.sj(this.CreateRect(80, 97), query.FieldGet(StringTable.akd(-598180197)), this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            }
                            if (query.FieldGetDouble(StringTable.akd(-598180183)) > 0)
                            {
                                this.writer.sj(this.CreateRect(98, 115), query.FieldGet(StringTable.akd(-598180183)), this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            }

                            amount = query.FieldGetDouble(StringTable.akd(-598196904));

                            if (detailed == true && query.FieldGet(StringTable.akd(-598180127)) == StringTable.akd(-598193095))
                            {
                                amount += query.FieldGetDouble(StringTable.akd(-598196908));
                            }

                            if (amount != 0)
                            {
                                this.writer.sj(this.CreateRect(115, 140), amount.ToString(StringTable.akd(-598192888)), this.boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                            }

                            if (detailed == false)
                            {
                                if (query.FieldGet(StringTable.akd(-598196548)) != StringTable.akd(-598196882))
                                {
                                    amount = Math.Round(amount / 1000d) * 1000d;
                                }
                            }
                            else
                            {
                                amount = Math.Round(amount / 1000d) * 1000d;
                            }

                            if (amount != 0)
                            {
                                this.writer.sj(this.CreateRect(140, 165), amount.ToString(StringTable.akd(-598192888)), this.boldStyle, detailed == false && query.FieldGet(StringTable.akd(-598196548)) == StringTable.akd(-598196882) ? Color.FromRgb(0, 0, 255) : Color.FromRgb(0, 0, 0), TextAlignment.Right);
                            }

                            amount = query.FieldGetDouble(StringTable.akd(-598196908));

                            if (amount != 0)
                            {
                                this.writer.sj(
                                    this.CreateRect(165, 194),
                                    amount.ToString(StringTable.akd(-598192888)),
                                    this.boldStyle,
                                    Color.FromRgb(0, 0, 0),
                                    TextAlignment.Right);
                            }

                            this.page.Row += this.page.GetRight();

                            query.Skip();
                        }

                        this.writer.EndPage();
                        this.writer.WriteDocument();
                        this.writer.CloseDocument();

                        if (this.writer.GetPageCount() > 0)
                        {
                            this.writer.ShowDocument();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageDialog.ShowMessage(this, this.localizer.Localize(StringTable.akd(-598180830)), ex.Message, MessageKind.Error);
            }
            return false;
        }

        private static void AddParameter(List<QueryParameter> parameters, string name, string value)
        {
            QueryParameter parameter = new QueryParameter();
            parameter.Name = name;
            parameter.Value = value;
            parameters.Add(parameter);
        }

        private LabelInfo2 CreateColumn(double left, double right, string descKey, TextAlignment alignment)
        {
            LabelInfo2 column = new LabelInfo2 { Left = left };
            column.Top = right;
            column.Desc = this.localizer.Localize(descKey);
            column.Alignment = alignment;
            column.owner = this.textStyle;
            return column;
        }

        private CellRect CreateRect(double left, double right)
        {
            CellRect rect = new CellRect { Left = left, Top = this.page.Row };
            rect.Width = right;
            rect.Height = this.page.Row + this.page.GetRight();
            return rect;
        }

        private void PrintPageHeader()
        {
            int pageIndex = this.page.GetBottom();

            this.page.SetBottom(pageIndex + 1);
            this.page.SetCode(this.page.GetBottom().ToString() + StringTable.akd(-598184861) + this.localizer.Localize(StringTable.akd(-598181168)));
            this.writer.sj(this.page);
        }
    }
}
