using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

public sealed partial class ReportExporter
{
    public void ExportReport(Window owner, string folder, string code, string year, App.Records.ItemSelectionControl selection)
    {
        string line, queryFormat;
        int[] counts;
        string reportType, headerFormat, countFormat, rowFormat;
        string ids = configReader.JoinCheckedIds(selection.GetItems());
        // With nothing checked, the export returns silently, without a message.
        if (ids == string.Empty)
            return;

        FileWriter writer = null;
        Shared.MyQuery items = null;
        Shared.MyQuery rows = null;

        try
        {
            // This configured label becomes part of every generated file name.
            string label = configReader.SaveEntry(StringTable.Get(-598180885), null, null, null);
            headerFormat = StringTable.Get(-598163503);
            countFormat = StringTable.Get(-598163503);
            rowFormat = StringTable.Get(-598163487);
            int written = 0;
            reportType = StringTable.Get(-598169618);
            queryFormat = StringTable.Get(-598163466);
            string querySuffix = StringTable.Get(-598163909);
            counts = new int[9];

            items = connection.AddQuery(string.Format(StringTable.Get(-598163771), ids), new List<QueryParameter>(), true);
            while (items.Status)
            {
                rows = connection.AddQuery(string.Format(queryFormat, StringTable.Get(-598164146)), new List<QueryParameter>
                {
                    new QueryParameter{ Name = StringTable.Get(-598163697), Value = items.FieldGet(StringTable.Get(-598192960)) },
                    new QueryParameter{ Name = StringTable.Get(-598169887), Value = code },
                    new QueryParameter{ Name = StringTable.Get(-598169857), Value = year },
                    new QueryParameter{ Name = StringTable.Get(-598163627), Value = reportType }
                }, true);

                // Counting first means no file is created, and nothing is added to the written
                // tally, for an item with no data rows.
                int rowCount = rows.Status ? (int)rows.FieldGetDouble(StringTable.Get(-598164120)) : 0;
                // Released before the data query reuses the variable, so only the second query is
                // still open when the catch block runs.
                rows.FreeQuery();

                if (rowCount > 0)
                {
                    rows = connection.AddQuery(string.Format(queryFormat, StringTable.Get(-598186282)) + querySuffix, new List<QueryParameter>
                    {
                        new QueryParameter{ Name = StringTable.Get(-598163697), Value = items.FieldGet(StringTable.Get(-598192960)) },
                        new QueryParameter{ Name = StringTable.Get(-598169887), Value = code },
                        new QueryParameter{ Name = StringTable.Get(-598169857), Value = year },
                        new QueryParameter{ Name = StringTable.Get(-598163627), Value = reportType }
                    }, true);

                    if (rows.Status)
                    {
                        int number = 1;
                        int categories = 0;
                        // The extension is appended after ConvertSymbols, so only the generated
                        // name part goes through symbol conversion.
                        string fileName = formatter.ConvertSymbols(string.Format(StringTable.Get(-598164124), new object[]{reportType, code, year, label, items.FieldGet(StringTable.Get(-598180562))})) + StringTable.Get(-598164209);
                        fileName = Path.Combine(folder, fileName);

                        // Any earlier export with the same name is removed before it is recreated.
                        FileSystemHelper.TryDeleteFile(fileName);
                        writer = new FileWriter(fileName, 512);
                        if (writer.Open(FileMode.Create))
                        {
                            new MarkupTree();
                            // Files are written in Encoding.Default, which depends on the runtime
                            // and machine.
                            writer.SetEncoding(System.Text.Encoding.Default);
                            // Counts files opened, not rows written. The final message reports
                            // this number of files.
                            written++;

                            line = string.Format(headerFormat, StringTable.Get(-598164200), reportType);
                            writer.Write(line, 0, line.Length);

                            counts[0] = CountRows(items.FieldGet(StringTable.Get(-598192960)), code, year, reportType, StringTable.Get(-598164183));
                            counts[1] = CountRows(items.FieldGet(StringTable.Get(-598192960)), code, year, reportType, StringTable.Get(-598164192));
                            counts[2] = CountRows(items.FieldGet(StringTable.Get(-598192960)), code, year, reportType, StringTable.Get(-598164165));
                            counts[3] = CountRows(items.FieldGet(StringTable.Get(-598192960)), code, year, reportType, StringTable.Get(-598164174));
                            counts[4] = CountRows(items.FieldGet(StringTable.Get(-598192960)), code, year, reportType, StringTable.Get(-598164019));
                            counts[5] = CountRows(items.FieldGet(StringTable.Get(-598192960)), code, year, reportType, StringTable.Get(-598164028));
                            counts[6] = CountRows(items.FieldGet(StringTable.Get(-598192960)), code, year, reportType, StringTable.Get(-598164001));
                            counts[7] = CountRows(items.FieldGet(StringTable.Get(-598192960)), code, year, reportType, StringTable.Get(-598164010));
                            counts[8] = CountRows(items.FieldGet(StringTable.Get(-598192960)), code, year, reportType, StringTable.Get(-598163999));

                            // Only buckets with at least one row count as categories. The
                            // numbering below is consecutive over those alone: counts of {3, 0, 5}
                            // give rows numbered 1 and 2.
                            for (int i = 0; i < counts.Length; i++)
                                if (counts[i] > 0) categories++;

                            // The total line count is 4 fixed lines plus one per non-empty
                            // category and one per data row. The fixed lines are the report-type
                            // header, these two count lines and the item header. A rowCount of 10
                            // with 3 non-empty categories gives 17. The count assumes the data
                            // query returns as many rows as the count query reported.
                            line = string.Format(countFormat, StringTable.Get(-598163976), 4 + rowCount + categories);
                            writer.Write(line, 0, line.Length);
                            line = string.Format(countFormat, StringTable.Get(-598164083), categories);
                            writer.Write(line, 0, line.Length);

                            if (counts[0] > 0) { line = string.Format(rowFormat, StringTable.Get(-598164080), number++, reportType + StringTable.Get(-598164049), counts[0]); writer.Write(line, 0, line.Length); }
                            if (counts[1] > 0) { line = string.Format(rowFormat, StringTable.Get(-598164080), number++, reportType + StringTable.Get(-598164039), counts[1]); writer.Write(line, 0, line.Length); }
                            if (counts[2] > 0) { line = string.Format(rowFormat, StringTable.Get(-598164080), number++, reportType + StringTable.Get(-598164045), counts[2]); writer.Write(line, 0, line.Length); }
                            if (counts[3] > 0) { line = string.Format(rowFormat, StringTable.Get(-598164080), number++, reportType + StringTable.Get(-598164403), counts[3]); writer.Write(line, 0, line.Length); }
                            if (counts[4] > 0) { line = string.Format(rowFormat, StringTable.Get(-598164080), number++, reportType + StringTable.Get(-598164409), counts[4]); writer.Write(line, 0, line.Length); }
                            if (counts[5] > 0) { line = string.Format(rowFormat, StringTable.Get(-598164080), number++, reportType + StringTable.Get(-598164398), counts[5]); writer.Write(line, 0, line.Length); }
                            if (counts[6] > 0) { line = string.Format(rowFormat, StringTable.Get(-598164080), number++, reportType + StringTable.Get(-598164383), counts[6]); writer.Write(line, 0, line.Length); }
                            if (counts[7] > 0) { line = string.Format(rowFormat, StringTable.Get(-598164080), number++, reportType + StringTable.Get(-598164357), counts[7]); writer.Write(line, 0, line.Length); }
                            if (counts[8] > 0) { line = string.Format(rowFormat, StringTable.Get(-598164080), number++, reportType + StringTable.Get(-598164363), counts[8]); writer.Write(line, 0, line.Length); }

                            line = string.Format(headerFormat, StringTable.Get(-598164465), items.FieldGet(StringTable.Get(-598180562)));
                            writer.Write(line, 0, line.Length);

                            // Writes one line per data row, in the order the data query returns
                            // them, with the second field trimmed.
                            while (rows.Status)
                            {
                                line = string.Format(headerFormat, rows.FieldGet(StringTable.Get(-598164453)), rows.FieldGet(StringTable.Get(-598163599)).Trim());
                                writer.Write(line, 0, line.Length);
                                rows.Skip();
                            }
                            writer.Close();
                        }
                        else
                        {
                            DialogService.ShowMessage(owner, messages.Localize(StringTable.Get(-598180830)), string.Format(messages.Localize(StringTable.Get(-598161440)), fileName), MessageIcon.Error);
                        }
                    }
                    // Frees the data query, whether or not any rows came back.
                    rows.FreeQuery();
                }
                items.Skip();
            }
            items.FreeQuery();

            // An error is shown when no file could be written, including when every item had no
            // rows.
            if (written > 0)
                DialogService.ShowMessage(owner, messages.Localize(StringTable.Get(-598180837)), string.Format(messages.Localize(StringTable.Get(-598164439)), written, folder), MessageIcon.Information);
            else
                DialogService.ShowMessage(owner, messages.Localize(StringTable.Get(-598180830)), messages.Localize(StringTable.Get(-598164421)), MessageIcon.Error);
        }
        catch (Exception ex)
        {
            // Releases whatever was still open when the failure happened; the error text is shown
            // as is.
            writer?.Close();
            items?.FreeQuery();
            rows?.FreeQuery();
            DialogService.ShowMessage(owner, messages.Localize(StringTable.Get(-598180830)), ex.Message, MessageIcon.Error);
        }
    }

