/*
 * Builds and fills a list of id-keyed report rows. BuildReportRows creates seven header rows from
 * SaveEntry, formatter and labels text, followed by placeholder rows with empty values.
 * FillReportRows then writes values from the current query record into those rows by id, using the
 * record's tool as the key for repeated lookups through QueryValue, QueryAmount and QueryTotal.
 * ClearRowValues blanks every row after the first seven, so it depends on the header count that
 * BuildReportRows produces. Each lookup opens a named query on the shared connection, reads one
 * double column and frees the query.
 */
using System;
using System.Collections.Generic;
using Shared;

public sealed partial class ReportBuilder
{
    /// <summary>
    /// Returns a new list on each call. The order of the AddRow calls fixes the row positions, and
    /// ClearRowValues relies on exactly seven rows coming before the placeholders.
    /// </summary>
    public List<ReportRow2> BuildReportRows(DateTime date, DateTime from, DateTime to)
    {
        List<ReportRow2> rows = new List<ReportRow2>();

        // Local helper that captures rows, so each call appends in call order. The text is applied
        // through SetValue after the row is created with its id.
        void AddRow(string id, string text)
        {
            ReportRow2 row = new ReportRow2 { Id = id };
            row.SetValue(text);
            rows.Add(row);
        }

        AddRow("120", formatter.FormatDate(from) + " - " + formatter.FormatDate(to));
        AddRow("128", SaveEntry("Poměr", null, null, null));
        // Builds formula text of the form P = (a + b) / c, where a, b and c are the SaveEntry
        // results for Datum1, Datum2 and Kapacita. Nothing is computed here; the values are only
        // formatted into the string.
        AddRow("129", string.Format("P = ({0} + {1}) / {2}", SaveEntry("Datum1", null, null, null), SaveEntry("Datum2", null, null, null), SaveEntry("Kapacita", null, null, null)));
        AddRow("124", SaveEntry("Den2", null, null, null));
        AddRow("123", SaveEntry("Datum2", null, null, null));
        // Uses the same Datum2 entry as row 123, followed by a comma and the report date.
        AddRow("125", SaveEntry("Datum2", null, null, null) + ", " + formatter.FormatDate(date));
        AddRow("126", labels.Localize("126"));

        // Placeholder rows with empty text. FillReportRows writes into many of these ids and the
        // rest stay empty. Because they sit after the seven header rows, ClearRowValues clears
        // them.
        string[] emptyRowIds =
        {
            "130", "115", "87", "86", "71", "78", "79", "68", "85", "82",
            "88", "75", "76", "69", "84", "77", "90", "89", "114", "100",
            "99", "98", "91", "83", "104", "103", "102", "113", "112", "111",
            "95", "94", "92", "108", "105", "122", "121", "117", "109",
            StringTable.akd(-598124807), StringTable.akd(-598124925)
        };
        foreach (string id in emptyRowIds)
        {
            AddRow(id, string.Empty);
        }
        return rows;
    }

