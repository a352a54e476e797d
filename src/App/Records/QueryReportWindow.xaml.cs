using Shared;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Xps.Serialization;

namespace App.Records
{
    public sealed partial class QueryReportWindow : BaseWindow
    {
        #region Modulwide Variablen
        CommonHelpers Gbl = new CommonHelpers();
        readonly DataLookup Bas = new DataLookup();
        readonly MyConnect MyC = (MyConnect)CommonHelpers.GetSharedValue("sql");
        string StorId = string.Empty;
        string Storno = string.Empty;
        string ZaoId = string.Empty;
        int ProtArtZAO;
        FormController Scr = null;
        readonly LocalizedStrings Lng = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        List<LookupItem> StorList = null;
        List<LookupItem> KassList = null;
        List<LookupItem> TrmList = null;
        ReportPrinter Pci = null;
        readonly ReportBuilder Reg = new ReportBuilder();
        readonly int FontSize = 5;
        readonly int PageWidth = 200;
        readonly int PageHeight = 270;

        int ii = 0;
        int YZei = 0;
        TextStyle fw = null;
        TextStyle fw1 = null;
        TextStyle fw2 = null;
        TextStyle fw3 = null;
        string Pfad = string.Empty;
        string BezTr = string.Empty;
        string BezGr = string.Empty;
        string Protnr = string.Empty;
        MyQuery QueryT = null;
        MyQuery QueryG = null;
        private string Xz;
        #endregion
        public QueryReportWindow(string SId, string ZId, string KId, string QNr, int ProtArt)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            StorId = SId;
            ZaoId = ZId;
            ProtArtZAO = ProtArt;
            InitScreen();
            Show();
        }
        public QueryReportWindow(Window owner, string nr)
        {
            Owner = owner;
            Protnr = nr;
            InitializeComponent();
            InitScreen();
            Show();
        }
        private void AuswStoComboCha(object sender, SelectionChangedEventArgs e)
        {
            Reg.SaveEntry("ZAO_Protokolle", "LetztesStoTrmKa", (string)destinationCombo.SelectedValue, null);
        }
        public static string OpenFromRequest(QueryView lro)
        {
            QueryReportWindow iif = new QueryReportWindow(lro.ActiveWindow, lro.ParentView.GetSelectedValue("Nr"));
            return string.Empty;
        }
        /// <summary>
        /// Maske aufbauen und default schreiben
        /// </summary>
        private void InitScreen()
        {
            BezGr = BezTr = Reg.SaveEntry(StringTable.Get(-598180885), null, null, null);
            Scr = new FormController();
            Scr.Title = string.Empty;
            Scr.HostWindow = this;
            Scr.OnPrepare = new LoadHandler(ScreenExecutePrepar);
            Scr.Mode = EditMode.Report;
            Scr.OnSave = new SaveHandler(ScreenExecuteRec);
            Scr.OnDelete = null;
            Scr.ExecuteButton = runButton;
            Scr.Fields.Add(Scr.CreateField(StringTable.Get(-598193830), Protnr, Lng.Localize(StringTable.Get(-598181139)), "TextBoxStdNr", 2, 0, "Suche", () => ScreenExecuteStartSearChBox(), parameterLabel, parameterBox, new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, trigger = detailsButton, handler = () => ScreenExecuteF1() } }, null));
            Scr.Fields.Add(Scr.CreateField(StringTable.Get(-598195571), string.Empty, Lng.Localize("Disponent"), "TextBoxStdNr", 100, 0, StringTable.Get(-598195541), () => Scr.AcceptValue(), outputLabel, filterBox, null, null));
            Scr.Build();
        }

        private bool ScreenExecuteF1()
        {
            LookupDialog sb = new LookupDialog("ZaoBestellnummer", new List<DialogField>() { new DialogField() { FieldName = "Nr", Target = parameterBox }, new DialogField() { FieldName = "DispoNr", Target = outputBox } }, DialogMode.Select);
            sb.Owner = this;
            sb.ShowDialog();
            return true;
        }

        private bool ScreenExecuteStartSearChBox()
        {
            var fields = new List<QueryParameter>();
            var para = fields;
            para.Add(new QueryParameter() { Name = "Nr", Value = string.Empty });
            string result;
            var b = Bas.ExecuteLookupValue(Scr, StringTable.Get(-598193830), Scr.GetFieldValue(StringTable.Get(-598193830)), 2, ValidationMode.None, "DispoBestell_per_ID", para, "DispoNr", out result);
            outputBox.Text = result;
            return b;
        }
        #region Report
        /// <summary>
        /// Alle relevanten ComboBoxen füllen
        /// </summary>
        private bool ScreenExecutePrepar()
        {
            outputBox.Text = Reg.ReadQueryValue("DispoBestell_per_ID", "Nr", parameterBox.Text, "DispoNr", null);
            StorList = Reg.BuildQuadOptions();
            groupCombo.ItemsSource = StorList;
            groupCombo.SelectedIndex = 0;
            KassList = Reg.ReadNumberedReport();
            sortCombo.ItemsSource = KassList;
            sortCombo.SelectedIndex = 0;
            TrmList = Reg.GetUnitOptions();
            destinationCombo.ItemsSource = TrmList;
            destinationCombo.SelectedIndex = Gbl.FindItemIndex(Reg.SaveEntry("ZAO_Protokolle", null, null, null), TrmList, MatchMode.Exact);
            return true;
        }
        private bool ScreenExecuteRec()
        {
            FileWriter sw = null;
            try
            {
                _ = (string)CommonHelpers.GetSharedValue("dec_server");
                string ro = (string)groupCombo.SelectedValue;
                string TrNr = (string)sortCombo.SelectedValue;
                LookupItem ri = (LookupItem)sortCombo.SelectedItem;
                string KillerN = ri.Item == "?" ? string.Empty : ri.Desc.Substring(0, 26).Trim();
                string Fmt = StringTable.Get(-598192888);
                string DetailSql = StringTable.Get(-598195535);
                string SummarySql = StringTable.Get(-598195916);
                string[] ra = new string[] { string.Empty, "Auftrag", "Bestellung", "Bestellvorschlag" };
                string NK = StringTable.Get(-598196173);
                long cont = 0;
                DateTime mdnTit = DateTime.Now;
                bool Export = exportCheck.IsChecked.GetValueOrDefault();

                double S1Soll = 0;
                double S2Soll = 0;
                double SMwst = 0;
                double S1Toll = 0;
                double S2Toll = 0;
                double SMwstT = 0;
                double STol = 0;
                double GS1 = 0;
                double GS2 = 0;
                double GSMwst = 0;
                List<QueryParameter> Fields = new List<QueryParameter>();
                ii = 0;
                YZei = 999;
                string TempL = string.Empty;
                Pfad = Reg.SaveEntry(StringTable.Get(-598187662), null, null, null);
                Protnr = parameterBox.Text;

                string absol = Path.Combine(Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), string.Format("$ParserZAO_{0}", Gbl.ConvertSymbols(BezGr)));
                string exportFilePath = String.Format(StringTable.Get(-598195995), Pfad, Protnr);
                string fullPath = Path.Combine(absol, exportFilePath);
                FileSystemHelper.TryCreateDirectory(absol);
                string Zeile = string.Empty;
                if (Export)
                {
                    sw = new FileWriter(fullPath, 512);
                    sw.Open(FileMode.Create);
                    sw.SetEncoding(Encoding.Default);
                }
                string Art = String.Format(DetailSql, "FLAGS", ra[Gbl.ParseIntOrZero(ro)], (ri.Item != "?" ? NK : string.Empty));
                Fields.Clear();
                Fields.Add(new QueryParameter { Name = StringTable.Get(-598196090), Value = Pfad });
                Fields.Add(new QueryParameter { Name = "ArtNr", Value = Protnr });
                if (ri.Item != "?")
                    Fields.Add(new QueryParameter { Name = "Kasse", Value = KillerN });

                QueryT = MyC.AddQuery(Art, Fields, true);
                if (QueryT.Status)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    absol = Path.Combine(Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-598196048), Gbl.ConvertSymbols(BezGr)));
                    bool Quer = (string)destinationCombo.SelectedValue == StringTable.Get(-598183685);
                    Pci = new ReportPrinter(this, Lng.Localize("ZAONr"), PageOrientation3.Portrait, PageOrientation2.Portrait, new Action(PageHead), Alignment.Left, Quer ? Orientation2.Landscape : Orientation2.Portrait, PageWidth, absol, StringTable.Get(-598188202) + Pfad + StringTable.Get(-598180956) + Protnr + (Quer ? StringTable.Get(-598183804) : StringTable.Get(-598180932)));
                    Pci.SetLineHeight((double)FontSize);
                    Fields = new List<QueryParameter>();
                    string FontName = Reg.SaveEntry(StringTable.Get(-598181303), null, null, null);
                    fw = new TextStyle() { Name = FontName, Family = new FontFamily(FontName) };
                    fw.SetBold(true);
                    fw.SetItalic(false);
                    fw.SetUnderline(false);
                    fw.Size = Pci.ScaleFontSize(14);
                    fw.Font = Pci.CreateFont(FontName, false, true, false);
                    fw1 = new TextStyle() { Name = FontName, Family = new FontFamily(FontName) };
                    fw1.SetBold(false);
                    fw1.SetItalic(false);
                    fw1.SetUnderline(false);
                    fw1.Size = Pci.ScaleFontSize(10);
                    fw1.Font = Pci.CreateFont(FontName, false, false, false);
                    fw2 = new TextStyle() { Name = FontName, Family = new FontFamily(FontName) };
                    fw2.SetBold(true);
                    fw2.SetItalic(false);
                    fw2.SetUnderline(false);
                    fw2.Size = Pci.ScaleFontSize(10);
                    fw2.Font = Pci.CreateFont(FontName, false, true, false);
                    fw3 = new TextStyle() { Name = FontName, Family = new FontFamily(FontName) };
                    fw3.SetBold(false);
                    fw3.SetItalic(false);
                    fw3.SetUnderline(false);
                    fw3.Size = Pci.ScaleFontSize(7);
                    fw3.Font = Pci.CreateFont(FontName, false, false, false);

                    string Kennz = string.Empty;
                    string Absender = Reg.SaveEntry(StringTable.Get(-598188168), null, null, null);
                    string TitleText = Lng.Localize(StringTable.Get(-598188279));
                    string DestLine = Lng.Localize(StringTable.Get(-598188263)).PadRight(32, ' ');
                    string Bemerkung = string.Empty;
                    Xz = Lng.Localize("ZAONr");
                    string AbsenderN = Ensure(Absender);
                    if (BezTr.Length > 32)
                    {
                        BezTr = BezTr.Substring(0, 32);
                    }
                    BezTr = BezTr.PadRight(32, ' ');
                    string TitleLine = (TitleText + Reg.SaveEntry(StringTable.Get(-598188247), null, null, null)).PadRight(32, ' ');
                    if (filterBox.Text != string.Empty)
                    {
                        Xz = Xz + StringTable.Get(-598188249) + filterBox.Text + StringTable.Get(-598184845);
                    }
                    int Gruppen = 0;
                    TempL = string.Empty;
                    string Kasse = string.Empty;
                    string KName = string.Empty;
                    string Konto;
                    string Kopf;
                    while (QueryT.Status)
                    {
                        S1Soll = 0;
                        S2Toll = 0;
                        S1Toll = 0;
                        SMwstT = 0;
                        STol = 0;
                        Gruppen++;
                        if (YZei > PageHeight - 5)
                        {
                            Pci.NewPage();
                        }
                        Pci.DrawText(new Bounds { Left = 1, Top = YZei, Width = 54, Height = YZei + FontSize }, QueryT.FieldGet("Kasse"), fw2, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        Kasse = QueryT.FieldGet("Kasse");
                        KName = QueryT.FieldGet(StringTable.Get(-598188226));
                        if (KName.Length > 32)
                        {
                            KName = KName.Substring(0, 32);
                        }
                        KName = KName.PadRight(32, ' ');
                        while (QueryT.Status && Kasse == QueryT.FieldGet("Kasse"))
                        {
                            Kennz = QueryT.FieldGet(StringTable.Get(-598188084));
                            if (YZei > PageHeight - 5)
                            {
                                Pci.NewPage();
                            }
                            if (QueryT.FieldGet(StringTable.Get(-598188084)) == StringTable.Get(-598183900))
                            {
                                S1Soll = QueryT.FieldGetDouble(StringTable.Get(-598188070));
                                S2Soll = QueryT.FieldGetDouble(StringTable.Get(-598188056));
                                SMwst = QueryT.FieldGetDouble(StringTable.Get(-598188058));
                                S2Toll += S2Soll;
                                S1Toll += S1Soll;
                                SMwstT += SMwst;
                            }
                            else
                            {
                                S1Soll = QueryT.FieldGetDouble(StringTable.Get(-598188070));
                                S2Soll = QueryT.FieldGetDouble(StringTable.Get(-598188056));
                                SMwst = QueryT.FieldGetDouble(StringTable.Get(-598188058));
                                S2Toll += S2Soll;
                                S1Toll += S1Soll;
                                SMwstT += SMwst;
                            }
                            Pci.DrawText(new Bounds { Left = 55, Top = YZei, Width = 120, Height = YZei + FontSize }, QueryT.FieldGet(StringTable.Get(-598188044)), fw1, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            if (SMwst != 0)
                            {
                                Pci.DrawText(new Bounds { Left = 120, Top = YZei, Width = 145, Height = YZei + FontSize }, SMwst.ToString(Fmt), fw1, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                            }
                            Pci.DrawText(new Bounds { Left = 145, Top = YZei, Width = 170, Height = YZei + FontSize }, S1Soll.ToString(Fmt), fw1, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                            Pci.DrawText(new Bounds { Left = 170, Top = YZei, Width = 194, Height = YZei + FontSize }, S2Soll.ToString(Fmt), fw1, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                            if (Kennz == StringTable.Get(-598188158))
                            {
                                string Hinweis = Lng.Localize(StringTable.Get(-598188134));
                                Hinweis += QueryT.FieldGet(StringTable.Get(-598188226));
                                YZei += FontSize;
                                if (YZei > PageHeight - 5)
                                {
                                    Pci.NewPage();
                                }
                                Pci.DrawText(new Bounds { Left = 55, Top = YZei, Width = 180, Height = YZei + FontSize }, Hinweis, fw3, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                if (QueryT.FieldGet(StringTable.Get(-598188116)) != string.Empty)
                                {
                                    YZei += FontSize;
                                    if (YZei > PageHeight - 5)
                                    {
                                        Pci.NewPage();
                                    }
                                    Pci.DrawText(new Bounds { Left = 55, Top = YZei, Width = 180, Height = YZei + FontSize }, QueryT.FieldGet(StringTable.Get(-598188116)), fw3, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                    Bemerkung = QueryT.FieldGet(StringTable.Get(-598188116));
                                }
                                else
                                {
                                    Bemerkung = string.Empty;
                                }
                            }
                            YZei += FontSize;
                            STol++;
                            if (Export && Kasse == string.Empty)
                            {
                                TempL += string.Format(StringTable.Get(-598188102), QueryT.FieldGet(StringTable.Get(-598188226)).PadRight(32, ' '), QueryT.FieldGet(StringTable.Get(-598188056)));
                            }
                            if (Kennz == StringTable.Get(-598188449) || Kennz == StringTable.Get(-598188158))
                            {
                                QueryT.Skip();
                                break;
                            }
                            QueryT.Skip();
                        }
                        if (YZei > PageHeight - 5)
                        {
                            Pci.NewPage();
                        }
                        if (STol > 1)
                        {
                            Pci.DrawText(new Bounds { Left = 55, Top = YZei, Width = 120, Height = YZei + FontSize }, Lng.Localize(StringTable.Get(-598188457)), fw1, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            if (SMwstT != 0)
                            {
                                Pci.DrawText(new Bounds { Left = 120, Top = YZei, Width = 145, Height = YZei + FontSize }, SMwstT.ToString(Fmt), fw2, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                            }
                            Pci.DrawText(new Bounds { Left = 145, Top = YZei, Width = 170, Height = YZei + FontSize }, S1Toll.ToString(Fmt), fw2, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                            Pci.DrawText(new Bounds { Left = 170, Top = YZei, Width = 194, Height = YZei + FontSize }, S2Toll.ToString(Fmt), fw2, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                            YZei += FontSize;
                        }
                        if (Export && Kasse != string.Empty && Kasse[0] >= '0' && Kasse[0] <= '9')
                        {
                            long Betrag = (long)S1Toll;
                            if (Betrag > 0)
                            {
                                cont++;
                                Konto = Ensure(Kasse);
                                Kopf = string.Format(StringTable.Get(-598188444), Gbl.FormatDateDotted(mdnTit), Gbl.PadNumber((int)cont, 6));
                                Zeile = string.Format(StringTable.Get(-598188429), new object[] { Kopf, AbsenderN.PadRight(47, ' '), BezTr, string.Empty.PadRight(117, ' '), Konto.PadRight(47, ' '), string.Empty.PadRight(64, ' '), KName, string.Empty.PadRight(108, ' '), string.Empty.PadRight(119, ' '), TitleLine, Kennz == StringTable.Get(-598188449) ? DestLine.PadRight(64, ' ') : Kennz == StringTable.Get(-598188158) ? Bemerkung.PadRight(64, ' ') : string.Empty.PadRight(64, ' '), string.Empty.PadRight(6, ' '), string.Empty.PadRight(4, ' '), string.Empty.PadRight(107, ' '), Gbl.FormatFixed((double)Betrag, 0).PadLeft(13, '0'), string.Empty.PadLeft(12, ' '), Gbl.FormatDateDotted(mdnTit), StringTable.Get(-598193052), string.Empty.PadRight(94, ' '), StringTable.Get(-598193807) });
                                sw.Write(Zeile, 0, Zeile.Length);
                            }
                        }
                        GS2 += S2Toll;
                        GS1 += S1Toll;
                        GSMwst += SMwstT;
                        YZei += FontSize;
                    }
                    if (Gruppen > 0)
                    {
                        Pci.DrawLine(0, YZei, PageWidth, YZei, System.Windows.Media.Color.FromRgb(0, 0, 0), 1);
                        if (YZei > PageHeight - 5)
                        {
                            Pci.NewPage();
                        }
                        Pci.DrawText(new Bounds { Left = 55, Top = YZei, Width = 120, Height = YZei + FontSize }, Lng.Localize(StringTable.Get(-598188457)), fw1, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        if (GSMwst != 0)
                        {
                            Pci.DrawText(new Bounds { Left = 120, Top = YZei, Width = 145, Height = YZei + FontSize }, GSMwst.ToString(Fmt), fw1, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        }
                        Pci.DrawText(new Bounds { Left = 145, Top = YZei, Width = 170, Height = YZei + FontSize }, GS1.ToString(Fmt), fw1, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        Pci.DrawText(new Bounds { Left = 170, Top = YZei, Width = 194, Height = YZei + FontSize }, GS2.ToString(Fmt), fw1, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                    }
                    Art = String.Format(SummarySql, StringTable.Get(-598188336), ra[Gbl.ParseIntOrZero(ro)], (ri.Item != "?" ? NK : string.Empty));
                    Fields.Clear();
                    Fields.Add(new QueryParameter { Name = StringTable.Get(-598196090), Value = Pfad });
                    Fields.Add(new QueryParameter { Name = "ArtNr", Value = Protnr });
                    if (ri.Item != "?")
                        Fields.Add(new QueryParameter { Name = "Kasse", Value = KillerN });
                    QueryG = MyC.AddQuery(Art, Fields, true);
                    if (QueryG.Status)
                    {
                        if (YZei > PageHeight - 5)
                        {
                            Pci.NewPage();
                        }
                        YZei += FontSize;
                        Pci.DrawLine(0, YZei, PageWidth, YZei, System.Windows.Media.Color.FromRgb(0, 0, 0), 1);
                        Pci.DrawText(new Bounds { Left = 1, Top = YZei, Width = PageWidth - 1, Height = YZei + FontSize }, Lng.Localize(StringTable.Get(-598188312)), fw1, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Center);
                        YZei += FontSize;
                        Pci.DrawLine(0, YZei, PageWidth, YZei, System.Windows.Media.Color.FromRgb(0, 0, 0), 1);
                        while (QueryG.Status)
                        {
                            if (YZei > PageHeight - 5)
                            {
                                Pci.NewPage();
                            }
                            S1Soll = QueryG.FieldGetDouble(StringTable.Get(-598188070));
                            S2Soll = QueryG.FieldGetDouble(StringTable.Get(-598188056));
                            Pci.DrawText(new Bounds { Left = 1, Top = YZei, Width = 54, Height = YZei + FontSize }, QueryG.FieldGet("Kasse"), fw2, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            Pci.DrawText(new Bounds { Left = 55, Top = YZei, Width = 169, Height = YZei + FontSize }, QueryG.FieldGet(StringTable.Get(-598188044)), fw1, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            Pci.DrawText(new Bounds { Left = 170, Top = YZei, Width = 194, Height = YZei + FontSize }, S2Soll.ToString(Fmt), fw2, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                            YZei += FontSize;
                            Kasse = QueryG.FieldGet("Kasse");
                            if (Export && Kasse != string.Empty && Kasse[0] >= '0' && Kasse[0] <= '9')
                            {
                                long Betrag = (long)S2Soll;
                                if (Betrag > 0)
                                {
                                    cont++;
                                    Konto = Ensure(Kasse);
                                    KName = QueryG.FieldGet(StringTable.Get(-598188226));
                                    if (KName.Length > 32)
                                    {
                                        KName = KName.Substring(0, 32);
                                    }
                                    KName = KName.PadRight(32, ' ');
                                    Kopf = string.Format(StringTable.Get(-598188444), Gbl.FormatDateDotted(mdnTit), Gbl.PadNumber((int)cont, 6));
                                    Zeile = string.Format(StringTable.Get(-598188429), new object[] { Kopf, AbsenderN.PadRight(47, ' '), BezTr, string.Empty.PadRight(117, ' '), Konto.PadRight(47, ' '), string.Empty.PadRight(64, ' '), KName, string.Empty.PadRight(108, ' '), string.Empty.PadRight(119, ' '), TitleLine, string.Empty.PadRight(64, ' '), string.Empty.PadRight(6, ' '), string.Empty.PadRight(4, ' '), string.Empty.PadRight(107, ' '), Gbl.FormatFixed((double)Betrag, 0).PadLeft(13, '0'), string.Empty.PadLeft(12, ' '), Gbl.FormatDateDotted(mdnTit), StringTable.Get(-598193052), string.Empty.PadRight(94, ' '), StringTable.Get(-598193807) });
                                    sw.Write(Zeile, 0, Zeile.Length);
                                }
                            }
                            QueryG.Skip();
                        }
                    }
                    if (Export)
                    {
                        sw.Close();
                        sw = null;
                    }
                    QueryG.FreeQuery();
                    Pci.EndPage();
                    Pci.EndDocument();
                    Pci.Save();
                    Mouse.OverrideCursor = Cursors.Arrow;
                    if (Export && cont > 0 && TempL != string.Empty)
                    {
                        TempL += StringTable.Get(-598188314);
                        string LogSql = StringTable.Get(-598188371);
                        Fields.Clear();
                        Fields.Add(new QueryParameter { Name = StringTable.Get(-598188690), Value = TempL });
                        DbTransaction Trans = MyC.BeginTransaction();
                        if (!(MyC.Execute(LogSql, Fields, Trans) < 0))
                        {
                            MyC.Commit(Trans);
                            new SearchWindow(StringTable.Get(-598188673), false) { Owner = this }.Show();
                        }
                        else
                        {
                            MyC.Rollback(Trans);
                        }
                    }
                    if (Pci.PageCount() > 0)
                    {
                        Pci.ShowPreview();
                        if (printCheck.IsChecked.GetValueOrDefault())
                        {
                            ExportDialog Versand = new ExportDialog(this, Reg.SaveEntry(StringTable.Get(-598195181), null, null, null), Reg.SaveEntry(StringTable.Get(-598195154), null, null, null), Reg.SaveEntry(StringTable.Get(-598195140), null, null, null), Reg.SaveEntry(StringTable.Get(-598194997), null, null, null), Reg.SaveEntry(StringTable.Get(-598194981), null, null, null), Lng.Localize("ZAONr") + StringTable.Get(-598194988) + Pfad + "/" + Gbl.GetMonthName(Gbl.ParseIntOrZero(Protnr)), string.Empty, new string[] { Pci.GetFileName() }, Reg.SaveEntry(StringTable.Get(-598194962), null, null, null) == StringTable.Get(-598194948), Reg.SaveEntry(StringTable.Get(-598194956), null, null, null), Reg.SaveEntry(StringTable.Get(-598195069), null, null, null), Reg.SaveEntry(StringTable.Get(-598195042), null, null, null), Reg.SaveEntry(StringTable.Get(-598195030), null, null, null));
                            Versand.Execute();
                        }
                    }
                    else
                    {
                        DialogService.ShowMessage(this, Lng.Localize(StringTable.Get(-598193397)), Lng.Localize(StringTable.Get(-598193384)), MessageIcon.Information);
                    }
                }
                else
                {
                    DialogService.ShowMessage(this, Lng.Localize(StringTable.Get(-598193397)), Lng.Localize(StringTable.Get(-598193384)), MessageIcon.Information);
                }
                QueryT.FreeQuery();
            }
            catch (Exception ex)
            {
                DialogService.ShowMessage(this, Lng.Localize(StringTable.Get(-598180830)), ex.Message, MessageIcon.Error);
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
            return false;
        }
        #endregion
        #region Allgemeine Funktionen

        private void PageHead()
        {
            YZei = 0;
            ++ii;
            DateTime Jetzt = DateTime.Now;
            string Datum = string.Format(StringTable.Get(-598184870), Pfad, Gbl.GetMonthName(Gbl.ParseIntOrZero(Protnr)));
            Pci.DrawRectangle(0, 10, PageWidth, PageHeight, System.Windows.Media.Color.FromRgb(0, 0, 0), 1);
            Pci.DrawText(new Bounds
            {
                Left = 0,
                Top = PageHeight + 1,
                Width = PageWidth - 1,
                Height = PageHeight + 1 + this.FontSize
            }, Lng.Localize("Seite"), this.fw3, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
            Pci.DrawText(new Bounds
            {
                Left = 0,
                Top = YZei,
                Width = 100,
                Height = YZei + this.FontSize * 2
            }, Xz, fw, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
            Pci.DrawText(new Bounds
            {
                Left = 110,
                Top = YZei,
                Width = PageWidth,
                Height = YZei + this.FontSize * 2
            }, Datum, fw, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
            Pci.DrawRectangle(0, 10, PageWidth, 15, System.Windows.Media.Color.FromRgb(0, 0, 0), 1);
            Pci.DrawText(new Bounds
            {
                Left = 1,
                Top = 10,
                Width = PageWidth,
                Height = 15
            }, Lng.Localize("H1") + " " + BezGr, this.fw2, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
            Pci.DrawText(new Bounds
            {
                Left = 1,
                Top = 10,
                Width = PageWidth,
                Height = 15
            }, Gbl.FormatDate(Jetzt), fw2, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Center);
            Pci.DrawText(new Bounds
            {
                Left = PageWidth - 30,
                Top = 10,
                Width = PageWidth - 1,
                Height = 15
            }, ii.ToString() + "/" + Lng.Localize("H2"), fw2, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
            LookupItem currentCultureo = (LookupItem)groupCombo.SelectedItem;
            Pci.DrawRectangle(0, 15, PageWidth, 20, System.Windows.Media.Color.FromRgb(0, 0, 0), 1);
            Pci.DrawText(new Bounds
            {
                Left = 1,
                Top = 15,
                Width = PageWidth - 1,
                Height = 20
            }, currentCultureo.Desc, fw2, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Center);
            Pci.DrawRectangle(0, 20, PageWidth, 25, System.Windows.Media.Color.FromRgb(0, 0, 0), 1);
            Pci.DrawText(new Bounds
            {
                Left = 1,
                Top = 20,
                Width = 54,
                Height = 25
            }, Lng.Localize("H5"), this.fw1, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
            Pci.DrawText(new Bounds
            {
                Left = 55,
                Top = 20,
                Width = 120,
                Height = 25
            }, Lng.Localize("H6"), this.fw1, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
            Pci.DrawText(new Bounds
            {
                Left = 120,
                Top = 20,
                Width = 145,
                Height = 25
            }, Lng.Localize("H7"), this.fw1, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
            Pci.DrawText(new Bounds
            {
                Left = 145,
                Top = 20,
                Width = 170,
                Height = 25
            }, Lng.Localize("H8"), this.fw1, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
            Pci.DrawText(new Bounds
            {
                Left = 170,
                Top = 20,
                Width = 194,
                Height = 25
            }, Lng.Localize("H9"), this.fw1, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
            YZei = 25;
        }

        #endregion
        #region Hilfsfunktionen
        private string Ensure(string akt)
        {
            string aktN = string.Empty;
            for (int i = 0; i < akt.Length; i++)
            {
                if (akt[i] != '-' && akt[i] != '.' && akt[i] != '_' && akt[i] != '/')
                {
                    aktN += akt[i].ToString();
                }
            }

            return aktN;
        }

        #endregion
    }
}