    /// <summary>
    /// Counts matching rows by stepping through them. An empty result gives 0.
    /// </summary>
    private int CountRows(string itemId, string code, string year, string reportType, string category)
    {
        int count;
        Shared.MyConnect conn = connection;
        string sql = StringTable.Get(-598164275);
        List<QueryParameter> parameters = new List<QueryParameter>();
        parameters.Add(new QueryParameter { Name = StringTable.Get(-598163697), Value = itemId });
        parameters.Add(new QueryParameter { Name = StringTable.Get(-598169887), Value = code });
        parameters.Add(new QueryParameter { Name = StringTable.Get(-598169857), Value = year });
        parameters.Add(new QueryParameter { Name = StringTable.Get(-598163627), Value = reportType });
        parameters.Add(new QueryParameter { Name = StringTable.Get(-598164453), Value = category });
        Shared.MyQuery query = conn.AddQuery(sql, parameters, true);
        if (query.Status)
        {
            count = 0;
            while (query.Status)
            {
                count++;
                query.Skip();
            }
        }
        else
        {
            count = 0;
        }
        query.FreeQuery();
        return count;
    }

    private void ReadSummaryValue(DbTransaction transaction, string code, string year, string key, string fieldName, ref double value)
    {
        Shared.MyConnect conn = connection;
        string sql = StringTable.Get(-598164724);
        List<QueryParameter> parameters = new List<QueryParameter>();
        parameters.Add(new QueryParameter { Name = StringTable.Get(-598169887), Value = code });
        // Reads the summary for the year before the one given, formatted to width 4 (e.g. "2024"
        // queries 2023).
        parameters.Add(new QueryParameter { Name = StringTable.Get(-598169857), Value = formatter.PadNumber(formatter.ParseIntOrZero(year) - 1, 4) });
        parameters.Add(new QueryParameter { Name = StringTable.Get(-598163613), Value = key });
        Shared.MyQuery query = conn.AddQuery(sql, parameters, true, transaction);
        if (query.Status)
            value = query.FieldGetDouble(fieldName);
        else
            value = 0d;
        query.FreeQuery();
    }