    /// <summary>
    /// Expects rows built by BuildReportRows. Copies text fields from the current query record,
    /// then looks up numeric values for the record's tool within the given year and date range and
    /// writes them as whole-number texts.
    /// </summary>
    public void FillReportRows(List<ReportRow2> rows, MyQuery query, string year, DateTime from, DateTime to)
    {
        SetRowValue(rows, "130", query.FieldGet("Objednávka"));
        SetRowValue(rows, "115", query.FieldGet("Stroj"));
        SetRowValue(rows, "87", query.FieldGet("APolotovar") + "*" + query.FieldGet("BPolotovar") + ", " + query.FieldGet("CPolotovar"));
        SetRowValue(rows, "86", query.FieldGet("Nářadí"));
        SetRowValue(rows, "71", query.FieldGet("Operátor"));
        // All of these locals start at zero because they are passed by ref. Each query helper
        // overwrites its target and sets it to 0 when its query reports no result.
        double value78 = 0, addition = 0, value85 = 0, value82 = 0, value88 = 0, value105 = 0, value69 = 0, otherValue = 0;
        double value112 = 0, value100 = 0, value79 = 0, value68 = 0, value122 = 0, value121 = 0, value117 = 0;
        double value75 = 0, value76 = 0, value109 = 0, extraValue1 = 0, extraValue2 = 0;

        QueryValue(query.FieldGet("Nářadí"), year, StringTable.akd(-598157229), ref value78, from, to);
        QueryValue(query.FieldGet("Nářadí"), year, StringTable.akd(-598116455), ref addition, from, to);
        QueryAmount(query.FieldGet("Nářadí"), year, StringTable.akd(-598201141), ref value85, from, to);
        QueryValue(query.FieldGet("Nářadí"), year, StringTable.akd(-598194901), ref value82, from, to);
        // addition is reused as scratch here. This lookup overwrites it and the next line adds it
        // into value82, so row 82 shows the sum of two lookups.
        QueryValue(query.FieldGet("Nářadí"), year, StringTable.akd(-598194895), ref addition, from, to);
        value82 += addition;
        QueryValue(query.FieldGet("Nářadí"), year, StringTable.akd(-598157200), ref value88, from, to);
        QueryValue(query.FieldGet("Nářadí"), year, StringTable.akd(-598156871), ref value105, from, to);
        QueryTotal(query.FieldGet("Nářadí"), year, ref value69, from, to);
        QueryValue(query.FieldGet("Nářadí"), year, StringTable.akd(-598194852), ref otherValue, from, to);
        QueryValue(query.FieldGet("Nářadí"), year, StringTable.akd(-598179101), ref value112, from, to);
        QueryValue(query.FieldGet("Nářadí"), year, StringTable.akd(-598198743), ref value100, from, to);
        QueryValue(query.FieldGet("Nářadí"), year, StringTable.akd(-598156633), ref value79, from, to);
        QueryValue(query.FieldGet("Nářadí"), year, StringTable.akd(-598177103), ref value68, from, to);
        QueryValue(query.FieldGet("Nářadí"), year, StringTable.akd(-598157275), ref value122, from, to);
        QueryValue(query.FieldGet("Nářadí"), year, StringTable.akd(-598157085), ref value121, from, to);
        QueryValue(query.FieldGet("Nářadí"), year, StringTable.akd(-598194736), ref value117, from, to);
        QueryValue(query.FieldGet("Nářadí"), year, StringTable.akd(-598156757), ref value75, from, to);
        QueryValue(query.FieldGet("Nářadí"), year, StringTable.akd(-598156764), ref value76, from, to);
        QueryValue(query.FieldGet("Nářadí"), year, StringTable.akd(-598116142), ref value109, from, to);
        QueryValue(query.FieldGet("Nářadí"), year, StringTable.akd(-598116135), ref extraValue1, from, to);
        QueryValue(query.FieldGet("Nářadí"), year, StringTable.akd(-598194908), ref extraValue2, from, to);
        // A Year of 1 marks the default DateTime, which is treated here as no date set.
        DateTime TestDat = query.FieldGetDate("Pdatum");
        string Pdatum;
        if (TestDat.Year != 1)
        {
            TestDat = query.FieldGetDate("Pdatum");
            // The start date is shown only when it lies in the requested year and is not before
            // from; otherwise from is shown. For example, a start date earlier than from is
            // replaced by from.
            if (TestDat.Year == formatter.ParseIntOrZero(year))
            {
                if (query.FieldGetDate("Pdatum") >= from)
                    Pdatum = formatter.FormatDate(query.FieldGetDate("Pdatum"));
                else
                    Pdatum = formatter.FormatDate(from);
            }
            else
                Pdatum = formatter.FormatDate(from);
        }
        else
            Pdatum = "";
        TestDat = query.FieldGetDate("Kdatum");
        string Kdatum;
        // The end date is capped at to, and a missing end date also shows to, so the printed range
        // never ends after to. Unlike Pdatum, the year is not checked here.
        if (TestDat.Year != 1)
        {
            if (query.FieldGetDate("Kdatum") >= to)
                Kdatum = formatter.FormatDate(to);
            else
                Kdatum = formatter.FormatDate(query.FieldGetDate("Kdatum"));
        }
        else
            Kdatum = formatter.FormatDate(to);
        // Overwrites the period row that BuildReportRows set with the clamped start and end dates.
        SetRowValue(rows, "120", Pdatum + " - " + Kdatum);
        double value94 = value112;
        // N0 rounds to a whole number with group separators in the current culture before the unit
        // suffix is appended. For example, 1234.6 becomes 1,235 under an English culture.
        SetRowValue(rows, "78", value78.ToString("N0") + " ks/h");
        SetRowValue(rows, "79", value79.ToString("N0") + " ks/h");
        SetRowValue(rows, "68", value68.ToString("N0") + " ks/h");
        SetRowValue(rows, "85", value85.ToString("N0") + " ks/h");
        SetRowValue(rows, "82", value82.ToString("N0") + " ks/h");
        SetRowValue(rows, "88", value88.ToString("N0") + " ks/h");
        SetRowValue(rows, "69", value69.ToString("N0") + " ks/h");
        SetRowValue(rows, "100", value100.ToString("N0") + " ks/h");
        SetRowValue(rows, "112", value112.ToString("N0") + " ks/h");
        // Row 94 shows the same number as row 112.
        SetRowValue(rows, "94", value94.ToString("N0") + " ks/h");
        SetRowValue(rows, "105", value105.ToString("N0") + " ks/h");
        SetRowValue(rows, "122", value122.ToString("N0") + " ks/h");
        SetRowValue(rows, "121", value121.ToString("N0") + " ks/h");
        SetRowValue(rows, "117", value117.ToString("N0") + " ks/h");
        SetRowValue(rows, "75", value75.ToString("N0") + " ks/h");
        SetRowValue(rows, "76", value76.ToString("N0") + " ks/h");
        SetRowValue(rows, "109", value109.ToString("N0") + " ks/h");
        SetRowValue(rows, StringTable.akd(-598124807), extraValue1.ToString("N0") + " ks/h");
        SetRowValue(rows, StringTable.akd(-598124925), extraValue2.ToString("N0") + " ks/h");
    }

