/*
 * Builds lists of ReportRow2 rows, each an Id with a string value, for per-employee reports, and
 * fills them from query records. CreateHeaderRows and CreateReportRows first add fixed header rows
 * (six and eight of them) and then empty detail rows. The Populate and Fill methods write field
 * values into rows found by Id through SetRowValue. The Clear methods blank every row after the
 * header and leave the header values in place. FillMonthlyRows calls AccumulateMonthTotals and
 * AccumulatePeriodTotal once per month and per year key, on two connections.
 */
using System;
using System.Collections.Generic;

public sealed partial class ReportBuilder
{
    /// <summary>
    /// Indexes 0 to 5 hold the six header rows that CreateHeaderRows adds first, so starting at 6
    /// blanks only the detail values; a list of six rows or fewer is left unchanged.
    /// </summary>
    public void ClearDetailValues(System.Collections.Generic.List<ReportRow2> b)
    {
        for (int i = 6; i < b.Count; i++)
        {
            b[i].SetValue(string.Empty);
        }
    }
    public void PopulateRowsFromQuery(System.Collections.Generic.List<ReportRow2> ins, Shared.MyQuery dtr, string sifra)
    {
        Shared.MyQuery dtr1, dtr2;
        string sZapId = "ZAPOSLENI";
        string sTabela = "CSTR_030";

        SetRowValue(ins, "prazznaD0", dtr.FieldGet("PBROJ"));
        SetRowValue(ins, "prazznaG0", dtr.FieldGet("ZVANJEIM"));
        SetRowValue(ins, "prazznaZz0", dtr.FieldGet("PBSFOND"));
        // The dates go through FormatDateDotted, unlike FillRowsFromQuery, which uses FormatDate
        // for the same DATFROM field.
        SetRowValue(ins, "prazznbTest", formatter.FormatDateDotted(dtr.FieldGetDate("DATFROM")));
        SetRowValue(ins, "prazznbEvBr", dtr.FieldGet("EVBR"));
        SetRowValue(ins, "prazznbFondSati", dtr.FieldGet("BRRADNI"));
        SetRowValue(ins, "prazznbSifraSluzbe", dtr.FieldGet("RADNOMJESTO") + "-" + dtr.FieldGet("ORGDIJO"));
        SetRowValue(ins, "prazznbPrvaSmena", formatter.FormatDateDotted(dtr.FieldGetDate("IZBOR")));
        // The PRIMANJE value of the current record and the caller's sifra are the lookup keys.
        dtr1 = connection.AddQuery(sTabela, new System.Collections.Generic.List<QueryParameter>() { CreateParameter("@SIFRA", dtr.FieldGet("PRIMANJE")), CreateParameter("@GD", sifra) }, true);
        // Only whether the lookup returned a row matters: any row gives "DA", none gives "NE".
        SetRowValue(ins, "prazz5IdBitan", dtr1.Status ? "DA" : "NE");
        dtr1.FreeQuery();
        dtr2 = connection.AddQuery(sZapId, new System.Collections.Generic.List<QueryParameter>() { CreateParameter("SIFRA", dtr.FieldGet("PRIMANJE")) }, true);
        // Each returned row names a target row by USERNAME; its trimmed FIRST value goes into the
        // first row whose Id matches, and names with no matching row are skipped.
        while (dtr2.Status)
        {
            string sSifUsl = dtr2.FieldGet("USERNAME");
            foreach (ReportRow2 ins2 in ins)
            {
                if (ins2.Id == sSifUsl)
                {
                    ins2.SetValue(dtr2.FieldGet("FIRST").Trim());
                    break;
                }
            }
            dtr2.Skip();
        }
        // The cursor is freed only after the loop has read every row.
        dtr2.FreeQuery();
    }
    /// <summary>
    /// Row order matters: the six header rows come first so that ClearDetailValues, which starts at
    /// index 6, keeps them. The nine detail rows start empty for FillRowsFromQuery to fill.
    /// </summary>
    public System.Collections.Generic.List<ReportRow2> CreateHeaderRows(System.DateTime dat)
    {
        System.Collections.Generic.List<ReportRow2> ret = new System.Collections.Generic.List<ReportRow2>();
        AppendRow(ret, "bodBroj", SaveEntry("ORGJEDGODZDR", null, null, null));
        AppendRow(ret, "bodRadnaOrgan", string.Format("{0} — {1}", SaveEntry("ORGJEDINICA", null, null, null), SaveEntry("ORGDIO", null, null, null), SaveEntry("ORGJEDMJESTO", null, null, null)));
        AppendRow(ret, "bodPrivatnaDjel", SaveEntry("NOSITELNAVOD", null, null, null));
        AppendRow(ret, "ORGDIO", SaveEntry("ORGDIO", null, null, null));
        // Combines the ORGDIO entry with the report date into one label row.
        AppendRow(ret, "bodOrgDioSif", string.Format("Šifra Org. dijela {0} - {1}", SaveEntry("ORGDIO", null, null, null), formatter.FormatDate(dat)));
        AppendRow(ret, "vprazzzs0", labels.Localize("vprazzzs0"));
        foreach (string id in new string[] { "prazz2LSif", "prazz2Naziv", "prazz5NosiocPosla", "prazz5Prisutnost", "prazz5Lice", "prazz5RadnoMjesto", "prazzn5ProcentRadnogVremena", "prazz5Rasporedjen", "prazz5RuJeRasporedjen" })
            AppendRow(ret, id, string.Empty);
        return ret;
    }
    public void FillRowsFromQuery(System.Collections.Generic.List<ReportRow2> ins, Shared.MyQuery dtr)
    {
        SetRowValue(ins, "prazz2LSif", dtr.FieldGet("PBROJ"));
        SetRowValue(ins, "prazz2Naziv", formatter.FormatDate(dtr.FieldGetDate("DATFROM")));
        SetRowValue(ins, "prazz5NosiocPosla", dtr.FieldGet("EVBR"));
        SetRowValue(ins, "prazz5Prisutnost", dtr.FieldGet("PIME"));
        SetRowValue(ins, "prazz5Lice", dtr.FieldGet("PREZIME"));
        SetRowValue(ins, "prazz5RadnoMjesto", dtr.FieldGet("BRRADNI") + " " + dtr.FieldGet("RADNOMJESTO") + "-" + dtr.FieldGet("ORGDIJO"));
        // PROCMAX is cut to its first 75 characters, so an 80-character value loses its last 5.
        SetRowValue(ins, "prazzn5ProcentRadnogVremena", dtr.FieldGet("PROCMAX").Length > 75 ? dtr.FieldGet("PROCMAX").Substring(0, 75) : dtr.FieldGet("PROCMAX"));
        SetRowValue(ins, "prazz5Rasporedjen", dtr.FieldGet("RADNOMJESTONAZ") + " " + dtr.FieldGet("NAZORGDIJO"));
        SetRowValue(ins, "prazz5RuJeRasporedjen", formatter.FormatDate(dtr.FieldGetDate("DATKREIR")));
    }
    /// <summary>
    /// The loop starts at 6, after the six rows CreateHeaderRows puts first, so only later rows are
    /// blanked.
    /// </summary>
    public void ClearSummaryValues(System.Collections.Generic.List<ReportRow2> ins)
    {
        for (int i = 6; i < ins.Count; i++)
        {
            ins[i].SetValue(string.Empty);
        }
    }
    /// <summary>
    /// Lays out eight header rows before the detail and amount rows, so ClearTotalValues, which
    /// starts at index 8, keeps exactly these. Every row after them starts empty.
    /// </summary>
    public System.Collections.Generic.List<ReportRow2> CreateReportRows(System.DateTime dat, System.DateTime dfr, System.DateTime dto)
    {
        System.Collections.Generic.List<ReportRow2> ret = new System.Collections.Generic.List<ReportRow2>();
        AppendRow(ret, "bodBroj", SaveEntry("ORGJEDGODZDR", null, null, null));
        AppendRow(ret, "bodRadnaOrgan", string.Format("{0} — {1}", SaveEntry("ORGJEDINICA", null, null, null), SaveEntry("ORGDIO", null, null, null), SaveEntry("ORGJEDMJESTO", null, null, null)));
        AppendRow(ret, "bodPrivatnaDjel", SaveEntry("NOSITELNAVOD", null, null, null));
        AppendRow(ret, "bodPodOrgDio", SaveEntry("PODORGDIJO", null, null, null));
        AppendRow(ret, "PODORGDIJOSIF", SaveEntry("PODORGDIJOSIF", null, null, null));
        AppendRow(ret, "ORGDIO", SaveEntry("ORGDIO", null, null, null));
        AppendRow(ret, "bodOrgDioSif", formatter.FormatDate(dat));
        AppendRow(ret, "vprazzzs0", labels.Localize("vprazzzs0"));
        foreach (string id in new string[] {
            "prazz2LSif", "prazz2Naziv", "prazz5NosiocPosla", "prazz5Prisutnost", "prazz5RadnoMjesto", "prazz5Lice",
            "prazzn5ProcentRadnogVremena", "prazz5Rasporedjen", "prazz5RuJeRasporedjen", "prazz5RuJeLice",
            "PlataOsnovna", "PlataPoklon", "PlataOsnovic", "PlataSpecificni", "PlataUvecanje", "PlataToplObrok", "PlataPoklon3m", "PlataPoklon12m",
            "PlataOsnovna0", "PlataPoklon0", "PlataOsnovic0", "PlataSpecificni0", "PlataUvecanje0", "PlataToplObrok0", "PlataPoklon3m0", "PlataPoklon12m0",
            "PlataNeto", "PlataNeto0", "PlataBruto", "PlataBruto0",
            "PlataBasePio", "PlataBackPioPPIZ", "PlataBaseZZ0", "PlataBaseZoso", "PlataBaseZZ", "PlataBasePio0", "PlataBackPioPPIZ0", "PlataBaseZoso0",
            "prazzn5BazaDoprinosa",
            "PlataDodSadnev98", "PlataDodSadnev129", "PlataDodSadnev130", "PlataDodSadnev132", "PlataDodSadnev3089",
            "PlataDodSadnev0", "PlataDodSadnev1290", "PlataDodSadnev1300", "PlataDodSadnev1320", "PlataDodSadnev30890",
            "PlataDodOstalo444", "PlataDodOstalo446", "PlataDodOstalo447", "PlataDodOstalo448",
            "PlataDodOstalo4440", "PlataDodOstalo4460", "PlataDodOstalo4470", "PlataDodOstalo4480",
            "PlataDodSadnev980" })
            AppendRow(ret, id, string.Empty);
        return ret;
    }
    /// <summary>
    /// Writes the employee detail fields from dtr, then fills the monthly amount rows. The totals
    /// for the year before rjesenje are read through dtn, and the totals for rjesenje itself
    /// through the class connection.
    /// </summary>
    public void FillMonthlyRows(System.Collections.Generic.List<ReportRow2> ins, Shared.MyConnect dtn, Shared.MyQuery dtr, string rjesenje, System.DateTime datOd, System.DateTime datDo)
    {
        SetRowValue(ins, "prazz2LSif", dtr.FieldGet("PBROJ"));
        SetRowValue(ins, "prazz2Naziv", formatter.FormatDate(dtr.FieldGetDate("DATFROM")));
        SetRowValue(ins, "prazz5NosiocPosla", dtr.FieldGet("EVBR"));
        SetRowValue(ins, "prazz5Prisutnost", dtr.FieldGet("PIME"));
        SetRowValue(ins, "prazz5Lice", dtr.FieldGet("PREZIME"));
        SetRowValue(ins, "prazz5RadnoMjesto", dtr.FieldGet("BRRADNI") + " " + dtr.FieldGet("RADNOMJESTO") + "-" + dtr.FieldGet("ORGDIJO"));
        // The 55-character limit is tighter than the 75 in FillRowsFromQuery; a 60-character
        // PROCMAX keeps its first 55 characters.
        SetRowValue(ins, "prazzn5ProcentRadnogVremena", dtr.FieldGet("PROCMAX").Length > 55 ? dtr.FieldGet("PROCMAX").Substring(0, 55) : dtr.FieldGet("PROCMAX"));
        // The joined text "name — part" is cut to 55 characters the same way.
        SetRowValue(ins, "prazz5Rasporedjen", string.Format("{0} — {1}", dtr.FieldGet("RADNOMJESTONAZ"), dtr.FieldGet("NAZORGDIJO")).Length > 55 ? string.Format("{0} — {1}", dtr.FieldGet("RADNOMJESTONAZ"), dtr.FieldGet("NAZORGDIJO")).Substring(0, 55) : string.Format("{0} — {1}", dtr.FieldGet("RADNOMJESTONAZ"), dtr.FieldGet("NAZORGDIJO")));
        SetRowValue(ins, "prazz5RuJeRasporedjen", formatter.FormatDate(dtr.FieldGetDate("DATKREIR")));
        // An IZBOR date in year 1, as default(DateTime) is, leaves this cell empty instead of
        // showing a date.
        SetRowValue(ins, "prazz5RuJeLice", dtr.FieldGetDate("IZBOR").Year != 1 ? formatter.FormatDate(dtr.FieldGetDate("IZBOR")) : string.Empty);

        // A rjesenje of "12" parses to 12 and becomes 11 before PadNumber formats it with width 4.
        // Text that does not parse gives 0, so the key is built from -1.
        string prethodna = formatter.PadNumber(formatter.ParseIntOrZero(rjesenje) - 1, 4);

        // Each month number is padded with width 2, so month 3 writes to the row Id "PLATA503".
        for (int mjesec = 1; mjesec <= 12; mjesec++)
            AccumulateMonthTotals(dtn, ins, dtr.FieldGet("PRIMANJE"), prethodna, formatter.PadNumber(mjesec, 2), "PLATA5N", "PLATA5" + formatter.PadNumber(mjesec, 2), datOd, datDo);

        for (int mjesec = 1; mjesec <= 12; mjesec++)
            AccumulatePeriodTotal(dtn, ins, dtr.FieldGet("PRIMANJE"), prethodna, formatter.PadNumber(mjesec, 2), "PLATA6" + formatter.PadNumber(mjesec, 2), datOd, datDo);

        // The same pass for rjesenje on the class connection adds "UK" to the Id, so month 3
        // writes to "PLATA503UK".
        for (int mjesec = 1; mjesec <= 12; mjesec++)
            AccumulateMonthTotals(connection, ins, dtr.FieldGet("PRIMANJE"), rjesenje, formatter.PadNumber(mjesec, 2), "PLATA5N", "PLATA5" + formatter.PadNumber(mjesec, 2) + "UK", datOd, datDo);

        for (int mjesec = 1; mjesec <= 12; mjesec++)
            AccumulatePeriodTotal(connection, ins, dtr.FieldGet("PRIMANJE"), rjesenje, formatter.PadNumber(mjesec, 2), "PLATA6" + formatter.PadNumber(mjesec, 2) + "UK", datOd, datDo);
    }