    /// <summary>
    /// On a miss, shows an error and returns a fixed fallback string instead of a row value.
    /// </summary>
    private string FindSortedIndex(List<ProfileInfo> rows, string key)
    {
        int index = FindRowIndex(rows, key);
        if (index >= 0)
            return rows[index].Path;

        DialogService.ShowMessage(mainWindow, messages.Localize(StringTable.Get(-598180830)), string.Format(StringTable.Get(-598164505), key), MessageIcon.Error);
        return StringTable.Get(-598183900);
    }

    /// <summary>
    /// The parameters arrive as second, third, first but are written first, second, third. Callers
    /// must pass them in the signature's order.
    /// </summary>
    private void FillRowFields(string prefix, List<ProfileInfo> rows, Shared.MyQuery query, string secondValue, string thirdValue, string firstValue)
    {
        string leadingCode = string.Empty, name = string.Empty, rest = string.Empty;
        string operation = StringTable.Get(-598188336);

        ApplyRowOperation(rows, string.Format(StringTable.Get(-598164568), prefix), operation, firstValue);
        ApplyRowOperation(rows, string.Format(StringTable.Get(-598164551), prefix), operation, secondValue);
        ApplyRowOperation(rows, string.Format(StringTable.Get(-598164554), prefix), operation, thirdValue);
        ApplyRowOperation(rows, string.Format(StringTable.Get(-598164921), prefix), operation, query.FieldGet(StringTable.Get(-598193081)));
        ApplyRowOperation(rows, string.Format(StringTable.Get(-598164908), prefix), operation, string.Empty);

        SplitLeadingCode(query.FieldGet(StringTable.Get(-598180562)).Trim(), ref leadingCode, ref name, ref rest);
        ApplyRowOperation(rows, string.Format(StringTable.Get(-598164891), prefix), operation, leadingCode);
        ApplyRowOperation(rows, string.Format(StringTable.Get(-598164878), prefix), operation, name);
        ApplyRowOperation(rows, string.Format(StringTable.Get(-598164989), prefix), operation, rest);
        
        ApplyRowOperation(rows, string.Format(StringTable.Get(-598164976), prefix), operation, formatter.FormatDateDotted(query.FieldGetDate(StringTable.Get(-598200361))));
        ApplyRowOperation(rows, string.Format(StringTable.Get(-598164959), prefix), operation, formatter.FormatDateDotted(query.FieldGetDate(StringTable.Get(-598200347))));
        ApplyRowOperation(rows, string.Format(StringTable.Get(-598164930), prefix), operation, query.FieldGet(StringTable.Get(-598156736)));
        ApplyRowOperation(rows, string.Format(StringTable.Get(-598164785), prefix), operation, query.FieldGet(StringTable.Get(-598156704)));
        ApplyRowOperation(rows, string.Format(StringTable.Get(-598164772), prefix), operation, query.FieldGet(StringTable.Get(-598164755)));
        ApplyRowOperation(rows, string.Format(StringTable.Get(-598164741), prefix), operation, query.FieldGet(StringTable.Get(-598156800)));
        // prefix must be at least two characters long, or this index throws. The extra field is
        // written only when the second character is 'G'.
        if (prefix[1] == 'G')
            ApplyRowOperation(rows, string.Format(StringTable.Get(-598164856), prefix), operation, StringTable.Get(-598201720));
    }

