using System.Collections.Generic;
using System.Windows.Input;

namespace App.Records
{
    /// <summary>
    /// PrimaryRecordWindow
    /// </summary>
    public sealed partial class PrimaryRecordWindow : BaseWindow, System.Windows.Markup.IComponentConnector
    {
        #region Private members
        private readonly Shared.MyConnect myConnect = (Shared.MyConnect)CommonHelpers.GetSharedValue($"{StringTable.akd(-598187671)}");
        private readonly LocalizedStrings myGlobals = new LocalizedStrings((string)CommonHelpers.GetSharedValue($"{StringTable.akd(-598187655)}"));

        private readonly CommonHelpers dasHelpers = new();
        private readonly ReportBuilder lookupTables = new();
        private readonly DataLookup dataLookup = new();

        private readonly QueryView dasFrmParent;
        private FormController ehti;
        private Shared.MyQuery recordQuery;
        private List<LookupItem> choiceItems;
        private string oldItemCode;
        private string oldCategory;
        #endregion

        /// <summary>
        /// PrimaryRecordWindow
        /// </summary>
        public PrimaryRecordWindow(QueryView dasFrm)
        {
            InitializeComponent();

            dasFrmParent = dasFrm;

            PrepareData(dasFrmParent);
        }
        #region Private methods
        private void PrepareData(QueryView dasFrm)
        {
            string[] titles = { myGlobals.Localize(StringTable.akd(-598084967)),
                                myGlobals.Localize(StringTable.akd(-598084972)),
                                myGlobals.Localize(StringTable.akd(-598084957)) };

            Title = dasFrm.GetTitle() + StringTable.akd(-598194988) + titles[(int)dasFrm.PendingAction];

            if (dasFrm.PendingAction != EditMode.NEW)
            {
                recordQuery = lookupTables.BuildFourFieldLookup(dasFrm.GetSelectedValue(StringTable.akd(-598114402)),
                                                dasFrm.GetSelectedValue(StringTable.akd(-598114388)),
                                                dasFrm.GetSelectedValue(StringTable.akd(-598114374)),
                                                dasFrm.GetSelectedValue(StringTable.akd(-598114744)));
                oldItemCode = recordQuery.FieldGet(StringTable.akd(-598114374));
                oldCategory = recordQuery.FieldGet(StringTable.akd(-598114744));
            }
            else
            {
                oldItemCode = dasFrm.ParentView.GetSelectedValue(StringTable.akd(-598187528));
                oldCategory = dasFrm.GetSelectedValue(StringTable.akd(-598114744));
            }

            ehti = new()
            {
                btn = StringTable.akd(-598082654),
                btw = this,
                bua = new LoadHandler(DasPOverride),
                buf = dasFrm.PendingAction,
                btz = new SaveHandler(DasWosave),
                bub = ItemsPicker,
                buc = SaveButton
            };

            ehti.bud.Add(ehti.CreateField(StringTable.akd(-598114402),         // Wid_0001
                    dasFrm.PendingAction == EditMode.NEW ? string.Empty : recordQuery.FieldGet(StringTable.akd(-598114402)),
                    new ValidationHandler(DataCheckWid0001),
                    CodeLabel, CodeBox,
                    new List<ShortcutBinding2>()
                    {
                          new() { key = Key.F1, handler = new KeyHandler(Wid0001ToSearchEng), trigger = CodeLookupButton }
                    },
                    null));

            ehti.bud.Add(ehti.CreateField(StringTable.akd(-598114388),         // Wid_0002
                    lookupTables.SaveEntry(StringTable.akd(-598187662), null, null, null),
                    new ValidationHandler(ehti.AlwaysValid),
                    NameLabel, NameBox, null, null));

            ehti.bud.Add(ehti.CreateField(StringTable.akd(-598114374),         // Wid_0003
                    dasFrm.PendingAction == EditMode.NEW ? string.Empty : recordQuery.FieldGet(StringTable.akd(-598114374)),
                    new ValidationHandler(DataCheckWid0003),
                    ItemLabel, ItemCodeBox,
                    new List<ShortcutBinding2>()
                    {
                          new() { key = Key.F1, handler = new KeyHandler(Wid0003ToSearchEng), trigger = ItemLookupButton }
                    },
                    null));

            ehti.bud.Add(ehti.CreateField(StringTable.akd(-598115416),         // Wid_0004
                    dasFrm.PendingAction == EditMode.NEW ? 0d : recordQuery.FieldGetDouble(StringTable.akd(-598115416)),
                    new ValidationHandler(ehti.ValidateRequired),
                    QuantityLabel, AmountBox, null, null));

            ehti.bud.Add(ehti.CreateField(StringTable.akd(-598115372),         // Wid_0005
                    dasFrm.PendingAction == EditMode.NEW ? 0d : recordQuery.FieldGetDouble(StringTable.akd(-598115372)),
                    new ValidationHandler(ehti.AlwaysValid),
                    QuantityLabel, PriceBox, null, null));

            ehti.bud.Add(ehti.CreateField(StringTable.akd(-598114620),         // Wid_0006
                    dasFrm.PendingAction == EditMode.NEW ? 0d : recordQuery.FieldGetDouble(StringTable.akd(-598114620)),
                    new ValidationHandler(ehti.AlwaysValid),
                    TotalLabel, TotalBox, null, null));

            ehti.Initialize();

            if (dasFrm.PendingAction != EditMode.NEW)
            {
                recordQuery.FreeQuery();
            }
        }

