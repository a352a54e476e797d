using App.Records;
using Shared;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Records
{
    public sealed partial class RecordEditWindow2 : BaseWindow
    {
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue("sql");
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));
        private readonly DataLookup lookup = new DataLookup();
        private readonly IdentityHolder identity = new IdentityHolder();
        private readonly QueryView view;
        private FormController form;
        private readonly bool hasParentView;
        public RecordEditWindow2(QueryView parentView)
        {
            InitializeComponent();
            if (parentView != null)
            {
                view = parentView;
                hasParentView = true;
            }
            else
            {
                view = new QueryView(this, strings.Localize("Temp179")) { PendingAction = EditMode.nvModel };
                hasParentView = false;
            }

            InitializeForm(view);
        }

        void InitializeForm(QueryView queryView)
        {
            string code = "";
            string[] modeTitles = new string[] { strings.Localize("Temp174"), strings.Localize("Temp2"), strings.Localize("Temp115") };
            if (queryView.PendingAction == EditMode.nvModel) { code = string.Empty; } else { code = queryView.GetSelectedValue("Código"); }

            Title = queryView.GetTitle() + " - " + modeTitles[(int)queryView.PendingAction];
            form = new FormController
            {
                btn = "Documentos",
                btw = this,
                bua = LoadForm,
                buf = queryView.PendingAction,
                btz = SaveRecord,
                bub = ExtraPanel,
                buc = SaveButton
            };

            form.bud.Add(form.CreateField("Código", code, new ValidationHandler(ValidateId), IdLabel, IdBox, new List<ShortcutBinding2>()
            {
                new ShortcutBinding2()
                {
                    key = Key.F1,
                    handler = new KeyHandler(ShowLookup)
                }
            }, null));
            form.bud.Add(form.CreateField("Descrição", queryView.PendingAction == EditMode.nvModel ? string.Empty : queryView.GetSelectedValue("Descrição"), new ValidationHandler(form.ValidateRequired), ValueLabel, ValueBox, null, null));
            form.Initialize();
        }

        bool ShowLookup()
        {
            LookupDialog dialog = new LookupDialog("Documento", new List<string> { "Código" }, IdBox, DialogMode.atIncrement);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        bool ValidateId()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            parameters.Add(new QueryParameter() { Name = "Código", Value = string.Empty });
            return lookup.ExecuteUpdate(form, "Código", form.GetText("Código"), 6, ValidationMode.atInOut, form.btn, parameters);
        }

        bool SaveRecord()
        {
            string tableName = "Código";
            List<QueryParameter> conditions = new List<QueryParameter>();
            conditions.Add(new QueryParameter() { Name = "Código", Value = IdBox.Text });
            MyQuery query = connection.AddQuery("SELECT NULL FROM " + tableName, conditions, true);
            DbTransaction transaction = connection.BeginTransaction();
            query.ClearFieldsInfo();
            if (form.buf == EditMode.nvModel) { query.FieldPut("Código", IdBox.Text); }
            query.FieldPut("Descrição", ValueBox.Text);
            int result;
            if (form.buf == EditMode.nvModel)
            {
                result = query.Insert(form.btn, transaction);
            }
            else if (form.buf == EditMode.nvEdit)
            {
                result = query.Update(form.btn, tableName, conditions, transaction);
            }
            else
            {
                result = query.Delete(form.btn, tableName, conditions, transaction);
            }

            if (result >= 0)
            {
                view.NeedsRefresh = connection.Commit(transaction);
                if (!view.NeedsRefresh)
                {
                    result = -1;
                }
                else if (!hasParentView)
                {
                    if (view.PendingAction == EditMode.nvModel)
                    {
                        identity.Id = IdBox.Text;
                        identity.SetTag(ValueBox.Text);
                        view.NeedsRefresh = hasParentView;
                    }
                    else
                    {
                        view.RefreshGrid();
                    }
                }
                else
                {
                    view.RefreshGrid();
                }
            }
            else
            {
                connection.Rollback(transaction);
            }

            query.FreeQuery();
            return result >= 0;
        }

        bool LoadForm()
        {
            if (form.buf == EditMode.nvEdit || form.buf == EditMode.nvDelete)
            {
                form.bud[form.IndexOf("Código")].Editor.IsEnabled = false;
            }

            if (form.buf == EditMode.nvDelete)
            {
                foreach (InputField field in form.bud)
                {
                    field.Editor.IsEnabled = false;
                }
            }

            return true;
        }

        public IdentityHolder GetRecord()
        {
            return identity;
        }
    }
}
