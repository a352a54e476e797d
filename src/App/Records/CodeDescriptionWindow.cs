using System.Collections.Generic;
using System.Windows.Input;

namespace App.Records
{
    /// <summary>
    /// CodeDescriptionWindow
    /// </summary>
    public sealed partial class CodeDescriptionWindow : BaseWindow, System.Windows.Markup.IComponentConnector
    {
        #region Private members
        private readonly Shared.MyConnect myConnect = (Shared.MyConnect)CommonHelpers.GetSharedValue($"{StringTable.akd(-598187671)}");
        private readonly LocalizedStrings myGlobals = new LocalizedStrings((string)CommonHelpers.GetSharedValue($"{StringTable.akd(-598187655)}"));

        private readonly DataLookup dasFormSupp = new();
        private readonly IdentityHolder neHelph = new();
        private readonly QueryView dasFrmSupp;
        private FormController ehti;
        private readonly bool isLookup;
        #endregion

        /// <summary>
        /// CodeDescriptionWindow
        /// </summary>
        public CodeDescriptionWindow(QueryView? dasFrm)
        {
            InitializeComponent();

            if (dasFrm != null)
            {
                dasFrmSupp = dasFrm;
                isLookup = true;
            }
            else
            {
                dasFrmSupp = new(this, $"{myGlobals.Localize($"{StringTable.akd(-598055702)}")}")
                {
                    PendingAction = EditMode.NEW
                };
                isLookup = false;
            }

            InitForm(dasFrmSupp);
        }

        #region Private methods
        private void InitForm(QueryView dasFrm)
        {
            string supplierId;
            string[] titles = { $"{myGlobals.Localize($"{StringTable.akd(-598084967)}")}",
                                $"{myGlobals.Localize($"{StringTable.akd(-598084972)}")}",
                                $"{myGlobals.Localize($"{StringTable.akd(-598084957)}")}" };

            if (dasFrm.PendingAction == EditMode.NEW) supplierId = string.Empty;
            else supplierId = dasFrm.GetSelectedValue(StringTable.akd(-598094916));

            Title = dasFrm.GetTitle() + StringTable.akd(-598194988) + titles[(int)dasFrm.PendingAction];

            ehti = new()
            {
                btn = $"{StringTable.akd(-598095286)}",
                btw = this,
                bua = new LoadHandler(DasPOverride),
                buf = dasFrm.PendingAction,
                btz = new SaveHandler(DasWosave),
                bub = ItemsPicker,
                buc = SaveButton
            };

            ehti.bud.Add(ehti.CreateField(StringTable.akd(-598094916),        // Wid_0001
                    supplierId, new ValidationHandler(DataCheckWid0001),
                    CodeLabel, CodeBox,
                    new List<ShortcutBinding2>()
                    {
                          new() { key = Key.F1, handler = new KeyHandler(Wid0001ToSearchEng) }
                    },
                    null));

            ehti.bud.Add(ehti.CreateField(StringTable.akd(-598095289),         // Wid_0002
                    dasFrm.PendingAction == EditMode.NEW ? string.Empty
                                                             : dasFrm.GetSelectedValue(StringTable.akd(-598095289)),
                    new ValidationHandler(ehti.ValidateRequired),
                    DescriptionLabel, DescriptionBox, null, null));

            ehti.Initialize();
        }

        private bool Wid0001ToSearchEng()
        {
            LookupDialog lookupDialog = new LookupDialog(StringTable.akd(-598094942),
                    new List<string>() { StringTable.akd(-598094916) }, CodeBox, DialogMode.Select);

            lookupDialog.Owner = this;
            lookupDialog.ShowDialog();
            return true;
        }

        private bool DataCheckWid0001()
        {
            List<QueryParameter> bindData = new List<QueryParameter>();

            bindData.Add(new QueryParameter() { Name = StringTable.akd(-598094916), Value = string.Empty });

            return dasFormSupp.ExecuteUpdate(ehti, StringTable.akd(-598094916), ehti.GetText(StringTable.akd(-598094916)), 2,
                                ValidationMode.MustBeUnique, ehti.btn, bindData);
        }

        /// <summary>
        /// Called by the form controller on save.
        /// </summary>
        private bool DasWosave()
        {
            Shared.MyQuery myQuery;
            DbTransaction myTransaction;
            int sqlResult;
            string linecn = StringTable.akd(-598055705);

            List<QueryParameter> valuePairs = new List<QueryParameter>();
            valuePairs.Add(new QueryParameter() { Name = StringTable.akd(-598094916), Value = CodeBox.Text });

            myQuery = myConnect.AddQuery(StringTable.akd(-598055797) + linecn, valuePairs, true);
            myTransaction = myConnect.BeginTransaction();
            myQuery.ClearFieldsInfo();

            if (ehti.buf == EditMode.NEW)
            {
                myQuery.FieldPut(StringTable.akd(-598094916), CodeBox.Text);
            }
            myQuery.FieldPut(StringTable.akd(-598095289), DescriptionBox.Text);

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
                string whereClause = ehti.GetText(StringTable.akd(-598094916)) + StringTable.akd(-598181267) + CodeBox.Text;
                List<QueryParameter> refParams = new List<QueryParameter>();
                refParams.Add(new QueryParameter() { Name = StringTable.akd(-598114948), Value = CodeBox.Text });

                if (dasFormSupp.ExecuteDelete(myTransaction, ehti, whereClause, StringTable.akd(-598204694), refParams))
                {
                    sqlResult = myQuery.Delete(ehti.btn, linecn, valuePairs, myTransaction);
                }
                else
                {
                    sqlResult = -1;
                }
            }

            if (sqlResult >= 0)
            {
                dasFrmSupp.NeedsRefresh = myConnect.Commit(myTransaction);
                if (!dasFrmSupp.NeedsRefresh)
                {
                    sqlResult = -1;
                }
                else if (!isLookup && dasFrmSupp.PendingAction == EditMode.NEW)
                {
                    neHelph.Id = CodeBox.Text;
                    neHelph.SetTag(DescriptionBox.Text);
                    dasFrmSupp.NeedsRefresh = isLookup;
                }
                else
                {
                    dasFrmSupp.RefreshGrid();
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
                ehti.bud[ehti.IndexOf(StringTable.akd(-598094916))].Editor.IsEnabled = false;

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
            return neHelph;
        }
        #endregion
    }
}
