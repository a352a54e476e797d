/*
 * Edits one month's record, keyed by a year and a month, whose per-day values are shown as a grid
 * of 42 tri-state checkboxes. The constructor either takes the caller's QueryView or creates a
 * standalone one in Insert mode. InitializeLayout then registers the fields with a FormController,
 * which calls back into LoadRecord, SaveRecord, ValidateMonth and ShowLookup. InitializeDayChecks
 * runs after Build and fills dayChecks, which ValidateMonth and SaveRecord index into, so it must
 * be filled before either runs. SaveRecord writes one column per day of the month from the
 * checkbox states, then commits or rolls back a transaction.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;

namespace App.Records
{
    public sealed partial class MonthEditWindow : BaseWindow
    {
        /// <summary>
        /// The view this window edits against. It supplies the selected row's values and the
        /// pending edit mode, and it receives NeedsRefresh and RefreshGrid after a save.
        /// </summary>
        private readonly QueryView queryView;
        private FormController formController;
        /// <summary>
        /// True when a caller passed its own QueryView. False marks standalone Insert use, in which
        /// SaveRecord hands the new key back through result instead of refreshing a grid.
        /// </summary>
        private readonly bool hasParentView;

        // Data initialization (Set 0)
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        /// <summary>
        /// Both values come from the shared store via CommonHelpers.GetSharedValue. The casts throw
        /// InvalidCastException if the stored objects have other types.
        /// </summary>
        private readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

        // Local working database
        private readonly DataLookup dataLookup = new DataLookup();
        /// <summary>
        /// Used only to supply the starting year when inserting.
        /// </summary>
        private readonly ReportBuilder reportBuilder = new ReportBuilder();

        // Object working class
        private readonly IdentityHolder result = new IdentityHolder();
        /// <summary>
        /// Supplies GetMondayBasedDayIndex, whose result is used as the grid position of the
        /// month's first day.
        /// </summary>
        private readonly CommonHelpers helpers = new CommonHelpers();
        /// <summary>
        /// The 42 day checkboxes in grid order, filled by InitializeDayChecks. An index is a grid
        /// position, not a day number, because day 1 sits at the first-day offset.
        /// </summary>
        private readonly List<CheckBox> dayChecks = new List<CheckBox>();

        public MonthEditWindow(QueryView view)
        {
            InitializeComponent();
            // A null view means the window was opened on its own. It creates its own QueryView,
            // forces Insert mode and records that there is no parent view.
            if (view == null)
            {
                queryView = new QueryView(this, localizer.Localize(StringTable.Get(-598092795)))
                {
                    PendingAction = EditMode.Insert
                };

                hasParentView = false;
            }
            else
            {
                queryView = view;
                hasParentView = true;
            }

            InitializeLayout(queryView);
        }

        private void InitializeLayout(QueryView view)
        {
            String yearValue, monthValue;
            String[] modeTitles =
            {
                localizer.Localize(StringTable.Get(-598084967)),
                localizer.Localize(StringTable.Get(-598084972)),
                localizer.Localize(StringTable.Get(-598084957))
            };

            // In Insert mode the year starts from reportBuilder.SaveEntry and the month starts
            // empty. Otherwise both key values come from the view's selected row.
            if (view.PendingAction == EditMode.Insert)
            {
                yearValue = reportBuilder.SaveEntry(StringTable.Get(-598187662), null, null, null);
                monthValue = String.Empty;
            }
            else
            {
                yearValue = view.GetSelectedValue(StringTable.Get(-598191386));
                monthValue = view.GetSelectedValue(StringTable.Get(-598191372));
            }

            // modeTitles is indexed by the integer value of PendingAction. This relies on that
            // value being 0, 1 or 2 and on the three localized titles being listed in that order.
            Title = view.GetTitle() + StringTable.Get(-598194988) + modeTitles[(int)view.PendingAction];

            #region Table and Field Layout

            // The controller owns the form. TableName comes from the view's Subtitle, and
            // LoadAction, SaveAction and the per-field validators are the callbacks it invokes.
            formController = new FormController
            {
                TableName = view.Subtitle,
                Window = this,
                LoadAction = LoadRecord,

                Mode = view.PendingAction,

                SaveAction = SaveRecord,

                InfoControl = CodeLookup,
                SaveButton = SaveButton
            };

            // Year and month together form the record key. The month field validates through
            // ValidateMonth and binds F1 to ShowLookup.
            formController.Fields.Add(formController.CreateField(StringTable.Get(-598191386), yearValue, formController.ValidateRequired, YearLabel, YearBox));
            formController.Fields.Add(formController.CreateField(StringTable.Get(-598191372), monthValue, ValidateMonth, MonthLabel, MonthBox, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = Key.F1,
                    handler = ShowLookup
                }
            }));
            // The four remaining fields start empty on Insert and come from the selected row
            // otherwise. TagLabel and RateLabel are each shared by two fields.
            formController.Fields.Add(formController.CreateField(StringTable.Get(-598181750), view.PendingAction == EditMode.Insert ? String.Empty : view.GetSelectedValue(StringTable.Get(-598181750)), localizer.Localize(StringTable.Get(-598092770)), StringTable.Get(-598201720), 3, 0, StringTable.Get(-598089307), formController.ValidateRequired, TagLabel, TagBox));
            formController.Fields.Add(formController.CreateField(StringTable.Get(-598181736), view.PendingAction == EditMode.Insert ? String.Empty : view.GetSelectedValue(StringTable.Get(-598181736)), localizer.Localize(StringTable.Get(-598092770)), StringTable.Get(-598201720), 3, 0, StringTable.Get(-598089307), formController.ValidateRequired, TagLabel, CodeBox));
            formController.Fields.Add(formController.CreateField(StringTable.Get(-598115358), view.PendingAction == EditMode.Insert ? String.Empty : view.GetSelectedValue(StringTable.Get(-598115358)), localizer.Localize(StringTable.Get(-598092765)), StringTable.Get(-598201720), 3, 0, StringTable.Get(-598089307), formController.ValidateRequired, RateLabel, RateBox));
            formController.Fields.Add(formController.CreateField(StringTable.Get(-598128244), view.PendingAction == EditMode.Insert ? String.Empty : view.GetSelectedValue(StringTable.Get(-598128244)), localizer.Localize(StringTable.Get(-598092765)), StringTable.Get(-598201720), 3, 0, StringTable.Get(-598089307), formController.ValidateRequired, RateLabel, RateNoteBox));
            formController.Build();

            #endregion Table and Field Layout

            // Runs last, after all fields are registered and built. Outside Insert mode it reads
            // the year and month from YearBox and MonthBox.
            InitializeDayChecks(view);
        }

        /// <summary>
        /// f1方法
        /// </summary>
        private bool ShowLookup()
        {
            // Opens a modal lookup dialog owned by this window, passing MonthBox as its target.
            // The method returns true whatever the dialog's outcome.
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598187538), new List<String>
            {
                StringTable.Get(-598187528)
            },
            MonthBox)
            {
                Owner = this
            };

            dialog.ShowDialog();

            return true;
        }

        private bool ValidateMonth()
        {
            List<QueryParameter> parameters = new List<QueryParameter>
            {
                new QueryParameter()
                {
                    Name = StringTable.Get(-598187528),
                    Value = String.Empty
                }
            };

            Int32 firstDayIndex;
            // The lookup result decides the return value unless the year check below fails.
            // firstDayIndex is only assigned inside the branch that uses it.
            Boolean isValid = dataLookup.ExecuteLookupValue(formController, StringTable.Get(-598191372), formController.GetFieldText(StringTable.Get(-598191372)), 2, ValidationMode.HasNumPositive, StringTable.Get(-598187644), parameters, StringTable.Get(-598187530), out _);

            // Default day states are laid down only while TagBox and CodeBox are both empty. Once
            // either holds text, a later validation of the month leaves the current checkbox
            // states untouched.
            if (isValid && TagBox.Text == String.Empty && CodeBox.Text == String.Empty)
            {
                // DateTime accepts only years 1 to 9999. A non-numeric or out-of-range year
                // therefore returns false before any DateTime is built.
                if (!Int32.TryParse(YearBox.Text, out Int32 year) || year < 1 || year > 9999)
                {
                    return false;
                }
                Int32.TryParse(MonthBox.Text, out Int32 month);
                DateTime day = new DateTime(year, month, 1);
                firstDayIndex = helpers.GetMondayBasedDayIndex(day);

                // Grid positions before the first day are hidden. For example, with an offset of
                // 3, boxes 0 to 2 hide, day 1 lands in box 3, and a 31-day month fills boxes 3 to
                // 33.
                for (Int32 i = 0; i < firstDayIndex; i++)
                {
                    dayChecks[i].Visibility = Visibility.Hidden;
                }

                Int32 index = firstDayIndex;

                for (Int32 dayNumber = 1; dayNumber <= DateTime.DaysInMonth(year, month); dayNumber++)
                {
                    // Weekends default to unchecked and weekdays to checked. The day variable
                    // advances in step with dayNumber, so its DayOfWeek matches each box. For a
                    // month starting on a Saturday, days 1 and 2 are unchecked and day 3 is
                    // checked.
                    if (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday)
                    {
                        dayChecks[index].IsChecked = false;
                    }
                    else
                    {
                        dayChecks[index].IsChecked = true;
                    }

                    // The caption is the two-digit day number followed by a StringTable suffix, so
                    // day 7 shows as 07 plus that suffix.
                    String caption = dayNumber.ToString().PadLeft(2, '0') + StringTable.Get(-598184861);
                    dayChecks[index].Content = caption;
                    dayChecks[index].Visibility = Visibility.Visible;

                    // In Delete mode each shown box is also disabled, matching LoadRecord's
                    // locking of the fields.
                    if (queryView.PendingAction == EditMode.Delete)
                    {
                        dayChecks[index].IsEnabled = false;
                    }

                    day = day.AddDays(1f);
                    index += 1;
                }

                // Boxes after the last day are hidden. With an offset of 3 and 31 days, index ends
                // at 34, so boxes 34 to 41 are hidden.
                for (Int32 i = index; i < dayChecks.Count; i++)
                {
                    dayChecks[i].Visibility = Visibility.Hidden;
                }
            }

            return isValid;
        }

        private bool SaveRecord()
        {
            // The same condition string, bound by the year and month parameters, is appended to
            // the query text and passed again to Update and Delete.
            String condition = StringTable.Get(-598092748);

            List<QueryParameter> parameters = new List<QueryParameter>
            {
                new QueryParameter()
                {
                    Name = StringTable.Get(-598191386),
                    Value = YearBox.Text
                },

                new QueryParameter()
                {
                    Name = StringTable.Get(-598191372),
                    Value = MonthBox.Text
                }
            };

            // The query and transaction are opened before any field is put. The path below ends in
            // either Commit or Rollback, followed by FreeQuery.
            MyQuery query = connection.AddQuery(StringTable.Get(-598092566) + condition, parameters, true);
            DbTransaction transaction = connection.BeginTransaction();

            query.ClearFieldsInfo();

            // Key columns are written only on Insert. In Modify and Delete, LoadRecord has locked
            // them and the parameters identify the row instead.
            if (formController.Mode == EditMode.Insert)
            {
                query.FieldPut(StringTable.Get(-598191386), YearBox.Text);
                query.FieldPut(StringTable.Get(-598191372), MonthBox.Text);
            }

            Int32.TryParse(YearBox.Text, out Int32 year);
            Int32.TryParse(MonthBox.Text, out Int32 month);
            DateTime day = new DateTime(year, month, 1);
            // The loop starts at the same grid offset used to draw the boxes, so dayChecks[index]
            // is the box for dayNumber.
            Int32 index = helpers.GetMondayBasedDayIndex(day);

            for (Int32 dayNumber = 1; dayNumber <= DateTime.DaysInMonth(year, month); dayNumber++)
            {
                // Each day maps to a column named by a StringTable prefix plus the two-digit day.
                // For example, day 5 uses that prefix followed by 05.
                String fieldName = StringTable.Get(-598092662) + dayNumber.ToString().PadLeft(2, '0');

                // The three checkbox states map to three stored values: null to one, true to
                // another and false to a third. InitializeDayChecks reads them back with the same
                // mapping.
                if (!dayChecks[index].IsChecked.HasValue)
                {
                    query.FieldPut(fieldName, StringTable.Get(-598156223));
                }
                else if (dayChecks[index].IsChecked == true)
                {
                    query.FieldPut(fieldName, StringTable.Get(-598200993));
                }
                else
                {
                    query.FieldPut(fieldName, StringTable.Get(-598180956));
                }

                day = day.AddDays(1f);

                index += 1;
            }

            // These four fields are written from FormController.GetFieldData rather than from box
            // text, with the extra arguments 0 and false.
            query.FieldPut(StringTable.Get(-598181750), formController.GetFieldData(StringTable.Get(-598181750)), 0, false);
            query.FieldPut(StringTable.Get(-598181736), formController.GetFieldData(StringTable.Get(-598181736)), 0, false);
            query.FieldPut(StringTable.Get(-598115358), formController.GetFieldData(StringTable.Get(-598115358)), 0, false);
            query.FieldPut(StringTable.Get(-598128244), formController.GetFieldData(StringTable.Get(-598128244)), 0, false);

            Int32 affected;

            // Mode picks the operation, and any mode other than Insert or Modify deletes.
            if (formController.Mode == EditMode.Insert)
            {
                affected = query.Insert(formController.TableName, transaction);
            }
            else if (formController.Mode == EditMode.Modify)
            {
                affected = query.Update(formController.TableName, condition, parameters, transaction);
            }
            else
            {
                affected = query.Delete(formController.TableName, condition, parameters, transaction);
            }

            // A negative count means failure and rolls back. Zero affected rows still commits and
            // counts as success in the return value.
            if (affected >= 0)
            {
                // NeedsRefresh first takes Commit's result. In the standalone Insert case it is
                // then overwritten with hasParentView, which is false there, and the new year and
                // month go into result for GetResult.
                queryView.NeedsRefresh = connection.Commit(transaction);

                if (!hasParentView && queryView.PendingAction == EditMode.Insert)
                {
                    result.Id = YearBox.Text;
                    result.SetTag(MonthBox.Text);

                    queryView.NeedsRefresh = hasParentView;
                }
                else
                {
                    // With a parent view, or in any mode other than Insert, the grid is refreshed
                    // directly.
                    queryView.RefreshGrid();
                }
            }
            else
            {
                connection.Rollback(transaction);
            }

            query.FreeQuery();

            return affected >= 0;
        }

        private bool LoadRecord()
        {
            // In Modify and Delete the year and month editors are disabled, so the key used by
            // SaveRecord's condition cannot change. Delete also disables every other field.
            if (formController.Mode == EditMode.Modify || formController.Mode == EditMode.Delete)
            {
                formController.Fields[formController.IndexOfField(StringTable.Get(-598191386))].Editor.IsEnabled = false;
                formController.Fields[formController.IndexOfField(StringTable.Get(-598191372))].Editor.IsEnabled = false;

                if (formController.Mode == EditMode.Delete)
                {
                    foreach (InputField field in formController.Fields)
                    {
                        field.Editor.IsEnabled = false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Holds the year and month stored by a standalone Insert; in every other case it keeps its
        /// initial state.
        /// </summary>
        public IdentityHolder GetResult()
        {
            return result;
        }

        private void InitializeDayChecks(QueryView view)
        {
            // The boxes are added in DayCheck01 to DayCheck42 order, so list index 0 is the first
            // grid position.
            dayChecks.Add(DayCheck01);
            dayChecks.Add(DayCheck02);
            dayChecks.Add(DayCheck03);
            dayChecks.Add(DayCheck04);
            dayChecks.Add(DayCheck05);
            dayChecks.Add(DayCheck06);
            dayChecks.Add(DayCheck07);
            dayChecks.Add(DayCheck08);
            dayChecks.Add(DayCheck09);
            dayChecks.Add(DayCheck10);
            dayChecks.Add(DayCheck11);
            dayChecks.Add(DayCheck12);
            dayChecks.Add(DayCheck13);
            dayChecks.Add(DayCheck14);
            dayChecks.Add(DayCheck15);
            dayChecks.Add(DayCheck16);
            dayChecks.Add(DayCheck17);
            dayChecks.Add(DayCheck18);
            dayChecks.Add(DayCheck19);
            dayChecks.Add(DayCheck20);
            dayChecks.Add(DayCheck21);
            dayChecks.Add(DayCheck22);
            dayChecks.Add(DayCheck23);
            dayChecks.Add(DayCheck24);
            dayChecks.Add(DayCheck25);
            dayChecks.Add(DayCheck26);
            dayChecks.Add(DayCheck27);
            dayChecks.Add(DayCheck28);
            dayChecks.Add(DayCheck29);
            dayChecks.Add(DayCheck30);
            dayChecks.Add(DayCheck31);
            dayChecks.Add(DayCheck32);
            dayChecks.Add(DayCheck33);
            dayChecks.Add(DayCheck34);
            dayChecks.Add(DayCheck35);
            dayChecks.Add(DayCheck36);
            dayChecks.Add(DayCheck37);
            dayChecks.Add(DayCheck38);
            dayChecks.Add(DayCheck39);
            dayChecks.Add(DayCheck40);
            dayChecks.Add(DayCheck41);
            dayChecks.Add(DayCheck42);

            // Outside Insert mode the grid is drawn from the stored per-day values of the selected
            // row, using the same offset and layout as ValidateMonth.
            if (view.PendingAction != EditMode.Insert)
            {
                Int32 i, dayNumber;
                String fieldName;
                Int32.TryParse(YearBox.Text, out Int32 year);
                Int32.TryParse(MonthBox.Text, out Int32 month);
                DateTime day = new DateTime(year, month, 1);
                Int32 firstDayIndex = helpers.GetMondayBasedDayIndex(day);

                for (i = 0; i < firstDayIndex; i++)
                {
                    dayChecks[i].Visibility = Visibility.Hidden;
                }

                Int32 index = firstDayIndex;
                String unsetValue = StringTable.Get(-598156223);
                String checkedValue = StringTable.Get(-598200993);

                for (dayNumber = 1; dayNumber <= DateTime.DaysInMonth(year, month); dayNumber++)
                {
                    fieldName = StringTable.Get(-598092662) + dayNumber.ToString().PadLeft(2, '0');

                    // A value equal to the unset marker gives the indeterminate state, and the
                    // checked marker gives true. Anything else gives false.
                    if (unsetValue == view.GetSelectedValue(fieldName))
                    {
                        dayChecks[index].IsChecked = null;
                    }
                    else if (checkedValue == view.GetSelectedValue(fieldName))
                    {
                        dayChecks[index].IsChecked = true;
                    }
                    else
                    {
                        dayChecks[index].IsChecked = false;
                    }

                    fieldName = dayNumber.ToString().PadLeft(2, '0') + StringTable.Get(-598184861);
                    dayChecks[index].Content = fieldName;
                    dayChecks[index].Visibility = Visibility.Visible;

                    if (view.PendingAction == EditMode.Delete)
                    {
                        dayChecks[index].IsEnabled = false;
                    }

                    day = day.AddDays(1f);
                    index += 1;
                }

                for (Int32 j = index; j < dayChecks.Count; j++)
                {
                    dayChecks[j].Visibility = Visibility.Hidden;
                }
            }
            else
            {
                // In Insert mode every box stays hidden until ValidateMonth draws the month.
                foreach (CheckBox check in dayChecks)
                {
                    check.Visibility = Visibility.Hidden;
                }
            }
        }
    }
}
