/*
 * Computes per-employee pay figures for a period and writes them inside one database transaction
 * per run. RunPeriodCalculation walks the selected employee lines and picks a base value for each
 * line from month totals according to the line kind. It hands each line to CalculateSegmentResult,
 * which sums days and averages ratios over a six-month window and adds threshold-based amounts
 * from CollectPeriodTotals. When the month is at most 6, that window reaches into a previous-year
 * archive database. RunMonthlyCalculation instead counts marked and worked days, builds report
 * rows from limit and grade queries, and saves each employee through a longer SaveRecord overload.
 * Both loops stop at the first failed save and then roll back; otherwise they commit.
 */
using System;
using System.Collections.Generic;
using System.Windows;

internal sealed partial class AttendanceReport
{
    /// <summary>
    /// Checks that the archive connection belongs to the period just before the shared intern
    /// connection's period: the same four-character year, an intern month one higher than the
    /// archive month, and the same period value. The checks run in that order, and the first
    /// mismatch writes one log entry and ends the check. A null connection is not checked and
    /// counts as a match.
    /// </summary>
    private bool ValidatePeriodMatch(Shared.MyConnect oConMaster)
    {
        // Starts as true so that a null master connection returns true without any query.
        bool lReturnValue = true;

        // The intern connection is read from a shared value on each call. Only the first four
        // characters of each year value are compared, so both values must hold at least four
        // characters.
        if (oConMaster != null)
        {
            // Get intern connection.
            var oCoIntern = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));

