/*
 * Inserts, edits or deletes one two-field record, working either for a supplied parent QueryView
 * or, when none is given, for its own view set to insert. The constructor picks the view, and
 * SetupForm then builds a FormController and its two fields from the view's pending action and
 * selected row. The controller calls PrepareFields on load and Save on submit. Save writes through
 * a shared connection in a single transaction, then commits or rolls back, and either refreshes
 * the grid or fills the result that GetResult returns.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Shared;

namespace App.Records
{
	public sealed partial class RecordEditWindow26 : BaseWindow
	{
		
		
		public RecordEditWindow26(QueryView parentView)
		
		{
			InitializeComponent();
			// With no parent view, a private view in insert mode is created, and hasParentView
			// later decides whether Save refreshes a grid or fills the result.
			if (parentView == null)
			{
				view = new QueryView(this, strings.Localize(StringTable.Get(-598053285))) { PendingAction = EditMode.Insert };
				hasParentView = false;
			}
			else
			{
				view = parentView;
				hasParentView = true;
			}
			SetupForm(view);
		}
		
		private void SetupForm(QueryView I)
		{
			string text;
			// The array is indexed by (int)PendingAction for the title suffix, so any mode value
			// outside 0 to 2 would throw here.
			string[] array = new string[] { this.strings.Localize(StringTable.Get(-598084967)), this.strings.Localize(StringTable.Get(-598084972)), this.strings.Localize(StringTable.Get(-598084957)) };
			// In insert mode both fields start empty; otherwise they are read from the view's
			// selected row.
			if (I.PendingAction == EditMode.Insert)
			{
				text = string.Empty;
			}
			else
			{
				text = I.GetSelectedValue(StringTable.Get(-598093022));
			}
			base.Title = I.GetTitle() + StringTable.Get(-598194988) + array[(int)I.PendingAction];
			this.form = new FormController
			{
				TableName = StringTable.Get(-598093008),
				Window = this,
				LoadCallback = new LoadHandler(this.PrepareFields),
				Mode = I.PendingAction,
				SaveCallback = new SaveHandler(this.Save),
				InfoPanel = this.LookupControl,
				SubmitButton = this.SubmitButton
			};
			// The first field is checked by ValidateCode and gets an F1 shortcut that opens
			// ShowLookup.
			this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598093022), text, new ValidationHandler(this.ValidateCode), this.FieldLabel1, this.FieldInput1, new List<ShortcutBinding2> { new ShortcutBinding2
			{
				key = Key.F1,
				handler = new KeyHandler(this.ShowLookup)
			} }, null));
			this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598092851), (I.PendingAction == EditMode.Insert) ? string.Empty : I.GetSelectedValue(StringTable.Get(-598092851)), new ValidationHandler(this.form.ValidateRequired), this.FieldLabel2, this.FieldInput2, null, null));
			this.form.Initialize();
		}
		
		private bool ShowLookup()
		{
			// The modal lookup dialog receives FieldInput1. The method returns true whatever the
			// dialog outcome.
			LookupDialog lookupDialog = new LookupDialog(StringTable.Get(-598093016), new List<string> { StringTable.Get(-598093022) }, this.FieldInput1, DialogMode.Select)
			{
				Owner = this
			};
			lookupDialog.ShowDialog();
			return true;
		}
		
		private bool ValidateCode()
		{
			// The bool returned by lookup.ExecuteUpdate is the validation result, built from the
			// first field's caption, the table name and a parameter with an empty value.
			return this.lookup.ExecuteUpdate(this.form, StringTable.Get(-598093022), this.form.GetCaption(StringTable.Get(-598093022)), 2, ValidationMode.Default, this.form.TableName, new List<QueryParameter> { new QueryParameter
			{
				Name = StringTable.Get(-598093022),
				Value = string.Empty
			} });
		}
		
		private bool Save()
		{
			// text is appended to the query and reused as the condition argument of Update and
			// Delete, each bound to the first input's value.
			string text = StringTable.Get(-598053292);
			MyQuery myQuery = this.connection.AddQuery(StringTable.Get(-598053256) + text, new List<QueryParameter>
			{
				new QueryParameter
				{
					Name = StringTable.Get(-598093022),
					Value = this.FieldInput1.Text
				}
			}, true);
			// All writes share this one transaction, which is committed only when num is zero or
			// more and is otherwise rolled back.
			DbTransaction transaction = this.connection.BeginTransaction();
			myQuery.ClearFieldsInfo();
			// The key field is written only on insert; in edit mode it is only matched through the
			// parameter, and PrepareFields disables it.
			if (this.form.Mode == EditMode.Insert)
			{
				myQuery.FieldPut(StringTable.Get(-598093022), this.FieldInput1.Text);
			}
			myQuery.FieldPut(StringTable.Get(-598092851), this.FieldInput2.Text);
			int num;
			if (this.form.Mode == EditMode.Insert)
			{
				num = myQuery.Insert(this.form.TableName, transaction);
			}
			else if (this.form.Mode == EditMode.Edit)
			{
				num = myQuery.Update(this.form.TableName, text, new List<QueryParameter>
				{
					new QueryParameter
					{
						Name = StringTable.Get(-598093022),
						Value = this.FieldInput1.Text
					}
				}, transaction);
			}
			else if (this.lookup.ExecuteDelete(transaction, this.form, this.form.GetCaption(StringTable.Get(-598093022)) + StringTable.Get(-598181267) + this.FieldInput1.Text, StringTable.Get(-598093502), new List<QueryParameter> { new QueryParameter
			{
				Name = StringTable.Get(-598115828),
				Value = this.FieldInput1.Text
			} }))
			{
				// The row is deleted only when ExecuteDelete returns true; otherwise num becomes
				// -1 and the transaction is rolled back.
				num = myQuery.Delete(this.form.TableName, text, new List<QueryParameter>
				{
					new QueryParameter
					{
						Name = StringTable.Get(-598093022),
						Value = this.FieldInput1.Text
					}
				}, transaction);
			}
			else
			{
				num = -1;
			}
			// For example, an Update that returns 0 still counts as success and commits, because
			// the test is num >= 0.
			if (num >= 0)
			{
				this.view.NeedsRefresh = this.connection.Commit(transaction);
				// The grid is refreshed when there is a parent view or the mode is not insert. A
				// standalone insert instead stores both inputs in result and leaves NeedsRefresh
				// false.
				if (this.hasParentView || this.view.PendingAction != EditMode.Insert)
				{
					this.view.RefreshGrid();
				}
				else
				{
					this.result.Id = this.FieldInput1.Text;
					this.result.SetTag(this.FieldInput2.Text);
					this.view.NeedsRefresh = this.hasParentView;
				}
			}
			else
			{
				this.connection.Rollback(transaction);
			}
			// FreeQuery runs on both paths, and the bool returned reports success to the
			// controller's save callback.
			myQuery.FreeQuery();
			return num >= 0;
		}
		
		private bool PrepareFields()
		{
			// Edit locks only the key field, while Delete locks every field.
			if (this.form.Mode == EditMode.Edit || this.form.Mode == EditMode.Delete)
			{
				this.form.Fields[this.form.IndexOfField(StringTable.Get(-598093022))].Editor.IsEnabled = false;
				if (this.form.Mode == EditMode.Delete)
				{
					foreach (InputField field in this.form.Fields)
					{
						field.Editor.IsEnabled = false;
					}
				}
			}
			return true;
		}
		
		/// <summary>
		/// Returns the same IdentityHolder instance, which Save fills only after a standalone
		/// insert succeeds.
		/// </summary>
		public IdentityHolder GetResult()
		{
			return this.result;
		}
		
		private readonly QueryView view;
		
		private FormController form;
		
		private readonly bool hasParentView;
		
		/// <summary>
		/// connection and strings are read from shared values by field initializers, which run
		/// before the constructor body.
		/// </summary>
		private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
		
		private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
		
		private readonly DataLookup lookup = new DataLookup();
		
		private readonly IdentityHolder result = new IdentityHolder();
	}
}
