/*
 * Builds report content by writing labelled values into a shared list of ProfileInfo rows, each
 * write naming a key and a sheet through ApplyRowOperation or ApplyNumericOperation.
 * WriteQueryRecords opens and frees its own parameterised query and spreads its result rows across
 * a grid of records and columns. WriteRecordHeader reads fields from a query the caller has
 * already opened and positioned, and leaves it open. AppendRecordValues looks up MeasurementRecord
 * entries by composed keys for four type/code slots, writes their figures to label, value and
 * total sheets, and adds to totals and flags that the caller passes by reference. Queries opened
 * here run under the caller's transaction.
 */
using System;
using System.Collections.Generic;

public sealed partial class ReportExporter
{
    /// <summary>
    /// Writes a title, a subtitle and then up to four record blocks of up to three columns each
    /// from one query. Each result row fills one column, so at most twelve rows are read, and any
    /// rows beyond that are left unread when the query is freed. For example, five rows give record
    /// 1 columns 50, 51 and 52 and record 2 columns 50 and 51. Status is then false, both loops
    /// stop, and no label for record 3 is written.
    /// </summary>
    private void WriteQueryRecords(DbTransaction transaction, List<ProfileInfo> rows, string key, string number, string sql, string sheet, string title, string subtitle)
    {
        int recordNumber;
        Shared.MyQuery query;
        int column;
        List<QueryParameter> parameters = new List<QueryParameter>();
        parameters.Add(new QueryParameter { Name = StringTable.akd(-598192930), Value = key });
        parameters.Add(new QueryParameter { Name = StringTable.akd(-598166786), Value = key });
        // The number argument is not passed as given: it is parsed with ParseIntOrZero and
        // re-rendered by FormatFixed with zero decimals, so the query receives the formatter's
        // text for that integer.
        parameters.Add(new QueryParameter { Name = StringTable.akd(-598166786), Value = formatter.FormatFixed(formatter.ParseIntOrZero(number), 0) });
        // The loops below use Status as their guard and Skip to advance, so Status must be true
        // exactly while a current row can be read.
        query = connection.AddQuery(sql, parameters, true, transaction);

        // Nothing is written, not even the title, when the query returns no row; FreeQuery still
        // runs at the end.
        if (query.Status == true)
        {
            // Title and subtitle use fixed keys, so every call writes them to the same keys on the
            // given sheet.
            ApplyRowOperation(rows, StringTable.akd(-598156314), sheet, title);
            ApplyRowOperation(rows, StringTable.akd(-598156408), sheet, subtitle);
            //----------
            string second, third, cellFormat;
            int maxRecords;
            // first, second and third receive SplitLeadingCode's three outputs by ref and live
            // outside both loops, so a value can carry from one split, column or record into the
            // next.
            string first = string.Empty;
            second = string.Empty;
            third = string.Empty;
            // cellFormat takes three arguments: the padded record number, the padded column code
            // and a per-field suffix. Together they give each entry a key unique to its record,
            // column and field.
            cellFormat = StringTable.akd(-598166900);
            recordNumber = 0;
            // Caps the outer loop at four records; with three columns per record, this bounds the
            // rows consumed to twelve.
            maxRecords = 4;
            while (query.Status == true && recordNumber < maxRecords)
            {
                recordNumber++;
                // Each record gets a label key built from its padded number, and the value stored
                // under it is the number itself rendered with FormatFixed at zero decimals.
                string recordLabel = string.Format(StringTable.akd(-598166896), formatter.PadNumber(recordNumber, 4));
                ApplyRowOperation(rows, recordLabel, sheet, formatter.FormatFixed((double)recordNumber, 0));
                //----------
                if (query.Status == true && recordNumber <= maxRecords)
                {
                    // column restarts at zero for each record and is offset by 50 in every key, so
                    // the three columns of a record are coded 50, 51 and 52, each padded by
                    // PadNumber to width 4.
                    column = 0;
                    while (query.Status == true && (recordNumber <= maxRecords && column < 3))
                    {
                        // All fields are read from the current row before the Skip at the end of
                        // this body moves on, so every entry written in one pass comes from the
                        // same row.
                        string reference = StripSeparators(query.FieldGet(StringTable.akd(-598193081)));
                        string description = StripSeparators(query.FieldGet(StringTable.akd(-598192643)));
                        // The split field's three parts land in first, second and third, which the
                        // last three of the next five entries write.
                        SplitLeadingCode(query.FieldGet(StringTable.akd(-598180562)), ref first, ref second, ref third);

                        // Five entries per column: reference and description with separators
                        // stripped, then the three parts of the split field.
                        ApplyRowOperation(rows, string.Format(cellFormat, formatter.PadNumber(recordNumber, 4), formatter.PadNumber(column + 50, 4), StringTable.akd(-598166877)), sheet, reference);
                        ApplyRowOperation(rows, string.Format(cellFormat, formatter.PadNumber(recordNumber, 4), formatter.PadNumber(column + 50, 4), StringTable.akd(-598166853)), sheet, description);
                        ApplyRowOperation(rows, string.Format(cellFormat, formatter.PadNumber(recordNumber, 4), formatter.PadNumber(column + 50, 4), StringTable.akd(-598187740)), sheet, first);
                        ApplyRowOperation(rows, string.Format(cellFormat, formatter.PadNumber(recordNumber, 4), formatter.PadNumber(column + 50, 4), StringTable.akd(-598181677)), sheet, second);
                        ApplyRowOperation(rows, string.Format(cellFormat, formatter.PadNumber(recordNumber, 4), formatter.PadNumber(column + 50, 4), StringTable.akd(-598166861)), sheet, third);

                        // The second code field is split only when it holds something other than
                        // spaces. Otherwise first, second and third keep the values from the split
                        // above, so the next two entries repeat the second and third parts already
                        // written. For example, an all-spaces field after an earlier split giving
                        // second "A" and third "B" writes "A" and "B" again under the two new
                        // suffixes.
                        if (formatter.IsAllSpaces(query.FieldGet(StringTable.akd(-598212024))) == false)
                        {
                            SplitLeadingCode(query.FieldGet(StringTable.akd(-598212024)), ref first, ref second, ref third);
                        }
                        ApplyRowOperation(rows, string.Format(cellFormat, formatter.PadNumber(recordNumber, 4), formatter.PadNumber(column + 50, 4), StringTable.akd(-598156223)), sheet, second);
                        ApplyRowOperation(rows, string.Format(cellFormat, formatter.PadNumber(recordNumber, 4), formatter.PadNumber(column + 50, 4), StringTable.akd(-598167221)), sheet, third);

                        // The third code field is split unconditionally, replacing whatever the
                        // previous split left; only its second and third parts are written.
                        SplitLeadingCode(query.FieldGet(StringTable.akd(-598192388)), ref first, ref second, ref third);
                        ApplyRowOperation(rows, string.Format(cellFormat, formatter.PadNumber(recordNumber, 4), formatter.PadNumber(column + 50, 4), StringTable.akd(-598206497)), sheet, second);
                        ApplyRowOperation(rows, string.Format(cellFormat, formatter.PadNumber(recordNumber, 4), formatter.PadNumber(column + 50, 4), StringTable.akd(-598180542)), sheet, third);

                        // A plain field value without trimming, then two dates read with
                        // FieldGetDate and rendered by FormatDateDotted.
                        ApplyRowOperation(rows, string.Format(cellFormat, formatter.PadNumber(recordNumber, 4), formatter.PadNumber(column + 50, 4), StringTable.akd(-598167229)), sheet, query.FieldGet(StringTable.akd(-598192598)));
                        ApplyRowOperation(rows, string.Format(cellFormat, formatter.PadNumber(recordNumber, 4), formatter.PadNumber(column + 50, 4), StringTable.akd(-598194769)), sheet, formatter.FormatDateDotted(query.FieldGetDate(StringTable.akd(-598192612))));
                        ApplyRowOperation(rows, string.Format(cellFormat, formatter.PadNumber(recordNumber, 4), formatter.PadNumber(column + 50, 4), StringTable.akd(-598180484)), sheet, formatter.FormatDateDotted(query.FieldGetDate(StringTable.akd(-598166786))));
                        // This field is trimmed before writing, unlike the untrimmed field written
                        // a few entries earlier.
                        ApplyRowOperation(rows, string.Format(cellFormat, formatter.PadNumber(recordNumber, 4), formatter.PadNumber(column + 50, 4), StringTable.akd(-598200993)), sheet, query.FieldGet(StringTable.akd(-598167205)).Trim());
                        // The entry is always written: it holds one fixed StringTable.akd value
                        // when the field equals another fixed value, and an empty string
                        // otherwise.
                        ApplyRowOperation(rows, string.Format(cellFormat, formatter.PadNumber(recordNumber, 4), formatter.PadNumber(column + 50, 4), StringTable.akd(-598201720)), sheet,
                            (query.FieldGet(StringTable.akd(-598167191))) == StringTable.akd(-598180542) ? StringTable.akd(-598163151) : string.Empty);

                        // Advancing column and calling Skip together move to the next grid
                        // position and the next row. When column reaches 3, the inner loop ends
                        // and the outer loop opens the next record.
                        column++;
                        query.Skip();
                    }
                }
            }
        }
        // Runs whether or not any rows were read, so the query is released on the empty path too.
        query.FreeQuery();
    }

