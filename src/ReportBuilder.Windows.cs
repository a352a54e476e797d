/*
 * Reads price records through the instance's database connection and opens application windows.
 * ReportBuilder builds PriceRecord objects from parameterized queries. QueryRecords either walks
 * one query's rows or, for each row of an outer query, tries up to three lookups by code in a
 * fixed order and keeps the first that returns a row. QueryRecord runs the same three-step lookup
 * for a single code. Every query is released with FreeQuery after its fields are read, inner ones
 * before the outer query advances, while WindowLauncher offers static entry points with one shared
 * five-parameter signature.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using App.Records;
using HPdf;
using Microsoft.Win32;
using Shared;

public sealed partial class ReportBuilder
{
	/// <summary>
	/// Returns the records for title in the order the driving query's rows arrive; when nothing
	/// matches, the list is empty rather than null. With fromDetails true it reads one query
	/// directly; otherwise each outer row goes through a fallback chain, so an outer row yields at
	/// most one record and a row that no lookup finds adds nothing. For example, outer rows A, B
	/// and C, where A matches the first lookup, B only the third and C none, give the list [A, B].
	/// </summary>
	public List<PriceRecord> QueryRecords(string title, bool fromDetails)
	{
		List<PriceRecord> list = new List<PriceRecord>();
		if (fromDetails)
		{
			// The SQL text and the parameter names come from StringTable by index, so each
			// parameter name here has to match a placeholder in the SQL fetched alongside it.
			string sql = StringTable.ChangeStringIndex(-598142583);
			List<QueryParameter> parameters = new List<QueryParameter>();
			QueryParameter titleParameter = new QueryParameter();
			titleParameter.Name = StringTable.ChangeStringIndex(-598163177);
			titleParameter.Value = title;
			parameters.Add(titleParameter);
			// The title is bound as a named parameter instead of being spliced into the SQL text.
			MyQuery myQuery = this.connection.AddQuery(sql, parameters, true);
			// The loop reads the current row while Status is true and relies on the Skip at the
			// end of each pass to move on until Status turns false.
			while (myQuery.Status)
			{
				PriceRecord record = new PriceRecord();
				// Every record from this branch gets the same localized label rather than a value
				// from the row; the remaining fields are taken from the current row's columns.
				record.SetLabel(this.labels.Localize(StringTable.ChangeStringIndex(-598142857)));
				record.SetUnit(myQuery.FieldGet(StringTable.ChangeStringIndex(-598123306)));
				record.SetMinimum(myQuery.FieldGetDouble(StringTable.ChangeStringIndex(-598123480)));
				record.SetMaximum(myQuery.FieldGetDouble(StringTable.ChangeStringIndex(-598123371)));
				record.SetScale(myQuery.FieldGetDouble(StringTable.ChangeStringIndex(-598123341)));
				record.SetNote(myQuery.FieldGet(StringTable.ChangeStringIndex(-598142947)));
				record.SetSource(myQuery.FieldGet(StringTable.ChangeStringIndex(-598142933)));
				record.SetCategory(myQuery.FieldGet(StringTable.ChangeStringIndex(-598123732)));
				list.Add(record);
				myQuery.Skip();
			}
			// Released only after the loop ends, because every pass reads fields from this query.
			myQuery.FreeQuery();
		}
		else
		{
			// This outer query supplies, for title, the code and label of each row that drives the
			// lookups below.
			string sql = StringTable.ChangeStringIndex(-598202381);
			List<QueryParameter> parameters = new List<QueryParameter>();
			QueryParameter titleParameter = new QueryParameter();
			titleParameter.Name = StringTable.ChangeStringIndex(-598192230);
			titleParameter.Value = title;
			parameters.Add(titleParameter);
			// Each row of this query is resolved on its own, and its inner lookups are all
			// released before the next row is read.
			MyQuery myQuery2 = this.connection.AddQuery(sql, parameters, true);
			while (myQuery2.Status)
			{
				// First lookup, keyed by title and the current row's code. Each step of the chain
				// uses its own SQL and its own name for the code parameter, so a change to one
				// step's SQL must be matched by that step's parameter name only.
				string groupSql = StringTable.ChangeStringIndex(-598142919);
				List<QueryParameter> groupParameters = new List<QueryParameter>();
				QueryParameter groupTitle = new QueryParameter();
				groupTitle.Name = StringTable.ChangeStringIndex(-598199479);
				groupTitle.Value = title;
				groupParameters.Add(groupTitle);
				QueryParameter groupCode = new QueryParameter();
				groupCode.Name = StringTable.ChangeStringIndex(-598118850);
				// The code is read from the current outer row again for each lookup step that
				// runs.
				groupCode.Value = myQuery2.FieldGet(StringTable.ChangeStringIndex(-598180127));
				groupParameters.Add(groupCode);
				MyQuery myQuery3 = this.connection.AddQuery(groupSql, groupParameters, true);
				// Only the lookup's current row is read; any further rows it returns are ignored,
				// so at most one record comes from each outer row.
				if (myQuery3.Status)
				{
					PriceRecord record2 = new PriceRecord();
					// The label comes from the outer row and every other field from the lookup
					// that matched.
					record2.SetLabel(myQuery2.FieldGet(StringTable.ChangeStringIndex(-598180097)));
					record2.SetUnit(myQuery3.FieldGet(StringTable.ChangeStringIndex(-598115210)));
					record2.SetMinimum(myQuery3.FieldGetDouble(StringTable.ChangeStringIndex(-598114896)));
					record2.SetMaximum(myQuery3.FieldGetDouble(StringTable.ChangeStringIndex(-598115250)));
					record2.SetScale(myQuery3.FieldGetDouble(StringTable.ChangeStringIndex(-598199489)));
					record2.SetNote(myQuery3.FieldGet(StringTable.ChangeStringIndex(-598199533)));
					record2.SetSource(myQuery3.FieldGet(StringTable.ChangeStringIndex(-598115222)));
					record2.SetCategory(myQuery3.FieldGet(StringTable.ChangeStringIndex(-598199519)));
					list.Add(record2);
				}
				else
				{
					// Second lookup, run only when the first returned no row; it reads the same
					// column names as the first.
					string codeSql = StringTable.ChangeStringIndex(-598142793);
					List<QueryParameter> codeParameters = new List<QueryParameter>();
					QueryParameter codeTitle = new QueryParameter();
					codeTitle.Name = StringTable.ChangeStringIndex(-598199479);
					codeTitle.Value = title;
					codeParameters.Add(codeTitle);
					QueryParameter codeValue = new QueryParameter();
					codeValue.Name = StringTable.ChangeStringIndex(-598118779);
					codeValue.Value = myQuery2.FieldGet(StringTable.ChangeStringIndex(-598180127));
					codeParameters.Add(codeValue);
					MyQuery myQuery4 = this.connection.AddQuery(codeSql, codeParameters, true);
					if (myQuery4.Status)
					{
						PriceRecord record3 = new PriceRecord();
						record3.SetLabel(myQuery2.FieldGet(StringTable.ChangeStringIndex(-598180097)));
						record3.SetUnit(myQuery4.FieldGet(StringTable.ChangeStringIndex(-598115210)));
						record3.SetMinimum(myQuery4.FieldGetDouble(StringTable.ChangeStringIndex(-598114896)));
						record3.SetMaximum(myQuery4.FieldGetDouble(StringTable.ChangeStringIndex(-598115250)));
						record3.SetScale(myQuery4.FieldGetDouble(StringTable.ChangeStringIndex(-598199489)));
						record3.SetNote(myQuery4.FieldGet(StringTable.ChangeStringIndex(-598199533)));
						record3.SetSource(myQuery4.FieldGet(StringTable.ChangeStringIndex(-598115222)));
						record3.SetCategory(myQuery4.FieldGet(StringTable.ChangeStringIndex(-598199519)));
						list.Add(record3);
					}
					else
					{
						// Third and last lookup. It reads a different set of column names from the
						// first two, so its field mapping cannot be copied from theirs.
						string gradeSql = StringTable.ChangeStringIndex(-598085691);
						List<QueryParameter> gradeParameters = new List<QueryParameter>();
						QueryParameter gradeTitle = new QueryParameter();
						gradeTitle.Name = StringTable.ChangeStringIndex(-598199479);
						gradeTitle.Value = title;
						gradeParameters.Add(gradeTitle);
						QueryParameter gradeValue = new QueryParameter();
						gradeValue.Name = StringTable.ChangeStringIndex(-598199340);
						gradeValue.Value = myQuery2.FieldGet(StringTable.ChangeStringIndex(-598180127));
						gradeParameters.Add(gradeValue);
						MyQuery myQuery5 = this.connection.AddQuery(gradeSql, gradeParameters, true);
						if (myQuery5.Status)
						{
							PriceRecord record4 = new PriceRecord();
							record4.SetLabel(myQuery2.FieldGet(StringTable.ChangeStringIndex(-598180097)));
							record4.SetUnit(myQuery5.FieldGet(StringTable.ChangeStringIndex(-598115110)));
							record4.SetMinimum(myQuery5.FieldGetDouble(StringTable.ChangeStringIndex(-598115324)));
							record4.SetMaximum(myQuery5.FieldGetDouble(StringTable.ChangeStringIndex(-598115310)));
							record4.SetScale(myQuery5.FieldGetDouble(StringTable.ChangeStringIndex(-598199410)));
							record4.SetNote(myQuery5.FieldGet(StringTable.ChangeStringIndex(-598199326)));
							record4.SetSource(myQuery5.FieldGet(StringTable.ChangeStringIndex(-598115266)));
							record4.SetCategory(myQuery5.FieldGet(StringTable.ChangeStringIndex(-598199312)));
							list.Add(record4);
						}
						// Each lookup is released whether or not it matched, innermost first.
						myQuery5.FreeQuery();
					}
					myQuery4.FreeQuery();
				}
				myQuery3.FreeQuery();
				// The outer query advances only after every lookup opened for this row has been
				// released, so at most one query per step is open at any time.
				myQuery2.Skip();
			}
			// The outer query is released last, once its loop has finished.
			myQuery2.FreeQuery();
		}
		return list;
	}

	/// <summary>
	/// Looks up a single code for title through the same three-step chain as the non-details branch
	/// of QueryRecords and returns the first match. It returns null when none of the three lookups
	/// returns a row. Unlike QueryRecords, the label is supplied by the caller and each step also
	/// fills the offset field.
	/// </summary>
	public PriceRecord QueryRecord(string title, string code, string label)
	{
		PriceRecord result = null;
		// Same SQL and parameter names as the first lookup step in QueryRecords, so both methods
		// resolve a code the same way.
		string sql = StringTable.ChangeStringIndex(-598142919);
		List<QueryParameter> parameters = new List<QueryParameter>();
		QueryParameter titleParameter = new QueryParameter();
		titleParameter.Name = StringTable.ChangeStringIndex(-598199479);
		titleParameter.Value = title;
		parameters.Add(titleParameter);
		QueryParameter codeParameter = new QueryParameter();
		codeParameter.Name = StringTable.ChangeStringIndex(-598118850);
		codeParameter.Value = code;
		parameters.Add(codeParameter);
		MyQuery myQuery = this.connection.AddQuery(sql, parameters, true);
		// A row from the first lookup ends the search, and the second and third lookups are not
		// run.
		if (myQuery.Status)
		{
			PriceRecord record = new PriceRecord();
			// The caller's label is stored as given; it is never read from a query.
			record.SetLabel(label);
			record.SetUnit(myQuery.FieldGet(StringTable.ChangeStringIndex(-598115210)));
			record.SetMinimum(myQuery.FieldGetDouble(StringTable.ChangeStringIndex(-598114896)));
			record.SetMaximum(myQuery.FieldGetDouble(StringTable.ChangeStringIndex(-598115250)));
			record.SetScale(myQuery.FieldGetDouble(StringTable.ChangeStringIndex(-598199489)));
			record.SetNote(myQuery.FieldGet(StringTable.ChangeStringIndex(-598199533)));
			record.SetSource(myQuery.FieldGet(StringTable.ChangeStringIndex(-598115222)));
			record.SetCategory(myQuery.FieldGet(StringTable.ChangeStringIndex(-598199519)));
			// Offset is filled in all three steps here, although QueryRecords never sets it.
			record.SetOffset(myQuery.FieldGetDouble(StringTable.ChangeStringIndex(-598115236)));
			result = record;
		}
		else
		{
			// Second step, reached only when the first lookup found no row.
			string codeSql = StringTable.ChangeStringIndex(-598142793);
			List<QueryParameter> codeParameters = new List<QueryParameter>();
			QueryParameter codeTitle = new QueryParameter();
			codeTitle.Name = StringTable.ChangeStringIndex(-598199479);
			codeTitle.Value = title;
			codeParameters.Add(codeTitle);
			QueryParameter codeValue = new QueryParameter();
			codeValue.Name = StringTable.ChangeStringIndex(-598118779);
			codeValue.Value = code;
			codeParameters.Add(codeValue);
			MyQuery myQuery2 = this.connection.AddQuery(codeSql, codeParameters, true);
			if (myQuery2.Status)
			{
				PriceRecord record2 = new PriceRecord();
				record2.SetLabel(label);
				record2.SetUnit(myQuery2.FieldGet(StringTable.ChangeStringIndex(-598115210)));
				record2.SetMinimum(myQuery2.FieldGetDouble(StringTable.ChangeStringIndex(-598114896)));
				record2.SetMaximum(myQuery2.FieldGetDouble(StringTable.ChangeStringIndex(-598115250)));
				record2.SetScale(myQuery2.FieldGetDouble(StringTable.ChangeStringIndex(-598199489)));
				record2.SetNote(myQuery2.FieldGet(StringTable.ChangeStringIndex(-598199533)));
				record2.SetSource(myQuery2.FieldGet(StringTable.ChangeStringIndex(-598115222)));
				record2.SetCategory(myQuery2.FieldGet(StringTable.ChangeStringIndex(-598199519)));
				record2.SetOffset(myQuery2.FieldGetDouble(StringTable.ChangeStringIndex(-598115236)));
				result = record2;
			}
			else
			{
				// Final fallback, which uses its own column names, including a separate offset
				// column.
				string gradeSql = StringTable.ChangeStringIndex(-598085691);
				List<QueryParameter> gradeParameters = new List<QueryParameter>();
				QueryParameter gradeTitle = new QueryParameter();
				gradeTitle.Name = StringTable.ChangeStringIndex(-598199479);
				gradeTitle.Value = title;
				gradeParameters.Add(gradeTitle);
				QueryParameter gradeValue = new QueryParameter();
				gradeValue.Name = StringTable.ChangeStringIndex(-598199340);
				gradeValue.Value = code;
				gradeParameters.Add(gradeValue);
				MyQuery myQuery3 = this.connection.AddQuery(gradeSql, gradeParameters, true);
				if (myQuery3.Status)
				{
					PriceRecord record3 = new PriceRecord();
					record3.SetLabel(label);
					record3.SetUnit(myQuery3.FieldGet(StringTable.ChangeStringIndex(-598115110)));
					record3.SetMinimum(myQuery3.FieldGetDouble(StringTable.ChangeStringIndex(-598115324)));
					record3.SetMaximum(myQuery3.FieldGetDouble(StringTable.ChangeStringIndex(-598115310)));
					record3.SetScale(myQuery3.FieldGetDouble(StringTable.ChangeStringIndex(-598199410)));
					record3.SetNote(myQuery3.FieldGet(StringTable.ChangeStringIndex(-598199326)));
					record3.SetSource(myQuery3.FieldGet(StringTable.ChangeStringIndex(-598115266)));
					record3.SetCategory(myQuery3.FieldGet(StringTable.ChangeStringIndex(-598199312)));
					// The offset column for this step differs from the one the first two steps
					// read.
					record3.SetOffset(myQuery3.FieldGetDouble(StringTable.ChangeStringIndex(-598115296)));
					result = record3;
				}
				myQuery3.FreeQuery();
			}
			myQuery2.FreeQuery();
		}
		// The first lookup is released last, after any fallbacks nested inside it have been
		// released.
		myQuery.FreeQuery();
		return result;
	}
}

/// <summary>
/// Pairs a font name with an HPdf font object in two public fields and has no logic of its own; a
/// new instance leaves both fields null until a caller assigns them.
/// </summary>
public sealed class PdfTextFont
{
	public PdfTextFont()
	{
	}

	public string FontName;

	public HPdfFont Font;
}

/// <summary>
/// Groups static launch methods that all take name, caption, argument, tag and mode, even where a
/// method ignores some of them, so any of them can be called with the same five values.
/// </summary>
internal sealed class WindowLauncher
{
	public WindowLauncher()
	{
	}

	/// <summary>
	/// Constructs the window from all five arguments and discards the reference; this method never
	/// calls Show itself, so any display happens outside it.
	/// </summary>
	public static void OpenWindow01(string name, string caption, string argument, string tag, int mode)
	{
		new RecordEditorWindow7(name, caption, argument, tag, mode);
	}

	public static void OpenWindow02(string name, string caption, string argument, string tag, int mode)
	{
		new RecordEditorWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow03(string name, string caption, string argument, string tag, int mode)
	{
		new ShortcutWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow04(string name, string caption, string argument, string tag, int mode)
	{
		new GridWindow2(name, caption, argument, tag, mode);
	}

	public static void OpenWindow05(string name, string caption, string argument, string tag, int mode)
	{
		new MainMenuWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow06(string name, string caption, string argument, string tag, int mode)
	{
		new ReportWindow14(name, caption, argument, tag, mode);
	}

	public static void OpenWindow07(string name, string caption, string argument, string tag, int mode)
	{
		new ReportWindow9(name, caption, argument, tag, mode);
	}

	public static void OpenWindow08(string name, string caption, string argument, string tag, int mode)
	{
		new QueryReportWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow09(string name, string caption, string argument, string tag, int mode)
	{
		new ExportWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow10(string name, string caption, string argument, string tag, int mode)
	{
		new ReportExportWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow11(string name, string caption, string argument, string tag, int mode)
	{
		new QueryWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow12(string name, string caption, string argument, string tag, int mode)
	{
		new ReportWindow8(name, caption, argument, tag, mode);
	}

	public static void OpenWindow13(string name, string caption, string argument, string tag, int mode)
	{
		new ReportWindow10(name, caption, argument, tag, mode);
	}

	public static void OpenWindow14(string name, string caption, string argument, string tag, int mode)
	{
		new ReportWindow6(name, caption, argument, tag, mode);
	}

	public static void OpenWindow15(string name, string caption, string argument, string tag, int mode)
	{
		new ExportWindow3(name, caption, argument, tag, mode);
	}

	public static void OpenWindow16(string name, string caption, string argument, string tag, int mode)
	{
		new ReportWindow4(name, caption, argument, tag, mode);
	}

	public static void OpenWindow17(string name, string caption, string argument, string tag, int mode)
	{
		new ReportWindow13(name, caption, argument, tag, mode);
	}

	public static void OpenWindow18(string name, string caption, string argument, string tag, int mode)
	{
		new ReportWindow12(name, caption, argument, tag, mode);
	}

	public static void OpenWindow19(string name, string caption, string argument, string tag, int mode)
	{
		new ReportWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow20(string name, string caption, string argument, string tag, int mode)
	{
		new ReportWindow15(name, caption, argument, tag, mode);
	}

	public static void OpenWindow21(string name, string caption, string argument, string tag, int mode)
	{
		new ReportWindow16(name, caption, argument, tag, mode);
	}

	public static void OpenWindow22(string name, string caption, string argument, string tag, int mode)
	{
		new QueryResultWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow23(string name, string caption, string argument, string tag, int mode)
	{
		new ExportWindow5(name, caption, argument, tag, mode);
	}

	public static void OpenWindow24(string name, string caption, string argument, string tag, int mode)
	{
		new ReportWindow5(name, caption, argument, tag, mode);
	}

	public static void OpenWindow25(string name, string caption, string argument, string tag, int mode)
	{
		new QueryExportWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow26(string name, string caption, string argument, string tag, int mode)
	{
		new ReportPreviewWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow27(string name, string caption, string argument, string tag, int mode)
	{
		new ReportWindow7(name, caption, argument, tag, mode);
	}

	public static void OpenWindow28(string name, string caption, string argument, string tag, int mode)
	{
		new ReportWindow2(name, caption, argument, tag, mode);
	}

	public static void OpenWindow29(string name, string caption, string argument, string tag, int mode)
	{
		new ReportWindow11(name, caption, argument, tag, mode);
	}

	public static void OpenWindow30(string name, string caption, string argument, string tag, int mode)
	{
		new ReportWindow17(name, caption, argument, tag, mode);
	}

	public static void OpenWindow31(string name, string caption, string argument, string tag, int mode)
	{
		new ReportEditorWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow32(string name, string caption, string argument, string tag, int mode)
	{
		new TemplatePrintWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow33(string name, string caption, string argument, string tag, int mode)
	{
		// This method and every OpenWindow method up to OpenWindow48 create RecordWindow from the
		// same arguments, so they differ only in name.
		new RecordWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow34(string name, string caption, string argument, string tag, int mode)
	{
		new RecordWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow35(string name, string caption, string argument, string tag, int mode)
	{
		new RecordWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow36(string name, string caption, string argument, string tag, int mode)
	{
		new RecordWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow37(string name, string caption, string argument, string tag, int mode)
	{
		new RecordWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow38(string name, string caption, string argument, string tag, int mode)
	{
		new RecordWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow39(string name, string caption, string argument, string tag, int mode)
	{
		new RecordWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow40(string name, string caption, string argument, string tag, int mode)
	{
		new RecordWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow41(string name, string caption, string argument, string tag, int mode)
	{
		new RecordWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow42(string name, string caption, string argument, string tag, int mode)
	{
		new RecordWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow43(string name, string caption, string argument, string tag, int mode)
	{
		new RecordWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow44(string name, string caption, string argument, string tag, int mode)
	{
		new RecordWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow45(string name, string caption, string argument, string tag, int mode)
	{
		new RecordWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow46(string name, string caption, string argument, string tag, int mode)
	{
		new RecordWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow47(string name, string caption, string argument, string tag, int mode)
	{
		new RecordWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow48(string name, string caption, string argument, string tag, int mode)
	{
		new RecordWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow49(string name, string caption, string argument, string tag, int mode)
	{
		new ReportWindow3(name, caption, argument, tag, mode);
	}

	public static void OpenWindow50(string name, string caption, string argument, string tag, int mode)
	{
		new QueryReportWindow2(name, caption, argument, tag, mode);
	}

	public static void OpenWindow51(string name, string caption, string argument, string tag, int mode)
	{
		new YearlyReportWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow52(string name, string caption, string argument, string tag, int mode)
	{
		new GridWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow53(string name, string caption, string argument, string tag, int mode)
	{
		// Creates the same window class as OpenWindow54.
		new RecordListWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow54(string name, string caption, string argument, string tag, int mode)
	{
		new RecordListWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow55(string name, string caption, string argument, string tag, int mode)
	{
		new CommandWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow56(string name, string caption, string argument, string tag, int mode)
	{
		new OrderEntryWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow57(string name, string caption, string argument, string tag, int mode)
	{
		new OptionsWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow58(string name, string caption, string argument, string tag, int mode)
	{
		new LookupWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow59(string name, string caption, string argument, string tag, int mode)
	{
		new ImportWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow60(string name, string caption, string argument, string tag, int mode)
	{
		new PathPickerWindow4(name, caption, argument, tag, mode);
	}

	public static void OpenWindow61(string name, string caption, string argument, string tag, int mode)
	{
		new PathPickerWindow3(name, caption, argument, tag, mode);
	}

	public static void OpenWindow62(string name, string caption, string argument, string tag, int mode)
	{
		new ExportWindow6(name, caption, argument, tag, mode);
	}

	public static void OpenWindow63(string name, string caption, string argument, string tag, int mode)
	{
		new DatabaseResetWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow64(string name, string caption, string argument, string tag, int mode)
	{
		new SettingsWindow2(name, caption, argument, tag, mode);
	}

	public static void ShowWindow(string name, string caption, string argument, string tag, int mode)
	{
		// Unlike the OpenWindow methods, this keeps the new window and calls Show on it, which
		// returns at once without waiting for the window to close.
		OptionsWindow2 window = new OptionsWindow2(name, caption, argument, tag, mode);
		window.Show();
	}

	public static void OpenWindow65(string name, string caption, string argument, string tag, int mode)
	{
		new SettingsWindow(name, caption, argument, tag, mode);
	}

	public static void OpenOwnedWindow(string name, string caption, string argument, string tag, int mode)
	{
		// The dialog is given the application's main window as owner, so in WPF it stays in front
		// of that window and closes with it.
		ConfirmationDialog dialog = new ConfirmationDialog(name, caption, argument, tag, mode);
		dialog.Owner = Application.Current.MainWindow;
	}

	public static void OpenWindow66(string name, string caption, string argument, string tag, int mode)
	{
		new FileSaveWindow(name, caption, argument, tag, mode);
	}

	public static void OpenWindow67(string name, string caption, string argument, string tag, int mode)
	{
		new ConnectionTestWindow(name, caption, argument, tag, mode);
	}

	public static void StartProcess(string name, string caption, string argument, string tag, int mode)
	{
		// Only argument is used. It is passed to Process.Start as a file name, and any exception
		// from starting it reaches the caller, unlike in SaveRegistryPath.
		Process.Start(argument);
	}

	public static void ShowOwnedWindow(string name, string caption, string argument, string tag, int mode)
	{
		// SearchWindow receives only argument and false; the other four parameters are unused.
		SearchWindow window = new SearchWindow(argument, false);
		window.Owner = Application.Current.MainWindow;
		window.Show();
	}

	public static void SaveRegistryPath(string name, string caption, string argument, string tag, int mode)
	{
		// Any exception from loading the theme or from registry access is caught and discarded, so
		// this method returns normally instead of throwing.
		try
		{
			// The theme is loaded before the registry is opened, so if loading throws, nothing is
			// written.
			Velsavex.ThemeLoader.LoadTheme(argument);
			// Opened for writing under the current user's hive; OpenSubKey returns null when the
			// key does not exist, and in that case no key is created and nothing is stored.
			RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(StringTable.ChangeStringIndex(-598088933), true);
			if (registryKey != null)
			{
				// The argument is stored as a string value, which replaces any value already saved
				// under that name.
				registryKey.SetValue(StringTable.ChangeStringIndex(-598089147), argument, RegistryValueKind.String);
				registryKey.Close();
			}
		}
		catch
		{
		}
	}
}
