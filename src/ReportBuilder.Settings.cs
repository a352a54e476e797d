/*
 * Builds parameterized queries and runs statements for the partial class, mostly through the
 * shared connection field, and hands back open MyQuery objects. In TryPostEntry, the lookup, name
 * and monthly builders chain together: it derives a span of hours and inserts a row only when the
 * month has none. TryFillDefaultDates relies on AccumulateDays to sum a value difference and month
 * fractions from up to two databases, then fills empty text boxes. SaveSetting opens, commits and
 * rolls back its own transaction only when the caller passes none. ValidateDatabase checks two
 * values on a second connection, and AdvanceMonth increments a stored counter.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

public sealed partial class ReportBuilder
{
    /// <summary>
    /// Derives the first and last day of month g of year e and binds them as the date bounds. For
    /// example, e=2024 and g=2 gives 1 Feb and 29 Feb. A g outside 1..12 makes the DateTime
    /// constructor throw ArgumentOutOfRangeException.
    /// </summary>
    public MyQuery CreateMonthlyQuery(string b, int e, int g, string r, DbTransaction @as)
    {
        DateTime @do = new DateTime(e, g, 1);
        // DaysInMonth accounts for leap years, so the end bound is always the real last day.
        DateTime @if = new DateTime(e, g, DateTime.DaysInMonth(e, g));

        string @in = StringTable.akd(-598139963);
        List<QueryParameter> @is = new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598195073), Value = b },
            new QueryParameter { Name = StringTable.akd(-598195187), Value = formatter.FormatDateSlashed(@do) },
            new QueryParameter { Name = StringTable.akd(-598195187), Value = formatter.FormatDateSlashed(@if) },
            new QueryParameter { Name = StringTable.akd(-598191675), Value = r }
        };
        // The query runs inside the caller's transaction @as. TryPostEntry frees what it gets back
        // from this method with connection.FreeQuery.
        return connection.AddQuery(@in, @is, true, @as);
    }

    /// <summary>
    /// Single-parameter lookup keyed by b, run inside transaction e. TryPostEntry calls it with the
    /// entry's Id.
    /// </summary>
    public MyQuery CreateByNameQuery(string b, DbTransaction e)
    {
        return connection.AddQuery(StringTable.akd(-598171482), new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598192960), Value = b }
        }, true, e);
    }

    /// <summary>
    /// Binds b plus a second value that SaveEntry yields at the moment the query is built, so every
    /// call reads it anew.
    /// </summary>
    public MyQuery CreateByCodeQuery(string b, DbTransaction e)
    {
        MyConnect myConnect = connection;
        string text = StringTable.akd(-598140339);
        List<QueryParameter> obj = new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598192960), Value = b }
        };
        QueryParameter parameter = new QueryParameter();
        parameter.Name = StringTable.akd(-598192930);
        // SaveEntry is called with one key and three nulls. Its return value becomes the parameter
        // value as is.
        parameter.Value = SaveEntry(StringTable.akd(-598187662), null, null, null);
        obj.Add(parameter);
        return myConnect.AddQuery(text, obj, true, e);
    }

    /// <summary>
    /// Builds a range query where b is part of the command text while e and g are bound values.
    /// </summary>
    public MyQuery CreateRangeQuery(string b, string e, string g, DbTransaction r)
    {
        MyConnect myConnect = connection;
        // b is spliced into the text through string.Format, so it shapes the command rather than
        // being bound like the other values.
        string text = string.Format(StringTable.akd(-598140167), b);
        List<QueryParameter> obj = new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598192930), Value = SaveEntry(StringTable.akd(-598187662), null, null, null) }
        };
        // e is added before g, after the SaveEntry value. Both go in under the same parameter
        // name, so their order in the list is the only thing telling them apart.
        QueryParameter item = new QueryParameter { Name = StringTable.akd(-598179859), Value = e };
        QueryParameter item2 = new QueryParameter { Name = StringTable.akd(-598179859), Value = g };
        obj.Add(item);
        obj.Add(item2);
        return myConnect.AddQuery(text, obj, true, r);
    }

    /// <summary>
    /// Runs up to six statements in order inside the caller's transaction b. Each one runs only
    /// while all earlier ones succeeded, and the fourth runs only when by is true. The first
    /// failure ends the chain and makes the method return false. It never commits or rolls back, so
    /// the caller decides what happens to b.
    /// </summary>
    public bool TryExecuteScripts(DbTransaction b, string e, string g, string r, string @as, bool by)
    {
        List<QueryParameter> @if = new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598192244), Value = e },
            new QueryParameter { Name = StringTable.akd(-598192216), Value = g },
            new QueryParameter { Name = StringTable.akd(-598193138), Value = r },
            new QueryParameter { Name = StringTable.akd(-598192218), Value = @as }
        };
        // Success means Execute returned zero or more, so a statement that touches no rows still
        // lets the chain go on.
        bool flag = connection.Execute(StringTable.akd(-598140455), @if, b) >= 0;
        if (flag)
        {
            // The same list is reused for each step. Clearing it first keeps the previous step's
            // values from being sent again.
            @if.Clear();
            @if.Add(new QueryParameter { Name = StringTable.akd(-598192230), Value = e });
            @if.Add(new QueryParameter { Name = StringTable.akd(-598179845), Value = g });
            @if.Add(new QueryParameter { Name = StringTable.akd(-598179959), Value = r });
            @if.Add(new QueryParameter { Name = StringTable.akd(-598183914), Value = @as });
            flag = connection.Execute(StringTable.akd(-598140488), @if, b) >= 0;
        }
        if (flag)
        {
            @if.Clear();
            @if.Add(new QueryParameter { Name = StringTable.akd(-598192230), Value = e });
            @if.Add(new QueryParameter { Name = StringTable.akd(-598179845), Value = g });
            @if.Add(new QueryParameter { Name = StringTable.akd(-598179959), Value = r });
            @if.Add(new QueryParameter { Name = StringTable.akd(-598183914), Value = @as });
            flag = connection.Execute(StringTable.akd(-598140901), @if, b) >= 0;
        }
        // When by is false this step is skipped and flag keeps the result of the step before it.
        if (flag && by)
        {
            @if.Clear();
            @if.Add(new QueryParameter { Name = StringTable.akd(-598192902), Value = e });
            @if.Add(new QueryParameter { Name = StringTable.akd(-598193341), Value = g });
            @if.Add(new QueryParameter { Name = StringTable.akd(-598193327), Value = r });
            @if.Add(new QueryParameter { Name = StringTable.akd(-598192916), Value = @as });
            @if.Add(new QueryParameter { Name = StringTable.akd(-598192916), Value = @as });
            flag = connection.Execute(StringTable.akd(-598146869), @if, b) >= 0;
        }
        if (flag)
        {
            // This step binds only three values, unlike the four of the steps around it.
            @if.Clear();
            @if.Add(new QueryParameter { Name = StringTable.akd(-598177529), Value = e });
            @if.Add(new QueryParameter { Name = StringTable.akd(-598177515), Value = g });
            @if.Add(new QueryParameter { Name = StringTable.akd(-598177501), Value = r });
            flag = connection.Execute(StringTable.akd(-598140674), @if, b) >= 0;
        }
        if (flag)
        {
            @if.Clear();
            @if.Add(new QueryParameter { Name = StringTable.akd(-598198701), Value = e });
            @if.Add(new QueryParameter { Name = StringTable.akd(-598198687), Value = g });
            @if.Add(new QueryParameter { Name = StringTable.akd(-598157150), Value = r });
            @if.Add(new QueryParameter { Name = StringTable.akd(-598198657), Value = r });
            flag = connection.Execute(StringTable.akd(-598141105), @if, b) >= 0;
        }
        // True only when every step that was reached reported a non-negative result.
        return flag;
    }

    /// <summary>
    /// Binds b and e and calls the AddQuery overload that takes no transaction.
    /// </summary>
    public MyQuery CreateSingleFieldQuery(string b, string e)
    {
        return connection.AddQuery(StringTable.akd(-598141138), new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598192244), Value = b },
            new QueryParameter { Name = StringTable.akd(-598192930), Value = e }
        }, true);
    }

    /// <summary>
    /// TryPostEntry uses this to fetch the record for r that holds the two clock values.
    /// </summary>
    public MyQuery CreateLookupQuery(string b, DbTransaction e)
    {
        return connection.AddQuery(StringTable.akd(-598141346), new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598141427), Value = b }
        }, true, e);
    }

    /// <summary>
    /// Uses the same parameter names as CreateMonthlyQuery, but the caller passes the bounds
    /// directly instead of a year and month.
    /// </summary>
    public MyQuery CreateDateRangeQuery(string b, DateTime e, DateTime g, string r, DbTransaction @as)
    {
        return connection.AddQuery(StringTable.akd(-598141413), new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598195073), Value = b },
            new QueryParameter { Name = StringTable.akd(-598195187), Value = formatter.FormatDateSlashed(e) },
            new QueryParameter { Name = StringTable.akd(-598195187), Value = formatter.FormatDateSlashed(g) },
            new QueryParameter { Name = StringTable.akd(-598191675), Value = r }
        }, true, @as);
    }

    /// <summary>
    /// The two dates are bound under one parameter name, g before r.
    /// </summary>
    public MyQuery CreateNamedDateRangeQuery(string b, string e, DateTime g, DateTime r, DbTransaction @as)
    {
        return connection.AddQuery(StringTable.akd(-598141689), new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598192244), Value = b },
            new QueryParameter { Name = StringTable.akd(-598192216), Value = e },
            new QueryParameter { Name = StringTable.akd(-598200361), Value = formatter.FormatDateSlashed(g) },
            new QueryParameter { Name = StringTable.akd(-598200361), Value = formatter.FormatDateSlashed(r) }
        }, true, @as);
    }

    /// <summary>
    /// Has the same parameters as CreateDateRangeQuery but runs a different command text.
    /// </summary>
    public MyQuery CreatePeriodQuery(string b, DateTime e, DateTime g, string r, DbTransaction @as)
    {
        return connection.AddQuery(StringTable.akd(-598141829), new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598195073), Value = b },
            new QueryParameter { Name = StringTable.akd(-598195187), Value = formatter.FormatDateSlashed(e) },
            new QueryParameter { Name = StringTable.akd(-598195187), Value = formatter.FormatDateSlashed(g) },
            new QueryParameter { Name = StringTable.akd(-598191675), Value = r }
        }, true, @as);
    }

    public bool TryFillDefaultDates(string b, TextBox e, TextBox g, TextBox r, TextBox @as)
    {
        DataLookup lookup = new DataLookup();
        bool flag = e.Text == string.Empty || formatter.IsValidDateString(e.Text);
        if (flag && formatter.IsValidDateString(e.Text))
        {
            DateTime @do = formatter.ParseDateString(e.Text);
            // One day is added before the quarter is chosen, so a quarter's last day selects the
            // next quarter. For example, 31 Mar becomes 1 Apr, giving start month 4 and end month
            // 3.
            @do = @do.AddDays(1.0);
            // The year used for the second database is the year of the shifted date minus one.
            string text = (@do.Year - 1).ToString();
            string text2;
            string text3;
            string text4;
            // text2 is the first month of the quarter and text3 the month before it, which is 0
            // for the first quarter. text4 is 12 in every quarter.
            if (@do.Month == 1 || @do.Month == 2 || @do.Month == 3)
            {
                text2 = formatter.PadNumber(1, 2);
                text3 = formatter.PadNumber(0, 2);
                text4 = formatter.PadNumber(12, 2);
            }
            else if (@do.Month == 4 || @do.Month == 5 || @do.Month == 6)
            {
                text2 = formatter.PadNumber(4, 2);
                text3 = formatter.PadNumber(3, 2);
                text4 = formatter.PadNumber(12, 2);
            }
            else if (@do.Month == 7 || @do.Month == 8 || @do.Month == 9)
            {
                text2 = formatter.PadNumber(7, 2);
                text3 = formatter.PadNumber(6, 2);
                text4 = formatter.PadNumber(12, 2);
            }
            else if (@do.Month == 10 || @do.Month == 11 || @do.Month == 12)
            {
                text2 = formatter.PadNumber(10, 2);
                text3 = formatter.PadNumber(9, 2);
                text4 = formatter.PadNumber(12, 2);
            }
            else
            {
                text2 = string.Empty;
                text3 = string.Empty;
                text4 = string.Empty;
            }
            string text5 = string.Empty;
            // The first day of the quarter's start month, one year back. For example, e = 15 May
            // 2024 shifts to 16 May, picks month 4 and gives 1 Apr 2023. This fills @as when it is
            // empty.
            DateTime dateTime = new DateTime(@do.Year - 1, formatter.ParseIntOrZero(text2), 1);
            double let = 0.0;
            double msg = 0.0;
            // Undoes the added day so @do.Year below is the year of e itself. For example, 31 Dec
            // 2024 shifted to 1 Jan 2025 (text "2024", months 1 to 12), and @do returns to 2024.
            @do = @do.AddDays(-1.0);
            // The lookup key is a fixed prefix plus SaveEntry's value parsed as an int, minus one,
            // with no decimals. For example, "7" gives prefix + "6". A value that does not parse
            // counts as 0 and gives -1.
            string path = lookup.FetchField(StringTable.akd(-598198938) + formatter.FormatFixed(formatter.ParseIntOrZero(SaveEntry(StringTable.akd(-598187662), null, null, null)) - 1, 0), out text5);
            if (FileSystemHelper.TryFileExists(path))
            {
                // The second connection reuses the login name and password of the main connection.
                MyConnect myConnect = new MyConnect(StringTable.akd(-598142157), string.Empty, path, string.Empty, string.Empty, string.Empty);
                if (myConnect.Connect(connection.GetLoginName(), connection.GetPassword(), string.Empty, string.Empty))
                {
                    // The second database supplies months text2..text4 of year text, and the main
                    // connection supplies months 1..text3 of @do's year. Both calls add into the
                    // same let and msg.
                    AccumulateDays(myConnect, b, text, text2, text4, ref let, ref msg);
                    AccumulateDays(connection, b, formatter.PadNumber(@do.Year, 4), formatter.PadNumber(1, 2), text3, ref let, ref msg);
                }
                else
                {
                    // When the second database cannot be connected, only the main connection is
                    // summed, with a fixed start month and text3 padded to two digits.
                    AccumulateDays(connection, b, @do.Year.ToString(), StringTable.akd(-598180521), formatter.PadLeftZeros(text3, 2), ref let, ref msg);
                }
                // Disconnect is called whether or not Connect succeeded.
                myConnect.Disconnect();
            }
            else
            {
                // Without the file, only the main connection contributes to the totals.
                AccumulateDays(connection, b, @do.Year.ToString(), StringTable.akd(-598180521), text3, ref let, ref msg);
            }
            string text6 = string.Empty;
            // Only empty boxes are filled, so text the user already typed is kept.
            if (g.Text == string.Empty)
            {
                g.Text = formatter.ApplyFormatMask(ref text6, let.ToString(), StringTable.akd(-598205091), false);
            }
            if (r.Text == string.Empty)
            {
                r.Text = formatter.ApplyFormatMask(ref text6, msg.ToString(), StringTable.akd(-598142002), false);
            }
            if (@as.Text == string.Empty)
            {
                @as.Text = formatter.FormatDate(dateTime);
            }
            flag = true;
        }
        return flag;
    }

    /// <summary>
    /// Walks every row of one query on connection b. For each row whose first numeric field exceeds
    /// the second, it adds the difference to let and adds the covered share of that row's month to
    /// msg. Rows with a difference of zero or less change neither total.
    /// </summary>
    private void AccumulateDays(MyConnect b, string e, string g, string r, string @as, ref double let, ref double msg)
    {
        string value = StringTable.akd(-598141986);
        List<QueryParameter> @if = new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598192230), Value = e },
            new QueryParameter { Name = StringTable.akd(-598179845), Value = g },
            new QueryParameter { Name = StringTable.akd(-598179959), Value = r },
            new QueryParameter { Name = StringTable.akd(-598179959), Value = @as }
        };
        MyQuery value2 = b.AddQuery(value, @if, true);

        // Status tells whether a current row exists, and Skip moves to the next, so the loop ends
        // after the last row.
        while (value2.Status)
        {
            if (value2.FieldGetDouble(StringTable.akd(-598180492)) - value2.FieldGetDouble(StringTable.akd(-598180606)) > 0.0)
            {
                // The row's month comes from two numeric fields cast to int. Values outside a
                // valid year or month make the constructor throw.
                DateTime dateTime = new DateTime((int)value2.FieldGetDouble(StringTable.akd(-598179845)), (int)value2.FieldGetDouble(StringTable.akd(-598179959)), 1);
                DateTime value3 = value2.FieldGetDate(StringTable.akd(-598200361));
                DateTime value4 = value2.FieldGetDate(StringTable.akd(-598200347));
                let += value2.FieldGetDouble(StringTable.akd(-598180492)) - value2.FieldGetDouble(StringTable.akd(-598180606));

                // A row running from day 1 to the month's last day counts as exactly one month.
                if (DateTime.DaysInMonth(dateTime.Year, dateTime.Month) == value4.Day && value3.Day == 1)
                {
                    msg += 1.0;
                }
                else
                {
                    double value5 = value3.Day;
                    double value6 = value4.Day;
                    double value7 = DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
                    // Partial months count by days. For example, the 10th to the 19th of a 30-day
                    // month adds (19 - 10 + 1) / 30 = 0.333.
                    msg += (value6 - value5 + 1.0) / value7;
                }
            }

            value2.Skip();
        }

        // The query is freed on b, the connection that created it, which may be the temporary
        // second connection.
        b.FreeQuery(value2);
    }

    public bool TryPostEntry(DbTransaction b, ProbeResult e, DateTime g, string r, string @as)
    {
        MyQuery myQuery = CreateLookupQuery(r, b);
        bool flag = myQuery.Status;

        if (flag)
        {
            string string1 = myQuery.FieldGet(StringTable.akd(-598142456));
            string string2 = myQuery.FieldGet(StringTable.akd(-598142458));
            double double1 = formatter.ParseClockToHours(string1);
            double double2 = formatter.ParseClockToHours(string2);
            double value;

            // Handles a span that passes midnight. For example, start 22.0 and end 6.0 give 6 + 24
            // - 22 = 8 hours, while 8.0 to 17.0 gives 9.
            if (double1 > double2)
            {
                value = double2 + 24.0 - double1;
            }
            else
            {
                value = double2 - double1;
            }

            MyQuery partner = CreateByNameQuery(e.Id, b);
            flag = partner.Status;
            string string3, string4;
            double double3;

            if (flag)
            {
                // When @as equals the fixed key, the three values come from the name query itself.
                // Otherwise they come from the pair query.
                if (@as == StringTable.akd(-598183900))
                {
                    string3 = partner.FieldGet(StringTable.akd(-598118399));
                    string4 = partner.FieldGet(StringTable.akd(-598131612));
                    double3 = partner.FieldGetDouble(StringTable.akd(-598192743));
                }
                else
                {
                    // If the pair query has no row, the values fall back to empty and zero, and
                    // flag is left unchanged, so posting still goes ahead.
                    MyQuery owner = BuildPairQueryOptional(e.Id, @as, b);
                    if (owner.Status)
                    {
                        string3 = owner.FieldGet(StringTable.akd(-598118341));
                        string4 = owner.FieldGet(StringTable.akd(-598142444));
                        double3 = owner.FieldGetDouble(StringTable.akd(-598114606));
                    }
                    else
                    {
                        string3 = string.Empty;
                        string4 = string.Empty;
                        double3 = 0.0;
                    }
                    connection.FreeQuery(owner);
                }
            }
            else
            {
                string3 = string.Empty;
                string4 = string.Empty;
                double3 = 0.0;
            }

            if (flag)
            {
                // Runs with string3 even when it is empty. Without a row, flag turns false and
                // nothing is inserted.
                MyQuery tariff = BuildSingleQuery(string3, b);
                flag = tariff.Status;
                if (flag)
                {
                    MyQuery entry = CreateMonthlyQuery(e.Id, g.Year, g.Month, @as, b);
                    // Inverted on purpose: an existing row for this Id, month and @as means no
                    // insert, and the method returns false.
                    flag = !entry.Status;
                    if (flag)
                    {
                        // The empty monthly query object is reused to carry the new row's fields
                        // into Insert.
                        entry.ClearFieldsInfo();
                        entry.FieldPut(StringTable.akd(-598195073), e.Id);
                        entry.FieldPut(StringTable.akd(-598195187), formatter.FormatDateSlashed(g));
                        entry.FieldPut(StringTable.akd(-598147517), r);
                        entry.FieldPut(StringTable.akd(-598189315), myQuery.FieldGet(StringTable.akd(-598142456)));
                        entry.FieldPut(StringTable.akd(-598189429), myQuery.FieldGet(StringTable.akd(-598142458)));
                        entry.FieldPut(StringTable.akd(-598148110), myQuery.FieldGet(StringTable.akd(-598148224)));
                        entry.FieldPut(StringTable.akd(-598189417), tariff.FieldGet(StringTable.akd(-598142430)));
                        entry.FieldPut(StringTable.akd(-598189415), double3, 0, false);
                        entry.FieldPut(StringTable.akd(-598191675), @as);
                        entry.FieldPut(StringTable.akd(-598174122), string4);
                        entry.FieldPut(StringTable.akd(-598161963), string3);
                        // value is the span of hours worked out above.
                        entry.FieldPut(StringTable.akd(-598200504), value, 2, false);
                        entry.FieldPut(StringTable.akd(-598200493), partner.FieldGet(StringTable.akd(-598201656)));
                        // An Insert result of zero or more counts as success.
                        flag = entry.Insert(StringTable.akd(-598142416), b) >= 0;
                    }
                    connection.FreeQuery(entry);
                }
                connection.FreeQuery(tariff);
            }
            connection.FreeQuery(partner);
        }
        connection.FreeQuery(myQuery);

        return flag;
    }

    /// <summary>
    /// Reads the row for key b from the connection stored as a shared value, not the connection
    /// field. It returns one field and passes another out through e. Both stay empty when no row
    /// exists.
    /// </summary>
    public string ReadSettingValue(string b, out string e)
    {
        string result = string.Empty;
        e = string.Empty;

        List<QueryParameter> list = new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598142214), Value = b }
        };
        string text = StringTable.akd(-598142259);
        // The shared value is cast to MyConnect. Anything of another type makes this cast throw.
        MyQuery myQuery = ((MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671))).AddQuery(text, list, true);
        if (myQuery.Status)
        {
            e = myQuery.FieldGet(StringTable.akd(-598142325));
            result = myQuery.FieldGet(StringTable.akd(-598188690));
        }

        myQuery.FreeQuery();
        return result;
    }

    /// <summary>
    /// Returns the stored value for key b when e is null. Otherwise it writes e, updating an
    /// existing row or inserting a new one, and returns e on success or an empty string on failure.
    /// When no row exists and e is null, it returns an empty string and writes nothing.
    /// </summary>
    public string SaveSetting(string b, string e, DbTransaction g)
    {
        string result = string.Empty;
        bool flag = false;

        List<QueryParameter> list = new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598142214), Value = b }
        };
        string text = StringTable.akd(-598142259);
        // The read runs in the caller's transaction g, which may be null.
        MyQuery myQuery = connection.AddQuery(text, list, true, g);
        if (myQuery.Status)
        {
            result = myQuery.FieldGet(StringTable.akd(-598188690));
            if (e != null)
            {
                // A null g means this method owns the transaction. flag records that, so only this
                // method commits or rolls back it.
                if (g == null)
                {
                    g = connection.BeginTransaction();
                    flag = true;
                }

                myQuery.FieldPut(StringTable.akd(-598188690), e);
                // Updates the row found by key b and returns e only when Update reports a
                // non-negative result.
                result = ((myQuery.Update(StringTable.akd(-598142312), StringTable.akd(-598142316), new List<QueryParameter>
                {
                    new QueryParameter { Name = StringTable.akd(-598142214), Value = b }
                }, g) >= 0) ? e : string.Empty);
                if (flag)
                {
                    if (result != string.Empty)
                    {
                        connection.Commit(g);
                    }
                    else
                    {
                        connection.Rollback(g);
                    }
                }
            }
        }
        else if (e != null)
        {
            // The insert branch follows the same ownership rule for the transaction as the update
            // branch.
            if (g == null)
            {
                g = connection.BeginTransaction();
                flag = true;
            }

            myQuery.ClearFieldsInfo();
            myQuery.FieldPut(StringTable.akd(-598142214), b);
            // New rows get the key, a fixed value for the second field, and e.
            myQuery.FieldPut(StringTable.akd(-598142325), StringTable.akd(-598142277));
            myQuery.FieldPut(StringTable.akd(-598188690), e);
            result = ((myQuery.Insert(StringTable.akd(-598142312), g) >= 0) ? e : string.Empty);
            if (flag)
            {
                if (result != string.Empty)
                {
                    connection.Commit(g);
                }
                else
                {
                    connection.Rollback(g);
                }
            }
        }

        myQuery.FreeQuery();
        return result;
    }

    /// <summary>
    /// Checks connection e in two steps and returns true only when both pass. A null e skips every
    /// check and returns true. Each failure shows an error dialog over window b that names e's
    /// database.
    /// </summary>
    public bool ValidateDatabase(Window b, MyConnect e)
    {
        bool flag = true;

        if (e != null)
        {
            string text = StringTable.akd(-598145559);

            MyConnect myConnect = e;
            string text3 = text;

            List<QueryParameter> list = new List<QueryParameter>
            {
                new QueryParameter
                {
                    Name = StringTable.akd(-598145658),
                    Value = StringTable.akd(-598127941)
                }
            };
            MyQuery myQuery = myConnect.AddQuery(text3, list, true);

            // If the first query returns no row, the error message differs from the one shown when
            // the value is wrong.
            flag = myQuery.Status;
            if (flag)
            {
                // The first check only needs the field to contain a fixed text, not to equal it.
                flag = myQuery.FieldGet(StringTable.akd(-598145641)).Contains(StringTable.akd(-598142644));

                if (!flag)
                {
                    DialogService.ShowMessage(b, labels.Localize(StringTable.akd(-598180830)), string.Format(labels.Localize(StringTable.akd(-598142631)), e.GetDatabaseName()), MessageIcon.Error);
                }
            }
            else
            {
                DialogService.ShowMessage(b, labels.Localize(StringTable.akd(-598180830)), string.Format(labels.Localize(StringTable.akd(-598142623)), e.GetDatabaseName()), MessageIcon.Error);
            }

            e.FreeQuery(myQuery);
            // The second check runs only after the first one passed.
            if (flag)
            {
                myConnect = e;
                text3 = text;

                List<QueryParameter> list2 = new List<QueryParameter>
                {
                    new QueryParameter
                    {
                        Name = StringTable.akd(-598145658),
                        Value = StringTable.akd(-598180885)
                    }
                };
                myQuery = myConnect.AddQuery(text3, list2, true);

                flag = myQuery.Status;
                if (flag)
                {
                    // The second check needs an exact match with SaveEntry's value, and its
                    // message names both e's database and the main connection's database.
                    flag = myQuery.FieldGet(StringTable.akd(-598145641)) == SaveEntry(StringTable.akd(-598180885), null, null, null);
                    if (!flag)
                    {
                        DialogService.ShowMessage(b, labels.Localize(StringTable.akd(-598180830)), string.Format(labels.Localize(StringTable.akd(-598142711)), e.GetDatabaseName(), connection.GetDatabaseName()), MessageIcon.Error);
                    }
                }
                else
                {
                    DialogService.ShowMessage(b, labels.Localize(StringTable.akd(-598180830)), string.Format(labels.Localize(StringTable.akd(-598142623)), e.GetDatabaseName()), MessageIcon.Error);
                }

                e.FreeQuery(myQuery);
            }
        }

        return flag;
    }

    /// <summary>
    /// Reads the counter row for b in transaction e, adds one, stores the number back and returns
    /// it as padded text. Returns an empty string when no row exists.
    /// </summary>
    public string AdvanceMonth(string b, DbTransaction e)
    {
        string result;
        string key = StringTable.akd(-598142703);
        string value = StringTable.akd(-598142683);
        List<QueryParameter> @if = new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598142512), Value = b }
        };
        MyQuery myQuery = connection.AddQuery(value, @if, true, e);
        if (myQuery.Status)
        {
            // The width is 7 when b sorts after a fixed string by CompareTo and 6 otherwise. For
            // example, a stored 41 becomes 42 padded to that width.
            result = formatter.PadNumber((int)myQuery.FieldGetDouble(StringTable.akd(-598142482)) + 1, b.CompareTo(StringTable.akd(-598143840)) > 0 ? 7 : 6);
            myQuery.ClearFieldsInfo();
            // The padded text is parsed back and written with no decimals, so the stored value
            // keeps no leading zeros.
            myQuery.FieldPut(StringTable.akd(-598142482), formatter.FormatFixed(formatter.ParseIntOrZero(result), 0));

            List<QueryParameter> list = new List<QueryParameter>
            {
                new QueryParameter { Name = StringTable.akd(-598142512), Value = b }
            };
            myQuery.Update(StringTable.akd(-598142468), key, list, e);
        }
        else
        {
            result = string.Empty;
        }

        return result;
    }
}