    /// <summary>
    /// Blanks a row whose value parses to 0, so it shows as empty. A missing key is ignored
    /// silently here.
    /// </summary>
    private void ClearZeroValue(List<ProfileInfo> rows, string key)
    {
        int index = FindRowIndex(rows, key);
        if (index >= 0 && formatter.ParseIntOrZero(rows[index].Path) == 0)
            rows[index].Path = string.Empty;
    }

    private int FindRowIndex(List<ProfileInfo> rows, string key)
    {
        // Binary search over rows already sorted by Host in the order string.CompareTo uses, which
        // is culture-sensitive. Rows sorted any other way can make present keys unreachable. With
        // duplicate keys, whichever matching entry the search lands on first is returned.
        int low = 0, high = rows.Count, count = rows.Count;
        int index, previous;
        index = (low + high) / 2;
        previous = index;
        while (index >= 0 && index < count)
        {
            if (rows[index].Host.CompareTo(key) < 0) low = index + 1;
            else if (rows[index].Host.CompareTo(key) > 0) high = index - 1;
            else if (rows[index].Host.CompareTo(key) == 0) break;

            index = (low + high) / 2;
            // When the midpoint repeats, the search has narrowed to nothing, so it stops and
            // reports -1.
            if (previous == index) { index = -1; break; }
            previous = index;
        }
        return index >= 0 && index < count ? index : -1;
    }

    private int FindSortedIndex(List<MeasurementRecord> records, string label)
    {
        // Same search as FindRowIndex, keyed on GetLabel(). The records must be sorted by label in
        // string.CompareTo order.
        int low = 0, high = records.Count, count = records.Count;
        int index, previous;
        index = (low + high) / 2;
        previous = index;
        while (index >= 0 && index < count)
        {
            if (records[index].GetLabel().CompareTo(label) < 0) low = index + 1;
            else if (records[index].GetLabel().CompareTo(label) > 0) high = index - 1;
            else if (records[index].GetLabel().CompareTo(label) == 0) break;

            index = (low + high) / 2;
            if (previous == index) { index = -1; break; }
            previous = index;
        }
        return index >= 0 && index < count ? index : -1;
    }

    private bool ApplyRowOperation(List<ProfileInfo> rows, string key, string operation, string value)
    {
        int index = FindRowIndex(rows, key);
        if (index >= 0)
        {
            // One fixed table string selects addition. Otherwise the first character picks
            // subtraction ('-') or assignment ('='). Any other operation changes nothing yet still
            // returns true. An empty operation that is not the addition string throws on the
            // character index.
            if (operation == StringTable.Get(-598197790))
            {
                // Both sides go through invariant parsing and the result is formatted with no
                // decimals, so fractional parts of the sum are not kept.
                rows[index].Path = formatter.FormatFixed(formatter.ParseDoubleInvariant(rows[index].Path) + formatter.ParseDoubleInvariant(value), 0);
                // When the result is zero and the value is a particular table string, that string
                // is stored instead of the formatted zero.
                if (formatter.ParseDoubleInvariant(rows[index].Path) == 0d && value == StringTable.Get(-598193807))
                    rows[index].Path = value;
            }
            else if (operation[0] == '-')
            {
                rows[index].Path = formatter.FormatFixed(formatter.ParseDoubleInvariant(rows[index].Path) - formatter.ParseDoubleInvariant(value), 0);
                if (formatter.ParseDoubleInvariant(rows[index].Path) == 0d && value == StringTable.Get(-598193807))
                    rows[index].Path = value;
            }
            else if (operation[0] == '=')
            {
                rows[index].Path = value;
            }
        }
        else
        {
            // A missing key is reported to the user for every call. The method then returns false,
            // with no row touched.
            DialogService.ShowMessage(mainWindow, messages.Localize(StringTable.Get(-598180830)), string.Format(StringTable.Get(-598164839), key, value), MessageIcon.Error);
        }
        return index >= 0;
    }

