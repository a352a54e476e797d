using App.Records;
using Shared;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace App.Records
{
    /// <summary>
    /// Interaction logic for Frm_mm_ca_sp_evt_ins_upd.xaml
    /// </summary>
    public sealed partial class RecordEditPage : BaseWindow
    {
        private FormController form;

        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private readonly CommonHelpers helpers = new CommonHelpers();
        private readonly ReportBuilder reports = new ReportBuilder();
        private readonly DataLookup lookup = new DataLookup();

        private readonly EditMode editMode;
        private readonly string codeKey;
        private readonly string periodKey;
        private readonly string groupKey;
        private readonly string categoryKey;

        private List<LookupItem> choiceItems;
        private bool isActive;

        public RecordEditPage(string code, string period, string group, string category, EditMode mode)
        {
            InitializeComponent();
            codeKey = code;
            periodKey = period;
            groupKey = group;
            categoryKey = category;
            editMode = mode;

            LoadRecord();
        }

        private void LoadRecord()
        {
            string[] modeTitles = new string[] {strings.Localize(StringTable.Get(-598084967)), strings.Localize(StringTable.Get(-598084972)), strings.Localize(StringTable.Get(-598084957)) };
            MyQuery query = null;
            query = reports.BuildFourFieldQueryAlt(codeKey, periodKey, groupKey,categoryKey);

            isActive = query.FieldGet(StringTable.Get(-598178697)) == StringTable.Get(-598180542);

            Title = strings.Localize(StringTable.Get(-598092981)) + StringTable.Get(-598194988) + modeTitles[(int)editMode];
            form = new FormController
            {
                TableName = StringTable.Get(-598128004),
                Host = this,
                OnLoad = LoadForm,
                Mode = editMode,
                OnSave = SaveRecord,
                InfoPanel = ExtraEditor,
                ConfirmButton = SaveButton
            };
            form.Fields.Add(form.CreateField(StringTable.Get(-598177853), query.FieldGet(StringTable.Get(-598177853)), ValidateField1, Field1Label, Field1Box, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = System.Windows.Input.Key.F1,
                    handler = ShowField1Lookup,
                    trigger = Field1Button
                }
            }));
            form.Fields.Add(form.CreateField(StringTable.Get(-598198771), query.FieldGet(StringTable.Get(-598198771)), form.ValidateText, Field1Label, Field2Box));
            form.Fields.Add(form.CreateField(StringTable.Get(-598198757), query.FieldGet(StringTable.Get(-598198757)), form.ValidateText, Field1Label, Field3Box));
            form.Fields.Add(form.CreateField(StringTable.Get(-598177895), query.FieldGet(StringTable.Get(-598177895)), ValidateField4, Field1Label, Field4Box, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = System.Windows.Input.Key.F1,
                    handler = ShowField4Lookup,
                    trigger = Field4Button
                }
            }));
            form.Fields.Add(form.CreateField(StringTable.Get(-598177795), query.FieldGet(StringTable.Get(-598177795)), form.ValidateText, Field1Label, Field5Box));
            form.Fields.Add(form.CreateField(StringTable.Get(-598177869), query.FieldGet(StringTable.Get(-598177869)), form.ValidateText, Field1Label, Field6Box));
            form.Fields.Add(form.CreateField(StringTable.Get(-598178290), query.FieldGetDouble(StringTable.Get(-598178290)), form.ValidateText, Field7Label, Field7Box) );
            form.Fields.Add(form.CreateField(StringTable.Get(-598178206), query.FieldGet(StringTable.Get(-598178206)), form.ValidateText, Field7Label, Field8Box));
            form.Fields.Add(form.CreateField(StringTable.Get(-598178248), query.FieldGet(StringTable.Get(-598178248)), form.ValidateText, Field7Label, Field9Box));
            form.Fields.Add(form.CreateField(StringTable.Get(-598178094), query.FieldGetDouble(StringTable.Get(-598178094)), form.ValidateText, Field10Label, Field10Box));
            form.Fields.Add(form.CreateField(StringTable.Get(-598178250), query.FieldGet(StringTable.Get(-598178250)), form.ValidateText, Field10Label, Field11Box));
            form.Fields.Add(form.CreateField(StringTable.Get(-598178164), query.FieldGet(StringTable.Get(-598178164)), form.ValidateText, Field10Label, Field12Box));
            form.Fields.Add(form.CreateField(StringTable.Get(-598157136), query.FieldGet(StringTable.Get(-598157136)), ValidateField13, Field13Label, Field13Box, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = System.Windows.Input.Key.F1,
                    handler = ShowField13Lookup,
                    trigger = Field13Button
                }
            }));
            form.Fields.Add(form.CreateField(StringTable.Get(-598157366), query.FieldGet(StringTable.Get(-598157366)), form.ValidateText, Field13Label, Field14Box));
            form.Fields.Add(form.CreateField(StringTable.Get(-598157332), query.FieldGet(StringTable.Get(-598157332)), form.ValidateText, Field13Label, Field15Box));
            form.Fields.Add(form.CreateField(StringTable.Get(-598157422), query.FieldGet(StringTable.Get(-598157422)), ValidateField16, Field13Label, Field16Box, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = System.Windows.Input.Key.F1,
                    handler = ShowField16Lookup,
                    trigger = Field16Button
                }
            }));
            form.Fields.Add(form.CreateField(StringTable.Get(-598157408), query.FieldGet(StringTable.Get(-598157408)), form.ValidateText, Field13Label, Field17Box));
            form.Fields.Add(form.CreateField(StringTable.Get(-598157758), query.FieldGet(StringTable.Get(-598157758)), form.ValidateText, Field13Label, Field18Box));

            form.Fields.Add(form.CreateField(StringTable.Get(-598157816), query.FieldGet(StringTable.Get(-598157816)), ValidateField19, Field19Label, Field19Box, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = System.Windows.Input.Key.F1,
                    handler = ShowField19Lookup,
                    trigger = Field19Button
                }
            }));
            form.Fields.Add(form.CreateField(StringTable.Get(-598157818), query.FieldGet(StringTable.Get(-598157818)), form.ValidateText, Field19Label, Field20Box));
            form.Fields.Add(form.CreateField(StringTable.Get(-598157768), query.FieldGet(StringTable.Get(-598157768)), form.ValidateText, Field19Label, Field21Box));
            form.Fields.Add(form.CreateField(StringTable.Get(-598157586), query.FieldGet(StringTable.Get(-598157586)), ValidateField22, Field19Label, Field22Box, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = System.Windows.Input.Key.F1,
                    handler = ShowField22Lookup,
                    trigger = Field22Button
                }
            }));
            form.Fields.Add(form.CreateField(StringTable.Get(-598157572), query.FieldGet(StringTable.Get(-598157572)), form.ValidateText, Field19Label, Field23Box));
            form.Fields.Add(form.CreateField(StringTable.Get(-598157666), query.FieldGet(StringTable.Get(-598157666)), form.ValidateText, Field19Label, Field24Box));

            form.Fields.Add(form.CreateField(StringTable.Get(-598158012), query.FieldGet(StringTable.Get(-598158012)), ValidateField25, Field25Label, Field25Box, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = System.Windows.Input.Key.F1,
                    handler = ShowField25Lookup,
                    trigger = Field25Button
                }
            }));
            form.Fields.Add(form.CreateField(StringTable.Get(-598157998), query.FieldGet(StringTable.Get(-598157998)), form.ValidateText, Field25Label, Field26Box));
            form.Fields.Add(form.CreateField(StringTable.Get(-598157964), query.FieldGet(StringTable.Get(-598157964)), form.ValidateText, Field25Label, Field27Box));
            form.Fields.Add(form.CreateField(StringTable.Get(-598158022), query.FieldGet(StringTable.Get(-598158022)), ValidateField28, Field25Label, Field28Box, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = System.Windows.Input.Key.F1,
                    handler = ShowField28Lookup,
                    trigger = Field28Button
                }
            }));
            form.Fields.Add(form.CreateField(StringTable.Get(-598157880), query.FieldGet(StringTable.Get(-598157880)), form.ValidateText, Field25Label, Field29Box));
            form.Fields.Add(form.CreateField(StringTable.Get(-598157846), query.FieldGet(StringTable.Get(-598157846)), form.ValidateText, Field25Label, Field30Box));

            form.Fields.Add(form.CreateField(StringTable.Get(-598178412), query.FieldGetDouble(StringTable.Get(-598178412)), form.ValidateText, Field31Label, Field31Box));


            form.Fields.Add(form.CreateField(StringTable.Get(-598127738), query.FieldGetDate(StringTable.Get(-598127738)), form.ValidateDate, Field32Label, Field32Box, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = System.Windows.Input.Key.F1,
                    handler = form.PickDate
                }
            }));

            form.Fields.Add(form.CreateField(StringTable.Get(-598092988), query.FieldGetDate(StringTable.Get(-598092988)), form.ValidateDate, Field33Label, Field33Box, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = System.Windows.Input.Key.F1,
                    handler = form.PickDate
                }
            }));
            form.Fields.Add(form.CreateField(StringTable.Get(-598092974), query.FieldGetDate(StringTable.Get(-598092974)), form.ValidateDate, Field33Label, Field34Box, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = System.Windows.Input.Key.F1,
                    handler = form.PickDate
                }
            }));
            form.Fields.Add(form.CreateField(StringTable.Get(-598092960), query.FieldGetDate(StringTable.Get(-598092960)), form.ValidateDate, Field35Label, Field35Box, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = System.Windows.Input.Key.F1,
                    handler = form.PickDate
                }
            }));
            form.Fields.Add(form.CreateField(StringTable.Get(-598092930), query.FieldGetDate(StringTable.Get(-598092930)), form.ValidateDate, Field35Label, Field36Box, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = System.Windows.Input.Key.F1,
                    handler = form.PickDate
                }
            }));
            form.Fields.Add(form.CreateField(StringTable.Get(-598093044), query.FieldGetDate(StringTable.Get(-598093044)), form.ValidateDate, Field37Label, Field37Box, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = System.Windows.Input.Key.F1,
                    handler = form.PickDate
                }
            }));
            form.Fields.Add(form.CreateField(StringTable.Get(-598093030), query.FieldGetDate(StringTable.Get(-598093030)), form.ValidateDate, Field37Label, Field38Box, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = System.Windows.Input.Key.F1,
                    handler = form.PickDate
                }
            }));

            form.Initialize();
            query.FreeQuery();
        }



        private bool ShowField1Lookup()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598205023), new List<DialogField> {
                new DialogField {
                    FieldName = StringTable.Get(-598204997),
                    TargetBox = Field1Box
                }
            }, DialogMode.Select)
            {
                Owner = this
            };
            dialog.ShowDialog(); return true;
        }

        private bool ValidateField1()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            parameters.Add(new QueryParameter
            {
                Name = StringTable.Get(-598204997),
                Value = string.Empty
            });
            bool result; string message;
            result = lookup.ExecuteLookupValue(form, StringTable.Get(-598177853), form.GetValue(StringTable.Get(-598177853)), 4, ValidationMode.Lookup, StringTable.Get(-598205360), parameters, StringTable.Get(-598205331), out message);

            return result;
        }

        private bool ShowField4Lookup()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598205023), new List<DialogField> {
                new DialogField {
                    FieldName = StringTable.Get(-598204997),
                    TargetBox = Field4Box
                }
            }, DialogMode.Select)
            {
                Owner = this
            };
            dialog.ShowDialog(); return true;
        }

        private bool ValidateField4()
        {
            bool result;
            if (Field4Box.Text == string.Empty)
            {
                result = true;
            }
            else
            {
                List<QueryParameter> parameters = new List<QueryParameter>();
                parameters.Add(new QueryParameter
                {
                    Name = StringTable.Get(-598204997),
                    Value = string.Empty
                });
                string message;
                result = lookup.ExecuteLookupValue(form, StringTable.Get(-598177895), form.GetValue(StringTable.Get(-598177895)), 4, ValidationMode.Lookup, StringTable.Get(-598205360), parameters, StringTable.Get(-598205331), out message);
            }
            return result;
        }

        private bool ShowField13Lookup()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598093016), new List<DialogField> {
                new DialogField {
                    FieldName = StringTable.Get(-598093022),
                    TargetBox = Field13Box
                }
            }, DialogMode.Select)
            {
                Owner = this
            };
            dialog.ShowDialog(); return true;
        }
        private bool ValidateField13()
        {
            bool result;
            if (Field13Box.Text == string.Empty)
            {
                result = true;
            }
            else
            {
                List<QueryParameter> parameters = new List<QueryParameter>();
                parameters.Add(new QueryParameter
                {
                    Name = StringTable.Get(-598093022),
                    Value = string.Empty
                });
                string message;
                result = lookup.ExecuteLookupValue(form, StringTable.Get(-598157136), form.GetValue(StringTable.Get(-598157136)), 2, ValidationMode.Lookup, StringTable.Get(-598093008), parameters, StringTable.Get(-598092851), out message);
            }
            return result;
        }
        private bool ShowField16Lookup()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598093016), new List<DialogField> {
                new DialogField {
                    FieldName = StringTable.Get(-598093022),
                    TargetBox = Field16Box
                }
            }, DialogMode.Select)
            {
                Owner = this
            };
            dialog.ShowDialog(); return true;
        }
        private bool ValidateField16()
        {
            bool result;
            if (Field16Box.Text == string.Empty)
            {
                result = true;
            }
            else
            {
                List<QueryParameter> parameters = new List<QueryParameter>();
                parameters.Add(new QueryParameter
                {
                    Name = StringTable.Get(-598093022),
                    Value = string.Empty
                });
                string message;
                result = lookup.ExecuteLookupValue(form, StringTable.Get(-598157422), form.GetValue(StringTable.Get(-598157422)), 2, ValidationMode.Lookup, StringTable.Get(-598093008), parameters, StringTable.Get(-598092851), out message);
            }
            return result;
        }

        private bool ShowField19Lookup()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598093016), new List<DialogField> {
                new DialogField {
                    FieldName = StringTable.Get(-598093022),
                    TargetBox = Field19Box
                }
            }, DialogMode.Select)
            {
                Owner = this
            };
            dialog.ShowDialog(); return true;
        }
        private bool ValidateField19()
        {
            bool result;
            if (Field19Box.Text == string.Empty)
            {
                result = true;
            }
            else
            {
                List<QueryParameter> parameters = new List<QueryParameter>();
                parameters.Add(new QueryParameter
                {
                    Name = StringTable.Get(-598093022),
                    Value = string.Empty
                });
                string message;
                result = lookup.ExecuteLookupValue(form, StringTable.Get(-598157816), form.GetValue(StringTable.Get(-598157816)), 2, ValidationMode.Lookup, StringTable.Get(-598093008), parameters, StringTable.Get(-598092851), out message);
            }
            return result;
        }

        private bool ShowField22Lookup()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598093016), new List<DialogField> {
                new DialogField {
                    FieldName = StringTable.Get(-598093022),
                    TargetBox = Field22Box
                }
            }, DialogMode.Select)
            {
                Owner = this
            };
            dialog.ShowDialog(); return true;
        }
        private bool ValidateField22()
        {
            bool result;
            if (Field22Box.Text == string.Empty)
            {
                result = true;
            }
            else
            {
                List<QueryParameter> parameters = new List<QueryParameter>();
                parameters.Add(new QueryParameter
                {
                    Name = StringTable.Get(-598093022),
                    Value = string.Empty
                });
                string message;
                result = lookup.ExecuteLookupValue(form, StringTable.Get(-598157586), form.GetValue(StringTable.Get(-598157586)), 2, ValidationMode.Lookup, StringTable.Get(-598093008), parameters, StringTable.Get(-598092851), out message);
            }
            return result;
        }

        private bool ShowField25Lookup()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598093016), new List<DialogField> {
                new DialogField {
                    FieldName = StringTable.Get(-598093022),
                    TargetBox = Field25Box
                }
            }, DialogMode.Select)
            {
                Owner = this
            };
            dialog.ShowDialog(); return true;
        }
        private bool ValidateField25()
        {
            bool result;
            if (Field25Box.Text == string.Empty)
            {
                result = true;
            }
            else
            {
                List<QueryParameter> parameters = new List<QueryParameter>();
                parameters.Add(new QueryParameter
                {
                    Name = StringTable.Get(-598093022),
                    Value = string.Empty
                });
                string message;
                result = lookup.ExecuteLookupValue(form, StringTable.Get(-598158012), form.GetValue(StringTable.Get(-598158012)), 2, ValidationMode.Lookup, StringTable.Get(-598093008), parameters, StringTable.Get(-598092851), out message);
            }
            return result;
        }

        private bool ShowField28Lookup()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598093016), new List<DialogField> {
                new DialogField {
                    FieldName = StringTable.Get(-598093022),
                    TargetBox = Field28Box
                }
            }, DialogMode.Select)
            {
                Owner = this
            };
            dialog.ShowDialog(); return true;
        }
        private bool ValidateField28()
        {
            bool result;
            if (Field28Box.Text == string.Empty)
            {
                result = true;
            }
            else
            {
                List<QueryParameter> parameters = new List<QueryParameter>();
                parameters.Add(new QueryParameter
                {
                    Name = StringTable.Get(-598093022),
                    Value = string.Empty
                });
                string message;
                result = lookup.ExecuteLookupValue(form, StringTable.Get(-598158022), form.GetValue(StringTable.Get(-598158022)), 2, ValidationMode.Lookup, StringTable.Get(-598093008), parameters, StringTable.Get(-598092851), out message);
            }
            return result;
        }

        private bool SaveRecord()
        {
            MyQuery query; DbTransaction transaction;

            string where = StringTable.Get(-598127750);
            List<QueryParameter> keys = new List<QueryParameter>();
            keys.Add(new QueryParameter
            {
                Name = StringTable.Get(-598198701),
                Value = codeKey
            });
            keys.Add(new QueryParameter
            {
                Name = StringTable.Get(-598198687),
                Value = periodKey
            });
            keys.Add(new QueryParameter
            {
                Name = StringTable.Get(-598157150),
                Value = groupKey
            });
            keys.Add(new QueryParameter
            {
                Name = StringTable.Get(-598198657),
                Value = categoryKey
            });

            query = connection.AddQuery(StringTable.Get(-598092837) + where, keys, true);
            transaction = connection.BeginTransaction();

            query.ClearFieldsInfo();
            if (form.Mode == EditMode.Insert)
            {
                query.FieldPut(StringTable.Get(-598198701), codeKey);
                query.FieldPut(StringTable.Get(-598198687), periodKey);
                query.FieldPut(StringTable.Get(-598157150), groupKey);
                query.FieldPut(StringTable.Get(-598198657), categoryKey);
            }
            reports.CopyRecordFields(form, query);
            query.FieldPut(StringTable.Get(-598178697), helpers.CheckBoxToFlag(ActiveCheckBox));

            int affected; if (form.Mode == EditMode.Insert)
            {
                affected = query.Insert(form.TableName, transaction);
            }
            else if (form.Mode == EditMode.Edit)
            {
                affected = query.Update(form.TableName, where, keys, transaction);
            }
            else
            {
                affected = query.Delete(form.TableName, where, keys, transaction);
            }

            if (affected >= 0)
            {
                connection.Commit(transaction);
            }
            else
            {
                connection.Rollback(transaction);
            }

            query.FreeQuery();

            return affected >= 0;
        }

        private bool LoadForm()
        {
            KeyOneBox.Text = periodKey;

            KeyTwoBox.Text = groupKey;
            KeyThreeBox.Text = reports.ReadQueryValue(StringTable.Get(-598187644), StringTable.Get(-598187528), groupKey, StringTable.Get(-598187530), null);

            FourthKeyBox.Text = codeKey;
            NameBox.Text = reports.ReadQueryValue(StringTable.Get(-598204694), StringTable.Get(-598192960), codeKey, StringTable.Get(-598180562), null);
            choiceItems = reports.BuildChoiceOptions(false);
            CategoryBox.ItemsSource = choiceItems;
            if (form.Mode == EditMode.Edit || form.Mode == EditMode.Delete)
            {
                ActiveCheckBox.IsChecked = isActive;
                CategoryBox.SelectedIndex = helpers.FindItemIndex(categoryKey, choiceItems);
                if (form.Mode == EditMode.Delete)
                {
                    CategoryBox.IsEnabled = false;
                    ActiveCheckBox.IsEnabled = false;
                    Field1Button.IsEnabled = false;
                    Field13Button.IsEnabled = false;
                    Field4Button.IsEnabled = false;
                    Field16Button.IsEnabled = false;
                    Field19Button.IsEnabled = false;
                    Field22Button.IsEnabled = false;
                    Field25Button.IsEnabled = false;
                    Field28Button.IsEnabled = false;

                    foreach (InputField field in form.Fields)
                    {
                        field.Editor.IsEnabled = false;
                    }
                }
            }

            return true;
        }
    }
}
