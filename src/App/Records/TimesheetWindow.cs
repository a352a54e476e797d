/*
 * Adds, edits or views one person's monthly schedule in a grid of 42 day rows, writing the result
 * to the table named by _tableName. The constructor binds the 42 DayRow entries to the XAML
 * controls and loads the day-type list. Setup then registers the year, person, month and three
 * time fields per row with a FormController, handing it OnLoaded and SaveSchedule as callbacks.
 * The person validator may set _shiftMode, which the month validator then reads when it fills an
 * empty grid with default day types from a calendar query. SaveSchedule deletes the month's rows
 * for the person and project and reinserts one row per typed day in a single transaction.
 */
namespace App.Records {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Манипулиране на ГРАФИК ТРУД
    /// </summary>
    public sealed partial class TimesheetWindow : BaseWindow {
        /// <summary>
        /// Calling view; supplies the pending action, the selected grid values, the column prefix
        /// and table name, and is told to refresh after a commit.
        /// </summary>
        private readonly QueryView _view;
        /// <summary>
        /// Created in Setup; each validator and callback in this window reads field values and
        /// positions through it, so it must exist before any of them run.
        /// </summary>
        private FormController _form;
        /// <summary>
        /// Parent view's selected key, zero-padded to two characters when Setup runs; SaveSchedule
        /// compares it with the current parent selection before refreshing the grid.
        /// </summary>
        private string _parentKey;
        /// <summary>
        /// Prepended to every column and parameter name built in this window, so the same code can
        /// address differently prefixed tables.
        /// </summary>
        private readonly string _prefix;
        /// <summary>
        /// Target table for the SQL formats and the switch for several table-specific branches,
        /// each compared against fixed StringTable entries.
        /// </summary>
        private string _tableName;
        /// <summary>
        /// Options for ProjectCombo; OnLoaded and SaveSchedule match its values exactly against
        /// stored project values.
        /// </summary>
        private List<LookupItem> _projects;
        /// <summary>
        /// One shared list used as ItemsSource for all 42 type combos; defaults are located in it
        /// by prefix match and stored values by exact match.
        /// </summary>
        private List<LookupItem> _dayTypes;
        private readonly CommonHelpers _helpers = new CommonHelpers();
        /// <summary>
        /// Shared connection taken from the application-wide value store; every query, transaction,
        /// commit and rollback in this window goes through it.
        /// </summary>
        private readonly Shared.MyConnect _connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
        /// <summary>
        /// Translates the titles and field labels into the language code read from the shared value
        /// store.
        /// </summary>
        private readonly LocalizedStrings _strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));
        private readonly DataLookup _lookup = new DataLookup();
        private readonly ReportBuilder _reports = new ReportBuilder();
        /// <summary>
        /// The 42 rows in display order; a day's row index is the month-start offset plus the day
        /// number minus one, so offset plus the month's length must stay within 42.
        /// </summary>
        private readonly List<DayRow> _rows = new List<DayRow>();

        /// <summary>
        /// Empty unless ValidatePerson finds one of two shift values for the person; ValidateMonth
        /// appends it to the calendar query name and skips its weekend handling when it is
        /// non-empty.
        /// </summary>
        private string _shiftMode = string.Empty;
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="view">Наследена бланка</param>
        public TimesheetWindow(QueryView view) {
            // Creates the named controls that InitRows binds, so it must run first.
            InitializeComponent();
            _view = view;
            _prefix = view.ScratchText1;
            _tableName = view.ScratchText2;

            // Must precede Setup, because Setup creates three form fields for each entry already
            // in _rows.
            InitRows();
            Setup(_view);
        }

        /// <summary>
        /// Главна процедура 
        /// </summary>
        private void Setup(QueryView view) {
            // Numbers the per-row fields from 1; PadNumber gives names ending in 01 to 42.
            int number = 1;
            // Indexed by (int)view.PendingAction below, so the action's numeric value must be 0, 1
            // or 2.
            string[] titles = new string[] {
                _strings.Localize(StringTable.akd(-598084967)),
                _strings.Localize(StringTable.akd(-598084972)),
                _strings.Localize(StringTable.akd(-598084957))
            };

            // Captured once so that SaveSchedule can detect whether the parent selection changed
            // while this window was open.
            _parentKey = _helpers.PadLeftZeros(view.ParentView.GetSelectedValue(StringTable.akd(-598193830)), 2);
            // Caption is the view title, a separator and the action title chosen from titles.
            Title = view.GetTitle() + StringTable.akd(-598194988) + titles[(int)view.PendingAction];

            // Hands the form controller the table, this window, OnLoaded, the pending action,
            // SaveSchedule, the details panel and the save button.
            _form = new FormController(){
                btn = _tableName,
                btw = this,
                bua = OnLoaded,
                buf = view.PendingAction,
                btz = SaveSchedule,
                bub = DetailsPanel,
                buc = SaveButton
            };
            // Year field; its default comes from SaveEntry rather than from the selected grid row,
            // and it accepts any input.
            _form.bud.Add(_form.CreateField(StringTable.akd(-598099277),
                _reports.SaveEntry(StringTable.akd(-598187662), null, null, null), _strings.Localize(StringTable.akd(-598191386)), StringTable.akd(-598187740), 4, 0, StringTable.akd(-598203863), new ValidationHandler(_form.AlwaysValid), YearLabel, YearBox, null, null));
            // Person field, empty in Add mode and otherwise the selected row's prefixed value; F1
            // or HelpButton opens PickPerson, and ValidatePerson checks it.
            _form.bud.Add(_form.CreateField(StringTable.akd(-598195073),
                view.PendingAction == EditMode.Add ? string.Empty : view.GetSelectedValue(_prefix + StringTable.akd(-598180521)), _strings.Localize(StringTable.akd(-598195073)), StringTable.akd(-598187740), 5, 0, StringTable.akd(-598099644), new ValidationHandler(ValidatePerson), NameLabel, PersonNameBox, new List<ShortcutBinding2>() { new ShortcutBinding2() {
                key = Key.F1,
                trigger = HelpButton,
                handler = new KeyHandler(PickPerson)
            }
            }, null));
            // Month field, empty in Add mode and otherwise the parent's selected value padded to
            // two characters; F1 opens PickMonth and ValidateMonth checks it.
            _form.bud.Add(_form.CreateField(StringTable.akd(-598099628),
                view.PendingAction == EditMode.Add ? string.Empty : _helpers.PadLeftZeros(view.GetSelectedValue(StringTable.akd(-598193830)), 2), _strings.Localize(StringTable.akd(-598191372)), StringTable.akd(-598187740), 2, 0, StringTable.akd(-598187716), new ValidationHandler(ValidateMonth), PeriodLabel, MonthBox, new List<ShortcutBinding2>() { new ShortcutBinding2() {
                key = Key.F1,
                handler = new KeyHandler(PickMonth)
            }
            }, null));
            // Adds three fields per row in a fixed order: start box, end box, hours box.
            // CalculateHours relies on this order to find the start at index minus one and the
            // hours at index plus one.
            foreach (DayRow row in _rows) {
                // Start time field, checked only by the form's time validation.
                _form.bud.Add(_form.CreateField(StringTable.akd(-598099592) + _helpers.PadNumber(number, 2),
                    string.Empty, string.Empty, StringTable.akd(-598187740), 5, 0, StringTable.akd(-598099703), new ValidationHandler(_form.ValidateTime), TotalsLabel, row.ss, null, null));
                // End time field; its validator also computes the row's hours.
                _form.bud.Add(_form.CreateField(StringTable.akd(-598099712) + _helpers.PadNumber(number, 2),
                    string.Empty, string.Empty, StringTable.akd(-598187740), 5, 0, StringTable.akd(-598099703), new ValidationHandler(CalculateHours), TotalsLabel, row.st, null, null));
                // Hours field, which accepts any input; CalculateHours fills it only while it is
                // empty.
                _form.bud.Add(_form.CreateField(StringTable.akd(-598099695) + _helpers.PadNumber(number, 2),
                    string.Empty, string.Empty, StringTable.akd(-598201720), 5, 0, StringTable.akd(-598205184), new ValidationHandler(_form.AlwaysValid), TotalsLabel, row.su, null, null));
                number++;
            }

            // Called after every field is registered, so the controller sees the complete list.
            _form.Initialize();
        }

        /// <summary>
        /// Изчисляване на отработените часове след въвеждане на края на смяната
        /// </summary>
        /// <returns>Винаги истина</returns>
        private bool CalculateHours() {
            // Returns true even when the time is invalid; in that case nothing is computed.
            if (_form.ValidateTime()) {
                int index, next;
                string breakText, startText, endText;
                double startHours, endHours;
                string hours, personBreak, defaultBreak;

                // Почивката се взема от лицето, после от настройките, иначе се ползва стойността по подразбиране
                if (ApplyDefaultsCheck.IsChecked.GetValueOrDefault()) {
                    // Break for the person read from the person query; a value that parses to 0 or
                    // less counts as missing.
                    personBreak = _reports.ReadQueryValue(StringTable.akd(-598204694), StringTable.akd(-598192960), PersonNameBox.Text, StringTable.akd(-598131238), null);
                    if (_helpers.ParseIntOrZero(personBreak) > 0) {
                        breakText = personBreak;
                    } else {
                        // Falls back to a stored setting, again accepted only when it parses above
                        // 0.
                        defaultBreak = _reports.LookupValue(StringTable.akd(-598089332), null);
                        if (_helpers.ParseIntOrZero(defaultBreak) > 0) {
                            breakText = defaultBreak;
                        } else {
                            // Final fallback when neither the person nor the setting gives a
                            // positive break.
                            breakText = StringTable.akd(-598183900);
                        }
                    }
                } else {
                    // With the defaults box unchecked, the person and setting lookups are skipped
                    // entirely.
                    breakText = StringTable.akd(-598183900);
                }

                // Изчисляване на часовете между началото и края на смяната
                index = _form.IndexOf(_form.bud[_form.btx].Name);
                // Position 0 has no preceding field, so no start time could be read there.
                if (index > 0) {
                    // The field just before the end box is the same row's start box.
                    startText = _form.GetText(_form.bud[index - 1].Name);
                    endText = _form.GetText(_form.bud[_form.btx].Name);
                    startHours = _helpers.ParseClockToHours(startText);
                    endHours = _helpers.ParseClockToHours(endText);
                    // The break is stored in minutes: a break of 30 becomes 0.5 hours.
                    double breakHours = _helpers.ParseDoubleInvariant(breakText) / 60.0;
                    // A start later than the end is read as an overnight shift. With start 22.0,
                    // end 6.0 and a 30-minute break: 6 + 24 - 22 - 0.5 = 7.5, formatted as 7.50.
                    if (startHours > endHours) {
                        hours = _helpers.FormatFixed(endHours + 24.0 - startHours - breakHours, 2);
                    } else {
                        hours = _helpers.FormatFixed(endHours - startHours - breakHours, 2);
                    }

                    // The field after the end box is the same row's hours box.
                    next = index + 1;
                    // Writes only into an empty hours box, so typed hours are kept; changing the
                    // times later does not recompute unless the box is cleared.
                    if (_form.GetText(_form.bud[next].Name).Length == 0) {
                        // When both times parse to 0 the computed value would be just the negated
                        // break, so the box is left empty instead.
                        if (startHours > 0 || endHours > 0) {
                            _form.SetValue(_form.bud[next].Name, hours);
                        } else {
                            _form.SetValue(_form.bud[next].Name, string.Empty);
                        }
                    }
                }
            }
            // Always true, so a wrong total never blocks leaving the end field.
            return true;
        }
        /// <summary>
        /// Избиране на месец с F1
        /// </summary>
        /// <returns>Винаги истина - няма обработване на външни данни</returns>
        private bool PickMonth() {
            // Selection dialog bound to MonthBox, which receives the chosen value directly.
            LookupDialog dialog = new LookupDialog(StringTable.akd(-598187538), new List<string> {
                StringTable.akd(-598187528)
            }, MonthBox, DialogMode.Select);
            // Owner is set so the dialog stays modal over this window.
            dialog.Owner = this;
            dialog.ShowDialog();
            // Focus returns to MonthBox so the month validator runs on the chosen value.
            MonthBox.Focus();
            return true;
        }
        /// <summary>
        /// Проверка на месеца и попълване на графика по подразбиране
        /// </summary>
        /// <returns>Истина, ако месецът е валиден</returns>
        private bool ValidateMonth() {
            // A month cannot be checked without a person, because the defaults and the later save
            // both depend on one.
            if (PersonNameBox.Text == string.Empty) {
                return false;
            }

            // Lookup parameter with an empty value; ExecuteLookupValue uses it to match the month
            // field.
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter monthParameter = new QueryParameter();
            monthParameter.Name = StringTable.akd(-598187528);
            monthParameter.Value = string.Empty;
            parameters.Add(monthParameter);

            // Checks the month against a lookup query. The out name is not used here; only the
            // result decides whether defaults are filled or the grid is cleared.
            bool valid = _lookup.ExecuteLookupValue(_form, StringTable.akd(-598099628), _strings.Localize(StringTable.akd(-598191372)), 2, ValidationMode.Normal, StringTable.akd(-598187644), parameters, StringTable.akd(-598187530), out string monthName);
            if (valid) {
                int rowIndex, x, offset;
                Shared.MyQuery calendar;
                string saturdayType, sundayType, workdayType, holidayType, year, month;
                bool empty;
                DateTime date;

                // Defaults are applied only when no row has a start, an end or a selected type, so
                // re-validating the month never overwrites entered data.
                empty = true;
                foreach (DayRow row in _rows) {
                    // Any single filled row stops the scan.
                    if (row.ss.Text != string.Empty || row.st.Text != string.Empty || row.sr.SelectedIndex != -1) {
                        empty = false;
                        break;
                    }
                }

                if (empty) {
                    // Default type codes for Saturday, Sunday and a holiday are read from stored
                    // entries; each is later matched by prefix in _dayTypes.
                    saturdayType = _reports.SaveEntry(StringTable.akd(-598099666), null, null, null);
                    sundayType = _reports.SaveEntry(StringTable.akd(-598099663), null, null, null);
                    // The workday default entry differs for one specific table.
                    workdayType = _reports.SaveEntry(_tableName == StringTable.akd(-598142416) ? StringTable.akd(-598087147) : StringTable.akd(-598099520), null, null, null);
                    holidayType = _reports.SaveEntry(StringTable.akd(-598099501), null, null, null);

                    // Read from the boxes rather than from the form, because the year and month
                    // may have just been typed.
                    year = YearBox.Text;
                    month = MonthBox.Text;

                    List<QueryParameter> calendarParameters = new List<QueryParameter>();
                    QueryParameter yearParameter = new QueryParameter();
                    yearParameter.Name = StringTable.akd(-598191386);
                    yearParameter.Value = year;
                    calendarParameters.Add(yearParameter);
                    QueryParameter calendarMonthParameter = new QueryParameter();
                    calendarMonthParameter.Name = StringTable.akd(-598191372);
                    calendarMonthParameter.Value = month;
                    calendarParameters.Add(calendarMonthParameter);

                    // Calendar query for the year and month. For one table the query name gets
                    // _shiftMode appended, so shift workers read a different calendar.
                    // calendar.Status tells whether a row came back, and every use below checks it
                    // first.
                    calendar = _connection.AddQuery(string.Format(StringTable.akd(-598099486), _tableName == StringTable.akd(-598142416) ? StringTable.akd(-598099524) + _shiftMode : StringTable.akd(-598099552)), calendarParameters, true);

                    // Year and month must be a valid date here; DateTime rejects a month outside
                    // 1–12.
                    date = new DateTime(_helpers.ParseIntOrZero(year), _helpers.ParseIntOrZero(month), 1);
                    // Number of leading rows to skip before day 1; for example, 2 puts day 1 on
                    // row 2, and a 30-day month then fills rows 2 to 31.
                    offset = _helpers.GetMondayBasedDayIndex(date);
                    // Rows before day 1 are hidden, emptied and disabled so they cannot hold stray
                    // data.
                    for (x = 0; x < offset; x++) {
                        //
                        // Скриване на редовете преди първия ден от месеца
                        //
                        _rows[x].sp.Visibility = 
                        _rows[x].sq.Visibility = 
                        _rows[x].sr.Visibility = Visibility.Hidden;
                        // Cleared so the save loop, which starts at the offset, never sees a type
                        // on these rows.
                        _rows[x].sr.SelectedIndex = -1;
                        _rows[x].ss.Visibility = 
                        _rows[x].st.Visibility = 
                        _rows[x].su.Visibility = Visibility.Hidden;
                        _rows[x].ss.Text = 
                        _rows[x].st.Text = 
                        _rows[x].su.Text = string.Empty;
                        _rows[x].ss.IsEnabled = 
                        _rows[x].st.IsEnabled = 
                        _rows[x].su.IsEnabled = false;
                    }
                    
                    //
                    // Попълване на дните от месеца
                    //
                    rowIndex = offset;
                    // Walks day by day from the first; it stops at 31 or when AddDays moves into
                    // the next month, so a 28-day month ends after day 28.
                    for (x = 1; x <= 31 && _helpers.ParseIntOrZero(month) == date.Month; x++) {
                        // Weekend handling applies only without a shift mode; shift workers'
                        // weekends fall through to the general branch below.
                        if (_shiftMode == string.Empty && (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)) {
                            _rows[rowIndex].sp.Visibility = Visibility.Visible;
                            _rows[rowIndex].sq.Visibility = Visibility.Visible;
                            _rows[rowIndex].sq.IsChecked = true;
                            _rows[rowIndex].sr.Visibility = Visibility.Visible;
                            _rows[rowIndex].ss.Visibility = 
                            _rows[rowIndex].st.Visibility = 
                            _rows[rowIndex].su.Visibility = Visibility.Hidden;
                            _rows[rowIndex].ss.Text = 
                            _rows[rowIndex].st.Text = 
                            _rows[rowIndex].su.Text = string.Empty;
                            _rows[rowIndex].ss.IsEnabled = 
                            _rows[rowIndex].st.IsEnabled = 
                            _rows[rowIndex].su.IsEnabled = false;

                            // For this table every weekend row gets the workday type but its time
                            // boxes stay hidden and disabled.
                            if (_tableName == StringTable.akd(-598082763)) {
                                _rows[rowIndex].sr.SelectedIndex = _helpers.FindItemIndex(workdayType, _dayTypes, MatchMode.StartsWith);
                            } else if (calendar.Status && calendar.FieldGet(x - 1) == StringTable.akd(-598200993)) {
                                _rows[rowIndex].sr.SelectedIndex = _helpers.FindItemIndex(workdayType, _dayTypes, MatchMode.StartsWith);
                                _rows[rowIndex].ss.Visibility = 
                                _rows[rowIndex].st.Visibility = 
                                _rows[rowIndex].su.Visibility = Visibility.Visible;
                                _rows[rowIndex].ss.IsEnabled = 
                                _rows[rowIndex].st.IsEnabled = 
                                _rows[rowIndex].su.IsEnabled = true;
                            } else {
                                // Unmarked weekend days get the Saturday or Sunday type, with time
                                // boxes left hidden.
                                if (date.DayOfWeek == DayOfWeek.Saturday) {
                                    _rows[rowIndex].sr.SelectedIndex = _helpers.FindItemIndex(saturdayType, _dayTypes, MatchMode.StartsWith);
                                }

                                if (date.DayOfWeek == DayOfWeek.Sunday) {
                                    _rows[rowIndex].sr.SelectedIndex = _helpers.FindItemIndex(sundayType, _dayTypes, MatchMode.StartsWith);
                                }
                            }
                        } else {
                            // Weekday rows, and all rows in shift mode, always show the day label
                            // and type combo.
                            _rows[rowIndex].sp.Visibility = 
                            _rows[rowIndex].sr.Visibility = Visibility.Visible;

                            // Days the calendar marks with this value get the holiday type, a
                            // hidden but checked worked box and hidden time boxes.
                            if (calendar.Status && calendar.FieldGet(x - 1) == StringTable.akd(-598156223)) {
                                _rows[rowIndex].sq.Visibility = Visibility.Hidden;
                                _rows[rowIndex].sq.IsChecked = true;
                                _rows[rowIndex].ss.Visibility = 
                                _rows[rowIndex].st.Visibility = 
                                _rows[rowIndex].su.Visibility = Visibility.Hidden;
                                _rows[rowIndex].sr.SelectedIndex = _helpers.FindItemIndex(holidayType, _dayTypes, MatchMode.StartsWith);
                            } else {
                                // For this table the worked box and time boxes are hidden on
                                // ordinary days, but the time boxes are still enabled below.
                                if (_tableName == StringTable.akd(-598082763)) {
                                    _rows[rowIndex].sq.Visibility = Visibility.Hidden;
                                    _rows[rowIndex].ss.Visibility = 
                                    _rows[rowIndex].st.Visibility = 
                                    _rows[rowIndex].su.Visibility = Visibility.Hidden;
                                } else {
                                    _rows[rowIndex].sq.Visibility = Visibility.Visible;
                                    _rows[rowIndex].sq.IsChecked = true;
                                    _rows[rowIndex].ss.Visibility = 
                                    _rows[rowIndex].st.Visibility = 
                                    _rows[rowIndex].su.Visibility = Visibility.Visible;
                                }
                                _rows[rowIndex].ss.IsEnabled = 
                                _rows[rowIndex].st.IsEnabled = 
                                _rows[rowIndex].su.IsEnabled = true;

                                // Checked in order: Saturday, Sunday, a calendar mark that maps to
                                // the Saturday type, otherwise the workday type. In shift mode
                                // this is where weekend days are typed.
                                if (date.DayOfWeek == DayOfWeek.Saturday) {
                                    _rows[rowIndex].sr.SelectedIndex = _helpers.FindItemIndex(saturdayType, _dayTypes, MatchMode.StartsWith);
                                } else if (date.DayOfWeek == DayOfWeek.Sunday) {
                                    _rows[rowIndex].sr.SelectedIndex = _helpers.FindItemIndex(sundayType, _dayTypes, MatchMode.StartsWith);
                                } else if (calendar.Status && calendar.FieldGet(x - 1) == StringTable.akd(-598180956)) {
                                    _rows[rowIndex].sr.SelectedIndex = _helpers.FindItemIndex(saturdayType, _dayTypes, MatchMode.StartsWith);
                                } else {
                                    _rows[rowIndex].sr.SelectedIndex = _helpers.FindItemIndex(workdayType, _dayTypes, MatchMode.StartsWith);
                                }
                            }

                            // Start, end and summary defaults come from the day-type query for the
                            // chosen type. Setting SelectedIndex above raises SelectionChanged, so
                            // DayType_SelectionChanged has already run for this row; these lines
                            // set the three texts again.
                            _rows[rowIndex].ss.Text = _reports.ReadQueryValue(StringTable.akd(-598093502), StringTable.akd(-598141427), (string)_rows[rowIndex].sr.SelectedValue, StringTable.akd(-598142456), null);
                            _rows[rowIndex].st.Text = _reports.ReadQueryValue(StringTable.akd(-598093502), StringTable.akd(-598141427), (string)_rows[rowIndex].sr.SelectedValue, StringTable.akd(-598142458), null);
                            _rows[rowIndex].sv.Text = _reports.ReadQueryValue(StringTable.akd(-598093502), StringTable.akd(-598141427), (string)_rows[rowIndex].sr.SelectedValue, StringTable.akd(-598148224), null);
                        }

                        // Every filled day gets its two-digit number plus a suffix, visible
                        // whichever branch ran.
                        _rows[rowIndex].sp.Text = _helpers.PadNumber(x, 2) + StringTable.akd(-598184861);
                        _rows[rowIndex].sp.Visibility = Visibility.Visible;

                        // Advancing the date is what ends the loop at the month boundary in the
                        // loop condition.
                        date = date.AddDays(1.0);
                        rowIndex++;
                    }

                    // Frees the calendar query once all days have been read.
                    _connection.FreeQuery(calendar);
                }
            } else {
                // An invalid month clears every row so no schedule remains for a month that cannot
                // be saved.
                ClearRows();
            }
            // The lookup result decides whether the form accepts the month.
            return valid;
        }

        /// <summary>
        /// Изчистване за нов работен график
        /// </summary>
        private void ClearRows() {
            // Resets all 42 rows to the state InitRows leaves them in, except that worked boxes
            // end up checked.
            for (int x = 0; x < _rows.Count; x++) {
                _rows[x].sp.Visibility = 
                _rows[x].sq.Visibility = 
                _rows[x].sr.Visibility = Visibility.Hidden;
                _rows[x].sr.SelectedIndex = -1;
                _rows[x].ss.Visibility = 
                _rows[x].st.Visibility = 
                _rows[x].su.Visibility = Visibility.Hidden;
                _rows[x].ss.Text = 
                _rows[x].st.Text = 
                _rows[x].su.Text = string.Empty;
                _rows[x].ss.IsEnabled = false;
                _rows[x].st.IsEnabled = false;
                _rows[x].su.IsEnabled = false;
                // Checked rather than unchecked, so a later default fill starts from worked days.
                _rows[x].sq.IsChecked = true;
            }
        }
        /// <summary>
        /// Избиране с F1 търсено лице
        /// </summary>
        /// <returns>Винаги истина - няма обработвани допълнителни данни</returns>
        private bool PickPerson() {
            // Dialog that copies two columns of the chosen person into PersonNameBox and
            // StatusBox.
            LookupDialog dialog = new LookupDialog(StringTable.akd(-598095042), new List<DialogField> {
                new DialogField() {
                    bck = StringTable.akd(-598192960),
                    bcl = PersonNameBox
                },
                new DialogField() {
                    bck = StringTable.akd(-598180562),
                    bcl = StatusBox
                }
            }, DialogMode.Select);
            // Owner is set so the dialog stays modal over this window.
            dialog.Owner = this;
            dialog.ShowDialog();
            // Focus returns to the name so ValidatePerson checks the chosen value.
            PersonNameBox.Focus();
            return true;
        }
        /// <summary>
        /// Справка за лицата. Извиква се, когато името на лицето бъде напуснато
        /// </summary>
        /// <returns>Истина, ако лицето е намерено</returns>
        private bool ValidatePerson() {
            // Parameter with an empty value used by ExecuteLookupValue to match the person field.
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter personParameter = new QueryParameter();
            personParameter.Name = StringTable.akd(-598192960);
            personParameter.Value = string.Empty;
            parameters.Add(personParameter);

            bool found;
            // The first lookup checks the person and returns the status column into personName.
            found = _lookup.ExecuteLookupValue(_form, StringTable.akd(-598195073), _form.GetText(StringTable.akd(-598195073)), 5, ValidationMode.Normal, StringTable.akd(-598204694), parameters, StringTable.akd(-598180562), out string personName);
            if (found) {
                string shift = string.Empty;
                // Only for this table is the second column read and _shiftMode updated; for other
                // tables _shiftMode keeps whatever value it had.
                if (_tableName == StringTable.akd(-598142416)) {
                    // A repeat lookup on the same query that reads a different column; its result
                    // overwrites found.
                    found = _lookup.ExecuteLookupValue(_form, StringTable.akd(-598195073), _form.GetText(StringTable.akd(-598195073)), 5, ValidationMode.Normal, StringTable.akd(-598204694), parameters, StringTable.akd(-598200428), out shift);
                    // Either of two values switches shift mode on, which changes the calendar
                    // query and weekend handling in ValidateMonth.
                    if (shift == StringTable.akd(-598201774) || shift == StringTable.akd(-598201737)) {
                        _shiftMode = StringTable.akd(-598176883);
                    } else {
                        _shiftMode = string.Empty;
                    }
                }
            }

            // StatusBox is overwritten with the lookup's output even when the person was not
            // found.
            StatusBox.Text = personName;
            return found;
        }

        /// <summary>
        /// Инициализиране на редовете за дните
        /// </summary>
        private void InitRows() {
            // Binds each row's seven members to that row's XAML controls; the list order is the
            // display order that offsets and day numbers index into.
            _rows.Add(new DayRow() { sp = Row1DayLabel, sq = Row1WorkedCheck, sr = Row1TypeCombo, ss = Row1StartBox, st = Row1EndBox, su = Row1HoursBox, sv = Row1SummaryLabel });
            _rows.Add(new DayRow() { sp = Row2DayLabel, sq = Row2WorkedCheck, sr = Row2TypeCombo, ss = Row2StartBox, st = Row2EndBox, su = Row2HoursBox, sv = Row2SummaryLabel });
            _rows.Add(new DayRow() { sp = Row3DayLabel, sq = Row3WorkedCheck, sr = Row3TypeCombo, ss = Row3StartBox, st = Row3EndBox, su = Row3HoursBox, sv = Row3SummaryLabel });
            _rows.Add(new DayRow() { sp = Row4DayLabel, sq = Row4WorkedCheck, sr = Row4TypeCombo, ss = Row4StartBox, st = Row4EndBox, su = Row4HoursBox, sv = Row4SummaryLabel });
            _rows.Add(new DayRow() { sp = Row5DayLabel, sq = Row5WorkedCheck, sr = Row5TypeCombo, ss = Row5StartBox, st = Row5EndBox, su = Row5HoursBox, sv = Row5SummaryLabel });
            _rows.Add(new DayRow() { sp = Row6DayLabel, sq = Row6WorkedCheck, sr = Row6TypeCombo, ss = Row6StartBox, st = Row6EndBox, su = Row6HoursBox, sv = Row6SummaryLabel });
            _rows.Add(new DayRow() { sp = Row7DayLabel, sq = Row7WorkedCheck, sr = Row7TypeCombo, ss = Row7StartBox, st = Row7EndBox, su = Row7HoursBox, sv = Row7SummaryLabel });
            _rows.Add(new DayRow() { sp = Row8DayLabel, sq = Row8WorkedCheck, sr = Row8TypeCombo, ss = Row8StartBox, st = Row8EndBox, su = Row8HoursBox, sv = Row8SummaryLabel });
            _rows.Add(new DayRow() { sp = Row9DayLabel, sq = Row9WorkedCheck, sr = Row9TypeCombo, ss = Row9StartBox, st = Row9EndBox, su = Row9HoursBox, sv = Row9SummaryLabel });
            _rows.Add(new DayRow() { sp = Row10DayLabel, sq = Row10WorkedCheck, sr = Row10TypeCombo, ss = Row10StartBox, st = Row10EndBox, su = Row10HoursBox, sv = Row10SummaryLabel });
            _rows.Add(new DayRow() { sp = Row11DayLabel, sq = Row11WorkedCheck, sr = Row11TypeCombo, ss = Row11StartBox, st = Row11EndBox, su = Row11HoursBox, sv = Row11SummaryLabel });
            _rows.Add(new DayRow() { sp = Row12DayLabel, sq = Row12WorkedCheck, sr = Row12TypeCombo, ss = Row12StartBox, st = Row12EndBox, su = Row12HoursBox, sv = Row12SummaryLabel });
            _rows.Add(new DayRow() { sp = Row13DayLabel, sq = Row13WorkedCheck, sr = Row13TypeCombo, ss = Row13StartBox, st = Row13EndBox, su = Row13HoursBox, sv = Row13SummaryLabel });
            _rows.Add(new DayRow() { sp = Row14DayLabel, sq = Row14WorkedCheck, sr = Row14TypeCombo, ss = Row14StartBox, st = Row14EndBox, su = Row14HoursBox, sv = Row14SummaryLabel });
            _rows.Add(new DayRow() { sp = Row15DayLabel, sq = Row15WorkedCheck, sr = Row15TypeCombo, ss = Row15StartBox, st = Row15EndBox, su = Row15HoursBox, sv = Row15SummaryLabel });
            _rows.Add(new DayRow() { sp = Row16DayLabel, sq = Row16WorkedCheck, sr = Row16TypeCombo, ss = Row16StartBox, st = Row16EndBox, su = Row16HoursBox, sv = Row16SummaryLabel });
            _rows.Add(new DayRow() { sp = Row17DayLabel, sq = Row17WorkedCheck, sr = Row17TypeCombo, ss = Row17StartBox, st = Row17EndBox, su = Row17HoursBox, sv = Row17SummaryLabel });
            _rows.Add(new DayRow() { sp = Row18DayLabel, sq = Row18WorkedCheck, sr = Row18TypeCombo, ss = Row18StartBox, st = Row18EndBox, su = Row18HoursBox, sv = Row18SummaryLabel });
            _rows.Add(new DayRow() { sp = Row19DayLabel, sq = Row19WorkedCheck, sr = Row19TypeCombo, ss = Row19StartBox, st = Row19EndBox, su = Row19HoursBox, sv = Row19SummaryLabel });
            _rows.Add(new DayRow() { sp = Row20DayLabel, sq = Row20WorkedCheck, sr = Row20TypeCombo, ss = Row20StartBox, st = Row20EndBox, su = Row20HoursBox, sv = Row20SummaryLabel });
            _rows.Add(new DayRow() { sp = Row21DayLabel, sq = Row21WorkedCheck, sr = Row21TypeCombo, ss = Row21StartBox, st = Row21EndBox, su = Row21HoursBox, sv = Row21SummaryLabel });
            _rows.Add(new DayRow() { sp = Row22DayLabel, sq = Row22WorkedCheck, sr = Row22TypeCombo, ss = Row22StartBox, st = Row22EndBox, su = Row22HoursBox, sv = Row22SummaryLabel });
            _rows.Add(new DayRow() { sp = Row23DayLabel, sq = Row23WorkedCheck, sr = Row23TypeCombo, ss = Row23StartBox, st = Row23EndBox, su = Row23HoursBox, sv = Row23SummaryLabel });
            _rows.Add(new DayRow() { sp = Row24DayLabel, sq = Row24WorkedCheck, sr = Row24TypeCombo, ss = Row24StartBox, st = Row24EndBox, su = Row24HoursBox, sv = Row24SummaryLabel });
            _rows.Add(new DayRow() { sp = Row25DayLabel, sq = Row25WorkedCheck, sr = Row25TypeCombo, ss = Row25StartBox, st = Row25EndBox, su = Row25HoursBox, sv = Row25SummaryLabel });
            _rows.Add(new DayRow() { sp = Row26DayLabel, sq = Row26WorkedCheck, sr = Row26TypeCombo, ss = Row26StartBox, st = Row26EndBox, su = Row26HoursBox, sv = Row26SummaryLabel });
            _rows.Add(new DayRow() { sp = Row27DayLabel, sq = Row27WorkedCheck, sr = Row27TypeCombo, ss = Row27StartBox, st = Row27EndBox, su = Row27HoursBox, sv = Row27SummaryLabel });
            _rows.Add(new DayRow() { sp = Row28DayLabel, sq = Row28WorkedCheck, sr = Row28TypeCombo, ss = Row28StartBox, st = Row28EndBox, su = Row28HoursBox, sv = Row28SummaryLabel });
            _rows.Add(new DayRow() { sp = Row29DayLabel, sq = Row29WorkedCheck, sr = Row29TypeCombo, ss = Row29StartBox, st = Row29EndBox, su = Row29HoursBox, sv = Row29SummaryLabel });
            _rows.Add(new DayRow() { sp = Row30DayLabel, sq = Row30WorkedCheck, sr = Row30TypeCombo, ss = Row30StartBox, st = Row30EndBox, su = Row30HoursBox, sv = Row30SummaryLabel });
            _rows.Add(new DayRow() { sp = Row31DayLabel, sq = Row31WorkedCheck, sr = Row31TypeCombo, ss = Row31StartBox, st = Row31EndBox, su = Row31HoursBox, sv = Row31SummaryLabel });
            _rows.Add(new DayRow() { sp = Row32DayLabel, sq = Row32WorkedCheck, sr = Row32TypeCombo, ss = Row32StartBox, st = Row32EndBox, su = Row32HoursBox, sv = Row32SummaryLabel });
            _rows.Add(new DayRow() { sp = Row33DayLabel, sq = Row33WorkedCheck, sr = Row33TypeCombo, ss = Row33StartBox, st = Row33EndBox, su = Row33HoursBox, sv = Row33SummaryLabel });
            _rows.Add(new DayRow() { sp = Row34DayLabel, sq = Row34WorkedCheck, sr = Row34TypeCombo, ss = Row34StartBox, st = Row34EndBox, su = Row34HoursBox, sv = Row34SummaryLabel });
            _rows.Add(new DayRow() { sp = Row35DayLabel, sq = Row35WorkedCheck, sr = Row35TypeCombo, ss = Row35StartBox, st = Row35EndBox, su = Row35HoursBox, sv = Row35SummaryLabel });
            _rows.Add(new DayRow() { sp = Row36DayLabel, sq = Row36WorkedCheck, sr = Row36TypeCombo, ss = Row36StartBox, st = Row36EndBox, su = Row36HoursBox, sv = Row36SummaryLabel });
            _rows.Add(new DayRow() { sp = Row37DayLabel, sq = Row37WorkedCheck, sr = Row37TypeCombo, ss = Row37StartBox, st = Row37EndBox, su = Row37HoursBox, sv = Row37SummaryLabel });
            _rows.Add(new DayRow() { sp = Row38DayLabel, sq = Row38WorkedCheck, sr = Row38TypeCombo, ss = Row38StartBox, st = Row38EndBox, su = Row38HoursBox, sv = Row38SummaryLabel });
            _rows.Add(new DayRow() { sp = Row39DayLabel, sq = Row39WorkedCheck, sr = Row39TypeCombo, ss = Row39StartBox, st = Row39EndBox, su = Row39HoursBox, sv = Row39SummaryLabel });
            _rows.Add(new DayRow() { sp = Row40DayLabel, sq = Row40WorkedCheck, sr = Row40TypeCombo, ss = Row40StartBox, st = Row40EndBox, su = Row40HoursBox, sv = Row40SummaryLabel });
            _rows.Add(new DayRow() { sp = Row41DayLabel, sq = Row41WorkedCheck, sr = Row41TypeCombo, ss = Row41StartBox, st = Row41EndBox, su = Row41HoursBox, sv = Row41SummaryLabel });
            // Row 42 is the last; no day can be placed beyond index 41.
            _rows.Add(new DayRow() { sp = Row42DayLabel, sq = Row42WorkedCheck, sr = Row42TypeCombo, ss = Row42StartBox, st = Row42EndBox, su = Row42HoursBox, sv = Row42SummaryLabel });

            // Project options are built before the combo is bound below.
            _projects = _reports.BuildChoiceOptions(false);

            // Loads the day types once with two columns; all rows share this single list.
            _dayTypes = _reports.LoadFilteredItems(
                StringTable.akd(-598093502), StringTable.akd(-598093473), string.Empty, new List<QueryParameter>(),
                new string[2] { StringTable.akd(-598141427), StringTable.akd(-598192977) }, false);

            // ProjectCombo is bound here, so OnLoaded's exact match can find the stored project.
            ProjectCombo.ItemsSource = _projects;
            foreach (DayRow row in _rows) {
                row.sp.Visibility = 
                row.sq.Visibility = 
                row.sr.Visibility = Visibility.Hidden;
                row.sr.SelectedIndex = -1;
                // One handler serves all 42 combos and finds the row by comparing the sender with
                // each row's combo.
                row.sr.SelectionChanged += DayType_SelectionChanged;

                row.ss.Visibility = 
                row.st.Visibility = 
                row.su.Visibility = Visibility.Hidden;
                row.ss.IsEnabled = 
                row.st.IsEnabled = 
                row.su.IsEnabled = false;

                // Bound after the handler is attached, so later selection changes reach
                // DayType_SelectionChanged.
                row.sr.ItemsSource = _dayTypes;
            }
        }
        
        /// <summary>
        /// Включване и изключване на полетата за часовете според вида на деня
        /// </summary>
        /// <param name="sender">комбобокс с вида на деня</param>
        /// <param name="e">данни за събитието</param>
        private void DayType_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // The sender is always one of the 42 row combos, because only they subscribe.
            var combo = (ComboBox)sender;

            // Linear search over the rows to find which one owns this combo.
            for (int x = 0; x < _rows.Count; x++) {
                if (_rows[x].sr == combo) {
                    // Time boxes open for a selected code that sorts at or after a threshold code,
                    // except for two excluded codes. CompareTo is culture-sensitive, so the order
                    // follows the current culture.
                    if ((string)_rows[x].sr.SelectedValue != null && ((string)_rows[x].sr.SelectedValue).CompareTo(StringTable.akd(-598148119)) >= 0 &&
                        (string)_rows[x].sr.SelectedValue != StringTable.akd(-598148128) && (string)_rows[x].sr.SelectedValue != StringTable.akd(-598148101)) {
                        _rows[x].ss.Visibility = 
                        _rows[x].st.Visibility = 
                        _rows[x].su.Visibility = Visibility.Visible;
                        _rows[x].ss.IsEnabled = 
                        _rows[x].st.IsEnabled = 
                        _rows[x].su.IsEnabled = true;
                        // Fills start, end and summary from the day-type query, replacing anything
                        // already typed in the row.
                        _rows[x].ss.Text = _reports.ReadQueryValue(StringTable.akd(-598093502), StringTable.akd(-598141427), (string)_rows[x].sr.SelectedValue, StringTable.akd(-598142456), null);
                        _rows[x].st.Text = _reports.ReadQueryValue(StringTable.akd(-598093502), StringTable.akd(-598141427), (string)_rows[x].sr.SelectedValue, StringTable.akd(-598142458), null);
                        _rows[x].sv.Text = _reports.ReadQueryValue(StringTable.akd(-598093502), StringTable.akd(-598141427), (string)_rows[x].sr.SelectedValue, StringTable.akd(-598148224), null);
                    } else {
                        _rows[x].ss.Visibility = 
                        _rows[x].st.Visibility = 
                        _rows[x].su.Visibility = Visibility.Hidden;
                        _rows[x].ss.IsEnabled = 
                        _rows[x].st.IsEnabled = 
                        _rows[x].su.IsEnabled = false;
                        // Closed rows also lose their hours and summary, so the save loop stores
                        // empty times for them.
                        _rows[x].ss.Text = 
                        _rows[x].st.Text = 
                        _rows[x].su.Text = 
                        _rows[x].sv.Text = string.Empty;
                    }
                    // Each combo belongs to exactly one row, so the search stops at the first
                    // match.
                    break;
                }
            }
        }
        /// <summary>
        /// Процедура за обработка на данните след входа
        /// </summary>
        /// <returns>Винаги истина - няма откази след входа</returns>
        private bool OnLoaded() {
            // For this table the approval box is hidden and disabled, so SaveSchedule's approved
            // branch stays off unless the box was already checked.
            if (_tableName == StringTable.akd(-598082763)) {
                ApprovedCheck.Visibility = Visibility.Hidden;
                ApprovedCheck.IsEnabled = false;
            }
            // Edit and View load the stored month; Add starts from an empty grid.
            if (_view.PendingAction != EditMode.Add) {
                ResetButton.IsEnabled = false;
                // View mode also locks the defaults and approval boxes; the row controls are
                // locked further down.
                if (_view.PendingAction == EditMode.View) {
                    ApplyDefaultsCheck.IsEnabled = 
                    ApprovedCheck.IsEnabled = false;
                }

                // Status is read from the person query, since Setup filled only the name.
                StatusBox.Text = _reports.ReadQueryValue(StringTable.akd(-598204694), StringTable.akd(-598192960), PersonNameBox.Text, StringTable.akd(-598180562), null);
                // Selects the stored project by exact match against the _projects options.
                ProjectCombo.SelectedIndex = _helpers.FindItemIndex(_view.GetSelectedValue(_prefix + StringTable.akd(-598201141)), _projects, MatchMode.Exact);
                // Person, year, month, help and project form the key of the stored schedule, so
                // they are locked outside Add mode.
                PersonNameBox.IsEnabled = 
                YearBox.IsEnabled = 
                MonthBox.IsEnabled = 
                HelpButton.IsEnabled = 
                ProjectCombo.IsEnabled = false;
                //
                // Задаване диапазона на графика
                //
                int.TryParse(YearBox.Text, out int year);
                // A box that fails to parse gives 0; both values must form a valid date for the
                // constructors below.
                int.TryParse(MonthBox.Text, out int month);
                int offset, x, rowIndex, day;

                // Same offset rule as in ValidateMonth, so stored days land on the rows where the
                // default fill would put them.
                DateTime first = new DateTime(year, month, 1);
                offset = _helpers.GetMondayBasedDayIndex(first);
                // Leading rows are hidden and cleared so only days of the month can show.
                for (x = 0; x < offset; x++) {
                    _rows[x].sp.Visibility = 
                    _rows[x].sq.Visibility =
                    _rows[x].sr.Visibility = Visibility.Hidden;
                    _rows[x].sr.SelectedIndex = -1;
                    _rows[x].ss.Visibility = 
                    _rows[x].st.Visibility =
                    _rows[x].su.Visibility = Visibility.Hidden;
                    _rows[x].ss.IsEnabled = 
                    _rows[x].st.IsEnabled =
                    _rows[x].su.IsEnabled = false;
                    // Each worked box is left enabled whatever the mode.
                    _rows[x].sq.IsEnabled = true;
                }

                // The range spans day 1 through DaysInMonth; for February 2024 that is the 1st to
                // the 29th.
                DateTime from = new DateTime(year, month, 1);
                DateTime to = new DateTime(year, month, DateTime.DaysInMonth(year, month));

                // Person, first day and last day filter the stored rows, with names built from
                // _prefix.
                List<QueryParameter> parameters = new List<QueryParameter>();
                QueryParameter personParameter = new QueryParameter();
                personParameter.Name = _prefix + StringTable.akd(-598180521);
                personParameter.Value = PersonNameBox.Text;
                parameters.Add(personParameter);
                QueryParameter fromParameter = new QueryParameter();
                fromParameter.Name = _prefix + StringTable.akd(-598201556);
                fromParameter.Value = _helpers.FormatDateSlashed(from);
                parameters.Add(fromParameter);
                QueryParameter toParameter = new QueryParameter();
                toParameter.Name = _prefix + StringTable.akd(-598201556);
                toParameter.Value = _helpers.FormatDateSlashed(to);
                parameters.Add(toParameter);

                // The format receives the table once and the prefix four times.
                Shared.MyQuery entries = _connection.AddQuery(
                    string.Format(StringTable.akd(-598099895), _tableName, _prefix, _prefix, _prefix, _prefix),
                    parameters, true);

                //
                // Запълване на данните, ако има въведени
                //
                if (entries.Status) {
                    // Status stays true while a current row exists; Skip advances to the next row.
                    while (entries.Status) {
                        day = entries.FieldGetDate(_prefix + StringTable.akd(-598201556)).Day;
                        // Places each stored day by its date, not by its order in the result; day
                        // 15 with offset 2 goes to row 16.
                        rowIndex = offset + day - 1;

                        _rows[rowIndex].sp.Visibility = Visibility.Visible;
                        _rows[rowIndex].sq.Visibility = Visibility.Visible;
                        _rows[rowIndex].sr.Visibility = Visibility.Visible;
                        _rows[rowIndex].ss.Visibility = Visibility.Visible;
                        _rows[rowIndex].st.Visibility = Visibility.Visible;
                        _rows[rowIndex].su.Visibility = Visibility.Visible;

                        _rows[rowIndex].sp.Text = _helpers.PadNumber(day, 2) + StringTable.akd(-598184861);
                        // Checked only when the stored flag equals the value SaveSchedule writes
                        // for a checked box; the two must stay in step.
                        _rows[rowIndex].sq.IsChecked = entries.FieldGet(_prefix + StringTable.akd(-598115799)) == StringTable.akd(-598180521);
                        _rows[rowIndex].sr.SelectedIndex = _helpers.FindItemIndex(entries.FieldGet(_prefix + StringTable.akd(-598200414)), _dayTypes, MatchMode.Exact);
                        _rows[rowIndex].ss.Text = entries.FieldGet(_prefix + StringTable.akd(-598201774));
                        _rows[rowIndex].st.Text = entries.FieldGet(_prefix + StringTable.akd(-598201737));
                        _rows[rowIndex].su.Text = _helpers.FormatFixed(entries.FieldGetDouble(_prefix + StringTable.akd(-598196934)), 2);
                        // Row controls are enabled only in Edit mode, so View shows the stored
                        // data read-only.
                        _rows[rowIndex].sq.IsEnabled = _view.PendingAction == EditMode.Edit;
                        _rows[rowIndex].sr.IsEnabled = _view.PendingAction == EditMode.Edit;
                        _rows[rowIndex].ss.IsEnabled = _view.PendingAction == EditMode.Edit;
                        _rows[rowIndex].st.IsEnabled = _view.PendingAction == EditMode.Edit;
                        _rows[rowIndex].su.IsEnabled = _view.PendingAction == EditMode.Edit;
                        // Without Skip the loop would never leave the current row.
                        entries.Skip();
                    }
                } else {
                    // With no stored rows the whole grid is hidden, leading rows included.
                    foreach (DayRow row in _rows) {
                        row.sp.Visibility = 
                        row.sq.Visibility =
                        row.sr.Visibility = Visibility.Hidden;
                        row.sr.SelectedIndex = -1;
                        row.ss.Visibility = 
                        row.st.Visibility =
                        row.su.Visibility = Visibility.Hidden;
                    }
                }
            } else {
                // Only Add mode lets the reset button clear the grid.
                ResetButton.IsEnabled = true;
                // The project defaults to the same entry that SaveSchedule treats as having no
                // project.
                ProjectCombo.SelectedIndex = _helpers.FindItemIndex(StringTable.akd(-598183900), _projects, MatchMode.Exact);
                foreach (DayRow row in _rows) {
                    row.sp.Visibility = 
                    row.sq.Visibility =
                    row.sr.Visibility = Visibility.Hidden;
                    row.sr.SelectedIndex = -1;
                }
            }

            return true;
        }

        /// <summary>
        /// Запис на графика
        /// </summary>
        /// <returns>
        /// true : Записано е
        /// false : Грешка - невъзможно е записването, или новият запис е добавен и формата е изчистена
        /// </returns>
        private bool SaveSchedule() {
            // Without a person the save is refused and nothing is deleted.
            if (PersonNameBox.Text == string.Empty) {
                return false;
            }

            Shared.MyQuery record;
            DbTransaction transaction;
            int rowIndex, day, offset;
            Shared.MyQuery overtime, person, projectQuery, rateQuery;
            bool saved, approved;
            string project, personId, year, month;
            string payMode = string.Empty, rateCode = string.Empty, category = string.Empty, rateAccount, dayType, formatted, overtimeKey;
            DateTime date, lastDay;
            double baseRate, projectRate, appliedRate;

            // The select format is filled with table and prefix, giving an empty record used only
            // to build inserts.
            string selectFormat = StringTable.akd(-598099947);
            string deleteCondition = StringTable.akd(-598099776);
            project = (string)ProjectCombo.SelectedValue;
            year = YearBox.Text;
            month = MonthBox.Text;
            personId = PersonNameBox.Text;
            // Year and month are parsed from the boxes; they must form a valid date.
            date = new DateTime(_helpers.ParseIntOrZero(year), _helpers.ParseIntOrZero(month), 1);
            // Last day of the month; it bounds the delete and stops nothing else, since the day
            // loop ends on the month change.
            lastDay = new DateTime(_helpers.ParseIntOrZero(year), _helpers.ParseIntOrZero(month), DateTime.DaysInMonth(date.Year, date.Month));

            // Created before the transaction; record.Insert later runs on the transaction passed
            // to it.
            record = _connection.AddQuery(string.Format(selectFormat, _tableName, _prefix), new List<QueryParameter>(), true);
            // The delete and all inserts and updates share this transaction, so a failure anywhere
            // rolls back the whole month.
            transaction = _connection.BeginTransaction();

            //
            // Изтриване на досегашния график за месеца
            //
            string deleteSql = string.Format(StringTable.akd(-598099836), _tableName) + string.Format(deleteCondition, _prefix);
            // Person, first day, last day and project identify the rows to remove; each name is
            // built from _prefix.
            List<QueryParameter> deleteParameters = new List<QueryParameter>();
            QueryParameter personParameter = new QueryParameter();
            personParameter.Name = string.Format(StringTable.akd(-598127678), _prefix);
            personParameter.Value = personId;
            deleteParameters.Add(personParameter);
            QueryParameter fromParameter = new QueryParameter();
            fromParameter.Name = string.Format(StringTable.akd(-598099805), _prefix);
            fromParameter.Value = _helpers.FormatDateSlashed(date);
            deleteParameters.Add(fromParameter);
            QueryParameter toParameter = new QueryParameter();
            toParameter.Name = string.Format(StringTable.akd(-598099805), _prefix);
            toParameter.Value = _helpers.FormatDateSlashed(lastDay);
            deleteParameters.Add(toParameter);
            QueryParameter projectParameter = new QueryParameter();
            projectParameter.Name = string.Format(StringTable.akd(-598099777), _prefix);
            projectParameter.Value = project;
            deleteParameters.Add(projectParameter);

            // A result of 0 or more counts as success, so a month with no rows to delete still
            // proceeds.
            saved = _connection.Execute(deleteSql, deleteParameters, transaction) >= 0;
            // When the delete fails, nothing else runs and the transaction is rolled back below.
            if (saved) {
                // Only Add and Edit reinsert rows.
                if (_view.PendingAction == EditMode.Add || _view.PendingAction == EditMode.Edit) {
                    projectRate = 0.0;
                    rateAccount = string.Empty;
                    baseRate = 0.0;
                    // Read once; it enables the second write per day further down.
                    approved = ApprovedCheck.IsChecked.GetValueOrDefault();
                    // Same offset as in OnLoaded and ValidateMonth, so each row maps to the same
                    // date it was shown with.
                    offset = _helpers.GetMondayBasedDayIndex(date);

                    //
                    // Данни за лицето и проекта
                    //
                    person = _reports.CreateByNameQuery(personId, transaction);
                    // Without a person row no days are inserted, yet saved stays true from the
                    // delete.
                    if (person.Status) {
                        // With the default project, pay mode, rate code and category come from the
                        // person; the category is kept only when it equals one value, otherwise it
                        // falls back to a default.
                        if (project == StringTable.akd(-598183900)) {
                            payMode = person.FieldGet(StringTable.akd(-598179615));
                            rateCode = person.FieldGet(StringTable.akd(-598118399));
                            category = person.FieldGet(StringTable.akd(-598131612)) == StringTable.akd(-598180542) ? StringTable.akd(-598180542) : StringTable.akd(-598201720);
                        } else {
                            // For a real project the person–project pair supplies the values. Rate
                            // fields are filled only for one pay mode; other modes get empty rate
                            // fields and the default category.
                            projectQuery = _reports.BuildPairQueryOptional(personId, project, transaction);
                            if (projectQuery.Status) {
                                payMode = projectQuery.FieldGet(StringTable.akd(-598114592));
                                // Only this pay mode reads a project rate; projectRate otherwise
                                // stays 0.0.
                                if (payMode == StringTable.akd(-598180484)) {
                                    rateCode = projectQuery.FieldGet(StringTable.akd(-598118341));
                                    projectRate = projectQuery.FieldGetDouble(StringTable.akd(-598114606));
                                    category = projectQuery.FieldGet(StringTable.akd(-598142444));
                                    rateAccount = projectQuery.FieldGet(StringTable.akd(-598118341));
                                } else {
                                    rateCode = string.Empty;
                                    category = StringTable.akd(-598201720);
                                    rateAccount = string.Empty;
                                }
                            } else {
                                // A missing pair is only a warning; the save continues with the
                                // person's own values.
                                DialogService.ShowMessage(this, _strings.Localize(StringTable.akd(-598162429)), _strings.Localize(StringTable.akd(-598100149)), MessageIcon.Warning);
                                payMode = person.FieldGet(StringTable.akd(-598179615));
                                rateCode = person.FieldGet(StringTable.akd(-598118399));
                                category = person.FieldGet(StringTable.akd(-598131612)) == StringTable.akd(-598180542) ? StringTable.akd(-598180542) : StringTable.akd(-598201720);
                            }
                            // The pair query is freed whichever branch ran.
                            _connection.FreeQuery(projectQuery);
                        }

                        // The base rate is looked up only for the pay mode that carries rates; a
                        // missing rate row gives 0.0.
                        if (payMode == StringTable.akd(-598180484)) {
                            rateQuery = _reports.BuildSingleQuery(rateCode, transaction);
                            if (rateQuery.Status) {
                                baseRate = rateQuery.FieldGetDouble(StringTable.akd(-598142430));
                            } else {
                                baseRate = 0.0;
                            }
                            // Freed whether or not a rate row was found.
                            rateQuery.FreeQuery();
                        }

                        //
                        // Запис на дните от графика
                        //
                        rowIndex = offset;
                        // Day numbers restart at 1 and run alongside rowIndex and date.
                        day = 1;
                        // Stops at 31 days, at the month change, or at the first failed write, so
                        // a failure skips the remaining days.
                        while (day <= 31 && _helpers.ParseIntOrZero(month) == date.Month && saved) {
                            // A row with no selected type is skipped and nothing is stored for
                            // that day.
                            dayType = (string)_rows[rowIndex].sr.SelectedValue;
                            // Both null and empty count as no type.
                            if (dayType != null && dayType != string.Empty) {
                                // Clears the field values before each row, so nothing carries over
                                // from the previous insert.
                                record.ClearFieldsInfo();
                                record.FieldPut(_prefix + StringTable.akd(-598180521), personId);
                                record.FieldPut(_prefix + StringTable.akd(-598201556), _helpers.FormatDateSlashed(date));
                                record.FieldPut(_prefix + StringTable.akd(-598200414), (string)_rows[rowIndex].sr.SelectedValue);
                                record.FieldPut(_prefix + StringTable.akd(-598201774), _rows[rowIndex].ss.Text);
                                record.FieldPut(_prefix + StringTable.akd(-598201737), _rows[rowIndex].st.Text);
                                record.FieldPut(_prefix + StringTable.akd(-598122366), _rows[rowIndex].sv.Text);
                                record.FieldPut(_prefix + StringTable.akd(-598201141), (string)ProjectCombo.SelectedValue);
                                record.FieldPut(_prefix + StringTable.akd(-598201129), category);
                                formatted = string.Empty;
                                // The hours text is formatted with a mask and parsed as a locale
                                // number before storing.
                                record.FieldPut(_prefix + StringTable.akd(-598196934), _helpers.ParseLocaleDouble(_helpers.ApplyFormatMask(ref formatted, _rows[rowIndex].su.Text, StringTable.akd(-598082396), true)), 2, false);
                                // The worked box is stored as one of two values; OnLoaded reads it
                                // back as checked only for the first.
                                record.FieldPut(_prefix + StringTable.akd(-598115799), _rows[rowIndex].sq.IsChecked.GetValueOrDefault() ? StringTable.akd(-598180521) : StringTable.akd(-598201556));

                                // Rate fields are added only for type codes at or after a
                                // threshold and for the rated pay mode.
                                if (dayType.CompareTo(StringTable.akd(-598100130)) >= 0 && payMode == StringTable.akd(-598180484)) {
                                    // With the default project the rate and account come from the
                                    // person, row by row; otherwise the project rate read above is
                                    // used.
                                    if (project == StringTable.akd(-598183900)) {
                                        appliedRate = person.FieldGetDouble(StringTable.akd(-598192743));
                                        rateAccount = person.FieldGet(StringTable.akd(-598118399));
                                    } else {
                                        appliedRate = projectRate;
                                    }
                                    record.FieldPut(_prefix + StringTable.akd(-598201836), baseRate, 0, false);
                                    record.FieldPut(_prefix + StringTable.akd(-598201410), appliedRate, 0, false);
                                    record.FieldPut(_prefix + StringTable.akd(-598100119), rateAccount);
                                }
                                // For approved schedules, types sorting before this code also
                                // write a row to a second table, keyed by person, year, project
                                // and day.
                                if (approved && dayType.CompareTo(StringTable.akd(-598143611)) < 0) {
                                    // Looks up an existing row in the second table for this
                                    // person, period, project and times.
                                    overtime = _reports.BuildSevenFieldQuery(personId, year, month, project, _rows[rowIndex].ss.Text, _rows[rowIndex].st.Text, transaction);
                                    // Captured before ClearFieldsInfo resets the field values.
                                    bool exists = overtime.Status;
                                    overtimeKey = StringTable.akd(-598098830);

                                    // The same record is reused for either an update or an insert.
                                    overtime.ClearFieldsInfo();
                                    overtime.FieldPut(StringTable.akd(-598192902), personId);
                                    overtime.FieldPut(StringTable.akd(-598193341), year);
                                    overtime.FieldPut(StringTable.akd(-598193327), month);
                                    overtime.FieldPut(StringTable.akd(-598193297), _helpers.PadNumber(day, 2));
                                    overtime.FieldPut(StringTable.akd(-598193283), _helpers.PadNumber(day, 2));
                                    overtime.FieldPut(StringTable.akd(-598202250), (string)_rows[rowIndex].sr.SelectedValue);
                                    overtime.FieldPut(StringTable.akd(-598192916), project);
                                    // An existing row is updated by person, year, project and day
                                    // range; otherwise a new row is inserted.
                                    if (exists) {
                                        List<QueryParameter> keyParameters = new List<QueryParameter>();
                                        QueryParameter keyPerson = new QueryParameter();
                                        keyPerson.Name = StringTable.akd(-598192902);
                                        keyPerson.Value = personId;
                                        keyParameters.Add(keyPerson);
                                        QueryParameter keyYear = new QueryParameter();
                                        keyYear.Name = StringTable.akd(-598193341);
                                        keyYear.Value = year;
                                        keyParameters.Add(keyYear);
                                        QueryParameter keyProject = new QueryParameter();
                                        keyProject.Name = StringTable.akd(-598192916);
                                        keyProject.Value = project;
                                        keyParameters.Add(keyProject);
                                        QueryParameter keyDayFrom = new QueryParameter();
                                        keyDayFrom.Name = StringTable.akd(-598193297);
                                        keyDayFrom.Value = _helpers.PadNumber(day, 2);
                                        keyParameters.Add(keyDayFrom);
                                        QueryParameter keyDayTo = new QueryParameter();
                                        keyDayTo.Name = StringTable.akd(-598193283);
                                        keyDayTo.Value = _helpers.PadNumber(day, 2);
                                        keyParameters.Add(keyDayTo);
                                        // A result of 0 or more counts as success; a failure sets
                                        // saved to false and ends the day loop.
                                        saved = overtime.Update(StringTable.akd(-598175689), overtimeKey, keyParameters, transaction) >= 0;
                                    } else {
                                        // Insert failure likewise stops the loop and leads to
                                        // rollback.
                                        saved = overtime.Insert(StringTable.akd(-598175689), transaction) >= 0;
                                    }
                                    _connection.FreeQuery(overtime);
                                }
                                // The schedule row is inserted only when the second-table write
                                // succeeded or was not needed.
                                if (saved) {
                                    saved = record.Insert(_tableName, transaction) >= 0;
                                }
                            }

                            // Date, row and day advance together even for skipped rows, keeping
                            // the mapping aligned.
                            date = date.AddDays(1.0);
                            rowIndex++;
                            day++;
                        }
                    }
                    // Freed whether or not the person query returned a row.
                    person.FreeQuery();
                }
            }

            // Commit on success and rollback on failure, so the month is either fully replaced or
            // left as it was.
            if (saved) {
                // A failed commit leaves NeedsRefresh false and turns the result into a failure.
                _view.NeedsRefresh = _connection.Commit(transaction);
                saved = _view.NeedsRefresh;
                // The grid is refreshed only if the parent still has the same key selected as when
                // the window opened.
                if (_view.NeedsRefresh && _parentKey == _helpers.PadLeftZeros(_view.ParentView.GetSelectedValue(StringTable.akd(-598193830)), 2)) {
                    _view.RefreshGrid();
                }
                // After a successful commit the grid is cleared.
                if (saved) {
                    ClearRows();
                }
            } else {
                // Undoes the delete and any rows written before the failure.
                _connection.Rollback(transaction);
            }

            // The record query is freed on both success and failure.
            _connection.FreeQuery(record);
            // After a successful Add the person and status are cleared as well.
            if (_view.PendingAction == EditMode.Add && saved) {
                PersonNameBox.Text = 
                StatusBox.Text = string.Empty;
                ClearRows();
                // Returning false keeps the window open for the next schedule.
                return false;
            }
            // In Edit mode true means committed; false means nothing changed.
            return saved;
        }
        /// <summary>
        /// Изчистване на графика
        /// </summary>
        /// <param name="sender">бутонът</param>
        /// <param name="e">данни за събитието</param>
        private void ResetButton_Click(object sender, RoutedEventArgs e) {
            // The button is enabled only in Add mode, so the grid is cleared only for a new
            // schedule.
            ClearRows();
        }
    }
}