    /// <summary>
    /// Starts at 8 to keep the eight header rows that CreateReportRows adds first.
    /// </summary>
    public void ClearTotalValues(System.Collections.Generic.List<ReportRow2> ins)
    {
        for (int i = 8; i < ins.Count; i++)
        {
            ins[i].SetValue(string.Empty);
        }
    }

    /// <summary>
    /// Sums POTSTAV minus HODSTAV over POBR/POBU rows in the inclusive date range, for one
    /// employee, year and month key, and only for the izraz marker. If that sum is positive, it
    /// then subtracts the same sum taken over all markers and writes the result to the row idx with
    /// two decimals.
    /// </summary>
    private string AccumulateMonthTotals(Shared.MyConnect dtn, System.Collections.Generic.List<ReportRow2> ins, string pbr, string year, string mljesec, string izraz, string idx, DateTime fyr, DateTime tlr)
    {
        string ret = string.Empty;
        // With no connection the target cell is blanked and no query runs.
        if (dtn != null)
        {
            string sql = "SELECT POBR.ANDIAN, POBR.KEYDATE, POBR.KEY1, POBR.KEY6, POBU.HODSTAV, POBU.POTSTAV FROM POBR INNER JOIN POBU ON (POBR.CKEY=POBU.CKEY) WHERE ((POBR.KEYDATE>=@DST AND POBR.KEYDATE<=@DET) AND (POBR.KEY1=@GD AND POBR.KEY6=@SIFRA AND POBU.OZW=@OZN AND POBU.POZWL=@POZ)) ORDER BY POBR.KEYDATE";
            string sqlSvi = "SELECT POBR.ANDIAN, POBR.KEYDATE, POBR.KEY1, POBR.KEY6, POBU.HODSTAV, POBU.POTSTAV FROM POBR INNER JOIN POBU ON (POBR.CKEY=POBU.CKEY) WHERE ((POBR.KEYDATE>=@DST AND POBR.KEYDATE<=@DET) AND (POBR.KEY1=@GD AND POBR.KEY6=@SIFRA AND POBU.POZWL=@POZ)) ORDER BY POBR.KEYDATE";
            double dV2 = 0;
            List<QueryParameter> par = new List<QueryParameter>();
            par.Add(CreateParameter("@DST", formatter.FormatDateSlashed(fyr)));
            par.Add(CreateParameter("@DET", formatter.FormatDateSlashed(tlr)));
            par.Add(CreateParameter("@SIFRA", pbr));
            par.Add(CreateParameter("@GD", year));
            par.Add(CreateParameter("@POZ", mljesec));
            par.Add(CreateParameter("@OZN", izraz));
            Shared.MyQuery dtr = dtn.AddQuery(sql, par, true);
            while (dtr.Status)
            {
                // A marked sum of 0 or less skips the second query and blanks the cell.
                dV2 = dV2 + (dtr.FieldGetDouble("POTSTAV") - dtr.FieldGetDouble("HODSTAV"));
                dtr.Skip();
            }
            if (dV2 > 0)
            {
                par.Clear();
                par.Add(CreateParameter("@DST", formatter.FormatDateSlashed(fyr)));
                par.Add(CreateParameter("@DET", formatter.FormatDateSlashed(tlr)));
                par.Add(CreateParameter("@SIFRA", pbr));
                par.Add(CreateParameter("@GD", year));
                par.Add(CreateParameter("@POZ", mljesec));
                // The second query drops the @OZN filter, so it also counts the rows already
                // summed above. Example: a marked sum of 100 and an all-marker sum of 250 give
                // -150.00.
                Shared.MyQuery dtr2 = dtn.AddQuery(sqlSvi, par, true);
                while (dtr2.Status)
                {
                    dV2 = dV2 - (dtr2.FieldGetDouble("POTSTAV") - dtr2.FieldGetDouble("HODSTAV"));
                    dtr2.Skip();
                }
                dtr2.FreeQuery();
                // A value is written only on this path; every other path writes an empty string.
                SetRowValue(ins, idx, dV2.ToString("0.00"));
            }
            else
            {
                SetRowValue(ins, idx, string.Empty);
            }
            // The first cursor stays open until the second query has finished.
            dtr.FreeQuery();
        }
        else
        {
            SetRowValue(ins, idx, string.Empty);
        }
        return ret;
    }