    /// <summary>
    /// Writes a header block for one record from the current row of a query the caller supplies. It
    /// never calls Skip or FreeQuery, so positioning and release stay with the caller. The period
    /// dates are written as passed in rather than read from the query.
    /// </summary>
    private void WriteRecordHeader(DbTransaction transaction, List<ProfileInfo> rows, string key, string number, Shared.MyQuery query, string sheet, string title, string subtitle, string reference, DateTime startDate, DateTime endDate)
    {
        string first = string.Empty;
        string second = string.Empty;
        string third = string.Empty;
        //--------------
        ApplyRowOperation(rows, StringTable.akd(-598151082), sheet, title);
        ApplyRowOperation(rows, StringTable.akd(-598151048), sheet, subtitle);
        // An empty subtitle puts reference into a single entry unsplit, while a non-empty one
        // splits it into three parts under three other keys; exactly one of the two layouts
        // appears for a given call.
        if (subtitle == string.Empty)
        {
            ApplyRowOperation(rows, StringTable.akd(-598151158), sheet, reference);
        }
        else
        {
            SplitLeadingCode(reference, ref first, ref second, ref third);
            ApplyRowOperation(rows, StringTable.akd(-598151140), sheet, first);
            ApplyRowOperation(rows, StringTable.akd(-598151122), sheet, second);
            ApplyRowOperation(rows, StringTable.akd(-598151120), sheet, third);
        }
        //--------------
        ApplyRowOperation(rows, StringTable.akd(-598150974), sheet, query.FieldGet(StringTable.akd(-598193081)));
        // One of two fixed values is written, depending on whether the field equals a third fixed
        // value; no field text reaches this entry.
        ApplyRowOperation(rows, StringTable.akd(-598150956), sheet, query.FieldGet(StringTable.akd(-598155853)) == StringTable.akd(-598156223) ? StringTable.akd(-598194948) : StringTable.akd(-598183876));
        ApplyRowOperation(rows, StringTable.akd(-598150938), sheet, query.FieldGet(StringTable.akd(-598163089)));
        ApplyRowOperation(rows, StringTable.akd(-598151032), sheet, StripSeparators(query.FieldGet(StringTable.akd(-598167193))));
        // Two separate tests on the same field follow. An exact match with one fixed value adds a
        // flag entry, and a first character of 'I' adds an entry that repeats a field written
        // earlier, under another key.
        if (query.FieldGet(StringTable.akd(-598167179)) == StringTable.akd(-598180542))
        {
            ApplyRowOperation(rows, StringTable.akd(-598151014), sheet, StringTable.akd(-598163151));
        }
        if (query.FieldGet(StringTable.akd(-598167179))[0] == 'I')
        {
            ApplyRowOperation(rows, StringTable.akd(-598155873), sheet, query.FieldGet(StringTable.akd(-598163089)));
        }
        // Two more fields pass through StripSeparators before being written.
        ApplyRowOperation(rows, StringTable.akd(-598155871), sheet, StripSeparators(query.FieldGet(StringTable.akd(-598155777))));
        ApplyRowOperation(rows, StringTable.akd(-598156199), sheet, StripSeparators(query.FieldGet(StringTable.akd(-598155821))));

        // Unlike WriteQueryRecords, each code field is trimmed here before splitting.
        SplitLeadingCode(query.FieldGet(StringTable.akd(-598180562)).Trim(), ref first, ref second, ref third);
        ApplyRowOperation(rows, StringTable.akd(-598156181), sheet, first);
        ApplyRowOperation(rows, StringTable.akd(-598156163), sheet, second);
        ApplyRowOperation(rows, StringTable.akd(-598156273), sheet, third);

        // Falls back to the first code field when the second trims to empty. In that case the
        // first field is split again, so the same second and third values appear under both pairs
        // of keys.
        SplitLeadingCode(query.FieldGet(StringTable.akd(-598212024)).Trim() == string.Empty ? query.FieldGet(StringTable.akd(-598180562)).Trim() : query.FieldGet(StringTable.akd(-598212024)).Trim(), ref first, ref second, ref third);
        ApplyRowOperation(rows, StringTable.akd(-598156075), sheet, second);
        ApplyRowOperation(rows, StringTable.akd(-598156043), sheet, third);

        // The third code field is always split, and only its second and third parts are written.
        SplitLeadingCode(query.FieldGet(StringTable.akd(-598192388)).Trim(), ref first, ref second, ref third);
        ApplyRowOperation(rows, StringTable.akd(-598167293), sheet, second);
        ApplyRowOperation(rows, StringTable.akd(-598169971), sheet, third);
        //--------------
        ApplyRowOperation(rows, StringTable.akd(-598169953), sheet, query.FieldGet(StringTable.akd(-598192598)).Trim());
        // The stored date goes through FieldGetDate and FormatDateDotted, as in WriteQueryRecords.
        ApplyRowOperation(rows, StringTable.akd(-598169951), sheet, formatter.FormatDateDotted(query.FieldGetDate(StringTable.akd(-598192612))));
        ApplyRowOperation(rows, StringTable.akd(-598156439), sheet, query.FieldGet(StringTable.akd(-598192643)).Trim());
        //---------------
        ApplyRowOperation(rows, StringTable.akd(-598162127), sheet, formatter.FormatDateDotted(startDate));
        ApplyRowOperation(rows, StringTable.akd(-598161981), sheet, formatter.FormatDateDotted(endDate));
        //---------------
        ApplyRowOperation(rows, StringTable.akd(-598167275), sheet, query.FieldGet(StringTable.akd(-598167257)));
        ApplyRowOperation(rows, StringTable.akd(-598167243), sheet, query.FieldGet(StringTable.akd(-598167097)));
    }

