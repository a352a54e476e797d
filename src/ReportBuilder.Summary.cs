/*
 * Builds ordered lists of ReportRow2, each a row id plus a text value, and fills their values from
 * a query record and from further database queries. Each builder sets header rows at once through
 * SaveEntry, formatter and labels, and leaves the trailing rows empty. The fill methods then write
 * into those rows by id through SetRowValue, so they rely on the builder having created rows with
 * matching ids. The clear methods blank the trailing rows again: ClearRowsFromIndex9 fits the
 * layout of BuildSummaryRows, and ClearRowsFromIndex6 fits the other two builders. Every MyQuery
 * opened through connection here is released with FreeQuery once its values have been read.
 */
using System;
using System.Collections.Generic;
using Shared;
public sealed partial class ReportBuilder {
    /// <summary>
    /// Returns 18 rows, indexes 0 to 17. Rows 0 to 4 come from SaveEntry with three null arguments,
    /// row 5 is the report date, rows 6 and 7 are the period bounds in dotted form, and row 8 is a
    /// localized label. Rows 9 to 17 start empty and are filled by FillSummaryRows. Each rows[n]
    /// call right after Add depends on rows being appended in exactly this order, so inserting a
    /// row shifts every later index and also the boundary used by ClearRowsFromIndex9.
    /// </summary>
    public List<ReportRow2> BuildSummaryRows(DateTime reportDate, DateTime periodStart, DateTime periodEnd) {
        var rows = new List<ReportRow2>();
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598130601) });
        rows[0].SetValue(SaveEntry(StringTable.Get(-598180885), null, null, null));
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598130686) });
        rows[1].SetValue(SaveEntry(StringTable.Get(-598188247), null, null, null));
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598136743) });
        rows[2].SetValue(SaveEntry(StringTable.Get(-598192009), null, null, null));
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598136745) });
        rows[3].SetValue(SaveEntry(StringTable.Get(-598188806), null, null, null));
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598136732) });
        rows[4].SetValue(SaveEntry(StringTable.Get(-598192124), null, null, null));
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598204929) });
        rows[5].SetValue(formatter.FormatDate(reportDate));
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598136718) });
        rows[6].SetValue(formatter.FormatDateDotted(periodStart));
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598136828) });
        rows[7].SetValue(formatter.FormatDateDotted(periodEnd));
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598195034) });
        // The value is the localized text of the same key that serves as this row's id.
        rows[8].SetValue(labels.Localize(StringTable.Get(-598195034)));
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598130642) });
        // From index 9 onward every row starts empty, and ClearRowsFromIndex9 returns the list to
        // this state.
        rows[9].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598136810) });
        rows[10].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598136772) });
        rows[11].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598136630) });
        rows[12].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598136613) });
        rows[13].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598136599) });
        rows[14].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598136584) });
        rows[15].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598136695) });
        rows[16].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598136687) });
        rows[17].SetValue(string.Empty);
        return rows;
    }
    /// <summary>
    /// Rows are addressed by id, not by index, so this method only affects rows whose ids the
    /// builder created. The first five values are copied straight from record fields. The mode
    /// argument then picks one of two query paths, and both paths write the same four result rows.
    /// </summary>
    public void FillSummaryRows(List<ReportRow2> rows, MyQuery record, string code, DateTime periodStart , DateTime periodEnd , string mode) {
        SetRowValue(rows, StringTable.Get(-598130642), record.FieldGet(StringTable.Get(-598180562)));
        SetRowValue(rows, StringTable.Get(-598136810), record.FieldGet(StringTable.Get(-598193081)));
        SetRowValue(rows, StringTable.Get(-598136772), record.FieldGet(StringTable.Get(-598192484)));
        SetRowValue(rows, StringTable.Get(-598136630), record.FieldGet(StringTable.Get(-598192470)));
        SetRowValue(rows, StringTable.Get(-598136613), record.FieldGet(StringTable.Get(-598192456)));
        // Only a mode equal to this table string takes the detailed path, and any other value
        // takes the else branch.
        if (mode == StringTable.Get(-598194948)) {
            // The text of the detail query is fetched here and is run further down only if the
            // totals query returns a row.
            var detailSql = StringTable.Get(-598136669);
            // The two period dates are passed under one parameter name, start first and end
            // second, followed by a key taken from the record and the code argument.
            MyQuery totals = connection.AddQuery(StringTable.Get(-598136918), new List<QueryParameter>{
                    new QueryParameter {Name = StringTable.Get(-598200361), Value = formatter.FormatDateSlashed(periodStart)}, 
                    new QueryParameter {Name = StringTable.Get(-598200361), Value = formatter.FormatDateSlashed(periodEnd)}, 
                    new QueryParameter {Name = StringTable.Get(-598192244), Value = record.FieldGet(StringTable.Get(-598192960))}, 
                    new QueryParameter {Name = StringTable.Get(-598192216), Value = code}
                }, true);
            // Status is true while the query has a current row, so only the first row of totals is
            // read. If there is no row, the four result rows are not written on this path and keep
            // any earlier values.
            if (totals.Status) {
                // The three accumulators start at zero, so a type that never appears in the detail
                // rows shows as 0.
                var firstValue = 0d;
                var secondValue = 0d;
                var thirdValue = 0d;
                var firstType = StringTable.Get(-598195102);
                var secondType = StringTable.Get(-598195108);
                var thirdType = StringTable.Get(-598195095);
                // combinedCount adds two count columns, and extraCount is the second of them on
                // its own. For example, 5 and 2 give combinedCount 7 and extraCount 2.
                var combinedCount = totals.FieldGetDouble(StringTable.Get(-598117934)) + totals.FieldGetDouble(StringTable.Get(-598137124));
                var extraCount = totals.FieldGetDouble(StringTable.Get(-598137124));
                // Runs with the same four parameters as totals, so both queries cover the same
                // period, key and code.
                MyQuery details = connection.AddQuery(detailSql, new List<QueryParameter> {
                        new QueryParameter {Name = StringTable.Get(-598200361), Value = formatter.FormatDateSlashed(periodStart)}, 
                        new QueryParameter {Name = StringTable.Get(-598200361), Value = formatter.FormatDateSlashed(periodEnd)}, 
                        new QueryParameter {Name = StringTable.Get(-598192244), Value = record.FieldGet(StringTable.Get(-598192960))}, 
                        new QueryParameter {Name = StringTable.Get(-598192216), Value = code}
                    }, true);
                if (details.Status) {
                    // Steps through every detail row and compares its type column with the three
                    // type strings. A matching row overwrites the stored value instead of adding
                    // to it, so if a type appears twice only its last row counts, and rows of any
                    // other type are ignored.
                    while (details.Status) {
                        if (firstType == details.FieldGet(StringTable.Get(-598180127))) {
                            firstValue = details.FieldGetDouble(StringTable.Get(-598196904));
                        } else if (secondType == details.FieldGet(StringTable.Get(-598180127))) {
                            secondValue = details.FieldGetDouble(StringTable.Get(-598196904));
                        } else if (thirdType == details.FieldGet(StringTable.Get(-598180127))) {
                            thirdValue = details.FieldGetDouble(StringTable.Get(-598196904));
                        }
                        // Skip moves to the next row, and the loop ends when Status turns false;
                        // without this call the loop would never finish.
                        details.Skip();
                    }
                    // The second and third type values are added together. For example, values of
                    // 10, 3 and 4 for the three types write 7 here and 10 in the last row below.
                    SetRowValue(rows, StringTable.Get(-598136599), (secondValue + thirdValue).ToString(StringTable.Get(-598192888)));
                    // Formatted with zero decimals and padded on the left to three characters, so
                    // 7 becomes "  7". PadLeft does not shorten longer text, so 1234 stays four
                    // characters wide.
                    SetRowValue(rows, StringTable.Get(-598136584), formatter.FormatFixed(combinedCount, 0).PadLeft(3));
                    SetRowValue(rows, StringTable.Get(-598136695), formatter.FormatFixed(extraCount, 0).PadLeft(3));
                    SetRowValue(rows, StringTable.Get(-598136687), firstValue.ToString(StringTable.Get(-598192888)));
                }
                // The details query is released whether or not it returned any rows.
                details.FreeQuery();
            } else {
                // When totals has no row, only the row with this id is blanked.
                SetRowValue(rows, StringTable.Get(-598137106), string.Empty);
            }
            // totals is released on both outcomes of its Status check.
            totals.FreeQuery();
        } else {
            // The non-detailed path uses other parameter names and has no code parameter: only the
            // period bounds and the record key are passed.
            var otherSql = StringTable.Get(-598137103);
            MyQuery totals = connection.AddQuery(StringTable.Get(-598137558), new List<QueryParameter> {
                    new QueryParameter {Name = StringTable.Get(-598195187), Value = formatter.FormatDateSlashed(periodStart)}, 
                    new QueryParameter {Name = StringTable.Get(-598195187), Value = formatter.FormatDateSlashed(periodEnd)}, 
                    new QueryParameter {Name = StringTable.Get(-598195073), Value = record.FieldGet(StringTable.Get(-598192960))}
                }, true);
            if (totals.Status) {
                var otherCount = 0d;
                // count is read from the same column name that supplies the first half of
                // combinedCount on the detailed path.
                var count = totals.FieldGetDouble(StringTable.Get(-598117934));
                MyQuery other = connection.AddQuery(otherSql, new List<QueryParameter> {
                        new QueryParameter {Name = StringTable.Get(-598195187), Value = formatter.FormatDateSlashed(periodStart)}, 
                        new QueryParameter {Name = StringTable.Get(-598195187), Value = formatter.FormatDateSlashed(periodEnd)}, 
                        new QueryParameter {Name = StringTable.Get(-598195073), Value = record.FieldGet(StringTable.Get(-598192960))}
                    }, true);
                // If the second query returns no row, otherCount stays 0 and is printed as "  0".
                if (other.Status) {
                    otherCount = other.FieldGetDouble(StringTable.Get(-598117934));
                }
                // other is released right after its single value is read, while totals stays open
                // because two amounts are still read from it below.
                other.FreeQuery();
                var firstAmount = totals.FieldGetDouble(StringTable.Get(-598117906));
                var secondAmount = totals.FieldGetDouble(StringTable.Get(-598117889));
                // The two amounts go to the same row ids the detailed path uses: the second amount
                // replaces the summed type values and the first amount replaces the first type
                // value.
                SetRowValue(rows, StringTable.Get(-598136599), secondAmount.ToString(StringTable.Get(-598192888)));
                SetRowValue(rows, StringTable.Get(-598136584), formatter.FormatFixed(count, 0).PadLeft(3));
                SetRowValue(rows, StringTable.Get(-598136695), formatter.FormatFixed(otherCount, 0).PadLeft(3));
                SetRowValue(rows, StringTable.Get(-598136687), firstAmount.ToString(StringTable.Get(-598192888)));
            }
            totals.FreeQuery();
        }
    }
    /// <summary>
    /// Blanks index 9 through the last row and leaves the header rows 0 to 8 as they are. A list
    /// with ten rows or fewer is blanked from index 9 only, or not at all.
    /// </summary>
    public void ClearRowsFromIndex9(List<ReportRow2> rows) {
        for (var i = 9; i < rows.Count; i++) {
            rows[i].SetValue(string.Empty);
        }
    }
    /// <summary>
    /// Returns 19 rows, indexes 0 to 18. Row 1 combines three SaveEntry results into one string,
    /// row 4 is the report date, row 5 is a localized label, and rows 6 to 18 start empty and are
    /// filled by FillDetailRow.
    /// </summary>
    public List<ReportRow2> BuildMonthlySummaryRows(DateTime reportDate) {
        var rows = new List<ReportRow2>();
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598130601) });
        rows[0].SetValue(SaveEntry(StringTable.Get(-598180885), null, null, null));
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598130590) });
        // The format string from the table receives three arguments, so it must use placeholders
        // with indexes 0 to 2 at most.
        rows[1].SetValue(string.Format(StringTable.Get(-598130575), SaveEntry(StringTable.Get(-598192009), null, null, null), SaveEntry(StringTable.Get(-598188806), null, null, null), SaveEntry(StringTable.Get(-598192124), null, null, null)));
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598130686) });
        rows[2].SetValue(SaveEntry(StringTable.Get(-598188247), null, null, null));
        // The id for this row is the same key that is passed to SaveEntry for its value.
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598188806) });
        rows[3].SetValue(SaveEntry(StringTable.Get(-598188806), null, null, null));
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598130671) });
        rows[4].SetValue(formatter.FormatDate(reportDate));
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598195034) });
        rows[5].SetValue(labels.Localize(StringTable.Get(-598195034)));
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598130642) });
        rows[6].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598130627) });
        rows[7].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598130484) });
        rows[8].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598130466) });
        rows[9].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598123563) });
        rows[10].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598123578) });
        rows[11].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598137734) });
        rows[12].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598137106) });
        rows[13].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598137844) });
        rows[14].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598137828) });
        rows[15].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598137810) });
        rows[16].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598137793) });
        rows[17].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598137649) });
        rows[18].SetValue(string.Empty);
        return rows;
    }
    /// <summary>
    /// Writes one record into the rows by id: text fields, formatted dates, four flags turned into
    /// labels, the note, and finally a total that comes from a separate query.
    /// </summary>
    public void FillDetailRow(List<ReportRow2> rows, MyQuery record, string code, bool firstFlag, bool secondFlag, bool thirdFlag, bool fourthFlag, string note) {
        SetRowValue(rows, StringTable.Get(-598130642), record.FieldGet(StringTable.Get(-598180562)));
        SetRowValue(rows, StringTable.Get(-598130627), formatter.FormatDate(record.FieldGetDate(StringTable.Get(-598192612))));
        SetRowValue(rows, StringTable.Get(-598130484), record.FieldGet(StringTable.Get(-598192598)));
        SetRowValue(rows, StringTable.Get(-598130466), record.FieldGet(StringTable.Get(-598192388)));
        SetRowValue(rows, StringTable.Get(-598123578), record.FieldGet(StringTable.Get(-598192643)));
        // Three record fields are joined by two separators from the table, so an empty field still
        // leaves its separators in place.
        SetRowValue(rows, StringTable.Get(-598123563), record.FieldGet(StringTable.Get(-598192484)) + StringTable.Get(-598193052) + record.FieldGet(StringTable.Get(-598192470)) + StringTable.Get(-598184856) + record.FieldGet(StringTable.Get(-598192456)));
        // A date whose Year is 1 is treated as unset, since that is the year of the default
        // DateTime. The row then holds only the first date followed by the separator; otherwise
        // both dates are shown.
        SetRowValue(rows, StringTable.Get(-598137734), formatter.FormatDate(record.FieldGetDate(StringTable.Get(-598192418))) + StringTable.Get(-598194988) + (record.FieldGetDate(StringTable.Get(-598192877)).Year != 1 ? formatter.FormatDate(record.FieldGetDate(StringTable.Get(-598192877))) : string.Empty));
        // When false, the first and fourth flags leave their rows empty, while the second and
        // third flags always choose one of two localized labels.
        SetRowValue(rows, StringTable.Get(-598137844), firstFlag ? labels.Localize(StringTable.Get(-598137648)) : string.Empty);
        SetRowValue(rows, StringTable.Get(-598137828), secondFlag ? labels.Localize(StringTable.Get(-598137612)) : labels.Localize(StringTable.Get(-598137629)));
        SetRowValue(rows, StringTable.Get(-598137810), thirdFlag ? labels.Localize(StringTable.Get(-598137681)) : labels.Localize(StringTable.Get(-598137701)));
        SetRowValue(rows, StringTable.Get(-598137793), fourthFlag ? labels.Localize(StringTable.Get(-598137678)) : string.Empty);
        SetRowValue(rows, StringTable.Get(-598137649), note);
        // The query is keyed only by the record key and the code, with no period dates.
        MyQuery total = connection.AddQuery(StringTable.Get(-598138043), new List<QueryParameter> {
                new QueryParameter {Name = StringTable.Get(-598192244), Value = record.FieldGet(StringTable.Get(-598192960))}, 
                new QueryParameter {Name = StringTable.Get(-598192216), Value = code}
            }, true);
        // A single value is read from the first row and formatted with the table format string,
        // and the row is blanked when the query returns nothing.
        if (total.Status) {
            SetRowValue(rows, StringTable.Get(-598137106), total.FieldGetDouble(StringTable.Get(-598198012)).ToString(StringTable.Get(-598192888)));
        } else {
            SetRowValue(rows, StringTable.Get(-598137106), string.Empty);
        }
        total.FreeQuery();
    }
    /// <summary>
    /// Blanks index 6 through the last row and keeps the six header rows 0 to 5. This matches both
    /// BuildMonthlySummaryRows and BuildAlternateSummaryRows, whose data rows begin at index 6.
    /// </summary>
    public void ClearRowsFromIndex6(List<ReportRow2> rows) {
        for (var i = 6; i < rows.Count; i++) {
            rows[i].SetValue(string.Empty);
        }
    }
    /// <summary>
    /// Returns 22 rows, indexes 0 to 21. Rows 0 to 13 use the same ids, order and header values as
    /// BuildMonthlySummaryRows, while rows 14 to 21 use their own set of ids. Every row from index
    /// 6 onward is left empty here.
    /// </summary>
    public List<ReportRow2> BuildAlternateSummaryRows(DateTime reportDate) {
        var rows = new List<ReportRow2>();
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598130601) });
        rows[0].SetValue(SaveEntry(StringTable.Get(-598180885), null, null, null));
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598130590) });
        rows[1].SetValue(string.Format(StringTable.Get(-598130575), SaveEntry(StringTable.Get(-598192009), null, null, null), SaveEntry(StringTable.Get(-598188806), null, null, null), SaveEntry(StringTable.Get(-598192124), null, null, null)));
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598130686) });
        rows[2].SetValue(SaveEntry(StringTable.Get(-598188247), null, null, null));
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598188806) });
        rows[3].SetValue(SaveEntry(StringTable.Get(-598188806), null, null, null));
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598130671) });
        rows[4].SetValue(formatter.FormatDate(reportDate));
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598195034) });
        rows[5].SetValue(labels.Localize(StringTable.Get(-598195034)));
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598130642) });
        rows[6].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598130627) });
        rows[7].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598130484) });
        rows[8].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598130466) });
        rows[9].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598123563) });
        rows[10].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598123578) });
        rows[11].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598137734) });
        rows[12].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598137106) });
        rows[13].SetValue(string.Empty);
        // This id is also used by the monthly layout, but there it sits at index 15 rather than
        // 14, so only lookups by id find the same row in both layouts.
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598137828) });
        rows[14].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598204975) });
        rows[15].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598117889) });
        rows[16].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598137910) });
        rows[17].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598137892) });
        rows[18].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598137876) });
        rows[19].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598137862) });
        rows[20].SetValue(string.Empty);
        rows.Add(new ReportRow2() { Id = StringTable.Get(-598137972) });
        rows[21].SetValue(string.Empty);
        return rows;
    }
}