        private bool Wid0001ToSearchEng()
        {
            LookupDialog lookupDialog = new LookupDialog(StringTable.akd(-598095042),
                    new List<DialogField>()
                    {
                        new DialogField() { bck = StringTable.akd(-598192960), bcl = CodeBox },
                        new DialogField() { bck = StringTable.akd(-598180562), bcl = CodeDetailBox }
                    },
                    DialogMode.Select);

            lookupDialog.Owner = this;
            lookupDialog.ShowDialog();
            return true;
        }

        private bool DataCheckWid0001()
        {
            List<QueryParameter> bindData = new List<QueryParameter>();
            string detail;

            bindData.Add(new QueryParameter() { Name = StringTable.akd(-598192960), Value = string.Empty });

            bool isValid = dataLookup.ExecuteLookupValue(ehti, StringTable.akd(-598114402), ehti.GetText(StringTable.akd(-598114402)), 5,
                                ValidationMode.MustExist, StringTable.akd(-598204694), bindData, StringTable.akd(-598180562), out detail);
            CodeDetailBox.Text = detail;
            return isValid;
        }

        private bool Wid0003ToSearchEng()
        {
            LookupDialog lookupDialog = new LookupDialog(StringTable.akd(-598187538),
                    new List<DialogField>()
                    {
                        new DialogField() { bck = StringTable.akd(-598187528), bcl = ItemCodeBox },
                        new DialogField() { bck = StringTable.akd(-598187530), bcl = ItemDetailBox }
                    },
                    DialogMode.Select);

            lookupDialog.Owner = this;
            lookupDialog.ShowDialog();
            return true;
        }

        private bool DataCheckWid0003()
        {
            List<QueryParameter> bindData = new List<QueryParameter>();
            string detail;

            bindData.Add(new QueryParameter() { Name = StringTable.akd(-598187528), Value = string.Empty });

            bool isValid = dataLookup.ExecuteLookupValue(ehti, StringTable.akd(-598114374), ehti.GetText(StringTable.akd(-598114374)), 2,
                                ValidationMode.MustExist, StringTable.akd(-598187644), bindData, StringTable.akd(-598187530), out detail);
            ItemDetailBox.Text = detail;
            return isValid;
        }

