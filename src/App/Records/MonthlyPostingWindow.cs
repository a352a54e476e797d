/*
 * Posts one month of time records for each person checked in itemGrid, using the category and
 * month chosen in the combo boxes. Posting starts from the grid's close button, which is relabeled
 * and wired to OnPostClick. For each checked person, OnPostClick checks that the person's query
 * returns a row and that a field of the date-range query equals the month's day count, then calls
 * PostMonth. PostMonth reads the person's days twice: once for clock spans, once for per-day rows
 * and hour totals. All its writes run in one transaction. The window refreshes the parent view and
 * closes only when at least one person was posted and none failed.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Windows;

namespace App.Records
{
    public sealed partial class MonthlyPostingWindow : BaseWindow
    {
        private readonly QueryView parentView;

        private readonly CommonHelpers helpers = new CommonHelpers();

        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));

        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

        private readonly ReportBuilder reports = new ReportBuilder();

        /// <summary>
        /// Both lists are kept as fields because the combo boxes bind to them; categoryItems is
        /// also searched to choose the initial category.
        /// </summary>
        private List<LookupItem> monthItems;

        private List<LookupItem> categoryItems;

        public MonthlyPostingWindow(QueryView view)
        {
            InitializeComponent();
            parentView = view;
            InitializeControls();
        }

        private void InitializeControls()
        {
            // The grid is reused as a selection list: filtering is off, the source box is hidden
            // and its close button becomes the post button.
            itemGrid.SetFilterMode(false);
            itemGrid.sourceBox.Visibility = Visibility.Hidden;
            itemGrid.closeButton.Content = strings.Localize(StringTable.Get(-598097027));
            itemGrid.closeButton.Click += OnPostClick;
            categoryItems = reports.BuildChoiceOptions(true);
            monthItems = reports.GetMonthItems();
            categoryComboBox.ItemsSource = categoryItems;
            monthComboBox.ItemsSource = monthItems;
            // The initial category is found by exact match in categoryItems; the month combo
            // starts at its first entry.
            categoryComboBox.SelectedIndex = helpers.FindItemIndex(StringTable.Get(-598183900), categoryItems, MatchMode.Exact);
            monthComboBox.SelectedIndex = 0;
        }

        private void OnPostClick(object sender, RoutedEventArgs e)
        {
            int postedCount = 0;
            bool success = true;
            postedCount = 0;
            string groupId = (string)categoryComboBox.SelectedValue;
            // The year comes from text returned by reports.SaveEntry. If it parses to a value that
            // is not positive, the current year is used instead.
            int year = helpers.ParseIntOrZero(reports.SaveEntry(StringTable.Get(-598187662), null, null, null));
            DateTime date = new DateTime(year > 0 ? year : DateTime.Now.Year, helpers.ParseIntOrZero((string)monthComboBox.SelectedValue), 1);
            // endDate is the month's last day, e.g. February 2024 gives the 29th, so endDate.Day
            // is the month's day count.
            DateTime endDate = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
            foreach (ProbeResult item in itemGrid.GetItems())
            {
                if (!item.Checked)
                {
                    continue;
                }
                // If this query returns no row, the person is skipped without any message.
                MyQuery personQuery = reports.CreateByCodeQuery(item.Id, null);
                if (personQuery.Status)
                {
                    MyQuery rangeQuery = reports.CreateDateRangeQuery(item.Id, date, endDate, groupId, null);
                    // A person is posted only when this field equals the month's day count;
                    // otherwise a warning naming the person is shown and nothing is written for
                    // them.
                    if (rangeQuery.Status && rangeQuery.FieldGetDouble(StringTable.Get(-598155123)) == (double)endDate.Day)
                    {
                        if (PostMonth(item.Id, date, endDate, groupId, personQuery.FieldGetDouble(StringTable.Get(-598200968))))
                        {
                            postedCount++;
                        }
                        else
                        {
                            // One failed person keeps success false. The loop still goes on, but
                            // the window will then stay open even if others were posted.
                            success = false;
                        }
                    }
                    else
                    {
                        DialogService.ShowMessage(this, strings.Localize(StringTable.Get(-598162429)), string.Format(strings.Localize(StringTable.Get(-598098950)), item.Name), MessageIcon.Warning);
                    }
                    rangeQuery.FreeQuery();
                }
                personQuery.FreeQuery();
            }
            // There are three outcomes. If some were posted and none failed, the view refreshes
            // and the window closes. If none were posted, an information message appears. If some
            // were posted but one failed, the window stays open with no message.
            if (postedCount > 0 && success)
            {
                parentView.RefreshGrid();
                Close();
            }
            else if (postedCount == 0)
            {
                DialogService.ShowMessage(this, strings.Localize(StringTable.Get(-598180837)), strings.Localize(StringTable.Get(-598099071)), MessageIcon.Information);
            }
        }

        private bool PostMonth(string id, DateTime startDate, DateTime endDate, string groupId, double baseValue)
        {
            // Here the year is kept as the unparsed text and used as a key for queries and
            // inserted rows.
            string year = reports.SaveEntry(StringTable.Get(-598187662), null, null, null);
            MyQuery mainQuery = reports.BuildDateRangeAltQuery(id, startDate, endDate, null);
            bool success = mainQuery.Status;
            if (success)
            {
                double worked = 0.0;
                double allowance = mainQuery.FieldGetDouble(StringTable.Get(-598201056));
                DateTime since = mainQuery.FieldGetDate(StringTable.Get(-598201084));
                // carried is the value for the span from since up to the month's start, or 0 when
                // that query returns no row; it seeds the running total in the second pass.
                MyQuery carryQuery = reports.CreateNamedDateRangeQuery(id, year, since, startDate, null);
                double carried = carryQuery.Status ? carryQuery.FieldGetDouble(StringTable.Get(-598200874)) : 0.0;
                carryQuery.FreeQuery();
                MyQuery daysQuery = reports.CreatePeriodQuery(id, startDate, endDate, groupId, null);
                success = daysQuery.Status;
                if (success)
                {
                    // Every write below shares this transaction, which is committed only if every
                    // step reports success.
                    DbTransaction transaction = connection.BeginTransaction();
                    string month = helpers.PadNumber(startDate.Month, 2);
                    // The month is zero-padded to two digits, e.g. 3 becomes "03". The existing
                    // data for this person, year, month and group is processed by these two calls
                    // before new rows go in.
                    success = reports.ExecuteFourFieldUpdate(id, year, month, groupId, transaction);
                    if (success)
                    {
                        success = reports.ExecuteFourFieldDelete(id, year, month, groupId, transaction);
                    }
                    if (success)
                    {
                        // These arrays hold one start and one end time in seconds per counted day,
                        // indexed by count; 31 slots cover the longest month.
                        int[] starts = new int[31];
                        int[] ends = new int[31];
                        int firstLimit = helpers.ParseClockToSeconds(StringTable.Get(-598099052));
                        int secondLimit = helpers.ParseClockToSeconds(StringTable.Get(-598099040));
                        int count = 0;
                        MyQuery calendarQuery = reports.BuildQueryB(year, month, null);
                        success = calendarQuery.Status;
                        double previous = carried;
                        int totalSeconds = 0;
                        int overSeconds = 0;
                        // First pass, work days only. When the end time is not after the start,
                        // the shift crosses midnight and 86400 is added: start 22:00 (79200) and
                        // end 06:00 (21600) become an end of 108000 and a span of 28800 seconds.
                        // overSeconds sums the time past firstLimit.
                        while (daysQuery.Status)
                        {
                            if (IsWorkCode(daysQuery.FieldGet(StringTable.Get(-598147517))))
                            {
                                starts[count] = helpers.ParseClockToSeconds(daysQuery.FieldGet(StringTable.Get(-598189315)));
                                ends[count] = helpers.ParseClockToSeconds(daysQuery.FieldGet(StringTable.Get(-598189429)));
                                if (starts[count] >= ends[count])
                                {
                                    ends[count] += 86400;
                                }
                                totalSeconds += ends[count] - starts[count];
                                if (ends[count] - firstLimit > 0)
                                {
                                    overSeconds += ends[count] - firstLimit;
                                }
                                count++;
                            }
                            daysQuery.Skip();
                        }
                        daysQuery.FreeQuery();
                        // The first pass walked daysQuery to its end with Skip, so the query is
                        // opened again for the second pass.
                        daysQuery = reports.CreatePeriodQuery(id, startDate, endDate, groupId, null);
                        // percent is the share of worked seconds past firstLimit, rounded to two
                        // decimals: 43200 over 144000 gives 30.0.
                        double percent = Math.Round((double)overSeconds / (double)totalSeconds * 100.0, 2, MidpointRounding.AwayFromZero);
                        // One insert query is reused for every InsertDay call; InsertDay clears
                        // its fields each time.
                        MyQuery dayInsert = reports.BuildSevenFieldQuery(id, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, transaction);
                        double excess = 0.0;
                        double holidayHours = 0.0;
                        double specialHours = 0.0;
                        while (daysQuery.Status && success)
                        {
                            DateTime day = daysQuery.FieldGetDate(StringTable.Get(-598195187));
                            string dayMonth = helpers.PadNumber(day.Month, 2);
                            string dayText = helpers.PadNumber(day.Day, 2);
                            string plannedCode = daysQuery.FieldGet(StringTable.Get(-598099012));
                            string code = daysQuery.FieldGet(StringTable.Get(-598147517));
                            double hours = daysQuery.FieldGetDouble(StringTable.Get(-598200504));
                            bool counted = IsWorkCode(code);
                            if (counted)
                            {
                                worked += hours;
                            }
                            // A day not counted as work still gets its own row if its planned code
                            // was a work code, or if one field is empty and the code is none of
                            // the four listed.
                            if (!counted && (IsWorkCode(plannedCode) || (daysQuery.FieldGet(StringTable.Get(-598148110)) == string.Empty && code != StringTable.Get(-598178197) && code != StringTable.Get(-598099379) && code != StringTable.Get(-598148128) && code != StringTable.Get(-598148101))))
                            {
                                success = InsertDay(dayInsert, id, year, dayMonth, dayText, code, groupId, transaction);
                            }
                            // A counted day adds to holidayHours when the calendar's field for
                            // that day holds the marker; otherwise, if its planned code is the
                            // special one, it adds to specialHours. No day adds to both.
                            if (counted)
                            {
                                if (calendarQuery.FieldGet(StringTable.Get(-598092662) + dayText) == StringTable.Get(-598156223))
                                {
                                    holidayHours += hours;
                                }
                                else if (plannedCode == StringTable.Get(-598148128))
                                {
                                    specialHours += hours;
                                }
                            }
                            // Excess rule: the first counted day that pushes carried plus worked
                            // above a positive allowance adds only the overshoot, then allowance
                            // drops to 0; after that each counted day adds its full hours. With
                            // carried 100, allowance 160 and 8-hour days, reaching 164 adds 4 and
                            // the next day adds 8.
                            if (previous + worked > allowance)
                            {
                                if (allowance > 0.0)
                                {
                                    if (counted)
                                    {
                                        excess += previous + worked - allowance;
                                        allowance = 0.0;
                                    }
                                }
                                else if (counted)
                                {
                                    excess += hours;
                                }
                            }
                            daysQuery.Skip();
                        }
                        calendarQuery.FreeQuery();
                        dayInsert.FreeQuery();
                        if (success)
                        {
                            string excessAccount = reports.LookupValue(StringTable.Get(-598116052), transaction);
                            string holidayAccount = reports.LookupValue(StringTable.Get(-598115858), transaction);
                            string firstAccount = reports.LookupValue(StringTable.Get(-598116083), transaction);
                            string secondAccount = reports.LookupValue(StringTable.Get(-598115984), transaction);
                            string specialAccount = reports.LookupValue(StringTable.Get(-598115845), transaction);
                            // The summary query is preset with person, year, month and group.
                            // InsertTotal changes only code, hours and account, so these four
                            // fields carry into every total row.
                            MyQuery summary = reports.BuildSixFieldQueryWithOptions(id, string.Empty, string.Empty, string.Empty, string.Empty, transaction);
                            summary.ClearFieldsInfo();
                            summary.FieldPut(StringTable.Get(-598200595), id);
                            summary.FieldPut(StringTable.Get(-598200581), year);
                            summary.FieldPut(StringTable.Get(-598200695), month);
                            summary.FieldPut(StringTable.Get(-598200697), groupId);
                            if (excess > 0.0)
                            {
                                success = InsertTotal(summary, StringTable.Get(-598116052), excess, excessAccount, transaction);
                            }
                            if (holidayHours > 0.0 && success)
                            {
                                success = InsertTotal(summary, StringTable.Get(-598115858), holidayHours, holidayAccount, transaction);
                            }
                            double firstHours = 0.0;
                            double secondHours = 0.0;
                            // Only one of the two sums can be nonzero: when percent is at least 30
                            // and below 100, hours past firstLimit are summed; otherwise hours
                            // past secondLimit are summed. Each day adds only if its end is at or
                            // after the limit.
                            if (percent >= 30.0 && percent < 100.0)
                            {
                                for (int i = 0; i < count; i++)
                                {
                                    if (firstLimit <= ends[i])
                                    {
                                        firstHours += helpers.SecondsToHours(ends[i] - firstLimit);
                                    }
                                }
                            }
                            else
                            {
                                for (int i = 0; i < count; i++)
                                {
                                    if (secondLimit <= ends[i])
                                    {
                                        secondHours += helpers.SecondsToHours(ends[i] - secondLimit);
                                    }
                                }
                            }
                            if (firstHours > 0.0 && success)
                            {
                                success = InsertTotal(summary, StringTable.Get(-598116083), firstHours, firstAccount, transaction);
                            }
                            if (secondHours > 0.0 && success)
                            {
                                success = InsertTotal(summary, StringTable.Get(-598115984), secondHours, secondAccount, transaction);
                            }
                            if (specialHours > 0.0 && success)
                            {
                                success = InsertTotal(summary, StringTable.Get(-598115845), specialHours, specialAccount, transaction);
                            }
                            summary.FreeQuery();
                        }
                    }
                    // A failure in any step, including the clearing calls, undoes every write for
                    // this person and month.
                    if (success)
                    {
                        connection.Commit(transaction);
                    }
                    else
                    {
                        connection.Rollback(transaction);
                    }
                }
                daysQuery.FreeQuery();
            }
            mainQuery.FreeQuery();
            return success;
        }

        private static bool IsWorkCode(string code)
        {
            // A code counts as work when string.CompareTo places it at or after the threshold code
            // (a culture-sensitive comparison) and it is neither of the two excluded codes.
            return code.CompareTo(StringTable.Get(-598148119)) >= 0 && code != StringTable.Get(-598148128) && code != StringTable.Get(-598148101);
        }

        private static bool InsertDay(MyQuery query, string id, string year, string month, string day, string code, string groupId, DbTransaction transaction)
        {
            // Clearing first keeps values from the previous day's insert out of this row on the
            // reused query.
            query.ClearFieldsInfo();
            query.FieldPut(StringTable.Get(-598192902), id);
            query.FieldPut(StringTable.Get(-598193341), year);
            query.FieldPut(StringTable.Get(-598193327), month);
            query.FieldPut(StringTable.Get(-598193297), day);
            // The same day value is written to two columns.
            query.FieldPut(StringTable.Get(-598193283), day);
            query.FieldPut(StringTable.Get(-598202250), code);
            query.FieldPut(StringTable.Get(-598192916), groupId);
            return query.Insert(StringTable.Get(-598175689), transaction) >= 0;
        }

        /// <summary>
        /// Writes only code, hours and account, relying on the four fields preset on the query by
        /// PostMonth. Returns true when Insert reports a non-negative result.
        /// </summary>
        private static bool InsertTotal(MyQuery query, string code, double hours, string account, DbTransaction transaction)
        {
            query.FieldPut(StringTable.Get(-598147642), code);
            query.FieldPut(StringTable.Get(-598200653), hours, 2, false);
            query.FieldPut(StringTable.Get(-598115966), account);
            return query.Insert(StringTable.Get(-598082592), transaction) >= 0;
        }
    }
}
