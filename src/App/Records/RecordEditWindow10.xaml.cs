/*
 * Edits a record keyed by three codes plus one numeric value, takes its starting values from the
 * selected row of a QueryView, and writes the change back in one transaction. The constructor
 * builds a FormController whose fields carry validators and F1 lookup bindings. The controller
 * then calls OnFormLoaded after loading and SaveRecord when saving. Lookup and validation of the
 * third code depend on the second code box, and the third validator also rejects a key triple that
 * already exists. After a committed save, the grid two ParentView levels above the given view is
 * refreshed.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace App.Records
{
    public sealed partial class RecordEditWindow10 : BaseWindow
    {
        /// <summary>
        /// Both the connection and the localization source come from shared values set elsewhere;
        /// either cast throws if the stored object has another type.
        /// </summary>
        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private readonly ReportBuilder reports = new ReportBuilder();
        private readonly DataLookup lookup = new DataLookup();
        private readonly QueryView view;
        /// <summary>
        /// Assigned once in InitializeForm, and every handler below reads it.
        /// </summary>
        private FormController form;

        public RecordEditWindow10(QueryView view)
        {
            InitializeComponent();
            this.view = view;
            InitializeForm(this.view);
        }

        private void InitializeForm(QueryView source)
        {
            // The array is indexed by the numeric value of PendingAction, so the mode must map to
            // 0, 1 or 2; any other value throws IndexOutOfRangeException while the title is built.
            string[] modeTitles = new string[]
            {
                strings.Localize(StringTable.Get(-598084967)),
                strings.Localize(StringTable.Get(-598084972)),
                strings.Localize(StringTable.Get(-598084957))
            };
            Title = source.GetTitle() + StringTable.Get(-598194988) + modeTitles[(int)source.PendingAction];
            // In insert mode every field starts empty instead of copying the selected row, so a
            // new record takes no values from the current one.
            bool isNew = source.PendingAction == EditMode.Insert;

            form = new FormController
            {
                TableName = StringTable.Get(-598082623),
                OwnerWindow = this,
                OnLoad = new LoadHandler(OnFormLoaded),
                Mode = source.PendingAction,
                OnSave = new SaveHandler(SaveRecord),
                InfoPanel = ItemPicker,
                ActionButton = ItemPickButton
            };

            // Each field pairs a column key with its starting value, validator, label and editor;
            // the F1 binding opens the matching lookup and is also tied to the visible button.
            form.Fields.Add(form.CreateField(StringTable.Get(-598161910),
                isNew ? string.Empty : source.GetSelectedValue(StringTable.Get(-598161910)),
                new ValidationHandler(ValidateFirst), FirstLabel, FirstCodeBox,
                new List<ShortcutBinding2> { new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(LookupFirst), trigger = FirstLookupButton } },
                null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598110559),
                isNew ? string.Empty : source.GetSelectedValue(StringTable.Get(-598110559)),
                new ValidationHandler(ValidateSecond), SecondLabel, SecondCodeBox,
                new List<ShortcutBinding2> { new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(LookupSecond), trigger = SecondLookupButton } },
                null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598161896),
                isNew ? string.Empty : source.GetSelectedValue(StringTable.Get(-598161896)),
                new ValidationHandler(ValidateThird), ThirdLabel, ThirdCodeBox,
                new List<ShortcutBinding2> { new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(LookupThird), trigger = ThirdLookupButton } },
                null));
            // The numeric field uses the controller's number check and has no lookup binding.
            form.Fields.Add(form.CreateField(StringTable.Get(-598161898),
                isNew ? string.Empty : source.GetSelectedValue(StringTable.Get(-598161898)),
                new ValidationHandler(form.ValidateNumber), FourthLabel, FourthValueBox,
                null,
                null));
            // This call comes after all Fields.Add calls, so the controller starts with the
            // complete field list.
            form.Initialize();
        }

        /// <summary>
        /// The dialog writes the chosen code and its name straight into the two target boxes; the
        /// method returns true whether or not anything was picked.
        /// </summary>
        private bool LookupFirst()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598095042), new List<DialogField>
            {
                new DialogField { FieldName = StringTable.Get(-598192960), Target = FirstCodeBox },
                new DialogField { FieldName = StringTable.Get(-598180562), Target = FirstNameBox }
            }, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        private bool ValidateFirst()
        {
            List<QueryParameter> parameters = new List<QueryParameter>
            {
                new QueryParameter { Name = StringTable.Get(-598192960), Value = string.Empty }
            };
            string name;
            // The typed code is checked against the reference query, and the name that comes back
            // is shown even when valid is false.
            bool valid = lookup.ExecuteLookupValue(form, StringTable.Get(-598161910), form.GetText(StringTable.Get(-598161910)), 5, ValidationMode.Default, StringTable.Get(-598204694), parameters, StringTable.Get(-598180562), out name);
            FirstNameBox.Text = name;
            return valid;
        }

        private bool LookupSecond()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598110435), new List<DialogField>
            {
                new DialogField { FieldName = StringTable.Get(-598101809), Target = SecondCodeBox },
                new DialogField { FieldName = StringTable.Get(-598101802), Target = SecondNameBox }
            }, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        private bool ValidateSecond()
        {
            List<QueryParameter> parameters = new List<QueryParameter>
            {
                new QueryParameter { Name = StringTable.Get(-598101809), Value = string.Empty }
            };
            string name;
            bool valid = lookup.ExecuteLookupValue(form, StringTable.Get(-598110559), form.GetText(StringTable.Get(-598110559)), 3, ValidationMode.Default, StringTable.Get(-598101795), parameters, StringTable.Get(-598101802), out name);
            SecondNameBox.Text = name;
            return valid;
        }

        private bool LookupThird()
        {
            // The filter is formatted with the current second code, so the third-code dialog is
            // narrowed by whatever the second box holds when F1 is pressed.
            string filter = string.Format(StringTable.Get(-598110878), SecondCodeBox.Text);
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598110966), new List<DialogField>
            {
                new DialogField { FieldName = StringTable.Get(-598110364), Target = ThirdCodeBox },
                new DialogField { FieldName = StringTable.Get(-598110449), Target = ThirdNameBox }
            }, filter, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        private bool ValidateThird()
        {
            // The first query checks that the pair of second and third codes exists; both values
            // come straight from the boxes.
            List<QueryParameter> parameters = new List<QueryParameter>
            {
                new QueryParameter { Name = StringTable.Get(-598110378), Value = SecondCodeBox.Text },
                new QueryParameter { Name = StringTable.Get(-598110972), Value = ThirdCodeBox.Text }
            };
            Shared.MyQuery query = connection.AddQuery(StringTable.Get(-598110441), parameters, true);
            bool valid = query.Status;
            if (valid)
            {
                ThirdNameBox.Text = query.FieldGet(StringTable.Get(-598110449));
                // The list is reused for the three-key query, so it is cleared first; otherwise
                // the two earlier parameters would be sent as well.
                parameters.Clear();
                parameters.Add(new QueryParameter { Name = StringTable.Get(-598161910), Value = FirstCodeBox.Text });
                parameters.Add(new QueryParameter { Name = StringTable.Get(-598110559), Value = SecondCodeBox.Text });
                parameters.Add(new QueryParameter { Name = StringTable.Get(-598161896), Value = ThirdCodeBox.Text });
                Shared.MyQuery duplicate = connection.AddQuery(StringTable.Get(-598110955), parameters, true);
                // The field is valid only when no row with these three codes exists. For example,
                // codes A, B and C that already form a record make the check fail.
                valid = !duplicate.Status;
                duplicate.FreeQuery();
            }
            // The duplicate query is freed inside the branch because it only exists there; the
            // first query is freed on both paths.
            query.FreeQuery();
            return valid;
        }

        private bool OnFormLoaded()
        {
            // For an existing record, the name boxes are filled from lookups (the third name from
            // the selected row). The three key boxes and their buttons are locked because
            // SaveRecord finds the row by those codes.
            if (form.Mode == EditMode.Delete || form.Mode == EditMode.Update)
            {
                FirstNameBox.Text = reports.ReadQueryValue(StringTable.Get(-598204694), StringTable.Get(-598192960), FirstCodeBox.Text, StringTable.Get(-598180562), null);
                SecondNameBox.Text = reports.ReadQueryValue(StringTable.Get(-598101795), StringTable.Get(-598101809), SecondCodeBox.Text, StringTable.Get(-598101802), null);
                ThirdNameBox.Text = view.GetSelectedValue(StringTable.Get(-598110449));
                FirstCodeBox.IsEnabled = false;
                SecondCodeBox.IsEnabled = false;
                ThirdCodeBox.IsEnabled = false;
                FirstLookupButton.IsEnabled = false;
                SecondLookupButton.IsEnabled = false;
                ThirdLookupButton.IsEnabled = false;
                // Delete also locks the value box, so no field can be edited.
                if (form.Mode == EditMode.Delete)
                {
                    FourthValueBox.IsEnabled = false;
                }
            }
            return true;
        }

        private bool SaveRecord()
        {
            // The same condition text and key list drive both the initial query and the Update or
            // Delete call, so both address the same row.
            string condition = StringTable.Get(-598110748);
            List<QueryParameter> keys = new List<QueryParameter>
            {
                new QueryParameter { Name = StringTable.Get(-598161910), Value = FirstCodeBox.Text },
                new QueryParameter { Name = StringTable.Get(-598110559), Value = SecondCodeBox.Text },
                new QueryParameter { Name = StringTable.Get(-598161896), Value = ThirdCodeBox.Text }
            };
            Shared.MyQuery query = connection.AddQuery(StringTable.Get(-598110804) + condition, keys, true);
            DbTransaction transaction = connection.BeginTransaction();
            query.ClearFieldsInfo();
            // Key codes are written only on insert; update and delete locate the row through the
            // keys and condition instead.
            if (form.Mode == EditMode.Insert)
            {
                query.FieldPut(StringTable.Get(-598161910), FirstCodeBox.Text);
                query.FieldPut(StringTable.Get(-598110559), SecondCodeBox.Text);
                query.FieldPut(StringTable.Get(-598161896), ThirdCodeBox.Text);
            }
            // The value field is written in every mode, including delete.
            query.FieldPut(StringTable.Get(-598161898), form.GetValue(StringTable.Get(-598161898)));

            int result;
            if (form.Mode == EditMode.Insert)
            {
                result = query.Insert(form.TableName, transaction);
            }
            else if (form.Mode == EditMode.Update)
            {
                result = query.Update(form.TableName, condition, keys, transaction);
            }
            else if (form.Mode == EditMode.Delete)
            {
                result = query.Delete(form.TableName, condition, keys, transaction);
            }
            else
            {
                // Any other mode gives -1, which takes the rollback path below.
                result = -1;
            }

            if (result >= 0)
            {
                // The refresh target is two ParentView levels up, not the view passed in; both
                // levels must be non-null here or a NullReferenceException is thrown.
                QueryView target = view.ParentView.ParentView;
                // The result of Commit becomes the refresh flag, so a failed commit skips the grid
                // refresh.
                target.NeedsRefresh = connection.Commit(transaction);
                if (target.NeedsRefresh)
                {
                    target.RefreshGrid();
                }
            }
            else
            {
                connection.Rollback(transaction);
            }
            query.FreeQuery();
            // Returns true only for a successful update or delete; an insert returns false
            // whatever the result, as does any negative result.
            return form.Mode != EditMode.Insert && result >= 0;
        }
    }
}