    public void ClearRowValues(List<ReportRow2> rows)
    {
        // Starts at index 7 to keep the seven header rows from BuildReportRows and gives every
        // later row an empty value. With eight rows or fewer, nothing changes.
        for (int i1 = 7; i1 < rows.Count; i1 += 1)
        {
            rows[i1].SetValue("");
        }
    }

    /// <summary>
    /// Runs query B12D on the shared connection with the tool, year, field and range dates in
    /// slashed format. On success, value receives column LIDIVS2; otherwise it is set to 0. The
    /// query is freed either way, and the return value tells whether a result was found.
    /// </summary>
    private bool QueryValue(string tool, string year, string field, ref double value, DateTime from, DateTime to)
    {
        bool found = false;
        MyQuery result = connection.AddQuery("B12D", new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598192230), Value = tool },
            new QueryParameter { Name = StringTable.akd(-598179845), Value = year },
            new QueryParameter { Name = StringTable.akd(-598180127), Value = field },
            new QueryParameter { Name = StringTable.akd(-598200361), Value = formatter.FormatDateSlashed(from) },
            new QueryParameter { Name = StringTable.akd(-598200361), Value = formatter.FormatDateSlashed(to) }
        }, true);
        if (result.Status)
        {
            value = result.FieldGetDouble("LIDIVS2");
            found = true;
        }
        else
            value = 0;
        result.FreeQuery();
        return found;
    }

    /// <summary>
    /// Fixed-field variant of QueryValue that asks for TEMPO. It does not pass on QueryValue's
    /// result flag, so it returns true even when value was set to 0.
    /// </summary>
    private bool QueryTotal(string tool, string year, ref double value, DateTime from, DateTime to)
    {
        QueryValue(tool, year, "TEMPO", ref value, from, to);
        return true;
    }

    /// <summary>
    /// Works like QueryValue but runs A12D, passes the field as the last parameter and reads column
    /// SILR8. It returns nothing, so callers cannot tell a zero result from a missing one.
    /// </summary>
    private void QueryAmount(string tool, string year, string field, ref double value, DateTime from, DateTime to)
    {
        MyQuery result = connection.AddQuery("A12D", new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598192230), Value = tool },
            new QueryParameter { Name = StringTable.akd(-598179845), Value = year },
            new QueryParameter { Name = StringTable.akd(-598200361), Value = formatter.FormatDateSlashed(from) },
            new QueryParameter { Name = StringTable.akd(-598200361), Value = formatter.FormatDateSlashed(to) },
            new QueryParameter { Name = StringTable.akd(-598121456), Value = field }
        }, true);
        if (result.Status)
        {
            value = result.FieldGetDouble("SILR8");
        }
        else
            value = 0;
        result.FreeQuery();
    }
}
