/*
 * Edits one row of a table identified by six key columns, in add, edit or delete mode taken from
 * the calling grid view. Setup captures the parent row's keys. For edit and delete it also fetches
 * the selected row, then registers seven fields with a FormController, three of which have F1
 * lookup dialogs. LoadRecord is the controller's load handler: it fills the category list and
 * locks the key inputs. SaveRecord is its save handler: it writes inside a transaction and
 * refreshes the view only if the parent selection still matches the captured keys.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Shared;

namespace App.Records
{
    public sealed partial class RecordEditWindow22 : BaseWindow
    {
        /// <summary>
        /// Built in SetupFields. Its Mode drives the branches in LoadRecord and SaveRecord, and its
        /// field list holds the values the validators read.
        /// </summary>
        private FormController form;
        private readonly QueryView view;
        /// <summary>
        /// Holds the selected row only during SetupFields, where it is freed after the fields take
        /// their initial values. It stays unassigned in add mode.
        /// </summary>
        private MyQuery query;
        private List<LookupItem> categories;
        /// <summary>
        /// These four hold the parent view's selected keys as they were when the window opened.
        /// SaveRecord compares them with the parent's selection after a commit to decide whether to
        /// refresh the grid. In add mode some may be empty strings.
        /// </summary>
        private string keyOne;
        private string keyTwo;
        private string keyThree;
        private string categoryKey;
        /// <summary>
        /// Shared connection from the common value store; SaveRecord opens its query and
        /// transaction on it.
        /// </summary>
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private readonly CommonHelpers helpers = new CommonHelpers();
        private readonly ReportBuilder reports = new ReportBuilder();
        private readonly DataLookup lookup = new DataLookup();

        /// <summary>
        /// Setup runs immediately, so the view's PendingAction and selection must already be set
        /// when the window is created.
        /// </summary>
        public RecordEditWindow22(QueryView queryView)
        {
            InitializeComponent();
            view = queryView;
            SetupFields(view);
        }

        private void SetupFields(QueryView source)
        {
            // The three localized labels are indexed by the mode's integer value on the next line,
            // so PendingAction must convert to 0, 1 or 2.
            string[] modes = new string[] { strings.Localize(StringTable.Get(-598084967)), strings.Localize(StringTable.Get(-598084972)), strings.Localize(StringTable.Get(-598084957)) };
            Title = source.GetTitle() + StringTable.Get(-598194988) + modes[(int)source.PendingAction];
            // Edit and delete read all six key columns of the selected row and fetch that row
            // through the report builder. The four captured keys then come from the fetched row
            // rather than from the grid.
            if (source.PendingAction != EditMode.Add)
            {
                query = reports.BuildSixFieldQuery(source.GetSelectedValue(StringTable.Get(-598200387)), source.GetSelectedValue(StringTable.Get(-598200757)), source.GetSelectedValue(StringTable.Get(-598200743)), source.GetSelectedValue(StringTable.Get(-598139289)), source.GetSelectedValue(StringTable.Get(-598200745)), source.GetSelectedValue(StringTable.Get(-598139275)));
                keyOne = query.FieldGet(StringTable.Get(-598200387));
                keyTwo = query.FieldGet(StringTable.Get(-598200757));
                keyThree = query.FieldGet(StringTable.Get(-598200743));
                categoryKey = query.FieldGet(StringTable.Get(-598200745));
            }
            else if (source.ParentView.FindColumnIndex(StringTable.Get(-598192960)) >= 0)
            {
                // Add mode with a parent that has the single key column: only keyOne can be
                // inherited, so the other three are cleared, and SaveRecord's refresh check
                // compares only keyOne.
                keyOne = source.ParentView.GetSelectedValue(StringTable.Get(-598192960));
                keyTwo = string.Empty;
                keyThree = string.Empty;
                categoryKey = string.Empty;
            }
            else
            {
                // Otherwise the parent supplies four columns, and all four keys are copied from
                // its selection for the later refresh check.
                keyOne = source.ParentView.GetSelectedValue(StringTable.Get(-598192244));
                keyTwo = source.ParentView.GetSelectedValue(StringTable.Get(-598192216));
                keyThree = source.ParentView.GetSelectedValue(StringTable.Get(-598193138));
                categoryKey = source.ParentView.GetSelectedValue(StringTable.Get(-598192218));
            }
            // LoadRecord and SaveRecord are wired here as callbacks; ErrorPanel receives messages
            // and ConfirmButton is the submit control.
            form = new FormController
            {
                TableName = StringTable.Get(-598082685),
                Window = this,
                OnLoad = new LoadHandler(LoadRecord),
                Mode = source.PendingAction,
                OnSave = new SaveHandler(SaveRecord),
                MessagePanel = ErrorPanel,
                SubmitButton = ConfirmButton
            };
            bool adding = source.PendingAction == EditMode.Add;
            // Each field gets its column name and an initial value: empty or zero when adding, the
            // fetched row otherwise. It also gets a validator, its label and input, and optional
            // F1 bindings that run the same lookup as the button named in trigger.
            form.Fields.Add(form.CreateField(StringTable.Get(-598200387), adding ? string.Empty : query.FieldGet(StringTable.Get(-598200387)), new ValidationHandler(ValidateKeyOne), LabelKeyOne, KeyOneBox,
                new List<ShortcutBinding2> { new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(SelectKeyOne), trigger = KeyOneLookupButton } }, null));
            // KeyTwo uses the controller's required-value check instead of a lookup, and its
            // add-mode default comes from the report builder rather than an empty string.
            form.Fields.Add(form.CreateField(StringTable.Get(-598200757), adding ? reports.SaveEntry(StringTable.Get(-598187662), null, null, null) : query.FieldGet(StringTable.Get(-598200757)), new ValidationHandler(form.ValidateRequired), LabelKeyTwo, KeyTwoBox, null, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598200743), adding ? string.Empty : query.FieldGet(StringTable.Get(-598200743)), new ValidationHandler(ValidateKeyThree), LabelKeyThree, KeyThreeBox,
                new List<ShortcutBinding2> { new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(SelectKeyThree), trigger = KeyThreeLookupButton } }, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598139289), adding ? string.Empty : query.FieldGet(StringTable.Get(-598139289)), new ValidationHandler(ValidateDay), LabelDay, DayBox, null, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598139275), adding ? string.Empty : query.FieldGet(StringTable.Get(-598139275)), new ValidationHandler(ValidateCode), LabelCode, CodeBox,
                new List<ShortcutBinding2> { new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(SelectCode), trigger = CodeLookupButton } }, null));
            // Rate and total are numeric, read with FieldGetDouble, default to 0 when adding, and
            // use the optional-value check.
            form.Fields.Add(form.CreateField(StringTable.Get(-598200791), adding ? 0d : query.FieldGetDouble(StringTable.Get(-598200791)), new ValidationHandler(form.ValidateOptional), LabelRate, RateBox, null, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598200781), adding ? 0d : query.FieldGetDouble(StringTable.Get(-598200781)), new ValidationHandler(form.ValidateOptional), LabelTotal, TotalBox, null, null));
            // Initialize runs after every field is added, so the controller works on the full
            // list.
            form.Initialize();
            // query is only assigned outside add mode, so freeing it is limited to that case;
            // nothing reads it after this point.
            if (!adding)
            {
                query.FreeQuery();
            }
        }

        /// <summary>
        /// Opens a modal lookup owned by this window, whose two DialogField entries route the
        /// chosen row's columns into the key box and its name label. Returns true whether or not a
        /// row was picked.
        /// </summary>
        private bool SelectKeyOne()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598095042), new List<DialogField>
            {
                new DialogField { FieldName = StringTable.Get(-598192960), Target = KeyOneBox },
                new DialogField { FieldName = StringTable.Get(-598180562), Target = KeyOneName }
            }, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Checks the typed key against the lookup table in Existing mode. The looked-up name goes
        /// into the label even when the check fails, so a stale name is replaced. The parameter
        /// list supplies the lookup column with an empty placeholder value.
        /// </summary>
        private bool ValidateKeyOne()
        {
            List<QueryParameter> parameters = new List<QueryParameter>
            {
                new QueryParameter { Name = StringTable.Get(-598192960), Value = string.Empty }
            };
            string name;
            bool valid = lookup.ExecuteLookupValue(form, StringTable.Get(-598200387), form.GetValue(StringTable.Get(-598200387)), 5, ValidationMode.Existing, StringTable.Get(-598204694), parameters, StringTable.Get(-598180562), out name);
            KeyOneName.Text = name;
            return valid;
        }

        /// <summary>
        /// Same pattern as SelectKeyOne, filling the third key box and its name label.
        /// </summary>
        private bool SelectKeyThree()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598187538), new List<DialogField>
            {
                new DialogField { FieldName = StringTable.Get(-598187528), Target = KeyThreeBox },
                new DialogField { FieldName = StringTable.Get(-598187530), Target = KeyThreeName }
            }, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Same check as ValidateKeyOne against a different table and length argument, filling the
        /// third key's name label.
        /// </summary>
        private bool ValidateKeyThree()
        {
            List<QueryParameter> parameters = new List<QueryParameter>
            {
                new QueryParameter { Name = StringTable.Get(-598187528), Value = string.Empty }
            };
            string name;
            bool valid = lookup.ExecuteLookupValue(form, StringTable.Get(-598200743), form.GetValue(StringTable.Get(-598200743)), 2, ValidationMode.Existing, StringTable.Get(-598187644), parameters, StringTable.Get(-598187530), out name);
            KeyThreeName.Text = name;
            return valid;
        }

        /// <summary>
        /// Treats the second key box as a year and the third as a month, then requires the day to
        /// lie between 1 and the month's length. For year 2023 and month 2, DaysInMonth gives 28,
        /// so a day of 29 fails and a day of 9 passes.
        /// </summary>
        private bool ValidateDay()
        {
            int year = helpers.ParseIntOrZero(KeyTwoBox.Text);
            int month = helpers.ParseIntOrZero(KeyThreeBox.Text);
            // The range check must come first, because the DateTime constructor throws for a year
            // outside 1–9999 or a month outside 1–12.
            if (year < 1 || year > 9999 || month < 1 || month > 12)
            {
                ErrorPanel.statusLabel.Text = strings.Localize(StringTable.Get(-598055527));
                return false;
            }
            DateTime period = new DateTime(year, month, 1);
            // The day text is rewritten through the helper before parsing, so the box keeps the
            // rewritten text even if validation then fails.
            DayBox.Text = helpers.PadLeftZeros(DayBox.Text, 2);
            int day = helpers.ParseIntOrZero(DayBox.Text);
            // day > 0 rejects a day parsed as zero or negative.
            bool valid = DateTime.DaysInMonth(period.Year, period.Month) >= day && day > 0;
            if (!valid)
            {
                ErrorPanel.statusLabel.Text = strings.Localize(StringTable.Get(-598055527));
            }
            return valid;
        }

        private bool SelectCode()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598055658), new List<DialogField>
            {
                new DialogField { FieldName = StringTable.Get(-598055567), Target = CodeBox },
                new DialogField { FieldName = StringTable.Get(-598200805), Target = CodeName }
            }, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Runs two lookups on the same code. The first validates it and fills its name label; the
        /// second reads another column of the same row into total and runs only if the first
        /// succeeded.
        /// </summary>
        private bool ValidateCode()
        {
            List<QueryParameter> parameters = new List<QueryParameter>
            {
                new QueryParameter { Name = StringTable.Get(-598055567), Value = string.Empty }
            };
            string name;
            bool valid = lookup.ExecuteLookupValue(form, StringTable.Get(-598139275), form.GetValue(StringTable.Get(-598139275)), 3, ValidationMode.Existing, StringTable.Get(-598055665), parameters, StringTable.Get(-598200805), out name);
            CodeName.Text = name;
            if (valid)
            {
                string total;
                valid = lookup.ExecuteLookupValue(form, StringTable.Get(-598139275), form.GetValue(StringTable.Get(-598139275)), 3, ValidationMode.Existing, StringTable.Get(-598055665), parameters, StringTable.Get(-598055656), out total);
                // Only an empty total box is filled, so a value typed by the user or loaded from
                // the record is kept.
                if (valid && TotalBox.Text == string.Empty)
                {
                    TotalBox.Text = total;
                }
            }
            return valid;
        }

        /// <summary>
        /// Writes the form to the table in one transaction. All six key inputs form the condition
        /// parameters for the update or delete, so they must match the stored row; LoadRecord locks
        /// them outside add mode for this reason.
        /// </summary>
        private bool SaveRecord()
        {
            string condition = StringTable.Get(-598055509);
            List<QueryParameter> keys = new List<QueryParameter>
            {
                new QueryParameter { Name = StringTable.Get(-598200387), Value = KeyOneBox.Text },
                new QueryParameter { Name = StringTable.Get(-598200757), Value = KeyTwoBox.Text },
                new QueryParameter { Name = StringTable.Get(-598200743), Value = KeyThreeBox.Text },
                new QueryParameter { Name = StringTable.Get(-598139289), Value = DayBox.Text },
                new QueryParameter { Name = StringTable.Get(-598200745), Value = (string)CategoryCombo.SelectedValue },
                new QueryParameter { Name = StringTable.Get(-598139275), Value = CodeBox.Text }
            };
            MyQuery record = connection.AddQuery(StringTable.Get(-598055911) + condition, keys, true);
            DbTransaction transaction = connection.BeginTransaction();
            // Field info is cleared before any FieldPut so only the columns set below are written.
            // Key columns are put only when adding, because edit and delete locate the row through
            // the condition.
            record.ClearFieldsInfo();
            if (form.Mode == EditMode.Add)
            {
                record.FieldPut(StringTable.Get(-598200387), KeyOneBox.Text);
                record.FieldPut(StringTable.Get(-598200757), KeyTwoBox.Text);
                record.FieldPut(StringTable.Get(-598200743), KeyThreeBox.Text);
                record.FieldPut(StringTable.Get(-598139289), DayBox.Text);
                record.FieldPut(StringTable.Get(-598200745), (string)CategoryCombo.SelectedValue);
                record.FieldPut(StringTable.Get(-598139275), CodeBox.Text);
            }
            // Rate and total are written in every mode from the controller's numeric values.
            record.FieldPut(StringTable.Get(-598200791), form.GetDouble(StringTable.Get(-598200791)), 0, false);
            record.FieldPut(StringTable.Get(-598200781), form.GetDouble(StringTable.Get(-598200781)), 0, false);
            int result;
            if (form.Mode == EditMode.Add)
            {
                result = record.Insert(form.TableName, transaction);
            }
            else if (form.Mode == EditMode.Edit)
            {
                result = record.Update(form.TableName, condition, keys, transaction);
            }
            else
            {
                result = record.Delete(form.TableName, condition, keys, transaction);
            }
            // A negative result means the statement failed, so the transaction is rolled back and
            // the method returns false. Otherwise the commit outcome becomes NeedsRefresh.
            if (result >= 0)
            {
                view.NeedsRefresh = connection.Commit(transaction);
                if (view.NeedsRefresh)
                {
                    // The grid reloads only when the parent still has the selection this window
                    // opened with. It uses the same one-column or four-column rule as SetupFields.
                    if (view.ParentView.FindColumnIndex(StringTable.Get(-598192960)) >= 0)
                    {
                        if (keyOne == view.ParentView.GetSelectedValue(StringTable.Get(-598192960)))
                        {
                            view.RefreshGrid();
                        }
                    }
                    else if (keyOne == view.ParentView.GetSelectedValue(StringTable.Get(-598192244))
                        && keyTwo == view.ParentView.GetSelectedValue(StringTable.Get(-598192216))
                        && keyThree == view.ParentView.GetSelectedValue(StringTable.Get(-598193138))
                        && categoryKey == view.ParentView.GetSelectedValue(StringTable.Get(-598192218)))
                    {
                        view.RefreshGrid();
                    }
                }
            }
            else
            {
                connection.Rollback(transaction);
            }
            // The query is freed on both the success and the failure path.
            record.FreeQuery();
            return result >= 0;
        }

        /// <summary>
        /// Fills the category combo. For edit and delete it selects the stored category, looks up
        /// display names for the three coded keys, and disables every key input and lookup button
        /// so the keys used by SaveRecord's condition cannot change. Delete also disables rate and
        /// total, leaving nothing editable.
        /// </summary>
        private bool LoadRecord()
        {
            categories = reports.BuildChoiceOptions(false);
            CategoryCombo.ItemsSource = categories;
            if (form.Mode == EditMode.Edit || form.Mode == EditMode.Delete)
            {
                CategoryCombo.SelectedIndex = helpers.FindItemIndex(categoryKey, categories, MatchMode.Exact);
                KeyOneName.Text = reports.ReadQueryValue(StringTable.Get(-598204694), StringTable.Get(-598192960), KeyOneBox.Text, StringTable.Get(-598180562), null);
                KeyThreeName.Text = reports.ReadQueryValue(StringTable.Get(-598187644), StringTable.Get(-598187528), KeyThreeBox.Text, StringTable.Get(-598187530), null);
                CodeName.Text = reports.ReadQueryValue(StringTable.Get(-598055665), StringTable.Get(-598055567), CodeBox.Text, StringTable.Get(-598200805), null);
                KeyOneBox.IsEnabled = false;
                KeyTwoBox.IsEnabled = false;
                KeyThreeBox.IsEnabled = false;
                DayBox.IsEnabled = false;
                CodeBox.IsEnabled = false;
                KeyOneLookupButton.IsEnabled = false;
                KeyThreeLookupButton.IsEnabled = false;
                CodeLookupButton.IsEnabled = false;
                CategoryCombo.IsEnabled = false;
                if (form.Mode == EditMode.Delete)
                {
                    RateBox.IsEnabled = false;
                    TotalBox.IsEnabled = false;
                }
            }
            else
            {
                // Adding starts from a fixed default category found by exact match.
                CategoryCombo.SelectedIndex = helpers.FindItemIndex(StringTable.Get(-598183900), categories, MatchMode.Exact);
            }
            return true;
        }
    }
}