            // Check année <AnneePayeRemuneration>
            lReturnValue = Resolver.FindValue(oCoIntern, "AnneePayeRemuneration").Substring(0, 4) == Resolver.FindValue(oConMaster, "AnneePayeRemuneration").Substring(0, 4);
            // The month rule needs intern month minus 1 to equal the master month. For example, an
            // intern month of 3 matches only a master month of 2. A month that does not parse
            // counts as 0, so an unparsable intern month can only match a master month of -1.
            if (lReturnValue == true)
            {
                // Check mois <MoisPayeRemuneration>
                lReturnValue = Dates.ParseIntOrZero(Resolver.FindValue(oCoIntern, "MoisPayeRemuneration")) - 1 == Dates.ParseIntOrZero(Resolver.FindValue(oConMaster, "MoisPayeRemuneration"));
                if (lReturnValue == true)
                {
                    // Check période <Periode>
                    lReturnValue = Resolver.FindValue(oCoIntern, "Periode") == Resolver.FindValue(oConMaster, "Periode");
                    // The period values are compared as strings, so the two must match exactly.
                    if (lReturnValue == false)
                    {
                        // The message for a period mismatch is filled with the two year values,
                        // not the two period values.
                        Resolver.InsertLogEntry(string.Format(Config.Localize("la période du processus interne {0} est différent à celle du prossese actuel {1}"), Resolver.FindValue(oCoIntern, "AnneePayeRemuneration"), Resolver.FindValue(oConMaster, "AnneePayeRemuneration")), null);
                    }
                }
                else
                {
                    // Logs the intern month already reduced by 1, so the two numbers shown are the
                    // ones that were compared.
                    Resolver.InsertLogEntry(string.Format(Config.Localize("le mois du processus interne {0} est différent à celle du prossese actuel {1}"), Dates.ParseIntOrZero(Resolver.FindValue(oCoIntern, "MoisPayeRemuneration")) - 1, Dates.ParseIntOrZero(Resolver.FindValue(oConMaster, "MoisPayeRemuneration"))), null);
                }
            }
            else
            {
                Resolver.InsertLogEntry(string.Format(Config.Localize("l'année du processus interne {0} est différent à celle du prossese actuel {1}"), Resolver.FindValue(oCoIntern, "AnneePayeRemuneration"), Resolver.FindValue(oConMaster, "AnneePayeRemuneration")), null);
            }
        }
        // Stays true unless one of the three comparisons failed.
        return lReturnValue;
    }

    /// <summary>
    /// Runs the period calculation for every line selected by sFilter for the given year. When the
    /// month is at most 6 and the previous-year archive file exists, each line is calculated with
    /// the archive; otherwise each line is calculated without it. All writes share one transaction,
    /// which is committed only if every line succeeded. The method returns true when the totals
    /// query, the line query or the archive connection yields nothing, because no line then fails.
    /// </summary>
    public bool RunPeriodCalculation(Window oWin, FormController oController, string sFilter, string sYear, string sMonth, string sPeriod, string sKind)
    {
        // The default rate is parsed with the invariant culture and is passed unchanged to every
        // line.
        var dDefaultRate = Dates.ParseDoubleInvariant(Resolver.LookupValue(StringTable.akd(-598121096), null));
        var dBaseValue = 0d;
        var lOk = true;
        var sLineQuery = StringTable.akd(-598128266);
        var sTotalsQuery = StringTable.akd(-598191022);
        var sPeriodTotalsQuery = StringTable.akd(-598122109);
        var sKindQuery = StringTable.akd(-598120471);

        // The year and month parameters serve both the totals query and, inside the loop, the
        // period-totals query.
        var t_oTotalsParameters = new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598191386), Value = sYear },
            new QueryParameter { Name = StringTable.akd(-598191372), Value = sMonth }
        };
        // The line query takes only the year; the filter is inserted into the query text through
        // string.Format.
        var t_oLineParameters = new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598192930), Value = sYear }
        };

        // The month totals are read once, and their current row is reused for every line below. If
        // the query returns no row, nothing is calculated and the method returns true.
        var t_oTotals = connection.AddQuery(sTotalsQuery, t_oTotalsParameters, true);
        if (t_oTotals.Status)
        {
            // The archive is needed only for months 1 to 6, because the six-month window of
            // CalculateSegmentResult then reaches into the previous year. For month 4, that window
            // covers months 10 to 12 of the previous year and months 1 to 3 of the current year.
            if (Dates.ParseIntOrZero(sMonth) <= 6 && FileSystemHelper.TryFileExists(oController.GetText(StringTable.akd(-598128129))))
            {
                // Archive of the previous year
                var oArchive = new Shared.MyConnect(connection.GetDatabaseType(), connection.GetServerAddress(), oController.GetText(StringTable.akd(-598128129)), connection.GetLoginName(), connection.GetPassword(), string.Empty);
                // If the archive connection fails, lOk stays true and no line is processed.
                if (oArchive.Connect(connection.GetLoginName(), connection.GetPassword(), string.Empty, string.Empty))
                {
                    lOk = true;
                    // A period mismatch sets the result to false without touching any line, and
                    // ValidatePeriodMatch has already logged the reason.
                    if (ValidatePeriodMatch(oArchive))
                    {
                        var t_oLines = connection.AddQuery(string.Format(sLineQuery, sFilter), t_oLineParameters, true);
                        if (t_oLines.Status)
                        {
                            // One transaction covers every line of this run, so a single failed
                            // line undoes all the lines saved before it.
                            var oTransaction = connection.BeginTransaction();
                            // The loop ends at the end of the lines or at the first line whose
                            // calculation returns false.
                            while (t_oLines.Status && lOk)
                            {
                                string sLineKind;
                                // For any category other than the one compared here, the kind
                                // comes from a per-employee query inside the transaction. If that
                                // query returns no row, the kind is the empty string. Otherwise
                                // the kind is read from the line itself.
                                if (sKind != StringTable.akd(-598183900))
                                {
                                    var t_oKindParameters = new List<QueryParameter>
                                    {
                                        new QueryParameter { Name = StringTable.akd(-598114746), Value = t_oLines.FieldGet(StringTable.akd(-598192960)) },
                                        new QueryParameter { Name = StringTable.akd(-598114732), Value = sKind }
                                    };
                                    var t_oKind = connection.AddQuery(sKindQuery, t_oKindParameters, true, oTransaction);
                                    sLineKind = t_oKind.Status ? t_oKind.FieldGet(StringTable.akd(-598118932)) : string.Empty;
                                    t_oKind.FreeQuery();
                                }
                                else
                                {
                                    sLineKind = t_oLines.FieldGet(StringTable.akd(-598200428));
                                }

                                // Selects the base value by kind: one field of the month totals,
                                // or that field plus a second one. A kind matching none of the
                                // branches keeps the base value of the previous line, or 0 for the
                                // first line.
                                if (sLineKind == StringTable.akd(-598180521))
                                {
                                    dBaseValue = t_oTotals.FieldGetDouble(StringTable.akd(-598181736));
                                }
                                else if (sLineKind == StringTable.akd(-598201556) || sLineKind == StringTable.akd(-598200414))
                                {
                                    dBaseValue = t_oTotals.FieldGetDouble(StringTable.akd(-598181736)) + t_oTotals.FieldGetDouble(StringTable.akd(-598128244));
                                }
                                else if (sLineKind == StringTable.akd(-598201774))
                                {
                                    // The period totals are queried again for each line of this
                                    // kind, using the year and month parameters. If the query
                                    // returns no row, the previous base value is kept.
                                    var t_oPeriod = connection.AddQuery(oTransaction, sPeriodTotalsQuery, t_oTotalsParameters, true);
                                    if (t_oPeriod.Status)
                                    {
                                        dBaseValue = t_oPeriod.FieldGetDouble(StringTable.akd(-598181736));
                                    }
                                    connection.FreeQuery(t_oPeriod);
                                }
                                else if (sLineKind == StringTable.akd(-598201737))
                                {
                                    var t_oPeriod = connection.AddQuery(oTransaction, sPeriodTotalsQuery, t_oTotalsParameters, true);
                                    if (t_oPeriod.Status)
                                    {
                                        dBaseValue = t_oPeriod.FieldGetDouble(StringTable.akd(-598181736)) + t_oPeriod.FieldGetDouble(StringTable.akd(-598128244));
                                    }
                                    connection.FreeQuery(t_oPeriod);
                                }

                                // The kind string is parsed to an integer for
                                // CalculateSegmentResult's switch, and a kind that does not parse
                                // becomes 0. The open archive is passed so that the previous-year
                                // part of the window is read from it.
                                lOk = CalculateSegmentResult(oTransaction, t_oLines.FieldGet(StringTable.akd(-598192960)), t_oLines.FieldGet(StringTable.akd(-598180562)), sYear, sMonth, dDefaultRate, t_oLines.FieldGetDouble(StringTable.akd(-598200968)), Dates.ParseIntOrZero(sLineKind), t_oLines.FieldGetDouble(StringTable.akd(-598192743)), dBaseValue, t_oLines.FieldGetDouble(StringTable.akd(-598115766)), oArchive, sKind);
                                t_oLines.Skip();
                            }
                            // Commits only when every line succeeded; the failing line's work is
                            // rolled back together with the others.
                            if (lOk)
                            {
                                connection.Commit(oTransaction);
                            }
                            else
                            {
                                connection.Rollback(oTransaction);
                            }
                        }
                        connection.FreeQuery(t_oLines);
                    }
                    else
                    {
                        lOk = false;
                    }
                }
                // Disconnects the archive whether or not the connection attempt succeeded.
                oArchive.Disconnect();
            }
            else
            {
                // No archive is used on this path, so the six-month window stays within the
                // current year.
                lOk = true;
                var t_oLines = connection.AddQuery(string.Format(sLineQuery, sFilter), t_oLineParameters, true);
                if (t_oLines.Status)
                {
                    var oTransaction = connection.BeginTransaction();
                    while (t_oLines.Status && lOk)
                    {
                        // On this path the kind always comes from the line, whatever the category.
                        var sLineKind = t_oLines.FieldGet(StringTable.akd(-598200428));
                        if (sLineKind == StringTable.akd(-598180521))
                        {
                            dBaseValue = t_oTotals.FieldGetDouble(StringTable.akd(-598181736));
                        }
                        else if (sLineKind == StringTable.akd(-598201556) || sLineKind == StringTable.akd(-598200414))
                        {
                            dBaseValue = t_oTotals.FieldGetDouble(StringTable.akd(-598181736)) + t_oTotals.FieldGetDouble(StringTable.akd(-598128244));
                        }
                        else if (sLineKind == StringTable.akd(-598201774))
                        {
                            var t_oPeriod = connection.AddQuery(oTransaction, sPeriodTotalsQuery, t_oTotalsParameters, true);
                            if (t_oPeriod.Status)
                            {
                                dBaseValue = t_oPeriod.FieldGetDouble(StringTable.akd(-598181736));
                            }
                            connection.FreeQuery(t_oPeriod);
                        }
                        else if (sLineKind == StringTable.akd(-598201737))
                        {
                            var t_oPeriod = connection.AddQuery(oTransaction, sPeriodTotalsQuery, t_oTotalsParameters, true);
                            if (t_oPeriod.Status)
                            {
                                dBaseValue = t_oPeriod.FieldGetDouble(StringTable.akd(-598181736)) + t_oPeriod.FieldGetDouble(StringTable.akd(-598128244));
                            }
                            connection.FreeQuery(t_oPeriod);
                        }

                        // A null archive makes CalculateSegmentResult skip every previous-year
                        // query.
                        lOk = CalculateSegmentResult(oTransaction, t_oLines.FieldGet(StringTable.akd(-598192960)), t_oLines.FieldGet(StringTable.akd(-598180562)), sYear, sMonth, dDefaultRate, t_oLines.FieldGetDouble(StringTable.akd(-598200968)), Dates.ParseIntOrZero(sLineKind), t_oLines.FieldGetDouble(StringTable.akd(-598192743)), dBaseValue, t_oLines.FieldGetDouble(StringTable.akd(-598115766)), null, sKind);
                        t_oLines.Skip();
                    }
                    if (lOk)
                    {
                        connection.Commit(oTransaction);
                    }
                    else
                    {
                        connection.Rollback(oTransaction);
                    }
                }
                connection.FreeQuery(t_oLines);
            }
        }
        // The totals query is freed on every path, including when it returned no row.
        connection.FreeQuery(t_oTotals);
        return lOk;
    }

    /// <summary>
    /// Calculates the monthly attendance figures of every selected employee and saves one record
    /// per employee and month inside a single transaction. The period window, the owner window and
    /// the year and month are stored on the instance before any query runs, so the helpers called
    /// below can read them.
    /// </summary>
    public bool RunMonthlyCalculation(Window oWin, string sFilter, string sYear, string sMonth, DateTime dFrom, DateTime dTo, LookupItem oPeriod, string sKind)
    {
        var lOk = true;
        // The rate factor is read from the same setting as the default rate in
        // RunPeriodCalculation and is passed to every saved record.
        var dRateFactor = Dates.ParseDoubleInvariant(Resolver.LookupValue(StringTable.akd(-598121096), null));
        var sLineQuery = StringTable.akd(-598128266);
        var sKindQuery = StringTable.akd(-598120471);
        var sProjectQuery = StringTable.akd(-598118123);
        var sLimitQuery = StringTable.akd(-598199103);
        var sGradeQuery = StringTable.akd(-598085691);
        var sAttendanceQuery = StringTable.akd(-598117266);
        // The record lookup query is built from three parts, with the first part receiving the
        // second through string.Format.
        var sRecordQuery = string.Format(StringTable.akd(-598118993), StringTable.akd(-598118310)) + StringTable.akd(-598115099) + StringTable.akd(-598117199);

        // These assignments must happen before the loop, because the helpers called inside it may
        // read them.
        OwnerWindow = oWin;
        PeriodStart = dFrom;
        PeriodEnd = dTo;
        ProductCode = sYear; BranchCode = sMonth;

        var t_oCalendarParameters = new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598191386), Value = sYear },
            new QueryParameter { Name = StringTable.akd(-598191372), Value = sMonth }
        };
        var t_oLineParameters = new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598192930), Value = sYear }
        };

        // Calendar row of the month: one day mark per day
        var t_oCalendar = connection.AddQuery(StringTable.akd(-598122109), t_oCalendarParameters, true);
        // Without a calendar row, no employee is processed and the method returns true.
        if (t_oCalendar.Status)
        {
            var t_oLines = connection.AddQuery(string.Format(sLineQuery, sFilter), t_oLineParameters, true);
            if (t_oLines.Status)
            {
                // Every employee of the run shares this transaction, and the first failed save
                // rolls all of them back.
                var oTransaction = connection.BeginTransaction();
                while (t_oLines.Status && lOk)
                {
                    var sEmployee = t_oLines.FieldGet(StringTable.akd(-598192960));
                    var t_oKindParameters = new List<QueryParameter>
                    {
                        new QueryParameter { Name = StringTable.akd(-598114746), Value = sEmployee },
                        new QueryParameter { Name = StringTable.akd(-598114732), Value = sKind }
                    };

                    // Pay type of the employee, or of his project for the chosen category
                    string sPayType;
                    // For any category other than the one compared here, the pay type is read per
                    // employee within the transaction; an empty result gives an empty pay type.
                    // Otherwise the pay type comes from the line.
                    if (sKind != StringTable.akd(-598183900))
                    {
                        var t_oKind = connection.AddQuery(sKindQuery, t_oKindParameters, true, oTransaction);
                        sPayType = t_oKind.Status ? t_oKind.FieldGet(StringTable.akd(-598118932)) : string.Empty;
                        t_oKind.FreeQuery();
                    }
                    else
                    {
                        sPayType = t_oLines.FieldGet(StringTable.akd(-598200428));
                    }
                    // Reuses the employee and category parameters of the kind query. The project
                    // query stays open until after the record is saved, because CountMarkedDays,
                    // IsPaidDay and SaveRecord all read it.
                    var t_oProject = connection.AddQuery(sProjectQuery, t_oKindParameters, true, oTransaction);

                    // Days to work, days worked, and whether the missing days are paid
                    long nMarked = CountMarkedDays(t_oCalendar, t_oLines, t_oProject, sKind);
                    // The period bounds are turned into eight-digit yyyyMMdd integers, which order
                    // numerically the same way as the dates. nMarked is handed over so that the
                    // worked days are derived from the marked days.
                    var nDays = DeductWeekendDays(oTransaction, t_oCalendar, sAttendanceQuery, sEmployee, Dates.ParseIntOrZero(dFrom.ToString("yyyyMMdd")), Dates.ParseIntOrZero(dTo.ToString("yyyyMMdd")), sKind, nMarked);
                    // Whether the days not worked are paid is decided only after knowing whether
                    // any days are missing.
                    var lPaid = IsPaidDay(nDays < nMarked, t_oLines, t_oProject, sPayType, sKind);
                    // For example, 22 marked days and 20 worked days give 2 absent days.
                    double dAbsent = nMarked - nDays;

                    var dRate = 0d;
                    var dHours = 0d;
                    // LoadTotals fills the day rate and the hours per day through its ref
                    // arguments; both stay 0 if it sets nothing.
                    LoadTotals(oTransaction, sPayType, t_oLines.FieldGet(StringTable.akd(-598180562)), sYear, sMonth, ref dRate, ref dHours);
                    // When the missing days are paid, the employee is paid for all marked days;
                    // otherwise only for the days worked. With a rate of 100, 22 marked days and
                    // 20 worked days, the gross is 2200 if paid and 2000 if not.
                    var dPaidDays = lPaid ? nMarked : nDays;
                    var dGross = dRate * dPaidDays;

                    // Pay lines of the employee with their limits
                    var t_oRows = new List<ReportRow>();
                    var dBonus = 0d;
                    // Each limit row produces one report row, and its amount is computed from the
                    // gross.
                    var t_oLimits = connection.AddQuery(oTransaction, sLimitQuery, new List<QueryParameter> { new QueryParameter { Name = StringTable.akd(-598199479), Value = sEmployee } }, true);
                    while (t_oLimits.Status)
                    {
                        var dAmount = 0d;
                        t_oRows.Add(new ReportRow { cqa = t_oLimits.FieldGet(StringTable.akd(-598118779)) });
                        // The returned index points to the row that the helper filled, which may
                        // not be the last one added.
                        var nIndex = LoadLineAndComputeAmount(t_oLimits, dGross, ref dAmount, t_oRows);
                        // For rows flagged this way, the helper's amount is replaced by a
                        // calculated bonus, and the bonus is also summed for the saved record.
                        if (t_oRows[nIndex].cst == StringTable.akd(-598180542))
                        {
                            dAmount = CalculateBonus(oTransaction, sEmployee, sYear, sMonth, string.Empty, t_oRows[nIndex].cqa, t_oRows[nIndex].csu, 0d, t_oRows[nIndex].ctc, t_oRows[nIndex].csr, t_oRows[nIndex].csq, t_oRows[nIndex].css, dRate, dPaidDays, t_oLimits.FieldGetDouble(StringTable.akd(-598199489)), t_oRows[nIndex].csv == StringTable.akd(-598180542));
                            dBonus += dAmount;
                        }
                        // The limit is applied after any bonus, so bonuses are capped too before
                        // the amount is stored on the row.
                        ApplyLimit(t_oRows[nIndex], null, ref dAmount);
                        t_oRows[nIndex].ctd = dAmount;

                        // The grade query for the same employee and code may add one more report
                        // row to the list.
                        var t_oGrade = connection.AddQuery(oTransaction, sGradeQuery, new List<QueryParameter>
                        {
                            new QueryParameter { Name = StringTable.akd(-598199479), Value = sEmployee },
                            new QueryParameter { Name = StringTable.akd(-598199340), Value = t_oRows[nIndex].cqa }
                        }, true);
                        if (t_oGrade.Status)
                        {
                            LoadLine(t_oGrade, t_oRows);
                        }
                        t_oGrade.FreeQuery();
                        t_oLimits.Skip();
                    }
                    connection.FreeQuery(t_oLimits);

                    // Seniority: 25 and 30 years since hiring
                    var dHired = t_oLines.FieldGetDate(StringTable.akd(-598192418));
                    // Both flags are computed from the same field, the hiring date and the end of
                    // the period.
                    var lFirst = IsWithinTwentyFiveYears(t_oLines.FieldGet(StringTable.akd(-598127650)), dHired, dTo);
                    var lSecond = IsWithinThirtyYears(t_oLines.FieldGet(StringTable.akd(-598127650)), dHired, dTo);

                    var t_oRecord = connection.AddQuery(oTransaction, sRecordQuery, new List<QueryParameter>
                    {
                        new QueryParameter { Name = StringTable.akd(-598192244), Value = sEmployee },
                        new QueryParameter { Name = StringTable.akd(-598192216), Value = sYear },
                        new QueryParameter { Name = StringTable.akd(-598193138), Value = sMonth },
                        new QueryParameter { Name = StringTable.akd(-598192218), Value = sKind }
                    }, true);
                    // The absence of an existing record for this employee, year, month and
                    // category marks the save as new.
                    var lNew = !t_oRecord.Status;
                    connection.FreeQuery(t_oRecord);

                    // Worked days and their hours always go to the worked columns. The absent days
                    // and their hours go to the paid-absence columns when lPaid is true, and to
                    // the unpaid columns otherwise. The absent count is also passed once more
                    // without regard to lPaid, and the bonus sum is passed twice.
                    lOk = SaveRecord(oTransaction, t_oLines, t_oProject, sEmployee, sYear, sMonth, sPayType, t_oLines.FieldGet(StringTable.akd(-598212024)), t_oLines.FieldGet(StringTable.akd(-598205374)), oPeriod.Item, sKind, t_oLines.FieldGet(StringTable.akd(-598179859)),
                        nDays * dHours, dRate, nMarked, 0d, 0d,
                        lPaid ? dAbsent : 0d, lPaid ? dAbsent * dHours : 0d, 0d, 0d,
                        nDays, nDays * dHours, lPaid ? 0d : dAbsent, 0d, lPaid ? 0d : dAbsent * dHours, 0d,
                        0d, 0d, 0d, 0d, dAbsent, 0d, 0d,
                        string.Empty, t_oLines.FieldGet(StringTable.akd(-598193081)), string.Empty, string.Empty, string.Empty, 0d, 0d,
                        dFrom, dTo, sKind, t_oRows, lNew, dRateFactor, false, 0d, 0d, 0d, lFirst, dBonus, lSecond, dBonus, false);
                    // The project query is freed only after SaveRecord, since SaveRecord reads
                    // from it.
                    connection.FreeQuery(t_oProject);
                    t_oLines.Skip();
                }
                // Commit or rollback covers all employees at once.
                if (lOk)
                {
                    connection.Commit(oTransaction);
                }
                else
                {
                    connection.Rollback(oTransaction);
                }
            }
            connection.FreeQuery(t_oLines);
        }
        connection.FreeQuery(t_oCalendar);
        return lOk;
    }

    /// <summary>
    /// Computes and stores one employee's rate and total for a year and month over a six-month
    /// window that ends with the previous month. With an archive, the window also takes in the end
    /// of the previous year. Day totals and an average ratio decide between the branch that adds
    /// threshold-based amounts and the one that does not. The result of the write is stored in
    /// IsEnabled and returned.
    /// </summary>
    private bool CalculateSegmentResult(DbTransaction oTransaction, string sEmployee, string sCode, string sYear, string sMonth, double dDefaultRate, double dFactor, int nKind, double dAmount, double dBaseValue, double dExtraValue, Shared.MyConnect oArchive, string sKind)
    {
        var oCoIntern = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
        var nYear = Dates.ParseIntOrZero(sYear);
        var nMonth = Dates.ParseIntOrZero(sMonth);
        var nPreviousYear = nYear - 1;
        // With a month at most 6, the previous-year part runs from 6 plus the month up to 12; for
        // month 2 that is months 8 to 12. This part is only read when an archive is passed, which
        // RunPeriodCalculation does only for months up to 6.
        var nPreviousFromMonth = 12 - (6 - nMonth);
        var nPreviousToMonth = 12;
        // For month 9, the current-year part is months 3 to 8. For month 1, it runs from 1 to 0
        // and so covers no month.
        var nFromMonth = nMonth > 6 ? nMonth - 6 : 1;
        var nToMonth = nMonth - 1;
        var sDetailQuery = StringTable.akd(-598128230);
        var sRatioQuery = StringTable.akd(-598128592);
        var sDaysQuery = StringTable.akd(-598128818);
        var t_oParameters = new List<QueryParameter>();

        var dDayCount = 0d;
        var dWorked = 0d;
        var dTarget = 0d;
        double dAverage;
        double dHours1 = 0d, dValue1 = 0d;
        double dHours2 = 0d, dValue2 = 0d;
        double dHours3 = 0d, dValue3 = 0d;
        double dHours4 = 0d, dValue4 = 0d;
        double dHours5 = 0d, dValue5 = 0d;
        double dHours6 = 0d, dValue6 = 0d;
        double dHours7 = 0d, dValue7 = 0d;

        // The archive's day rows are summed first. Counters are not reset afterwards, so the
        // current-year rows below add to the same totals.
        if (oArchive != null)
        {
            // Days of the previous year from the archive
            t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598192244), Value = sEmployee });
            t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598192216), Value = Dates.PadNumber(nPreviousYear, 4) });
            t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598193138), Value = Dates.PadNumber(nPreviousFromMonth, 2) });
            t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598193138), Value = Dates.PadNumber(nPreviousToMonth, 2) });
            var t_oArchiveDays = oArchive.AddQuery(sDaysQuery, t_oParameters, true);
            while (t_oArchiveDays.Status)
            {
                dWorked += t_oArchiveDays.FieldGetDouble(StringTable.akd(-598181738));
                dTarget += t_oArchiveDays.FieldGetDouble(StringTable.akd(-598181724));
                dDayCount++;
                t_oArchiveDays.Skip();
            }
            oArchive.FreeQuery(t_oArchiveDays);

            // The weighted average over both years is used only when the archive holds the
            // required table; otherwise only current-year ratios are averaged.
            if (oArchive.TableExist(StringTable.akd(-598128681)))
            {
                dAverage = CalculateWeightedAverage(oTransaction, oArchive, oCoIntern, sRatioQuery, sEmployee, nPreviousYear, nPreviousFromMonth, nPreviousToMonth, nYear, nFromMonth, nToMonth);
            }
            else
            {
                dAverage = SumMonthlyRatios(oTransaction, oCoIntern, sRatioQuery, sEmployee, nYear, nFromMonth, nToMonth);
            }
        }
        else
        {
            dAverage = SumMonthlyRatios(oTransaction, oCoIntern, sRatioQuery, sEmployee, nYear, nFromMonth, nToMonth);
        }

        // Daily amounts are saved before the current-year days are read, within the same
        // transaction.
        SaveDailyAmounts(oTransaction, sEmployee, sYear, sMonth, sKind);

        // Days of the current year
        t_oParameters.Clear();
        t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598192244), Value = sEmployee });
        t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598192216), Value = sYear });
        t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598193138), Value = Dates.PadNumber(nFromMonth, 2) });
        t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598193138), Value = Dates.PadNumber(nToMonth, 2) });
        // The current-year rows come from the intern connection within the transaction, so they
        // can include rows written earlier in this run.
        var t_oDays = oCoIntern.AddQuery(oTransaction, sDaysQuery, t_oParameters, true);
        while (t_oDays.Status)
        {
            dWorked += t_oDays.FieldGetDouble(StringTable.akd(-598181738));
            dTarget += t_oDays.FieldGetDouble(StringTable.akd(-598181724));
            dDayCount++;
            t_oDays.Skip();
        }
        oCoIntern.FreeQuery(t_oDays);

        // && binds tighter than ||, so this branch runs either when the day count, worked days,
        // target and amount are all positive, or when the average alone is positive.
        if (dDayCount > 0d && dWorked > 0d && dTarget > 0d && dAmount > 0d || dAverage > 0d)
        {
            var dRate = 0d;
            // Kinds 1 and 4 turn the amount into an hourly rate: with amount 2000, base 160 and
            // factor 1, the divisor is 160 × 1 / 8 = 20 and the rate is 100. Kinds 2, 3 and 5 use
            // the amount as the rate; other kinds start from 0.
            switch (nKind)
            {
                case 1:
                case 4:
                    var dDivisor = dBaseValue * dFactor / 8d;
                    dRate = dDivisor != 0d ? dAmount / dDivisor : 0d;
                    break;
                case 2:
                case 3:
                case 5:
                    dRate = dAmount;
                    break;
            }

            // Each call resets and fills one hours and value pair for one type over the same
            // window, including the archive part when the archive is present.
            CollectPeriodTotals(oTransaction, oArchive, oCoIntern, sDetailQuery, sEmployee, nPreviousYear, nPreviousFromMonth, nPreviousToMonth, nYear, nFromMonth, nToMonth, StringTable.akd(-598115984), ref dHours1, ref dValue1);
            CollectPeriodTotals(oTransaction, oArchive, oCoIntern, sDetailQuery, sEmployee, nPreviousYear, nPreviousFromMonth, nPreviousToMonth, nYear, nFromMonth, nToMonth, StringTable.akd(-598116083), ref dHours2, ref dValue2);
            CollectPeriodTotals(oTransaction, oArchive, oCoIntern, sDetailQuery, sEmployee, nPreviousYear, nPreviousFromMonth, nPreviousToMonth, nYear, nFromMonth, nToMonth, StringTable.akd(-598128672), ref dHours3, ref dValue3);
            CollectPeriodTotals(oTransaction, oArchive, oCoIntern, sDetailQuery, sEmployee, nPreviousYear, nPreviousFromMonth, nPreviousToMonth, nYear, nFromMonth, nToMonth, StringTable.akd(-598128643), ref dHours4, ref dValue4);
            CollectPeriodTotals(oTransaction, oArchive, oCoIntern, sDetailQuery, sEmployee, nPreviousYear, nPreviousFromMonth, nPreviousToMonth, nYear, nFromMonth, nToMonth, StringTable.akd(-598128650), ref dHours5, ref dValue5);
            CollectPeriodTotals(oTransaction, oArchive, oCoIntern, sDetailQuery, sEmployee, nPreviousYear, nPreviousFromMonth, nPreviousToMonth, nYear, nFromMonth, nToMonth, StringTable.akd(-598115889), ref dHours6, ref dValue6);
            CollectPeriodTotals(oTransaction, oArchive, oCoIntern, sDetailQuery, sEmployee, nPreviousYear, nPreviousFromMonth, nPreviousToMonth, nYear, nFromMonth, nToMonth, StringTable.akd(-598115880), ref dHours7, ref dValue7);

            // Only the first four types are pooled for the share test; types 5 to 7 have their own
            // rules below.
            var dSumHours = dHours1 + dHours2 + dHours3 + dHours4;
            var dSumValues = dValue1 + dValue2 + dValue3 + dValue4;

            // The share is pooled hours as a percentage of the target, rounded to two places. For
            // example, 45 hours against a target of 150 gives 30.00, which meets the threshold and
            // adds the pooled values divided by the target.
            var dShare = dTarget > 0d ? dSumHours / dTarget * 100d : 0d;
            dShare = Math.Round(dShare, 2, MidpointRounding.AwayFromZero);
            if (dShare >= 30d && dTarget > 0d)
            {
                dRate += dSumValues / dTarget;
            }
            // Type 5 needs no share threshold: any positive hours add its value per target unit.
            if (dHours5 > 0d && dTarget > 0d)
            {
                dRate += dValue5 / dTarget;
            }

            // Types 6 and 7 compare hours per counted day row, not per target. Each needs at least
            // 96 after rounding to add its value divided by the target.
            dShare = dDayCount > 0d ? dHours6 / dDayCount : 0d;
            dShare = Math.Round(dShare, 2, MidpointRounding.AwayFromZero);
            if (dShare >= 96d && dTarget > 0d)
            {
                dRate += dValue6 / dTarget;
            }

            dShare = dDayCount > 0d ? dHours7 / dDayCount : 0d;
            dShare = Math.Round(dShare, 2, MidpointRounding.AwayFromZero);
            if (dShare >= 96d && dTarget > 0d)
            {
                dRate += dValue7 / dTarget;
            }

            // The average ratio is added last, after every threshold amount.
            dRate += dAverage;
            // The total is computed from the unrounded rate, and only then are both rounded half
            // away from zero to two places.
            var dTotal = dRate * dFactor;
            dRate = Math.Round(dRate, 2, MidpointRounding.AwayFromZero);
            dTotal = Math.Round(dTotal, 2, MidpointRounding.AwayFromZero);
            // The stored result becomes both the IsEnabled value and this method's return value.
            IsEnabled = SaveRecord(oTransaction, oCoIntern, sEmployee, sCode, sYear, sMonth, dTotal, dRate);
        }
        else
        {
            // With no usable day data and no positive average, only the kind-based rate is stored,
            // without any threshold amounts.
            double dRate;
            switch (nKind)
            {
                case 1:
                case 4:
                    // Unlike the other branch, this one also needs a positive factor before
                    // dividing.
                    dRate = dFactor > 0d && dBaseValue != 0d ? dAmount / (dBaseValue * dFactor / 8d) : 0d;
                    break;
                case 2:
                case 3:
                case 5:
                    dRate = dAmount;
                    break;
                default:
                    dRate = 0d;
                    break;
            }
            var dTotal = dRate * dFactor;
            dRate = Math.Round(dRate, 2, MidpointRounding.AwayFromZero);
            dTotal = Math.Round(dTotal, 2, MidpointRounding.AwayFromZero);
            IsEnabled = SaveRecord(oTransaction, oCoIntern, sEmployee, sCode, sYear, sMonth, dTotal, dRate);
        }
        // Returns whatever the last SaveRecord stored in IsEnabled.
        return IsEnabled;
    }

    /// <summary>
    /// With an archive, one average is taken over the month totals of both years together. For
    /// example, 3 archive months totalling 0.9 and 3 current months totalling 1.5 give 2.4 / 6 =
    /// 0.4. Without an archive, only current-year months are averaged. The result is rounded to two
    /// places.
    /// </summary>
    private double CalculateWeightedAverage(DbTransaction oTransaction, Shared.MyConnect oArchive, Shared.MyConnect oCoIntern, string sQuery, string sEmployee, int nPreviousYear, int nPreviousFromMonth, int nPreviousToMonth, int nYear, int nFromMonth, int nToMonth)
    {
        double dResult;
        if (oArchive != null)
        {
            var dMonths = 0d;
            var dTotal = 0d;
            // The archive is queried outside the transaction, since the transaction belongs to the
            // current connection.
            AccumulateRatios(null, oArchive, sQuery, sEmployee, nPreviousYear, nPreviousFromMonth, nPreviousToMonth, ref dMonths, ref dTotal);
            AccumulateRatios(oTransaction, oCoIntern, sQuery, sEmployee, nYear, nFromMonth, nToMonth, ref dMonths, ref dTotal);
            // With no month rows in either year, the result is 0 rather than a division by zero.
            dResult = dMonths != 0d ? dTotal / dMonths : 0d;
        }
        else
        {
            dResult = SumMonthlyRatios(oTransaction, oCoIntern, sQuery, sEmployee, nYear, nFromMonth, nToMonth);
        }
        return Math.Round(dResult, 2, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Averages the monthly ratio totals of one employee over a month range of one year, and
    /// returns 0 when the query yields no row. The grouping relies on consecutive rows sharing
    /// month and day, so rows must arrive ordered by month and then by day; otherwise one month is
    /// counted more than once.
    /// </summary>
    private double SumMonthlyRatios(DbTransaction oTransaction, Shared.MyConnect oConnect, string sQuery, string sEmployee, int nYear, int nFromMonth, int nToMonth)
    {
        var dResult = 0d;
        var t_oParameters = new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598118541), Value = sEmployee },
            new QueryParameter { Name = StringTable.akd(-598118655), Value = Dates.PadNumber(nYear, 4) },
            new QueryParameter { Name = StringTable.akd(-598118625), Value = Dates.PadNumber(nFromMonth, 2) },
            new QueryParameter { Name = StringTable.akd(-598118625), Value = Dates.PadNumber(nToMonth, 2) }
        };

        var t_oQuery = oConnect.AddQuery(oTransaction, sQuery, t_oParameters, true);
        // With at least one row, at least one month is counted, so the division below always has a
        // nonzero divisor.
        if (t_oQuery.Status)
        {
            var dMonths = 0d;
            var dTotal = 0d;
            while (t_oQuery.Status)
            {
                var dMonthTotal = 0d;
                var sMonthValue = t_oQuery.FieldGet(StringTable.akd(-598118625));
                // The inner loops move the cursor forward with Skip, and the outer loops only test
                // Status and the field values. That keeps each row consumed exactly once.
                while (t_oQuery.Status && sMonthValue == t_oQuery.FieldGet(StringTable.akd(-598118625)))
                {
                    var dDayTotal = 0d;
                    var dDayCount = 0d;
                    var sDayValue = t_oQuery.FieldGet(StringTable.akd(-598118597));
                    while (t_oQuery.Status && sMonthValue == t_oQuery.FieldGet(StringTable.akd(-598118625)) && sDayValue == t_oQuery.FieldGet(StringTable.akd(-598118597)))
                    {
                        // Each row contributes one field divided by another. With doubles, a zero
                        // divisor yields infinity or NaN instead of an exception.
                        dDayTotal += t_oQuery.FieldGetDouble(StringTable.akd(-598118880)) / t_oQuery.FieldGetDouble(StringTable.akd(-598128765));
                        dDayCount++;
                        t_oQuery.Skip();
                    }
                    // Several rows on one day are averaged, and a single row counts as is. For
                    // example, rows of 0.2 and 0.4 on one day and 0.5 on the next give a month
                    // total of 0.3 + 0.5 = 0.8.
                    dMonthTotal += dDayCount > 1d ? dDayTotal / dDayCount : dDayTotal;
                }
                dMonths++;
                dTotal += dMonthTotal;
            }
            // The average over months is rounded half away from zero to two places.
            dResult = Math.Round(dTotal / dMonths, 2, MidpointRounding.AwayFromZero);
        }
        t_oQuery.FreeQuery();
        return dResult;
    }

    /// <summary>
    /// Applies the same month and day grouping as SumMonthlyRatios, but adds the month count and
    /// month totals to the caller's running counters instead of averaging. This lets two
    /// connections feed one average. It returns the updated running total.
    /// </summary>
    private double AccumulateRatios(DbTransaction oTransaction, Shared.MyConnect oConnect, string sQuery, string sEmployee, int nYear, int nFromMonth, int nToMonth, ref double dMonths, ref double dTotal)
    {
        var t_oParameters = new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598118541), Value = sEmployee },
            new QueryParameter { Name = StringTable.akd(-598118655), Value = Dates.PadNumber(nYear, 4) },
            new QueryParameter { Name = StringTable.akd(-598118625), Value = Dates.PadNumber(nFromMonth, 2) },
            new QueryParameter { Name = StringTable.akd(-598118625), Value = Dates.PadNumber(nToMonth, 2) }
        };

        // This overload takes the transaction as the last argument, and the archive call passes
        // null here.
        var t_oQuery = oConnect.AddQuery(sQuery, t_oParameters, true, oTransaction);
        while (t_oQuery.Status)
        {
            var dMonthTotal = 0d;
            var sMonthValue = t_oQuery.FieldGet(StringTable.akd(-598118625));
            while (t_oQuery.Status && sMonthValue == t_oQuery.FieldGet(StringTable.akd(-598118625)))
            {
                var dDayTotal = 0d;
                var dDayCount = 0d;
                var sDayValue = t_oQuery.FieldGet(StringTable.akd(-598118597));
                while (t_oQuery.Status && sMonthValue == t_oQuery.FieldGet(StringTable.akd(-598118625)) && sDayValue == t_oQuery.FieldGet(StringTable.akd(-598118597)))
                {
                    dDayTotal += t_oQuery.FieldGetDouble(StringTable.akd(-598118880)) / t_oQuery.FieldGetDouble(StringTable.akd(-598128765));
                    dDayCount++;
                    t_oQuery.Skip();
                }
                dMonthTotal += dDayCount > 1d ? dDayTotal / dDayCount : dDayTotal;
            }
            // Each distinct month group adds 1 to the shared month count.
            dMonths = dMonths + 1d;
            dTotal = dTotal + dMonthTotal;
        }
        t_oQuery.FreeQuery();
        return dTotal;
    }

    /// <summary>
    /// Sums hours and values of one type for an employee over the six-month window. Each list row
    /// adds its hours, then a detail lookup for that row's month and type adds the difference of
    /// two detail fields. The archive is included for the previous-year part when present. It
    /// always returns true.
    /// </summary>
    private bool CollectPeriodTotals(DbTransaction oTransaction, Shared.MyConnect oArchive, Shared.MyConnect oCoIntern, string sDetailQuery, string sEmployee, int nPreviousYear, int nPreviousFromMonth, int nPreviousToMonth, int nYear, int nFromMonth, int nToMonth, string sType, ref double dHours, ref double dValue)
    {
        var sListQuery = StringTable.akd(-598128751);
        // Both outputs are reset, so values left over from a previous call never carry into this
        // type.
        dHours = 0d;
        dValue = 0d;
        var t_oParameters = new List<QueryParameter>();

        // Archive rows are read without the transaction, which belongs to the current connection.
        if (oArchive != null)
        {
            // Previous year from the archive
            t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598200595), Value = sEmployee });
            t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598200581), Value = Dates.PadNumber(nPreviousYear, 4) });
            t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598200695), Value = Dates.PadNumber(nPreviousFromMonth, 2) });
            t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598200695), Value = Dates.PadNumber(nPreviousToMonth, 2) });
            t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598147642), Value = sType });
            var t_oArchiveList = oArchive.AddQuery(sListQuery, t_oParameters, true);
            while (t_oArchiveList.Status)
            {
                dHours = dHours + t_oArchiveList.FieldGetDouble(StringTable.akd(-598200653));
                // The list query has already run, so its parameter list can be cleared and reused
                // for each detail lookup.
                t_oParameters.Clear();
                t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598192230), Value = sEmployee });
                t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598179845), Value = Dates.PadNumber(nPreviousYear, 4) });
                // The row's month is passed as both bounds, so the detail lookup covers that
                // single month.
                t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598179959), Value = t_oArchiveList.FieldGet(StringTable.akd(-598200695)) });
                t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598179959), Value = t_oArchiveList.FieldGet(StringTable.akd(-598200695)) });
                t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598180127), Value = t_oArchiveList.FieldGet(StringTable.akd(-598147642)) });
                var t_oDetail = oArchive.AddQuery(sDetailQuery, t_oParameters, true);
                if (t_oDetail.Status)
                {
                    // Only the first detail row is used, and its second field is subtracted from
                    // its first.
                    dValue = dValue + (t_oDetail.FieldGetDouble(StringTable.akd(-598180492)) - t_oDetail.FieldGetDouble(StringTable.akd(-598180606)));
                }
                t_oDetail.FreeQuery();
                t_oArchiveList.Skip();
            }
            t_oArchiveList.FreeQuery();
        }

        // Current year
        t_oParameters.Clear();
        // The current-year part always runs, with the list and detail queries both inside the
        // transaction.
        t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598200595), Value = sEmployee });
        t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598200581), Value = Dates.PadNumber(nYear, 4) });
        t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598200695), Value = Dates.PadNumber(nFromMonth, 2) });
        t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598200695), Value = Dates.PadNumber(nToMonth, 2) });
        t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598147642), Value = sType });
        var t_oList = oCoIntern.AddQuery(oTransaction, sListQuery, t_oParameters, true);
        while (t_oList.Status)
        {
            dHours = dHours + t_oList.FieldGetDouble(StringTable.akd(-598200653));
            t_oParameters.Clear();
            t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598192230), Value = sEmployee });
            // Here the year is taken from the list row instead of the argument.
            t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598179845), Value = t_oList.FieldGet(StringTable.akd(-598200581)) });
            t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598179959), Value = t_oList.FieldGet(StringTable.akd(-598200695)) });
            t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598179959), Value = t_oList.FieldGet(StringTable.akd(-598200695)) });
            t_oParameters.Add(new QueryParameter { Name = StringTable.akd(-598180127), Value = t_oList.FieldGet(StringTable.akd(-598147642)) });
            var t_oDetail = oCoIntern.AddQuery(oTransaction, sDetailQuery, t_oParameters, true);
            if (t_oDetail.Status)
            {
                dValue = dValue + (t_oDetail.FieldGetDouble(StringTable.akd(-598180492)) - t_oDetail.FieldGetDouble(StringTable.akd(-598180606)));
            }
            oCoIntern.FreeQuery(t_oDetail);
            t_oList.Skip();
        }
        oCoIntern.FreeQuery(t_oList);
        // The result carries no information: failed queries just add nothing.
        return true;
    }

    /// <summary>
    /// Writes one total and rate row for an employee, year and month. It updates the row if the
    /// select finds one and inserts a new row otherwise, returning true when the database call
    /// reports zero or more affected rows.
    /// </summary>
    private bool SaveRecord(DbTransaction oTransaction, Shared.MyConnect oConnect, string sEmployee, string sCode, string sYear, string sMonth, double dTotal, double dRate)
    {
        bool lResult;
        var sSelect = StringTable.akd(-598118734);
        var sWhere = StringTable.akd(-598129116);
        var t_oParameters = new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.akd(-598119163), Value = sYear },
            new QueryParameter { Name = StringTable.akd(-598119149), Value = sMonth },
            new QueryParameter { Name = StringTable.akd(-598119135), Value = sEmployee }
        };

        var t_oQuery = oConnect.AddQuery(oTransaction, sSelect, t_oParameters, true);
        // Field values from the select are cleared so that only the five fields put below are
        // written.
        t_oQuery.ClearFieldsInfo();
        t_oQuery.FieldPut(StringTable.akd(-598119163), sYear);
        t_oQuery.FieldPut(StringTable.akd(-598119149), sMonth);
        t_oQuery.FieldPut(StringTable.akd(-598119135), sEmployee);
        // The total and the rate are written with two decimals.
        t_oQuery.FieldPut(StringTable.akd(-598119105), dTotal, 2, false);
        t_oQuery.FieldPut(StringTable.akd(-598118963), dRate, 2, false);
        // The field values are staged before this check, so both the update and the insert write
        // the same five fields.
        if (t_oQuery.Status)
        {
            // The update reuses the select parameters with the where clause, matching the same
            // year, month and employee.
            lResult = t_oQuery.Update(StringTable.akd(-598128916), sWhere, t_oParameters, oTransaction) >= 0;
        }
        else
        {
            lResult = t_oQuery.Insert(StringTable.akd(-598128916), oTransaction) >= 0;
        }
        t_oQuery.FreeQuery();
        return lResult;
    }
}
