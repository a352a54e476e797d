/*
 * Collects a year, month, start and end dates, an output folder, a category and a period for the
 * items checked in the command bar, then runs an attendance calculation over them. The constructor
 * records the parent view's selected month and builds a FormController in add mode. Its load
 * callback fills the two combo boxes, and its save callback, tied to the close button, runs the
 * calculation. Validating the month fetches a companion value into outputPathBox, fills empty date
 * boxes from the chosen year and month, and enables the folder controls only for the first half of
 * the year. After a run, the source grid is refreshed only if the parent still shows the month
 * captured at opening.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;
namespace App.Records
{
    public sealed partial class ExportWindow4 : BaseWindow
    {
        private readonly CommonHelpers helpers = new CommonHelpers();

        private readonly QueryView sourceView;

        private FormController form;

        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));

        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

        private readonly DataLookup lookup = new DataLookup();

        private readonly IdentityHolder identity = new IdentityHolder();

        private readonly ReportBuilder reports = new ReportBuilder();

        private List<LookupItem> categories;

        private List<LookupItem> periods;

        /// <summary>
        /// Parent view's selected month when the window opened; RunCalculation compares it with the
        /// current selection to decide whether to refresh the source grid.
        /// </summary>
        private string initialMonth;

        public ExportWindow4(QueryView view)
        {
            InitializeComponent();
            sourceView = view;
            // Read before SetupForm, so it reflects the selection at opening time rather than
            // anything changed while the window is open.
            initialMonth = view.ParentView.GetSelectedValue(StringTable.Get(-598187528));
            SetupForm(view);
        }

        private void SetupForm(QueryView view)
        {
            commandBar.sourceBox.Visibility = Visibility.Hidden;

            // The close button is also the form's CommitButton below, so pressing it runs the save
            // callback.
            commandBar.closeButton.Content = strings.Localize(StringTable.Get(-598102503));

            // OnLoad and OnSave send the form's load and commit steps to LoadOptions and
            // RunCalculation.
            form = new FormController
            {
                TableName = StringTable.Get(-598118310),
                OwnerWindow = this,
                OnLoad = new LoadHandler(LoadOptions),
                Mode = EditMode.ADD,
                OnSave = new SaveHandler(RunCalculation),
                InfoPanel = null,
                CommitButton = commandBar.closeButton
            };

            // The year field's starting value is what SaveEntry returns for its key when no value
            // is passed; ValidateDigits checks it.
            form.Fields.Add(form.CreateField(StringTable.Get(-598192216), reports.SaveEntry(StringTable.Get(-598187662), null, null, null), strings.Localize(StringTable.Get(-598192216)), StringTable.Get(-598187740), 4, 0, StringTable.Get(-598203863), new ValidationHandler(form.ValidateDigits), yearLabel, yearBox, null, null));

            // The month is seeded from the selected row of the view passed in and checked by
            // ValidateMonth; F1 or fieldPickerButton calls PickMonth.
            form.Fields.Add(form.CreateField(StringTable.Get(-598193138), view.GetSelectedValue(StringTable.Get(-598193138)), strings.Localize(StringTable.Get(-598193138)), StringTable.Get(-598187740), 2, 0, StringTable.Get(-598187716), new ValidationHandler(ValidateMonth), yearLabel, monthBox, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = Key.F1,
                    handler = new KeyHandler(PickMonth),
                    trigger = fieldPickerButton
                }
            }, null));

            // Both date fields use form.ValidateDate and open form.PickDate on F1, with no button
            // as trigger.
            form.Fields.Add(form.CreateField(StringTable.Get(-598102487), string.Empty, strings.Localize(StringTable.Get(-598102493)), StringTable.Get(-598181677), 10, 0, StringTable.Get(-598181653), new ValidationHandler(form.ValidateDate), startLabel, startDateBox, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = Key.F1,
                    handler = new KeyHandler(form.PickDate),
                    trigger = null
                }
            }, null));

            form.Fields.Add(form.CreateField(StringTable.Get(-598102328), string.Empty, strings.Localize(StringTable.Get(-598102493)), StringTable.Get(-598181677), 10, 0, StringTable.Get(-598181653), new ValidationHandler(form.ValidateDate), startLabel, endDateBox, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = Key.F1,
                    handler = new KeyHandler(form.PickDate),
                    trigger = null
                }
            }, null));

            // The folder starts from the value FetchField returns; ValidateFolder accepts it, and
            // F1 or browseButton calls BrowseFolder.
            form.Fields.Add(form.CreateField(StringTable.Get(-598128129), lookup.FetchField(StringTable.Get(-598102333), out _), strings.Localize(StringTable.Get(-598102320)), StringTable.Get(-598187740), 255, 0, StringTable.Get(-598102278), new ValidationHandler(ValidateFolder), folderLabel, folderBox, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = Key.F1,
                    handler = new KeyHandler(BrowseFolder),
                    trigger = browseButton
                }
            }, null));

            form.Initialize();
        }

        /// <summary>
        /// Rebuilds both option lists on each load. The category defaults to its first entry, and
        /// the period index comes from exactly matching SaveEntry's result for the key that
        /// OnPeriodChanged writes under.
        /// </summary>
        private bool LoadOptions()
        {
            categories = reports.BuildChoiceOptions(false);
            periods = reports.BuildThreeOptions();
            categoryCombo.ItemsSource = categories;
            categoryCombo.SelectedIndex = 0;
            periodCombo.ItemsSource = periods;
            periodCombo.SelectedIndex = helpers.FindItemIndex(reports.SaveEntry(StringTable.Get(-598102282), null, null, null), periods, MatchMode.Exact);
            return true;
        }

        /// <summary>
        /// Returns false, failing the commit, when no item is checked in the command bar; otherwise
        /// returns RunMonthlyCalculation's result.
        /// </summary>
        private bool RunCalculation()
        {
            var flag = true;
            var text = (string)periodCombo.SelectedValue;
            var report = new AttendanceReport();
            // Checked item IDs joined into one string; an empty string means nothing was checked.
            var text2 = reports.JoinCheckedIds(commandBar.GetItems());
            if (text2 != string.Empty)
            {
                // For this period choice RunPeriodCalculation is called first, receiving the form,
                // folderBox's text and the category value.
                if (text == StringTable.Get(-598183900))
                {
                    report.RunPeriodCalculation(this, form, text2, form.GetValue(StringTable.Get(-598192216)), form.GetValue(StringTable.Get(-598193138)), folderBox.Text, (string)categoryCombo.SelectedValue);
                }
                // Start and end dates are read as text from the form and parsed; the selected
                // period item itself and the category value are passed through.
                flag = report.RunMonthlyCalculation(this, text2, form.GetValue(StringTable.Get(-598192216)), form.GetValue(StringTable.Get(-598193138)), helpers.ParseDateString(form.GetValue(StringTable.Get(-598102487))), helpers.ParseDateString(form.GetValue(StringTable.Get(-598102328))), (LookupItem)periodCombo.SelectedItem, (string)categoryCombo.SelectedValue);
                // Refreshes only if the parent still shows the month captured in the constructor;
                // if the user moved to another month the grid is left alone.
                if (initialMonth == sourceView.ParentView.GetSelectedValue(StringTable.Get(-598187528)))
                {
                    sourceView.NeedsRefresh = true;
                    sourceView.RefreshGrid();
                }
            }
            else
            {
                DialogService.ShowMessage(this, strings.Localize(StringTable.Get(-598162429)), strings.Localize(StringTable.Get(-598193352)), MessageIcon.Error);
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Year/month lookup that fills monthBox with the chosen month and outputPathBox with a
        /// second field of the same row.
        /// </summary>
        private bool PickMonth()
        {
            var dialog = new LookupDialog(StringTable.Get(-598187538), new List<DialogField>
            {
                new DialogField
                {
                    FieldName = StringTable.Get(-598187528),
                    TargetBox = monthBox
                },
                new DialogField
                {
                    FieldName = StringTable.Get(-598187530),
                    TargetBox = outputPathBox
                }
            }, DialogMode.Year2M);

            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Checks the month in two steps. The text must parse to 1–12, so 0 or 13 fails at once.
        /// After that, the lookup must accept it and supply the value shown in outputPathBox.
        /// </summary>
        private bool ValidateMonth()
        {
            var flag = helpers.ParseIntOrZero(monthBox.Text) >= 1 && !(helpers.ParseIntOrZero(monthBox.Text) > 12);
            if (flag)
            {
                var list = new List<QueryParameter>();
                var list2 = list;
                var parameter = new QueryParameter();
                parameter.Name = StringTable.Get(-598187528);
                parameter.Value = string.Empty;
                list2.Add(parameter);
                var data = list;
                string monthCount;
                // The month's form text and a single empty-valued parameter drive the lookup; on
                // success monthCount receives the returned field.
                flag = lookup.ExecuteLookupValue(form, StringTable.Get(-598193138), form.GetText(StringTable.Get(-598193138)), 2, ValidationMode.Acc_Not_Eq, StringTable.Get(-598187644), data, StringTable.Get(-598187530), out monthCount);
                if (flag)
                {
                    outputPathBox.Text = monthCount;
                    // Date built from the year and month text with fixed separators; it feeds the
                    // start date and DaysInMonth below.
                    var dateTime = helpers.ParseDateString(yearBox.Text + StringTable.Get(-598184861) + monthBox.Text + StringTable.Get(-598102375));
                    // Only empty or invalid dates are replaced, so dates the user already typed
                    // survive re-validation.
                    if (!helpers.IsValidDateString(startDateBox.Text))
                    {
                        startDateBox.Text = helpers.FormatDate(dateTime);
                    }
                    if (!helpers.IsValidDateString(endDateBox.Text))
                    {
                        // The end date is the last day of the chosen month, padded to two digits.
                        // Month 4 gives 30, and February gives 28 or 29 depending on the year.
                        endDateBox.Text = yearBox.Text + StringTable.Get(-598184861) + monthBox.Text + StringTable.Get(-598184861) + helpers.PadNumber(DateTime.DaysInMonth(dateTime.Year, dateTime.Month), 2);
                    }
                    // The folder can be edited only for months 1 through 6; for months 7–12 both
                    // folder controls are disabled.
                    folderBox.IsEnabled = dateTime.Month <= 6;
                    browseButton.IsEnabled = dateTime.Month <= 6;
                }
                else
                {
                    outputPathBox.Text = string.Empty;
                }
            }
            else
            {
                outputPathBox.Text = string.Empty;
                // flag is false here, so both folder controls are disabled.
                folderBox.IsEnabled = flag;
                browseButton.IsEnabled = flag;
            }
            return flag;
        }

        /// <summary>
        /// Opens an input prompt starting at the directory part of the stored path; a non-empty
        /// answer replaces folderBox's text, and an empty one leaves it unchanged.
        /// </summary>
        private bool BrowseFolder()
        {
            var text = lookup.FetchField(StringTable.Get(-598102333), out _);
            // Cutting at the last backslash drops the final segment, so dir\file becomes dir; text
            // with no backslash is kept whole.
            var num = text.LastIndexOf('\\');
            if (num >= 0)
            {
                text = text.Substring(0, num);
            }
            var before = DialogService.PromptInput(this, text, StringTable.Get(-598083425), strings.Localize(StringTable.Get(-598083413)), true);
            if (before != string.Empty)
            {
                folderBox.Text = before;
            }
            return true;
        }

        private bool ValidateFolder()
        {
            // An empty folder is accepted; otherwise TryFileExists must report the path as
            // existing.
            return FileSystemHelper.TryFileExists(folderBox.Text) || folderBox.Text == string.Empty;
        }

        /// <summary>
        /// Passes the new period under the same key that LoadOptions matches when it picks the
        /// default period.
        /// </summary>
        private void OnPeriodChanged(object sender, SelectionChangedEventArgs e)
        {
            reports.SaveEntry(StringTable.Get(-598102282), StringTable.Get(-598195472), (string)periodCombo.SelectedValue, null);
        }
    }
}
