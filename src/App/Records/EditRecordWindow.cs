using System.Collections.Generic;

namespace App.Records
{
	public sealed partial class EditRecordWindow : BaseWindow
	{
		public EditRecordWindow(QueryView view)
		{
			this.InitializeComponent();
			if (view != null)
			{
				this.queryView = view;
				this.hasView = true;
			}
			else
			{
				this.queryView = new QueryView(this, this.strings.Localize(StringTable.akd(-598049076)))
				{
					PendingAction = EditMode.AddNew
				};
				this.hasView = false;
			}
			this.Setup(this.queryView);
		}

		private void Setup(QueryView view)
		{
			string[] array = new string[]
			{
				this.strings.Localize(StringTable.akd(-598084967)),
				this.strings.Localize(StringTable.akd(-598084972)),
				this.strings.Localize(StringTable.akd(-598084957))
			};
			base.Title = string.Concat(new string[]
			{
				view.GetTitle(),
				" - ",
				array[(int)view.PendingAction]
			});
			this.form = new FormController
			{
				btn = "WIP_LINE_INFO",
				btw = this,
				bua = new LoadHandler(this.OnRetrieved),
				buf = view.PendingAction,
				btz = new SaveHandler(this.SaveRecord),
				bub = this.Lookup,
				buc = this.SaveButton
			};
			this.form.bud.Add(this.form.CreateField("LINE_CD", (view.PendingAction == EditMode.AddNew) ? string.Empty : view.GetSelectedValue("LINE_CD"), new ValidationHandler(this.CheckUnique), this.IdLabel, this.IdBox, null, null));
			this.form.bud.Add(this.form.CreateField("LINE_NM", (view.PendingAction == EditMode.AddNew) ? string.Empty : view.GetSelectedValue("LINE_NM"), new ValidationHandler(this.form.ValidateRequired), this.NameLabel, this.NameBox, null, null));
			this.form.bud.Add(this.form.CreateField("LOT_QTY", (view.PendingAction == EditMode.AddNew) ? string.Empty : view.GetSelectedValue("LOT_QTY"), new ValidationHandler(this.form.AlwaysValid), this.CodeLabel, this.CodeBox, null, null));
			this.form.bud.Add(this.form.CreateField("LOT_NO_RULE", (view.PendingAction == EditMode.AddNew) ? string.Empty : view.GetSelectedValue("LOT_NO_RULE"), new ValidationHandler(this.form.AlwaysValid), this.AmountLabel, this.AmountBox, null, null));
			this.form.bud.Add(this.form.CreateField("MODEL_CD", (view.PendingAction == EditMode.AddNew) ? string.Empty : view.GetSelectedValue("MODEL_CD"), new ValidationHandler(this.form.AlwaysValid), this.DateLabel, this.DateBox, null, null));
			this.form.Initialize();
		}

		private bool CheckUnique()
		{
			List<QueryParameter> list = new List<QueryParameter>();
			QueryParameter parameter = new QueryParameter();
			parameter.Name = "LINE_CD";
			parameter.Value = string.Empty;
			list.Add(parameter);
			return this.lookup.ExecuteUpdate(this.form, "LINE_CD", this.form.GetText("LINE_CD"), 1, ValidationMode.Unique, this.form.btn, list);
		}

		private bool SaveRecord()
		{
			Shared.MyQuery query;
			DbTransaction transaction;
			int count;
			string where = StringTable.akd(-598049037);
			List<QueryParameter> parameters = new List<QueryParameter>();
			QueryParameter parameter = new QueryParameter();
			parameter.Name = "LINE_CD";
			parameter.Value = this.IdBox.Text;
			parameters.Add(parameter);
			query = this.connection.AddQuery(StringTable.akd(-598049145) + where, parameters, true);
			transaction = this.connection.BeginTransaction();
			query.ClearFieldsInfo();
			if (this.form.buf == EditMode.AddNew)
			{
				query.FieldPut("LINE_CD", this.IdBox.Text);
			}
			query.FieldPut("LINE_NM", this.NameBox.Text);
			query.FieldPut("LOT_QTY", this.helpers.LocalizeDecimalSeparator(this.CodeBox.Text));
			query.FieldPut("LOT_NO_RULE", this.helpers.LocalizeDecimalSeparator(this.AmountBox.Text));
			query.FieldPut("MODEL_CD", this.helpers.LocalizeDecimalSeparator(this.DateBox.Text));
			if (this.form.buf == EditMode.AddNew)
			{
				count = query.Insert(this.form.btn, transaction);
			}
			else if (this.form.buf == EditMode.Edit)
			{
				count = query.Update(this.form.btn, where, parameters, transaction);
			}
			else
			{
				count = query.Delete(this.form.btn, where, parameters, transaction);
			}
			if (count >= 0)
			{
				this.queryView.NeedsRefresh = this.connection.Commit(transaction);
				if (!this.queryView.NeedsRefresh)
				{
					count = -1;
				}
				else if (!this.hasView && this.queryView.PendingAction == EditMode.AddNew)
				{
					this.result.Id = this.IdBox.Text;
					this.result.SetTag(this.NameBox.Text);
					this.queryView.NeedsRefresh = this.hasView;
				}
				else
				{
					this.queryView.RefreshGrid();
				}
			}
			else
			{
				this.connection.Rollback(transaction);
			}
			query.FreeQuery();
			return count >= 0;
		}

		private bool OnRetrieved()
		{
			if (this.form.buf == EditMode.Edit || this.form.buf == EditMode.Delete)
			{
				this.form.bud[this.form.IndexOf("LINE_CD")].Editor.IsEnabled = false;
				if (this.form.buf == EditMode.Delete)
				{
					foreach (InputField field in this.form.bud)
					{
						field.Editor.IsEnabled = false;
					}
				}
			}
			return true;
		}

		public IdentityHolder GetEditResult()
		{
			return this.result;
		}

		private readonly CommonHelpers helpers = new CommonHelpers();

		private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));

		private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));

		private readonly DataLookup lookup = new DataLookup();

		private readonly IdentityHolder result = new IdentityHolder();

		private readonly QueryView queryView;

		private readonly bool hasView;

		private FormController form;
	}
}
