/*
 * Edits one record with a code, a name, a date and five amounts, in insert, update or delete mode
 * taken from the QueryView that opens the window. The constructor builds a FormController that
 * owns the fields and gives it callbacks: per-field validators, F1 lookup dialogs, a load handler
 * and a save handler. Validating the rate recomputes the net amount, and validating the net amount
 * splits it into paid and balance against a threshold and totals read from the database. Saving
 * writes all values in one transaction, refreshes the caller's grid after a commit, and after an
 * insert advances the date so the next entry can be typed.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;

namespace App.Records
{
	/// 
	/// Interaction logic for DetailedRecordEditWindow.xaml
	/// 
	public sealed partial class DetailedRecordEditWindow : BaseWindow
	{
		#region Properties - Fields

		// Fields
		private readonly CommonHelpers helpers = new CommonHelpers();
		/// <summary>
		/// The localizer's source and the database connection are both read from CommonHelpers
		/// shared values when the window is constructed; the connection is used by validation as
		/// well as saving.
		/// </summary>
		private readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));
		private FormController form;
		/// <summary>
		/// Kept after construction because SaveRecord sets its refresh flag and refreshes its grid.
		/// </summary>
		private readonly QueryView startupView;
		private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
		private readonly DataLookup lookup = new DataLookup();
		private readonly ReportBuilder reports = new ReportBuilder();

		#endregion


		#region Properties - Constructors

		//constructors
		public DetailedRecordEditWindow(QueryView strartupInfo)
		{
			// InitializeComponent must run first so the named controls exist before InitializeForm
			// binds them to fields.
			this.InitializeComponent();
			this.startupView = strartupInfo;
			this.InitializeForm(this.startupView);
		}

		#endregion

		private void InitializeForm(QueryView b)
		{
			// Three localized mode names, indexed by the integer value of PendingAction, so that
			// value must be 0, 1 or 2.
			string[] array = new string[]
			{
				this.localizer.Localize(StringTable.akd(-598084967)),
				this.localizer.Localize(StringTable.akd(-598084972)),
				this.localizer.Localize(StringTable.akd(-598084957))
			};
			this.Title = b.GetTitle() + StringTable.akd(-598194988) + array[(int)b.PendingAction];
			// The controller gets the table name, the owner window, the load and save callbacks,
			// the mode, and the panel and button it drives.
			this.form = new FormController
			{
				btn = StringTable.akd(-598083056),
				btw = this,
				bua = new LoadHandler(this.OnFormLoaded),
				buf = b.PendingAction,
				btz = new SaveHandler(this.SaveRecord),
				bub = this.messagePanel,
				buc = this.actionButton
			};
			// In insert mode text fields start empty and numeric fields start at 0; otherwise each
			// starts from the selected row. F1 on the code field, or its lookup button, opens the
			// code lookup.
			this.form.bud.Add(this.form.CreateField(StringTable.akd(-598122264), (b.PendingAction == EditMode.Insert) ? string.Empty : b.GetSelectedValue(StringTable.akd(-598122264)), new ValidationHandler(this.ValidateCode), this.codeLabel, this.codeBox, new List<ShortcutBinding2>
			{
				new ShortcutBinding2
				{
					key = Key.F1,
					handler = new KeyHandler(this.ShowCodeLookup),
					trigger = this.codeLookupButton
				}
			}, null));
			// The name field's initial value comes from ReportBuilder.SaveEntry rather than from
			// the selected row, and it always passes validation.
			this.form.bud.Add(this.form.CreateField(StringTable.akd(-598122266), this.reports.SaveEntry(StringTable.akd(-598187662), null, null, null), new ValidationHandler(this.form.AlwaysValid), this.nameLabel, this.nameBox, null, null));
			this.form.bud.Add(this.form.CreateField(StringTable.akd(-598122252), (b.PendingAction == EditMode.Insert) ? string.Empty : b.GetSelectedValue(StringTable.akd(-598122252)), new ValidationHandler(this.ValidateDate), this.dateLabel, this.dateBox, new List<ShortcutBinding2>
			{
				new ShortcutBinding2
				{
					key = Key.F1,
					handler = new KeyHandler(this.ShowDateLookup),
					trigger = this.dateLookupButton
				}
			}, null));
			// Amounts from the selected row are parsed with the locale's number format.
			this.form.bud.Add(this.form.CreateField(StringTable.akd(-598114762), (b.PendingAction == EditMode.Insert) ? 0.0 : this.helpers.ParseLocaleDouble(b.GetSelectedValue(StringTable.akd(-598114762))), new ValidationHandler(this.ValidateBaseAmount), this.baseAmountLabel, this.baseAmountBox, null, null));
			this.form.bud.Add(this.form.CreateField(StringTable.akd(-598115917), (b.PendingAction == EditMode.Insert) ? 0.0 : this.helpers.ParseLocaleDouble(b.GetSelectedValue(StringTable.akd(-598115917))), new ValidationHandler(this.ValidateRate), this.rateLabel, this.rateBox, null, null));
			this.form.bud.Add(this.form.CreateField(StringTable.akd(-598061983), (b.PendingAction == EditMode.Insert) ? 0.0 : this.helpers.ParseLocaleDouble(b.GetSelectedValue(StringTable.akd(-598061983))), new ValidationHandler(this.ValidateNetAmount), this.netAmountLabel, this.netAmountBox, null, null));
			this.form.bud.Add(this.form.CreateField(StringTable.akd(-598061953), (b.PendingAction == EditMode.Insert) ? 0.0 : this.helpers.ParseLocaleDouble(b.GetSelectedValue(StringTable.akd(-598061953))), new ValidationHandler(this.form.AlwaysValid), this.paidAmountLabel, this.paidAmountBox, null, null));
			this.form.bud.Add(this.form.CreateField(StringTable.akd(-598062067), (b.PendingAction == EditMode.Insert) ? 0.0 : this.helpers.ParseLocaleDouble(b.GetSelectedValue(StringTable.akd(-598062067))), new ValidationHandler(this.form.AlwaysValid), this.balanceLabel, this.balanceBox, null, null));
			this.form.Initialize();
		}

		/// <summary>
		/// Opens a modal selection dialog that fills codeBox and codeDescriptionBox; returns true
		/// whatever the user picks.
		/// </summary>
		private bool ShowCodeLookup()
		{
			LookupDialog lookupForm = new LookupDialog(StringTable.akd(-598095042), new List<DialogField>
			{
				new DialogField
				{
					bck = StringTable.akd(-598192960),
					bcl = this.codeBox
				},
				new DialogField
				{
					bck = StringTable.akd(-598180562),
					bcl = this.codeDescriptionBox
				}
			}, DialogMode.Select);
			lookupForm.Owner = this;
			lookupForm.ShowDialog();
			return true;
		}

		/// <summary>
		/// Checks through the lookup that the typed code exists and shows its description, then
		/// also requires the code's record to have a positive value in one numeric field; zero or a
		/// negative value fails with a status message.
		/// </summary>
		private bool ValidateCode()
		{
			List<QueryParameter> info = new List<QueryParameter>
			{
				new QueryParameter
				{
					Name = StringTable.akd(-598192960),
					Value = string.Empty
				}
			};
			string description;
			bool result = this.lookup.ExecuteLookupValue(this.form, StringTable.akd(-598122264), this.form.GetText(StringTable.akd(-598122264)), 5, ValidationMode.MustExist, StringTable.akd(-598204694), info, StringTable.akd(-598180562), out description);
			this.codeDescriptionBox.Text = description;
			if (result)
			{
				MyQuery myQuery = this.reports.CreateByCodeQuery(this.codeBox.Text, null);
				if (myQuery.Status)
				{
					// If the query did not succeed, the lookup result stands unchanged.
					result = (myQuery.FieldGetDouble(StringTable.akd(-598114636)) > 0.0);
					if (!result)
					{
						this.messagePanel.statusLabel.Text = this.localizer.Localize(StringTable.akd(-598062053));
					}
				}
				// Freed whether or not the query succeeded.
				myQuery.FreeQuery();
			}
			return result;
		}

		private bool ShowDateLookup()
		{
			LookupDialog lookupForm = new LookupDialog(StringTable.akd(-598187538), new List<DialogField>
			{
				new DialogField
				{
					bck = StringTable.akd(-598187528),
					bcl = this.dateBox
				},
				new DialogField
				{
					bck = StringTable.akd(-598122266),
					bcl = this.dateDescriptionBox
				}
			}, DialogMode.Select);
			lookupForm.Owner = this;
			lookupForm.ShowDialog();
			return true;
		}

		/// <summary>
		/// Same existence check as for the code, applied to the date field, with the found
		/// description shown next to it.
		/// </summary>
		private bool ValidateDate()
		{
			List<QueryParameter> info = new List<QueryParameter>
			{
				new QueryParameter
				{
					Name = StringTable.akd(-598187528),
					Value = string.Empty
				}
			};
			string text;
			bool result = this.lookup.ExecuteLookupValue(this.form, StringTable.akd(-598122252), this.form.GetText(StringTable.akd(-598122252)), 2, ValidationMode.MustExist, StringTable.akd(-598187644), info, StringTable.akd(-598187530), out text);
			this.dateDescriptionBox.Text = text;
			return result;
		}

		/// <summary>
		/// The base amount has no check of its own; the net amount is derived from it when the rate
		/// is validated.
		/// </summary>
		private bool ValidateBaseAmount()
		{
			return true;
		}

		/// <summary>
		/// Derives net = base - base / 100 * rate and writes it to the net field; for example base
		/// 200 and rate 15 give 200 - 2 * 15 = 170. Always valid.
		/// </summary>
		private bool ValidateRate()
		{
			double num = this.form.GetNumber(StringTable.akd(-598114762)) - this.form.GetNumber(StringTable.akd(-598114762)) / 100.0 * this.form.GetNumber(StringTable.akd(-598115917));
			this.form.SetValue(StringTable.akd(-598061983), num, 0);
			return true;
		}

		/// <summary>
		/// Splits the net amount into paid and balance. The threshold is a looked-up value times 12
		/// / 2, and the prior total is the sum of two fields from a query keyed by code, name and
		/// date, or 0 when that query fails.
		/// </summary>
		private bool ValidateNetAmount()
		{
			double num = this.helpers.ParseLocaleDouble(this.reports.LookupValue(StringTable.akd(-598169711), null)) * 12.0 / 2.0;
			double num2 = 0.0;
			double num3 = this.form.GetNumber(StringTable.akd(-598061983));
			MyConnect connection = this.connection;
			string text = StringTable.akd(-598062035);
			List<QueryParameter> info = new List<QueryParameter>
			{
				new QueryParameter
				{
					Name = StringTable.akd(-598122264),
					Value = this.form.GetText(StringTable.akd(-598122264))
				},
				new QueryParameter
				{
					Name = StringTable.akd(-598122266),
					Value = this.form.GetText(StringTable.akd(-598122266))
				},
				new QueryParameter
				{
					Name = StringTable.akd(-598122252),
					Value = this.form.GetText(StringTable.akd(-598122252))
				}
			};
			MyQuery myQuery = connection.AddQuery(text, info, true);
			if (myQuery.Status)
			{
				num2 = myQuery.FieldGetDouble(StringTable.akd(-598208387)) + myQuery.FieldGetDouble(StringTable.akd(-598062265));
			}
			// Example with threshold 600 and net 200: prior 100 stays under it even with this
			// entry (600 > 300), so paid 0 and balance 200; prior 600 already reaches it, so paid
			// 200 and balance 0; prior 500 crosses it, so paid 200 + 500 - 600 = 100 and balance
			// 100.
			if (num > num2 + num3)
			{
				this.form.SetValue(StringTable.akd(-598061953), 0.0, 0);
				this.form.SetValue(StringTable.akd(-598062067), num3, 0);
			}
			else if (num2 >= num)
			{
				this.form.SetValue(StringTable.akd(-598061953), num3, 0);
				this.form.SetValue(StringTable.akd(-598062067), 0.0, 0);
			}
			else
			{
				// Balance here simplifies to threshold - prior, so paid plus balance always equals
				// net.
				this.form.SetValue(StringTable.akd(-598061953), num3 + num2 - num, 0);
				this.form.SetValue(StringTable.akd(-598062067), num3 - (num3 + num2 - num), 0);
			}
			myQuery.FreeQuery();
			return true;
		}

		/// <summary>
		/// Fills both description boxes from the current code and date and loads the notes box,
		/// then locks controls by mode: update and delete lock code, name, date and both lookup
		/// buttons, and delete also locks the five amounts.
		/// </summary>
		private bool OnFormLoaded()
		{
			this.codeDescriptionBox.Text = this.reports.ReadQueryValue(StringTable.akd(-598204694), StringTable.akd(-598192960), this.codeBox.Text, StringTable.akd(-598180562), null);
			this.dateDescriptionBox.Text = this.reports.ReadQueryValue(StringTable.akd(-598187644), StringTable.akd(-598187528), this.dateBox.Text, StringTable.akd(-598187530), null);
			DataLookup dataLookup = new DataLookup();
			string text;
			DialogService.SetRichText(this.notesBox, dataLookup.FetchField(StringTable.akd(-598082091), out text), StringTable.akd(-598084538));
			if (this.form.buf == EditMode.Update || this.form.buf == EditMode.Delete)
			{
				this.codeBox.IsEnabled = false;
				this.nameBox.IsEnabled = false;
				this.dateBox.IsEnabled = false;
				this.codeLookupButton.IsEnabled = false;
				this.dateLookupButton.IsEnabled = false;
				if (this.form.buf == EditMode.Delete)
				{
					this.baseAmountBox.IsEnabled = false;
					this.rateBox.IsEnabled = false;
					this.netAmountBox.IsEnabled = false;
					this.paidAmountBox.IsEnabled = false;
					this.balanceBox.IsEnabled = false;
				}
			}
			return true;
		}




		/// <summary>
		/// Key fields are put only on insert; update and delete find the row through the same code,
		/// name and date parameters and condition used to open the query.
		/// </summary>
		private bool SaveRecord()
		{
			bool flag = this.form.buf == EditMode.Insert;
			string text = StringTable.akd(-598062231);
			string str = StringTable.akd(-598062327);
			List<QueryParameter> info = new List<QueryParameter>
			{
				new QueryParameter
				{
					Name = StringTable.akd(-598122264),
					Value = this.codeBox.Text
				},
				new QueryParameter
				{
					Name = StringTable.akd(-598122266),
					Value = this.nameBox.Text
				},
				new QueryParameter
				{
					Name = StringTable.akd(-598122252),
					Value = this.dateBox.Text
				}
			};
			DbTransaction transaction = this.connection.BeginTransaction();
			MyQuery myQuery = this.connection.AddQuery(transaction, text + str, info, true);
			myQuery.ClearFieldsInfo();
			if (this.form.buf == EditMode.Insert)
			{
				myQuery.FieldPut(StringTable.akd(-598122264), this.codeBox.Text);
				myQuery.FieldPut(StringTable.akd(-598122266), this.nameBox.Text);
				myQuery.FieldPut(StringTable.akd(-598122252), this.dateBox.Text);
			}
			myQuery.FieldPut(StringTable.akd(-598114762), this.form.GetNumber(StringTable.akd(-598114762)), 0, false);
			myQuery.FieldPut(StringTable.akd(-598115917), this.form.GetNumber(StringTable.akd(-598115917)), 0, false);
			myQuery.FieldPut(StringTable.akd(-598061983), this.form.GetNumber(StringTable.akd(-598061983)), 0, false);
			myQuery.FieldPut(StringTable.akd(-598061953), this.form.GetNumber(StringTable.akd(-598061953)), 0, false);
			myQuery.FieldPut(StringTable.akd(-598062067), this.form.GetNumber(StringTable.akd(-598062067)), 0, false);
			bool flag2;
			if (this.form.buf == EditMode.Insert)
			{
				// Each operation counts as successful when it returns zero or more.
				flag2 = (myQuery.Insert(this.form.btn, transaction) >= 0);
			}
			else if (this.form.buf == EditMode.Update)
			{
				flag2 = (myQuery.Update(this.form.btn, str, info, transaction) >= 0);
			}
			else
			{
				flag2 = (myQuery.Delete(this.form.btn, str, info, transaction) >= 0);
			}
			if (flag2)
			{
				// The commit result becomes the caller's refresh flag, so the grid is refreshed
				// only after a successful commit.
				this.startupView.NeedsRefresh = this.connection.Commit(transaction);
				if (this.startupView.NeedsRefresh)
				{
					this.startupView.RefreshGrid();
				}
				// After an insert with a date below 12, the form moves to the next date ("03"
				// becomes "04"), clears the amounts except the rate, and focuses the base amount;
				// at 12 or above the form is left as it is.
				if (this.form.buf == EditMode.Insert && this.helpers.ParseIntOrZero(this.dateBox.Text) < 12)
				{
					this.dateBox.Text = this.helpers.PadNumber(this.helpers.ParseIntOrZero(this.dateBox.Text) + 1, 2);
					this.dateDescriptionBox.Text = this.reports.ReadQueryValue(StringTable.akd(-598187644), StringTable.akd(-598187528), this.dateBox.Text, StringTable.akd(-598187530), null);
					this.baseAmountBox.Text = string.Empty;
					this.netAmountBox.Text = string.Empty;
					this.paidAmountBox.Text = string.Empty;
					this.balanceBox.Text = string.Empty;
					this.baseAmountBox.Focus();
				}
			}
			else
			{
				// A failed write rolls back the whole transaction.
				this.connection.Rollback(transaction);
			}
			myQuery.FreeQuery();
			// True only for a successful update or delete; an insert returns false even when it
			// was saved.
			return this.form.buf != EditMode.Insert && flag2;
		}
	}
}