    private bool ApplyNumericOperation(List<ProfileInfo> rows, string key, string operation, double value, bool keepZero)
    {
        int index = FindRowIndex(rows, key);
        if (index >= 0)
        {
            if (operation == StringTable.Get(-598197790))
            {
                rows[index].Path = formatter.FormatFixed(formatter.ParseDoubleInvariant(rows[index].Path) + value, 0);
                // A zero result is replaced by a fixed table string only when keepZero is set.
                // Otherwise it stays as the formatted zero.
                if (formatter.ParseDoubleInvariant(rows[index].Path) == 0d & keepZero)
                    rows[index].Path = StringTable.Get(-598193807);
            }
            else if (operation[0] == '-')
            {
                rows[index].Path = formatter.FormatFixed(formatter.ParseDoubleInvariant(rows[index].Path) - value, 0);
                if (formatter.ParseDoubleInvariant(rows[index].Path) == 0d & keepZero)
                    rows[index].Path = StringTable.Get(-598193807);
            }
            else if (operation[0] == '=')
            {
                // Assigning zero writes one of two fixed table strings, chosen by keepZero, rather
                // than a formatted "0".
                rows[index].Path = value != 0d ? formatter.FormatFixed(value, 0) : (keepZero ? StringTable.Get(-598193807) : StringTable.Get(-598183900));
            }
        }
        else
        {
            DialogService.ShowMessage(mainWindow, messages.Localize(StringTable.Get(-598180830)), string.Format(StringTable.Get(-598164839), key, value), MessageIcon.Error);
        }
        return index >= 0;
    }

    /// <summary>
    /// Adds the count and the rounded amount onto the two given rows. When the query returns no
    /// row, nothing is changed.
    /// </summary>
    private void WriteTotals(DbTransaction transaction, List<ProfileInfo> rows, string countKey, string amountKey, string firstFilter, string secondFilter, string thirdFilter)
    {
        int count = 0;
        double amount = 0d;
        Shared.MyConnect conn = connection;
        string sql = StringTable.Get(-598165160);
        List<QueryParameter> parameters = new List<QueryParameter>();
        parameters.Add(new QueryParameter { Name = StringTable.Get(-598165205), Value = firstFilter });
        parameters.Add(new QueryParameter { Name = StringTable.Get(-598165191), Value = secondFilter });
        parameters.Add(new QueryParameter { Name = StringTable.Get(-598165193), Value = thirdFilter });
        Shared.MyQuery query = conn.AddQuery(sql, parameters, true, transaction);
        if (query.Status)
        {
            count = (int)query.FieldGetDouble(StringTable.Get(-598165051));
            amount = query.FieldGetDouble(StringTable.Get(-598165037));
            // Rounds the amount to the nearest thousand using integer division after adding 500:
            // 12499 gives 12 and 12500 gives 13. The cast drops any fraction first. A negative
            // total such as -1600 gives -1, because integer division truncates toward zero.
            amount = ((int)amount + 500) / 1000;
            ApplyRowOperation(rows, countKey, StringTable.Get(-598197790), formatter.FormatFixed(count, 0));
            ApplyRowOperation(rows, amountKey, StringTable.Get(-598197790), formatter.FormatFixed(amount, 0));
        }
        query.FreeQuery();
    }

