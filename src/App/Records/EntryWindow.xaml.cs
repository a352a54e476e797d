using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace App.Records
{
    public sealed partial class EntryWindow : BaseWindow
    {
        private readonly QueryView queryView;
        private FormController form;
        private List<LookupItem> categories;
        private bool approvalLoaded;
        private readonly CommonHelpers helpers = new CommonHelpers();
        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private readonly DataLookup lookup = new DataLookup();
        private readonly ReportBuilder reports = new ReportBuilder();

        public EntryWindow(QueryView view)
        {
            InitializeComponent();
            queryView = view;
            SetupFields(queryView);
        }

        private void SetupFields(QueryView view)
        {
            DateTime now = DateTime.Now;
            string[] titles = new string[] { strings.Localize(StringTable.Get(-598084967)), strings.Localize(StringTable.Get(-598084972)), strings.Localize(StringTable.Get(-598084957)) };
            Title = view.GetTitle() + StringTable.Get(-598194988) + titles[(int)view.PendingAction];
            form = new FormController
            {
                TableName = StringTable.Get(-598142416),
                OwnerWindow = this,
                OnLoad = new LoadHandler(LoadForm),
                Mode = view.PendingAction,
                OnSave = new SaveHandler(Save),
                InfoPanel = errorPanel,
                SaveButton = saveButton
            };
            form.Fields.Add(form.CreateField(StringTable.Get(-598195073), view.PendingAction == EditMode.Add ? string.Empty : view.GetSelectedValue(StringTable.Get(-598195073)), new ValidationHandler(ValidateCode), codeLabel, codeTextBox, new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, trigger = codeLookupButton, handler = new KeyHandler(OpenCodeLookup) } }, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598195187), view.PendingAction == EditMode.Add ? now : helpers.ParseDateString(view.GetSelectedValue(StringTable.Get(-598195187))), new ValidationHandler(form.ValidateDate), dateLabel, dateTextBox, null, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598147517), view.PendingAction == EditMode.Add ? string.Empty : view.GetSelectedValue(StringTable.Get(-598147517)), new ValidationHandler(ValidateName), nameLabel, nameTextBox, new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, trigger = nameLookupButton, handler = new KeyHandler(OpenNameLookup) } }, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598161963), view.PendingAction == EditMode.Add ? string.Empty : view.GetSelectedValue(StringTable.Get(-598161963)), new ValidationHandler(ValidateAccount), accountLabel, accountTextBox, new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, trigger = accountLookupButton, handler = new KeyHandler(OpenAccountLookup) } }, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598200493), view.PendingAction == EditMode.Add ? string.Empty : view.GetSelectedValue(StringTable.Get(-598200493)), new ValidationHandler(ValidateCostCenter), costCenterLabel, costCenterTextBox, new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, trigger = costCenterLookupButton, handler = new KeyHandler(OpenCostCenterLookup) } }, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598189315), view.PendingAction == EditMode.Add ? string.Empty : view.GetSelectedValue(StringTable.Get(-598189315)), new ValidationHandler(form.ValidateClock), startHoursLabel, startHoursTextBox, null, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598189429), view.PendingAction == EditMode.Add ? string.Empty : view.GetSelectedValue(StringTable.Get(-598189429)), new ValidationHandler(ValidateEndHours), endHoursLabel, endHoursTextBox, null, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598200504), view.PendingAction == EditMode.Add ? string.Empty : view.GetSelectedValue(StringTable.Get(-598200504)), new ValidationHandler(form.ValidateDecimal), breakLabel, breakTextBox, null, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598189417), view.PendingAction == EditMode.Add ? string.Empty : view.GetSelectedValue(StringTable.Get(-598189417)), new ValidationHandler(form.ValidateAmount), rateLabel, rateTextBox, null, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598189415), view.PendingAction == EditMode.Add ? string.Empty : view.GetSelectedValue(StringTable.Get(-598189415)), new ValidationHandler(form.ValidateDecimal), overtimeLabel, overtimeTextBox, null, null));
            form.Initialize();
        }

        private bool OpenCodeLookup()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598095042), new List<DialogField>() { new DialogField() { FieldName = StringTable.Get(-598192960), Target = codeTextBox }, new DialogField() { FieldName = StringTable.Get(-598180562), Target = codeDescriptionTextBox } }, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        private bool ValidateCode()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.Name = StringTable.Get(-598192960);
            parameter.Value = string.Empty;
            parameters.Add(parameter);
            string description;
            bool isValid = lookup.ExecuteLookupValue(form, StringTable.Get(-598195073), form.GetText(StringTable.Get(-598195073)), 5, ValidationMode.None, StringTable.Get(-598204694), parameters, StringTable.Get(-598180562), out description);
            codeDescriptionTextBox.Text = description;
            if (isValid)
            {
                string costCenter = costCenterTextBox.Text;
                Shared.MyQuery codeQuery = reports.CreateByCodeQuery(codeTextBox.Text, null);
                if (codeQuery.Status)
                {
                    if (codeQuery.FieldGet(StringTable.Get(-598179615)) == StringTable.Get(-598180484))
                    {
                        if (costCenter == string.Empty)
                        {
                            costCenterTextBox.Text = codeQuery.FieldGet(StringTable.Get(-598201656));
                            costCenterDescriptionTextBox.Text = codeQuery.FieldGet(StringTable.Get(-598181636));
                        }
                        if (overtimeTextBox.Text == string.Empty)
                        {
                            overtimeTextBox.Text = helpers.FormatFixed(codeQuery.FieldGetDouble(StringTable.Get(-598192743)), 0);
                        }
                        if (rateTextBox.Text == string.Empty)
                        {
                            Shared.MyQuery accountQuery = reports.BuildSingleQuery(codeQuery.FieldGet(StringTable.Get(-598118399)), null);
                            if (accountQuery.Status)
                            {
                                accountTextBox.Text = codeQuery.FieldGet(StringTable.Get(-598118399));
                                accountDescriptionTextBox.Text = accountQuery.FieldGet(StringTable.Get(-598200461));
                                rateTextBox.Text = helpers.FormatFixed(accountQuery.FieldGetDouble(StringTable.Get(-598142430)), 0);
                            }
                            accountQuery.FreeQuery();
                        }
                    }
                    if (!approvalLoaded)
                    {
                        approvedCheckBox.IsChecked = codeQuery.FieldGet(StringTable.Get(-598131612)) == StringTable.Get(-598180542);
                        approvalLoaded = true;
                    }
                }
                else
                {
                    errorPanel.statusLabel.Text = strings.Localize(StringTable.Get(-598099447));
                    isValid = false;
                }
                codeQuery.FreeQuery();
            }
            return isValid;
        }

        private bool OpenNameLookup()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598093459), new List<DialogField>() { new DialogField() { FieldName = StringTable.Get(-598141427), Target = nameTextBox }, new DialogField() { FieldName = StringTable.Get(-598192977), Target = nameDescriptionTextBox } }, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        private bool ValidateName()
        {
            Shared.MyQuery query = reports.CreateLookupQuery(nameTextBox.Text, null);
            bool isValid = query.Status;
            if (isValid)
            {
                nameDescriptionTextBox.Text = query.FieldGet(StringTable.Get(-598192977));
                if (startHoursTextBox.Text == string.Empty)
                {
                    startHoursTextBox.Text = query.FieldGet(StringTable.Get(-598142456));
                }
                if (endHoursTextBox.Text == string.Empty)
                {
                    endHoursTextBox.Text = query.FieldGet(StringTable.Get(-598142458));
                }
            }
            query.FreeQuery();
            return isValid;
        }

        private bool OpenAccountLookup()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598099427), new List<DialogField>() { new DialogField() { FieldName = StringTable.Get(-598139511), Target = accountTextBox }, new DialogField() { FieldName = StringTable.Get(-598200461), Target = accountDescriptionTextBox }, new DialogField() { FieldName = StringTable.Get(-598142430), Target = rateTextBox } }, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        private bool ValidateAccount()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.Name = StringTable.Get(-598139511);
            parameter.Value = string.Empty;
            parameters.Add(parameter);
            string description;
            bool isValid = lookup.ExecuteLookupValue(form, StringTable.Get(-598161963), form.GetText(StringTable.Get(-598161963)), 2, ValidationMode.None, StringTable.Get(-598094786), parameters, StringTable.Get(-598200461), out description);
            accountDescriptionTextBox.Text = description;
            return isValid;
        }

        private bool OpenCostCenterLookup()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598095164), new List<DialogField>() { new DialogField() { FieldName = StringTable.Get(-598193821), Target = costCenterTextBox }, new DialogField() { FieldName = StringTable.Get(-598181636), Target = costCenterDescriptionTextBox } }, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        private bool ValidateCostCenter()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.Name = StringTable.Get(-598193821);
            parameter.Value = string.Empty;
            parameters.Add(parameter);
            string description;
            bool isValid = lookup.ExecuteLookupValue(form, StringTable.Get(-598200493), form.GetText(StringTable.Get(-598200493)), 2, ValidationMode.None, StringTable.Get(-598193834), parameters, StringTable.Get(-598181636), out description);
            costCenterDescriptionTextBox.Text = description;
            return isValid;
        }

        private bool ValidateEndHours()
        {
            bool isValid = form.ValidateClock();
            if (isValid && breakTextBox.Text.Trim() == string.Empty)
            {
                double start = helpers.ParseClockToHours(startHoursTextBox.Text);
                double end = helpers.ParseClockToHours(endHoursTextBox.Text);
                string breakMinutes;
                string hours;
                string codeBreak = reports.ReadQueryValue(StringTable.Get(-598204694), StringTable.Get(-598192960), codeTextBox.Text, StringTable.Get(-598131238), null);
                if (helpers.ParseIntOrZero(codeBreak) > 0)
                {
                    breakMinutes = codeBreak;
                }
                else
                {
                    string defaultBreak = reports.LookupValue(StringTable.Get(-598089332), null);
                    if (helpers.ParseIntOrZero(defaultBreak) > 0)
                    {
                        breakMinutes = defaultBreak;
                    }
                    else
                    {
                        breakMinutes = StringTable.Get(-598183900);
                    }
                }
                double breakLength = helpers.ParseDoubleInvariant(breakMinutes) / 60d;
                if (start > end)
                {
                    hours = helpers.FormatFixed(end + 24d - start - breakLength, 2);
                }
                else
                {
                    hours = helpers.FormatFixed(end - start - breakLength, 2);
                }
                breakTextBox.Text = hours;
            }
            return isValid;
        }

        private bool Save()
        {
            string condition = StringTable.Get(-598099433);
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter codeParameter = new QueryParameter();
            codeParameter.Name = StringTable.Get(-598195073);
            codeParameter.Value = codeTextBox.Text;
            parameters.Add(codeParameter);
            QueryParameter dateParameter = new QueryParameter();
            dateParameter.Name = StringTable.Get(-598195187);
            dateParameter.Value = helpers.FormatDateSlashed(form.GetDate(StringTable.Get(-598195187)));
            parameters.Add(dateParameter);
            QueryParameter nameParameter = new QueryParameter();
            nameParameter.Name = StringTable.Get(-598147517);
            nameParameter.Value = nameTextBox.Text;
            parameters.Add(nameParameter);
            QueryParameter categoryParameter = new QueryParameter();
            categoryParameter.Name = StringTable.Get(-598191675);
            categoryParameter.Value = (string)categoryComboBox.SelectedValue;
            parameters.Add(categoryParameter);
            Shared.MyQuery query = connection.AddQuery(StringTable.Get(-598099231) + condition, parameters, true);
            DbTransaction transaction = connection.BeginTransaction();
            query.ClearFieldsInfo();
            if (form.Mode == EditMode.Add)
            {
                query.FieldPut(StringTable.Get(-598195073), codeTextBox.Text);
                query.FieldPut(StringTable.Get(-598195187), helpers.FormatDateSlashed(form.GetDate(StringTable.Get(-598195187))));
                query.FieldPut(StringTable.Get(-598147517), nameTextBox.Text);
                query.FieldPut(StringTable.Get(-598191675), (string)categoryComboBox.SelectedValue);
            }
            query.FieldPut(StringTable.Get(-598189315), startHoursTextBox.Text, true);
            query.FieldPut(StringTable.Get(-598189429), endHoursTextBox.Text, true);
            query.FieldPut(StringTable.Get(-598148110), string.Empty, true);
            query.FieldPut(StringTable.Get(-598189417), form.GetValue(StringTable.Get(-598189417)), 0, false);
            query.FieldPut(StringTable.Get(-598189415), form.GetValue(StringTable.Get(-598189415)), 0, false);
            query.FieldPut(StringTable.Get(-598174122), helpers.CheckBoxToFlag(approvedCheckBox));
            query.FieldPut(StringTable.Get(-598161963), accountTextBox.Text, true);
            query.FieldPut(StringTable.Get(-598200504), form.GetValue(StringTable.Get(-598200504)), 2, false);
            query.FieldPut(StringTable.Get(-598200493), costCenterTextBox.Text, true);
            int result;
            if (form.Mode == EditMode.Add)
            {
                result = query.Insert(form.TableName, transaction);
            }
            else if (form.Mode == EditMode.Edit)
            {
                result = query.Update(form.TableName, condition, parameters, transaction);
            }
            else
            {
                result = query.Delete(form.TableName, condition, parameters, transaction);
            }
            if (result >= 0)
            {
                queryView.ParentView.NeedsRefresh = connection.Commit(transaction);
                queryView.ParentView.RefreshGrid();
            }
            else
            {
                connection.Rollback(transaction);
            }
            query.FreeQuery();
            return result >= 0;
        }

        private bool LoadForm()
        {
            categories = reports.BuildChoiceOptions(false);
            categoryComboBox.ItemsSource = categories;
            if (queryView.PendingAction != EditMode.Add)
            {
                codeDescriptionTextBox.Text = reports.ReadQueryValue(StringTable.Get(-598204694), StringTable.Get(-598192960), codeTextBox.Text, StringTable.Get(-598180562), null);
                nameDescriptionTextBox.Text = reports.ReadQueryValue(StringTable.Get(-598093502), StringTable.Get(-598141427), nameTextBox.Text, StringTable.Get(-598192977), null);
                accountDescriptionTextBox.Text = reports.ReadQueryValue(StringTable.Get(-598094786), StringTable.Get(-598139511), accountTextBox.Text, StringTable.Get(-598200461), null);
                costCenterDescriptionTextBox.Text = reports.ReadQueryValue(StringTable.Get(-598193834), StringTable.Get(-598193821), costCenterTextBox.Text, StringTable.Get(-598181636), null);
                categoryComboBox.SelectedIndex = helpers.FindItemIndex(queryView.GetSelectedValue(StringTable.Get(-598191675)), categories, MatchMode.Exact);
                codeTextBox.IsEnabled = false;
                dateTextBox.IsEnabled = false;
                nameTextBox.IsEnabled = false;
                startHoursTextBox.IsEnabled = false;
                endHoursTextBox.IsEnabled = false;
                breakTextBox.IsEnabled = false;
                codeLookupButton.IsEnabled = false;
                nameLookupButton.IsEnabled = false;
                categoryComboBox.IsEnabled = false;
                approvedCheckBox.IsChecked = queryView.GetSelectedValue(StringTable.Get(-598174122)) == StringTable.Get(-598180542);
                if (queryView.PendingAction == EditMode.Delete)
                {
                    accountTextBox.IsEnabled = false;
                    accountLookupButton.IsEnabled = false;
                    costCenterTextBox.IsEnabled = false;
                    costCenterLookupButton.IsEnabled = false;
                    rateTextBox.IsEnabled = false;
                    overtimeTextBox.IsEnabled = false;
                    approvedCheckBox.IsEnabled = false;
                }
            }
            else
            {
                categoryComboBox.SelectedIndex = helpers.FindItemIndex(StringTable.Get(-598183900), categories, MatchMode.Exact);
            }
            return true;
        }
    }
}
