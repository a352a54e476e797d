/*
 * Shows a report window where the user picks a from/to code range and a date. On the controller's
 * save action it queries rows for the ids checked in the options panel, prints them grouped by one
 * field into a previewed document, and can also export them to a spreadsheet file. InitializeForm
 * registers the three inputs with F1 lookups, ValidateFrom and ValidateTo resolve each code to a
 * name, and PrintReport does the querying, layout and paging. The shared page GridRow holds the
 * layout numbers, the running row position and the page counter, and PrintPageHeader advances that
 * counter as the printer's callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace App.Records
{
	public sealed partial class ReportPreviewWindow : BaseWindow
	{
		private readonly CommonHelpers helpers;

		private readonly DataLookup lookup;

		private readonly Shared.MyConnect connection;

		private readonly string code;

		private readonly string name;

		private readonly string extra;

		private readonly int kind;

		private FormController form;

		private readonly LocalizedStrings strings;

		private readonly ReportBuilder builder;

		private ReportPrinter printer;

		private TextStyle titleStyle;

		private TextStyle textStyle;

		private TextStyle boldStyle;

		private TextStyle smallStyle;

		/// <summary>
		/// Read from the builder in InitializeForm. The title is used as a query parameter and in
		/// the document caption, and the name is used in the output paths and the header comment.
		/// </summary>
		private string reportTitle;

		private string reportName;

		private DateTime reportDate;

		/// <summary>
		/// Layout state shared by PrintReport and PrintPageHeader. GetLeft (195) is the width used
		/// for rules and the detail column, GetTop (270) with GetRight (5) gives the page-break
		/// limit, GetRight is also the row step, Row is the current vertical position, and
		/// GetBottom is the page counter.
		/// </summary>
		private GridRow page;

		/// <summary>
		/// Both constructors build the same initial state. This one also stores code, name and
		/// kind, and makes the application's main window the owner. Constructing the window shows
		/// it at once without blocking.
		/// </summary>
		public ReportPreviewWindow(string code, string name, string filter, string range, int kind)
		{
			helpers = new CommonHelpers();
			lookup = new DataLookup();
			connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
			this.code = string.Empty;
			this.name = string.Empty;
			extra = string.Empty;
			strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));
			builder = new ReportBuilder();
			GridRow row = new GridRow();
			// Row starts at 999, well above the break limit of 265 (270 − 5), so the first printed
			// group forces a new page.
			row.Row = 999;
			row.SetRight(5);
			row.SetLeft(195);
			row.SetTop(270);
			row.SetBottom(0);
			page = row;
			InitializeComponent();
			base.Owner = Application.Current.MainWindow;
			this.code = code;
			this.name = name;
			this.kind = kind;
			InitializeForm();
			Show();
		}

		public ReportPreviewWindow(Window owner)
		{
			helpers = new CommonHelpers();
			lookup = new DataLookup();
			connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
			code = string.Empty;
			name = string.Empty;
			extra = string.Empty;
			strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));
			builder = new ReportBuilder();
			GridRow row = new GridRow();
			row.Row = 999;
			row.SetRight(5);
			row.SetLeft(195);
			row.SetTop(270);
			row.SetBottom(0);
			page = row;
			// Here the owner is set before InitializeComponent, which is the reverse of the other
			// constructor's order.
			base.Owner = owner;
			InitializeComponent();
			InitializeForm();
			Show();
		}

		public static string OpenPreview(QueryView view)
		{
			// The window shows itself from its constructor; the empty string is returned in every
			// case.
			new ReportPreviewWindow(view.ActiveWindow);
			return string.Empty;
		}

		private void InitializeForm()
		{
			reportTitle = builder.SaveEntry(StringTable.akd(-598187662), null, null, null);
			reportName = builder.SaveEntry(StringTable.akd(-598180885), null, null, null);
			form = new FormController
			{
				btn = string.Empty,
				btw = this,
				bua = LoadForm,
				buf = EditMode.Report,
				btz = PrintReport,
				bub = null,
				buc = optionsPanel.closeButton
			};
			// The from and to codes are registered with the same settings. F1 opens the matching
			// lookup dialog, which fills both the code box and the name box.
			form.bud.Add(form.CreateField(StringTable.akd(-598187763), StringTable.akd(-598180521), strings.Localize(StringTable.akd(-598212575)), StringTable.akd(-598187740), 2, 0, StringTable.akd(-598187716), new ValidationHandler(ValidateFrom), fromLabel, fromCode, new List<ShortcutBinding2>
			{
				new ShortcutBinding2
				{
					key = Key.F1,
					trigger = fromLookupButton,
					handler = ShowFromLookup
				}
			}, null));
			form.bud.Add(form.CreateField(StringTable.akd(-598187573), StringTable.akd(-598196934), strings.Localize(StringTable.akd(-598212559)), StringTable.akd(-598187740), 2, 0, StringTable.akd(-598187716), new ValidationHandler(ValidateTo), toLabel, toCode, new List<ShortcutBinding2>
			{
				new ShortcutBinding2
				{
					key = Key.F1,
					trigger = toLookupButton,
					handler = ShowToLookup
				}
			}, null));
			// The date defaults to now, and F1 opens a date picker for the current field.
			form.bud.Add(form.CreateField(StringTable.akd(-598188918), DateTime.Now, strings.Localize(StringTable.akd(-598181696)), StringTable.akd(-598181677), 10, 0, StringTable.akd(-598181653), new ValidationHandler(form.ValidateDate), dateLabel, dateBox, new List<ShortcutBinding2>
			{
				new ShortcutBinding2
				{
					key = Key.F1,
					handler = form.PickDateForCurrent
				}
			}, null));
			form.Initialize();
		}

		private bool ShowFromLookup()
		{
			// The modal dialog writes the chosen record's code and name directly into the two text
			// boxes. The method returns true whatever the user does in it.
			LookupDialog dialog = new LookupDialog(StringTable.akd(-598187538), new List<DialogField>
			{
				new DialogField
				{
					bck = StringTable.akd(-598187528),
					bcl = fromCode
				},
				new DialogField
				{
					bck = StringTable.akd(-598187530),
					bcl = fromName
				}
			}, DialogMode.Lookup);
			dialog.Owner = this;
			dialog.ShowDialog();
			return true;
		}

		private bool ValidateFrom()
		{
			List<QueryParameter> list = new List<QueryParameter>();
			list.Add(new QueryParameter
			{
				Name = StringTable.akd(-598187528),
				Value = string.Empty
			});
			string value;
			// Resolves the typed code through the lookup and shows the resolved name beside it.
			// The name box is overwritten even when the check fails.
			bool result = lookup.ExecuteLookupValue(form, StringTable.akd(-598187763), form.GetText(StringTable.akd(-598187763)), 2, ValidationMode.Normal, StringTable.akd(-598187644), list, StringTable.akd(-598187530), out value);
			fromName.Text = value;
			return result;
		}

		private bool ShowToLookup()
		{
			LookupDialog dialog = new LookupDialog(StringTable.akd(-598187538), new List<DialogField>
			{
				new DialogField
				{
					bck = StringTable.akd(-598187528),
					bcl = toCode
				},
				new DialogField
				{
					bck = StringTable.akd(-598187530),
					bcl = toName
				}
			}, DialogMode.Lookup);
			dialog.Owner = this;
			dialog.ShowDialog();
			return true;
		}

		private bool ValidateTo()
		{
			List<QueryParameter> list = new List<QueryParameter>();
			list.Add(new QueryParameter
			{
				Name = StringTable.akd(-598187528),
				Value = string.Empty
			});
			string value;
			bool result = lookup.ExecuteLookupValue(form, StringTable.akd(-598187573), form.GetText(StringTable.akd(-598187573)), 2, ValidationMode.Normal, StringTable.akd(-598187644), list, StringTable.akd(-598187530), out value);
			toName.Text = value;
			return result;
		}

		private bool LoadForm()
		{
			// Fills both name boxes from the current codes when the form loads, without running
			// the validators.
			fromName.Text = builder.ReadQueryValue(StringTable.akd(-598187644), StringTable.akd(-598187528), fromCode.Text, StringTable.akd(-598187530), null);
			toName.Text = builder.ReadQueryValue(StringTable.akd(-598187644), StringTable.akd(-598187528), toCode.Text, StringTable.akd(-598187530), null);
			return true;
		}

		private bool PrintReport()
		{
			try
			{
				// An empty join means nothing is checked in the options panel, so nothing is
				// queried or printed.
				string text = builder.JoinCheckedIds(optionsPanel.GetItems());
				if (text != string.Empty)
				{
					// The document path is in the executable's folder, and the report name passes
					// through ConvertSymbols before it is used in the file name.
					string text2 = Path.Combine(Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.akd(-598212401), helpers.ConvertSymbols(reportName)));
					reportDate = form.GetDate(StringTable.akd(-598188918));
					string fontName = builder.SaveEntry(StringTable.akd(-598211774), null, null, null);
					// Resetting Row and the page counter lets a second print from the same window
					// start again at page one with a forced page break.
					page.Row = 999;
					page.SetBottom(0);
					Shared.MyQuery myQuery;
					// The parameters are the report title, then the from code, then the to code,
					// in that order.
					if ((myQuery = connection.AddQuery(string.Format(StringTable.akd(-598212373), text), new List<QueryParameter>
					{
						new QueryParameter
						{
							Name = StringTable.akd(-598193341),
							Value = reportTitle
						},
						new QueryParameter
						{
							Name = StringTable.akd(-598193327),
							Value = fromCode.Text
						},
						new QueryParameter
						{
							Name = StringTable.akd(-598193327),
							Value = toCode.Text
						}
					}, true)).Status)
					{
						// The source selection sets the orientation and also picks the suffix of
						// the document caption.
						bool selected = (string)optionsPanel.sourceBox.SelectedValue == StringTable.akd(-598183685);
						printer = new ReportPrinter(this, strings.Localize(StringTable.akd(-598204436)), PageOrientation3.Portrait, PageOrientation2.Landscape, PrintPageHeader, Alignment.Left, selected ? Orientation2.Landscape : Orientation2.Portrait, page.GetLeft(), text2, StringTable.akd(-598204442) + reportTitle + StringTable.akd(-598180956) + helpers.ConvertSymbols(helpers.GetMonthName(helpers.ParseIntOrZero(fromCode.Text))) + StringTable.akd(-598180956) + helpers.ConvertSymbols(helpers.GetMonthName(helpers.ParseIntOrZero(toCode.Text))) + (selected ? StringTable.akd(-598183804) : StringTable.akd(-598180932)));
						// Four styles share one font: title bold at 14, text at 10, bold at 10 and
						// small at 7.
						titleStyle = new TextStyle
						{
							Name = fontName,
							ccr = new FontFamily(fontName)
						};
						titleStyle.SetBold(true);
						titleStyle.SetItalic(false);
						titleStyle.SetUnderline(false);
						titleStyle.Size = printer.sj(14);
						titleStyle.ccs = printer.sj(fontName, false, true, false);
						textStyle = new TextStyle
						{
							Name = fontName,
							ccr = new FontFamily(fontName)
						};
						textStyle.SetBold(false);
						textStyle.SetItalic(false);
						textStyle.SetUnderline(false);
						textStyle.Size = printer.sj(10);
						textStyle.ccs = printer.sj(fontName, false, false, false);
						boldStyle = new TextStyle
						{
							Name = fontName,
							ccr = new FontFamily(fontName)
						};
						boldStyle.SetBold(true);
						boldStyle.SetItalic(false);
						boldStyle.SetUnderline(false);
						boldStyle.Size = printer.sj(10);
						boldStyle.ccs = printer.sj(fontName, false, true, false);
						smallStyle = new TextStyle
						{
							Name = fontName,
							ccr = new FontFamily(fontName)
						};
						smallStyle.SetBold(false);
						smallStyle.SetItalic(false);
						smallStyle.SetUnderline(false);
						smallStyle.Size = printer.sj(7);
						smallStyle.ccs = printer.sj(fontName, false, false, false);
						page.Row = 999;
						// The page header record gets a localized name, the report title, a
						// comment ending in the report name, and the formatted report date.
						page.SetName(strings.Localize(StringTable.akd(-598204436)));
						page.SetTitle(reportTitle);
						page.SetComment(strings.Localize(StringTable.akd(-598189146)) + StringTable.akd(-598181267) + reportName);
						page.SetLabel(helpers.FormatDate(reportDate));
						page.SetCode(string.Empty);
						page.primary = titleStyle;
						page.secondary = boldStyle;
						page.tertiary = smallStyle;
						page.SetEntries(new List<LabelInfo2>());
						// Column captions: each Left/Top pair matches the Left/Width pair of the
						// data cell printed beneath it. For example, the caption at 12/50 lines up
						// with the cell from 12 to 50.
						LabelInfo2 item = new LabelInfo2 { Left = 1.0 };
						item.Top = 10.0;
						item.Desc = strings.Localize(StringTable.akd(-598204536));
						item.Alignment = TextAlignment.Left;
						item.owner = textStyle;
						page.GetItems().Add(item);
						item = new LabelInfo2 { Left = 12.0 };
						item.Top = 50.0;
						item.Desc = strings.Localize(StringTable.akd(-598181139));
						item.Alignment = TextAlignment.Left;
						item.owner = textStyle;
						page.GetItems().Add(item);
						item = new LabelInfo2 { Left = 50.0 };
						item.Top = 80.0;
						item.Desc = strings.Localize(StringTable.akd(-598204539));
						item.Alignment = TextAlignment.Left;
						item.owner = textStyle;
						page.GetItems().Add(item);
						item = new LabelInfo2 { Left = 80.0 };
						item.Top = 110.0;
						item.Desc = strings.Localize(StringTable.akd(-598204522));
						item.Alignment = TextAlignment.Left;
						item.owner = textStyle;
						page.GetItems().Add(item);
						item = new LabelInfo2 { Left = 110.0 };
						item.Top = 155.0;
						item.Desc = strings.Localize(StringTable.akd(-598204487));
						item.Alignment = TextAlignment.Left;
						item.owner = textStyle;
						page.GetItems().Add(item);
						item = new LabelInfo2 { Left = 155.0 };
						item.Top = 194.0;
						item.Desc = strings.Localize(StringTable.akd(-598204854));
						item.Alignment = TextAlignment.Left;
						item.owner = textStyle;
						page.GetItems().Add(item);
						page.SetPriority(0);
						page.SetEntries(new List<DetailColumn>());
						// A single detail column spanning 1 to the page width minus 1 shows the
						// month range, built from the names GetMonthName returns for the parsed
						// from and to codes.
						DetailColumn item2 = new DetailColumn
						{
							Desc = helpers.GetMonthName(helpers.ParseIntOrZero(fromCode.Text)) + StringTable.akd(-598180956) + helpers.GetMonthName(helpers.ParseIntOrZero(toCode.Text))
						};
						item2.bzk(TextAlignment.Center);
						item2.Left = 1.0;
						item2.bzk((double)(page.GetLeft() - 1));
						item2.bzj = textStyle;
						// This column takes the current priority, and the counter moves up by one
						// so that a later column would get the next number.
						int priority = page.GetPriority();
						page.SetPriority(priority + 1);
						item2.bzk(priority);
						page.GetEntries().Add(item2);
						// Rows with equal grouping values are grouped only when they are adjacent.
						// Each outer pass prints one bold group header, and the inner loop
						// consumes every following row that has the same key.
						while (myQuery.Status)
						{
							// A page breaks when Row passes 265 (270 − 5), meaning the next 5-unit
							// row would not fit above the limit.
							if (page.Row > page.GetTop() - page.GetRight())
							{
								printer.BeginPage();
							}
							string text3 = myQuery.FieldGet(StringTable.akd(-598192960));
							string text4 = myQuery.FieldGet(StringTable.akd(-598180562));
							// The Bounds Width and Height are set to right and bottom coordinates
							// here: each cell ends one row step below Row.
							printer.sj(new Bounds
							{
								Left = 1.0,
								Top = page.Row,
								Width = 15.0,
								Height = page.Row + page.GetRight()
							}, text3, boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
							printer.sj(new Bounds
							{
								Left = 17.0,
								Top = page.Row,
								Width = 100.0,
								Height = page.Row + page.GetRight()
							}, text4, boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
							// Each detail row first moves Row down by 5, so the group header keeps
							// its own line. For example, a header at 100 puts the details at 105
							// and 110.
							while (myQuery.Status && text3 == myQuery.FieldGet(StringTable.akd(-598192960)))
							{
								page.Row += page.GetRight();
								if (page.Row > page.GetTop() - page.GetRight())
								{
									printer.BeginPage();
								}
								printer.sj(new Bounds
								{
									Left = 1.0,
									Top = page.Row,
									Width = 10.0,
									Height = page.Row + page.GetRight()
								}, myQuery.FieldGet(StringTable.akd(-598193341)), textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
								printer.sj(new Bounds
								{
									Left = 12.0,
									Top = page.Row,
									Width = 50.0,
									Height = page.Row + page.GetRight()
								}, helpers.GetMonthName(helpers.ParseIntOrZero(myQuery.FieldGet(StringTable.akd(-598193327)))), textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
								printer.sj(new Bounds
								{
									Left = 50.0,
									Top = page.Row,
									Width = 80.0,
									Height = page.Row + page.GetRight()
								}, myQuery.FieldGet(StringTable.akd(-598193297)), textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
								printer.sj(new Bounds
								{
									Left = 80.0,
									Top = page.Row,
									Width = 110.0,
									Height = page.Row + page.GetRight()
								}, myQuery.FieldGet(StringTable.akd(-598193283)), textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
								// This cell joins two fields with a separator.
								printer.sj(new Bounds
								{
									Left = 110.0,
									Top = page.Row,
									Width = 155.0,
									Height = page.Row + page.GetRight()
								}, myQuery.FieldGet(StringTable.akd(-598202250)) + StringTable.akd(-598193052) + myQuery.FieldGet(StringTable.akd(-598192977)), textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
								printer.sj(new Bounds
								{
									Left = 155.0,
									Top = page.Row,
									Width = 194.0,
									Height = page.Row + page.GetRight()
								}, myQuery.FieldGet(StringTable.akd(-598192916)), textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
								// Both loops end once Status is false after a Skip.
								myQuery.Skip();
							}
							// After a group, Row moves down 6 and a rule is drawn across the full
							// width. Continuing the example, the rule after a detail at 110 falls
							// at 116.
							page.Row += page.GetRight() + 1;
							printer.DrawLine(0.0, (double)page.Row, (double)page.GetLeft(), (double)page.Row, Color.FromRgb(0, 0, 0), 1);
						}
						printer.EndPage();
						printer.WriteDocument();
						printer.CloseDocument();
						// The document is shown only when at least one page was produced.
						if (printer.GetPageCount() > 0)
						{
							printer.ShowDocument();
						}
						if (printCheckBox.IsChecked == true)
						{
							// The export goes to a second folder beside the executable. That
							// folder is created if needed, and the file name repeats the month
							// range.
							text2 = Path.Combine(Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.akd(-598210811), helpers.ConvertSymbols(reportName)));
							FileSystemHelper.TryCreateDirectory(text2);
							// The printing loop has skipped past every row, so the query is
							// refreshed before the export reads the rows again.
							myQuery.Refresh(true);
							string text5 = Path.Combine(text2, StringTable.akd(-598204442) + helpers.GetMonthName(helpers.ParseIntOrZero(fromCode.Text)) + StringTable.akd(-598180956) + helpers.GetMonthName(helpers.ParseIntOrZero(toCode.Text)) + StringTable.akd(-598210808));
							// Eight export columns: each caption is localized, and each note names
							// the query field the column takes.
							List<ItemDescriptor2> columns = new List<ItemDescriptor2>();
							ItemDescriptor2 column = new ItemDescriptor2 { Desc = strings.Localize(StringTable.akd(-598204845)) };
							column.SetNote(StringTable.akd(-598192960));
							columns.Add(column);
							column = new ItemDescriptor2 { Desc = strings.Localize(StringTable.akd(-598204822)) };
							column.SetNote(StringTable.akd(-598180562));
							columns.Add(column);
							column = new ItemDescriptor2 { Desc = strings.Localize(StringTable.akd(-598193081)) };
							column.SetNote(StringTable.akd(-598193081));
							columns.Add(column);
							column = new ItemDescriptor2 { Desc = strings.Localize(StringTable.akd(-598204536)) };
							column.SetNote(StringTable.akd(-598193341));
							columns.Add(column);
							column = new ItemDescriptor2 { Desc = strings.Localize(StringTable.akd(-598181139)) };
							column.SetNote(StringTable.akd(-598193327));
							columns.Add(column);
							column = new ItemDescriptor2 { Desc = strings.Localize(StringTable.akd(-598204539)) };
							column.SetNote(StringTable.akd(-598193297));
							columns.Add(column);
							column = new ItemDescriptor2 { Desc = strings.Localize(StringTable.akd(-598204522)) };
							column.SetNote(StringTable.akd(-598193283));
							columns.Add(column);
							column = new ItemDescriptor2 { Desc = strings.Localize(StringTable.akd(-598204487)) };
							column.SetNote(StringTable.akd(-598192977));
							columns.Add(column);
							myQuery.SaveToXls(this, text5, columns);
						}
					}
					// The query is freed whether or not it returned rows.
					myQuery.FreeQuery();
				}
			}
			catch (Exception ex)
			{
				// Any failure while querying, printing or exporting ends in a single error dialog
				// that shows the exception message.
				DialogService.ShowMessage(this, strings.Localize(StringTable.akd(-598180830)), ex.Message, MessageIcon.Error);
			}
			// Returns false on every path, including success.
			return false;
		}

		/// <summary>
		/// Passed to the ReportPrinter constructor as a callback. Each call adds one to the page
		/// counter, sets the code to that number followed by a separator and localized text, and
		/// then hands the page record to the printer.
		/// </summary>
		private void PrintPageHeader()
		{
			GridRow row = page;
			int num = row.GetBottom();
			row.SetBottom(num + 1);
			page.SetCode(page.GetBottom().ToString() + StringTable.akd(-598184861) + strings.Localize(StringTable.akd(-598181168)));
			printer.sj(page);
		}
	}
}
