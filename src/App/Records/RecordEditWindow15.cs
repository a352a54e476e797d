/*
 * Edits one record with four fields through a FormController. The record is either the row
 * selected in a parent QueryView or, with no parent, a new stand-alone insert. The constructor
 * chooses the view and its pending action, and InitializeForm builds the fields with their
 * validators and passes LoadRecord and Save to the controller as callbacks. Save writes the record
 * inside one transaction. After a stand-alone insert, GetResult returns the saved id and name; in
 * the other cases a successful save refreshes the parent grid.
 */
using System.Collections.Generic;

namespace App.Records
{
	public sealed partial class RecordEditWindow15 : BaseWindow
	{
		private readonly CommonHelpers helpers = new CommonHelpers();

		private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));

		private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));

		private readonly DataLookup lookup = new DataLookup();

		/// <summary>
		/// Filled only by Save after a successful stand-alone insert; in every other case it stays
		/// as constructed.
		/// </summary>
		private readonly IdentityHolder result = new IdentityHolder();

		private readonly QueryView view;

		private FormController form;

		/// <summary>
		/// True when the window works on a caller's view. False means the view was created here in
		/// insert mode, which changes what Save does after commit.
		/// </summary>
		private readonly bool hasParent;

		public RecordEditWindow15(QueryView parentView)
		{
			InitializeComponent();
			if (parentView != null)
			{
				view = parentView;
				hasParent = true;
			}
			else
			{
				view = new QueryView(this, strings.Localize(StringTable.akd(-598049432)))
				{
					PendingAction = EditMode.Insert
				};
				hasParent = false;
			}
			InitializeForm(view);
		}

		private void InitializeForm(QueryView source)
		{
			string[] array = new string[3]
			{
				strings.Localize(StringTable.akd(-598084967)),
				strings.Localize(StringTable.akd(-598084972)),
				strings.Localize(StringTable.akd(-598084957))
			};
			// The pending action's integer value indexes the three-entry caption array, so it must
			// be 0 to 2 or this line throws.
			Title = source.GetTitle() + StringTable.akd(-598194988) + array[(int)source.PendingAction];
			form = new FormController
			{
				btn = StringTable.akd(-598091312),
				btw = this,
				bua = LoadRecord,
				buf = source.PendingAction,
				btz = Save,
				bub = itemListPanel,
				buc = saveButton
			};
			// On insert every field starts empty. For edit and delete, each value is read from the
			// view's selected row under the same key the field is registered with.
			form.bud.Add(form.CreateField(StringTable.akd(-598091461), (source.PendingAction == EditMode.Insert) ? string.Empty : source.GetSelectedValue(StringTable.akd(-598091461)), new ValidationHandler(ValidateId), idLabel, idBox, null, null));
			form.bud.Add(form.CreateField(StringTable.akd(-598091319), (source.PendingAction == EditMode.Insert) ? string.Empty : source.GetSelectedValue(StringTable.akd(-598091319)), new ValidationHandler(form.ValidateRequired), nameLabel, nameBox, null, null));
			form.bud.Add(form.CreateField(StringTable.akd(-598049435), (source.PendingAction == EditMode.Insert) ? string.Empty : source.GetSelectedValue(StringTable.akd(-598049435)), new ValidationHandler(form.AlwaysValid), priceLabel, priceBox, null, null));
			form.bud.Add(form.CreateField(StringTable.akd(-598049421), (source.PendingAction == EditMode.Insert) ? string.Empty : source.GetSelectedValue(StringTable.akd(-598049421)), new ValidationHandler(form.AlwaysValid), quantityLabel, quantityBox, null, null));
			form.Initialize();
		}

		private bool ValidateId()
		{
			List<QueryParameter> list = new List<QueryParameter>();
			list.Add(new QueryParameter
			{
				Name = StringTable.akd(-598091461),
				Value = string.Empty
			});
			// The check runs through the lookup on the id box's current text, with the id key used
			// as both the field name and the parameter name.
			return lookup.ExecuteUpdate(form, StringTable.akd(-598091461), form.GetText(StringTable.akd(-598091461)), 3, ValidationMode.Normal, form.btn, list);
		}

		private bool Save()
		{
			string txt = StringTable.akd(-598049535);
			List<QueryParameter> list = new List<QueryParameter>();
			list.Add(new QueryParameter
			{
				Name = StringTable.akd(-598091461),
				Value = idBox.Text
			});
			// The id parameter is the key for Update and Delete. Insert does not get it that way;
			// it receives the id as a field below.
			Shared.MyQuery myQuery = connection.AddQuery(StringTable.akd(-598049515) + txt, list, true);
			DbTransaction transaction = connection.BeginTransaction();
			myQuery.ClearFieldsInfo();
			// The id is written only on insert, and LoadRecord disables the id editor for edit and
			// delete, so an existing id is never changed.
			if (form.buf == EditMode.Insert)
			{
				myQuery.FieldPut(StringTable.akd(-598091461), idBox.Text);
			}
			myQuery.FieldPut(StringTable.akd(-598091319), nameBox.Text);
			// Price and quantity pass through LocalizeDecimalSeparator before being stored.
			myQuery.FieldPut(StringTable.akd(-598049435), helpers.LocalizeDecimalSeparator(priceBox.Text));
			myQuery.FieldPut(StringTable.akd(-598049421), helpers.LocalizeDecimalSeparator(quantityBox.Text));
			// Insert runs Insert and Edit runs Update; any other action falls through to Delete. A
			// negative count marks failure.
			int num = (form.buf != EditMode.Insert) ? ((form.buf != EditMode.Edit) ? myQuery.Delete(form.btn, txt, list, transaction) : myQuery.Update(form.btn, txt, list, transaction)) : myQuery.Insert(form.btn, transaction);
			if (num >= 0)
			{
				view.NeedsRefresh = connection.Commit(transaction);
				// A failed commit turns the outcome into failure, so Save returns false and does
				// not roll back.
				if (!view.NeedsRefresh)
				{
					num = -1;
				}
				else if (!hasParent && view.PendingAction == EditMode.Insert)
				{
					// Stand-alone insert: the new id and name go to the result for GetResult, and
					// NeedsRefresh is set back to false because no caller's grid exists to
					// refresh.
					result.Id = idBox.Text;
					result.SetTag(nameBox.Text);
					view.NeedsRefresh = hasParent;
				}
				else
				{
					view.RefreshGrid();
				}
			}
			else
			{
				// Only a negative count from the write reaches the rollback.
				connection.Rollback(transaction);
			}
			// The query is freed on both outcomes, after the commit or the rollback.
			myQuery.FreeQuery();
			return num >= 0;
		}

		private bool LoadRecord()
		{
			if (form.buf == EditMode.Edit || form.buf == EditMode.Delete)
			{
				form.bud[form.IndexOf(StringTable.akd(-598091461))].Editor.IsEnabled = false;
				if (form.buf == EditMode.Delete)
				{
					foreach (InputField item in form.bud)
					{
						item.Editor.IsEnabled = false;
					}
				}
			}
			return true;
		}

		public IdentityHolder GetResult()
		{
			return result;
		}
	}
}
