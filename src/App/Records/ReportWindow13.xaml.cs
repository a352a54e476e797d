/*
 * Collects a customer code and a date in a small form, then prints a one-table report to a file
 * and opens it. Setup builds the form with its lookup, validation and date-picking handlers; the
 * form's load handler fills the item list, and its save handler runs PrintReport. PrintReport runs
 * one query built from the checked toolbar ids, draws one line per result row in four columns
 * through a ReportPrinter, adds a total line and two closing lines, then saves the document. The
 * shared layout object carries the current row and page number between PrintReport and
 * StartNewPage, which the printer receives as its new-page callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace App.Records {
	/// <summary>
	/// Interaction logic for ReportWindow13.xaml
	/// </summary>
	public sealed partial class ReportWindow13 : BaseWindow {
		readonly CommonHelpers helpers = new();
		readonly DataLookup lookup = new DataLookup();
		/// <summary>
		/// Connection read once from the shared-value store and used for the report query.
		/// </summary>
		readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
		string schema = string.Empty;
		string permissions = string.Empty;
		string sourceName = string.Empty;
		int level;
		FormController form;
		readonly LocalizedStrings localizer;
		List<LookupItem> items;
		readonly ReportBuilder reportBuilder;
		ReportPrinter printer;
		TextStyle titleStyle;
		TextStyle bodyStyle;
		TextStyle boldStyle;
		TextStyle smallStyle;
		string reportCode;
		string reportName;
		string customerCode;
		string footerName;
		DateTime reportDate;
		Shared.MyQuery query;
		/// <summary>
		/// Page geometry and running position shared by PrintReport and StartNewPage; Row is the
		/// vertical position of the next line and PageIndex the number of pages started.
		/// </summary>
		ReportLayout layout;

		/// <summary>
		/// Opens over the application's main window. The layout starts with line height 5, width
		/// 200 and height 270, so the page-break test in PrintReport fires once Row passes 270 - 5
		/// = 265.
		/// </summary>
		public ReportWindow13(string schemaName, string accessFlags, string masterSource, string detailSource, int depth) {
			localizer = new((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
			reportBuilder = new();
			customerCode = string.Empty;
			footerName = string.Empty;
			ReportLayout db = new();
			db.LineHeight = 5;
			db.PageWidth = 200;
			db.PageHeight = 270;
			db.PageIndex = 0;
			layout = db;
			InitializeComponent();
			Owner = Application.Current.MainWindow;

			schema = schemaName;
			permissions = accessFlags;
			level = depth;
			Setup();
			Show();
		}

		/// <summary>
		/// Opens over the given owner with the customer field prefilled; customerCode is set before
		/// InitializeComponent and Setup, so the form field is created with it. The layout matches
		/// the other constructor.
		/// </summary>
		public ReportWindow13(Window owner, string customer) {
			localizer = new((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
			reportBuilder = new();
			customerCode = string.Empty;
			footerName = string.Empty;
			ReportLayout r = new();
			r.LineHeight = 5;
			r.PageWidth = 200;
			r.PageHeight = 270;
			r.PageIndex = 0;
			layout = r;
			Owner = owner;
			customerCode = customer;
			InitializeComponent();
			Setup();
			Show();
		}


		/// <summary>
		/// Reads the parent view's selected value for one column and opens a report window for it
		/// over the view's active window. The constructor shows the window itself, so no reference
		/// to it is kept; the callback gives back an empty string.
		/// </summary>
		public static string OpenReportWindow(QueryView view) {
			new ReportWindow13(view.ActiveWindow, view.ParentView.GetSelectedValue(StringTable.Get(-598187528)));

			return string.Empty;
		}

		private void Setup() {
			// Report code, report name and footer name are read once here and reused for the query
			// parameters, the output file name and the closing line of every print.
			reportCode = reportBuilder.SaveEntry(StringTable.Get(-598187662), null, null, null);
			reportName = reportBuilder.SaveEntry(StringTable.Get(-598180885), null, null, null);
			footerName = reportBuilder.SaveEntry(StringTable.Get(-598188806), null, null, null);

			// The form drives the window: its load handler fills the item list, its save handler
			// prints, and it has no delete handler.
			form = new(){
				Title = string.Empty,
				Window = this,
				OnLoad = new LoadHandler(LoadData),
				Mode = EditMode.Custom,
				OnSave = new SaveHandler(PrintReport),
				OnDelete = null,
				CloseButton = Toolbar.closeButton
			};
			// Customer field: starts with customerCode, is checked by ValidateCustomer, and F1 or
			// RunButton opens the customer lookup dialog.
			form.Fields.Add(form.CreateField(StringTable.Get(-598193830), customerCode, localizer.Localize(StringTable.Get(-598181139)), StringTable.Get(-598187740), 2, 0, 
				StringTable.Get(-598187716), new ValidationHandler(ValidateCustomer), CustomerLabel, CustomerTextBox, new List<ShortcutBinding2> { new() { key = Key.F1, trigger = RunButton, handler = new KeyHandler(ShowLookupDialog) } }, null));

			// Date field: defaults to the current date and time, is checked by the form's own
			// validator, and F1 opens its date picker.
			form.Fields.Add(form.CreateField(StringTable.Get(-598181833), DateTime.Now, localizer.Localize(StringTable.Get(-598181696)), StringTable.Get(-598181677), 10, 0, 
				StringTable.Get(-598181653), new ValidationHandler(form.ValidateField), DateLabel, DateTextBox, new List<ShortcutBinding2> { new() { key = Key.F1, handler = new KeyHandler(form.PickDate) } }, null));

			// Runs only after both fields are in form.Fields.
			form.Initialize();
		}

		/// <summary>
		/// Opens a modal lookup that writes the picked customer into CustomerTextBox and a second
		/// column into OutputTextBox; returns true whatever the user chose.
		/// </summary>
		bool ShowLookupDialog() {
			new LookupDialog(StringTable.Get(-598187538), new List<DialogField> { new() { FieldName = StringTable.Get(-598187528), Target = CustomerTextBox }, new() { FieldName = StringTable.Get(-598187530), Target = OutputTextBox } }, DialogMode.Select) {
				Owner = this
			}.ShowDialog();

			return true;
		}

		/// <summary>
		/// Looks up the customer text through DataLookup, writes the looked-up text into
		/// OutputTextBox even when the check fails, and returns the lookup's verdict.
		/// </summary>
		bool ValidateCustomer() {
			List<QueryParameter> parameters = new();
			parameters.Add(new QueryParameter { Name = StringTable.Get(-598187528), Value = string.Empty });
			bool valid = lookup.ExecuteLookupValue(form, StringTable.Get(-598193830), form.GetFieldText(StringTable.Get(-598193830)), 2, ValidationMode.Required, 
				StringTable.Get(-598187644), parameters, StringTable.Get(-598187530), out string text);
			OutputTextBox.Text = text;
			return valid;
		}

		private bool LoadData() {
			// Refreshes OutputTextBox from the current customer text before the items are loaded.
			OutputTextBox.Text = reportBuilder.ReadQueryValue(StringTable.Get(-598187644), StringTable.Get(-598187528), CustomerTextBox.Text, StringTable.Get(-598187530), null);

			items = reportBuilder.ReadItemsFromQuery();

			ItemComboBox.ItemsSource = items;
			// An empty list leaves nothing selected (index -1); otherwise the first item is
			// preselected.
			ItemComboBox.SelectedIndex = items.Count > 0 ? 0 : -1;

			return true;
		}

		/// <summary>
		/// Prints the report when the form is saved. Returns false in every path, even after a
		/// successful print; an exception thrown inside resets the cursor and is shown in an error
		/// message box.
		/// </summary>
		private bool PrintReport() {
			try {
				// With no checked toolbar ids nothing is queried and a warning is shown instead.
				string ids = reportBuilder.JoinCheckedIds(Toolbar.GetItems());
				if (ids != string.Empty) {
					string fontName;
					double total;
					LookupItem item = (LookupItem)ItemComboBox.SelectedItem;
					customerCode = CustomerTextBox.Text;
					reportDate = form.GetDate(StringTable.Get(-598181833));

					double amount;
					string queryFormat = StringTable.Get(-598203332);
					// Row 999 is far past the break limit of 265, so the first record starts a new
					// page before anything is drawn; PageIndex restarts at 0 for each print.
					layout.Row = 999;
					layout.PageIndex = 0;
					// The checked ids are formatted into the query text itself, while the report
					// code, customer code and selected item go in as parameters.
					query = connection.AddQuery(string.Format(queryFormat, ids), 
						new List<QueryParameter> {
							new() { Name = StringTable.Get(-598179845), Value = reportCode },
							new() { Name = StringTable.Get(-598179959), Value = customerCode },
							new() { Name = StringTable.Get(-598180127), Value = item.Item }
						}, true);
					if (query.Status) {
						Mouse.OverrideCursor = Cursors.Wait;
						// The output file goes in the folder of the running executable, named from
						// reportName after ConvertSymbols.
						string outputPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-598196048), helpers.ConvertSymbols(reportName)));
						// Landscape is chosen when the toolbar source box's selected value equals
						// one particular string; the choice also picks the suffix at the end of
						// the document title.
						bool landscape = ((string)Toolbar.sourceBox.SelectedValue) == StringTable.Get(-598183685);
						printer = new ReportPrinter(this, localizer.Localize(StringTable.Get(-598203542)), PageOrientation3.Portrait, PageOrientation2.Vertical, StartNewPage, Alignment.Left, landscape ? Orientation2.Landscape : Orientation2.Portrait, 
							layout.PageWidth, outputPath, StringTable.Get(-598203548) + reportCode + StringTable.Get(-598180956) + customerCode + (landscape ? StringTable.Get(-598183804) : StringTable.Get(-598180932)));
						printer.SetLineSpacing(layout.LineHeight);
						// All four styles use this one font name: bold at size 14 for titles,
						// plain at 8 for the body, bold at 8, and plain at 7, each size passed
						// through printer.GetFontSize.
						fontName = reportBuilder.SaveEntry(StringTable.Get(-598203530), null, null, null);
						titleStyle = new TextStyle { Name = fontName, Family = new FontFamily(fontName) };
						titleStyle.Bold = true;
						titleStyle.Italic = false;
						titleStyle.Underline = false;
						titleStyle.Size = printer.GetFontSize(14);
						titleStyle.Font = printer.LoadFont(fontName, false, true, false);

						bodyStyle = new TextStyle { Name = fontName, Family = new FontFamily(fontName) };
						bodyStyle.Bold = false;
						bodyStyle.Italic = false;
						bodyStyle.Underline = false;
						bodyStyle.Size = printer.GetFontSize(8);
						bodyStyle.Font = printer.LoadFont(fontName, false, false, false);

						boldStyle = new TextStyle { Name = fontName, Family = new FontFamily(fontName) };
						boldStyle.Bold = true;
						boldStyle.Italic = false;
						boldStyle.Underline = false;
						boldStyle.Size = printer.GetFontSize(8);
						boldStyle.Font = printer.LoadFont(fontName, false, true, false);

						smallStyle = new TextStyle { Name = fontName, Family = new FontFamily(fontName) };
						smallStyle.Bold = false;
						smallStyle.Italic = false;
						smallStyle.Underline = false;
						smallStyle.Size = printer.GetFontSize(7);
						smallStyle.Font = printer.LoadFont(fontName, false, false, false);

						// Header values go into the layout so StartNewPage can redraw them on
						// every page; the subtitle passes the customer code through ParseIntOrZero
						// and GetMonthName.
						layout.HeaderTitle = query.FieldGet(StringTable.Get(-598180097));
						layout.HeaderSubtitle = string.Format(StringTable.Get(-598203641), reportCode, helpers.GetMonthName(helpers.ParseIntOrZero(customerCode)));
						layout.HeaderCaption = localizer.Localize(StringTable.Get(-598203628)) + StringTable.Get(-598181267) + reportName;
						layout.HeaderDate = helpers.FormatDate(reportDate);
						layout.PageText = string.Empty;
						layout.TitleStyle = titleStyle;
						layout.BoldStyle = boldStyle;
						layout.SmallStyle = smallStyle;


						// Each column's Left and Top are handed to DrawText as the Left and Width
						// of its bounds, e.g. the third column gives Left 91 and Width 130; the
						// last column's Top follows the page width, 200 - 1 = 199.
						layout.Columns = new List<LabelInfo2> {
							new LabelInfo2 { Left = 1, Top = 15, Desc = localizer.Localize(StringTable.Get(-598203591)), Alignment = TextAlignment.Left, owner = bodyStyle },
							new LabelInfo2 { Left = 16, Top = 90, Desc = localizer.Localize(StringTable.Get(-598203441)), Alignment = TextAlignment.Left, owner = bodyStyle },
							new LabelInfo2 { Left = 91, Top = 130, Desc = localizer.Localize(StringTable.Get(-598203438)), Alignment = TextAlignment.Right, owner = bodyStyle },
							new LabelInfo2 { Left = 131, Top = layout.PageWidth - 1, Desc = localizer.Localize(StringTable.Get(-598203399)), Alignment = TextAlignment.Right, owner = bodyStyle }
						};

						total = 0;

						// query.Status is read again after each Skip, so the loop runs once per
						// result row and stops when the rows run out.
						while (query.Status) {
							// The break comes when Row exceeds 265; starting from the 25 that
							// StartNewPage sets and stepping 10 per record, rows at 25, 35, … 265
							// give 25 records per page.
							if (layout.Row > layout.PageHeight - layout.LineHeight) {
								printer.NewPage();
							}

							printer.DrawText(new Bounds { Left = layout.Columns[0].Left, Top = layout.Row, Width = layout.Columns[0].Top, Height = layout.Row + layout.LineHeight }, query.FieldGet(StringTable.Get(-598192230)), bodyStyle, Color.FromRgb((byte)0, (byte)0, (byte)0), layout.Columns[0].Alignment);
							printer.DrawText(new Bounds { Left = layout.Columns[1].Left, Top = layout.Row, Width = layout.Columns[1].Top, Height = layout.Row + layout.LineHeight }, query.FieldGet(StringTable.Get(-598180562)), boldStyle, Color.FromRgb((byte)0, (byte)0, (byte)0), layout.Columns[1].Alignment);

							// Each row's amount is one numeric column minus another, e.g. 120.5 -
							// 20 = 100.5, and is added to the running total.
							amount = query.FieldGetDouble(StringTable.Get(-598180492)) - query.FieldGetDouble(StringTable.Get(-598180606));
							total += amount;
							printer.DrawText(new Bounds { Left = layout.Columns[2].Left, Top = layout.Row, Width = layout.Columns[2].Top, Height = layout.Row + layout.LineHeight }, amount.ToString(StringTable.Get(-598192888)), bodyStyle, Color.FromRgb((byte)0, (byte)0, (byte)0), layout.Columns[2].Alignment);

							// The rule under the amount runs from x 131 to the page width at the
							// bottom edge of the row.
							printer.DrawLine(131, layout.Row + layout.LineHeight, layout.PageWidth, layout.Row + layout.LineHeight, Color.FromRgb((byte)0, (byte)0, (byte)0), 1);

							// Records advance two line heights (10), leaving one empty line
							// between them.
							layout.Row += layout.LineHeight * 2;
							query.Skip();
						}
						// The same break test guards each trailing line: the total, the footer
						// with the report date, and the final text.
						if (layout.Row > layout.PageHeight - layout.LineHeight) {
							printer.NewPage();
						}
						// The total line widens its bounds: the label uses Columns[1].Top as its
						// width and the total uses Columns[2].Top, right-aligned like the amount
						// column.
						printer.DrawText(new Bounds { Left = layout.Columns[0].Left, Top = layout.Row, Width = layout.Columns[1].Top, Height = layout.Row + layout.LineHeight }, localizer.Localize(StringTable.Get(-598203520)), bodyStyle, Color.FromRgb((byte)0, (byte)0, (byte)0), layout.Columns[0].Alignment);
						printer.DrawText(new Bounds { Left = layout.Columns[1].Left, Top = layout.Row, Width = layout.Columns[2].Top, Height = layout.Row + layout.LineHeight }, total.ToString(StringTable.Get(-598192888)), bodyStyle, Color.FromRgb((byte)0, (byte)0, (byte)0), layout.Columns[2].Alignment);
						layout.Row += layout.LineHeight * 2;

						if (layout.Row > layout.PageHeight - layout.LineHeight) {
							printer.NewPage();
						}
						printer.DrawText(new Bounds { Left = layout.Columns[0].Left, Top = layout.Row, Width = layout.Columns[1].Top, Height = layout.Row + layout.LineHeight }, string.Format(StringTable.Get(-598203503), footerName, helpers.FormatDate(reportDate)), bodyStyle, Color.FromRgb((byte)0, (byte)0, (byte)0), layout.Columns[0].Alignment);
						layout.Row += layout.LineHeight * 2;

						if (layout.Row > layout.PageHeight - layout.LineHeight) {
							printer.NewPage();
						}
						printer.DrawText(new Bounds { Left = layout.Columns[0].Left, Top = layout.Row, Width = layout.Columns[3].Top, Height = layout.Row + layout.LineHeight }, localizer.Localize(StringTable.Get(-598203474)), bodyStyle, Color.FromRgb((byte)0, (byte)0, (byte)0), layout.Columns[0].Alignment);

						// Page and document are closed and saved before the page count is checked;
						// the file is opened only when at least one page was produced, otherwise a
						// warning is shown.
						printer.EndPage();
						printer.EndDocument();
						printer.Save();
						Mouse.OverrideCursor = Cursors.Arrow;
						if (printer.GetPageCount() > 0) {
							printer.Open();
						}
						else {
							Mouse.OverrideCursor = Cursors.Arrow;
							DialogService.ShowMessage(this, localizer.Localize(StringTable.Get(-598193397)), localizer.Localize(StringTable.Get(-598193384)), MessageIcon.Warning);
						}
					}
					else {
						// The query returned no rows; FreeQuery still runs after either branch.
						DialogService.ShowMessage(this, localizer.Localize(StringTable.Get(-598193397)), localizer.Localize(StringTable.Get(-598193385)), MessageIcon.Warning);
					}
					query.FreeQuery();
				}
				else {
                    DialogService.ShowMessage(this, localizer.Localize(StringTable.Get(-598193397)), localizer.Localize(StringTable.Get(-598193352)), MessageIcon.Warning);
                }
			}
			catch (Exception ex) {
				Mouse.OverrideCursor = Cursors.Arrow;
				DialogService.ShowMessage(this, localizer.Localize(StringTable.Get(-598180830)), ex.Message, MessageIcon.Error);
			}
			return false;
		}

		/// <summary>
		/// New-page callback handed to the printer: raises the page number, builds the page text,
		/// draws the shared header from layout, then sets Row to 25 so the next line starts there.
		/// </summary>
		void StartNewPage() {
			layout.Row = 0;
			layout.PageIndex = layout.PageIndex + 1;
			layout.PageText = layout.PageIndex.ToString() + StringTable.Get(-598184861) + localizer.Localize(StringTable.Get(-598181168));
			printer.DrawHeader(layout);
			layout.Row = 25;
		}
    }
}
