/*
 * Runs a period calculation for the connections checked in ConnectionPicker, using a server value,
 * a database number and a file path taken from three validated fields. A FormController in Execute
 * mode drives the window. The picker's close button acts as its action button and RunCalculation
 * as its save handler. The parent view's selection is recorded when the window opens, and after a
 * successful run the parent grid is refreshed only if that selection has not changed.
 */
#pragma warning disable CS1591

namespace App.Records {
    using Shared;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    
    
    /// <summary>
    /// PathSettingsWindow
    /// </summary>
    public sealed partial class PathSettingsWindow : App.Records.BaseWindow {

        private readonly QueryView queryView;
        private FormController form;
        /// <summary>
        /// Selected value of the parent view, captured in InitializeForm and compared in
        /// RunCalculation.
        /// </summary>
        private string parentSelection;

        private readonly CommonHelpers helpers = new CommonHelpers();
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private readonly DataLookup lookup = new DataLookup();
        private readonly IdentityHolder identity = new IdentityHolder();
        private readonly ReportBuilder reports = new ReportBuilder();

        public PathSettingsWindow(QueryView view) {
            InitializeComponent();
            queryView = view;
            InitializeForm(view);
        }

        private void InitializeForm(QueryView view) {
            parentSelection = view.ParentView.GetSelectedValue(StringTable.Get(-598187528));
            // Hides the picker's source box and relabels its close button. That button is the save
            // button below, so its label is the action label.
            ConnectionPicker.sourceBox.Visibility = Visibility.Hidden;
            ConnectionPicker.closeButton.Content = strings.Localize(StringTable.Get(-598049677));
            form = new FormController {
                TableName = StringTable.Get(-598128916),
                Window = this,
                OnLoad = new LoadHandler(OnFormLoad),
                Mode = EditMode.Execute,
                OnSave = new SaveHandler(RunCalculation),
                InfoPanel = null,
                SaveButton = ConnectionPicker.closeButton
            };
            // Server field, seeded from reports.SaveEntry and checked with the controller's
            // integer validator.
            form.Fields.Add(form.CreateField(StringTable.Get(-598119163), reports.SaveEntry(StringTable.Get(-598187662), null, null, null), strings.Localize(StringTable.Get(-598119163)), StringTable.Get(-598187740), 4, 0, StringTable.Get(-598203863), new ValidationHandler(form.ValidateInteger), ServerLabel, ServerTextBox, null, null));
            // Database field: seeded from the view's selected value. F1 or DatabaseLookupButton
            // opens LookupDatabase.
            form.Fields.Add(form.CreateField(StringTable.Get(-598119149), view.GetSelectedValue(StringTable.Get(-598119149)), strings.Localize(StringTable.Get(-598119149)), StringTable.Get(-598187740), 2, 0, StringTable.Get(-598187716), new ValidationHandler(ValidateDatabase), DatabaseLabel, DatabaseTextBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(LookupDatabase), trigger = DatabaseLookupButton } }, null));
            string error;
            // Path field, seeded from lookup.FetchField. The error output of the fetch is not read
            // here.
            form.Fields.Add(form.CreateField(StringTable.Get(-598128129), lookup.FetchField(StringTable.Get(-598102333), out error), strings.Localize(StringTable.Get(-598102320)), StringTable.Get(-598187740), 255, 0, StringTable.Get(-598102278), new ValidationHandler(ValidatePath), PathLabel, PathTextBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(BrowsePath), trigger = PathBrowseButton } }, null));
            form.Initialize();
        }

        private bool OnFormLoad() {
            return true;
        }

        private bool RunCalculation() {
            AttendanceReport report = new AttendanceReport();
            // The checked connection ids are joined and passed with the three field texts. The
            // run's boolean result becomes the parent view's NeedsRefresh.
            queryView.ParentView.NeedsRefresh = report.RunPeriodCalculation(this, form, reports.JoinCheckedIds(ConnectionPicker.GetItems()), ServerTextBox.Text, DatabaseTextBox.Text, PathTextBox.Text, StringTable.Get(-598183900));
            // The refresh is skipped when the parent's selection changed while this window was
            // open, even though NeedsRefresh stays set.
            if (queryView.ParentView.NeedsRefresh && parentSelection == queryView.ParentView.GetSelectedValue(StringTable.Get(-598187528))) {
                queryView.ParentView.RefreshGrid();
            }
            // Always returns false, whatever the run's result. The outcome reaches the caller only
            // through NeedsRefresh.
            return false;
        }

        private bool LookupDatabase() {
            // Modal lookup that writes one column into DatabaseTextBox and another into
            // ParameterTextBox.
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598187538), new List<DialogField> {
                new DialogField { FieldName = StringTable.Get(-598187528), Target = DatabaseTextBox },
                new DialogField { FieldName = StringTable.Get(-598187530), Target = ParameterTextBox }
            }, DialogMode.Lookup);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        private bool ValidateDatabase() {
            // The number must be between 1 and 12. Regardless of validity, values up to 6 enable
            // the path box and browse button. For example, "3" is valid and enables both, while
            // "7" is valid but disables them.
            bool valid = helpers.ParseIntOrZero(DatabaseTextBox.Text) >= 1 && helpers.ParseIntOrZero(DatabaseTextBox.Text) <= 12;
            PathTextBox.IsEnabled = helpers.ParseIntOrZero(DatabaseTextBox.Text) <= 6;
            PathBrowseButton.IsEnabled = helpers.ParseIntOrZero(DatabaseTextBox.Text) <= 6;
            if (valid) {
                List<QueryParameter> parameters = new List<QueryParameter>();
                QueryParameter parameter = new QueryParameter();
                parameter.Name = StringTable.Get(-598187528);
                parameter.Value = string.Empty;
                parameters.Add(parameter);
                string description;
                // The lookup runs only when the range check passes. Its description fills
                // ParameterTextBox.
                valid = lookup.ExecuteLookupValue(form, StringTable.Get(-598119149), form.GetFieldText(StringTable.Get(-598119149)), 2, ValidationMode.MustExist, StringTable.Get(-598187644), parameters, StringTable.Get(-598187530), out description);
                ParameterTextBox.Text = description;
            }
            return valid;
        }

        private bool BrowsePath() {
            string error;
            string folder = lookup.FetchField(StringTable.Get(-598102333), out error);
            // The fetched value is cut at its last backslash to get a starting folder, for example
            // "C:\data\file.txt" becomes "C:\data". With no backslash, the whole string is kept.
            int separator = folder.LastIndexOf('\\');
            if (separator >= 0) {
                folder = folder.Substring(0, separator);
            }
            string selected = DialogService.PromptInput(this, folder, StringTable.Get(-598083425), strings.Localize(StringTable.Get(-598083413)), true);
            // An empty answer leaves the current path in place.
            if (selected != string.Empty) {
                PathTextBox.Text = selected;
            }
            return true;
        }

        private bool ValidatePath() {
            // Valid only when TryFileExists reports that the path text names an existing file.
            return FileSystemHelper.TryFileExists(PathTextBox.Text);
        }
    }
}

#pragma warning restore CS1591
