/*
 * A WPF dialog that adds, edits or views one record holding a code, year, month, type, start and
 * end day and a note, and writes it to the database inside a transaction. The constructor runs
 * LoadDialog, which reads the parent QueryView's selected row, keeps copies of its key values and
 * registers each field with a FormController along with its validator and F1 lookup. The
 * controller then calls back into SetupDialog on load and SaveRecord on save. The validators check
 * entries against lookup tables, reject day ranges that overlap other records and cap a percentage
 * total. After a commit, the parent grid is refreshed only while its selection still matches the
 * saved key values.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;

namespace App.Records {
	public sealed partial class BookingEditWindow : BaseWindow {
		/// <summary>
		/// Owns the field list, mode and save flow; it is built in LoadDialog, and the validators
		/// read field text through it.
		/// </summary>
		private FormController controller;
		private readonly QueryView queryView;
		/// <summary>
		/// Holds the selected row's values only while LoadDialog builds the fields; it is freed
		/// before the method returns.
		/// </summary>
		private Shared.MyQuery recordQuery;
		private List<LookupItem> typeOptions;

		// Copies of the key values, compared with the parent view after saving
		private string savedCode, savedDesc, savedEDesc, savedAbbr;

		/// <summary>
		/// Shared connection stored under "sql"; SaveRecord opens, commits or rolls back its
		/// transaction.
		/// </summary>
		private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue("sql");
		private readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));
		private readonly CommonHelpers helpers = new CommonHelpers();
		private readonly ReportBuilder reports = new ReportBuilder();
		private readonly DataLookup lookup = new DataLookup();

		public BookingEditWindow(QueryView parAbogDataGrid) {
			InitializeComponent();
			
			// save a reference to the parent view
			queryView = parAbogDataGrid;

			// load the dialog for add, edit or a view
			LoadDialog(queryView);
		}

		// Loads the dialog as either view, add or edit
		private void LoadDialog(QueryView cdrAbog) {
			// Mode words for the dialog title
			string[] buildString = { localizer.Localize("Add"), localizer.Localize("Edit"), localizer.Localize("View") };
			// Indexing the array by the mode's integer value assumes EditMode orders Add, Edit,
			// View the same way.
			Title = cdrAbog.GetTitle() + "dialog" + buildString[(int)cdrAbog.PendingAction];

			if (cdrAbog.PendingAction != EditMode.Add) {
				// Edit or View mode so read the details for this code and build a query object
				recordQuery = reports.BuildSevenFieldQuery(cdrAbog.GetSelectedValue("a038Abog"), cdrAbog.GetSelectedValue("a038AbogDesc"), cdrAbog.GetSelectedValue("a038AbogEDesc"), cdrAbog.GetSelectedValue("a038Abbr"), cdrAbog.GetSelectedValue("a038FromDead"), cdrAbog.GetSelectedValue("a038ToDead"), null);
				
				// Save a copy of some details to compare them later.
				savedCode = recordQuery.FieldGet("a038Abog");
				// These copies feed the type combo selection in SetupDialog, the overlap filter in
				// ValidateEndDay and the refresh check in SaveRecord.
				savedDesc = recordQuery.FieldGet("a038AbogDesc");
				savedEDesc = recordQuery.FieldGet("a038AbogEDesc");
				savedAbbr = recordQuery.FieldGet("a038Abbr");
			}
			else {
				// This is an add mode. Save the code if there is one and setup blank comparison values
				if (cdrAbog.ParentView.FindColumnIndex("a031Abog") >= 0) {
					// When the parent view has an a031Abog column, only the code is carried over
					// and the other comparison values stay empty.
					savedCode = cdrAbog.ParentView.GetSelectedValue("a031Abog");
					savedDesc = string.Empty;
					savedEDesc = string.Empty;
					savedAbbr = string.Empty;
				}
				else {
					// Otherwise all four key values come from the parent's iA_Um_ columns, so
					// SaveRecord can match the same selection later.
					savedCode = cdrAbog.ParentView.GetSelectedValue("iA_Um_Abog");
					savedDesc = cdrAbog.ParentView.GetSelectedValue("iA_Um_AbogDesc");
					savedEDesc = cdrAbog.ParentView.GetSelectedValue("iA_Um_AbogEDesc");
					savedAbbr = cdrAbog.ParentView.GetSelectedValue("iA_Um_Abbr");
				}
			}

			// The controller describes the dialog and what validation to use on each of its fields
			controller = new FormController {
				TableCode = "TAA038",
				OwnerWindow = this,
				OnLoad = SetupDialog,
				Mode = cdrAbog.PendingAction,
				OnSave = SaveRecord,
				InfoPanel = errorPanel,
				ActionButton = actionButton
			};

			// Each field gets its column name, starting text (empty in Add mode, the stored value
			// otherwise), a validator, its label and box, and optional F1 bindings that open a
			// lookup.
			controller.Fields.Add(controller.CreateField("a038Abog", cdrAbog.PendingAction == EditMode.Add ? string.Empty : recordQuery.FieldGet("a038Abog"), ValidateCode, codeLabel, codeTextBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = LookupCode, trigger = codeLookupButton } }, null));
			// In Add mode the year field starts from the value reports.SaveEntry returns for
			// "currentYear" rather than empty.
			controller.Fields.Add(controller.CreateField("a038AbogDesc", cdrAbog.PendingAction == EditMode.Add ? reports.SaveEntry("currentYear", null, null, null) : recordQuery.FieldGet("a038AbogDesc"), controller.ValidateText, yearLabel, yearTextBox, null, null));
			controller.Fields.Add(controller.CreateField("a038AbogEDesc", cdrAbog.PendingAction == EditMode.Add ? string.Empty : recordQuery.FieldGet("a038AbogEDesc"), ValidateMonth, monthLabel, monthTextBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = LookupMonth, trigger = monthLookupButton } }, null));
			controller.Fields.Add(controller.CreateField("a038FromDead", cdrAbog.PendingAction == EditMode.Add ? string.Empty : recordQuery.FieldGet("a038FromDead"), ValidateStartDay, startDayLabel, startDayTextBox, null, null));
			controller.Fields.Add(controller.CreateField("a038ToDead", cdrAbog.PendingAction == EditMode.Add ? string.Empty : recordQuery.FieldGet("a038ToDead"), ValidateEndDay, endDayLabel, endDayTextBox, null, null));
			controller.Fields.Add(controller.CreateField("a038Deal", cdrAbog.PendingAction == EditMode.Add ? string.Empty : recordQuery.FieldGet("a038Deal"), ValidateNote, noteLabel, noteTextBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = LookupNote, trigger = noteLookupButton } }, null));
			
			// Must run after every field is added, since the controller prepares the whole list at
			// once.
			controller.PrepareFields();

			// the record was only read for its values.  Free its memory
			if (cdrAbog.PendingAction != EditMode.Add) {
				// Freed only after all CreateField calls have read from recordQuery, and only
				// outside Add mode, where it was never built.
				recordQuery.FreeQuery();
			}
		}

		/// <summary>
		/// Opens a modal picker on lPA031 that fills both the code box and its description box,
		/// then reports success so the F1 binding completes.
		/// </summary>
		private bool LookupCode() {
			LookupDialog lookupDialog = new LookupDialog("lPA031", new List<DialogField> {
				new DialogField { ColumnName = "a031Abog", Target = codeTextBox },
				new DialogField { ColumnName = "a031Desc", Target = codeDescriptionBox }
			}, DialogMode.TextAndDescription);

			lookupDialog.Owner = this;
			lookupDialog.ShowDialog();
			return true;
		}

		private bool ValidateCode() {
			List<QueryParameter> bindings = new List<QueryParameter> { new QueryParameter { Name = "a031Abog", Value = string.Empty } };
			string description;
			// Checks the typed code against lPA031 and returns its a031Desc; the description box
			// is overwritten even when the check fails.
			bool isValid = lookup.ExecuteLookupValue(controller, "a038Abog", controller.GetFieldText("a038Abog"), 5, ValidationMode.Error, "lPA031", bindings, "a031Desc", out description);
			codeDescriptionBox.Text = description;
			return isValid;
		}

		private bool LookupMonth() {
			LookupDialog lookupDialog = new LookupDialog("lPA037", new List<DialogField> {
				new DialogField { ColumnName = "a037Abog", Target = monthTextBox },
				new DialogField { ColumnName = "a037Desc", Target = monthDescriptionBox }
			}, DialogMode.TextAndDescription);

			lookupDialog.Owner = this;
			lookupDialog.ShowDialog();
			return true;
		}

		/// <summary>
		/// Also called first by both day validators, so the month is checked and its description
		/// refreshed before any day is tested.
		/// </summary>
		private bool ValidateMonth() {
			List<QueryParameter> bindings = new List<QueryParameter> { new QueryParameter { Name = "a037Abog", Value = string.Empty } };
			string description;
			bool isValid = lookup.ExecuteLookupValue(controller, "a038AbogEDesc", controller.GetFieldText("a038AbogEDesc"), 2, ValidationMode.Error, "lPA037", bindings, "a037Desc", out description);
			monthDescriptionBox.Text = description;
			return isValid;
		}

		private bool ValidateStartDay() {
			bool isValid = ValidateMonth();
			if (isValid) {
				// Check the Day is valid
				DateTime dateM = new DateTime(helpers.ParseIntOrZero(yearTextBox.Text), helpers.ParseIntOrZero(monthTextBox.Text), 1);
				startDayTextBox.Text = helpers.PadLeftZeros(startDayTextBox.Text, 2);

				// The day must be 1 to the month's last day; for February 2024 that is 29, so 30
				// fails, and a day parsing to zero fails the lower bound.
				isValid = DateTime.DaysInMonth(dateM.Year, dateM.Month) >= helpers.ParseIntOrZero(startDayTextBox.Text) && helpers.ParseIntOrZero(startDayTextBox.Text) > 0;
				if (!isValid) {
					errorPanel.statusLabel.Text = localizer.Localize("Invalid Day");
				}
			}
			return isValid;
		}

		private bool ValidateEndDay() {
			// The end day has one or two digits, is valid for the month and year and not before the start day
			bool isValid = ValidateMonth();
			if (isValid) {

				// Check the Day day is valid
				DateTime dateM = new DateTime(helpers.ParseIntOrZero(yearTextBox.Text), helpers.ParseIntOrZero(monthTextBox.Text), 1);
				endDayTextBox.Text = helpers.PadLeftZeros(endDayTextBox.Text, 2);

				// Besides lying within the month, the end day must not be smaller than the start
				// day; equal days form a one-day range.
				isValid = DateTime.DaysInMonth(dateM.Year, dateM.Month) >= helpers.ParseIntOrZero(endDayTextBox.Text) && helpers.ParseIntOrZero(endDayTextBox.Text) > 0 && !(helpers.ParseIntOrZero(endDayTextBox.Text) < helpers.ParseIntOrZero(startDayTextBox.Text));

				if (isValid) {

					// Check the days are free

					double myFromDay = helpers.ParseDoubleInvariant(startDayTextBox.Text);
					double myToDay = helpers.ParseDoubleInvariant(endDayTextBox.Text);
					// Candidate records are selected by code, year, month and the saved type; each
					// is checked until one overlaps or the rows run out.
					Shared.MyQuery querySubs = reports.BuildFourFieldFilter(codeTextBox.Text, yearTextBox.Text, monthTextBox.Text, savedAbbr);
					while (querySubs.Status && isValid) {
						// Three overlap cases: the new start falls inside an existing range, the
						// new end falls inside one, or the new range wraps it. Against an existing
						// 10–15, the range 12–20 fails on its start, 5–12 on its end, 5–20 by
						// wrapping, and 16–20 passes.
						if (myFromDay >= querySubs.FieldGetDouble("a038FromDead") && myFromDay <= querySubs.FieldGetDouble("a038ToDead")) {
							isValid = false;
						}

						if (myToDay >= querySubs.FieldGetDouble("a038FromDead") && myToDay <= querySubs.FieldGetDouble("a038ToDead")) {
							isValid = false;
						}

						if (myFromDay < querySubs.FieldGetDouble("a038FromDead") && myToDay > querySubs.FieldGetDouble("a038ToDead")) {
							isValid = false;
						}
						querySubs.Skip();
					}
					// The filter query is freed whether or not an overlap stopped the loop early.
					querySubs.FreeQuery();

					if (!isValid) {
						errorPanel.statusLabel.Text = localizer.Localize("Invalid DayRange Overlap");
					}

				}
				else {
					errorPanel.statusLabel.Text = localizer.Localize("Invalid DayRange");
				}
			}
			return isValid;
		}

		private bool LookupNote() {
			LookupDialog lookupDialog = new LookupDialog("lPA035", new List<DialogField> {
				new DialogField { ColumnName = "a035Deal", Target = noteTextBox },
				new DialogField { ColumnName = "a035Desc", Target = noteDescriptionBox }
			}, DialogMode.TextAndDescription);

			lookupDialog.Owner = this;
			lookupDialog.ShowDialog();
			return true;
		}

		/// <summary>
		/// Checks the note against lPA035; an "aTax" note also triggers the percentage limit check
		/// below.
		/// </summary>
		private bool ValidateNote() {
			List<QueryParameter> bindings = new List<QueryParameter> { new QueryParameter { Name = "a035Deal", Value = string.Empty } };
			string description;
			bool isValid = lookup.ExecuteLookupValue(controller, "a038Deal", controller.GetFieldText("a038Deal"), 2, ValidationMode.Error, "lPA035", bindings, "a035Desc", out description);
			noteDescriptionBox.Text = description;

			// If the entry is valid and a tax entry, then check the % vs extra % limits
			if (isValid && noteTextBox.Text == "aTax") {
				// The record looked up by code supplies the maximum allowed percentage,
				// a026ExtraDeal; when none is found the entry is rejected as an invalid code.
				Shared.MyQuery queryCom = reports.CreateByCodeQuery(codeTextBox.Text, null);
				if (queryCom.Status) {
					double myComPerc = queryCom.FieldGetDouble("a026ExtraDeal");

					Shared.MyQuery querySub = reports.CreateSingleFieldQuery(codeTextBox.Text, yearTextBox.Text);
					if (querySub.Status) {
						// Day numbers become zero-based field positions, so days 3 to 5 read
						// fields 2 to 4 of queryExtras.
						int iFirst = helpers.ParseIntOrZero(controller.GetFieldValue("a038FromDead")) - 1;
						int iLast = helpers.ParseIntOrZero(controller.GetFieldValue("a038ToDead")) - 1;
						double added2ComPerc = 0, oldPerc = querySub.FieldGetDouble("a038Perc");

						// Calculate how much the change in perc will affect the commission %
						Shared.MyQuery queryExtras = reports.BuildQueryA(yearTextBox.Text, monthTextBox.Text, null);
						int iDays;
						for (iDays = iFirst; iDays <= iLast; iDays++) {
							// Each day field in the range whose text begins with 'M' adds one; two
							// such days add 2.
							if (queryExtras.FieldGet(iDays) != string.Empty && queryExtras.FieldGet(iDays)[0] == 'M') {
								added2ComPerc++;
							}
						}

						queryExtras.FreeQuery();

						// Check if the Deal Perc sum is bigger than allowed 
						if (oldPerc + added2ComPerc > myComPerc) {
							errorPanel.statusLabel.Text = localizer.Localize("Invalid Deal Persentage");
							isValid = false;
						}
					}
					querySub.FreeQuery();
				}
				else {
					errorPanel.statusLabel.Text = localizer.Localize("Invalid Abog");
					isValid = false;
				}
				queryCom.FreeQuery();
			}
			return isValid;
		}

		/// <summary>
		/// Builds one query whose bindings hold the current key values; they identify the row for
		/// an update or delete.
		/// </summary>
		private bool SaveRecord() {
			const string tableName = "A038";
			Shared.MyQuery queryUpdate;
			List<QueryParameter> bindings = new List<QueryParameter> {
				new QueryParameter { Name = "a038Abog", Value = codeTextBox.Text },
				new QueryParameter { Name = "a038AbogDesc", Value = yearTextBox.Text },
				new QueryParameter { Name = "a038AbogEDesc", Value = monthTextBox.Text },
				new QueryParameter { Name = "a038Abbr", Value = (string)typeComboBox.SelectedValue },
				new QueryParameter { Name = "a038FromDead", Value = startDayTextBox.Text },
				new QueryParameter { Name = "a038ToDead", Value = endDayTextBox.Text }
			};
			queryUpdate = connection.AddQuery("MMYYY" + tableName, bindings, true);
			DbTransaction trans = connection.BeginTransaction();

			// In Add mode the key columns are written explicitly; in every mode CopyRecordFields
			// runs next and the note is written last.
			queryUpdate.ClearFieldsInfo();
			if (controller.Mode == EditMode.Add) {
				queryUpdate.FieldPut("a038Abog", codeTextBox.Text);
				queryUpdate.FieldPut("a038AbogDesc", yearTextBox.Text);
				queryUpdate.FieldPut("a038AbogEDesc", monthTextBox.Text);
				queryUpdate.FieldPut("a038Abbr", (string)typeComboBox.SelectedValue);
				queryUpdate.FieldPut("a038FromDead", startDayTextBox.Text);
				queryUpdate.FieldPut("a038ToDead", endDayTextBox.Text);
			}
			reports.CopyRecordFields(controller, queryUpdate);
			queryUpdate.FieldPut("a038Deal", noteTextBox.Text);

			int rowsAffected;
			// Any mode other than Add or Edit deletes the row matched by the bindings.
			if (controller.Mode == EditMode.Add) {
				rowsAffected = queryUpdate.Insert(controller.TableCode, trans);
			}
			else if (controller.Mode == EditMode.Edit) {
				rowsAffected = queryUpdate.Update(controller.TableCode, tableName, bindings, trans);
			}
			else {
				rowsAffected = queryUpdate.Delete(controller.TableCode, tableName, bindings, trans);
			}

			// A non-negative count commits; anything else rolls back, and the same test is
			// returned so the controller knows whether the save held.
			if (rowsAffected >= 0) {
				// Commit and flag the caller that data has changed
				queryView.NeedsRefresh = connection.Commit(trans);
				if (queryView.NeedsRefresh) {
					// Refresh when the parent view still shows the saved key values
					if (queryView.ParentView.FindColumnIndex("iA_Um_Abog") >= 0) {
						if (savedCode == queryView.ParentView.GetSelectedValue("iA_Um_Abog")) {
							queryView.RefreshGrid();
						}
					}
					else if (savedCode == queryView.ParentView.GetSelectedValue("iA_Um_Abog") && savedDesc == queryView.ParentView.GetSelectedValue("iA_Um_AbogDesc") && savedEDesc == queryView.ParentView.GetSelectedValue("iA_Um_AbogEDesc") && savedAbbr == queryView.ParentView.GetSelectedValue("iA_Um_Abbr")) {
						queryView.RefreshGrid();
					}
				}
			}
			else {
				connection.Rollback(trans);
			}
			// Freed in both the commit and rollback paths.
			queryUpdate.FreeQuery();
			return rowsAffected >= 0;
		}

		// Needed for extra set up for each dialog field and for the transaction
		private bool SetupDialog() {		
			// The type choices must be loaded before either branch selects an entry by value.
			typeOptions = reports.BuildChoiceOptions(false);
			typeComboBox.ItemsSource = typeOptions;

			if (controller.Mode == EditMode.Edit || controller.Mode == EditMode.View) {
				// Edit and View select the stored type, show descriptions for the stored codes and
				// lock every key field, so only the note can change in Edit.
				typeComboBox.SelectedIndex = helpers.FindItemIndex(savedAbbr, typeOptions, MatchMode.Exact);
				codeDescriptionBox.Text = reports.ReadQueryValue("lPA031", "a031Abog", codeTextBox.Text, "a031Desc", null);
				monthDescriptionBox.Text = reports.ReadQueryValue("lPA037", "a037Abog", monthTextBox.Text, "a037Desc", null);
				noteDescriptionBox.Text = reports.ReadQueryValue("lPA035", "a035Deal", noteTextBox.Text, "a035Desc", null);

				codeTextBox.IsEnabled = false;
				yearTextBox.IsEnabled = false;
				monthTextBox.IsEnabled = false;
				startDayTextBox.IsEnabled = false;
				endDayTextBox.IsEnabled = false;
				codeLookupButton.IsEnabled = false;
				monthLookupButton.IsEnabled = false;
				typeComboBox.IsEnabled = false;

				// View additionally locks the note and its lookup, leaving nothing editable.
				if (controller.Mode == EditMode.View) {
					noteLookupButton.IsEnabled = false;
					noteTextBox.IsEnabled = false;
				}
			}
			else {
				// Add mode starts on the type whose value is "001".
				typeComboBox.SelectedIndex = helpers.FindItemIndex("001", typeOptions, MatchMode.Exact);
			}
			return true;
		}
	}
}