        /// <summary>
        /// Called by the form controller on save.
        /// </summary>
        private bool DasWosave()
        {
            Shared.MyQuery myQuery;
            DbTransaction myTransaction;
            int sqlResult;
            string linecn = StringTable.akd(-598056695);

            List<QueryParameter> valuePairs = new();

            valuePairs.Add(new()
            {
                Name = StringTable.akd(-598114402),
                Value = CodeBox.Text
            });

            valuePairs.Add(new()
            {
                Name = StringTable.akd(-598114388),
                Value = NameBox.Text
            });

            valuePairs.Add(new()
            {
                Name = StringTable.akd(-598114374),
                Value = ItemCodeBox.Text
            });

            valuePairs.Add(new()
            {
                Name = StringTable.akd(-598114744),
                Value = (string)CategoryCombo.SelectedValue
            });

            // Setup database
            myQuery = myConnect.AddQuery(StringTable.akd(-598056509) + linecn, valuePairs, true);

            // Start Tran
            myTransaction = myConnect.BeginTransaction();
            myQuery.ClearFieldsInfo();

            // Setup for INSERT process
            if (ehti.buf == EditMode.NEW)
            {
                myQuery.FieldPut(StringTable.akd(-598114402), CodeBox.Text);
                myQuery.FieldPut(StringTable.akd(-598114388), NameBox.Text);
                myQuery.FieldPut(StringTable.akd(-598114374), ItemCodeBox.Text);
                myQuery.FieldPut(StringTable.akd(-598114744), (string)CategoryCombo.SelectedValue);
            }

            myQuery.FieldPut(StringTable.akd(-598115416), ehti.GetNumber(StringTable.akd(-598115416)), 0, false);
            myQuery.FieldPut(StringTable.akd(-598115372), ehti.GetNumber(StringTable.akd(-598115372)), 0, false);
            myQuery.FieldPut(StringTable.akd(-598115714), dasHelpers.CheckBoxToFlag(ActiveCheckBox));
            myQuery.FieldPut(StringTable.akd(-598114620), ehti.GetNumber(StringTable.akd(-598114620)), 0, false);

            if (ehti.buf == EditMode.NEW) // INSERT
            { sqlResult = myQuery.Insert(ehti.btn, myTransaction); }
            else if (ehti.buf == EditMode.MOD)
            { sqlResult = myQuery.Update(ehti.btn, linecn, valuePairs, myTransaction); }
            else
            { sqlResult = myQuery.Delete(ehti.btn, linecn, valuePairs, myTransaction); }

            if (sqlResult >= 0)
            {
                dasFrmParent.NeedsRefresh = myConnect.Commit(myTransaction);
                if (dasFrmParent.NeedsRefresh && oldItemCode == dasFrmParent.ParentView.GetSelectedValue(StringTable.akd(-598187528)))
                {
                    dasFrmParent.RefreshGrid();
                }
            }
            else
            {
                myConnect.Rollback(myTransaction);
            }

            myQuery.FreeQuery();

            return sqlResult >= 0;
        }

        /// <summary>
        /// Called in PrepareData as ehti.bua
        /// </summary>
        private bool DasPOverride()
        {
            choiceItems = lookupTables.BuildChoiceOptions(false);
            CategoryCombo.ItemsSource = choiceItems;

            if (ehti.buf == EditMode.MOD || ehti.buf == EditMode.DEL)
            {
                CategoryCombo.SelectedIndex = dasHelpers.FindItemIndex(oldCategory, choiceItems, MatchMode.Exact);
                CodeDetailBox.Text = lookupTables.ReadQueryValue(StringTable.akd(-598204694), StringTable.akd(-598192960), CodeBox.Text, StringTable.akd(-598180562), null);
                ItemDetailBox.Text = lookupTables.ReadQueryValue(StringTable.akd(-598187644), StringTable.akd(-598187528), ItemCodeBox.Text, StringTable.akd(-598187530), null);

                CodeBox.IsEnabled = false;
                NameBox.IsEnabled = false;
                ItemCodeBox.IsEnabled = false;
                CodeLookupButton.IsEnabled = false;
                ItemLookupButton.IsEnabled = false;
                CategoryCombo.IsEnabled = false;

                ActiveCheckBox.IsChecked = dasFrmParent.GetSelectedValue(StringTable.akd(-598115714)) == StringTable.akd(-598180542);

                if (ehti.buf == EditMode.DEL)
                {
                    AmountBox.IsEnabled = false;
                    PriceBox.IsEnabled = false;
                    TotalBox.IsEnabled = false;
                    ActiveCheckBox.IsEnabled = false;
                }
            }
            else
            {
                CategoryCombo.SelectedIndex = dasHelpers.FindItemIndex(StringTable.akd(-598183900), choiceItems, MatchMode.Exact);
            }

            return true;
        }
        #endregion
    }
}
