/*
 * Edits a record with a code and a name, in insert, update or delete mode. It can be opened from a
 * QueryView or on its own; in the second case it builds its own insert-mode view and, after
 * saving, hands the new code and name to the caller through GetIdentity. Validation requires that
 * the code does not exist yet, and a delete first runs a lookup-based delete step in the same
 * transaction.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Shared;

namespace App.Records {
	/// 
	/// Interaction logic for RecordEditWindow6.xaml
	/// 
	public sealed partial class RecordEditWindow6 : BaseWindow
	{
		private readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));
		private FormController form;
		/// <summary>
		/// True only when a QueryView was passed in; after a saved insert it decides between
		/// refreshing a grid and filling the identity.
		/// </summary>
		private readonly bool hasStartupInfo;
		private readonly QueryView startupView;
		private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
		private readonly DataLookup lookup = new DataLookup();
		private readonly IdentityHolder identity = new IdentityHolder();

		//constructors
		public RecordEditWindow6(QueryView strartupInfo)
		{
			this.InitializeComponent();
			if (strartupInfo != null)
			{
				this.startupView = strartupInfo;
				this.hasStartupInfo = true;
			}
			else
			{
				// Without a caller's view, a local one in insert mode is created so the rest of
				// the window works the same way.
				this.startupView = new QueryView(this, this.localizer.Localize(StringTable.akd(-598053171)))
				{
					PendingAction = EditMode.Insert
				};
				this.hasStartupInfo = false;
			}

			this.InitializeForm(this.startupView);
		}

		private void InitializeForm(QueryView strartupInfo)
		{
			string empty;
			string[] str = new string[]
			{
				this.localizer.Localize(StringTable.akd(-598084967)),
				this.localizer.Localize(StringTable.akd(-598084972)),
				this.localizer.Localize(StringTable.akd(-598084957))
			};
			// The code starts empty on insert and from the selected row otherwise.
			if (strartupInfo.PendingAction == EditMode.Insert)
			{
				empty = string.Empty;
			}
			else
			{
				empty = strartupInfo.GetSelectedValue(StringTable.akd(-598053178));
			}

			this.Title = strartupInfo.GetTitle() + StringTable.akd(-598194988) + str[(int)strartupInfo.PendingAction];
			this.form = new FormController
			{
				btn = StringTable.akd(-598053164),
				btw = this,
				bua = new LoadHandler(this.OnFormLoaded),
				buf = strartupInfo.PendingAction,
				btz = new SaveHandler(this.SaveRecord),
				bub = this.messagePanel,
				buc = this.actionButton
			};
			// F1 on the code opens its lookup; the code is checked against existing records, while
			// the name only has to be filled.
			this.form.bud.Add(this.form.CreateField(StringTable.akd(-598053178), empty, new ValidationHandler(this.ValidateCode), this.codeLabel, this.codeBox, new List<ShortcutBinding2>
			{
				new ShortcutBinding2
				{
					key = Key.F1,
					handler = new KeyHandler(this.ShowCodeLookup)
				}
			}, null));
			this.form.bud.Add(this.form.CreateField(StringTable.akd(-598053151), (strartupInfo.PendingAction == EditMode.Insert) ? string.Empty : strartupInfo.GetSelectedValue(StringTable.akd(-598053151)), new ValidationHandler(this.form.ValidateRequired), this.nameLabel, this.nameBox, null, null));
			this.form.Initialize();
		}

		/// <summary>
		/// Modal dialog that writes the selected code into codeBox; always returns true.
		/// </summary>
		private bool ShowCodeLookup()
		{
			LookupDialog lookupForm = new LookupDialog(StringTable.akd(-598053121), new List<string>
			{
				StringTable.akd(-598053178)
			}, this.codeBox, DialogMode.Select);
			lookupForm.Owner = this;
			lookupForm.ShowDialog();
			return true;
		}

		private bool ValidateCode()
		{
			List<QueryParameter> info = new List<QueryParameter>
			{
				new QueryParameter
				{
					Name = StringTable.akd(-598053178),
					Value = string.Empty
				}
			};
			// Passes only when the typed code is not already in the table, so an insert with a
			// duplicate code is rejected.
			return this.lookup.ExecuteUpdate(this.form, StringTable.akd(-598053178), this.form.GetText(StringTable.akd(-598053178)), 5, ValidationMode.MustNotExist, this.form.btn, info);
		}

		/// <summary>
		/// Inserts, updates or deletes the record in one transaction and returns true only when
		/// both the write and the commit succeed.
		/// </summary>
		private bool SaveRecord()
		{
			string text = StringTable.akd(-598053239);
			List<QueryParameter> info = new List<QueryParameter>
			{
				new QueryParameter
				{
					Name = StringTable.akd(-598053178),
					Value = this.codeBox.Text
				}
			};
			MyQuery myQuery= this.connection.AddQuery(StringTable.akd(-598053219) + text, info, true);
			DbTransaction transaction = this.connection.BeginTransaction();
			myQuery.ClearFieldsInfo();
			if (this.form.buf == EditMode.Insert)
			{
				myQuery.FieldPut(StringTable.akd(-598053178), this.codeBox.Text);
			}

			myQuery.FieldPut(StringTable.akd(-598053151), this.nameBox.Text);
			int num;
			if (this.form.buf == EditMode.Insert)
			{
				num = myQuery.Insert(this.form.btn, transaction);
			}
			else if (this.form.buf == EditMode.Update)
			{
				num = myQuery.Update(this.form.btn, text, info, transaction);
			}
			else if (this.lookup.ExecuteDelete(transaction, this.form, this.form.GetText(StringTable.akd(-598053178)) + StringTable.akd(-598181267) + this.codeBox.Text, StringTable.akd(-598204694), new List<QueryParameter>
			{
				new QueryParameter
				{
					Name = StringTable.akd(-598127529),
					Value = this.codeBox.Text
				}
			}))
			{
				// The delete goes ahead only when the ExecuteDelete step, run in the same
				// transaction with the code as its parameter, returns true; otherwise num is -1
				// and the transaction is rolled back.
				num = myQuery.Delete(this.form.btn, text, info, transaction);
			}
			else
			{
				num = -1;
			}

			if (num >= 0)
			{
				// A failed commit sets the result to -1 so the method reports failure.
				this.startupView.NeedsRefresh = this.connection.Commit(transaction);
				if (!this.startupView.NeedsRefresh)
				{
					num = -1;
				}
				else if (!this.hasStartupInfo && this.startupView.PendingAction == EditMode.Insert)
				{
					// Standalone insert: the saved code and name are kept for GetIdentity, and the
					// refresh flag is reset to false because there is no caller grid.
					this.identity.Id = this.codeBox.Text;
					this.identity.SetTag(this.nameBox.Text);
					this.startupView.NeedsRefresh = this.hasStartupInfo;
				}
				else
				{
					this.startupView.RefreshGrid();
				}
			}
			else
			{
				this.connection.Rollback(transaction);
			}

			myQuery.FreeQuery();
			return num >= 0;
		}

		private bool OnFormLoaded()
		{
			if (this.form.buf == EditMode.Update || this.form.buf == EditMode.Delete)
			{
				// Update locks only the code; delete locks every field.
				this.form.bud[this.form.IndexOf(StringTable.akd(-598053178))].Editor.IsEnabled = false;
				if (this.form.buf == EditMode.Delete)
				{
					foreach (InputField current in this.form.bud)
					{
						current.Editor.IsEnabled = false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Holds values only after a standalone insert has been committed.
		/// </summary>
		public IdentityHolder GetIdentity()
		{
			return this.identity;
		}
	}
}
