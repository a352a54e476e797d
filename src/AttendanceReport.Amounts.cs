/*
 * Works out money amounts on a list of ReportRow lines, each found by its Code, and writes month
 * records through stored procedures on a shared connection. The small helpers read or post one
 * field on the first line whose Code matches, and two percent helpers round to whole units. The
 * loan routines read dates, rates and line codes from a loan query row and a calendar row. They
 * post the results with PostLineAmount in Replace mode, so repeated calls overwrite a line rather
 * than add to it. ProcessDueRecords, and CalculateKindTotal through SaveDailyAmounts, do their
 * database work inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Shared;

internal sealed partial class AttendanceReport
{
    Window OwnerWindow;
    string AccountNumber; string ProductCode; string BranchCode;
    DateTime PeriodStart; DateTime PeriodEnd;
    CalculationMode ProductKind; string Currency;

    /// <summary>
    /// Taken from the shared "sql" value once, when the report is built. Every query, transaction,
    /// commit and rollback in these methods goes through this one connection, so a transaction
    /// begun here must be passed back to it.
    /// </summary>
    readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue("sql");

    bool IsEnabled = true;

    readonly CommonHelpers Dates = new CommonHelpers();
    /// <summary>
    /// The language for these strings is the shared "Language" value, read once at construction.
    /// </summary>
    readonly LocalizedStrings Config = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));
    readonly ReportBuilder Resolver = new ReportBuilder();
    readonly DataLookup Writer = new DataLookup();
    /// <summary>
    /// These three properties return the same instances as connection, Dates and Resolver, so state
    /// reached through either name is shared.
    /// </summary>
    MyConnect QueryService => connection;
    CommonHelpers ValueConverter => Dates;
    ReportBuilder DbExecutor => Resolver;
    public AttendanceReport() { }
    /// <summary>
    /// Scans from the start and changes only the first line whose Code equals code. Add and
    /// Subtract adjust the stored Amount. Replace, Set and any other kind overwrite it. Returns the
    /// index of the changed line, or -1 when the list is empty or nothing matches. Callers in this
    /// file ignore the -1, so posting to a missing code silently does nothing.
    /// </summary>
    int PostLineAmount(List<ReportRow> rows, string code, double amount, FieldKind kind)
    {
        int index;
        for (index = 0; index < rows.Count; index++)
        {
            if (rows[index].Code == code)
            {
                if (kind == FieldKind.Replace)
                {
                    rows[index].Amount = amount;
                    break;
                }
                else if (kind == FieldKind.Add)
                {
                    rows[index].Amount += amount;
                    break;
                }
                else if (kind == FieldKind.Subtract)
                {
                    rows[index].Amount -= amount;
                    break;
                }
                else if (kind == FieldKind.Set)
                {
                    rows[index].Amount = amount;
                    break;
                }
                else
                {
                    rows[index].Amount = amount;
                    break;
                }
            }
        }
        // A break leaves index on the matched line. Without a match the loop runs out with index
        // equal to rows.Count, which is turned into -1.
        if (index >= rows.Count) return -1; else return index;
    }
    /// <summary>
    /// Works like PostLineAmount but applies the same kind to Amount and SecondaryAmount together.
    /// For example, Add with 100 and 5 adds 100 to Amount and 5 to SecondaryAmount of the first
    /// matching line only.
    /// </summary>
    int PostLineAmounts(List<ReportRow> rows, string code, double amount, double secondaryAmount, FieldKind kind)
    {
        int index;
        for (index = 0; index < rows.Count; index++)
        {
            if (rows[index].Code == code)
            {
                if (kind == FieldKind.Replace)
                {
                    rows[index].Amount = amount;
                    rows[index].SecondaryAmount = secondaryAmount;
                    break;
                }
                else if (kind == FieldKind.Add)
                {
                    rows[index].Amount += amount;
                    rows[index].SecondaryAmount += secondaryAmount;
                    break;
                }
                else if (kind == FieldKind.Subtract)
                {
                    rows[index].Amount -= amount;
                    rows[index].SecondaryAmount -= secondaryAmount;
                    break;
                }
                else if (kind == FieldKind.Set)
                {
                    rows[index].Amount = amount;
                    rows[index].SecondaryAmount = secondaryAmount;
                    break;
                }
                else
                {
                    rows[index].Amount = amount;
                    rows[index].SecondaryAmount = secondaryAmount;
                    break;
                }
            }
        }
        if (index >= rows.Count) return -1; else return index;
    }
    /// <summary>
    /// Works like PostLineAmount but targets ExtraAmount. The kind rules and the -1 result for a
    /// missing code are the same.
    /// </summary>
    int PostLineExtra(List<ReportRow> rows, string code, double amount, FieldKind kind)
    {
        int index;
        for (index = 0; index < rows.Count; index++)
        {
            if (rows[index].Code == code)
            {
                if (kind == FieldKind.Replace)
                {
                    rows[index].ExtraAmount = amount;
                    break;
                }
                else if (kind == FieldKind.Add)
                {
                    rows[index].ExtraAmount += amount;
                    break;
                }
                else if (kind == FieldKind.Subtract)
                {
                    rows[index].ExtraAmount -= amount;
                    break;
                }
                else if (kind == FieldKind.Set)
                {
                    rows[index].ExtraAmount = amount;
                    break;
                }
                else
                {
                    rows[index].ExtraAmount = amount;
                    break;
                }
            }
        }
        if (index >= rows.Count) return -1; else return index;
    }
    /// <summary>
    /// Reads Rate from the first matching line. A missing code returns 0, which callers cannot tell
    /// apart from a real zero rate.
    /// </summary>
    double GetLineRate(List<ReportRow> rows, string code)
    {
        int index;
        double result = 0;
        for (index = 0; index < rows.Count; index++)
        {
            if (rows[index].Code == code)
            {
                result = rows[index].Rate;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Reads Amount from the first line with this Code. It returns 0 when no line matches.
    /// </summary>
    double GetLineAmount(List<ReportRow> rows, string code)
    {
        int index;
        double result = 0;
        for (index = 0; index < rows.Count; index++)
        {
            if (rows[index].Code == code)
            {
                result = rows[index].Amount;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the Amount of the first line whose Level is "0", regardless of its Code, or 0 when
    /// there is no such line.
    /// </summary>
    double GetPrimaryAmount(List<ReportRow> rows)
    {
        int index;
        double result = 0;
        for (index = 0; index < rows.Count; index++)
        {
            if (rows[index].Level == "0")
            {
                result = rows[index].Amount;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Reads SecondaryAmount from the first matching line, with 0 for a missing code.
    /// </summary>
    double GetLineSecondary(List<ReportRow> rows, string code)
    {
        int index;
        double result = 0;
        for (index = 0; index < rows.Count; index++)
        {
            if (rows[index].Code == code)
            {
                result = rows[index].SecondaryAmount;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Gives amount × percent / 100 as a whole number. It adds 50 before dividing, and the cast to
    /// long truncates toward zero. For a positive product this rounds halves up: 1234 at 5 gives
    /// (6170 + 50) / 100 = 62.2, which becomes 62. A negative product -1750 gives -1700 / 100,
    /// which becomes -17.
    /// </summary>
    double ApplyPercentDown(double amount, double percent)
    {
        return (long)((amount * percent + 50) / 100);

    }
    /// <summary>
    /// Uses the same percent as ApplyPercentDown but rounds midpoints away from zero. So 250 at 7
    /// gives 17.5, which rounds to 18, and -250 at 7 gives -18, where ApplyPercentDown would give
    /// -17.
    /// </summary>
    double PercentOfRounded(double amount, double percent)
    {
        return System.Math.Round((amount * percent / 100), 0, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Prorates an amount for one month of a period. The month argument must equal the first seven
    /// characters of Dates.FormatDateSlashed for a date in that month. With days == 0 it charges
    /// dailyAmount for each period day in that month. With days &gt; 0 it removes days ×
    /// dailyAmount from total, and also removes the days of that month outside the period. The
    /// result is clamped to 0..total and rounded to a whole number.
    /// </summary>
    double ProrateByDays(string month, DateTime startDate, DateTime endDate, double total, double dailyAmount, double days)
    {
        double result;
        if (days == 0)
        {
            // Both branches test the start month first, so a period that begins and ends in the
            // same month takes the first inner case.
            if (month == Dates.FormatDateSlashed(startDate).Substring(0, 7))
            {
                if (month == Dates.FormatDateSlashed(endDate).Substring(0, 7))
                {
                    // Counts both ends of the range. Start on the 10th, end on the 20th, with
                    // dailyAmount 100, gives 11 × 100 = 1100.
                    result = (endDate.Day - startDate.Day + 1) * dailyAmount;
                }
                else
                {
                    // The start month runs from startDate.Day to the last day of that month. A
                    // start on the 25th of a 30-day month gives 6 days.
                    result = ((DateTime.DaysInMonth(startDate.Year, startDate.Month) - startDate.Day + 1) * dailyAmount);
                }
            }
            else if (month == Dates.FormatDateSlashed(endDate).Substring(0, 7))
            {
                // The end month counts days 1 through endDate.Day.
                result = endDate.Day * dailyAmount;
            }
            else
            {
                // A month strictly inside the period keeps the whole total.
                result = total;
            }
        }
        else
        {
            if (month == Dates.FormatDateSlashed(startDate).Substring(0, 7))
            {
                if (month == Dates.FormatDateSlashed(endDate).Substring(0, 7))
                {
                    // The inner bracket reduces to startDate.Day - 1, the days before the start.
                    // With total 3000, dailyAmount 100, days 5 and a start on the 10th, the result
                    // is 3000 - 500 - 900 = 1600.
                    result = (total - dailyAmount * days - ((endDate.Day - (endDate.Day - startDate.Day + 1))) * dailyAmount);
                }
                else
                {
                    // This bracket is also startDate.Day - 1. Only the days before the start are
                    // removed here, not those after the month end.
                    result = (total - dailyAmount * days - ((DateTime.DaysInMonth(startDate.Year, startDate.Month) - (DateTime.DaysInMonth(startDate.Year, startDate.Month) - startDate.Day + 1))) * dailyAmount);
                }
            }
            else if (month == Dates.FormatDateSlashed(endDate).Substring(0, 7))
            {
                // Removes the days after endDate in its month. An end on the 20th of a 30-day
                // month removes 10 days.
                result = (total - dailyAmount * days - (DateTime.DaysInMonth(endDate.Year, endDate.Month) - endDate.Day) * dailyAmount);
            }
            else
            {
                result = (total - dailyAmount * days);
            }
        }
        // Clamping happens before rounding, so the rounded value always stays inside 0..total when
        // total is non-negative.
        if (result < 0) result = 0;
        if (result >= total) result = total;
        result = System.Math.Round(result, 0, MidpointRounding.AwayFromZero);
        return result;
    }
    /// <summary>
    /// Calls spEP004315b_Q10 with the four auth parameters inside the caller's transaction. It
    /// computes a charge only when the call succeeds and both upd_id and init_state are "0". On
    /// every other path the three string outputs become "0", the result is 0, and amount and
    /// baseAmount keep the caller's values. Each tier row holds [lower, upper, unit]. The first row
    /// whose inclusive range contains debit_balance is used.
    /// </summary>
    double ApplyRateTiers(DbTransaction transaction, double[,] tiers, string authId, string account, string password, string clientIp, ref double amount, ref double baseAmount, ref string initState, ref string message, ref string updateId, double factor, bool resetState)
    {
        MyQuery query;
        double result = 0;
        List<QueryParameter> parameters = new List<QueryParameter>();
        parameters.Clear();
        QueryParameter authIdParameter = new QueryParameter();
        authIdParameter.Name = "auth_id";
        authIdParameter.Value = authId;
        parameters.Add(authIdParameter);
        QueryParameter accountParameter = new QueryParameter();
        accountParameter.Name = "auth_account";
        accountParameter.Value = account;
        parameters.Add(accountParameter);
        QueryParameter passwordParameter = new QueryParameter();
        passwordParameter.Name = "auth_pass";
        passwordParameter.Value = password;
        parameters.Add(passwordParameter);
        QueryParameter clientIpParameter = new QueryParameter();
        clientIpParameter.Name = "client_ip";
        clientIpParameter.Value = clientIp;
        parameters.Add(clientIpParameter);
        query = connection.AddQuery(transaction, "spEP004315b_Q10", parameters, true);
        if (query.Status)
        {
            // Only this branch sets amount, baseAmount and the result. The branch below it resets
            // only the three strings.
            if (query.FieldGet("upd_id") == "0" && query.FieldGet("init_state") == "0")
            {
                double balance = query.FieldGetDouble("debit_balance");
                double shareRate = query.FieldGetDouble("osi_rate");
                double withholdLimit = query.FieldGetDouble("has_withhold_npl");
                // The collection part always uses the unit of tier 0, whichever tier later matches
                // the balance.
                double collectionAmount = query.FieldGetDouble("full_coll_qty") * tiers[0, 2];
                double nplRate = query.FieldGetDouble("npl_rate");
                int tier;
                // Reads up to ten tier rows and stops at the first match. The tiers array
                // therefore needs ten rows unless an earlier row holds the balance. If no row
                // matches, the result stays 0, but the strings are still taken from the query.
                for (tier = 0; tier < 10; tier++)
                {
                    if (tiers[tier, 0] <= balance && tiers[tier, 1] >= balance)
                    {
                        // A share rate in (0, 100] takes priority over the withhold limit.
                        // Example: npl_rate 2, unit 500, factor 1, share 50, full_coll_qty 3 and
                        // tier 0 unit 100. Then baseAmount = 1000 + 300 = 1300, amount = 650 and
                        // result = 1000 × 50 / 100 = 500. The result leaves out the collection
                        // part, but amount includes it.
                        if (shareRate <= 100 && shareRate > 0)
                        {
                            result = nplRate * tiers[tier, 2] * factor;
                            amount = baseAmount = nplRate * tiers[tier, 2] + collectionAmount;
                            result = result * shareRate;
                            result = result / 100;
                            amount = amount * shareRate;
                            amount = amount / 100;
                            break;
                        }
                        else if (withholdLimit > 0)
                        {
                            // With no usable share rate, amount is capped at the withhold limit
                            // and the result is amount × factor, collection included. For example,
                            // an amount of 1300 with a limit of 1000 gives amount 1000 and result
                            // 1000 × factor.
                            amount = baseAmount = nplRate * tiers[tier, 2] + collectionAmount;
                            if (withholdLimit > amount)
                            {
                                result = amount * factor;
                                break;
                            }
                            else
                            {
                                amount = withholdLimit;
                                result = amount * factor;
                                break;
                            }
                        }
                        else break;
                    }
                }
                // With resetState true the output state is forced to "0". Otherwise it is copied
                // from the query.
                initState = resetState ? "0" : query.FieldGet("init_state");
                message = query.FieldGet("upd_msg");
                updateId = query.FieldGet("upd_id");
            }
            else
            {
                initState = "0";
                message = "0";
                updateId = "0";
            }
        }
        else
        {
            initState = "0";
            message = "0";
            updateId = "0";
        }
        // The query is freed on all three paths, including a failed call.
        query.FreeQuery();
        return result;
    }
    /// <summary>
    /// Splits a payment, less offset, across interest, fee and principal, in that order, and
    /// returns a charge on what is left. Several ref arguments are rewritten in place: interest and
    /// feePaid become the amounts actually covered, and principal and principalPaid are reset. The
    /// tiers rows used here need four columns: [lower, upper, base charge, percent].
    /// </summary>
    double AllocatePayment(double[,] tiers, double payment, int tierIndex, string code, double offset, double fee, ref double principal, ref double principalPaid, ref double interest, ref double feePaid, double offsetRate, bool settleOnly, bool useDeposit, ref double deposit, bool useReserve, ref double reserve, double baseValue, double limit, double spareValue)
    {
        double remaining, step;
        double charge = 0;
        int tier;
        double available = payment - offset;
        // In settle-only mode the payment goes to principal alone. principalPaid = min(payment -
        // offset, principal), while interest, feePaid and the returned charge are all 0.
        if (settleOnly == true)
        {
            charge = 0;
            interest = 0;
            feePaid = 0;
            if (payment - offset > principal)
            {
                principalPaid = principal;
            }
            else
            {
                principalPaid = payment - offset;
            }
        }
        else
        {
            // A reserve is held back before a deposit, and only one of the two is ever taken off.
            if (useReserve == true)
            {
                remaining = available - reserve;
            }
            else if (useDeposit == true)
            {
                remaining = available - deposit;
            }
            else remaining = available;

            // When the money left cannot cover interest, interest is cut to what is left. With 300
            // left and interest 500, interest becomes 300.
            if (remaining > 0)
            {
                if (remaining >= interest)
                {
                    remaining = remaining - interest;
                }
                else
                {
                    interest = remaining;
                    remaining = 0;
                }
            }
            if (remaining > 0)
            {
                // feePaid is set from fee only when money is still left after interest. Otherwise
                // it keeps whatever the caller passed in.
                feePaid = fee;
                if (feePaid > 0)
                {
                    if (remaining > feePaid)
                    {
                        remaining = remaining - feePaid;
                    }
                    else
                    {
                        feePaid = remaining;
                        remaining = 0;
                    }
                }
            }
            // Nothing is left for principal. principal is capped at limit, or else becomes limit -
            // principal: with limit 1000 and principal 300 it becomes 700. principalPaid is 0.
            if (remaining == 0)
            {
                if (principal > limit)
                {
                    principal = limit;
                }
                else
                {
                    principal = limit - principal;
                }
                principalPaid = 0;
                remaining = 0;
            }
            else if (remaining > principal)
            {
                // Principal is paid in full and the rest flows on to the charge calculation.
                remaining = remaining - principal;
                principalPaid = principal;
            }
            else
            {
                // A partial payment shrinks principal itself to the amount paid.
                principal = remaining;
                principalPaid = remaining;
                remaining = 0;
            }
            // Money left after principal becomes a charge. tierIndex 0 means the tier is found by
            // range. A positive tierIndex picks row tierIndex - 1 directly.
            if (remaining > 0)
            {
                if (tierIndex == 0)
                {

                    // The charge is base + (remaining - lower) × percent / 100. Row [1000, 5000,
                    // 50, 2] with 1500 left gives 50 + 500 × 2 / 100 = 60. If no range holds the
                    // remainder, the charge stays 0.
                    for (tier = 0; tiers.GetLength(0) > tier; tier++)
                    {
                        if (remaining >= tiers[tier, 0] && remaining <= tiers[tier, 1])
                        {
                            charge = tiers[tier, 2];
                            step = remaining;
                            step = step - tiers[tier, 0];
                            step = step * tiers[tier, 3];
                            step = step / 100;
                            charge = charge + step;
                            charge = System.Math.Round(charge, 0, MidpointRounding.AwayFromZero);
                            break;
                        }
                    }
                }
                else
                {
                    // Applies the row's percent to all that is left and adds offset × offsetRate.
                    // Example: percent 3, 1000 left, offset 200, rate 0.5 gives 30 + 100 = 130.
                    tierIndex = tierIndex - 1;
                    step = remaining;
                    step = step * tiers[tierIndex, 3];
                    step = step / 100;
                    charge = step;
                    if (offset > 0)
                    {
                        charge = charge + (offset * offsetRate);
                    }
                    charge = System.Math.Round(charge, 0, MidpointRounding.AwayFromZero);
                }
            }
        }

        return charge;
    }
    /// <summary>
    /// Splits a number of days into a normal part and a part past a threshold, where the shifted
    /// part is scaled by lookup "6". It returns (normal + shifted days) / 100 × rate. Only mode "1"
    /// computes anything. Any other mode returns 0 with all four outputs set to 0. The day and
    /// amount outputs are rounded to whole numbers, but the returned value is not.
    /// </summary>
    double CalculateShiftedAmounts(DbTransaction transaction, string mode, double threshold, double shiftStart, double days, double rate, double balance, double percent, double limit, ref double normalDays, ref double shiftedDays, ref double normalAmount, ref double shiftedAmount, string productCode, double elapsedMain, double elapsedExtra, double extraAmount, double extraRate, double multiplier, double flatRate, double adjustment)
    {
        // The scaling factor comes from lookup "6" in the same transaction. It is parsed with the
        // invariant parser, unlike the locale parser used in SummarizeLedger.
        double shiftFactor = Dates.ParseDoubleInvariant(Resolver.LookupValue("6", transaction)), elapsed, result = 0;

        // All outputs are reset first, so values passed in never leak into the result.
        normalDays = 0; shiftedDays = 0; normalAmount = 0; shiftedAmount = 0;

        // The listed product codes compare elapsedMain against the scaled threshold. "0011" uses
        // elapsedExtra instead. Any other product uses an elapsed value of 0 and keeps the
        // threshold unscaled.
        if (productCode == "0003" || productCode == "0003-1" || productCode == "0003-2-1" || productCode == "0003-2-2" || productCode == "0003-2-3"
            || productCode == "0009" || productCode == "0009-1" || productCode == "0009-2-1" || productCode == "0009-2-2" || productCode == "0009-2-3"
            || productCode == "0012" || productCode == "0012-1" || productCode == "0012-2-1" || productCode == "0012-2-2" || productCode == "0012-2-3"
            || productCode == StringTable.akd(-598174983)
            )
        {
            threshold = threshold * multiplier; elapsed = elapsedMain;
        }
        else if (productCode == "0011")
        {
            threshold = threshold * multiplier; elapsed = elapsedExtra;
        }
        else elapsed = 0;

        if (mode == "1")
        {
            // When elapsed is already past the threshold, all days are shifted and the shifted
            // amount uses flatRate per day instead of the percent used in the later branches.
            if (elapsed > threshold)
            {
                normalDays = 0; shiftedDays = days * shiftFactor; normalAmount = 0; shiftedAmount = shiftedDays * flatRate; result = shiftedDays / 100 * rate;
            }
            else if (shiftStart > threshold)
            {
                // This case is reached only when elapsed has not passed the threshold. It is
                // tested before the crossing cases, so a shift start past the threshold shifts
                // every day.
                normalDays = 0; shiftedDays = days * shiftFactor; normalAmount = 0; shiftedAmount = shiftedDays / 100 * percent; result = shiftedDays / 100 * rate;
            }
            else if (elapsed + days > threshold)
            {
                // The period crosses the threshold. Example: threshold 100, elapsed 90, days 30,
                // factor 1.5, percent 10, rate 4. This gives normal 10, shifted 30, amounts 1 and
                // 3, and a result of 40 / 100 × 4 = 1.6.
                normalDays = threshold - elapsed; shiftedDays = (days - (threshold - elapsed)) * shiftFactor; normalAmount = normalDays / 100 * percent; shiftedAmount = shiftedDays / 100 * percent; result = (normalDays + shiftedDays) / 100 * rate;
            }
            else if (shiftStart + days > threshold)
            {
                // The same split, measured from shiftStart when elapsed plus days stays at or
                // below the threshold.
                normalDays = threshold - shiftStart; shiftedDays = (days - (threshold - shiftStart)) * shiftFactor; normalAmount = normalDays / 100 * percent; shiftedAmount = shiftedDays / 100 * percent; result = (normalDays + shiftedDays) / 100 * rate;
            }
            else
            {
                normalDays = days; shiftedDays = 0; normalAmount = normalDays / 100 * percent; shiftedAmount = 0; result = days / 100 * rate;
            }
        }
        // Only the four ref outputs are rounded here.
        normalDays = System.Math.Round(normalDays, 0, MidpointRounding.AwayFromZero);
        shiftedDays = System.Math.Round(shiftedDays, 0, MidpointRounding.AwayFromZero);
        normalAmount = System.Math.Round(normalAmount, 0, MidpointRounding.AwayFromZero);
        shiftedAmount = System.Math.Round(shiftedAmount, 0, MidpointRounding.AwayFromZero);
        return result;
    }
    /// <summary>
    /// Posts one month of a loan's charge to the rows. The line codes to post to are taken from the
    /// loan query's fields. Calendar fields 0..30 hold "1" for each marked day of the month. The
    /// installment starts as the loan_debit_rate field, and interest is that amount at the
    /// loan_period percent. Any payment above the installment goes to the revintrcv line, and its
    /// dayRate percent goes to the revdayrcv line.
    /// </summary>
    void DistributeMonthlyCharge(MyQuery loan, DateTime month, List<ReportRow> rows, double payment, double dayRate, MyQuery calendar)
    {
        double installment, interestRate, ratio;
        int day, startDay;
        double fullInstallment;
        int markedUntilEnd, markedInEndMonth, markedFromStart, markedInStartMonth;
        double excessAtEnd, excessAtStart, excess;
        DateTime startDate = loan.FieldGetDate("loan_start_date");
        DateTime endDate = loan.FieldGetDate("loan_out_date");
        string holiday = calendar.FieldGet("loan_holiday");
        double debitRate = loan.FieldGetDouble("loan_debit_rate");
        interestRate = loan.FieldGetDouble("loan_period");
        installment = loan.FieldGetDouble("loan_debit_rate");
        // A date whose year is 1 counts as missing. The whole payment is then charged at dayRate
        // to line "1032080045" and no other line is posted.
        if (startDate.Year != 1 && endDate.Year != 1)
        {
            // The end month is tested before the start month, so a loan that starts and ends in
            // the same month is prorated by its end day only.
            if (endDate.Year == month.Year && endDate.Month == month.Month)
            {
                markedUntilEnd = 0; markedInEndMonth = 0;
                for (day = 1; day <= 31; day++)
                {
                    // The calendar field is read by zero-based position, so day d is field d - 1.
                    if (calendar.FieldGet(day - 1) == "1" && day <= endDate.Day) markedUntilEnd++;
                    if (calendar.FieldGet(day - 1) == "1") markedInEndMonth++;
                }
                // Example: 22 marked days, 11 of them on or before the end day, gives a ratio of
                // 0.5. An installment of 3000 then becomes 1500.
                ratio = ((double)markedUntilEnd / (double)markedInEndMonth); if (ratio > 1) ratio = 1;
                installment = installment * ratio;
                // A payment at or below the prorated installment all goes to principal. Continuing
                // the example, a payment of 2000 takes the middle branch instead. Principal is
                // 1500, interest at 2% is ApplyPercentDown(1500, 2) = 30, the excess is 500, and
                // the day charge at 10 is 50.
                if (payment < installment)
                {
                    PostLineAmount(rows, loan.FieldGet("loan_principal"), payment, FieldKind.Replace);
                    double interest = ApplyPercentDown(payment, interestRate);
                    PostLineAmount(rows, loan.FieldGet("combalance_int_rcv_state"), interest, FieldKind.Replace);
                }
                else if (installment < payment)
                {
                    PostLineAmount(rows, loan.FieldGet("loan_principal"), installment, FieldKind.Replace);
                    excessAtEnd = payment - installment;
                    double interest = ApplyPercentDown(installment, interestRate);
                    PostLineAmount(rows, loan.FieldGet("combalance_int_rcv_state"), interest, FieldKind.Replace);
                    double dayCharge = ApplyPercentDown(excessAtEnd, dayRate);
                    PostLineAmount(rows, loan.FieldGet("combalance_revintrcv"), excessAtEnd, FieldKind.Replace);
                    PostLineAmount(rows, loan.FieldGet("combalance_revdayrcv"), dayCharge, FieldKind.Replace);
                }
                else
                {
                    PostLineAmount(rows, loan.FieldGet("loan_principal"), payment, FieldKind.Replace);
                    double interest = ApplyPercentDown(payment, interestRate);
                    PostLineAmount(rows, loan.FieldGet("combalance_int_rcv_state"), interest, FieldKind.Replace);
                }
            }
            else if (startDate.Year == month.Year && startDate.Month == month.Month)
            {
                // This mirrors the end-month case but counts marked days from the start day to the
                // month end.
                markedFromStart = 0; markedInStartMonth = 0;
                for (startDay = 1; startDay <= 31; startDay++)
                {
                    if (calendar.FieldGet(startDay - 1) == "1" && startDay >= startDate.Day) markedFromStart++;
                    if (calendar.FieldGet(startDay - 1) == "1") markedInStartMonth++;
                }
                ratio = ((double)markedFromStart / (double)markedInStartMonth); if (ratio > 1) ratio = 1;
                installment = installment * ratio;
                if (payment < installment)
                {
                    PostLineAmount(rows, loan.FieldGet("loan_principal"), payment, FieldKind.Replace);
                    double interest = ApplyPercentDown(payment, interestRate);
                    PostLineAmount(rows, loan.FieldGet("combalance_int_rcv_state"), interest, FieldKind.Replace);
                }
                else if (installment < payment)
                {
                    PostLineAmount(rows, loan.FieldGet("loan_principal"), installment, FieldKind.Replace);
                    excessAtStart = payment - installment;
                    double interest = ApplyPercentDown(installment, interestRate);
                    PostLineAmount(rows, loan.FieldGet("combalance_int_rcv_state"), interest, FieldKind.Replace);
                    double dayCharge = ApplyPercentDown(excessAtStart, dayRate);
                    PostLineAmount(rows, loan.FieldGet("combalance_revintrcv"), excessAtStart, FieldKind.Replace);
                    PostLineAmount(rows, loan.FieldGet("combalance_revdayrcv"), dayCharge, FieldKind.Replace);
                }
                else
                {
                    PostLineAmount(rows, loan.FieldGet("loan_principal"), payment, FieldKind.Replace);
                    double interest = ApplyPercentDown(payment, interestRate);
                    PostLineAmount(rows, loan.FieldGet("combalance_int_rcv_state"), interest, FieldKind.Replace);
                }
            }
            else if (startDate <= month && endDate >= month)
            {
                // A month strictly inside the loan period uses the full unprorated installment. A
                // payment exactly equal to it takes the else branch.
                fullInstallment = debitRate;
                if (fullInstallment < payment)
                {
                    PostLineAmount(rows, loan.FieldGet("loan_principal"), fullInstallment, FieldKind.Replace);
                    excess = payment - fullInstallment;
                    double interest = ApplyPercentDown(fullInstallment, interestRate);
                    PostLineAmount(rows, loan.FieldGet("combalance_int_rcv_state"), interest, FieldKind.Replace);
                    double dayCharge = ApplyPercentDown(excess, dayRate);
                    PostLineAmount(rows, loan.FieldGet("combalance_revintrcv"), excess, FieldKind.Replace);
                    PostLineAmount(rows, loan.FieldGet("combalance_revdayrcv"), dayCharge, FieldKind.Replace);
                }
                else
                {
                    PostLineAmount(rows, loan.FieldGet("loan_principal"), payment, FieldKind.Replace);
                    double interest = ApplyPercentDown(payment, interestRate);
                    PostLineAmount(rows, loan.FieldGet("combalance_int_rcv_state"), interest, FieldKind.Replace);
                }
            }
            else
            {
                // The loan does not cover this month, so only the dayRate charge on the payment is
                // posted, to line "1032080045".
                PostLineAmount(rows, "1032080045", ApplyPercentDown(payment, dayRate), FieldKind.Replace);
            }
        }
        else
        {
            PostLineAmount(rows, "1032080045", ApplyPercentDown(payment, dayRate), FieldKind.Replace);
        }
    }
    /// <summary>
    /// Posts a fixed base amount as principal, with interest or fines depending on which window the
    /// month falls in. The loan window runs from loan_start_date to loan_out_date, and the due
    /// window from due_date_1 to due_date_2. The loan window is checked first, so a month in both
    /// takes the loan branch. A month in neither window posts nothing. In both windows, a payment
    /// at or above the posted principal sends the difference to revintrcv, which can be 0.
    /// </summary>
    void DistributeSplitCharge(MyQuery loan, DateTime month, List<ReportRow> rows, double baseAmount, double payment, double spare, MyQuery calendar)
    {
        DateTime startDate = loan.FieldGetDate("loan_start_date");
        double value, amount, ratio, interest, fine, dueFine;
        int day, dueDay, markedUntilEnd, markedInEndMonth, markedUntilDue, markedInDueMonth;
        DateTime endDate = loan.FieldGetDate("loan_out_date");
        DateTime dueStart = loan.FieldGetDate("due_date_1");
        DateTime dueEnd = loan.FieldGetDate("due_date_2");
        amount = baseAmount;
        // The extra end-month test also admits the last month when month falls after loan_out_date
        // within that same month.
        if ((startDate <= month && endDate >= month) || (endDate.Year == month.Year && endDate.Month == month.Month))
        {
            if (endDate.Year == month.Year && endDate.Month == month.Month)
            {
                markedUntilEnd = 0; markedInEndMonth = 0;
                for (day = 1; day <= 31; day++)
                {
                    if (calendar.FieldGet(day - 1) == "1" && day <= endDate.Day) markedUntilEnd++;
                    if (calendar.FieldGet(day - 1) == "1") markedInEndMonth++;
                }
                // In the end month, interest is charged on the marked-day share and a fine on the
                // rest. Example: amount 10000, ratio 0.5, loan_period 1, loan_last_date 2. This
                // gives interest 50.00 and fine 100.00, both rounded to two decimals, and
                // principal stays 10000.
                ratio = ((double)markedUntilEnd / (double)markedInEndMonth); if (ratio > 1) ratio = 1;
                interest = amount * ratio; interest = interest / 100; interest = interest * loan.FieldGetDouble("loan_period");
                interest = System.Math.Round(interest, 2, MidpointRounding.AwayFromZero);

                ratio = 1 - ratio;
                fine = amount * ratio; fine = fine / 100;
                fine = fine * loan.FieldGetDouble("loan_last_date");
                fine = System.Math.Round(fine, 2, MidpointRounding.AwayFromZero);

                PostLineAmount(rows, loan.FieldGet("loan_principal"), amount, FieldKind.Replace);
                PostLineAmount(rows, loan.FieldGet("combalance_int_rcv_state"), interest, FieldKind.Replace);
                PostLineAmount(rows, loan.FieldGet("combalance_fine_rcv_state"), fine, FieldKind.Replace);

                if (payment >= amount) { value = payment; value = value - amount; PostLineAmount(rows, loan.FieldGet("combalance_revintrcv"), value, FieldKind.Replace); }
            }
            else
            {
                // With the ratio fixed at 0 the whole amount is principal. Interest is amount /
                // 100 × loan_period and is not rounded here.
                ratio = 0;
                value = amount - (amount * ratio);
                PostLineAmount(rows, loan.FieldGet("loan_principal"), value, FieldKind.Replace);
                value = value / 100; value = value * loan.FieldGetDouble("loan_period");
                PostLineAmount(rows, loan.FieldGet("combalance_int_rcv_state"), value, FieldKind.Replace);

                if (payment >= amount) { value = payment; value = value - amount; PostLineAmount(rows, loan.FieldGet("combalance_revintrcv"), value, FieldKind.Replace); }
            }
        }
        else if ((dueStart <= month && dueEnd >= month) || (dueEnd.Year == month.Year && dueEnd.Month == month.Month))
        {
            if (dueEnd.Year == month.Year && dueEnd.Month == month.Month)
            {
                markedUntilDue = 0; markedInDueMonth = 0;
                for (dueDay = 1; dueDay <= 31; dueDay++)
                {
                    if (calendar.FieldGet(dueDay - 1) == "1" && dueDay <= dueEnd.Day) markedUntilDue++;
                    if (calendar.FieldGet(dueDay - 1) == "1") markedInDueMonth++;
                }
                // In the due window's last month, principal itself is cut to the marked-day share,
                // and the fine is taken on that share at the loan_last_date percent.
                ratio = ((double)markedUntilDue / (double)markedInDueMonth); if (ratio > 1) ratio = 1;
                dueFine = amount * ratio; dueFine = dueFine / 100; dueFine = dueFine * loan.FieldGetDouble("loan_last_date");
                dueFine = System.Math.Round(dueFine, 2, MidpointRounding.AwayFromZero);

                value = amount * ratio; value = System.Math.Round(value, 2, MidpointRounding.AwayFromZero);
                PostLineAmount(rows, loan.FieldGet("loan_principal"), value, FieldKind.Replace);
                PostLineAmount(rows, loan.FieldGet("combalance_fine_rcv_state"), dueFine, FieldKind.Replace);

                // The excess is measured against the reduced principal, not against the full
                // amount.
                if (payment >= value)
                {
                    value = payment - value;
                    PostLineAmount(rows, loan.FieldGet("combalance_revintrcv"), value, FieldKind.Replace);
                }

            }
            else
            {
                // Earlier due-window months post the full amount and a fine of amount / 100 ×
                // loan_last_date. No interest line is posted.
                PostLineAmount(rows, loan.FieldGet("loan_principal"), amount, FieldKind.Replace);

                value = amount / 100; value = value * loan.FieldGetDouble("loan_last_date");
                PostLineAmount(rows, loan.FieldGet("combalance_fine_rcv_state"), value, FieldKind.Replace);

                if (payment >= amount)
                {
                    value = payment - amount;
                    PostLineAmount(rows, loan.FieldGet("combalance_revintrcv"), value, FieldKind.Replace);
                }
            }
        }
    }
    /// <summary>
    /// Posts the rate percent of the unpaid balance, added to the existing value, onto line
    /// "1032080045". The rate comes from lookup "34" and is parsed with the locale parser.
    /// </summary>
    void SummarizeLedger(List<ReportRow> rows, string year, string month, string day, DbTransaction transaction)
    {
        double rate = Dates.ParseLocaleDouble(Resolver.LookupValue("34", transaction));
        double paid = 0, total = 0, carried = 0;
        double balance;
        // Amounts from every "1032030015" line are summed. For the other two codes the last
        // matching line wins, while PostLineAmount writes to the first one.
        for (int index = 0; index < rows.Count; index++)
        {
            if (rows[index].Code == "1032030015")
            {
                paid = paid + rows[index].Amount;
            }
            if (rows[index].Code == "1032080157")
            {
                total = rows[index].Amount;
            }
            if (rows[index].Code == "1032080045")
            {
                carried = rows[index].Amount;
            }
        }
        // Example: total 5000, paid 3000, rate 1.5 and carried 100. The balance is 2000,
        // ApplyPercentDown gives (3000 + 50) / 100 = 30, and 130 is posted. An overpayment makes
        // the balance 0, so only the carried amount is kept.
        balance = total - paid;
        if (balance < 0) balance = 0;
        balance = System.Math.Round(balance, 0, MidpointRounding.AwayFromZero);
        PostLineAmount(rows, "1032080045", ApplyPercentDown(balance, rate) + carried, FieldKind.Replace);
    }
    /// <summary>
    /// Makes sure every loan active in the given month has a combalance record for it. Missing ones
    /// are inserted inside one transaction. The transaction is committed only when each insert
    /// succeeded and at least one was made. Otherwise it is rolled back, including when every
    /// record already existed.
    /// </summary>
    void ProcessDueRecords(string year, string month)
    {
        MyQuery loans, existing;
        List<QueryParameter> parameters;
        DbTransaction transaction;
        string dayStart, dayEnd, checkQuery = "spEP004335_I40";
        bool succeeded = true;
        // The loan list takes no parameters. A failed or empty result skips the transaction
        // entirely but still frees the query.
        loans = connection.AddQuery("spEP004335_Q1", new List<QueryParameter>(), true);
        if (loans.Status == true)
        {
            transaction = connection.BeginTransaction();
            parameters = new List<QueryParameter>();
            int inserted = 0;
            // The loop stops after the first failed insert, so later loans are not processed in
            // that run.
            while (loans.Status && succeeded == true)
            {
                DateTime startDate = loans.FieldGetDate("loan_start_date");
                DateTime endDate = loans.FieldGetDate("loan_out_date");
                // Months are compared as year × 12 + month, so a loan is active when the target
                // month lies inclusively between its start month and end month.
                if (startDate.Year * 12 + startDate.Month <= Dates.ParseIntOrZero(year) * 12 + Dates.ParseIntOrZero(month) && endDate.Year * 12 + endDate.Month >= Dates.ParseIntOrZero(year) * 12 + Dates.ParseIntOrZero(month))
                {
                    // The day range is clipped to the loan. It runs from the start day in the
                    // start month, otherwise from 1, to the end day in the end month, otherwise to
                    // the month's last day. A loan starting on the 15th of a 30-day target month
                    // and ending later gives 15 to 30.
                    if (startDate.Year == Dates.ParseIntOrZero(year) && startDate.Month == Dates.ParseIntOrZero(month))
                    {
                        dayStart = Dates.PadNumber(startDate.Day, 2);
                    }
                    else
                    {
                        dayStart = Dates.PadNumber(1, 2);
                    }
                    if (endDate.Year == Dates.ParseIntOrZero(year) && endDate.Month == Dates.ParseIntOrZero(month))
                    {
                        dayEnd = Dates.PadNumber(endDate.Day, 2);
                    }
                    else
                    {
                        // DateTime.DaysInMonth throws ArgumentOutOfRangeException when the parsed
                        // month is outside 1..12.
                        dayEnd = Dates.PadNumber(DateTime.DaysInMonth(Dates.ParseIntOrZero(year), Dates.ParseIntOrZero(month)), 2);
                    }
                    // One parameter list is reused for each loan, so it is cleared before it is
                    // rebuilt.
                    parameters.Clear();
                    QueryParameter contractParameter = new QueryParameter();
                    contractParameter.Name = "bccontract_no";
                    contractParameter.Value = loans.FieldGet("loan_number");
                    parameters.Add(contractParameter);
                    QueryParameter yearParameter = new QueryParameter();
                    yearParameter.Name = "combalance_year";
                    yearParameter.Value = year;
                    parameters.Add(yearParameter);
                    QueryParameter monthParameter = new QueryParameter();
                    monthParameter.Name = "combalance_month";
                    monthParameter.Value = month;
                    parameters.Add(monthParameter);
                    QueryParameter dayStartParameter = new QueryParameter();
                    dayStartParameter.Name = "combalance_day_start";
                    dayStartParameter.Value = dayStart;
                    parameters.Add(dayStartParameter);
                    QueryParameter dayEndParameter = new QueryParameter();
                    dayEndParameter.Name = "combalance_day_end";
                    dayEndParameter.Value = dayEnd;
                    parameters.Add(dayEndParameter);
                    QueryParameter suspensionParameter = new QueryParameter();
                    suspensionParameter.Name = "bccontract_suspension_type";
                    suspensionParameter.Value = loans.FieldGet("loan_type_npl");
                    parameters.Add(suspensionParameter);
                    QueryParameter areaParameter = new QueryParameter();
                    areaParameter.Name = "bccontract_area";
                    areaParameter.Value = loans.FieldGet("loan_area");
                    parameters.Add(areaParameter);
                    // The check query uses the same transaction, so it sees rows inserted earlier
                    // in this loop.
                    existing = connection.AddQuery(transaction, checkQuery, parameters, true);
                    // A false status means no record was found. The same query object is then
                    // filled with the seven key fields and inserted into combalance.
                    if (!existing.Status)
                    {
                        inserted++;
                        existing.FieldPut("bccontract_no", loans.FieldGet("loan_number"));
                        existing.FieldPut("combalance_year", year);
                        existing.FieldPut("combalance_month", month);
                        existing.FieldPut("combalance_day_start", dayStart);
                        existing.FieldPut("combalance_day_end", dayEnd);
                        existing.FieldPut("bccontract_suspension_type", loans.FieldGet("loan_type_npl"));
                        existing.FieldPut("bccontract_area", loans.FieldGet("loan_area"));
                        if (existing.Insert("combalance", transaction) >= 0)
                            succeeded = true;
                        else succeeded = false;
                    }

                    // The check query is freed for every active loan, whether or not an insert
                    // happened.
                    connection.FreeQuery(existing);
                }
                // Skip advances the loan cursor. The loop ends when the cursor's status turns
                // false.
                loans.Skip();
            }
            // Succeeding with zero inserts still rolls back, so nothing done in the transaction is
            // kept.
            if (succeeded == true && inserted > 0)
                connection.Commit(transaction);
            else
                connection.Rollback(transaction);
        }
        connection.FreeQuery(loans);
    }
    /// <summary>
    /// Only Ratio mode computes a total. Every other mode returns 0 and saves nothing. A nonzero
    /// total causes SaveDailyAmounts to run with the same transaction and period before the total
    /// is returned.
    /// </summary>
    double CalculateKindTotal(DbTransaction transaction, string month, string dayStart, string dayEnd, CalculationMode mode, string year)
    {
        double groupRatio, total;
        MyQuery query;
        if (mode == CalculationMode.Ratio)
        {
            double groupDebt, sum;
            string queryName = "spEP004350_Q1";
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter monthParameter = new QueryParameter();
            monthParameter.Name = "combalance_month";
            monthParameter.Value = month;
            parameters.Add(monthParameter);
            QueryParameter dayStartParameter = new QueryParameter();
            dayStartParameter.Name = "combalance_day_start";
            dayStartParameter.Value = dayStart;
            parameters.Add(dayStartParameter);
            QueryParameter dayEndParameter = new QueryParameter();
            dayEndParameter.Name = "combalance_day_end";
            dayEndParameter.Value = dayEnd;
            parameters.Add(dayEndParameter);
            QueryParameter yearParameter = new QueryParameter();
            yearParameter.Name = "combalance_year";
            yearParameter.Value = year;
            parameters.Add(yearParameter);
            // Rows must arrive with equal condition codes next to each other. Each run of
            // consecutive rows counts as one group.
            query = connection.AddQuery(transaction, queryName, parameters, true);
            if (query.Status)
            {
                sum = 0;
                // The outer loop starts a new group at each row where the inner loop stopped, and
                // ends when the query runs out.
                while (query.Status)
                {
                    string group = query.FieldGet("coopreceve_npl_codition_code");
                    groupDebt = 0; groupRatio = 0;
                    // Within a group, loan_next_value and combalance_debt are summed separately
                    // before dividing.
                    while (query.Status && group == query.FieldGet("coopreceve_npl_codition_code"))
                    {
                        groupDebt = groupDebt + query.FieldGetDouble("combalance_debt");
                        groupRatio = groupRatio + query.FieldGetDouble("loan_next_value");
                        query.Skip();
                    }
                    // Sums group ratios, not totals. Group A with debts 100 and 300 and next
                    // values 20 and 60 gives 80 / 400 = 0.2. Group B with 200 and 50 gives 0.25.
                    // The total is 0.45.
                    groupRatio = groupRatio / groupDebt;
                    sum = sum + groupRatio;
                }
                total = sum;
            }
            else total = 0;
            query.FreeQuery();
        }
        else total = 0;
        // SaveDailyAmounts runs only when the total is nonzero.
        if (total != 0) SaveDailyAmounts(transaction, month, dayStart, dayEnd, year);

        return total;
    }
}