    /// <summary>
    /// Drops '-', '.', '_' and '/': "12-34/5.6" becomes "123456". Other characters, spaces
    /// included, are kept.
    /// </summary>
    private string StripSeparators(string text)
    {
        string result = string.Empty;
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] != '-' && text[i] != '.' && text[i] != '_' && text[i] != '/')
                result += text[i];
        }
        return result;
    }

    private void SplitLeadingCode(string text, ref string prefix, ref string name, ref string rest)
    {
        int i;
        string[] prefixes = new string[] { StringTable.Get(-598165023), StringTable.Get(-598164993), StringTable.Get(-598165107), StringTable.Get(-598165113), StringTable.Get(-598165099), StringTable.Get(-598165073), StringTable.Get(-598165060), StringTable.Get(-598165427), StringTable.Get(-598165434), StringTable.Get(-598165420) };
        string upper = text.ToUpper();
        int spaceIndex, start = 0;
        prefix = string.Empty;
        rest = string.Empty;
        for (i = 0; i < prefixes.Length; i++)
        {
            // Matching ignores case, and the first entry in array order wins. An earlier prefix
            // therefore hides a later, longer one that begins with it.
            if (upper.Substring(0, prefixes[i].Length <= upper.Length ? prefixes[i].Length : upper.Length).ToUpper() == prefixes[i])
            {
                prefix = text.Substring(0, prefixes[i].Length <= upper.Length ? prefixes[i].Length : upper.Length);
                // Skips the matched prefix plus one following character. For a two-character
                // prefix, the name starts at index 3, capped at the text length.
                start = Math.Min((prefixes[i].Length <= upper.Length ? prefixes[i].Length : upper.Length) + 1, text.Length);
                break;
            }
        }
        spaceIndex = text.IndexOf(' ', start);
        // The name runs up to the next space and the rest is everything after it, trimmed. With no
        // later space, the whole remainder becomes the name, untrimmed.
        if (spaceIndex > 0)
        {
            name = text.Substring(start, spaceIndex - start).Trim();
            spaceIndex++;
            rest = text.Substring(spaceIndex).Trim();
        }
        else
        {
            name = text.Substring(start);
        }
    }

    private double QueryRangeValues(string code, string kind, string period, string unit, ref double value1, ref double value2, ref double value3, ref double value4)
    {
        List<QueryParameter> parameters;
        Shared.MyQuery query;
        double total = 0d;
        string sql, sqlWithKind = StringTable.Get(-598165408), sqlWithoutKind = StringTable.Get(-598165693);
        parameters = new List<QueryParameter>();
        value1 = 0d;

        // One fixed kind selects the query without a kind filter. The parameter list is built in
        // the order unit, code, [kind], period.
        if (kind == StringTable.Get(-598165599))
        {
            parameters.Clear();
            parameters.Add(new QueryParameter { Name = StringTable.Get(-598192230), Value = unit });
            parameters.Add(new QueryParameter { Name = StringTable.Get(-598179845), Value = code });
            parameters.Add(new QueryParameter { Name = StringTable.Get(-598180127), Value = period });
            sql = sqlWithoutKind;
        }
        else
        {
            sql = sqlWithKind;
            parameters.Add(new QueryParameter { Name = StringTable.Get(-598192230), Value = unit });
            parameters.Add(new QueryParameter { Name = StringTable.Get(-598179845), Value = code });
            parameters.Add(new QueryParameter { Name = StringTable.Get(-598179959), Value = kind });
            parameters.Add(new QueryParameter { Name = StringTable.Get(-598180127), Value = period });
        }

        query = connection.AddQuery(sql, parameters, true);
        if (query.Status)
        {
            total = query.FieldGetDouble(StringTable.Get(-598196904));
            value1 = query.FieldGetDouble(StringTable.Get(-598196908));
            value2 = query.FieldGetDouble(StringTable.Get(-598165576));
            value3 = query.FieldGetDouble(StringTable.Get(-598201444));
            value4 = query.FieldGetDouble(StringTable.Get(-598201302));
        }
        else
        {
            value1 = 0d;
            value2 = 0d;
            value3 = 0d;
            value4 = 0d;
        }
        query.FreeQuery();
        return total;
    }

    private double QueryPairValues(string code, string kindFrom, string kindTo, string period, string unit, ref double value1, ref double value2, ref double value3, ref double value4)
    {
        double total = 0d;
        string sql = StringTable.Get(-598165579);
        List<QueryParameter> parameters = new List<QueryParameter>();
        value1 = 0d;

        parameters.Add(new QueryParameter { Name = StringTable.Get(-598192230), Value = unit });
        parameters.Add(new QueryParameter { Name = StringTable.Get(-598179845), Value = code });
        // Both kinds are added in from-then-to order; the parameter list order is kept.
        parameters.Add(new QueryParameter { Name = StringTable.Get(-598179959), Value = kindFrom });
        parameters.Add(new QueryParameter { Name = StringTable.Get(-598179959), Value = kindTo });
        parameters.Add(new QueryParameter { Name = StringTable.Get(-598180127), Value = period });

        Shared.MyQuery query = connection.AddQuery(sql, parameters, true);
        if (query.Status)
        {
            total = query.FieldGetDouble(StringTable.Get(-598196904));
            value1 = query.FieldGetDouble(StringTable.Get(-598196908));
            value2 = query.FieldGetDouble(StringTable.Get(-598165576));
            value3 = query.FieldGetDouble(StringTable.Get(-598201444));
            value4 = query.FieldGetDouble(StringTable.Get(-598201302));
        }
        else
        {
            value1 = 0d;
            value2 = 0d;
            value3 = 0d;
            value4 = 0d;
        }
        query.FreeQuery();
        return total;
    }

    private double QueryTripleValues(string code, string kind, string period, string unit, string extra, ref double value1, ref double value2, ref double value3, ref double value4)
    {
        double total = 0d;
        string baseSql = StringTable.Get(-598165841), sql;
        List<QueryParameter> parameters = new List<QueryParameter>();
        value1 = 0d;
        sql = baseSql;

        parameters.Add(new QueryParameter { Name = StringTable.Get(-598192230), Value = unit });
        parameters.Add(new QueryParameter { Name = StringTable.Get(-598179845), Value = code });
        parameters.Add(new QueryParameter { Name = StringTable.Get(-598179959), Value = kind });
        parameters.Add(new QueryParameter { Name = StringTable.Get(-598180127), Value = period });
        // The extra filter is added last, after unit, code, kind and period.
        parameters.Add(new QueryParameter { Name = StringTable.Get(-598183914), Value = extra });

        Shared.MyQuery query = connection.AddQuery(sql, parameters, true);
        if (query.Status)
        {
            total = query.FieldGetDouble(StringTable.Get(-598196904));
            value1 = query.FieldGetDouble(StringTable.Get(-598196908));
            value2 = query.FieldGetDouble(StringTable.Get(-598165576));
            value3 = query.FieldGetDouble(StringTable.Get(-598201444));
            value4 = query.FieldGetDouble(StringTable.Get(-598201302));
        }
        else
        {
            value1 = 0d;
            value2 = 0d;
            value3 = 0d;
            value4 = 0d;
        }
        query.FreeQuery();
        return total;
    }

    public void LaunchProcess(Window owner, string arguments)
    {
        try
        {
            string folder = configReader.SaveEntry(StringTable.Get(-598166042), null, null, null);
            string exePath = Path.Combine(folder, StringTable.Get(-598166025));
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                UseShellExecute = false,
                WorkingDirectory = folder,
                FileName = exePath,
                Arguments = string.Format(arguments),
                CreateNoWindow = false,
                WindowStyle = ProcessWindowStyle.Maximized
            };
            Process.Start(startInfo);
        }
        catch (Exception ex)
        {
            DialogService.ShowMessage(owner, messages.Localize(StringTable.Get(-598180830)), ex.Message, MessageIcon.Error);
        }
    }

    private void WriteSummaryBlock(DbTransaction transaction, List<ProfileInfo> rows, string firstFilter, string secondFilter, string operation, string firstValue, string secondValue, string sql, bool skipTotals)
    {
        // These two rows are written with the caller's operation even when the query below returns
        // no row.
        ApplyRowOperation(rows, StringTable.Get(-598166114), operation, firstValue);
        ApplyRowOperation(rows, StringTable.Get(-598166112), operation, secondValue);

        Shared.MyConnect conn = connection;
        string querySql = sql;
        List<QueryParameter> parameters = new List<QueryParameter>();
        parameters.Add(new QueryParameter { Name = StringTable.Get(-598166094), Value = firstFilter });
        parameters.Add(new QueryParameter { Name = StringTable.Get(-598166464), Value = secondFilter });
        Shared.MyQuery query = conn.AddQuery(querySql, parameters, true, transaction);
        if (query.Status)
        {
            // Only strictly positive fields are applied. A zero or negative field leaves its row
            // as it was.
            if (query.FieldGetDouble(StringTable.Get(-598166434)) > 0d)
                ApplyRowOperation(rows, StringTable.Get(-598166420), operation, formatter.FormatFixed(query.FieldGetDouble(StringTable.Get(-598166434)), 0));
            if (query.FieldGetDouble(StringTable.Get(-598166416)) > 0d)
                ApplyRowOperation(rows, StringTable.Get(-598166514), operation, formatter.FormatFixed(query.FieldGetDouble(StringTable.Get(-598166416)), 0));
            if (query.FieldGetDouble(StringTable.Get(-598166510)) > 0d)
                ApplyRowOperation(rows, StringTable.Get(-598166496), operation, formatter.FormatFixed(query.FieldGetDouble(StringTable.Get(-598166510)), 0));
            if (query.FieldGetDouble(StringTable.Get(-598166476)) > 0d)
                ApplyRowOperation(rows, StringTable.Get(-598166334), operation, formatter.FormatFixed(query.FieldGetDouble(StringTable.Get(-598166476)), 0));
            if (query.FieldGetDouble(StringTable.Get(-598166314)) > 0d)
                ApplyRowOperation(rows, StringTable.Get(-598166300), operation, formatter.FormatFixed(query.FieldGetDouble(StringTable.Get(-598166314)), 0));
            if (query.FieldGetDouble(StringTable.Get(-598166392)) > 0d)
                ApplyRowOperation(rows, StringTable.Get(-598166394), operation, formatter.FormatFixed(query.FieldGetDouble(StringTable.Get(-598166392)), 0));
            if (query.FieldGetDouble(StringTable.Get(-598166358)) > 0d)
                ApplyRowOperation(rows, StringTable.Get(-598166344), operation, formatter.FormatFixed(query.FieldGetDouble(StringTable.Get(-598166358)), 0));
            if (query.FieldGetDouble(StringTable.Get(-598166708)) > 0d)
                ApplyRowOperation(rows, StringTable.Get(-598166694), operation, formatter.FormatFixed(query.FieldGetDouble(StringTable.Get(-598166708)), 0));
            // Each field is added to its own row key. The field name and the key are paired one to
            // one.
            if (query.FieldGetDouble(StringTable.Get(-598166674)) > 0d)
                ApplyRowOperation(rows, StringTable.Get(-598166660), operation, formatter.FormatFixed(query.FieldGetDouble(StringTable.Get(-598166674)), 0));
            if (query.FieldGetDouble(StringTable.Get(-598166784)) > 0d)
                ApplyRowOperation(rows, StringTable.Get(-598166754), operation, formatter.FormatFixed(query.FieldGetDouble(StringTable.Get(-598166784)), 0));
            if (query.FieldGetDouble(StringTable.Get(-598166750)) > 0d)
                ApplyRowOperation(rows, StringTable.Get(-598166736), operation, formatter.FormatFixed(query.FieldGetDouble(StringTable.Get(-598166750)), 0));
            if (query.FieldGetDouble(StringTable.Get(-598166588)) > 0d)
                ApplyRowOperation(rows, StringTable.Get(-598166574), operation, formatter.FormatFixed(query.FieldGetDouble(StringTable.Get(-598166588)), 0));
            if (query.FieldGetDouble(StringTable.Get(-598166554)) > 0d)
                ApplyRowOperation(rows, StringTable.Get(-598166540), operation, formatter.FormatFixed(query.FieldGetDouble(StringTable.Get(-598166554)), 0));
            if (query.FieldGetDouble(StringTable.Get(-598166632)) > 0d)
                ApplyRowOperation(rows, StringTable.Get(-598166634), operation, formatter.FormatFixed(query.FieldGetDouble(StringTable.Get(-598166632)), 0));
            if (query.FieldGetDouble(StringTable.Get(-598166598)) > 0d)
                ApplyRowOperation(rows, StringTable.Get(-598166968), operation, formatter.FormatFixed(query.FieldGetDouble(StringTable.Get(-598166598)), 0));
            if (query.FieldGetDouble(StringTable.Get(-598166948)) > 0d)
                ApplyRowOperation(rows, StringTable.Get(-598166934), operation, formatter.FormatFixed(query.FieldGetDouble(StringTable.Get(-598166948)), 0));
        }
        query.FreeQuery();

        if (!skipTotals)
        {
            // WriteTotals always adds, whatever operation this block was given. These first two
            // calls share their row keys, so both results accumulate into the same rows.
            WriteTotals(transaction, rows, StringTable.Get(-598166914), StringTable.Get(-598167038), firstFilter, secondFilter, StringTable.Get(-598194948));
            WriteTotals(transaction, rows, StringTable.Get(-598166914), StringTable.Get(-598167038), firstFilter, secondFilter, StringTable.Get(-598183876));
            WriteTotals(transaction, rows, StringTable.Get(-598167018), StringTable.Get(-598166982), firstFilter, secondFilter, StringTable.Get(-598183884));
            WriteTotals(transaction, rows, StringTable.Get(-598166834), StringTable.Get(-598166830), firstFilter, secondFilter, StringTable.Get(-598166810));
        }
    }
}
