/*
 * Fills a list of ReportRow2 rows, each found by its Id, with text built from a record and from
 * parameterized queries. BuildReport sums two values and a day count over a month window that may
 * reach into the previous year, turns them into per-day ratios and writes them beside record
 * fields and a summary value. ComputeAverage averages one field over up to six months before a
 * given month, reading the previous year's part from an archive database named by a setting.
 * FillDetailRows copies record columns into rows, picks an amount text by a type field, calling
 * ComputeAverage in one case, and then fills rows from period, history and extra queries. Every
 * write goes through SetRowValue, and each query is freed once its rows are read.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;

public sealed partial class ReportBuilder
{
    /// <summary>
    /// Runs up to three queries on previousConnection for the previous year and two or three on the
    /// class's connection for the current year, all with the same parameter shape. The first query
    /// of each period gives a value and a day count, the second gives another value, and the third
    /// only tests whether any row exists. The sums from both periods are divided by the combined
    /// day count. Results and record fields are then written into rows by Id, and a summary query
    /// fills one last row.
    /// </summary>
    public void BuildReport(
        List<ReportRow2> rows,
        MyConnect previousConnection,
        MyQuery record,
        string year,
        string month,
        string startMonth)
    {
        List<QueryParameter> parameters;
        MyQuery query;
        string currentToMonth;
        string previousFromMonth;
        double totalDays;
        string periodQueryText;
        string currentFromMonth;
        string previousYear;
        string previousToMonth;
        double secondRatio;
        double firstRatio;
        bool flagFound;
        // startMonth acts as an offset against month below, not as a calendar month. Every number
        // used here comes through ParseIntOrZero.
        int startMonthNumber = formatter.ParseIntOrZero(startMonth);
        // The previous year is year minus one, padded to four digits for use as a query parameter
        // and in the period label.
        previousYear = formatter.PadNumber(formatter.ParseIntOrZero(year) - 1, 4);
        flagFound = false;
        string periodText;
        MyQuery summaryQuery;
        double previousSecond;
        double previousFirst;
        double currentSecond;
        double currentFirst;
        string summaryQueryText = StringTable.akd(-598138043);
        periodQueryText = StringTable.akd(-598137954);
        parameters = new List<QueryParameter>();
        // A negative difference means the window starts in the previous year. Example: month 3 and
        // startMonth 9 give 12 − (9 − 3 − 1) = 7, so the previous part starts at "07" and the
        // current part ends at month 3.
        if (formatter.ParseIntOrZero(month) - startMonthNumber < 0)
        {
            // The previous part runs from this month to a fixed end month, and the current part
            // starts at a fixed month and ends at the requested month.
            previousFromMonth = formatter.PadNumber(12 - (startMonthNumber - formatter.ParseIntOrZero(month) - 1), 2);
            previousToMonth = StringTable.akd(-598196934);
            currentFromMonth = StringTable.akd(-598180521);
            currentToMonth = month;
        }
        else
        {
            // Empty previous months mark a window that lies wholly in the current year; the check
            // before the period label relies on this. Example: month 8 and startMonth 3 give a
            // current start of 8 − 3 + 1 = 6, padded to "06". When month equals startMonth, the
            // start is month 1.
            previousFromMonth = string.Empty;
            previousToMonth = string.Empty;
            currentFromMonth = formatter.PadNumber(formatter.ParseIntOrZero(month) - startMonthNumber + 1, 2);
            currentToMonth = month;
        }
        // totalDays takes day counts from both periods' first queries, so it must start at zero
        // before either runs.
        currentSecond = 0;
        currentFirst = 0;
        totalDays = 0;
        previousSecond = 0;
        previousFirst = 0;
        // With no previous connection, both previous values stay 0 and flagFound stays false, so
        // the check query on the current connection will run.
        if (previousConnection != null)
        {
            // One parameter list is reused for every query, so it is cleared before each new set.
            // The two month parameters share one name, so only the order of the Add calls tells
            // from and to apart; keep from before to.
            parameters.Clear();
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598192230),
                    Value = record.FieldGet(StringTable.akd(-598192960))
                });
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598179845),
                    Value = previousYear
                });
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598179959),
                    Value = previousFromMonth
                });
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598179959),
                    Value = previousToMonth
                });
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598180127),
                    Value = StringTable.akd(-598194852)
                });
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598180127),
                    Value = StringTable.akd(-598194852)
                });
            // For the first two queries of each period, the query text's format placeholder is
            // filled with an empty string; only the existence check inserts an extra fragment.
            query = previousConnection.AddQuery(
                string.Format(
                    periodQueryText,
                    string.Empty),
                parameters,
                true);
            // Status is true only when a row came back. Without a row, both the value and the day
            // count are left out, which lowers the divisor used later.
            if (query.Status)
            {
                previousFirst = query.FieldGetDouble(StringTable.akd(-598196904));
                totalDays += query.FieldGetDouble(StringTable.akd(-598138115));
            }
            // The query is freed before the variable is reused, so each result is released exactly
            // once.
            query.FreeQuery();
            parameters.Clear();
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598192230),
                    Value = record.FieldGet(StringTable.akd(-598192960))
                });
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598179845),
                    Value = previousYear
                });
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598179959),
                    Value = previousFromMonth
                });
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598179959),
                    Value = previousToMonth
                });
            // The second query differs from the first only in the value given under the last
            // parameter name. It supplies previousSecond and adds no days.
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598180127),
                    Value = StringTable.akd(-598117004)
                });
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598180127),
                    Value = StringTable.akd(-598117004)
                });
            query = previousConnection.AddQuery(
                string.Format(
                    periodQueryText,
                    string.Empty),
                parameters,
                true);
            if (query.Status)
            {
                previousSecond = query.FieldGetDouble(StringTable.akd(-598196904));
            }
            query.FreeQuery();
            parameters.Clear();
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598192230),
                    Value = record.FieldGet(StringTable.akd(-598192960))
                });
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598179845),
                    Value = previousYear
                });
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598179959),
                    Value = previousFromMonth
                });
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598179959),
                    Value = previousToMonth
                });
            // The existence check passes two different values under the same name and inserts an
            // extra text fragment into the query. Only whether a row exists is used.
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598180127),
                    Value = StringTable.akd(-598138231)
                });
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598180127),
                    Value = StringTable.akd(-598138238)
                });
            query = previousConnection.AddQuery(
                string.Format(
                    periodQueryText,
                    StringTable.akd(-598138209)),
                parameters,
                true);
            if (query.Status)
            {
                flagFound = true;
            }
            query.FreeQuery();
        }
        // The current-year queries always run on the class's connection, using year and the
        // current from and to months.
        parameters.Clear();
        parameters.Add(
            new QueryParameter()
            {
                Name = StringTable.akd(-598192230),
                Value = record.FieldGet(StringTable.akd(-598192960))
            });
        parameters.Add(
            new QueryParameter()
            {
                Name = StringTable.akd(-598179845),
                Value = year
            });
        parameters.Add(
            new QueryParameter()
            {
                Name = StringTable.akd(-598179959),
                Value = currentFromMonth
            });
        parameters.Add(
            new QueryParameter()
            {
                Name = StringTable.akd(-598179959),
                Value = currentToMonth
            });
        parameters.Add(
            new QueryParameter()
            {
                Name = StringTable.akd(-598180127),
                Value = StringTable.akd(-598194852)
            });
        parameters.Add(
            new QueryParameter()
            {
                Name = StringTable.akd(-598180127),
                Value = StringTable.akd(-598194852)
            });
        query = connection.AddQuery(
            string.Format(
                periodQueryText,
                string.Empty),
            parameters,
            true);
        if (query.Status)
        {
            currentFirst = query.FieldGetDouble(StringTable.akd(-598196904));
            // Current-period days are added to any previous-period days, so the ratios below cover
            // the whole window.
            totalDays += query.FieldGetDouble(StringTable.akd(-598138115));
        }
        query.FreeQuery();
        parameters.Clear();
        parameters.Add(
            new QueryParameter()
            {
                Name = StringTable.akd(-598192230),
                Value = record.FieldGet(StringTable.akd(-598192960))
            });
        parameters.Add(
            new QueryParameter()
            {
                Name = StringTable.akd(-598179845),
                Value = year
            });
        parameters.Add(
            new QueryParameter()
            {
                Name = StringTable.akd(-598179959),
                Value = currentFromMonth
            });
        parameters.Add(
            new QueryParameter()
            {
                Name = StringTable.akd(-598179959),
                Value = currentToMonth
            });
        parameters.Add(
            new QueryParameter()
            {
                Name = StringTable.akd(-598180127),
                Value = StringTable.akd(-598117004)
            });
        parameters.Add(
            new QueryParameter()
            {
                Name = StringTable.akd(-598180127),
                Value = StringTable.akd(-598117004)
            });
        query = connection.AddQuery(
            string.Format(
                periodQueryText,
                string.Empty),
            parameters,
            true);
        if (query.Status)
        {
            currentSecond = query.FieldGetDouble(StringTable.akd(-598196904));
        }
        // This result is released through the connection instead of being freed on the query
        // itself.
        connection.FreeQuery(query);
        // The current-year existence check runs only when the previous-year check found nothing,
        // so a match in either year sets the flag.
        if (flagFound == false)
        {
            parameters.Clear();
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598192230),
                    Value = record.FieldGet(StringTable.akd(-598192960))
                });
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598179845),
                    Value = year
                });
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598179959),
                    Value = currentFromMonth
                });
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598179959),
                    Value = currentToMonth
                });
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598180127),
                    Value = StringTable.akd(-598138231)
                });
            parameters.Add(
                new QueryParameter()
                {
                    Name = StringTable.akd(-598180127),
                    Value = StringTable.akd(-598138238)
                });
            query = connection.AddQuery(
                string.Format(
                    periodQueryText,
                    StringTable.akd(-598138209)),
                parameters,
                true);
            if (query.Status)
            {
                flagFound = true;
            }
            query.FreeQuery();
        }
        // Each ratio is the sum of the previous and current values divided by totalDays, or 0 when
        // no days were counted. Example: 10 + 20 over 60 days gives 0.5.
        secondRatio = previousSecond;
        secondRatio += currentSecond;
        secondRatio = totalDays != 0 ? secondRatio / totalDays : 0;
        firstRatio = previousFirst;
        firstRatio += currentFirst;
        firstRatio = totalDays != 0 ? firstRatio / totalDays : 0;
        // A non-empty previous start month means the window crosses years. The label then runs
        // from previousYear/previousFromMonth to year/currentToMonth; otherwise both ends use
        // year.
        if (previousFromMonth != string.Empty)
        {
            periodText = string.Format(
                labels.Localize(StringTable.akd(-598138184)),
                previousYear,
                previousFromMonth,
                year,
                currentToMonth);
        }
        else
        {
            periodText = string.Format(
                labels.Localize(StringTable.akd(-598138184)),
                year,
                currentFromMonth,
                year,
                currentToMonth);
        }
        // Both ratio rows use the same number format, separator and period label.
        SetRowValue(
            rows,
            StringTable.akd(-598204975),
            firstRatio.ToString(StringTable.akd(-598192888))
                + StringTable.akd(-598138546)
                + periodText);
        SetRowValue(
            rows,
            StringTable.akd(-598117889),
            secondRatio.ToString(StringTable.akd(-598192888))
                + StringTable.akd(-598138546)
                + periodText);
        // The row gets one of two localized texts, chosen by whether a record field equals a fixed
        // value.
        SetRowValue(
            rows,
            StringTable.akd(-598137910),
            record.FieldGet(StringTable.akd(-598177627))
                == StringTable.akd(-598180542)
                    ? labels.Localize(StringTable.akd(-598138513))
                    : labels.Localize(StringTable.akd(-598138529)));
        SetRowValue(
            rows,
            StringTable.akd(-598130642),
            record.FieldGet(StringTable.akd(-598180562)));
        SetRowValue(
            rows,
            StringTable.akd(-598130627),
            formatter.FormatDate(record.FieldGetDate(StringTable.akd(-598192612))));
        SetRowValue(
            rows,
            StringTable.akd(-598130484),
            record.FieldGet(StringTable.akd(-598192598)));
        SetRowValue(
            rows,
            StringTable.akd(-598130466),
            record.FieldGet(StringTable.akd(-598192388)));
        SetRowValue(
            rows,
            StringTable.akd(-598123578),
            record.FieldGet(StringTable.akd(-598192643)));
        SetRowValue(
            rows,
            StringTable.akd(-598123563),
            record.FieldGet(StringTable.akd(-598192484))
                + StringTable.akd(-598193052)
                + record.FieldGet(StringTable.akd(-598192470))
                + StringTable.akd(-598184856)
                + record.FieldGet(StringTable.akd(-598192456)));
        // A date whose Year is 1 is the DateTime default and counts as unset, so the second date
        // is appended only when it has been set.
        SetRowValue(
            rows,
            StringTable.akd(-598137734),
            formatter.FormatDate(record.FieldGetDate(StringTable.akd(-598192418)))
                + StringTable.akd(-598194988)
                + (record.FieldGetDate(StringTable.akd(-598192877)).Year != 1
                    ? formatter.FormatDate(record.FieldGetDate(StringTable.akd(-598192877)))
                    : string.Empty));
        SetRowValue(
            rows,
            StringTable.akd(-598137892),
            record.FieldGet(StringTable.akd(-598193081)));
        SetRowValue(
            rows,
            StringTable.akd(-598137876),
            string.Format(
                StringTable.akd(-598184870),
                record.FieldGet(StringTable.akd(-598204997)),
                record.FieldGet(StringTable.akd(-598205331))));
        SetRowValue(
            rows,
            StringTable.akd(-598137862),
            string.Format(
                labels.Localize(StringTable.akd(-598138511)),
                record.FieldGetDouble(StringTable.akd(-598200968))
                    .ToString(StringTable.akd(-598192888))));
        // The row text reports whether either existence check found a row.
        SetRowValue(
            rows,
            StringTable.akd(-598137972),
            flagFound != false
                ? labels.Localize(StringTable.akd(-598138577))
                : labels.Localize(StringTable.akd(-598138619)));
        // The summary query uses its own parameter list with different parameter names, keyed by
        // the record's code and the current year.
        MyConnect summaryConnection = connection;
        string summaryText = summaryQueryText;
        List<QueryParameter> summaryParameters = new List<QueryParameter>();
        summaryParameters.Add(
            new QueryParameter()
            {
                Name = StringTable.akd(-598192244),
                Value = record.FieldGet(StringTable.akd(-598192960))
            });
        summaryParameters.Add(
            new QueryParameter()
            {
                Name = StringTable.akd(-598192216),
                Value = year
            });
        summaryQuery = summaryConnection.AddQuery(
            summaryText,
            summaryParameters,
            true);
        // Without a summary row, the row is blanked rather than left with an earlier value.
        if (summaryQuery.Status)
        {
            SetRowValue(
                rows,
                StringTable.akd(-598137106),
                summaryQuery.FieldGetDouble(StringTable.akd(-598198012)).ToString(StringTable.akd(-598192888)));
        }
        else
        {
            SetRowValue(
                rows,
                StringTable.akd(-598137106),
                string.Empty);
        }
        summaryQuery.FreeQuery();
    }
    /// <summary>
    /// Blanks every row from index 6 on and keeps the first six. A list with six rows or fewer is
    /// left unchanged.
    /// </summary>
    public void ClearTrailingRows2(List<ReportRow2> rows)
    {
        for (int index = 6; index < rows.Count; index++)
        {
            rows[index].SetValue(string.Empty);
        }
    }

    /// <summary>
    /// Averages one query field over a window that ends at the month before month. The window
    /// reaches back into the previous year when month is 6 or less. Both periods add to the same
    /// total and count, so the result is a row-weighted mean. With no rows at all, 0 is returned.
    /// </summary>
    public double ComputeAverage(string code, string year, string month)
    {
        MyQuery query;
        double count;
        double total;
        MyConnect archiveConnection;
        double average;
        int previousYear = formatter.ParseIntOrZero(year) - 1;
        string queryText;
        string archivePath;
        // Example: month 4 gives previous-year months 10..12 and current months 1..3. Month 9
        // gives current months 3..8, and the previous-year values go unused.
        int previousFromMonth = 12 - (6 - formatter.ParseIntOrZero(month));
        int previousToMonth = 12;
        int currentYear = formatter.ParseIntOrZero(year);
        int currentFromMonth = formatter.ParseIntOrZero(month) > 6 ? formatter.ParseIntOrZero(month) - 6 : 1;
        int currentToMonth = formatter.ParseIntOrZero(month) - 1;
        queryText = StringTable.akd(-598138569);
        string settingText;
        // The archive database path is read from a setting whose key ends with the previous year,
        // padded to four digits.
        archivePath = ReadSettingValue(
            StringTable.akd(-598198938) + formatter.PadNumber(previousYear, 4),
            out settingText);
        total = 0;
        count = 0;
        // The archive is opened only when the window reaches into the previous year and the path
        // names an existing file.
        if (formatter.ParseIntOrZero(month) <= 6 && FileSystemHelper.TryFileExists(archivePath) == true)
        {
            // The archive connection reuses the current connection's database type, server and
            // credentials, with the archive path as its database.
            archiveConnection = new MyConnect(
                connection.GetDatabaseType(),
                connection.GetServerAddress(),
                archivePath,
                connection.GetLoginName(),
                connection.GetPassword(),
                string.Empty);
            if (archiveConnection.Connect(
                connection.GetLoginName(),
                connection.GetPassword(),
                string.Empty,
                string.Empty))
            {
                // The query runs only if the archive has the expected table. Otherwise the
                // previous-year part adds nothing to the total or the count.
                if (archiveConnection != null && archiveConnection.TableExist(
                    StringTable.akd(-598128681)))
                {
                    MyConnect archiveSource = archiveConnection;
                    string archiveQueryText = queryText;
                    List<QueryParameter> archiveParameters = new List<QueryParameter>();
                    archiveParameters.Add(
                        new QueryParameter()
                        {
                            Name = StringTable.akd(-598118541),
                            Value = code
                        });
                    archiveParameters.Add(
                        new QueryParameter()
                        {
                            Name = StringTable.akd(-598118655),
                            Value = formatter.PadNumber(
                                previousYear,
                                4)
                        });
                    archiveParameters.Add(
                        new QueryParameter()
                        {
                            Name = StringTable.akd(-598118625),
                            Value = formatter.PadNumber(
                                previousFromMonth,
                                2)
                        });
                    archiveParameters.Add(
                        new QueryParameter()
                        {
                            Name = StringTable.akd(-598118625),
                            Value = formatter.PadNumber(
                                previousToMonth,
                                2)
                        });
                    query = archiveSource.AddQuery(
                        archiveQueryText,
                        archiveParameters,
                        true);
                    // Each returned row adds its field to total and one to count, and Skip moves
                    // to the next row until Status turns false.
                    while (query.Status)
                    {
                        total += query.FieldGetDouble(StringTable.akd(-598200713));
                        count++;
                        query.Skip();
                    }
                    query.FreeQuery();
                }
            }
            // Disconnect runs whenever the archive connection was created, including when Connect
            // returned false.
            archiveConnection.Disconnect();
        }
        MyConnect currentSource = connection;
        string currentQueryText = queryText;
        List<QueryParameter> currentParameters = new List<QueryParameter>();
        currentParameters.Add(
            new QueryParameter()
            {
                Name = StringTable.akd(-598118541),
                Value = code
            });
        currentParameters.Add(
            new QueryParameter()
            {
                Name = StringTable.akd(-598118655),
                Value = formatter.PadNumber(
                    currentYear,
                    4)
            });
        currentParameters.Add(
            new QueryParameter()
            {
                Name = StringTable.akd(-598118625),
                Value = formatter.PadNumber(
                    currentFromMonth,
                    2)
            });
        currentParameters.Add(
            new QueryParameter()
            {
                Name = StringTable.akd(-598118625),
                Value = formatter.PadNumber(
                    currentToMonth,
                    2)
            });
        query = currentSource.AddQuery(
            currentQueryText,
            currentParameters,
            true);
        while (query.Status)
        {
            total += query.FieldGetDouble(StringTable.akd(-598200713));
            count++;
            query.Skip();
        }
        query.FreeQuery();
        // Example: rows 4, 5 and 9 give 18 / 3 = 6. A count of zero returns 0 instead of dividing.
        average = total;
        if (count != 0)
        {
            average /= count;
        }
        else
        {
            average = 0;
        }
        return average;
    }

    /// <summary>
    /// Fills the detail rows. It first copies every record column whose name matches a row Id. It
    /// then sets the amount rows by the record's type field, followed by date, name, address and
    /// lookup rows. After that it runs the period, history and extra queries on the class's
    /// connection. The values written later replace values copied in the first pass for the same
    /// Ids.
    /// </summary>
    public void FillDetailRows(
        List<ReportRow2> rows,
        MyQuery record,
        string period,
        DateTime printDate,
        string remark,
        DateTime remarkDate)
    {
        MyQuery periodQuery;
        MyQuery historyQuery;
        MyQuery extraQuery;
        double totalDays;
        int index;
        int number;
        int position;
        foreach (ReportRow2 row in rows)
        {
            // FieldPos returns a negative value when the record has no column named by the row Id,
            // and such rows are skipped.
            position = record.FieldPos(row.Id);
            if (position >= 0)
            {
                // The listed Ids are date columns. They are read as dates and formatted, while
                // every other column is copied as raw text.
                if (row.Id == StringTable.akd(-598192612)
                    || row.Id == StringTable.akd(-598192418)
                    || row.Id == StringTable.akd(-598192877)
                    || row.Id == StringTable.akd(-598192612)
                    || row.Id == StringTable.akd(-598138783)
                    || row.Id == StringTable.akd(-598138753)
                    || row.Id == StringTable.akd(-598138867))
                {
                    row.SetValue(
                        formatter.FormatDate(
                            record.FieldGetDate(
                                row.Id)));
                }
                else
                {
                    row.SetValue(
                        record.FieldGet(
                            position));
                }
            }
        }
        // The amount rows are set only for three type values. For any other type, they keep
        // whatever the first pass copied.
        if (record.FieldGet(StringTable.akd(-598200428)) == StringTable.akd(-598180521))
        {
            // When the first amount field is zero, the second amount field is used instead. An
            // average is added to it only if a date field is set.
            if (record.FieldGetDouble(StringTable.akd(-598115766)) == 0)
            {
                if (formatter.HasDate(record.FieldGetDate(StringTable.akd(-598192877))))
                {
                    // The average is computed for the record's code, for a year obtained through
                    // SaveEntry and for the month of the date field, padded to two digits.
                    double averageValue = ComputeAverage(
                        record.FieldGet(StringTable.akd(-598192960)),
                        SaveEntry(StringTable.akd(-598187662), null, null, null),
                        formatter.PadNumber(record.FieldGetDate(StringTable.akd(-598192877)).Month, 2));
                    // The same amount is written twice: once as a formatted number and once
                    // rounded and in words.
                    SetRowValue(
                        rows,
                        StringTable.akd(-598205509),
                        string.Format(
                            StringTable.akd(-598138853),
                            (record.FieldGetDouble(StringTable.akd(-598192743))
                                + averageValue)
                                .ToString(StringTable.akd(-598192888))));
                    SetRowValue(
                        rows,
                        StringTable.akd(-598205868),
                        string.Format(
                            StringTable.akd(-598138845),
                            formatter.NumberToWordsRounded(
                                record.FieldGetDouble(StringTable.akd(-598192743))
                                + averageValue)));
                }
                else
                {
                    SetRowValue(
                        rows,
                        StringTable.akd(-598205509),
                        string.Format(
                            StringTable.akd(-598138853),
                            record.FieldGetDouble(StringTable.akd(-598192743))
                                .ToString(StringTable.akd(-598192888))));
                    SetRowValue(
                        rows,
                        StringTable.akd(-598205868),
                        string.Format(
                            StringTable.akd(-598138845),
                            formatter.NumberToWordsRounded(
                                record.FieldGetDouble(StringTable.akd(-598192743)))));
                }
            }
            else
            {
                SetRowValue(
                    rows,
                    StringTable.akd(-598205509),
                    string.Format(
                        StringTable.akd(-598138853),
                        record.FieldGetDouble(StringTable.akd(-598115766))
                            .ToString(StringTable.akd(-598192888))));
                SetRowValue(
                    rows,
                    StringTable.akd(-598205868),
                    string.Format(
                        StringTable.akd(-598138845),
                        formatter.NumberToWordsRounded(
                            record.FieldGetDouble(StringTable.akd(-598115766)))));
            }
        }
        else if (record.FieldGet(StringTable.akd(-598200428)) == StringTable.akd(-598201556))
        {
            // This type uses a different number template from the other two branches but writes
            // the same pair of rows.
            SetRowValue(
                rows,
                StringTable.akd(-598205509),
                string.Format(
                    StringTable.akd(-598138818),
                    record.FieldGetDouble(StringTable.akd(-598192743))
                        .ToString(StringTable.akd(-598192888))));
            SetRowValue(
                rows,
                StringTable.akd(-598205868),
                string.Format(
                    StringTable.akd(-598138845),
                    formatter.NumberToWordsRounded(
                        record.FieldGetDouble(StringTable.akd(-598192743)))));
        }
        else if (record.FieldGet(StringTable.akd(-598200428)) == StringTable.akd(-598200414))
        {
            SetRowValue(
                rows,
                StringTable.akd(-598205509),
                string.Format(
                    StringTable.akd(-598138853),
                    record.FieldGetDouble(StringTable.akd(-598192743))
                        .ToString(StringTable.akd(-598192888))));
            SetRowValue(
                rows,
                StringTable.akd(-598205868),
                string.Format(
                    StringTable.akd(-598138845),
                    formatter.NumberToWordsRounded(
                        record.FieldGetDouble(StringTable.akd(-598192743)))));
        }
        // A printDate with Year 1 is the DateTime default, and the print date row is then left
        // unchanged.
        if (printDate.Year != 1)
        {
            SetRowValue(
                rows,
                StringTable.akd(-598138684),
                formatter.FormatDate(printDate));
        }
        // The name is cut to its first 45 characters. Shorter values are copied whole.
        if (record.FieldGet(StringTable.akd(-598205331)).Length > 45)
        {
            SetRowValue(
                rows,
                StringTable.akd(-598205331),
                record.FieldGet(StringTable.akd(-598205331))
                    .Substring(0, 45));
        }
        else
        {
            SetRowValue(
                rows,
                StringTable.akd(-598205331),
                record.FieldGet(StringTable.akd(-598205331)));
        }
        SetRowValue(
            rows,
            StringTable.akd(-598205278),
            string.Format(
                StringTable.akd(-598130575),
                record.FieldGet(StringTable.akd(-598192484)),
                record.FieldGet(StringTable.akd(-598192470)),
                record.FieldGet(StringTable.akd(-598192456))));
        // The field is multiplied by 5 before formatting. Example: 1.5 becomes 7.5.
        SetRowValue(
            rows,
            StringTable.akd(-598138646),
            string.Format(
                StringTable.akd(-598138637),
                (record.FieldGetDouble(StringTable.akd(-598200968)) * 5)
                    .ToString(StringTable.akd(-598193106))));
        if (formatter.HasDate(record.FieldGetDate(StringTable.akd(-598205431))))
        {
            SetRowValue(
                rows,
                StringTable.akd(-598205257),
                formatter.FormatDate(record.FieldGetDate(StringTable.akd(-598205431))));
        }
        else
        {
            SetRowValue(
                rows,
                StringTable.akd(-598205257),
                string.Empty);
        }
        // The number is rounded and spelled in words, with a fixed suffix appended.
        SetRowValue(
            rows,
            StringTable.akd(-598205602),
            formatter.NumberToWordsRounded(
                record.FieldGetDouble(StringTable.akd(-598205433)))
                + StringTable.akd(-598203059));
        // If the field differs from a fixed value, the row is filled from ReadQueryValue looked up
        // by that field. Otherwise, the row whose Id is the field's own name is blanked.
        if (record.FieldGet(StringTable.akd(-598205405)) != StringTable.akd(-598187976))
        {
            SetRowValue(
                rows,
                StringTable.akd(-598205597),
                ReadQueryValue(
                    StringTable.akd(-598205360),
                    StringTable.akd(-598204997),
                    record.FieldGet(
                        StringTable.akd(-598205405)),
                    StringTable.akd(-598205331),
                    null));
        }
        else
        {
            SetRowValue(
                rows,
                StringTable.akd(-598205405),
                string.Empty);
        }
        string historyQueryText = StringTable.akd(-598123430);
        string extraQueryText = StringTable.akd(-598168818);
        // Returns the record's period rows for the given period. Each row has a start and an end
        // number.
        periodQuery = connection.AddQuery(
            StringTable.akd(-598205673),
            new List<QueryParameter> {
                new QueryParameter() { Name = StringTable.akd(-598192902), Value = record.FieldGet(StringTable.akd(-598192960)) },
                new QueryParameter() { Name = StringTable.akd(-598193341), Value = period } },
            true);
        if (periodQuery.Status)
        {
            totalDays = 0;
            // Each row adds end − start + 1, so both ends count. Example: rows 1..15 and 16..31
            // give 15 + 16 = 31.
            while (periodQuery.Status)
            {
                totalDays += periodQuery.FieldGetDouble(StringTable.akd(-598193283))
                    - periodQuery.FieldGetDouble(StringTable.akd(-598193297))
                    + 1;
                periodQuery.Skip();
            }
            // The period rows are written only when the days total more than 30. In every branch,
            // the query is freed once.
            if (totalDays > 30)
            {
                index = 0;
                // The summing loop has already walked past the last row, so Refresh is called
                // before the rows are walked a second time.
                periodQuery.Refresh(false);
                // At most two rows are written, indexed 0 and 1. Each fills a start row and an end
                // row, whose Ids are built from a prefix, the index and a suffix.
                while (periodQuery.Status && index < 2)
                {
                    SetRowValue(
                        rows,
                        StringTable.akd(-598205694) + index.ToString(StringTable.akd(-598192888))
                            + StringTable.akd(-598138748),
                        string.Format(StringTable.akd(-598138734),
                            period,
                            periodQuery.FieldGet(StringTable.akd(-598193327)),
                            periodQuery.FieldGet(StringTable.akd(-598193297))));
                    SetRowValue(
                        rows,
                        StringTable.akd(-598205694) + index.ToString(StringTable.akd(-598192888))
                            + StringTable.akd(-598138716),
                        string.Format(StringTable.akd(-598138704),
                            period,
                            periodQuery.FieldGet(StringTable.akd(-598193327)),
                            periodQuery.FieldGet(StringTable.akd(-598193283))));
                    index++;
                    periodQuery.Skip();
                }
                periodQuery.FreeQuery();
            }
            else
            {
                periodQuery.FreeQuery();
            }
        }
        else
        {
            periodQuery.FreeQuery();
        }
        MyConnect historyConnection = connection;
        string historyText = historyQueryText;
        List<QueryParameter> historyParameters = new List<QueryParameter>();
        historyParameters.Add(
            new QueryParameter()
            {
                Name = StringTable.akd(-598163177),
                Value = record.FieldGet(StringTable.akd(-598192960))
            });
        historyQuery = historyConnection.AddQuery(
            historyText,
            historyParameters,
            true);
        // Up to five history rows fill the rows numbered 1 to 5. Rows past the fifth are ignored,
        // and slots without a matching query row keep their old values.
        if (historyQuery.Status)
        {
            number = 1;
            while (historyQuery.Status && number <= 5)
            {
                SetRowValue(
                    rows,
                    StringTable.akd(-598130878) + number.ToString(StringTable.akd(-598192888)),
                    historyQuery.FieldGet(StringTable.akd(-598176831)));
                SetRowValue(
                    rows,
                    StringTable.akd(-598130861) + number.ToString(StringTable.akd(-598192888)),
                    formatter.FormatDate(historyQuery.FieldGetDate(StringTable.akd(-598176877))));
                number++;
                historyQuery.Skip();
            }
        }
        historyQuery.FreeQuery();
        MyConnect extraConnection = connection;
        string extraText = extraQueryText;
        List<QueryParameter> extraParameters = new List<QueryParameter>();
        extraParameters.Add(
            new QueryParameter()
            {
                Name = StringTable.akd(-598176738),
                Value = record.FieldGet(StringTable.akd(-598192960))
            });
        extraQuery = extraConnection.AddQuery(
            extraText,
            extraParameters,
            true);
        // The extra row is set only when the query returns a row. Its Id and the column read share
        // the same name.
        if (extraQuery.Status)
        {
            SetRowValue(
                rows,
                StringTable.akd(-598176558),
                extraQuery.FieldGet(StringTable.akd(-598176558)));
        }
        // An empty remark blanks the remark row. Otherwise, the remark date is formatted and
        // combined with the remark text.
        if (remark == string.Empty)
        {
            SetRowValue(
                rows,
                StringTable.akd(-598130848),
                string.Empty);
        }
        else
        {
            SetRowValue(
                rows,
                StringTable.akd(-598130848),
                string.Format(StringTable.akd(-598130831),
                    formatter.FormatDate(remarkDate),
                    remark));
        }
        // The extra query is freed only after the remark row is written.
        extraQuery.FreeQuery();
    }
    /// <summary>
    /// Blanks every row from index 38 on and keeps the first 38. A shorter list is left unchanged.
    /// </summary>
    public void ClearDetailRows(List<ReportRow2> rows)
    {
        for (int index = 38; index < rows.Count; index++)
        {
            rows[index].SetValue(string.Empty);
        }
    }
    /// <summary>
    /// Sets the first row whose Id equals id and stops there. A later row with the same Id is never
    /// reached, and an Id with no match changes nothing.
    /// </summary>
    public void SetRowValue(
        List<ReportRow2> rows,
        string id,
        string value)
    {
        foreach (ReportRow2 row in rows)
        {
            if (row.Id == id)
            {
                row.SetValue(value);
                break;
            }
        }
    }
}
