/*
 * Builds lookup lists and report row sets, and reads and writes records through one shared
 * database connection. The connection, localizer and formatter are set up when an instance is
 * created and are shared by all its methods. Apart from OpenFilteredQuery, each method that opens
 * a query frees it before returning on its normal path; OpenFilteredQuery hands its open query to
 * the caller. Report data moves in paired steps: BuildReportRows or BuildSummaryRows creates rows
 * in a fixed order, each keyed by Id. FillDetailRows or FillSummaryRows then writes values into
 * those rows by Id from a source query. ClearExtraRows or ClearTrailingRows blanks every row after
 * the header rows, chosen by index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Shared;

public sealed partial class ReportBuilder
{
    /// <summary>
    /// Taken from the shared value store when the instance is created; the cast requires that the
    /// stored object be a MyConnect. Every query, insert and transaction in this class goes through
    /// this one connection.
    /// </summary>
    private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
    /// <summary>
    /// Built from a shared string value when the instance is created, and used to turn fixed keys
    /// into the Desc texts of the option lists and into report labels.
    /// </summary>
    private readonly LocalizedStrings labels = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
    /// <summary>
    /// Holds the padding, parsing, date, time and number-to-words helpers that the methods below
    /// use to format values.
    /// </summary>
    private readonly CommonHelpers formatter = new CommonHelpers();

    /// <summary>
    /// The constructor is empty because all set-up is done by the field initializers above, which
    /// read the shared values once for each new instance.
    /// </summary>
    public ReportBuilder() { }

    /// <summary>
    /// Joins the Ids of the checked items, wrapping each one in the same leading and trailing
    /// strings; unchecked items add nothing.
    /// </summary>
    public string JoinCheckedIds(ObservableCollection<ProbeResult> items)
    {
        string text = string.Empty;
        foreach (ProbeResult value in items)
        {
            if (value.Checked)
            {
                // Each checked Id is added with its own trailing string, so the result always ends
                // with one extra trailing part that is trimmed below.
                text = text + StringTable.Get(-598129567) + value.Id + StringTable.Get(-598129547);
            }
        }
        // When no item is checked, or the collection is empty, the text stays empty, so the
        // Substring call is skipped and an empty string is returned.
        if (text != string.Empty)
        {
            // Drops the final four characters, which removes what was appended after the last Id;
            // the strings added around each Id must stay consistent with this fixed count.
            text = text.Substring(0, text.Length - 4);
        }
        return text;
    }

    /// <summary>
    /// Runs a parameterized lookup with key and field as the two parameters. The value is returned
    /// through result, and the return value tells whether a row was found.
    /// </summary>
    public bool LookupField(string key, string field, ref string result)
    {
        string query = StringTable.Get(-598129663);
        List<QueryParameter> list = new List<QueryParameter>();
        QueryParameter parameter = new QueryParameter();
        parameter.Name = StringTable.Get(-598129458);
        parameter.Value = key;
        list.Add(parameter);
        parameter = new QueryParameter();
        parameter.Name = StringTable.Get(-598129444);
        parameter.Value = field;
        list.Add(parameter);
        MyQuery myQuery = connection.AddQuery(query, list, true);
        // The status is saved before FreeQuery, so the caller still gets it after the query has
        // been released.
        bool status = myQuery.Status;
        if (myQuery.Status)
        {
            result = myQuery.FieldGet(StringTable.Get(-598129430));
        }
        else
        {
            // When no row is found, result is set to empty rather than left unchanged, so the
            // caller never sees a stale value.
            result = string.Empty;
        }
        myQuery.FreeQuery();
        return status;
    }

    /// <summary>
    /// Produces the next code as text by reading the current value from a query, adding one and
    /// padding the result to five places.
    /// </summary>
    public string NextCodeNumber()
    {
        string result;
        string query = StringTable.Get(-598129416);
        List<QueryParameter> p = new List<QueryParameter>();
        MyQuery myQuery = connection.AddQuery(query, p, true);
        if (myQuery.Status)
        {
            // The read value is parsed as an integer, and the "Zero" in ParseIntOrZero suggests it
            // may fall back to 0. One is then added and PadNumber pads the result to width 5, so a
            // stored "00041" becomes 42 and then "00042".
            result = formatter.PadNumber(formatter.ParseIntOrZero(myQuery.FieldGet(StringTable.Get(-598129495))) + 1, 5);
        }
        else
        {
            // When the query returns no row, a fixed string from the string table is returned
            // instead of a computed number.
            result = StringTable.Get(-598129501);
        }
        myQuery.FreeQuery();
        return result;
    }

    /// <summary>
    /// Writes one log row holding the current date, the time, the machine name, a shared value, the
    /// given text and a fixed string. The caller may pass its own transaction or null, and that
    /// choice decides who commits.
    /// </summary>
    public void InsertLogEntry(string text, DbTransaction outerTransaction)
    {
        string query = StringTable.Get(-598129473);
        // With a non-null outerTransaction, the insert joins it, and committing or rolling back is
        // left to the caller. With null, a transaction is started here, and this method owns it.
        DbTransaction transaction = outerTransaction ?? connection.BeginTransaction();
        try
        {
            // The query is run inside the chosen transaction, so the insert below belongs to that
            // same unit of work.
            MyQuery myQuery = connection.AddQuery(query, new List<QueryParameter>(), true, transaction);
            myQuery.ClearFieldsInfo();
            // DateTime.Now is read separately for the date column and for the formatted time
            // column.
            myQuery.FieldPutDate(StringTable.Get(-598129823), DateTime.Now);
            myQuery.FieldPut(StringTable.Get(-598129794), formatter.FormatTime(DateTime.Now));
            myQuery.FieldPut(StringTable.Get(-598129905), Environment.MachineName);
            myQuery.FieldPut(StringTable.Get(-598129892), (string)CommonHelpers.GetSharedValue(StringTable.Get(-598187931)));
            myQuery.FieldPut(StringTable.Get(-598129875), text);
            myQuery.FieldPut(StringTable.Get(-598129862), StringTable.Get(-598201720));
            // An Insert result of zero or more counts as success. Only a transaction started by
            // this method is committed here.
            if (myQuery.Insert(StringTable.Get(-598129717), transaction) >= 0)
            {
                if (outerTransaction == null)
                {
                    connection.Commit(transaction);
                }
            }
            else if (outerTransaction == null)
            {
                // A negative Insert result rolls back a transaction started here; a caller's own
                // transaction is left open for the caller to decide.
                connection.Rollback(transaction);
            }
            myQuery.FreeQuery();
        }
        catch (Exception)
        {
            if (outerTransaction == null)
            {
                connection.Rollback(transaction);
            }
        }
    }

    /// <summary>
    /// Opens a query filtered by two parameters and returns it still open. The caller reads its
    /// rows and must call FreeQuery when done.
    /// </summary>
    public MyQuery OpenFilteredQuery(string first, string second)
    {
        string query = StringTable.Get(-598129721);
        List<QueryParameter> p = new List<QueryParameter>();
        QueryParameter parameter = new QueryParameter();
        parameter.Name = StringTable.Get(-598114704);
        parameter.Value = first;
        p.Add(parameter);
        parameter = new QueryParameter();
        parameter.Name = StringTable.Get(-598192930);
        parameter.Value = second;
        p.Add(parameter);
        return connection.AddQuery(query, p, true);
    }

    /// <summary>
    /// Returns twelve items, one per month in order. Item is the month number padded to width 2 by
    /// PadNumber; for example, month 3 is passed as PadNumber(3, 2). Desc comes from GetMonthName.
    /// </summary>
    public List<LookupItem> GetMonthItems()
    {
        List<LookupItem> list = new List<LookupItem>();
        for (int i = 1; i <= 12; i++)
        {
            LookupItem item = new LookupItem();
            item.Item = formatter.PadNumber(i, 2);
            item.Desc = formatter.GetMonthName(i);
            list.Add(item);
        }
        return list;
    }

    /// <summary>
    /// Returns two fixed options. Each code comes from the string table, and each Desc is localized
    /// through labels, so the display text follows the current localization while the code stays
    /// fixed.
    /// </summary>
    public List<LookupItem> GetStatusOptions()
    {
        return new List<LookupItem>
        {
            new LookupItem { Item = StringTable.Get(-598129756), Desc = labels.Localize(StringTable.Get(-598129730)) },
            new LookupItem { Item = StringTable.Get(-598148119), Desc = labels.Localize(StringTable.Get(-598130111)) }
        };
    }

    /// <summary>
    /// Two fixed options. The second code is the same string table entry used as a code by several
    /// other option lists below.
    /// </summary>
    public List<LookupItem> GetTypeOptions()
    {
        return new List<LookupItem>
        {
            new LookupItem { Item = StringTable.Get(-598183900), Desc = labels.Localize(StringTable.Get(-598130096)) },
            new LookupItem { Item = StringTable.Get(-598194948), Desc = labels.Localize(StringTable.Get(-598130077)) }
        };
    }

    /// <summary>
    /// Two options whose codes come from the same two string table entries as the level, channel
    /// and gender lists. Only the localized descriptions differ.
    /// </summary>
    public List<LookupItem> GetPriorityOptions()
    {
        List<LookupItem> list = new List<LookupItem>();
        LookupItem item1 = new LookupItem { Item = StringTable.Get(-598194948), Desc = labels.Localize(StringTable.Get(-598130062)) };
        LookupItem item2 = new LookupItem { Item = StringTable.Get(-598183876), Desc = labels.Localize(StringTable.Get(-598130171)) };
        list.Add(item1);
        list.Add(item2);
        return list;
    }

    /// <summary>
    /// Two options with codes from their own string table entries and localized descriptions.
    /// </summary>
    public List<LookupItem> GetRegionOptions()
    {
        List<LookupItem> list = new List<LookupItem>();
        LookupItem item1 = new LookupItem { Item = StringTable.Get(-598130156), Desc = labels.Localize(StringTable.Get(-598130142)) };
        LookupItem item2 = new LookupItem { Item = StringTable.Get(-598130123), Desc = labels.Localize(StringTable.Get(-598129981)) };
        list.Add(item1);
        list.Add(item2);
        return list;
    }

    /// <summary>
    /// Two options built the same way as the priority list: the same two codes with different
    /// localized descriptions.
    /// </summary>
    public List<LookupItem> GetLevelOptions()
    {
        List<LookupItem> list = new List<LookupItem>();
        LookupItem item1 = new LookupItem { Item = StringTable.Get(-598194948), Desc = labels.Localize(StringTable.Get(-598129966)) };
        LookupItem item2 = new LookupItem { Item = StringTable.Get(-598183876), Desc = labels.Localize(StringTable.Get(-598129947)) };
        list.Add(item1);
        list.Add(item2);
        return list;
    }

    /// <summary>
    /// Four options. Their codes come from the same four string table entries as the grade and
    /// rating lists.
    /// </summary>
    public List<LookupItem> GetGenderOptions()
    {
        return new List<LookupItem>
        {
            new LookupItem { Item = StringTable.Get(-598194948), Desc = labels.Localize(StringTable.Get(-598129932)) },
            new LookupItem { Item = StringTable.Get(-598183876), Desc = labels.Localize(StringTable.Get(-598130041)) },
            new LookupItem { Item = StringTable.Get(-598188449), Desc = labels.Localize(StringTable.Get(-598130026)) },
            new LookupItem { Item = StringTable.Get(-598189048), Desc = labels.Localize(StringTable.Get(-598129991)) }
        };
    }

    /// <summary>
    /// Returns items 1 to 12. Item is the plain number without padding, unlike GetMonthItems, so 3
    /// gives "3". Desc is a localized template with the number placed into its {0} slot.
    /// </summary>
    public List<LookupItem> GetNumberedItems()
    {
        List<LookupItem> list = new List<LookupItem>();
        for (int i = 1; i <= 12; i++)
        {
            list.Add(new LookupItem
            {
                Item = i.ToString(),
                Desc = string.Format(labels.Localize(StringTable.Get(-598130360)), i.ToString())
            });
        }
        return list;
    }

    /// <summary>
    /// Two options that share their codes with the priority and level lists.
    /// </summary>
    public List<LookupItem> GetChannelOptions()
    {
        return new List<LookupItem>
        {
            new LookupItem { Item = StringTable.Get(-598194948), Desc = labels.Localize(StringTable.Get(-598130338)) },
            new LookupItem { Item = StringTable.Get(-598183876), Desc = labels.Localize(StringTable.Get(-598130335)) }
        };
    }

    /// <summary>
    /// Four options with the same codes as the gender and rating lists and their own localized
    /// descriptions.
    /// </summary>
    public List<LookupItem> GetGradeOptions()
    {
        return new List<LookupItem>
        {
            new LookupItem { Item = StringTable.Get(-598194948), Desc = labels.Localize(StringTable.Get(-598130320)) },
            new LookupItem { Item = StringTable.Get(-598183876), Desc = labels.Localize(StringTable.Get(-598130425)) },
            new LookupItem { Item = StringTable.Get(-598188449), Desc = labels.Localize(StringTable.Get(-598130390)) },
            new LookupItem { Item = StringTable.Get(-598189048), Desc = labels.Localize(StringTable.Get(-598130383)) }
        };
    }

    /// <summary>
    /// Four options with the same codes as the gender and grade lists and their own localized
    /// descriptions.
    /// </summary>
    public List<LookupItem> GetRatingOptions()
    {
        return new List<LookupItem>
        {
            new LookupItem { Item = StringTable.Get(-598194948), Desc = labels.Localize(StringTable.Get(-598153905)) },
            new LookupItem { Item = StringTable.Get(-598183876), Desc = labels.Localize(StringTable.Get(-598155064)) },
            new LookupItem { Item = StringTable.Get(-598188449), Desc = labels.Localize(StringTable.Get(-598147195)) },
            new LookupItem { Item = StringTable.Get(-598189048), Desc = labels.Localize(StringTable.Get(-598154632)) }
        };
    }

    /// <summary>
    /// Five options, each with its own code and a localized description.
    /// </summary>
    public List<LookupItem> GetCountryOptions()
    {
        List<LookupItem> list = new List<LookupItem>();
        LookupItem item1 = new LookupItem { Item = StringTable.Get(-598201410), Desc = labels.Localize(StringTable.Get(-598130236)) };
        LookupItem item2 = new LookupItem { Item = StringTable.Get(-598130221), Desc = labels.Localize(StringTable.Get(-598130195)) };
        LookupItem item3 = new LookupItem { Item = StringTable.Get(-598148128), Desc = labels.Localize(StringTable.Get(-598130181)) };
        LookupItem item4 = new LookupItem { Item = StringTable.Get(-598178197), Desc = labels.Localize(StringTable.Get(-598130186)) };
        LookupItem item5 = new LookupItem { Item = StringTable.Get(-598130298), Desc = labels.Localize(StringTable.Get(-598130288)) };
        list.Add(item1);
        list.Add(item2);
        list.Add(item3);
        list.Add(item4);
        list.Add(item5);
        return list;
    }

    /// <summary>
    /// Two options, each with a code and a localized description.
    /// </summary>
    public List<LookupItem> GetUnitOptions()
    {
        List<LookupItem> list = new List<LookupItem>();
        LookupItem item1 = new LookupItem { Item = StringTable.Get(-598130269), Desc = labels.Localize(StringTable.Get(-598130243)) };
        LookupItem item2 = new LookupItem { Item = StringTable.Get(-598183685), Desc = labels.Localize(StringTable.Get(-598130624)) };
        list.Add(item1);
        list.Add(item2);
        return list;
    }

    /// <summary>
    /// Creates the full set of rows for the detail report. Each Id is a key that FillDetailRows
    /// later looks up, so these Ids must match the keys built there. The first six rows are header
    /// rows; every row after them starts empty.
    /// </summary>
    public List<ReportRow2> BuildReportRows(DateTime date)
    {
        List<ReportRow2> list = new List<ReportRow2>();
        ReportRow2 row = new ReportRow2();
        row.Id = StringTable.Get(-598130601);
        // The header values come from SaveEntry with a key and three nulls; the string it returns
        // becomes the row value.
        row.SetValue(SaveEntry(StringTable.Get(-598180885), null, null, null));
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598130590);
        // Three SaveEntry results are placed into a format template from the string table.
        row.SetValue(string.Format(
            StringTable.Get(-598130575),
            SaveEntry(StringTable.Get(-598192009), null, null, null),
            SaveEntry(StringTable.Get(-598188806), null, null, null),
            SaveEntry(StringTable.Get(-598192124), null, null, null)));
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598130686);
        row.SetValue(SaveEntry(StringTable.Get(-598188247), null, null, null));
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598188806);
        row.SetValue(SaveEntry(StringTable.Get(-598188806), null, null, null));
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598130671);
        // This header row combines a SaveEntry value with the report date formatted by FormatDate,
        // using a template from the string table.
        row.SetValue(string.Format(StringTable.Get(-598203503),
            SaveEntry(StringTable.Get(-598188806), null, null, null),
            formatter.FormatDate(date)));
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598195034);
        // This row's Id and its value are built from the same key; the value is that key's
        // localized text. It is the last of the six rows at indices 0 to 5 that ClearExtraRows
        // keeps.
        row.SetValue(labels.Localize(StringTable.Get(-598195034)));
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598130642);
        // From here on, each row starts empty and is later set by FillDetailRows, either for the
        // numbered detail lines or for the header fields and total.
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598130627);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598130484);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598130466);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598130449);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598130552);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598130542);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598130502);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122686);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122643);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122628);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122738);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122736);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122718);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122548);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122540);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122500);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122617);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122602);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122568);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122934);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122916);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122906);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122994);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122986);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122959);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122816);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122798);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122780);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122762);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122864);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598122824);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123200);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123157);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123142);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123252);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123234);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123232);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123062);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123054);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123014);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123131);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123116);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123098);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123448);
        row.SetValue(string.Empty);
        list.Add(row);
        // Row order matters: ClearExtraRows clears by index from 6, so adding or removing a header
        // row above this point changes which rows it keeps.
        return list;
    }

    /// <summary>
    /// Fills the detail rows from up to five non-blank lines of a sub-query. It also writes header
    /// fields taken from the source record and the sum of one numeric column.
    /// </summary>
    public void FillDetailRows(List<ReportRow2> rows, MyQuery source)
    {
        // num is the number of the next detail slot, from 1 to 5. It goes up only when a line is
        // actually written.
        int num = 1;
        double total = 0.0;
        MyConnect myConnect = connection;
        string query = StringTable.Get(-598123430);
        List<QueryParameter> list = new List<QueryParameter>();
        QueryParameter parameter = new QueryParameter();
        parameter.Name = StringTable.Get(-598163177);
        // The sub-query is linked to the current source record through one of its fields.
        parameter.Value = source.FieldGet(StringTable.Get(-598192960));
        list.Add(parameter);
        MyQuery myQuery = myConnect.AddQuery(query, list, true);
        // The loop stops when the sub-query runs out of rows or when five lines have been written,
        // whichever comes first. Any further rows are ignored.
        while (myQuery.Status && num <= 5)
        {
            // A line whose key field IsAllSpaces reports as blank is skipped without using a slot,
            // so slots stay consecutive. Skip still runs below, so the loop keeps moving.
            if (!formatter.IsAllSpaces(myQuery.FieldGet(StringTable.Get(-598123494))))
            {
                // The total adds the same column that is written as the third value of each line.
                // For example, three written lines of 10, 20.5 and 0 give a total of 30.5.
                total += myQuery.FieldGetDouble(StringTable.Get(-598123480));
                // The slot number formatted with a string table format becomes a prefix. Each row
                // key is that prefix plus a field suffix, so the row Ids built in BuildReportRows
                // must follow the same pattern.
                string prefix = num.ToString(StringTable.Get(-598192888));
                SetRowValue(rows, prefix + StringTable.Get(-598123482), myQuery.FieldGet(StringTable.Get(-598123494)));
                SetRowValue(rows, prefix + StringTable.Get(-598123327), myQuery.FieldGet(StringTable.Get(-598123306)));
                SetRowValue(rows, prefix + StringTable.Get(-598123292), myQuery.FieldGetDouble(StringTable.Get(-598123480)).ToString(StringTable.Get(-598192888)));
                SetRowValue(rows, prefix + StringTable.Get(-598123379), myQuery.FieldGetDouble(StringTable.Get(-598123371)).ToString(StringTable.Get(-598192888)));
                SetRowValue(rows, prefix + StringTable.Get(-598123357), myQuery.FieldGetDouble(StringTable.Get(-598123341)).ToString(StringTable.Get(-598181322)));
                SetRowValue(rows, prefix + StringTable.Get(-598123711), myQuery.FieldGet(StringTable.Get(-598176831)));
                // Three fields are joined with two separator strings into one value.
                SetRowValue(rows, prefix + StringTable.Get(-598123696), myQuery.FieldGet(StringTable.Get(-598123677)) + StringTable.Get(-598193052) + myQuery.FieldGet(StringTable.Get(-598123663)) + StringTable.Get(-598184856) + myQuery.FieldGet(StringTable.Get(-598123761)));
                SetRowValue(rows, prefix + StringTable.Get(-598123747), myQuery.FieldGet(StringTable.Get(-598123732)));
                num++;
            }
            myQuery.Skip();
        }
        // The sub-query is freed before the header fields are written; those fields are read only
        // from source, which the caller still owns.
        myQuery.FreeQuery();
        SetRowValue(rows, StringTable.Get(-598130642), source.FieldGet(StringTable.Get(-598180562)));
        // The date field is formatted with FormatDate; unlike FillSummaryRows, there is no check
        // for an empty date here.
        SetRowValue(rows, StringTable.Get(-598130627), formatter.FormatDate(source.FieldGetDate(StringTable.Get(-598192612))));
        SetRowValue(rows, StringTable.Get(-598130484), source.FieldGet(StringTable.Get(-598192598)));
        SetRowValue(rows, StringTable.Get(-598130466), source.FieldGet(StringTable.Get(-598192388)));
        // The accumulated total is written last, so it includes only the lines that were written
        // (at most five), not every row the sub-query returned.
        SetRowValue(rows, StringTable.Get(-598130449), total.ToString(StringTable.Get(-598192888)));
    }

    /// <summary>
    /// Blanks every row from index 6 to the end, keeping the six header rows that BuildReportRows
    /// puts first. On a list of six rows or fewer it does nothing.
    /// </summary>
    public void ClearExtraRows(List<ReportRow2> rows)
    {
        for (int i = 6; i < rows.Count; i++)
        {
            rows[i].SetValue(string.Empty);
        }
    }

    /// <summary>
    /// Creates the rows for the summary report in a fixed order. Compared with BuildReportRows, it
    /// has one more header row and a header date row that holds only the formatted date, giving
    /// seven header rows before the data rows.
    /// </summary>
    public List<ReportRow2> BuildSummaryRows(DateTime date)
    {
        List<ReportRow2> list = new List<ReportRow2>();
        ReportRow2 row = new ReportRow2();
        row.Id = StringTable.Get(-598130601);
        row.SetValue(SaveEntry(StringTable.Get(-598180885), null, null, null));
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598130590);
        row.SetValue(string.Format(
            StringTable.Get(-598130575),
            SaveEntry(StringTable.Get(-598192009), null, null, null),
            SaveEntry(StringTable.Get(-598188806), null, null, null),
            SaveEntry(StringTable.Get(-598192124), null, null, null)));
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598130686);
        row.SetValue(SaveEntry(StringTable.Get(-598188247), null, null, null));
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123718);
        row.SetValue(SaveEntry(StringTable.Get(-598123722), null, null, null));
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598188806);
        row.SetValue(SaveEntry(StringTable.Get(-598188806), null, null, null));
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598130671);
        // Unlike the detail report, this row holds only the formatted date, with no template
        // around it.
        row.SetValue(formatter.FormatDate(date));
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598195034);
        // This is the seventh header row, at index 6, and the last row that ClearTrailingRows
        // keeps.
        row.SetValue(labels.Localize(StringTable.Get(-598195034)));
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598130642);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598130627);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598130484);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598130466);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123578);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123563);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123552);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123533);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123643);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123627);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123616);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123593);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123944);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123946);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123911);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        row.Id = StringTable.Get(-598123914);
        row.SetValue(string.Empty);
        list.Add(row);
        row = new ReportRow2();
        // The last row is filled in FillSummaryRows from the period sub-query, or set to empty.
        row.Id = StringTable.Get(-598124001);
        row.SetValue(string.Empty);
        list.Add(row);
        return list;
    }

    /// <summary>
    /// Writes the summary values from the source record into rows matched by Id. It then runs a
    /// sub-query that lists spans and decides whether the last row shows them.
    /// </summary>
    public void FillSummaryRows(List<ReportRow2> rows, MyQuery source)
    {
        SetRowValue(rows, StringTable.Get(-598130642), source.FieldGet(StringTable.Get(-598180562)));
        SetRowValue(rows, StringTable.Get(-598130627), formatter.FormatDate(source.FieldGetDate(StringTable.Get(-598192612))));
        SetRowValue(rows, StringTable.Get(-598130484), source.FieldGet(StringTable.Get(-598192598)));
        SetRowValue(rows, StringTable.Get(-598130466), source.FieldGet(StringTable.Get(-598192388)));
        SetRowValue(rows, StringTable.Get(-598123578), source.FieldGet(StringTable.Get(-598192643)));
        // Joins three source fields with two separator strings. The next line writes the same
        // combined value into a second row.
        SetRowValue(rows, StringTable.Get(-598123563), source.FieldGet(StringTable.Get(-598192484)) + StringTable.Get(-598193052) + source.FieldGet(StringTable.Get(-598192470)) + StringTable.Get(-598184856) + source.FieldGet(StringTable.Get(-598192456)));
        SetRowValue(rows, StringTable.Get(-598123552), source.FieldGet(StringTable.Get(-598192484)) + StringTable.Get(-598193052) + source.FieldGet(StringTable.Get(-598192470)) + StringTable.Get(-598184856) + source.FieldGet(StringTable.Get(-598192456)));
        SetRowValue(rows, StringTable.Get(-598123533), source.FieldGet(StringTable.Get(-598192626)) + StringTable.Get(-598193052) + source.FieldGet(StringTable.Get(-598205331)));
        // A date whose Year is 1 (as DateTime.MinValue has) is shown as an empty string instead of
        // being formatted.
        SetRowValue(rows, StringTable.Get(-598123643), source.FieldGetDate(StringTable.Get(-598192418)).Year != 1 ? formatter.FormatDate(source.FieldGetDate(StringTable.Get(-598192418))) : string.Empty);
        SetRowValue(rows, StringTable.Get(-598123627), source.FieldGetDate(StringTable.Get(-598192877)).Year != 1 ? formatter.FormatDate(source.FieldGetDate(StringTable.Get(-598192877))) : string.Empty);
        SetRowValue(rows, StringTable.Get(-598123616), source.FieldGet(StringTable.Get(-598205374)));
        // A number formatted with a string table format, followed by a fixed suffix.
        SetRowValue(rows, StringTable.Get(-598123593), source.FieldGetDouble(StringTable.Get(-598123986)).ToString(StringTable.Get(-598192888)) + StringTable.Get(-598123972));
        // The same amount as the row above, given as words by NumberToWordsRounded, followed by a
        // fixed suffix.
        SetRowValue(rows, StringTable.Get(-598123944), formatter.NumberToWordsRounded(source.FieldGetDouble(StringTable.Get(-598123986))) + StringTable.Get(-598123830));
        // The value comes from ReadQueryValue, called with four strings (one of them a source
        // field) and a null.
        SetRowValue(rows, StringTable.Get(-598123946), ReadQueryValue(StringTable.Get(-598205360), StringTable.Get(-598204997), source.FieldGet(StringTable.Get(-598205405)), StringTable.Get(-598205331), null));
        SetRowValue(rows, StringTable.Get(-598123911), source.FieldGetDouble(StringTable.Get(-598123815)).ToString(StringTable.Get(-598192888)) + StringTable.Get(-598123972));
        SetRowValue(rows, StringTable.Get(-598123914), source.FieldGetDouble(StringTable.Get(-598123817)).ToString(StringTable.Get(-598192888)) + StringTable.Get(-598123803));
        MyConnect myConnect = connection;
        string query = StringTable.Get(-598123792);
        List<QueryParameter> list = new List<QueryParameter>();
        QueryParameter parameter = new QueryParameter();
        parameter.Name = StringTable.Get(-598192902);
        parameter.Value = source.FieldGet(StringTable.Get(-598192960));
        list.Add(parameter);
        parameter = new QueryParameter();
        parameter.Name = StringTable.Get(-598193341);
        parameter.Value = source.FieldGet(StringTable.Get(-598192930));
        list.Add(parameter);
        // The sub-query is linked to the source record by two of its fields.
        MyQuery myQuery = myConnect.AddQuery(query, list, true);
        if (myQuery.Status)
        {
            // num adds up the inclusive length of each span and text collects one described entry
            // per row.
            double num = 0.0;
            string text = string.Empty;
            while (myQuery.Status)
            {
                text += myQuery.FieldGet(StringTable.Get(-598193341));
                text += StringTable.Get(-598184861);
                text += myQuery.FieldGet(StringTable.Get(-598193327));
                text += StringTable.Get(-598184861);
                text += myQuery.FieldGet(StringTable.Get(-598193297));
                text += StringTable.Get(-598180956);
                text += myQuery.FieldGet(StringTable.Get(-598193341));
                text += StringTable.Get(-598184861);
                text += myQuery.FieldGet(StringTable.Get(-598193327));
                text += StringTable.Get(-598184861);
                text += myQuery.FieldGet(StringTable.Get(-598193283));
                text += StringTable.Get(-598194988);
                text += myQuery.FieldGet(StringTable.Get(-598192977));
                text += StringTable.Get(-598181448);
                // Each row adds its end value minus its start value plus one, so a span counts
                // both ends. For example, rows from 3 to 10 and from 15 to 30 give 8 + 16 = 24.
                num += myQuery.FieldGetDouble(StringTable.Get(-598193283)) - myQuery.FieldGetDouble(StringTable.Get(-598193297)) + 1.0;
                myQuery.Skip();
            }
            // The spans are shown only when their total length is at least 30; in the example
            // above, 24 leaves the row empty.
            if (num >= 30.0)
            {
                SetRowValue(rows, StringTable.Get(-598124001), text);
            }
            else
            {
                SetRowValue(rows, StringTable.Get(-598124001), string.Empty);
            }
        }
        else
        {
            // With no rows, the last row is set to empty as well, so a value left from an earlier
            // fill does not remain.
            SetRowValue(rows, StringTable.Get(-598124001), string.Empty);
        }
        // The sub-query is freed on both paths, after the row value has been set.
        myQuery.FreeQuery();
    }

    /// <summary>
    /// Blanks every row from index 7 on, keeping the seven header rows that BuildSummaryRows puts
    /// first. It pairs with BuildSummaryRows the way ClearExtraRows pairs with BuildReportRows.
    /// </summary>
    public void ClearTrailingRows(List<ReportRow2> rows)
    {
        for (int i = 7; i < rows.Count; i++)
        {
            rows[i].SetValue(string.Empty);
        }
    }
}