    /// <summary>
    /// Writes one account's figures for up to four slots, where types[i] and codes[i] supply slot
    /// i's type and code and an empty types entry skips that slot. types, codes and typeQueries
    /// must each hold at least four entries because every loop indexes 0 to 3. Each lookup formats
    /// keyFormat with prefix, group, account, the slot code and a section suffix; a negative index
    /// from FindSortedIndex means no record and the slot is passed over. The ref totals and flags
    /// are only ever added to or set true, so the caller initialises them and they accumulate
    /// across calls.
    /// </summary>
    private void AppendRecordValues(DbTransaction transaction, List<ProfileInfo> rows, List<MeasurementRecord> records, string group, string account, Shared.MyQuery query, string prefix, string labelSheet, string valueSheet, string totalSheet, string headerText, string detailText, string note, DateTime startDate, DateTime endDate, string[] types, string[] codes, string keyFormat, ref double totalLower, ref double totalUpper, ref double totalThreshold, ref bool hasSpecial, ref bool found, string adjustmentSql, Shared.MyQuery[] typeQueries)
    {
        int index;
        int position;
        int rowIndex;
        double adjustment, minimum;
        Shared.MyQuery adjustments;
        double lower, upper, threshold;
        string first = string.Empty;
        string second = string.Empty;
        string third = string.Empty;

        // Header entries go to labelSheet before any record lookup, so they are written even when
        // no record matches and found stays as passed in.
        ApplyRowOperation(rows, StringTable.akd(-598166114), labelSheet, headerText);
        ApplyRowOperation(rows, StringTable.akd(-598166112), labelSheet, detailText);
        // Fields from the main query are read at its current row; this method never calls Skip or
        // FreeQuery on it.
        ApplyRowOperation(rows, StringTable.akd(-598167083), labelSheet, StripSeparators(query.FieldGet(StringTable.akd(-598193081))));
        ApplyRowOperation(rows, StringTable.akd(-598167065), labelSheet, StripSeparators(query.FieldGet(StringTable.akd(-598167193))));

        // Same three-part split of the first code field as in the other methods, untrimmed here.
        SplitLeadingCode(query.FieldGet(StringTable.akd(-598180562)), ref first, ref second, ref third);
        ApplyRowOperation(rows, StringTable.akd(-598167159), labelSheet, first);
        ApplyRowOperation(rows, StringTable.akd(-598167141), labelSheet, second);
        ApplyRowOperation(rows, StringTable.akd(-598167123), labelSheet, third);

        // Two fixed type values in the first slot switch off this whole section. The same test
        // heads the next section; when it fails, only that section's else branch and the final
        // loop run after the header entries.
        if (types[0] != StringTable.akd(-598200993) && types[0] != StringTable.akd(-598194769))
        {
            // The query field chooses which set of value keys matches are written to: one set when
            // it equals the fixed value, another otherwise. The final loop makes the same choice
            // per slot from typeQueries.
            if (query.FieldGet(StringTable.akd(-598167105)) == StringTable.akd(-598167475))
            {
                // This loop admits every non-empty slot, including the type value that the
                // following loops exclude, and adds only to totalLower.
                for (position = 0; position < 4; position++)
                {
                    if (types[position] != string.Empty)
                    {
                        // Each key combines the account's identity with the slot code and a
                        // section suffix, so one slot can match a different record in every
                        // section.
                        index = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, group, account, codes[position], StringTable.akd(-598157229) }));
                        if (index >= 0)
                        {
                            // The four figures use the same keys that totalSheet receives
                            // elsewhere, but here they go to valueSheet.
                            ApplyNumericOperation(rows, StringTable.akd(-598167481), valueSheet, records[index].GetMinimum(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598167445), valueSheet, records[index].GetLower(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598167425), valueSheet, records[index].GetUpper(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598167549), valueSheet, records[index].GetThreshold(), false);
                            totalLower = totalLower + records[index].GetLower();
                            found = true;
                        }
                    }
                }
                //----------------------------
                for (position = 0; position < 4; position++)
                {
                    if (types[position] != string.Empty && types[position] != StringTable.akd(-598194769))
                    {
                        index = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, group, account, codes[position], StringTable.akd(-598167529) }));
                        if (index >= 0)
                        {
                            // An empty comment is replaced by a fixed StringTable.akd text, so the
                            // comment entry is written on every match.
                            if (records[index].GetComment() != string.Empty)
                            {
                                ApplyRowOperation(rows, StringTable.akd(-598167520), labelSheet, records[index].GetComment());
                            }
                            else
                            {
                                ApplyRowOperation(rows, StringTable.akd(-598167520), labelSheet, StringTable.akd(-598183900));
                            }
                            // The combined entry is minimum plus maximum; for example, minimum 40
                            // and maximum 15 write 55. These three calls pass true as the last
                            // argument, where the figures after them pass false.
                            ApplyNumericOperation(rows, StringTable.akd(-598167500), valueSheet, records[index].GetMinimum() + records[index].GetMaximum(), true);
                            ApplyNumericOperation(rows, StringTable.akd(-598167336), valueSheet, records[index].GetMaximum(), true);
                            ApplyNumericOperation(rows, StringTable.akd(-598167316), valueSheet, records[index].GetMinimum(), true);
                            ApplyNumericOperation(rows, StringTable.akd(-598167312), valueSheet, records[index].GetLower(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598167420), valueSheet, records[index].GetUpper(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598167384), valueSheet, records[index].GetThreshold(), false);
                            // The four total keys repeat across sections on totalSheet, so each
                            // matching record writes the same keys again, and what remains depends
                            // on ApplyNumericOperation.
                            ApplyNumericOperation(rows, StringTable.akd(-598167481), totalSheet, records[index].GetMinimum(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598167445), totalSheet, records[index].GetLower(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598167425), totalSheet, records[index].GetUpper(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598167549), totalSheet, records[index].GetThreshold(), false);
                            totalLower = totalLower + records[index].GetLower();
                            totalUpper = totalUpper + records[index].GetUpper();
                            totalThreshold = totalThreshold + records[index].GetThreshold();
                            found = true;
                            // hasSpecial turns true when any matching slot has this particular
                            // type; it is never set back to false.
                            if (types[position] == StringTable.akd(-598180484))
                            {
                                hasSpecial = true;
                            }
                        }
                    }
                }
            }
            else
            {
                // In this branch, matches write only to valueSheet and set found, without touching
                // any total.
                for (position = 0; position < 4; position++)
                {
                    if (types[position] != string.Empty && types[position] != StringTable.akd(-598194769))
                    {
                        // The lookup suffix here is the one used by the first loop of the other
                        // branch, so the same record is found but written under the alternate key
                        // set.
                        index = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, group, account, codes[position], StringTable.akd(-598157229) }));
                        if (index >= 0)
                        {
                            ApplyNumericOperation(rows, StringTable.akd(-598167364), valueSheet, records[index].GetMinimum(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598175936), valueSheet, records[index].GetLower(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598175916), valueSheet, records[index].GetUpper(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598175880), valueSheet, records[index].GetThreshold(), false);
                            found = true;
                        }
                    }
                }
            }
            //----------------------------
            for (position = 0; position < 4; position++)
            {
                if (types[position] != string.Empty && types[position] != StringTable.akd(-598194769))
                {
                    // Slots whose type equals the excluded fixed value never reach this lookup.
                    index = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, group, account, codes[position], StringTable.akd(-598175988) }));
                    if (index >= 0)
                    {
                        ApplyNumericOperation(rows, StringTable.akd(-598175975), labelSheet, records[index].GetMinimum(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598175955), labelSheet, records[index].GetLower(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598175951), labelSheet, records[index].GetUpper(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598175803), labelSheet, records[index].GetThreshold(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598167481), totalSheet, records[index].GetMinimum(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598167445), totalSheet, records[index].GetLower(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598167425), totalSheet, records[index].GetUpper(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598167549), totalSheet, records[index].GetThreshold(), false);
                        totalLower = totalLower + records[index].GetLower();
                        found = true;
                        if (types[position] == StringTable.akd(-598180484))
                        {
                            hasSpecial = true;
                        }
                    }
                }
            }
        }
        //-----------------------
        if (types[0] != StringTable.akd(-598200993) && types[0] != StringTable.akd(-598194769))
        {
            // All non-empty slots are looked up here, even the type that the next loops skip.
            for (position = 0; position < 4; position++)
            {
                if (types[position] != string.Empty)
                {
                    // Matches are written to valueSheet under the alternate key set and mirrored
                    // onto totalSheet.
                    index = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, group, account, codes[position], StringTable.akd(-598175767) }));
                    if (index >= 0)
                    {
                        ApplyNumericOperation(rows, StringTable.akd(-598167364), valueSheet, records[index].GetMinimum(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598175936), valueSheet, records[index].GetLower(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598175916), valueSheet, records[index].GetUpper(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598175880), valueSheet, records[index].GetThreshold(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598167481), totalSheet, records[index].GetMinimum(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598167445), totalSheet, records[index].GetLower(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598167425), totalSheet, records[index].GetUpper(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598167549), totalSheet, records[index].GetThreshold(), false);
                        totalLower = totalLower + records[index].GetLower();
                        found = true;
                        if (types[position] == StringTable.akd(-598180484))
                        {
                            hasSpecial = true;
                        }
                    }
                }
            }
            //--------------
            for (position = 0; position < 4; position++)
            {
                if (types[position] != string.Empty && types[position] != StringTable.akd(-598194769))
                {
                    // Shaped like the earlier comment-bearing block, but its figures go to
                    // labelSheet rather than valueSheet.
                    index = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, group, account, codes[position], StringTable.akd(-598175774) }));
                    if (index >= 0)
                    {
                        if (records[index].GetComment() != string.Empty)
                        {
                            ApplyRowOperation(rows, StringTable.akd(-598175745), labelSheet, records[index].GetComment());
                        }
                        else
                        {
                            ApplyRowOperation(rows, StringTable.akd(-598175745), labelSheet, StringTable.akd(-598183900));
                        }
                        ApplyNumericOperation(rows, StringTable.akd(-598175869), labelSheet, records[index].GetMinimum() + records[index].GetMaximum(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598175849), labelSheet, records[index].GetMaximum(), true);
                        ApplyNumericOperation(rows, StringTable.akd(-598175813), labelSheet, records[index].GetMinimum(), true);
                        ApplyNumericOperation(rows, StringTable.akd(-598176177), labelSheet, records[index].GetLower(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598176173), labelSheet, records[index].GetUpper(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598176153), labelSheet, records[index].GetThreshold(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598167481), totalSheet, records[index].GetMinimum(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598167445), totalSheet, records[index].GetLower(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598167425), totalSheet, records[index].GetUpper(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598167549), totalSheet, records[index].GetThreshold(), false);
                        found = true;
                        totalLower = totalLower + records[index].GetLower();
                        if (types[position] == StringTable.akd(-598180484))
                        {
                            hasSpecial = true;
                        }
                    }
                }
            }
            //------------------------
            for (position = 0; position < 4; position++)
            {
                // For each eligible slot, the adjustment query is opened again with no parameters
                // and walked to the end, each of its rows supplying the fifth key part. With two
                // eligible slots and three adjustment rows, that is two executions and six
                // lookups. The query is freed before the next slot.
                if (types[position] != string.Empty && types[position] != StringTable.akd(-598194769))
                {
                    adjustments = connection.AddQuery(adjustmentSql, new List<QueryParameter>(), true, transaction);
                    while (adjustments.Status == true)
                    {
                        index = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, group, account, codes[position], adjustments.FieldGet(StringTable.akd(-598203769)) }));
                        if (index >= 0)
                        {
                            // Unlike the other blocks, an empty comment here writes nothing rather
                            // than a fixed text.
                            if (records[index].GetComment() != string.Empty)
                            {
                                ApplyRowOperation(rows, StringTable.akd(-598176245), labelSheet, records[index].GetComment());
                            }
                            ApplyNumericOperation(rows, StringTable.akd(-598176225), valueSheet, records[index].GetMinimum() + records[index].GetMaximum(), true);
                            ApplyNumericOperation(rows, StringTable.akd(-598176221), valueSheet, records[index].GetMaximum(), true);
                            ApplyNumericOperation(rows, StringTable.akd(-598176201), valueSheet, records[index].GetMinimum(), true);
                            ApplyNumericOperation(rows, StringTable.akd(-598176037), valueSheet, records[index].GetLower(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598176017), valueSheet, records[index].GetUpper(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598176013), valueSheet, records[index].GetThreshold(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598167481), totalSheet, records[index].GetMinimum(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598167445), totalSheet, records[index].GetLower(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598167425), totalSheet, records[index].GetUpper(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598167549), totalSheet, records[index].GetThreshold(), false);
                            found = true;
                            totalLower = totalLower + records[index].GetLower();
                            if (types[position] == StringTable.akd(-598180484))
                            {
                                hasSpecial = true;
                            }
                        }
                        // Skip runs whether or not the lookup matched, so every adjustment row is
                        // tried once per slot.
                        adjustments.Skip();
                    }
                    adjustments.FreeQuery();
                }
            }
            //---------------------
            for (position = 0; position < 4; position++)
            {
                if (types[position] != string.Empty)
                {
                    // Admits every non-empty slot, like the other loops that do not check the
                    // excluded type.
                    index = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, group, account, codes[position], StringTable.akd(-598176121) }));
                    if (index >= 0)
                    {
                        ApplyNumericOperation(rows, StringTable.akd(-598167364), valueSheet, records[index].GetMinimum(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598175936), valueSheet, records[index].GetLower(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598175916), valueSheet, records[index].GetUpper(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598175880), valueSheet, records[index].GetThreshold(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598167481), totalSheet, records[index].GetMinimum(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598167445), totalSheet, records[index].GetLower(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598167425), totalSheet, records[index].GetUpper(), false);
                        ApplyNumericOperation(rows, StringTable.akd(-598167549), totalSheet, records[index].GetThreshold(), false);
                        found = true;
                        totalLower = totalLower + records[index].GetLower();
                    }
                }
            }
            //----------------------
            for (position = 0; position < 4; position++)
            {
                if (types[position] != string.Empty)
                {
                    index = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, group, account, codes[position], StringTable.akd(-598193095) }));
                    if (index >= 0)
                    {
                        if (records[index].GetComment() != string.Empty)
                        {
                            ApplyRowOperation(rows, StringTable.akd(-598176112), labelSheet, records[index].GetComment());
                        }
                        else
                        {
                            ApplyRowOperation(rows, StringTable.akd(-598176112), labelSheet, StringTable.akd(-598193807));
                        }
                        // adjustment holds the record's maximum; the cached values feed both
                        // sheets and the totalLower sum.
                        minimum = records[index].GetMinimum();
                        adjustment = records[index].GetMaximum();
                        lower = records[index].GetLower();
                        upper = records[index].GetUpper();
                        threshold = records[index].GetThreshold();
                        // The combined entry is written only when minimum plus maximum is
                        // positive. For example, minimum 5 and maximum -2 give 3, which is
                        // written, while both zero leave the entry unwritten.
                        if (minimum + adjustment > 0.00)
                        {
                            ApplyRowOperation(rows, StringTable.akd(-598176092), valueSheet, formatter.FormatFixed(minimum + adjustment, 0));
                        }
                        // A zero maximum writes a fixed text, a positive one writes its formatted
                        // value, and a negative one leaves the entry unwritten; with minimum 5 and
                        // maximum -2, only the combined entry appears.
                        if (records[index].GetMaximum() == 0.00)
                        {
                            ApplyRowOperation(rows, StringTable.akd(-598176440), valueSheet, StringTable.akd(-598193807));
                        }
                        else if (adjustment > 0.00)
                        {
                            ApplyRowOperation(rows, StringTable.akd(-598176440), valueSheet, adjustment > 0.00 ? formatter.FormatFixed(adjustment, 0) : StringTable.akd(-598193807));
                        }
                        ApplyRowOperation(rows, StringTable.akd(-598176420), valueSheet, formatter.FormatFixed(minimum, 0));
                        ApplyRowOperation(rows, StringTable.akd(-598176416), valueSheet, formatter.FormatFixed(lower, 0));
                        ApplyRowOperation(rows, StringTable.akd(-598176396), valueSheet, formatter.FormatFixed(upper, 0));
                        ApplyRowOperation(rows, StringTable.akd(-598176488), valueSheet, formatter.FormatFixed(threshold, 0));
                        // Total entries receive the same zero-decimal text as the value entries.
                        ApplyRowOperation(rows, StringTable.akd(-598167481), totalSheet, formatter.FormatFixed(minimum, 0));
                        ApplyRowOperation(rows, StringTable.akd(-598167445), totalSheet, formatter.FormatFixed(lower, 0));
                        ApplyRowOperation(rows, StringTable.akd(-598167425), totalSheet, formatter.FormatFixed(upper, 0));
                        ApplyRowOperation(rows, StringTable.akd(-598167549), totalSheet, formatter.FormatFixed(threshold, 0));
                        found = true;
                        totalLower = totalLower + lower;
                    }
                }
            }
        }
        else
        {
            for (position = 0; position < 4; position++)
            {
                if (types[position] != string.Empty && types[position] != StringTable.akd(-598194769))
                {
                    // A single suffix serves both outcomes of the maximum test below.
                    index = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, group, account, codes[position], StringTable.akd(-598176468) }));
                    if (index >= 0)
                    {
                        // Only records with a positive maximum get the comment, the combined
                        // value, the value figures and the totals. The rest write four value
                        // entries and add to totalLower without setting found.
                        if (records[index].GetMaximum() > 0.00)
                        {
                            if (records[index].GetComment() == string.Empty)
                            {
                                ApplyRowOperation(rows, StringTable.akd(-598176112), labelSheet, StringTable.akd(-598193807));
                            }
                            else
                            {
                                ApplyRowOperation(rows, StringTable.akd(-598176112), labelSheet, records[index].GetComment());
                            }
                            // The combined value goes to labelSheet here, while the other figures
                            // go to valueSheet.
                            ApplyNumericOperation(rows, StringTable.akd(-598176092), labelSheet, records[index].GetMinimum() + records[index].GetMaximum(), false);
                            if (records[index].GetMaximum() == 0.00)
                            {
                                ApplyRowOperation(rows, StringTable.akd(-598176440), valueSheet, StringTable.akd(-598193807));
                            }
                            else
                            {
                                ApplyNumericOperation(rows, StringTable.akd(-598176440), valueSheet, records[index].GetMaximum(), false);
                            }
                            ApplyNumericOperation(rows, StringTable.akd(-598176420), valueSheet, records[index].GetMinimum(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598176416), valueSheet, records[index].GetLower(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598176396), valueSheet, records[index].GetUpper(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598176488), valueSheet, records[index].GetThreshold(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598167481), totalSheet, records[index].GetMinimum(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598167445), totalSheet, records[index].GetLower(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598167425), totalSheet, records[index].GetUpper(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598167549), totalSheet, records[index].GetThreshold(), false);
                            found = true;
                            totalLower = totalLower + records[index].GetLower();
                        }
                        else
                        {
                            ApplyNumericOperation(rows, StringTable.akd(-598167364), valueSheet, records[index].GetMinimum(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598175936), valueSheet, records[index].GetLower(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598175916), valueSheet, records[index].GetUpper(), false);
                            ApplyNumericOperation(rows, StringTable.akd(-598175880), valueSheet, records[index].GetThreshold(), false);
                            totalLower = totalLower + records[index].GetLower();
                        }
                    }
                }
            }
        }
        //--------------
        for (position = 0; position < 4; position++)
        {
            if (types[position] != string.Empty)
            {
                // The suffix looked up first wins; the second suffix below is tried only when this
                // one finds nothing for the slot.
                index = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, group, account, codes[position], StringTable.akd(-598194939) }));
                if (index >= 0)
                {
                    if (records[index].GetComment() != string.Empty)
                    {
                        ApplyRowOperation(rows, StringTable.akd(-598176112), labelSheet, records[index].GetComment());
                    }
                    else
                    {
                        ApplyRowOperation(rows, StringTable.akd(-598176112), labelSheet, StringTable.akd(-598193807));
                    }
                    // The combined, maximum and minimum figures are written under two key groups.
                    ApplyNumericOperation(rows, StringTable.akd(-598176092), valueSheet, records[index].GetMinimum() + records[index].GetMaximum(), true);
                    ApplyNumericOperation(rows, StringTable.akd(-598176440), valueSheet, records[index].GetMaximum(), true);
                    ApplyNumericOperation(rows, StringTable.akd(-598176420), valueSheet, records[index].GetMinimum(), true);
                    ApplyNumericOperation(rows, StringTable.akd(-598176455), valueSheet, records[index].GetMinimum() + records[index].GetMaximum(), true);
                    ApplyNumericOperation(rows, StringTable.akd(-598176307), valueSheet, records[index].GetMaximum(), true);
                    ApplyNumericOperation(rows, StringTable.akd(-598176303), valueSheet, records[index].GetMinimum(), true);
                    // Chooses between the same two total keys as the field test on the main query,
                    // but from typeQueries for this slot.
                    if (typeQueries[position].FieldGet(StringTable.akd(-598167105)) == StringTable.akd(-598167475))
                    {
                        // FindRowIndex receives only the key, not a sheet. The Path of the row it
                        // finds is parsed with ParseDoubleInvariant and compared with the minimum,
                        // and the total is overwritten with the minimum only when the existing
                        // value is at least as large. For example, 120 against 80 writes 80, while
                        // 50 against 80 leaves 50; if no row is found, nothing is written.
                        rowIndex = FindRowIndex(rows, StringTable.akd(-598167481));
                        if (rowIndex >= 0 && formatter.ParseDoubleInvariant(rows[rowIndex].Path) >= records[index].GetMinimum())
                        {
                            ApplyNumericOperation(rows, StringTable.akd(-598167481), totalSheet, records[index].GetMinimum(), false);
                        }
                    }
                    else
                    {
                        rowIndex = FindRowIndex(rows, StringTable.akd(-598167364));
                        if (rowIndex >= 0 && formatter.ParseDoubleInvariant(rows[rowIndex].Path) >= records[index].GetMinimum())
                        {
                            ApplyNumericOperation(rows, StringTable.akd(-598167364), totalSheet, records[index].GetMinimum(), false);
                        }
                    }
                    // found is set on any match, whether or not the total was lowered.
                    found = true;
                }
                else
                {
                    // Fallback lookup with a second suffix, followed by the same writes and the
                    // same rule of only lowering the total.
                    index = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, group, account, codes[position], StringTable.akd(-598194914) }));
                    if (index >= 0)
                    {
                        if (records[index].GetComment() != string.Empty)
                        {
                            ApplyRowOperation(rows, StringTable.akd(-598176112), labelSheet, records[index].GetComment());
                        }
                        else
                        {
                            ApplyRowOperation(rows, StringTable.akd(-598176112), labelSheet, StringTable.akd(-598193807));
                        }
                        ApplyNumericOperation(rows, StringTable.akd(-598176092), valueSheet, records[index].GetMinimum() + records[index].GetMaximum(), true);
                        ApplyNumericOperation(rows, StringTable.akd(-598176440), valueSheet, records[index].GetMaximum(), true);
                        ApplyNumericOperation(rows, StringTable.akd(-598176420), valueSheet, records[index].GetMinimum(), true);
                        ApplyNumericOperation(rows, StringTable.akd(-598176455), valueSheet, records[index].GetMinimum(), true);
                        ApplyNumericOperation(rows, StringTable.akd(-598176307), valueSheet, records[index].GetMaximum(), true);
                        ApplyNumericOperation(rows, StringTable.akd(-598176303), valueSheet, records[index].GetMinimum(), true);
                        // Same per-slot key choice as in the primary lookup.
                        if (typeQueries[position].FieldGet(StringTable.akd(-598167105)) == StringTable.akd(-598167475))
                        {
                            rowIndex = FindRowIndex(rows, StringTable.akd(-598167481));
                            if (rowIndex >= 0 && formatter.ParseDoubleInvariant(rows[rowIndex].Path) >= records[index].GetMinimum())
                            {
                                ApplyNumericOperation(rows, StringTable.akd(-598167481), totalSheet, records[index].GetMinimum(), false);
                            }
                        }
                        else
                        {
                            rowIndex = FindRowIndex(rows, StringTable.akd(-598167364));
                            if (rowIndex >= 0 && formatter.ParseDoubleInvariant(rows[rowIndex].Path) >= records[index].GetMinimum())
                            {
                                ApplyNumericOperation(rows, StringTable.akd(-598167364), totalSheet, records[index].GetMinimum(), false);
                            }
                        }
                        found = true;
                    }
                }
            }
        }
    }
}
