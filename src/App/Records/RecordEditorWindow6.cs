using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;
using Shared;

namespace App.Records
{
    public sealed partial class RecordEditorWindow6 : BaseWindow
    {
        private readonly QueryView queryView;
        private FormController form;
        private List<LookupItem> typeItems;
        private readonly CommonHelpers helpers = new CommonHelpers();
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private readonly DataLookup lookup = new DataLookup();
        private readonly IdentityHolder identity = new IdentityHolder();
        private readonly ReportBuilder reportBuilder = new ReportBuilder();
        private string serialNo = string.Empty;

        public RecordEditorWindow6(QueryView aGRDPara)
        {
            InitializeComponent();

            if (aGRDPara == null)
            {
                this.queryView = new QueryView(this, localizer.Localize(StringTable.Get(-598106327)))
                {
                    PendingAction = EditMode.Add
                };
            }
            else
            {
                this.queryView = aGRDPara;
            }

            Setup(this.queryView);
        }

        private void Setup(QueryView aGRDPara)
        {
            string[] langs = new string[] { localizer.Localize(StringTable.Get(-598084967)), localizer.Localize(StringTable.Get(-598084972)), localizer.Localize(StringTable.Get(-598084957)) };
            this.Title = aGRDPara.GetTitle() + StringTable.Get(-598194988) + langs[(int)aGRDPara.PendingAction];
            if (aGRDPara.PendingAction != EditMode.Add)
            {
                this.serialNo = aGRDPara.GetSelectedValue(StringTable.Get(-598106334));
            }

            this.form = new FormController
            {
                TableName = StringTable.Get(-598082598),
                OwnerWindow = this,
                OnLoad = new LoadHandler(this.LoadRecord),
                Mode = aGRDPara.PendingAction,
                OnSave = new SaveHandler(this.SaveRecord),
                InfoPanel = this.subItemsGrid,
                ExtraButton = this.extraButton
            };
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598163075), aGRDPara.GetSelectedValue(StringTable.Get(-598163075)), new ValidationHandler(ValidateCode), this.codeLabel, this.codeBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(ShowCodeLookup), trigger = this.codeButton } }));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598163189), aGRDPara.PendingAction == EditMode.Add ? this.reportBuilder.SaveEntry(StringTable.Get(-598187662), null, null, null) : aGRDPara.GetSelectedValue(StringTable.Get(-598163189)), new ValidationHandler(form.AcceptText), this.remarksLabel, this.remarksBox));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598163175), aGRDPara.GetSelectedValue(StringTable.Get(-598163175)), new ValidationHandler(ValidateTitle), this.titleLabel, this.titleBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(ShowTitleLookup), trigger = this.titleButton } }));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598162989), aGRDPara.GetSelectedValue(StringTable.Get(-598162989)), new ValidationHandler(form.ValidateDate), this.startDateLabel, this.startDateBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(PickStartDate), trigger = this.startDateButton } }));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598163045), aGRDPara.GetSelectedValue(StringTable.Get(-598163045)), new ValidationHandler(form.ValidateDate), this.endDateLabel, this.endDateBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(PickEndDate), trigger = this.endDateButton } }));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598163389), aGRDPara.GetSelectedValue(StringTable.Get(-598163389)), new ValidationHandler(ValidateAmount), this.amountLabel, this.amountBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(ShowAmountLookup), trigger = this.amountButton } }));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598163445), aGRDPara.GetSelectedValue(StringTable.Get(-598163445)), new ValidationHandler(ValidateReference), this.referenceLabel, this.referenceBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(ShowReferenceLookup), trigger = this.referenceButton } }));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598163405), aGRDPara.GetSelectedValue(StringTable.Get(-598163405)), new ValidationHandler(form.ValidateDecimal), this.totalLabel, this.totalBox));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598163205), aGRDPara.GetSelectedValue(StringTable.Get(-598163205)), new ValidationHandler(form.ValidateDate), this.dueDateLabel, this.dueDateBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(PickDueDate), trigger = this.dueDateButton } }));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598155413), aGRDPara.GetSelectedValue(StringTable.Get(-598155413)), new ValidationHandler(form.ValidateDate), this.reviewDateLabel, this.reviewDateBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(PickReviewDate), trigger = this.reviewDateButton } }));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598155501), aGRDPara.GetSelectedValue(StringTable.Get(-598155501)), new ValidationHandler(form.ValidateDate), this.approvalDateLabel, this.approvalDateBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(PickApprovalDate), trigger = this.approvalDateButton } }));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598162945), aGRDPara.GetSelectedValue(StringTable.Get(-598162945)), new ValidationHandler(form.ValidateDate), this.startDateLabel, this.deadlineBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(PickDeadline), trigger = this.deadlineButton } }));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598163033), aGRDPara.GetSelectedValue(StringTable.Get(-598163033)), new ValidationHandler(form.ValidateDate), this.endDateLabel, this.closingDateBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(PickClosingDate), trigger = this.closingDateButton } }));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598163345), aGRDPara.GetSelectedValue(StringTable.Get(-598163345)), new ValidationHandler(ValidateSubject), this.amountLabel, this.subjectBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(ShowSubjectLookup), trigger = this.subjectButton } }));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598163433), aGRDPara.GetSelectedValue(StringTable.Get(-598163433)), new ValidationHandler(ValidateDestination), this.referenceLabel, this.destinationBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(ShowDestinationLookup), trigger = this.destinationButton } }));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598163233), aGRDPara.GetSelectedValue(StringTable.Get(-598163233)), new ValidationHandler(form.ValidateDecimal), this.totalLabel, this.balanceBox));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598163321), aGRDPara.GetSelectedValue(StringTable.Get(-598163321)), new ValidationHandler(form.ValidateDate), this.dueDateLabel, this.shipDateBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(PickShipDate), trigger = this.shipDateButton } }));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598155401), aGRDPara.GetSelectedValue(StringTable.Get(-598155401)), new ValidationHandler(form.ValidateDate), this.reviewDateLabel, this.arrivalDateBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(PickArrivalDate), trigger = this.arrivalDateButton } }));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598155457), aGRDPara.GetSelectedValue(StringTable.Get(-598155457)), new ValidationHandler(form.ValidateDate), this.approvalDateLabel, this.completionDateBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(PickCompletionDate), trigger = this.completionDateButton } }));
            this.form.Initialize();
        }

        private bool ShowCodeLookup()
        {
            LookupDialog oas = new LookupDialog(StringTable.Get(-598095042), new List<DialogField>
            {
                new DialogField { ColumnName = StringTable.Get(-598192960), TargetBox = this.codeBox },
                new DialogField { ColumnName = StringTable.Get(-598180562), TargetBox = this.codeLookupBox }
            }, DialogMode.Lookup)
            {
                Owner = this
            };
            oas.ShowDialog();
            return true;
        }

        private bool ValidateCode()
        {
            List<QueryParameter> lst = new List<QueryParameter>
            {
                new QueryParameter
                {
                    Name = StringTable.Get(-598192960),
                    Value = string.Empty
                }
            };

            string name;
            bool ifOk = this.lookup.ExecuteLookupValue(this.form, StringTable.Get(-598163075), this.form.GetFieldValue(StringTable.Get(-598163075)), 5, ValidationMode.Required, StringTable.Get(-598204694), lst, StringTable.Get(-598180562), out name);
            this.codeLookupBox.Text = name;
            if (ifOk && this.queryView.PendingAction == EditMode.Add)
            {
                MyQuery sta = this.connection.AddQuery(StringTable.Get(-598106320), new List<QueryParameter>
                {
                    new QueryParameter
                    {
                        Name = StringTable.Get(-598192960),
                        Value = this.codeBox.Text
                    }
                }, true);
                if (sta.Status)
                {
                    if (this.deadlineBox.Text == string.Empty && (string)this.typeComboBox.SelectedValue != StringTable.Get(-598194793))
                    {
                        this.deadlineBox.Text = this.helpers.FormatDate(sta.FieldGetDate(StringTable.Get(-598192418)));
                    }
                    if (this.destinationBox.Text == string.Empty)
                    {
                        this.destinationBox.Text = sta.FieldGet(StringTable.Get(-598192626));
                    }
                    if (this.balanceBox.Text == string.Empty)
                    {
                        this.balanceBox.Text = (sta.FieldGetDouble(StringTable.Get(-598200968)) * 5).ToString(StringTable.Get(-598192888));
                    }
                }
                sta.FreeQuery();
            }

            return ifOk;
        }

        private bool ShowTitleLookup()
        {
            LookupDialog oas = new LookupDialog(StringTable.Get(-598187538), new List<DialogField>
            {
                new DialogField { ColumnName = StringTable.Get(-598187528), TargetBox = this.titleBox },
                new DialogField { ColumnName = StringTable.Get(-598187530), TargetBox = this.nameLookupBox }
            }, DialogMode.Lookup)
            {
                Owner = this
            };
            oas.ShowDialog();
            return true;
        }

        private bool ValidateTitle()
        {
            List<QueryParameter> lst = new List<QueryParameter>
            {
                new QueryParameter
                {
                    Name = StringTable.Get(-598187528),
                    Value = string.Empty
                }
            };

            string name;
            bool ifOk = this.lookup.ExecuteLookupValue(this.form, StringTable.Get(-598163175), this.form.GetFieldValue(StringTable.Get(-598163175)), 2, ValidationMode.Required, StringTable.Get(-598187644), lst, StringTable.Get(-598187530), out name);
            this.nameLookupBox.Text = name;
            return ifOk;
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            string caption = string.Format(StringTable.Get(-598106225), this.codeBox.Text);
            this.selectionResultBox.Text = string.Empty;
            LookupDialog oas = new LookupDialog(StringTable.Get(-598106217), new List<DialogField>
            {
                new DialogField { ColumnName = StringTable.Get(-598162945), TargetBox = this.startDateBox },
                new DialogField { ColumnName = StringTable.Get(-598163033), TargetBox = this.endDateBox },
                new DialogField { ColumnName = StringTable.Get(-598163345), TargetBox = this.amountBox },
                new DialogField { ColumnName = StringTable.Get(-598163433), TargetBox = this.referenceBox },
                new DialogField { ColumnName = StringTable.Get(-598163233), TargetBox = this.totalBox },
                new DialogField { ColumnName = StringTable.Get(-598163321), TargetBox = this.dueDateBox },
                new DialogField { ColumnName = StringTable.Get(-598155441), TargetBox = this.selectionResultBox },
                new DialogField { ColumnName = StringTable.Get(-598155401), TargetBox = this.reviewDateBox },
                new DialogField { ColumnName = StringTable.Get(-598155457), TargetBox = this.approvalDateBox }
            }, caption, DialogMode.Lookup)
            {
                Owner = this
            };
            oas.ShowDialog();
            if (this.selectionResultBox.Text != string.Empty)
            {
                this.isUrgentCheckBox.IsChecked = (this.selectionResultBox.Text == StringTable.Get(-598180542));
            }
        }

        private bool PickStartDate()
        {
            this.startDateBox.Text = DialogService.PickDateForTextBox(this.startDateBox);
            return true;
        }

        private bool PickEndDate()
        {
            this.endDateBox.Text = DialogService.PickDateForTextBox(this.endDateBox);
            return true;
        }

        private bool ShowAmountLookup()
        {
            LookupDialog oas = new LookupDialog(StringTable.Get(-598114299), new List<DialogField>
            {
                new DialogField { ColumnName = StringTable.Get(-598114196), TargetBox = this.amountBox }
            }, DialogMode.Lookup)
            {
                Owner = this
            };
            oas.ShowDialog();
            return true;
        }

        private bool ValidateAmount()
        {
            List<QueryParameter> lst = new List<QueryParameter>
            {
                new QueryParameter
                {
                    Name = StringTable.Get(-598114196),
                    Value = string.Empty
                }
            };

            string name;
            return this.lookup.ExecuteLookupValue(this.form, StringTable.Get(-598163389), this.form.GetFieldValue(StringTable.Get(-598163389)), 4, ValidationMode.Optional, StringTable.Get(-598114182), lst, StringTable.Get(-598114185), out name);
        }

        private bool ShowReferenceLookup()
        {
            LookupDialog oas = new LookupDialog(StringTable.Get(-598205023), new List<DialogField>
            {
                new DialogField { ColumnName = StringTable.Get(-598204997), TargetBox = this.referenceBox }
            }, DialogMode.Lookup)
            {
                Owner = this
            };
            oas.ShowDialog();
            return true;
        }

        private bool ValidateReference()
        {
            List<QueryParameter> lst = new List<QueryParameter>
            {
                new QueryParameter
                {
                    Name = StringTable.Get(-598204997),
                    Value = string.Empty
                }
            };

            string name;
            return this.lookup.ExecuteLookupValue(this.form, StringTable.Get(-598163445), this.form.GetFieldValue(StringTable.Get(-598163445)), 4, ValidationMode.Optional, StringTable.Get(-598205360), lst, StringTable.Get(-598205331), out name);
        }

        private bool PickDueDate()
        {
            this.dueDateBox.Text = DialogService.PickDateForTextBox(this.dueDateBox);
            return true;
        }

        private bool PickReviewDate()
        {
            this.reviewDateBox.Text = DialogService.PickDateForTextBox(this.reviewDateBox);
            return true;
        }

        private bool PickApprovalDate()
        {
            this.approvalDateBox.Text = DialogService.PickDateForTextBox(this.approvalDateBox);
            return true;
        }

        private bool PickDeadline()
        {
            this.deadlineBox.Text = DialogService.PickDateForTextBox(this.deadlineBox);
            return true;
        }

        private bool PickClosingDate()
        {
            this.closingDateBox.Text = DialogService.PickDateForTextBox(this.closingDateBox);
            return true;
        }

        private bool ShowSubjectLookup()
        {
            LookupDialog oas = new LookupDialog(StringTable.Get(-598114299), new List<DialogField>
            {
                new DialogField { ColumnName = StringTable.Get(-598114196), TargetBox = this.subjectBox }
            }, DialogMode.Lookup)
            {
                Owner = this
            };
            oas.ShowDialog();
            return true;
        }

        private bool ValidateSubject()
        {
            List<QueryParameter> lst = new List<QueryParameter>
            {
                new QueryParameter
                {
                    Name = StringTable.Get(-598114196),
                    Value = string.Empty
                }
            };

            string name;
            return this.lookup.ExecuteLookupValue(this.form, StringTable.Get(-598163345), this.form.GetFieldValue(StringTable.Get(-598163345)), 4, ValidationMode.Optional, StringTable.Get(-598114182), lst, StringTable.Get(-598114185), out name);
        }

        private bool ShowDestinationLookup()
        {
            LookupDialog oas = new LookupDialog(StringTable.Get(-598205023), new List<DialogField>
            {
                new DialogField { ColumnName = StringTable.Get(-598204997), TargetBox = this.destinationBox }
            }, DialogMode.Lookup)
            {
                Owner = this
            };
            oas.ShowDialog();
            return true;
        }

        private bool ValidateDestination()
        {
            List<QueryParameter> lst = new List<QueryParameter>
            {
                new QueryParameter
                {
                    Name = StringTable.Get(-598204997),
                    Value = string.Empty
                }
            };

            string name;
            return this.lookup.ExecuteLookupValue(this.form, StringTable.Get(-598163433), this.form.GetFieldValue(StringTable.Get(-598163433)), 4, ValidationMode.Optional, StringTable.Get(-598205360), lst, StringTable.Get(-598205331), out name);
        }

        private bool PickShipDate()
        {
            this.shipDateBox.Text = DialogService.PickDateForTextBox(this.shipDateBox);
            return true;
        }

        private bool PickArrivalDate()
        {
            this.arrivalDateBox.Text = DialogService.PickDateForTextBox(this.arrivalDateBox);
            return true;
        }

        private bool PickCompletionDate()
        {
            this.completionDateBox.Text = DialogService.PickDateForTextBox(this.completionDateBox);
            return true;
        }

        private bool SaveRecord()
        {
            string childKey = StringTable.Get(-598106207);
            string childField = StringTable.Get(-598106559);
            List<QueryParameter> listParameter = new List<QueryParameter>
            {
                new QueryParameter
                {
                    Name = StringTable.Get(-598163075),
                    Value = this.codeBox.Text
                },
                new QueryParameter
                {
                    Name = StringTable.Get(-598106334),
                    Value = this.serialNo
                }
            };

            MyConnect connect = this.connection;
            DbTransaction transaction = connect.BeginTransaction();
            MyQuery childMaster = connect.AddQuery(transaction, childKey + childField, listParameter, true);
            bool childStatus = childMaster.Status;
            if (!childStatus)
            {
                MyQuery sysMaster = connect.AddQuery(transaction, StringTable.Get(-598106521), new List<QueryParameter>(), true);
                int result;
                int.TryParse(sysMaster.FieldGet(StringTable.Get(-598106334)), out result);
                sysMaster.FreeQuery();
                result++;
                this.serialNo = this.helpers.PadLeftZeros(result.ToString(), 5);

                childMaster.ClearFieldsInfo();
                childMaster.FieldPut(StringTable.Get(-598163075), this.codeBox.Text);
                childMaster.FieldPut(StringTable.Get(-598106334), this.serialNo);
                childStatus = true;
            }

            if (childStatus)
            {
                childMaster.FieldPut(StringTable.Get(-598163003), (string)this.typeComboBox.SelectedValue);
                childMaster.FieldPutDate(StringTable.Get(-598162989), this.startDateBox.Text);
                childMaster.FieldPutDate(StringTable.Get(-598162945), this.deadlineBox.Text);
                childMaster.FieldPutDate(StringTable.Get(-598163045), this.endDateBox.Text);
                childMaster.FieldPutDate(StringTable.Get(-598163033), this.closingDateBox.Text);
                childMaster.FieldPut(StringTable.Get(-598163389), this.amountBox.Text);
                childMaster.FieldPut(StringTable.Get(-598163345), this.subjectBox.Text);
                childMaster.FieldPut(StringTable.Get(-598163445), this.referenceBox.Text);
                childMaster.FieldPut(StringTable.Get(-598163433), this.destinationBox.Text);
                childMaster.FieldPut(StringTable.Get(-598163405), this.helpers.LocalizeDecimalSeparator(this.totalBox.Text));
                childMaster.FieldPut(StringTable.Get(-598163233), this.helpers.LocalizeDecimalSeparator(this.balanceBox.Text));
                childMaster.FieldPutDate(StringTable.Get(-598163205), this.dueDateBox.Text);
                childMaster.FieldPutDate(StringTable.Get(-598163321), this.shipDateBox.Text);
                childMaster.FieldPut(StringTable.Get(-598163293), this.helpers.CheckBoxToFlag(this.isUrgentCheckBox));
                childMaster.FieldPut(StringTable.Get(-598155441), this.helpers.CheckBoxToFlag(this.isArchivedCheckBox));
                childMaster.FieldPutDate(StringTable.Get(-598155413), this.reviewDateBox.Text);
                childMaster.FieldPutDate(StringTable.Get(-598155401), this.arrivalDateBox.Text);
                childMaster.FieldPutDate(StringTable.Get(-598155501), this.approvalDateBox.Text);
                childMaster.FieldPutDate(StringTable.Get(-598155457), this.completionDateBox.Text);
                childMaster.FieldPut(StringTable.Get(-598163189), this.remarksBox.Text);
                childMaster.FieldPut(StringTable.Get(-598163175), this.titleBox.Text);
                if (this.form.Mode == EditMode.Add)
                {
                    childStatus = childMaster.Insert(this.form.TableName, transaction) >= 0;
                }
                else if (this.form.Mode == EditMode.Edit)
                {
                    childStatus = childMaster.Update(StringTable.Get(-598082598), childField, listParameter, transaction) >= 0;
                }
                else
                {
                    childStatus = childMaster.Delete(this.form.TableName, childField, listParameter, transaction) >= 0;
                }

                if (childStatus)
                {
                    this.queryView.NeedsRefresh = connect.Commit(transaction);
                    if (this.queryView.NeedsRefresh)
                    {
                        this.queryView.RefreshGrid();
                    }

                    this.Close();
                }
                else
                {
                    connect.Rollback(transaction);
                }
            }

            childMaster.FreeQuery();
            return childStatus;
        }

        private bool LoadRecord()
        {
            this.typeItems = this.reportBuilder.BuildFourOptions();
            this.typeComboBox.ItemsSource = this.typeItems;

            if (this.queryView.PendingAction == EditMode.Edit || this.queryView.PendingAction == EditMode.Delete)
            {
                this.typeComboBox.SelectedIndex = this.helpers.FindItemIndex(this.queryView.GetSelectedValue(StringTable.Get(-598163003)), this.typeItems, MatchMode.Exact);
                this.isUrgentCheckBox.IsChecked = (this.queryView.GetSelectedValue(StringTable.Get(-598163293)) == StringTable.Get(-598180542));
                this.isArchivedCheckBox.IsChecked = (this.queryView.GetSelectedValue(StringTable.Get(-598155441)) == StringTable.Get(-598180542));
                this.codeLookupBox.Text = this.reportBuilder.ReadQueryValue(StringTable.Get(-598204694), StringTable.Get(-598192960), this.codeBox.Text, StringTable.Get(-598180562), null);
                this.nameLookupBox.Text = this.reportBuilder.ReadQueryValue(StringTable.Get(-598187644), StringTable.Get(-598187528), this.titleBox.Text, StringTable.Get(-598187530), null);
                this.form.Fields[this.form.IndexOfField(StringTable.Get(-598163075))].Editor.IsEnabled = false;
                this.codeButton.IsEnabled = false;
                if (this.queryView.PendingAction == EditMode.Delete)
                {
                    foreach (InputField c in this.form.Fields)
                    {
                        c.Editor.IsEnabled = false;
                    }
                    this.importButton.IsEnabled = false;
                    this.startDateButton.IsEnabled = false;
                    this.deadlineButton.IsEnabled = false;
                    this.endDateButton.IsEnabled = false;
                    this.closingDateButton.IsEnabled = false;
                    this.amountButton.IsEnabled = false;
                    this.subjectButton.IsEnabled = false;
                    this.referenceButton.IsEnabled = false;
                    this.destinationButton.IsEnabled = false;
                    this.dueDateButton.IsEnabled = false;
                    this.shipDateButton.IsEnabled = false;
                    this.reviewDateButton.IsEnabled = false;
                    this.arrivalDateButton.IsEnabled = false;
                    this.approvalDateButton.IsEnabled = false;
                    this.completionDateButton.IsEnabled = false;
                    this.isUrgentCheckBox.IsEnabled = false;
                    this.isArchivedCheckBox.IsEnabled = false;
                    this.typeComboBox.IsEnabled = false;
                }
            }
            else
            {
                this.typeComboBox.SelectedIndex = 0;
            }

            return true;
        }

        private void TypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool isEnabled = ((string)this.typeComboBox.SelectedValue != StringTable.Get(-598162014));
            if ((string)this.typeComboBox.SelectedValue == StringTable.Get(-598194793))
            {
                this.deadlineBox.Text = string.Empty;
                this.subjectBox.Text = string.Empty;
                this.deadlineBox.IsEnabled = false;
                this.subjectBox.IsEnabled = false;
                this.deadlineButton.IsEnabled = false;
                this.subjectButton.IsEnabled = false;
            }
            else
            {
                this.deadlineBox.IsEnabled = true;
                this.subjectBox.IsEnabled = true;
                this.deadlineButton.IsEnabled = true;
                this.subjectButton.IsEnabled = true;
            }
            this.startDateBox.IsEnabled = isEnabled;
            this.endDateBox.IsEnabled = isEnabled;
            this.amountBox.IsEnabled = isEnabled;
            this.referenceBox.IsEnabled = isEnabled;
            this.totalBox.IsEnabled = isEnabled;
            this.dueDateBox.IsEnabled = isEnabled;
            this.reviewDateBox.IsEnabled = isEnabled;
            this.approvalDateBox.IsEnabled = isEnabled;
            this.isUrgentCheckBox.IsEnabled = isEnabled;
            this.importButton.IsEnabled = isEnabled;
            this.startDateButton.IsEnabled = isEnabled;
            this.endDateButton.IsEnabled = isEnabled;
            this.amountButton.IsEnabled = isEnabled;
            this.referenceButton.IsEnabled = isEnabled;
            this.dueDateButton.IsEnabled = isEnabled;
            this.reviewDateButton.IsEnabled = isEnabled;
            this.approvalDateButton.IsEnabled = isEnabled;

            if (!isEnabled)
            {
                this.startDateBox.Text = string.Empty;
                this.endDateBox.Text = string.Empty;
                this.amountBox.Text = string.Empty;
                this.referenceBox.Text = string.Empty;
                this.totalBox.Text = string.Empty;
                this.dueDateBox.Text = string.Empty;
                this.reviewDateBox.Text = string.Empty;
                this.approvalDateBox.Text = string.Empty;
            }
        }

        public IdentityHolder GetValueSet()
        {
            return this.identity;
        }
    }
}