    /// <summary>
    /// Sums POTSTAV minus HODSTAV over every marker for one employee, year and month key in the
    /// inclusive date range. The sum goes to row idx with two decimals.
    /// </summary>
    private string AccumulatePeriodTotal(Shared.MyConnect dtn, System.Collections.Generic.List<ReportRow2> ins, string pbr, string year, string mljesec, string idx, DateTime fyr, DateTime tlr)
    {
        string ret = string.Empty;
        if (dtn != null)
        {
            string sql = "SELECT POBR.ANDIAN, POBR.KEYDATE, POBR.KEY1, POBR.KEY6, POBU.HODSTAV, POBU.POTSTAV FROM POBR INNER JOIN POBU ON (POBR.CKEY=POBU.CKEY) WHERE ((POBR.KEYDATE>=@DST AND POBR.KEYDATE<=@DET) AND (POBR.KEY1=@GD AND POBR.KEY6=@SIFRA AND POBU.POZWL=@POZ)) ORDER BY POBR.KEYDATE";
            List<QueryParameter> par = new List<QueryParameter>();
            double dV2 = 0;
            par.Add(CreateParameter("@DST", formatter.FormatDateSlashed(fyr)));
            par.Add(CreateParameter("@DET", formatter.FormatDateSlashed(tlr)));
            par.Add(CreateParameter("@SIFRA", pbr));
            par.Add(CreateParameter("@GD", year));
            par.Add(CreateParameter("@POZ", mljesec));
            Shared.MyQuery dtr = null;
            dtr = dtn.AddQuery(sql, par, true);
            // An empty result gives an empty cell rather than "0.00"; this is checked before the
            // loop because a sum of zero alone cannot tell no rows apart from rows that cancel
            // out.
            if (dtr.Status)
            {
                while (dtr.Status)
                {
                    dV2 = dV2 + (dtr.FieldGetDouble("POTSTAV") - dtr.FieldGetDouble("HODSTAV"));
                    dtr.Skip();
                }
                SetRowValue(ins, idx, dV2.ToString("0.00"));
            }
            else { SetRowValue(ins, idx, string.Empty); }
            // The query is released through the connection, whereas AccumulateMonthTotals calls
            // FreeQuery on the query object.
            dtn.FreeQuery(dtr);
        }
        else
        {
            SetRowValue(ins, idx, string.Empty);
        }
        return ret;
    }

    /// <summary>
    /// Sets the value through SetValue rather than an initializer, so new rows take whatever
    /// handling SetValue applies, just as later updates do.
    /// </summary>
    private static void AppendRow(System.Collections.Generic.List<ReportRow2> rows, string id, string value)
    {
        ReportRow2 row = new ReportRow2() { Id = id };
        row.SetValue(value);
        rows.Add(row);
    }

    /// <summary>
    /// The value is always passed as a string, so dates and numbers must be formatted before they
    /// get here, as the callers do with FormatDateSlashed.
    /// </summary>
    private static QueryParameter CreateParameter(string name, string value)
    {
        QueryParameter par = new QueryParameter();
        par.Name = name;
        par.Value = value;
        return par;
    }
}
