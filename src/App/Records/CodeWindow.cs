using System.Collections.Generic;
using System.Windows.Input;

namespace App.Records
{
    /// <summary>
    /// CodeWindow
    /// </summary>
    public sealed partial class CodeWindow : BaseWindow, System.Windows.Markup.IComponentConnector
    {
        #region Private members
        private readonly Shared.MyConnect myConnect = (Shared.MyConnect)CommonHelpers.GetSharedValue($"{StringTable.akd(-598187671)}");
        private readonly LocalizedStrings myGlobals = new LocalizedStrings((string)CommonHelpers.GetSharedValue($"{StringTable.akd(-598187655)}"));

        private readonly DataLookup dasFormShop = new();
        private readonly IdentityHolder assho = new();
        private readonly QueryView dasFrmShop;
        private FormController ehti;
        private readonly bool isLookup;
        #endregion

        /// <summary>
        /// CodeWindow
        /// </summary>
        public CodeWindow(QueryView? dasFrm)
        {
            InitializeComponent();

            if (dasFrm != null)
            {
                dasFrmShop = dasFrm;
                isLookup = true;
            }
            else
            {
                dasFrmShop = new(this, $"{myGlobals.Localize($"{StringTable.akd(-598109895)}")}")
                {
                    PendingAction = EditMode.NEW
                };
                isLookup = false;
            }

            InitForm(dasFrmShop);
        }

        #region Private methods
        private void InitForm(QueryView dasFrm)
        {
            string shopId;
            string[] titles = { $"{myGlobals.Localize($"{StringTable.akd(-598084967)}")}",
                                $"{myGlobals.Localize($"{StringTable.akd(-598084972)}")}",
                                $"{myGlobals.Localize($"{StringTable.akd(-598084957)}")}" };

            if (dasFrm.PendingAction == EditMode.NEW) shopId = string.Empty;
            else shopId = dasFrm.GetSelectedValue(StringTable.akd(-598109902));

            Title = dasFrm.GetTitle() + StringTable.akd(-598194988) + titles[(int)dasFrm.PendingAction];

            ehti = new()
            {
                btn = $"{StringTable.akd(-598109760)}",
                btw = this,
                bua = new LoadHandler(DasPOverride),
                buf = dasFrm.PendingAction,
                btz = new SaveHandler(DasWosave),
                bub = ItemsPicker,
                buc = SaveButton
            };

            ehti.bud.Add(ehti.CreateField(StringTable.akd(-598109902),        // Wid_0001
                    shopId, new ValidationHandler(DataCheckWid0001),
                    CodeLabel, CodeBox,
                    new List<ShortcutBinding2>()
                    {
                          new() { key = Key.F1, handler = new KeyHandler(Wid0001ToSearchEng) }
                    },
                    null));

            ehti.bud.Add(ehti.CreateField(StringTable.akd(-598109731),         // Wid_0002
                    dasFrm.PendingAction == EditMode.NEW ? string.Empty
                                                             : dasFrm.GetSelectedValue(StringTable.akd(-598109731)),
                    new ValidationHandler(ehti.ValidateRequired),
                    NameLabel, NameBox, null, null));

            ehti.Initialize();
        }

        private bool Wid0001ToSearchEng()
        {
            LookupDialog lookupDialog = new LookupDialog(StringTable.akd(-598109717),
                    new List<string>() { StringTable.akd(-598109902) }, CodeBox, DialogMode.Select);

            lookupDialog.Owner = this;
            lookupDialog.ShowDialog();
            return true;
        }

        private bool DataCheckWid0001()
        {
            List<QueryParameter> bindData = new List<QueryParameter>();

            bindData.Add(new QueryParameter() { Name = StringTable.akd(-598109902), Value = string.Empty });

            return dasFormShop.ExecuteUpdate(ehti, StringTable.akd(-598109902), ehti.GetText(StringTable.akd(-598109902)), 10,
                                ValidationMode.MustBeUnique, ehti.btn, bindData);
        }

        /// <summary>
        /// Called by the form controller on save.
        /// </summary>
        private bool DasWosave()
        {
            List<QueryParameter> valuePairs;
            int sqlResult;
            Shared.MyQuery myQuery;
            DbTransaction myTransaction;
            string linecn = StringTable.akd(-598109723);

            valuePairs = new List<QueryParameter>();
            valuePairs.Add(new QueryParameter() { Name = StringTable.akd(-598109902), Value = CodeBox.Text });

            myQuery = myConnect.AddQuery(StringTable.akd(-598109815) + linecn, valuePairs, true);
            myTransaction = myConnect.BeginTransaction();
            myQuery.ClearFieldsInfo();

            if (ehti.buf == EditMode.NEW)
            {
                myQuery.FieldPut(StringTable.akd(-598109902), CodeBox.Text);
            }
            myQuery.FieldPut(StringTable.akd(-598109731), NameBox.Text);

            if (ehti.buf == EditMode.NEW)
            {
                sqlResult = myQuery.Insert(ehti.btn, myTransaction);
            }
            else if (ehti.buf == EditMode.MOD)
            {
                sqlResult = myQuery.Update(ehti.btn, linecn, valuePairs, myTransaction);
            }
            else
            {
                sqlResult = myQuery.Delete(ehti.btn, linecn, valuePairs, myTransaction);
                if (sqlResult >= 0)
                {
                    valuePairs.Clear();
                    valuePairs.Add(new QueryParameter() { Name = StringTable.akd(-598109783), Value = CodeBox.Text });
                    sqlResult = myConnect.Execute(StringTable.akd(-598109785), valuePairs, myTransaction);
                    if (sqlResult >= 0)
                    {
                        valuePairs.Clear();
                        valuePairs.Add(new QueryParameter() { Name = StringTable.akd(-598170018), Value = CodeBox.Text });
                        sqlResult = myConnect.Execute(StringTable.akd(-598110128), valuePairs, myTransaction);
                    }
                }
            }

            if (sqlResult >= 0)
            {
                dasFrmShop.NeedsRefresh = myConnect.Commit(myTransaction);
                if (!dasFrmShop.NeedsRefresh)
                {
                    sqlResult = -1;
                }
                else if (!isLookup && dasFrmShop.PendingAction == EditMode.NEW)
                {
                    assho.Id = CodeBox.Text;
                    assho.SetTag(NameBox.Text);
                    dasFrmShop.NeedsRefresh = isLookup;
                }
                else
                {
                    dasFrmShop.RefreshGrid();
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
        /// Called in InitForm as ehti.bua
        /// </summary>
        private bool DasPOverride()
        {
            if (ehti.buf == EditMode.MOD ||
                ehti.buf == EditMode.DEL)
            {
                ehti.bud[ehti.IndexOf(StringTable.akd(-598109902))].Editor.IsEnabled = false;

                if (ehti.buf == EditMode.DEL)
                {
                    for (int i = 0; i < ehti.bud.Count; i++)
                    {
                        ehti.bud[i].Editor.IsEnabled = false;
                    }
                }
            }
            return true;
        }

        public IdentityHolder GetModel()
        {
            return assho;
        }
        #endregion
    }
}
