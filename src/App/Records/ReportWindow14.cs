/*
 * A window that collects a month code, a document date and a date range, then prints one report
 * per selected item through a ReportPrinter. The printed output is either one combined file or one
 * file per item. SetupFields registers the form fields with a FormController, which calls LoadForm
 * on load and PrintReport on save. PrintReport walks the item query and, for each item, chooses
 * between PrintMovementReport and PrintStatement. Both write through the shared page GridRow,
 * whose Row is the vertical cursor and whose Priority is the current header line index. Both also
 * use the style fields, which must be rebuilt whenever a new printer is created.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Shared;

namespace App.Records
{
	public sealed partial class ReportWindow14 : BaseWindow
	{
		/// <summary>
		/// Holds parsing and formatting helpers, such as integer parsing that yields zero on bad
		/// input and date formatting.
		/// </summary>
		CommonHelpers helpers = new CommonHelpers();

		readonly DataLookup lookup = new DataLookup();

		/// <summary>
		/// Database connection shared by every query this window runs; each query it opens is
		/// released with FreeQuery once read.
		/// </summary>
		readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));

		string initialCode = string.Empty;

		string initialName = string.Empty;

		int initialLevel;

		FormController form;

		/// <summary>
		/// Turns table strings into display text; Loc passes every caption through it.
		/// </summary>
		readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

		/// <summary>
		/// Options shown in choiceCombo; the selected one feeds every query as the choice
		/// parameter.
		/// </summary>
		List<LookupItem> choices;

		readonly ReportBuilder reportBuilder = new ReportBuilder();

		/// <summary>
		/// Current output document; replaced per item when separate files are requested, otherwise
		/// one for the whole run.
		/// </summary>
		ReportPrinter printer;

		/// <summary>
		/// The four styles depend on the current printer (font scaling and loading), so
		/// CreateStyles must run after each CreatePrinter.
		/// </summary>
		TextStyle titleStyle;

		TextStyle smallStyle;

		TextStyle normalStyle;

		TextStyle boldStyle;

		/// <summary>
		/// Read once in SetupFields from the settings and used as the year parameter of every query
		/// and file name.
		/// </summary>
		string yearText;

		string headerName;

		string footerPrefix;

		/// <summary>
		/// Layout and cursor state shared by all drawing methods: Row is the vertical position,
		/// Right the row height, Left the right edge of the text area, Top the row limit and Bottom
		/// the page counter.
		/// </summary>
		GridRow page = CreatePage();

		/// <summary>
		/// Set in PrintReport before the item loop, because FillItemParameters, GroupParameters and
		/// BuildRangeText read its Item.
		/// </summary>
		LookupItem selectedChoice;

		/// <summary>
		/// Starts as the month passed by the second constructor (the code field's default) and is
		/// overwritten with the code box text at print time.
		/// </summary>
		string monthText = string.Empty;

		DateTime reportDate;

		/// <summary>
		/// Owned by the application's main window; the code, name and level are stored before the
		/// form is built.
		/// </summary>
		public ReportWindow14(string code, string name, string title, string note, int level)
		{
			Owner = System.Windows.Application.Current.MainWindow;
			initialCode = code;
			initialName = name;
			initialLevel = level;
			// InitializeComponent must come first because SetupFields references controls such as
			// codeBox and optionsPanel.closeButton.
			InitializeComponent();
			this.SetupFields();
			Show();
		}

		/// <summary>
		/// Opens the window over a given owner with the month pre-filled in the code field.
		/// </summary>
		public ReportWindow14(Window owner, string month)
		{
			Owner = owner;
			monthText = month;
			InitializeComponent();
			this.SetupFields();
			Show();
		}

		/// <summary>
		/// Entry point from a query view: the constructor shows the window itself, so only an empty
		/// string is returned.
		/// </summary>
		public static string OpenReport(QueryView view)
		{
			new ReportWindow14(view.ActiveWindow, view.GetSelectedValue(StringTable.Get(-598193138)));
			return string.Empty;
		}

		/// <summary>
		/// Builds the initial page layout: row height 4, right edge 195, row limit 270 and page
		/// counter 0. Row starts at 999, above the limit, so the first CheckPageBreak opens a page.
		/// </summary>
		private static GridRow CreatePage()
		{
			GridRow layout = new GridRow
			{
				Row = 999
			};
			layout.SetRight(4);
			layout.SetLeft(195);
			layout.SetTop(270);
			layout.SetBottom(0);
			return layout;
		}

		private static string Str(int key)
		{
			return StringTable.Get(key);
		}

		private string Loc(int key)
		{
			return strings.Localize(StringTable.Get(key));
		}

		/// <summary>
		/// Returns the result of reportBuilder.SaveEntry for the looked-up key with the remaining
		/// arguments null; used for every configuration value in this window.
		/// </summary>
		private string Setting(int key)
		{
			return reportBuilder.SaveEntry(StringTable.Get(key), null, null, null);
		}

		private static QueryParameter Param(string name, string value)
		{
			QueryParameter parameter = new QueryParameter();
			parameter.Name = name;
			parameter.Value = value;
			return parameter;
		}

		/// <summary>
		/// Reads year, header name and footer prefix first, because the fields and reports use
		/// them. The four fields are then registered in order, and form.Initialize runs only after
		/// all of them have been added.
		/// </summary>
		private void SetupFields()
		{
			yearText = Setting(-598187662);
			headerName = Setting(-598180885);
			footerPrefix = Setting(-598188806);
			form = new FormController
			{
				Title = string.Empty,
				Window = this,
				OnLoad = new LoadHandler(LoadForm),
				Mode = EditMode.Report,
				OnSave = new SaveHandler(PrintReport),
				OnDelete = null,
				CloseButton = optionsPanel.closeButton
			};
			// The code field defaults to monthText; F1 or the lookup button runs OnLookupKey, and
			// ValidateCode checks the value.
			form.Fields.Add(form.CreateField(Str(-598193830), monthText, Loc(-598181139), Str(-598187740), 2, 0, Str(-598187716), new ValidationHandler(ValidateCode), codeLabel, codeBox, new List<ShortcutBinding2>
			{
				new ShortcutBinding2
				{
					key = Key.F1,
					trigger = lookupButton,
					handler = new KeyHandler(OnLookupKey)
				}
			}, (TextBox)null));
			// Document date field, defaulting to now; F1 opens the form's date picker.
			form.Fields.Add(form.CreateField(Str(-598188918), DateTime.Now, Loc(-598181696), Str(-598181677), 10, 0, Str(-598181653), new ValidationHandler(form.ValidateField), noteLabel, noteBox, new List<ShortcutBinding2>
			{
				new ShortcutBinding2
				{
					key = Key.F1,
					handler = new KeyHandler(form.PickDate)
				}
			}, (TextBox)null));
			// Start and end dates start empty and are filled by OnLookupKey or ValidateCode from
			// the chosen month.
			form.Fields.Add(form.CreateField(Str(-598189806), string.Empty, Loc(-598189788), Str(-598181677), 10, 0, Str(-598181653), new ValidationHandler(form.ValidateField), startDateLabel, startDateBox, new List<ShortcutBinding2>
			{
				new ShortcutBinding2
				{
					key = Key.F1,
					handler = new KeyHandler(form.PickDate)
				}
			}, (TextBox)null));
			form.Fields.Add(form.CreateField(Str(-598189607), string.Empty, Loc(-598189788), Str(-598181677), 10, 0, Str(-598181653), new ValidationHandler(form.ValidateField), startDateLabel, endDateBox, new List<ShortcutBinding2>
			{
				new ShortcutBinding2
				{
					key = Key.F1,
					handler = new KeyHandler(form.PickDate)
				}
			}, (TextBox)null));
			form.Initialize();
		}

		/// <summary>
		/// Shows a modal lookup that fills codeBox and statusBox, then derives the date range from
		/// the chosen month. Month 4, for example, gives the 1st and the 30th. Values outside 1 to
		/// 12 leave the date boxes unchanged. The boxes are overwritten even if already filled.
		/// Always returns true.
		/// </summary>
		private bool OnLookupKey()
		{
			LookupDialog dialog = new LookupDialog(Str(-598187538), new List<DialogField>
			{
				new DialogField
				{
					Name = Str(-598187528),
					Target = codeBox
				},
				new DialogField
				{
					Name = Str(-598187530),
					Target = statusBox
				}
			}, DialogMode.Lookup)
			{
				Owner = this
			};
			dialog.ShowDialog();
			int month = helpers.ParseIntOrZero(form.GetFieldValue(Str(-598193830)));
			if (month >= 1 && month <= 12)
			{
				DateTime dateTime = new DateTime(helpers.ParseIntOrZero(yearText), month, 1);
				if (helpers.HasDate(dateTime))
				{
					// The last day comes from DaysInMonth, so month-end follows the month length
					// and leap years.
					DateTime dateTime2 = new DateTime(dateTime.Year, dateTime.Month, DateTime.DaysInMonth(dateTime.Year, dateTime.Month));
					startDateBox.Text = helpers.FormatDate(dateTime);
					endDateBox.Text = helpers.FormatDate(dateTime2);
				}
			}
			return true;
		}

		/// <summary>
		/// Looks up the typed code and writes its description into statusBox. When found, it fills
		/// the start and end boxes with the month's first and last day, but only where they are
		/// still empty, unlike OnLookupKey, which overwrites them.
		/// </summary>
		private bool ValidateCode()
		{
			List<QueryParameter> list = new List<QueryParameter>
			{
				Param(Str(-598187528), string.Empty)
			};
			string description;
			bool found = lookup.ExecuteLookupValue(form, Str(-598193830), form.GetFieldText(Str(-598193830)), 2, ValidationMode.None, Str(-598187644), list, Str(-598187530), out description);
			statusBox.Text = description;
			if (found)
			{
				// An unparsable year or a month outside 1 to 12 makes the DateTime constructor
				// throw; the exception is swallowed so validation still returns the lookup result.
				try
				{
					DateTime firstDay = new DateTime(helpers.ParseIntOrZero(yearText), helpers.ParseIntOrZero(form.GetFieldValue(Str(-598193830))), 1);
					DateTime dateTime = new DateTime(firstDay.Year, firstDay.Month, DateTime.DaysInMonth(firstDay.Year, firstDay.Month));
					if (startDateBox.Text == string.Empty)
					{
						startDateBox.Text = helpers.FormatDate(firstDay);
					}
					if (endDateBox.Text == string.Empty)
					{
						endDateBox.Text = helpers.FormatDate(dateTime);
					}
				}
				catch
				{
				}
			}
			return found;
		}

		/// <summary>
		/// Fills the choice list, selects the first entry so selectedChoice is never null at print
		/// time, and shows the status text for the code already in codeBox.
		/// </summary>
		private bool LoadForm()
		{
			choices = reportBuilder.BuildChoiceOptions(false);
			choiceCombo.ItemsSource = choices;
			choiceCombo.SelectedIndex = 0;
			statusBox.Text = reportBuilder.ReadQueryValue(Str(-598187644), Str(-598187528), codeBox.Text, Str(-598187530), null);
			return true;
		}

		/// <summary>
		/// Runs the whole print job. Nothing happens when no item is checked. Any exception is
		/// shown as an error message. Always returns false to the form controller.
		/// </summary>
		private bool PrintReport()
		{
			try
			{
				string selectedIds = reportBuilder.JoinCheckedIds(optionsPanel.GetItems());
				if (selectedIds != string.Empty)
				{
					// Any non-zero parsed setting turns on document info stamping; an unparsable
					// value counts as zero.
					bool stampDocument = helpers.ParseIntOrZero(Setting(-598189591)) != 0;
					// Output goes to a folder next to the running executable, named by formatting
					// the header name after ConvertSymbols.
					string reportPath = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(Str(-598189593), helpers.ConvertSymbols(headerName)));
					selectedChoice = (LookupItem)choiceCombo.SelectedItem;
					reportDate = form.GetFieldDate(Str(-598188918));
					bool sendReport = includeCheck.IsChecked.GetValueOrDefault();
					bool showRanges = helpers.ParseIntOrZero(Setting(-598189695)) > 0;
					bool separateFiles = separateCheck.IsChecked.GetValueOrDefault();
					string fontName = Setting(-598189237);
					List<QueryParameter> itemParameters = new List<QueryParameter>();
					// Styles are cleared so the combined-file branch below recreates them for its
					// new printer.
					smallStyle = null;
					boldStyle = null;
					normalStyle = null;
					titleStyle = null;
					// monthText is refreshed from the code box before any query is built, because
					// FillItemParameters and the file names read it.
					monthText = codeBox.Text;
					// Resetting Row to 999 and the page counter to zero makes the first page break
					// of this run start at page one.
					page.Row = 999;
					page.SetBottom(0);
					bool hasOutput = false;
					string itemsQuery = Str(-598189666);
					string detailQuery = Str(-598190072);
					string extrasQuery = Str(-598190234);
					string notesQuery = Str(-598190196);
					string groupQuery = Str(-598190456);
					string groupLinesQuery = Str(-598190646);
					string summaryQuery = Str(-598191022);
					string periodQuery = Str(-598191085);
					string usedQuery = Str(-598190876);
					string creditsQuery = Str(-598191161);
					// Combined mode creates its single printer up front; separate mode leaves it
					// null until the first item with detail rows.
					if (!separateFiles)
					{
						printer = CreatePrinter(reportPath, string.Concat(new string[]
						{
							Str(-598191402),
							yearText,
							Str(-598180956),
							monthText,
							Str(-598180956),
							helpers.FormatDateTimeSeparated(DateTime.Now),
							FileSuffix()
						}));
						if (titleStyle == null)
						{
							CreateStyles(fontName);
						}
					}
					else
					{
						printer = null;
					}
					// The loop below requires a summary row; if this query returns none, no item
					// is printed.
					MyQuery summary = connection.AddQuery(summaryQuery, new List<QueryParameter>
					{
						Param(Str(-598191386), yearText),
						Param(Str(-598191372), codeBox.Text)
					}, true);
					// The checked item ids are formatted into the item query text, and the year is
					// a parameter.
					MyQuery items = connection.AddQuery(string.Format(itemsQuery, selectedIds), new List<QueryParameter>
					{
						Param(Str(-598192930), yearText)
					}, true);
					while (items.Status && summary.Status)
					{
						// Rebuilds the shared parameter list for this item before the detail query
						// reads it.
						FillItemParameters(itemParameters, items.FieldGet(Str(-598192960)));
						MyQuery detail = connection.AddQuery(detailQuery, itemParameters, true);
						if (detail.Status)
						{
							// Separate mode opens a new file for each item with detail rows,
							// naming it after the item and a detail field, and recreates the
							// styles for that printer.
							if (separateFiles)
							{
								printer = CreatePrinter(reportPath, string.Concat(new string[]
								{
									Str(-598191486),
									yearText,
									Str(-598180956),
									monthText,
									Str(-598180956),
									helpers.ConvertSymbols(items.FieldGet(Str(-598180562))),
									Str(-598180956),
									detail.FieldGet(Str(-598183914)),
									Str(-598180956),
									helpers.FormatDateTimeSeparated(DateTime.Now),
									FileSuffix()
								}));
								CreateStyles(fontName);
								if (stampDocument)
								{
									printer.SetDocumentInfo(headerName, helpers.FormatDateDotted(items.FieldGetDate(Str(-598192612))));
								}
								hasOutput = true;
							}
							// A positive line count selects the movement report. Zero or an
							// unparsable value selects the statement layout.
							int.TryParse(detail.FieldGet(Str(-598191472)), out int lineCount);
							if (lineCount > 0)
							{
								PrintMovementReport(items, detail, itemParameters, creditsQuery);
							}
							else
							{
								PrintStatement(items, detail, summary, showRanges, groupQuery, groupLinesQuery, extrasQuery, periodQuery, usedQuery, notesQuery);
							}
						}
						else
						{
							// An item without detail rows clears the flag so no empty file is
							// saved for it. The flag stays true after a successful item until the
							// next item's detail is checked.
							hasOutput = false;
						}
						detail.FreeQuery();
						// In separate mode, each item's file is finished, saved and shown right
						// away, and can be mailed to the address stored on the item.
						if (separateFiles & hasOutput)
						{
							printer.FinishPage();
							printer.SaveDocument();
							printer.ShowDocument();
							Mouse.OverrideCursor = Cursors.Arrow;
							// Mailing needs the checkbox and an item address that is not blank.
							if (sendReport && !helpers.IsAllSpaces(items.FieldGet(Str(-598202092))))
							{
								new ExportDialog(this, Setting(-598195181), Setting(-598195154), Setting(-598195140), items.FieldGet(Str(-598202092)), Setting(-598194981), Loc(-598191396) + Str(-598194988) + items.FieldGet(Str(-598180562)) + Str(-598193052) + yearText + Str(-598184861) + helpers.GetMonthName(helpers.ParseIntOrZero(monthText)), string.Format(Loc(-598202078), headerName, items.FieldGet(Str(-598180562)), yearText, monthText), new string[] { printer.GetFilePath() }, Setting(-598194962) == Str(-598194948), Setting(-598194956), Setting(-598195069), Setting(-598195042), Setting(-598195030)).Execute();
							}
						}
						// Advances to the next item; the loop ends when the item query has no more
						// rows.
						items.Skip();
					}
					items.FreeQuery();
					summary.FreeQuery();
					Mouse.OverrideCursor = Cursors.Arrow;
					// Combined mode saves and shows the single file, optionally mails it to the
					// configured address, and sends it to the printer only if it has pages.
					if (!separateFiles)
					{
						printer.FinishPage();
						printer.SaveDocument();
						printer.ShowDocument();
						if (sendReport && !helpers.IsAllSpaces(Setting(-598194997)))
						{
							new ExportDialog(this, Setting(-598195181), Setting(-598195154), Setting(-598195140), Setting(-598194997), Setting(-598194981), Loc(-598191396) + Str(-598194988) + yearText + Str(-598184861) + helpers.GetMonthName(helpers.ParseIntOrZero(monthText)), string.Format(Loc(-598201910), headerName, yearText, monthText), new string[] { printer.GetFilePath() }, Setting(-598194962) == Str(-598194948), Setting(-598194956), Setting(-598195069), Setting(-598195042), Setting(-598195030)).Execute();
						}
						if (printer.GetPageCount() > 0)
						{
							printer.PrintDocument();
						}
					}
					else
					{
						// Separate mode ends with a message naming the output folder.
						DialogService.ShowMessage(this, Loc(-598180837), string.Format(Loc(-598201898), reportPath), MessageIcon.Information);
					}
				}
			}
			catch (Exception ex)
			{
				DialogService.ShowMessage(this, Loc(-598180830), ex.Message, MessageIcon.Error);
			}
			return false;
		}

		/// <summary>
		/// Clears and refills the list in place with item id, year, month and choice, so the same
		/// list object can be reused for every item.
		/// </summary>
		private void FillItemParameters(List<QueryParameter> itemParameters, string itemId)
		{
			itemParameters.Clear();
			itemParameters.Add(Param(Str(-598192244), itemId));
			itemParameters.Add(Param(Str(-598192216), yearText));
			itemParameters.Add(Param(Str(-598193138), monthText));
			itemParameters.Add(Param(Str(-598192218), selectedChoice.Item));
		}

		/// <summary>
		/// The source box selection decides the output orientation; FileSuffix makes the same
		/// comparison, so the file suffix always matches. PrintPageHeader is handed to the printer
		/// as its header callback.
		/// </summary>
		private ReportPrinter CreatePrinter(string reportPath, string fileName)
		{
			Orientation2 output = (string)optionsPanel.sourceBox.SelectedValue == Str(-598183685) ? Orientation2.Landscape : Orientation2.Portrait;
			return new ReportPrinter(this, Loc(-598191396), PageOrientation3.Portrait, PageOrientation2.Portrait, new Action(PrintPageHeader), Alignment.Left, output, page.GetLeft(), reportPath, fileName);
		}

		private string FileSuffix()
		{
			return (string)optionsPanel.sourceBox.SelectedValue == Str(-598183685) ? Str(-598183804) : Str(-598180932);
		}

		/// <summary>
		/// Size is scaled by the current printer and the font is loaded from it, so a style belongs
		/// to the printer that existed when it was made.
		/// </summary>
		private TextStyle CreateStyle(string fontName, bool bold, int size)
		{
			TextStyle style = new TextStyle();
			style.Name = fontName;
			style.Family = new FontFamily(fontName);
			style.Bold = bold;
			style.Italic = false;
			style.Underline = false;
			style.Size = printer.ScaleFontSize(size);
			style.Font = printer.LoadFont(fontName, false, bold, false);
			return style;
		}

		/// <summary>
		/// Title 14 points bold, normal and bold at 9, small at 7, before printer scaling.
		/// </summary>
		private void CreateStyles(string fontName)
		{
			titleStyle = CreateStyle(fontName, true, 14);
			normalStyle = CreateStyle(fontName, false, 9);
			boldStyle = CreateStyle(fontName, true, 9);
			smallStyle = CreateStyle(fontName, false, 7);
		}

		/// <summary>
		/// Adds a column heading to the page header list, always in the normal style; the second
		/// coordinate goes into Top.
		/// </summary>
		private void AddHeaderLabel(double left, double right, string text, TextAlignment alignment)
		{
			LabelInfo2 label = new LabelInfo2();
			label.Left = left;
			label.Top = right;
			label.Desc = text;
			label.Alignment = alignment;
			label.owner = normalStyle;
			page.GetItems().Add(label);
		}

		/// <summary>
		/// Adds a header-block entry on the current line. With nextLine set, the column still takes
		/// the current line and the line counter then advances, so the next column starts a new
		/// line.
		/// </summary>
		private void AddColumn(string text, TextAlignment alignment, double left, double right, TextStyle style, bool nextLine)
		{
			DetailColumn column = new DetailColumn();
			column.Desc = text;
			column.SetAlignment(alignment);
			column.Left = left;
			column.SetRight(right);
			column.Style = style;
			int line = page.GetPriority();
			if (nextLine)
			{
				page.SetPriority(line + 1);
			}
			column.SetLine(line);
			page.GetEntries().Add(column);
		}

		/// <summary>
		/// Advances the header line without adding a column, ending a line whose last column was
		/// added with nextLine false.
		/// </summary>
		private void NextLine()
		{
			page.SetPriority(page.GetPriority() + 1);
		}

		/// <summary>
		/// Writes a caption from its left position to 39, then a separator string centred between
		/// 39 and 42; the value column starts at 42.
		/// </summary>
		private void AddCaption(int captionKey, double left)
		{
			AddColumn(Loc(captionKey), TextAlignment.Left, left, 39.0, normalStyle, false);
			AddColumn(Str(-598192519), TextAlignment.Center, 39.0, 42.0, normalStyle, false);
		}

		/// <summary>
		/// Caption plus a bold value from 42 to the given right edge, and ends the line.
		/// </summary>
		private void AddField(int captionKey, string value, double right)
		{
			AddCaption(captionKey, 1.0);
			AddColumn(value, TextAlignment.Left, 42.0, right, boldStyle, true);
		}

		/// <summary>
		/// Caption, bold amount and unit label on the current line. When showRanges is set, the
		/// range text for the given kind is added from 82 to rangeRight. The line is not ended
		/// here, so the caller ends it with NextLine or AddRemainingColumns.
		/// </summary>
		private void AddBalanceLine(int captionKey, double amount, string kind, double rangeRight, string itemId, bool showRanges)
		{
			AddCaption(captionKey, 1.0);
			AddColumn(amount.ToString(Str(-598192888)), TextAlignment.Right, 42.0, 70.0, boldStyle, false);
			AddColumn(Loc(-598189403), TextAlignment.Left, 71.0, 80.0, normalStyle, false);
			if (showRanges)
			{
				AddColumn(BuildRangeText(connection, itemId, yearText, monthText, kind, selectedChoice.Item), TextAlignment.Left, 82.0, rangeRight, normalStyle, false);
			}
		}

		/// <summary>
		/// Appends a labelled bold amount at 145 to 195 and ends the line; used after balance lines
		/// that stop at 145.
		/// </summary>
		private void AddRemainingColumns(double remaining)
		{
			AddColumn(Loc(-598201373) + Str(-598192519), TextAlignment.Left, 145.0, 175.0, normalStyle, false);
			AddColumn(remaining.ToString(Str(-598192888)), TextAlignment.Right, 176.0, 185.0, boldStyle, false);
			AddColumn(Loc(-598189403), TextAlignment.Left, 186.0, 195.0, normalStyle, true);
		}

		/// <summary>
		/// Puts two labelled amounts side by side from 82 to 195 on one line and ends it.
		/// </summary>
		private void AddComparisonLine(int captionKey, double itemAmount, double balanceAmount)
		{
			AddColumn(Loc(captionKey) + Str(-598192519), TextAlignment.Left, 82.0, 120.0, normalStyle, false);
			AddColumn(itemAmount.ToString(Str(-598192888)), TextAlignment.Right, 121.0, 130.0, boldStyle, false);
			AddColumn(Loc(-598189403), TextAlignment.Left, 131.0, 140.0, normalStyle, false);
			AddColumn(Loc(-598201494) + Str(-598192519), TextAlignment.Left, 145.0, 175.0, normalStyle, false);
			AddColumn(balanceAmount.ToString(Str(-598192888)), TextAlignment.Right, 176.0, 185.0, boldStyle, false);
			AddColumn(Loc(-598189403), TextAlignment.Left, 186.0, 195.0, normalStyle, true);
		}

		/// <summary>
		/// Draws one text cell on the current Row: the right edge goes into Width and the row's
		/// bottom, Row plus row height, into Height. Text is always black.
		/// </summary>
		private void DrawCell(double left, double right, string text, TextStyle style, TextAlignment alignment)
		{
			Bounds bounds = new Bounds();
			bounds.Left = left;
			bounds.Top = page.Row;
			bounds.Width = right;
			bounds.Height = page.Row + page.GetRight();
			printer.DrawText(bounds, text, style, Color.FromRgb(0, 0, 0), alignment);
		}

		/// <summary>
		/// Draws a one-unit black horizontal line across the current Row.
		/// </summary>
		private void DrawRule(double left, double right)
		{
			printer.DrawLine(left, page.Row, right, page.Row, Color.FromRgb(0, 0, 0), 1);
		}

		/// <summary>
		/// Opens a new page once one more row would cross the limit. With limit 270 and row height
		/// 4, that happens when Row exceeds 266, so the initial 999 always triggers it.
		/// </summary>
		private void CheckPageBreak()
		{
			if (page.Row > page.GetTop() - page.GetRight())
			{
				printer.NewPage();
			}
		}

		/// <summary>
		/// Builds the fallback address from three settings joined by a separator; used when the
		/// detail row names no owner or the owner lookup returns no row.
		/// </summary>
		private string DefaultAddress()
		{
			return Setting(-598192009) + Str(-598193052) + Setting(-598188806) + Str(-598193052) + Setting(-598192124);
		}

		/// <summary>
		/// Prints the movement layout for one item. It fills the page header, lists every movement
		/// in the date range with running totals, then the credits and a signature footer. Nothing
		/// is drawn when the movement query returns no rows, but the query is still freed.
		/// </summary>
		private void PrintMovementReport(MyQuery items, MyQuery detail, List<QueryParameter> itemParameters, string creditsQuery)
		{
			MyQuery movements = connection.AddQuery(Str(-598191442), new List<QueryParameter>
			{
				Param(Str(-598195073), items.FieldGet(Str(-598192960))),
				Param(Str(-598195187), helpers.FormatDateSlashed(form.GetFieldDate(Str(-598189806)))),
				Param(Str(-598195187), helpers.FormatDateSlashed(form.GetFieldDate(Str(-598189607)))),
				Param(Str(-598191675), selectedChoice.Item)
			}, true);
			if (movements.Status)
			{
				// Row is forced past the limit so this item starts on a fresh page at the first
				// CheckPageBreak.
				page.Row = 999;
				page.SetName(Loc(-598191661));
				page.SetTitle(startDateBox.Text + Str(-598194988) + endDateBox.Text);
				page.SetComment(Loc(-598189146) + Str(-598181267) + headerName);
				page.SetLabel(string.Empty);
				page.SetCode(string.Empty);
				page.primary = titleStyle;
				page.secondary = boldStyle;
				page.tertiary = smallStyle;
				// Header column labels are rebuilt per item; the middle columns appear only when
				// the detail checkbox, and then the subtotal checkbox, are ticked, matching the
				// cells drawn below.
				page.SetEntries(new List<LabelInfo2>());
				AddHeaderLabel(1.0, 20.0, Loc(-598191636), TextAlignment.Left);
				if (detailCheck.IsChecked.GetValueOrDefault())
				{
					AddHeaderLabel(21.0, 50.0, Loc(-598191617), TextAlignment.Left);
					if (subtotalCheck.IsChecked.GetValueOrDefault())
					{
						AddHeaderLabel(51.0, 80.0, Loc(-598191741), TextAlignment.Left);
					}
				}
				AddHeaderLabel(81.0, 110.0, Loc(-598191722), TextAlignment.Right);
				AddHeaderLabel(119.0, 140.0, Loc(-598191683), TextAlignment.Right);
				AddHeaderLabel(141.0, page.GetLeft() - 1, Loc(-598192063), TextAlignment.Left);
				// The header block line counter restarts at zero for this item's fields.
				page.SetPriority(0);
				page.SetEntries(new List<DetailColumn>());
				AddField(-598189559, items.FieldGet(Str(-598180562)), 110.0);
				AddField(-598189561, items.FieldGet(Str(-598192388)), 110.0);
				AddField(-598189546, items.FieldGet(Str(-598192598)), 110.0);
				AddField(-598189509, helpers.FormatDate(items.FieldGetDate(Str(-598192612))), 110.0);
				AddField(-598189363, items.FieldGet(Str(-598192484)) + Str(-598193052) + items.FieldGet(Str(-598192470)) + Str(-598193052) + items.FieldGet(Str(-598192456)), page.GetLeft() - 1);
				AddCaption(-598192048, 1.0);
				string address;
				// A zero or unparsable owner id selects the default address; otherwise the owner's
				// three address parts are joined.
				if (helpers.ParseIntOrZero(detail.FieldGet(Str(-598192007))) == 0)
				{
					address = DefaultAddress();
				}
				else
				{
					MyQuery owner = connection.AddQuery(Str(-598192107), new List<QueryParameter>
					{
						Param(Str(-598191936), detail.FieldGet(Str(-598192007)))
					}, true);
					if (owner.Status)
					{
						address = owner.FieldGet(Str(-598191906)) + Str(-598193052) + owner.FieldGet(Str(-598191892)) + Str(-598193052) + owner.FieldGet(Str(-598191878));
					}
					else
					{
						address = DefaultAddress();
					}
					owner.FreeQuery();
				}
				AddColumn(address, TextAlignment.Left, 42.0, page.GetLeft() - 1, boldStyle, true);
				AddField(-598191992, items.FieldGet(Str(-598191976)), page.GetLeft() - 1);
				AddField(-598189331, items.FieldGet(Str(-598193081)), page.GetLeft() - 1);
				AddField(-598191978, Loc(-598192063), page.GetLeft() - 1);
				AddField(-598191944, selectedChoice.Desc, page.GetLeft() - 1);
				double count = 0.0;
				double totalUnits = 0.0;
				double totalOut = 0.0;
				double totalIn = 0.0;
				// Each movement row adds to the count and the three totals; the page check comes
				// before drawing so a row never crosses the limit.
				while (movements.Status)
				{
					CheckPageBreak();
					count += 1.0;
					DrawCell(1.0, 20.0, helpers.FormatDate(movements.FieldGetDate(Str(-598195187))), normalStyle, TextAlignment.Left);
					if (detailCheck.IsChecked.GetValueOrDefault())
					{
						DrawCell(21.0, 50.0, movements.FieldGet(Str(-598189315)) + Str(-598180956) + movements.FieldGet(Str(-598189429)), normalStyle, TextAlignment.Left);
						if (subtotalCheck.IsChecked.GetValueOrDefault())
						{
							DrawCell(51.0, 80.0, movements.FieldGetDouble(Str(-598200504)).ToString(Str(-598181322)) + Str(-598180956) + Loc(-598200506), normalStyle, TextAlignment.Left);
						}
					}
					double amountIn = movements.FieldGetDouble(Str(-598189415));
					double amountOut = movements.FieldGetDouble(Str(-598189417));
					totalIn += amountIn;
					totalOut += amountOut;
					totalUnits += movements.FieldGetDouble(Str(-598200504));
					DrawCell(81.0, 110.0, amountIn.ToString(Str(-598192888)), boldStyle, TextAlignment.Right);
					// The centre mark depends on whether the movement's type field equals a fixed
					// value.
					string mark = movements.FieldGet(Str(-598200493)) == Str(-598180521) ? Str(-598200456) : Str(-598200479);
					DrawCell(111.0, 115.0, mark, boldStyle, TextAlignment.Center);
					DrawCell(116.0, 140.0, amountOut.ToString(Str(-598192888)), boldStyle, TextAlignment.Right);
					DrawCell(141.0, page.GetLeft() - 1, movements.FieldGet(Str(-598200461)), boldStyle, TextAlignment.Left);
					page.Row += page.GetRight();
					movements.Skip();
				}
				// The totals line sits between two rules, one unit below the last row and one unit
				// after the row height.
				CheckPageBreak();
				page.Row++;
				DrawRule(0.0, page.GetLeft());
				DrawCell(1.0, 20.0, count.ToString(Str(-598192888)) + Str(-598193052) + Loc(-598189403), boldStyle, TextAlignment.Left);
				if (detailCheck.IsChecked.GetValueOrDefault() && subtotalCheck.IsChecked.GetValueOrDefault())
				{
					DrawCell(51.0, 80.0, totalUnits.ToString(Str(-598181322)) + Str(-598180956) + Loc(-598200506), boldStyle, TextAlignment.Left);
				}
				DrawCell(81.0, 110.0, totalIn.ToString(Str(-598192888)), boldStyle, TextAlignment.Right);
				DrawCell(111.0, 120.0, Loc(-598200575), boldStyle, TextAlignment.Left);
				DrawCell(111.0, 140.0, totalOut.ToString(Str(-598192888)), boldStyle, TextAlignment.Right);
				DrawCell(141.0, 150.0, Loc(-598200575), boldStyle, TextAlignment.Left);
				page.Row += page.GetRight() + 1;
				DrawRule(0.0, page.GetLeft());
				page.Row++;
				// Refills the parameter list for the credits query with the same item values used
				// for the detail query.
				FillItemParameters(itemParameters, items.FieldGet(Str(-598192960)));
				MyQuery credits = connection.AddQuery(creditsQuery, itemParameters, true);
				if (credits.Status)
				{
					// The closing balance starts from the incoming total and adds each credit
					// amount plus its extra amount. Incoming 100 with credits 20 and 30 and one
					// extra of 5, for example, prints 155.
					double creditExtra = 0.0;
					double balance = totalIn;
					while (credits.Status)
					{
						CheckPageBreak();
						balance += credits.FieldGetDouble(Str(-598180492));
						DrawCell(1.0, 80.0, credits.FieldGet(Str(-598180097)), normalStyle, TextAlignment.Left);
						DrawCell(81.0, 110.0, credits.FieldGetDouble(Str(-598180492)).ToString(Str(-598192888)), boldStyle, TextAlignment.Right);
						DrawCell(111.0, 140.0, Loc(-598200575), boldStyle, TextAlignment.Left);
						if (credits.FieldGetDouble(Str(-598193102)) != 0.0)
						{
							creditExtra += credits.FieldGetDouble(Str(-598193102));
							DrawCell(120.0, 135.0, Loc(-598200559), normalStyle, TextAlignment.Left);
							DrawCell(136.0, 150.0, credits.FieldGetDouble(Str(-598193102)).ToString(Str(-598192888)), boldStyle, TextAlignment.Right);
							DrawCell(151.0, 160.0, Loc(-598200575), boldStyle, TextAlignment.Left);
						}
						credits.Skip();
						page.Row += page.GetRight();
					}
					CheckPageBreak();
					DrawCell(1.0, 80.0, Loc(-598200530), normalStyle, TextAlignment.Left);
					DrawCell(81.0, 110.0, (balance + creditExtra).ToString(Str(-598192888)), boldStyle, TextAlignment.Right);
					DrawCell(111.0, 140.0, Loc(-598200575), boldStyle, TextAlignment.Left);
					page.Row += page.GetRight() + 1;
					DrawRule(0.0, page.GetLeft());
				}
				credits.FreeQuery();
				// Leaves three blank rows before the footer and checks the page once, so the
				// footer and its signature lines stay together.
				page.Row += page.GetRight() * 3;
				CheckPageBreak();
				DrawCell(1.0, page.GetLeft(), footerPrefix + Str(-598184856) + noteBox.Text, normalStyle, TextAlignment.Left);
				DrawRule(0.0, 35.0);
				DrawRule(150.0, page.GetLeft());
				page.Row += page.GetRight() * 2;
				DrawCell(1.0, 35.0, Loc(-598189377), normalStyle, TextAlignment.Center);
				DrawCell(150.0, page.GetLeft(), Loc(-598189755), normalStyle, TextAlignment.Center);
			}
			movements.FreeQuery();
		}

		/// <summary>
		/// Builds a new parameter list on each call, so the group and group line queries each get
		/// their own list.
		/// </summary>
		private List<QueryParameter> GroupParameters(string itemId)
		{
			return new List<QueryParameter>
			{
				Param(Str(-598200387), itemId),
				Param(Str(-598200757), yearText),
				Param(Str(-598200743), monthText),
				Param(Str(-598200745), selectedChoice.Item)
			};
		}

		/// <summary>
		/// Prints the statement layout for one item: header fields, either group lines or a single
		/// amount, extra lines, then balances when the detail marks them. One line is drawn per
		/// detail row, followed by notes and a footer.
		/// </summary>
		private void PrintStatement(MyQuery items, MyQuery detail, MyQuery summary, bool showRanges, string groupQuery, string groupLinesQuery, string extrasQuery, string periodQuery, string usedQuery, string notesQuery)
		{
			string itemId = items.FieldGet(Str(-598192960));
			page.Row = 999;
			page.SetName(Loc(-598191396));
			page.SetTitle(yearText + Str(-598195018) + helpers.GetMonthName(helpers.ParseIntOrZero(monthText)));
			page.SetComment(Loc(-598189146) + Str(-598181267) + headerName);
			page.SetLabel(string.Empty);
			page.SetCode(string.Empty);
			page.primary = titleStyle;
			page.secondary = boldStyle;
			page.tertiary = smallStyle;
			page.SetEntries(new List<LabelInfo2>());
			AddHeaderLabel(1.0, page.GetLeft() - 1, Loc(-598200524), TextAlignment.Center);
			page.SetPriority(0);
			page.SetEntries(new List<DetailColumn>());
			AddField(-598189559, items.FieldGet(Str(-598180562)), 110.0);
			AddCaption(-598189345, 1.0);
			AddColumn(items.FieldGet(Str(-598192643)), TextAlignment.Left, 42.0, 110.0, boldStyle, false);
			AddColumn(Loc(-598189331) + Str(-598192519), TextAlignment.Left, 110.0, 145.0, normalStyle, false);
			AddColumn(items.FieldGet(Str(-598193081)), TextAlignment.Left, 145.0, 185.0, boldStyle, true);
			AddCaption(-598200379, 1.0);
			AddColumn(helpers.FormatDate(detail.FieldGetDate(Str(-598200361))) + Str(-598180956) + helpers.FormatDate(detail.FieldGetDate(Str(-598200347))), TextAlignment.Left, 42.0, 110.0, boldStyle, false);
			AddColumn(selectedChoice.Desc, TextAlignment.Left, 110.0, page.GetLeft(), normalStyle, true);
			AddField(-598200333, detail.FieldGet(Str(-598181636)), 110.0);
			AddField(-598200448, detail.FieldGet(Str(-598192843)), 110.0);
			// Items whose type field matches a fixed value show the group total and its lines;
			// other items show one amount from the detail row.
			if (items.FieldGet(Str(-598200428)) == Str(-598200414))
			{
				MyQuery group = connection.AddQuery(groupQuery, GroupParameters(itemId), true);
				if (group.Status)
				{
					AddCaption(-598200731, 1.0);
					AddColumn(group.FieldGetDouble(Str(-598200713)).ToString(Str(-598192888)), TextAlignment.Right, 42.0, 70.0, boldStyle, false);
					AddColumn(Loc(-598200831), TextAlignment.Left, 71.0, 90.0, normalStyle, true);
					MyQuery groupLines = connection.AddQuery(groupLinesQuery, GroupParameters(itemId), true);
					while (groupLines.Status)
					{
						AddColumn(groupLines.FieldGet(Str(-598200805)), TextAlignment.Left, 42.0, 110.0, normalStyle, false);
						AddColumn(groupLines.FieldGetDouble(Str(-598200791)).ToString(Str(-598181322)), TextAlignment.Right, 110.0, 130.0, normalStyle, false);
						AddColumn(Loc(-598200793), TextAlignment.Left, 132.0, 145.0, normalStyle, false);
						AddColumn(groupLines.FieldGetDouble(Str(-598200781)).ToString(Str(-598181322)), TextAlignment.Right, 145.0, 160.0, normalStyle, false);
						AddColumn(Loc(-598200831), TextAlignment.Left, 162.0, 175.0, normalStyle, true);
						groupLines.Skip();
					}
					groupLines.FreeQuery();
				}
				group.FreeQuery();
			}
			else
			{
				AddCaption(-598200639, 1.0);
				AddColumn(detail.FieldGetDouble(Str(-598200609)).ToString(Str(-598192888)), TextAlignment.Right, 42.0, 70.0, boldStyle, false);
				AddColumn(Loc(-598200831), TextAlignment.Left, 71.0, 90.0, normalStyle, true);
			}
			// Each extra line shows a bold amount and, when its flag equals a fixed value, a
			// second amount at the right; otherwise only the first amount, in another number
			// format.
			MyQuery extras = connection.AddQuery(extrasQuery, new List<QueryParameter>
			{
				Param(Str(-598200595), itemId),
				Param(Str(-598200581), yearText),
				Param(Str(-598200695), monthText),
				Param(Str(-598200697), selectedChoice.Item)
			}, true);
			if (extras.Status)
			{
				AddColumn(Setting(-598200683), TextAlignment.Left, 1.0, 39.0, normalStyle, false);
				AddColumn(Str(-598192519), TextAlignment.Center, 39.0, 42.0, normalStyle, false);
				while (extras.Status)
				{
					AddColumn(extras.FieldGet(Str(-598180097)), TextAlignment.Left, 42.0, 110.0, boldStyle, false);
					if (extras.FieldGet(Str(-598200667)) == Str(-598180542))
					{
						AddColumn(extras.FieldGetDouble(Str(-598200653)).ToString(Str(-598192888)), TextAlignment.Right, 110.0, 130.0, boldStyle, false);
						AddColumn(Loc(-598200506), TextAlignment.Left, 132.0, 145.0, normalStyle, false);
						AddColumn(extras.FieldGetDouble(Str(-598201023)).ToString(Str(-598192888)), TextAlignment.Right, 175.0, 185.0, boldStyle, false);
						AddColumn(Loc(-598200575), TextAlignment.Left, 186.0, 195.0, normalStyle, true);
					}
					else
					{
						AddColumn(extras.FieldGetDouble(Str(-598200653)).ToString(Str(-598193106)), TextAlignment.Right, 110.0, 130.0, boldStyle, false);
						AddColumn(Loc(-598200506), TextAlignment.Left, 132.0, 145.0, normalStyle, true);
					}
					extras.Skip();
				}
			}
			extras.FreeQuery();
			// PrintBalances reads the first detail row, so it must run before the loop below moves
			// the detail cursor.
			if (detail.FieldGet(Str(-598180498)) != Str(-598200993))
			{
				PrintBalances(items, detail, summary, showRanges, periodQuery, usedQuery, itemId);
			}
			// Consumes the remaining rows of the caller's detail query; PrintReport frees it
			// afterwards.
			while (detail.Status)
			{
				CheckPageBreak();
				// The line quantity is one detail amount minus another.
				double quantity = detail.FieldGetDouble(Str(-598180492)) - detail.FieldGetDouble(Str(-598180606));
				// For this type and item flag, the quantity is rounded to a multiple of five and
				// never printed below the original. If the helper returns 10 for 12, for example,
				// 15 is printed.
				if (detail.FieldGet(Str(-598180127)) == Str(-598180518) && items.FieldGet(Str(-598201656)) == Str(-598180521))
				{
					double rounded = helpers.RoundToNearestFive(quantity);
					if (quantity > rounded)
					{
						rounded += 5.0;
					}
					DrawCell(1.0, 90.0, detail.FieldGet(Str(-598180097)), normalStyle, TextAlignment.Left);
					DrawCell(91.0, 130.0, rounded.ToString(Str(-598192888)), boldStyle, TextAlignment.Right);
					DrawCell(131.0, 190.0, Loc(-598201658), normalStyle, TextAlignment.Left);
				}
				else
				{
					if (detail.FieldGet(Str(-598180127)) == Str(-598180518) && items.FieldGet(Str(-598201656)) == Str(-598201556))
					{
						DrawCell(1.0, 90.0, Loc(-598201623), normalStyle, TextAlignment.Left);
					}
					else
					{
						DrawCell(1.0, 90.0, detail.FieldGet(Str(-598180097)), normalStyle, TextAlignment.Left);
					}
					// For this line type, the extra amount is added to the printed quantity.
					if (detail.FieldGet(Str(-598180127)) == Str(-598193095))
					{
						DrawCell(91.0, 130.0, (quantity + detail.FieldGetDouble(Str(-598193102))).ToString(Str(-598192888)), boldStyle, TextAlignment.Right);
					}
					else
					{
						DrawCell(91.0, 130.0, quantity.ToString(Str(-598192888)), boldStyle, TextAlignment.Right);
					}
					DrawCell(131.0, 190.0, Loc(-598200831), normalStyle, TextAlignment.Left);
					// When the detail flag matches, any positive extra amount is shown, and a note
					// is chosen from the three flags. Only the three flag combinations tested
					// produce text; any other combination prints nothing. Otherwise a non-blank
					// remark field is shown wrapped in two fixed strings.
					if (detail.FieldGet(Str(-598201606)) == Str(-598201720))
					{
						if (detail.FieldGetDouble(Str(-598193102)) > 0.0)
						{
							DrawCell(145.0, 170.0, detail.FieldGetDouble(Str(-598193102)).ToString(Str(-598192888)), boldStyle, TextAlignment.Right);
							DrawCell(171.0, 195.0, Loc(-598201728), normalStyle, TextAlignment.Left);
						}
						string firstFlag = detail.FieldGet(Str(-598201698));
						string secondFlag = detail.FieldGet(Str(-598201684));
						string thirdFlag = detail.FieldGet(Str(-598201670));
						if (firstFlag == Str(-598201720) && secondFlag == Str(-598201720) && thirdFlag == Str(-598180542))
						{
							DrawCell(145.0, 195.0, string.Empty, smallStyle, TextAlignment.Left);
						}
						else if (firstFlag == Str(-598180542) && secondFlag == Str(-598201720) && thirdFlag == Str(-598180542))
						{
							DrawCell(145.0, 195.0, Loc(-598202040), smallStyle, TextAlignment.Left);
						}
						else if (secondFlag == Str(-598180542) && thirdFlag == Str(-598180542))
						{
							DrawCell(145.0, 195.0, Loc(-598202018), smallStyle, TextAlignment.Left);
						}
					}
					else if (!helpers.IsAllSpaces(detail.FieldGet(Str(-598202014))))
					{
						DrawCell(145.0, 195.0, Str(-598184837) + detail.FieldGet(Str(-598202014)) + Str(-598184845), smallStyle, TextAlignment.Left);
					}
				}
				page.Row += page.GetRight();
				detail.Skip();
			}
			// Notes are printed between rules only when the notes query returns rows; each note
			// shows one amount minus another, like the detail lines.
			MyQuery notes = connection.AddQuery(notesQuery, new List<QueryParameter>
			{
				Param(Str(-598192230), itemId),
				Param(Str(-598179845), yearText),
				Param(Str(-598179959), monthText),
				Param(Str(-598192218), selectedChoice.Item)
			}, true);
			if (notes.Status)
			{
				page.Row++;
				DrawRule(0.0, page.GetLeft());
				DrawCell(0.0, page.GetLeft(), Loc(-598202000), normalStyle, TextAlignment.Center);
				page.Row += page.GetRight();
				page.Row++;
				DrawRule(0.0, page.GetLeft());
				while (notes.Status)
				{
					CheckPageBreak();
					DrawCell(1.0, 90.0, notes.FieldGet(Str(-598180097)), normalStyle, TextAlignment.Left);
					DrawCell(91.0, 130.0, (notes.FieldGetDouble(Str(-598180492)) - notes.FieldGetDouble(Str(-598180606))).ToString(Str(-598192888)), boldStyle, TextAlignment.Right);
					DrawCell(131.0, 190.0, Loc(-598200831), normalStyle, TextAlignment.Left);
					page.Row += page.GetRight();
					notes.Skip();
				}
				page.Row++;
				DrawRule(0.0, page.GetLeft());
			}
			notes.FreeQuery();
			// Leaves two blank rows, checks the page once, then prints the footer text and a
			// single signature line on the right.
			page.Row += page.GetRight() * 2;
			CheckPageBreak();
			DrawCell(1.0, page.GetLeft(), footerPrefix + Str(-598184856) + noteBox.Text, normalStyle, TextAlignment.Left);
			page.Row += page.GetRight();
			DrawRule(150.0, page.GetLeft());
			page.Row += page.GetRight() * 2;
			DrawCell(150.0, page.GetLeft(), Loc(-598202109), normalStyle, TextAlignment.Center);
		}

		/// <summary>
		/// Adds the balance section to the header block: a summary amount and its product with a
		/// detail factor, then the period figures when a period row exists, then a series of
		/// balance lines. These are followed by totals compared against values read by
		/// reportBuilder.ReadBalances.
		/// </summary>
		private void PrintBalances(MyQuery items, MyQuery detail, MyQuery summary, bool showRanges, string periodQuery, string usedQuery, string itemId)
		{
			AddCaption(-598201001, 1.0);
			AddColumn(summary.FieldGetDouble(Str(-598181750)).ToString(Str(-598192888)), TextAlignment.Right, 42.0, 70.0, boldStyle, false);
			AddColumn(Loc(-598189403), TextAlignment.Left, 71.0, 90.0, normalStyle, false);
			AddColumn((summary.FieldGetDouble(Str(-598181750)) * detail.FieldGetDouble(Str(-598200968))).ToString(Str(-598193106)), TextAlignment.Right, 110.0, 130.0, boldStyle, false);
			AddColumn(Loc(-598200506), TextAlignment.Left, 132.0, 145.0, normalStyle, true);
			MyQuery period = connection.AddQuery(periodQuery, new List<QueryParameter>
			{
				Param(Str(-598200970), itemId),
				Param(Str(-598201084), helpers.FormatDateSlashed(detail.FieldGetDate(Str(-598200361)))),
				Param(Str(-598201070), helpers.FormatDateSlashed(detail.FieldGetDate(Str(-598200347))))
			}, true);
			if (period.Status)
			{
				// Remaining equals allowance minus used, and used is zero when the used query
				// returns no row. Allowance 20 with 7.5 used, for example, prints 12.5.
				double allowance = period.FieldGetDouble(Str(-598201056));
				AddCaption(-598201026, 1.0);
				AddColumn(helpers.FormatDate(period.FieldGetDate(Str(-598201084))) + Str(-598194988) + helpers.FormatDate(period.FieldGetDate(Str(-598201070))), TextAlignment.Left, 42.0, 85.0, boldStyle, true);
				// Period sub-captions are indented to 4 instead of 1.
				AddCaption(-598200895, 4.0);
				AddColumn(allowance.ToString(Str(-598192888)), TextAlignment.Right, 42.0, 70.0, boldStyle, false);
				AddColumn(Loc(-598200506), TextAlignment.Left, 71.0, 90.0, normalStyle, true);
				MyQuery used = connection.AddQuery(usedQuery, new List<QueryParameter>
				{
					Param(Str(-598192244), itemId),
					Param(Str(-598192216), yearText),
					Param(Str(-598200361), helpers.FormatDateSlashed(detail.FieldGetDate(Str(-598200361)))),
					Param(Str(-598200361), helpers.FormatDateSlashed(period.FieldGetDate(Str(-598201084))))
				}, true);
				double usedAmount;
				if (used.Status)
				{
					usedAmount = used.FieldGetDouble(Str(-598200874));
				}
				else
				{
					usedAmount = 0.0;
				}
				used.FreeQuery();
				AddCaption(-598200840, 4.0);
				AddColumn(usedAmount.ToString(Str(-598192888)), TextAlignment.Right, 42.0, 70.0, boldStyle, false);
				AddColumn(Loc(-598200506), TextAlignment.Left, 71.0, 90.0, normalStyle, true);
				double remaining = allowance - usedAmount;
				AddCaption(-598200946, 4.0);
				AddColumn(remaining.ToString(Str(-598192888)), TextAlignment.Right, 42.0, 70.0, boldStyle, false);
				AddColumn(Loc(-598200506), TextAlignment.Left, 71.0, 90.0, normalStyle, true);
			}
			period.FreeQuery();
			AddCaption(-598200920, 1.0);
			AddColumn(detail.FieldGetDouble(Str(-598181738)).ToString(Str(-598192888)), TextAlignment.Right, 42.0, 70.0, boldStyle, false);
			AddColumn(Loc(-598189403), TextAlignment.Left, 71.0, 90.0, normalStyle, false);
			// The second amount on this line appears only when it is positive; NextLine ends the
			// line either way.
			if (detail.FieldGetDouble(Str(-598181724)) > 0.0)
			{
				AddColumn(detail.FieldGetDouble(Str(-598181724)).ToString(Str(-598193106)), TextAlignment.Right, 110.0, 130.0, boldStyle, false);
				AddColumn(Loc(-598200506), TextAlignment.Left, 132.0, 145.0, normalStyle, false);
			}
			NextLine();
			AddCaption(-598200897, 1.0);
			AddColumn(detail.FieldGetDouble(Str(-598201273)).ToString(Str(-598193106)), TextAlignment.Right, 110.0, 130.0, boldStyle, false);
			AddColumn(Loc(-598200506), TextAlignment.Left, 132.0, 145.0, normalStyle, true);
			AddBalanceLine(-598201259, detail.FieldGetDouble(Str(-598181710)), Str(-598180521), page.GetLeft(), itemId, showRanges);
			NextLine();
			AddBalanceLine(-598201242, detail.FieldGetDouble(Str(-598182080)), Str(-598201332), page.GetLeft(), itemId, showRanges);
			NextLine();
			AddBalanceLine(-598201337, detail.FieldGetDouble(Str(-598182050)), Str(-598201302), page.GetLeft(), itemId, showRanges);
			NextLine();
			AddBalanceLine(-598201307, detail.FieldGetDouble(Str(-598182036)), Str(-598201141), page.GetLeft(), itemId, showRanges);
			NextLine();
			AddBalanceLine(-598201150, detail.FieldGetDouble(Str(-598182022)), Str(-598201129), page.GetLeft(), itemId, showRanges);
			NextLine();
			AddBalanceLine(-598201106, detail.FieldGetDouble(Str(-598181896)), Str(-598201099), page.GetLeft(), itemId, showRanges);
			NextLine();
			// The last balance in this run stops its range text at 145, like all later lines,
			// leaving room for the column on the right.
			AddBalanceLine(-598201204, detail.FieldGetDouble(Str(-598181910)), Str(-598201197), 145.0, itemId, showRanges);
			NextLine();
			// ReadBalances fills sixteen values by reference; the lines below read specific
			// entries by position.
			double[] balances = new double[16];
			reportBuilder.ReadBalances(connection, itemId, yearText, monthText, ref balances[0], ref balances[1], ref balances[2], ref balances[3], ref balances[4], ref balances[5], ref balances[6], ref balances[7], ref balances[8], ref balances[9], ref balances[10], ref balances[11], ref balances[12], ref balances[13], ref balances[14], ref balances[15]);
			// Seven item amounts are summed and shown against the sum of seven balance entries on
			// one comparison line.
			double itemTotal = items.FieldGetDouble(Str(-598192788)) + items.FieldGetDouble(Str(-598192687)) + items.FieldGetDouble(Str(-598192711)) + items.FieldGetDouble(Str(-598192774)) + items.FieldGetDouble(Str(-598201168)) + items.FieldGetDouble(Str(-598201522)) + items.FieldGetDouble(Str(-598201508));
			double balanceTotal = balances[0] + balances[9] + balances[10] + balances[11] + balances[12] + balances[14] + balances[15];
			AddComparisonLine(-598201174, itemTotal, balanceTotal);
			AddCaption(-598201488, 1.0);
			AddColumn(detail.FieldGetDouble(Str(-598182136)).ToString(Str(-598192888)), TextAlignment.Right, 42.0, 70.0, boldStyle, false);
			AddColumn(Loc(-598189403), TextAlignment.Left, 71.0, 80.0, normalStyle, true);
			AddBalanceLine(-598201575, detail.FieldGetDouble(Str(-598182138)), Str(-598201556), 145.0, itemId, showRanges);
			NextLine();
			AddComparisonLine(-598201561, items.FieldGetDouble(Str(-598201405)), balances[2]);
			// Each of these balance lines is paired with a remaining amount from the balance
			// array, which also ends the line.
			AddBalanceLine(-598201391, detail.FieldGetDouble(Str(-598182124)), Str(-598200414), 145.0, itemId, showRanges);
			AddRemainingColumns(balances[3]);
			AddBalanceLine(-598201354, detail.FieldGetDouble(Str(-598182012)), Str(-598201444), 145.0, itemId, showRanges);
			AddRemainingColumns(balances[4]);
			AddBalanceLine(-598201449, detail.FieldGetDouble(Str(-598181924)), Str(-598201410), 145.0, itemId, showRanges);
			AddRemainingColumns(balances[5]);
			AddBalanceLine(-598201783, detail.FieldGetDouble(Str(-598182110)), Str(-598201774), 145.0, itemId, showRanges);
			AddRemainingColumns(balances[6]);
			AddBalanceLine(-598201747, detail.FieldGetDouble(Str(-598182096)), Str(-598201737), 145.0, itemId, showRanges);
			AddRemainingColumns(balances[7]);
			// The last two pairs are printed only when their detail amount is positive.
			if (detail.FieldGetDouble(Str(-598181938)) > 0.0)
			{
				AddBalanceLine(-598201842, detail.FieldGetDouble(Str(-598181938)), Str(-598201836), 145.0, itemId, showRanges);
				AddRemainingColumns(balances[8]);
			}
			if (detail.FieldGetDouble(Str(-598181998)) > 0.0)
			{
				AddBalanceLine(-598201809, detail.FieldGetDouble(Str(-598181998)), Str(-598201807), 145.0, itemId, showRanges);
				AddRemainingColumns(balances[13]);
			}
		}

		/// <summary>
		/// Header callback used by the printer: increments the page counter, puts the number and a
		/// localized suffix into the page code, then draws the header with the current page
		/// settings.
		/// </summary>
		private void PrintPageHeader()
		{
			page.SetBottom(page.GetBottom() + 1);
			page.SetCode(page.GetBottom().ToString() + Str(-598184861) + Loc(-598181168));
			printer.DrawHeader(page);
		}

		/// <summary>
		/// Builds range text for one balance kind by appending one piece per query row, formatted
		/// with one value when its two fields are equal and two values when they differ.
		/// </summary>
		private string BuildRangeText(MyConnect database, string itemId, string year, string month, string kind, string item)
		{
			string result = Str(-598201881);
			string query = Str(-598201858);
			List<QueryParameter> list = new List<QueryParameter>
			{
				Param(Str(-598192902), itemId),
				Param(Str(-598193341), year),
				Param(Str(-598193327), month),
				Param(Str(-598202250), kind),
				Param(Str(-598192916), item)
			};
			MyQuery myQuery = database.AddQuery(query, list, true);
			while (myQuery.Status)
			{
				string part = ((!(myQuery.FieldGet(Str(-598193297)) == myQuery.FieldGet(Str(-598193283)))) ? string.Format(Str(-598202349), myQuery.FieldGet(Str(-598193297)), myQuery.FieldGet(Str(-598193283))) : string.Format(Str(-598202364), myQuery.FieldGet(Str(-598193297))));
				// The length check happens before appending, so text just under 40 characters can
				// still grow by a whole piece. Once 40 is reached, a marker is appended and
				// reading stops.
				if (result.Length < 40)
				{
					result += part;
				}
				else
				{
					result += Str(-598202334);
					break;
				}
				myQuery.Skip();
			}
			myQuery.FreeQuery();
			// A result still exactly two characters long is treated as having no pieces and
			// returns empty. Otherwise its last two characters are removed and a closing string is
			// appended.
			result = ((result.Length != 2) ? (result.Substring(0, result.Length - 2) + Str(-598184845)) : string.Empty);
			return result;
		}
	}
}
