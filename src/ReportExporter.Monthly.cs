/*
 * Builds a monthly report into the database and then writes it out as a markup file.
 * ExportMonthlyReport loads row templates for a header section and a detail section, plus limit
 * entries keyed per record. Inside one transaction it runs clearSql and fills the header rows from
 * configuration and the caller's arguments. It then passes each record through a fixed chain of
 * helpers that fill the detail rows, which SaveRecordRows saves per record; SaveReportRows saves
 * the header rows at the end. Only when every step succeeds is the transaction committed and
 * ExportReportFile run on the saved lines; ProfileInfo serves as a row, with Name as section, Host
 * as key, Path as text and Selected forcing a save.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.IO;
using System.Windows;

public sealed partial class ReportExporter {
	/// <summary>
	/// Returns true on every path, including failures, so callers cannot tell success from the
	/// result. Errors reach the user only through message dialogs, and the transaction is rolled
	/// back on any failure or exception.
	/// </summary>
	public bool ExportMonthlyReport(Window owner, string year, string month, string executor, string executorPosition, string manager, string managerPosition, string contactInfo, string outputDirectory) {
		mainWindow = owner;
		List<ProfileInfo> headerRows;
		string rowSection;
		DbTransaction transaction = null;
		try {
			Shared.MyQuery records;
			string primaryCode, secondaryCode;
			List<ProfileInfo> detailRows;
			List<MeasurementRecord> measurements;
			Shared.MyQuery limitQuery;
			Shared.MyQuery[] sectionQueries;
			string[] sectionMarks;
			string recordId;
			string[] sectionCodes;
			string keyFormat, recordSection;
			int index;
			DateTime periodStart, periodEnd;
			string recordType;
			Shared.MyQuery listQuery;
			MeasurementRecord measurement;
			List<QueryParameter> parameters;
			Shared.MyQuery countQuery;
			string organizationName;
			bool success;
			Shared.MyQuery extraQuery;
			bool optionEnabled;
			double extraRate;
			int firstSum, secondSum;
			// checkFlag is true only when this configuration entry equals the same constant that
			// marks selected template rows. It is used only by AppendSummaryRows.
			bool checkFlag = configReader.SaveEntry(StringTable.Get(-598167841), null, null, null) == StringTable.Get(-598180542);
			configReader.SaveEntry(StringTable.Get(-598155308), null, null, null);
			bool hasValues;
			// Every SQL text is fetched once here and handed to the helper that runs it.
			// sumSqlFormat is a format string that takes a section name before it is run.
			string recordsSql = StringTable.Get(-598167825);
			string sectionSql = StringTable.Get(-598168284);
			string limitsSql = StringTable.Get(-598168450);
			string listSql = StringTable.Get(-598168418);
			string extraSql = StringTable.Get(-598168738);
			string detailSql = StringTable.Get(-598168818);
			string detailExtraSql = StringTable.Get(-598168635);
			string balanceSql = StringTable.Get(-598168971);
			string balanceTotalSql = StringTable.Get(-598168874);
			string querySql = StringTable.Get(-598198274);
			string summarySql = StringTable.Get(-598169269);
			string clearSql = StringTable.Get(-598169336);
			string scriptSql = StringTable.Get(-598169289);
			string recordListSql = StringTable.Get(-598169530);
			string sumSqlFormat = StringTable.Get(-598169404);
			string valuesSql = StringTable.Get(-598169738);
			string rateSql = StringTable.Get(-598169817);
			string headerCode = StringTable.Get(-598169646);
			string detailCode = StringTable.Get(-598169618);
			// The four section codes line up by index with sectionQueries and sectionMarks. Index
			// 0 is also the section passed to the records query, and indexes 2 and 3 are the
			// record types checked before WriteRecordHeader.
			sectionCodes = new string[] { StringTable.Get(-598183900), StringTable.Get(-598183876), StringTable.Get(-598183884), StringTable.Get(-598183732) };
			headerRows = new List<ProfileInfo>();
			detailRows = new List<ProfileInfo>();
			measurements = new List<MeasurementRecord>();
			parameters = new List<QueryParameter>();
			keyFormat = StringTable.Get(-598169606);
			// Each record refills these four slots, which stay open while the helper chain reads
			// them. SaveRecordRows frees them and sets the slots back to null.
			sectionQueries = new Shared.MyQuery[4];
			optionEnabled = configReader.SaveEntry(StringTable.Get(-598169728), null, null, null) == StringTable.Get(-598180542);
			double baseRate, balanceRate, adjustRate;
			// If year or month does not parse, ParseIntOrZero gives 0 and the DateTime constructor
			// throws; the outer catch then reports the error before any transaction exists.
			DateTime monthStart = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(month), 1);
			// DaysInMonth takes leap years into account, so month 2 of a leap year ends on day 29
			// and month 2 of other years ends on day 28.
			DateTime monthEnd = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(month), DateTime.DaysInMonth(monthStart.Year, monthStart.Month));
			// The four rates are parsed culture-invariantly from configuration and are passed on
			// to the balance, query, consumption and limit helpers.
			baseRate = formatter.ParseDoubleInvariant(configReader.LookupValue(StringTable.Get(-598169711), null));
			extraRate = formatter.ParseDoubleInvariant(configReader.LookupValue(StringTable.Get(-598151953), null));
			balanceRate = formatter.ParseDoubleInvariant(configReader.LookupValue(StringTable.Get(-598169681), null));
			adjustRate = formatter.ParseDoubleInvariant(configReader.LookupValue(StringTable.Get(-598169665), null));
			periodStart = monthStart;
			periodEnd = monthEnd;
			// Any nonzero integer turns on the reportvalues rewrite in SaveReportRows, while a
			// value that does not parse counts as 0 and turns it off.
			bool closePeriod = formatter.ParseIntOrZero(configReader.LookupValue(StringTable.Get(-598170033), null)) != 0;
			// Header template rows start with an empty Path; the helpers fill in values by key.
			// Selected comes from a flag column, and a selected row is saved even when its text
			// stays empty.
			listQuery = connection.AddQuery(listSql, new List<QueryParameter> {
				new QueryParameter { Name = StringTable.Get(-598170018), Value = headerCode }
			}, true);
			while (listQuery.Status) {
				headerRows.Add(new ProfileInfo {
					Name = headerCode,
					Host = listQuery.FieldGet(StringTable.Get(-598170004)),
					Path = string.Empty,
					Selected = listQuery.FieldGet(StringTable.Get(-598169990)) == StringTable.Get(-598180542)
				});
				listQuery.Skip();
			}
			listQuery.FreeQuery();
			// The same list query is reopened for the detail section. Detail rows get the same
			// shape, but their Path is cleared again for every record.
			listQuery = connection.AddQuery(listSql, new List<QueryParameter> {
				new QueryParameter { Name = StringTable.Get(-598170018), Value = detailCode }
			}, true);
			while (listQuery.Status) {
				detailRows.Add(new ProfileInfo {
					Name = detailCode,
					Host = listQuery.FieldGet(StringTable.Get(-598170004)),
					Path = string.Empty,
					Selected = listQuery.FieldGet(StringTable.Get(-598169990)) == StringTable.Get(-598180542)
				});
				listQuery.Skip();
			}
			listQuery.FreeQuery();
			// extraQuery is opened outside the transaction and left open. SaveReportRows reads it
			// only when closePeriod is set, and it is freed after commit or rollback.
			extraQuery = connection.AddQuery(extraSql, new List<QueryParameter>(), true);
			// Each limit row becomes a MeasurementRecord whose label is built with keyFormat from
			// five fields. The section loop later builds labels the same way, from record id,
			// year, month, section code and a fixed suffix, to test whether a limit exists.
			limitQuery = connection.AddQuery(limitsSql, new List<QueryParameter> {
				new QueryParameter { Name = StringTable.Get(-598179845), Value = year },
				new QueryParameter { Name = StringTable.Get(-598179959), Value = month }
			}, true);
			while (limitQuery.Status) {
				measurement = new MeasurementRecord();
				measurement.SetLabel(string.Format(keyFormat, new object[] { limitQuery.FieldGet(StringTable.Get(-598192230)), limitQuery.FieldGet(StringTable.Get(-598179845)), limitQuery.FieldGet(StringTable.Get(-598179959)), limitQuery.FieldGet(StringTable.Get(-598183914)), limitQuery.FieldGet(StringTable.Get(-598180127)) }));
				measurement.SetMinimum(limitQuery.FieldGetDouble(StringTable.Get(-598180492)));
				measurement.SetTolerance(limitQuery.FieldGetDouble(StringTable.Get(-598180606)));
				measurement.SetMaximum(limitQuery.FieldGetDouble(StringTable.Get(-598193102)));
				measurement.SetLower(limitQuery.FieldGetDouble(StringTable.Get(-598170104)));
				measurement.SetUpper(limitQuery.FieldGetDouble(StringTable.Get(-598170106)));
				measurement.SetThreshold(limitQuery.FieldGetDouble(StringTable.Get(-598170092)));
				measurement.SetComment(limitQuery.FieldGet(StringTable.Get(-598170078)).Trim());
				measurements.Add(measurement);
				limitQuery.Skip();
			}
			limitQuery.FreeQuery();
			// When the records query returns no row, the else branch shows an error, and no
			// transaction is started and nothing is written.
			records = connection.AddQuery(recordsSql, new List<QueryParameter> {
				new QueryParameter { Name = StringTable.Get(-598192930), Value = year },
				new QueryParameter { Name = StringTable.Get(-598192218), Value = StringTable.Get(-598183900) },
				new QueryParameter { Name = StringTable.Get(-598192216), Value = year },
				new QueryParameter { Name = StringTable.Get(-598193138), Value = month }
			}, true);
			if (records.Status) {
				rowSection = StringTable.Get(-598188336);
				recordSection = StringTable.Get(-598197790);
				recordType = StringTable.Get(-598180956);
				sectionMarks = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
				string settingA = StripSeparators(configReader.SaveEntry(StringTable.Get(-598170064), null, null, null).Trim());
				string settingB = StripSeparators(configReader.SaveEntry(StringTable.Get(-598169920), null, null, null).Trim());
				string settingC = StripSeparators(configReader.SaveEntry(StringTable.Get(-598169901), null, null, null).Trim());
				organizationName = configReader.SaveEntry(StringTable.Get(-598180885), null, null, null).Trim();
				primaryCode = StripSeparators(configReader.SaveEntry(StringTable.Get(-598188247), null, null, null).Trim());
				secondaryCode = StripSeparators(configReader.SaveEntry(StringTable.Get(-598162058), null, null, null).Trim());
				// The transaction starts only after the templates and limits are in memory. Every
				// later read and write that receives `transaction` runs inside it.
				transaction = connection.BeginTransaction();
				// Execute returning a negative value counts as failure. A false `success` stops
				// the record loop before it starts and leads to rollback.
				success = connection.Execute(clearSql, new List<QueryParameter> {
					new QueryParameter { Name = StringTable.Get(-598169887), Value = year },
					new QueryParameter { Name = StringTable.Get(-598169857), Value = month }
				}, transaction) >= 0;
				// Each ApplyRowOperation call passes a target list, a row key, a section and a
				// value. Here the identification codes and settings, with separators stripped, are
				// set into header rows.
				ApplyRowOperation(headerRows, StringTable.Get(-598151048), rowSection, primaryCode);
				ApplyRowOperation(headerRows, StringTable.Get(-598151158), rowSection, settingA);
				ApplyRowOperation(headerRows, StringTable.Get(-598151140), rowSection, secondaryCode);
				ApplyRowOperation(headerRows, StringTable.Get(-598151120), rowSection, settingB);
				ApplyRowOperation(headerRows, StringTable.Get(-598150974), rowSection, settingC);
				string codePrefix = string.Empty, codeBody = string.Empty, codeSuffix = string.Empty;
				// With no secondary code, the organization name goes into one row as a whole.
				// Otherwise SplitLeadingCode breaks it into prefix, body and suffix, which fill
				// three different rows.
				if (secondaryCode == string.Empty) {
					ApplyRowOperation(headerRows, StringTable.Get(-598155873), rowSection, organizationName);
				} else {
					SplitLeadingCode(organizationName, ref codePrefix, ref codeBody, ref codeSuffix);
					ApplyRowOperation(headerRows, StringTable.Get(-598150956), rowSection, codePrefix);
					ApplyRowOperation(headerRows, StringTable.Get(-598150938), rowSection, codeBody);
					ApplyRowOperation(headerRows, StringTable.Get(-598151032), rowSection, codeSuffix);
				}
				// These values are read through the open transaction, so they see anything
				// clearSql changed.
				ApplyRowOperation(headerRows, StringTable.Get(-598156181), rowSection, configReader.QueryTrimmedField(transaction, StringTable.Get(-598192009), null));
				ApplyRowOperation(headerRows, StringTable.Get(-598156163), rowSection, configReader.QueryTrimmedField(transaction, StringTable.Get(-598188806), null));
				ApplyRowOperation(headerRows, StringTable.Get(-598156273), rowSection, configReader.QueryTrimmedField(transaction, StringTable.Get(-598162488), null));
				ApplyRowOperation(headerRows, StringTable.Get(-598156271), rowSection, configReader.QueryTrimmedField(transaction, StringTable.Get(-598162489), null));
				ApplyRowOperation(headerRows, StringTable.Get(-598156253), rowSection, configReader.QueryTrimmedField(transaction, StringTable.Get(-598162478), null));
				ApplyRowOperation(headerRows, StringTable.Get(-598169971), rowSection, configReader.QueryTrimmedField(transaction, StringTable.Get(-598162092), null));
				ApplyRowOperation(headerRows, StringTable.Get(-598169953), rowSection, StripSeparators(configReader.QueryTrimmedField(transaction, StringTable.Get(-598162073), null)));
				ApplyRowOperation(headerRows, StringTable.Get(-598169951), rowSection, formatter.FormatDateDotted(monthStart));
				ApplyRowOperation(headerRows, StringTable.Get(-598156139), rowSection, formatter.FormatDateDotted(monthEnd));
				ApplyRowOperation(headerRows, StringTable.Get(-598156121), rowSection, executor);
				ApplyRowOperation(headerRows, StringTable.Get(-598169933), rowSection, executorPosition);
				ApplyRowOperation(headerRows, StringTable.Get(-598170299), rowSection, manager);
				ApplyRowOperation(headerRows, StringTable.Get(-598170281), rowSection, optionEnabled ? StringTable.Get(-598163151) : string.Empty);
				ApplyRowOperation(headerRows, StringTable.Get(-598170247), rowSection, managerPosition);
				ApplyRowOperation(headerRows, StringTable.Get(-598170357), rowSection, contactInfo);
				// Both sums default to 0 and stay 0 when their query returns no row or the field
				// does not parse. The first sum is taken over rowSection and the second over
				// another section.
				firstSum = 0;
				secondSum = 0;
				countQuery = connection.AddQuery(string.Format(sumSqlFormat, StringTable.Get(-598188336)), new List<QueryParameter> {
					new QueryParameter { Name = StringTable.Get(-598192216), Value = year },
					new QueryParameter { Name = StringTable.Get(-598193138), Value = month }
				}, true, transaction);
				if (countQuery.Status) {
					firstSum = formatter.ParseIntOrZero(countQuery.FieldGet(StringTable.Get(-598179961)));
				}
				countQuery.FreeQuery();
				countQuery = connection.AddQuery(string.Format(sumSqlFormat, StringTable.Get(-598196081)), new List<QueryParameter> {
					new QueryParameter { Name = StringTable.Get(-598192216), Value = year },
					new QueryParameter { Name = StringTable.Get(-598193138), Value = month }
				}, true, transaction);
				if (countQuery.Status) {
					secondSum = formatter.ParseIntOrZero(countQuery.FieldGet(StringTable.Get(-598179961)));
				}
				countQuery.FreeQuery();
				// The marker row is set only in one case. With firstSum 3 and secondSum 0 it is
				// set; with firstSum 3 and secondSum 1, or with firstSum 0, it is not.
				if (firstSum > 0 && secondSum == 0) {
					ApplyRowOperation(headerRows, StringTable.Get(-598170339), rowSection, StringTable.Get(-598194948));
				}
				// The summary and query-record blocks fill header rows once per report, before any
				// per-record work.
				WriteSummaryBlock(transaction, headerRows, year, month, rowSection, primaryCode, secondaryCode, summarySql, optionEnabled);
				WriteQueryRecords(transaction, headerRows, year, month, recordListSql, rowSection, primaryCode, secondaryCode);
				ApplyRowOperation(headerRows, StringTable.Get(-598158791), rowSection, primaryCode);
				ApplyRowOperation(headerRows, StringTable.Get(-598158645), rowSection, secondaryCode);
				ApplyRowOperation(headerRows, StringTable.Get(-598170321), rowSection, primaryCode);
				ApplyRowOperation(headerRows, StringTable.Get(-598170319), rowSection, secondaryCode);
				ApplyRowOperation(headerRows, StringTable.Get(-598170173), rowSection, primaryCode);
				ApplyRowOperation(headerRows, StringTable.Get(-598170155), rowSection, secondaryCode);
				// A failed SaveRecordRows turns `success` false, which ends the loop at once.
				// Records already processed are then undone by the rollback.
				while (success && records.Status) {
					// A record whose per-record configuration value equals the flag constant is
					// skipped entirely and produces no detail lines.
					if (configReader.ReadQueryValue(StringTable.Get(-598170137), StringTable.Get(-598170128), records.FieldGet(StringTable.Get(-598170226)), StringTable.Get(-598170212), transaction) == StringTable.Get(-598180542)) {
						records.Skip();
					} else {
						// The totals and flags start fresh for each record. They are passed by
						// ref, so AppendRecordValues fills them before AddTotals reads them.
						// hasValues is then passed by value to AppendQueryRows, so that call must
						// stay after AppendRecordValues.
						bool hasTotals = false;
						hasValues = false;
						double sumA = 0d;
						double sumB = 0d;
						double sumC = 0d;
						recordId = records.FieldGet(StringTable.Get(-598192244));
						// For each section the mark is chosen in order: first mark if a limit
						// labelled with the first suffix exists, else second mark if one with the
						// second suffix exists, else the field from the section query. The mark is
						// empty when the section query has no row.
						for (index = 0; index < 4; index++) {
							parameters.Clear();
							parameters.Add(new QueryParameter { Name = StringTable.Get(-598192930), Value = year });
							parameters.Add(new QueryParameter { Name = StringTable.Get(-598192244), Value = recordId });
							parameters.Add(new QueryParameter { Name = StringTable.Get(-598192218), Value = sectionCodes[index] });
							parameters.Add(new QueryParameter { Name = StringTable.Get(-598192216), Value = year });
							parameters.Add(new QueryParameter { Name = StringTable.Get(-598193138), Value = month });
							sectionQueries[index] = connection.AddQuery(sectionSql, parameters, true, transaction);
							if (sectionQueries[index].Status) {
								if (FindSortedIndex(measurements, string.Format(keyFormat, new object[] { recordId, year, month, sectionCodes[index], StringTable.Get(-598170198) })) >= 0) {
									sectionMarks[index] = StringTable.Get(-598170201);
								} else if (FindSortedIndex(measurements, string.Format(keyFormat, new object[] { recordId, year, month, sectionCodes[index], StringTable.Get(-598170192) })) >= 0) {
									sectionMarks[index] = StringTable.Get(-598170547);
								} else {
									sectionMarks[index] = sectionQueries[index].FieldGet(StringTable.Get(-598180498));
								}
							} else {
								sectionMarks[index] = string.Empty;
							}
						}
						// Clearing Path stops the previous record's values from being saved again
						// under this record. Selected is left as it is, so selected rows are still
						// saved with empty text.
						foreach (ProfileInfo detailRow in detailRows) {
							detailRow.Path = string.Empty;
						}
						ApplyRowOperation(headerRows, StringTable.Get(-598170554), recordSection, StringTable.Get(-598194948));
						// Records whose type field equals section code 2 or 3 get one extra header
						// marker in recordSection.
						if (records.FieldGet(StringTable.Get(-598156736)) == StringTable.Get(-598183884) || records.FieldGet(StringTable.Get(-598156736)) == StringTable.Get(-598183732)) {
							ApplyRowOperation(headerRows, StringTable.Get(-598170520), recordSection, StringTable.Get(-598194948));
						}
						// The helpers run in this fixed order and share detailRows, sectionMarks
						// and the open sectionQueries. Later helpers may overwrite or build on
						// rows set by earlier ones.
						WriteRecordHeader(transaction, detailRows, year, month, records, rowSection, primaryCode, secondaryCode, organizationName, periodStart, periodEnd);
						AppendRecordValues(transaction, detailRows, measurements, year, month, records, recordId, rowSection, recordSection, recordType, primaryCode, secondaryCode, organizationName, periodStart, periodEnd, sectionMarks, sectionCodes, keyFormat, ref sumA, ref sumB, ref sumC, ref hasTotals, ref hasValues, valuesSql, sectionQueries);
						AddTotals(transaction, headerRows, detailRows, measurements, year, month, records, recordId, rowSection, recordSection, recordType, primaryCode, secondaryCode, organizationName, periodStart, periodEnd, sectionMarks, sectionCodes, keyFormat, ref sumA, ref sumB, ref sumC, ref hasTotals, detailSql, sectionQueries);
						AddDetailLines(transaction, headerRows, detailRows, measurements, year, month, records, recordId, rowSection, recordSection, recordType, primaryCode, secondaryCode, periodStart, periodEnd, sectionMarks, sectionCodes, keyFormat, detailSql, detailExtraSql, sectionQueries);
						AddBalanceLines(transaction, headerRows, detailRows, measurements, year, month, records, recordId, rowSection, recordSection, recordType, primaryCode, secondaryCode, periodStart, periodEnd, sectionMarks, sectionCodes, keyFormat, balanceSql, balanceTotalSql, sectionQueries, balanceRate, extraRate, optionEnabled);
						AppendQueryRows(transaction, headerRows, detailRows, measurements, year, month, records, recordId, rowSection, recordSection, recordType, primaryCode, secondaryCode, periodStart, periodEnd, sectionMarks, sectionCodes, keyFormat, querySql, sectionQueries, baseRate, hasValues);
						AppendQueryDetails(transaction, headerRows, detailRows, measurements, year, month, records, recordId, rowSection, recordSection, recordType, primaryCode, secondaryCode, periodStart, periodEnd, sectionMarks, sectionCodes, keyFormat, sectionQueries);
						AppendConsumptionRows(transaction, headerRows, detailRows, measurements, year, month, records, recordId, rowSection, recordSection, recordType, primaryCode, secondaryCode, periodStart, periodEnd, sectionMarks, sectionCodes, keyFormat, sectionQueries, adjustRate);
						AppendSummaryRows(transaction, headerRows, detailRows, measurements, year, month, records, recordId, rowSection, recordSection, recordType, primaryCode, secondaryCode, periodStart, periodEnd, sectionMarks, sectionCodes, keyFormat, sectionQueries, checkFlag);
						AppendTariffRows(transaction, headerRows, detailRows, measurements, year, month, records, recordId, rowSection, recordSection, recordType, primaryCode, secondaryCode, periodStart, periodEnd, sectionMarks, sectionCodes, keyFormat, sectionQueries);
						AppendLimitRows(transaction, headerRows, detailRows, measurements, year, month, records, recordId, rowSection, recordSection, recordType, primaryCode, secondaryCode, periodStart, periodEnd, sectionMarks, sectionCodes, keyFormat, sectionQueries, rateSql, extraRate);
						AppendScriptRows(transaction, headerRows, detailRows, measurements, year, month, records, recordId, rowSection, recordSection, recordType, primaryCode, secondaryCode, periodStart, periodEnd, sectionMarks, sectionCodes, keyFormat, sectionQueries, scriptSql);
						// Detail rows are saved under recordId before moving to the next record.
						// The cursor advances even when saving failed, but the loop condition then
						// stops.
						success = SaveRecordRows(transaction, headerRows, detailRows, measurements, recordId, year, month, rowSection, recordSection, recordType, sectionQueries, extraQuery);
						records.Skip();
					}
				}
				// Commit happens only when every record and the header rows were saved; every
				// other path rolls back.
				if (success) {
					success = SaveReportRows(transaction, headerRows, detailRows, year, month, rowSection, extraQuery, closePeriod);
					if (success) {
						connection.Commit(transaction);
						// The two section arguments are the same header and detail codes used for
						// the templates. The file is built after commit, from the lines just
						// saved, and its return value is not checked.
						ExportReportFile(owner, outputDirectory, year, month, StringTable.Get(-598170502), StringTable.Get(-598169646), StringTable.Get(-598169618));
					} else {
						connection.Rollback(transaction);
					}
				} else {
					connection.Rollback(transaction);
				}
				extraQuery.FreeQuery();
			} else {
				DialogService.ShowMessage(owner, messages.Localize(StringTable.Get(-598180830)), messages.Localize(StringTable.Get(-598170505)), MessageIcon.Error);
			}
			records.FreeQuery();
		} catch (Exception ex) {
			// transaction is null until BeginTransaction runs, so exceptions thrown earlier skip
			// the rollback and only show the message.
			if (transaction != null) {
				connection.Rollback(transaction);
			}
			DialogService.ShowMessage(owner, messages.Localize(StringTable.Get(-598180830)), ex.Message, MessageIcon.Error);
		}
		return true;
	}
	/// <summary>
	/// Writes the saved header lines and then the detail lines, grouped by item, into one file in
	/// `directory`. A wait cursor is shown throughout; every exception is caught, so the cursor is
	/// always reset and true is returned.
	/// </summary>
	public bool ExportReportFile(Window owner, string directory, string year, string month, string reportCode, string headerSection, string detailSection) {
		Mouse.OverrideCursor = Cursors.Wait;
		try {
			List<QueryParameter> parameters;
			string line;
			FileWriter writer;
			Shared.MyQuery details, valueQuery, headers;
			string filePath;
			MarkupTree markup;
			string organizationName = configReader.SaveEntry(StringTable.Get(-598180885), null, null, null).Trim();
			string primaryCode = StripSeparators(configReader.SaveEntry(StringTable.Get(-598188247), null, null, null)).Trim();
			string blockEnd;
			Shared.MyQuery groupQuery;
			string groupId;
			string secondaryCode = StripSeparators(configReader.SaveEntry(StringTable.Get(-598162058), null, null, null)).Trim();
			bool hasGroups = false;
			string rowFormat, documentEnd, valueSql;
			string[] valueKeys;
			string firstValue, secondValue, command, documentStart, groupStart, headerSql, detailSql, groupSql, currentDirectory;
			DateTime monthStart = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(month), 1);
			DateTime monthEnd = new DateTime(monthStart.Year, monthStart.Month, DateTime.DaysInMonth(monthStart.Year, monthStart.Month));
			// Only the formatted file name has its spaces replaced with underscores; the directory
			// part is left as given. Any existing file at that path is deleted first.
			filePath = Path.Combine(directory, string.Format(StringTable.Get(-598170599), new object[] { reportCode, year, month, formatter.ConvertSymbols(organizationName) }).Replace(' ', '_'));
			FileSystemHelper.TryDeleteFile(filePath);
			writer = new FileWriter(filePath, 512);
			// If the file cannot be opened, an error naming the path is shown and no query runs.
			if (writer.Open(FileMode.Create)) {
				markup = new MarkupTree();
				documentStart = StringTable.Get(-598170592);
				blockEnd = StringTable.Get(-598170752);
				rowFormat = StringTable.Get(-598170695);
				groupStart = StringTable.Get(-598171054);
				documentEnd = StringTable.Get(-598171381);
				headerSql = StringTable.Get(-598171374);
				detailSql = StringTable.Get(-598171236);
				valueSql = StringTable.Get(-598171597);
				groupSql = StringTable.Get(-598171482);
				valueKeys = new string[] { StringTable.Get(-598162127), StringTable.Get(-598161981) };
				parameters = new List<QueryParameter>();
				primaryCode = StripSeparators(primaryCode);
				parameters.Clear();
				parameters.Add(new QueryParameter { Name = StringTable.Get(-598169887), Value = year });
				parameters.Add(new QueryParameter { Name = StringTable.Get(-598169857), Value = month });
				parameters.Add(new QueryParameter { Name = StringTable.Get(-598163627), Value = headerSection });
				// Header lines come from the header section for the year and month. With no header
				// lines, the file is left empty and an error is shown.
				headers = connection.AddQuery(headerSql, parameters, true);
				if (headers.Status) {
					// The document start takes six values: header section, escaped organization
					// name, both codes, and the month's first and last days in dotted form.
					line = string.Format(documentStart, new object[] { headerSection, markup.EscapeText(organizationName), primaryCode, secondaryCode, formatter.FormatDateDotted(monthStart), formatter.FormatDateDotted(monthEnd) });
					writer.Write(line, 0, line.Length);
					while (headers.Status) {
						// Each saved line becomes one row entry from its key and its escaped,
						// trimmed text.
						line = string.Format(rowFormat, headers.FieldGet(StringTable.Get(-598163613)), markup.EscapeText(headers.FieldGet(StringTable.Get(-598163599)).Trim()));
						writer.Write(line, 0, line.Length);
						headers.Skip();
					}
					writer.Write(blockEnd, 0, blockEnd.Length);
					parameters.Clear();
					parameters.Add(new QueryParameter { Name = StringTable.Get(-598169887), Value = year });
					parameters.Add(new QueryParameter { Name = StringTable.Get(-598169857), Value = month });
					parameters.Add(new QueryParameter { Name = StringTable.Get(-598163627), Value = detailSection });
					// The parameters list is cleared and refilled before every query, because
					// AddQuery receives the same list object each time.
					details = connection.AddQuery(detailSql, parameters, true);
					if (details.Status) {
						while (details.Status) {
							// Detail lines are grouped by consecutive equal item ids. Lines from
							// one item that are not adjacent in the result would produce separate
							// blocks.
							groupId = details.FieldGet(StringTable.Get(-598163697));
							parameters.Clear();
							parameters.Add(new QueryParameter { Name = StringTable.Get(-598163697), Value = groupId });
							parameters.Add(new QueryParameter { Name = StringTable.Get(-598169887), Value = year });
							parameters.Add(new QueryParameter { Name = StringTable.Get(-598169857), Value = month });
							parameters.Add(new QueryParameter { Name = StringTable.Get(-598163627), Value = detailSection });
							// Two values for the group header are looked up by the two fixed keys
							// in valueKeys. A value is empty when its line is missing.
							parameters.Add(new QueryParameter { Name = StringTable.Get(-598163613), Value = valueKeys[0] });
							valueQuery = connection.AddQuery(valueSql, parameters, true);
							if (valueQuery.Status) {
								firstValue = valueQuery.FieldGet(StringTable.Get(-598163599));
							} else {
								firstValue = string.Empty;
							}
							valueQuery.FreeQuery();
							parameters.Clear();
							parameters.Add(new QueryParameter { Name = StringTable.Get(-598163697), Value = groupId });
							parameters.Add(new QueryParameter { Name = StringTable.Get(-598169887), Value = year });
							parameters.Add(new QueryParameter { Name = StringTable.Get(-598169857), Value = month });
							parameters.Add(new QueryParameter { Name = StringTable.Get(-598163627), Value = detailSection });
							parameters.Add(new QueryParameter { Name = StringTable.Get(-598163613), Value = valueKeys[1] });
							valueQuery = connection.AddQuery(valueSql, parameters, true);
							if (valueQuery.Status) {
								secondValue = valueQuery.FieldGet(StringTable.Get(-598163599));
							} else {
								secondValue = string.Empty;
							}
							valueQuery.FreeQuery();
							groupQuery = connection.AddQuery(groupSql, new List<QueryParameter> {
								new QueryParameter { Name = StringTable.Get(-598192960), Value = details.FieldGet(StringTable.Get(-598163697)) }
							}, true);
							// When the item's own lookup finds a row, a group block is written
							// with its lines. Otherwise that item's lines are consumed without
							// output, so the outer loop still moves on.
							if (groupQuery.Status) {
								hasGroups = true;
								line = string.Format(groupStart, new object[] { detailSection, markup.EscapeText(organizationName), primaryCode, secondaryCode, markup.EscapeText(groupQuery.FieldGet(StringTable.Get(-598180562)).Trim()), groupQuery.FieldGet(StringTable.Get(-598193081)), firstValue, secondValue });
								writer.Write(line, 0, line.Length);
								while (details.Status && groupId == details.FieldGet(StringTable.Get(-598163697))) {
									line = string.Format(rowFormat, details.FieldGet(StringTable.Get(-598163613)), markup.EscapeText(details.FieldGet(StringTable.Get(-598163599))));
									writer.Write(line, 0, line.Length);
									details.Skip();
								}
								writer.Write(blockEnd, 0, blockEnd.Length);
							} else {
								while (details.Status && groupId == details.FieldGet(StringTable.Get(-598163697))) {
									details.Skip();
								}
							}
							groupQuery.FreeQuery();
						}
					}
					// The document end is written even when the detail query returned no lines.
					writer.Write(documentEnd, 0, documentEnd.Length);
					writer.Close();
					details.FreeQuery();
					// The user is offered to open the file only if at least one group block was
					// written; otherwise an error is shown.
					if (hasGroups) {
						if (DialogService.ConfirmMessage(owner, messages.Localize(StringTable.Get(-598180837)), string.Format(messages.Localize(StringTable.Get(-598163683)), organizationName, filePath), MessageIcon.Question)) {
							currentDirectory = Directory.GetCurrentDirectory();
							command = string.Format(StringTable.Get(-598168013), filePath);
							try {
								LaunchProcess(owner, command);
							} catch (Exception launchError) {
								DialogService.ShowMessage(owner, messages.Localize(StringTable.Get(-598180830)), launchError.Message + StringTable.Get(-598194988) + command, MessageIcon.Error);
							}
							// The working directory saved before the launch is restored
							// afterwards, whether the launch threw or not.
							Directory.SetCurrentDirectory(currentDirectory);
						}
					} else {
						DialogService.ShowMessage(owner, messages.Localize(StringTable.Get(-598180830)), string.Format(messages.Localize(StringTable.Get(-598163669))), MessageIcon.Error);
					}
				} else {
					DialogService.ShowMessage(owner, messages.Localize(StringTable.Get(-598180830)), string.Format(messages.Localize(StringTable.Get(-598163651))), MessageIcon.Error);
				}
				headers.FreeQuery();
				writer.Close();
			} else {
				DialogService.ShowMessage(owner, messages.Localize(StringTable.Get(-598180830)), string.Format(messages.Localize(StringTable.Get(-598163505)), filePath), MessageIcon.Error);
			}
		} catch (Exception error) {
			DialogService.ShowMessage(owner, messages.Localize(StringTable.Get(-598180830)), error.Message, MessageIcon.Error);
		}
		Mouse.OverrideCursor = Cursors.Arrow;
		return true;
	}
	/// <summary>
	/// Runs per-record SQL read from a script table, using a row key and command text from each
	/// script row. The command is run only when both are non-empty and the key matches a detail
	/// row. The command gets recordId, year and month, and the trimmed first column of its first
	/// row becomes the detail row's value.
	/// </summary>
	private void AppendScriptRows(DbTransaction transaction, List<ProfileInfo> headerRows, List<ProfileInfo> detailRows, List<MeasurementRecord> measurements, string year, string month, Shared.MyQuery records, string recordId, string rowSection, string recordSection, string recordType, string primaryCode, string secondaryCode, DateTime periodStart, DateTime periodEnd, string[] sectionMarks, string[] sectionCodes, string keyFormat, Shared.MyQuery[] sectionQueries, string scriptSql) {
		List<QueryParameter> parameters = new List<QueryParameter>();
		Shared.MyQuery scripts = connection.AddQuery(scriptSql, new List<QueryParameter>(), true, transaction);
		while (scripts.Status) {
			string rowKey = scripts.FieldGet(StringTable.Get(-598142325)).Trim();
			string commandText = scripts.FieldGet(StringTable.Get(-598188690)).Trim();
			if (rowKey != string.Empty && commandText != string.Empty && FindRowIndex(detailRows, rowKey) >= 0) {
				parameters.Clear();
				parameters.Add(new QueryParameter { Name = StringTable.Get(-598192244), Value = recordId });
				parameters.Add(new QueryParameter { Name = StringTable.Get(-598192216), Value = year });
				parameters.Add(new QueryParameter { Name = StringTable.Get(-598193138), Value = month });
				Shared.MyQuery scriptQuery = connection.AddQuery(commandText, parameters, true, transaction);
				if (scriptQuery.Status) {
					ApplyRowOperation(detailRows, rowKey, rowSection, scriptQuery.FieldGet(0).Trim());
				}
				scriptQuery.FreeQuery();
			}
			scripts.Skip();
		}
		scripts.FreeQuery();
	}
	/// <summary>
	/// Inserts the record's detail rows and then frees every open section query, even when the
	/// insert failed. Freed slots are nulled so the next record starts with empty slots.
	/// </summary>
	private bool SaveRecordRows(DbTransaction transaction, List<ProfileInfo> headerRows, List<ProfileInfo> detailRows, List<MeasurementRecord> measurements, string recordId, string year, string month, string rowSection, string recordSection, string recordType, Shared.MyQuery[] sectionQueries, Shared.MyQuery extraQuery) {
		bool success = InsertReportLines(transaction, detailRows, recordId, year, month);
		for (int index = 0; index < sectionQueries.Length; index++) {
			if (sectionQueries[index] != null) {
				sectionQueries[index].FreeQuery();
				sectionQueries[index] = null;
			}
		}
		return success;
	}
	/// <summary>
	/// Inserts the header rows with an empty item id. When closePeriod is set and the insert
	/// succeeded, each reportvalues entry is then rewritten as a delete followed by an insert. This
	/// covers every extraQuery key that matches a header row.
	/// </summary>
	private bool SaveReportRows(DbTransaction transaction, List<ProfileInfo> headerRows, List<ProfileInfo> detailRows, string year, string month, string rowSection, Shared.MyQuery extraQuery, bool closePeriod) {
		bool success = InsertReportLines(transaction, headerRows, string.Empty, year, month);
		if (success && closePeriod) {
			string lastKey = null;
			while (success && extraQuery.Status) {
				string valueKey = extraQuery.FieldGet(StringTable.Get(-598163613));
				int rowIndex = FindRowIndex(headerRows, valueKey);
				// Only a key equal to the one just before it is skipped. Keys A, A, B write A and
				// B once each, while A, B, A write A twice, replacing it with the same value.
				if (valueKey != lastKey && rowIndex >= 0) {
					// The `?` placeholders are positional, so the order of the parameter list must
					// match the column order in the statement.
					success = connection.Execute("DELETE FROM `reportvalues` WHERE `RlCode` = ? AND `RlYear` = ? AND `RvKey` = ?", new List<QueryParameter> {
						new QueryParameter { Name = StringTable.Get(-598169887), Value = year },
						new QueryParameter { Name = StringTable.Get(-598169857), Value = month },
						new QueryParameter { Name = StringTable.Get(-598163613), Value = valueKey }
					}, transaction) >= 0;
					if (success) {
						success = connection.Execute("INSERT INTO `reportvalues` (`RlCode`, `RlYear`, `RvKey`, `RvValue`) VALUES (?, ?, ?, ?)", new List<QueryParameter> {
							new QueryParameter { Name = StringTable.Get(-598169887), Value = year },
							new QueryParameter { Name = StringTable.Get(-598169857), Value = month },
							new QueryParameter { Name = StringTable.Get(-598163613), Value = valueKey },
							new QueryParameter { Name = "RvValue", Value = formatter.FormatFixed(formatter.ParseDoubleInvariant(headerRows[rowIndex].Path), 2) }
						}, transaction) >= 0;
					}
				}
				lastKey = valueKey;
				extraQuery.Skip();
			}
		}
		return success;
	}
	/// <summary>
	/// Inserts one reportlines row for every list row that has text or is Selected, stopping at the
	/// first failed insert. RlLine counts only inserted rows, starting at 1. For rows with text
	/// "x", empty text and "y", and none selected, the values are 1 and 2.
	/// </summary>
	private bool InsertReportLines(DbTransaction transaction, List<ProfileInfo> rows, string recordId, string year, string month) {
		bool success = true;
		int line = 0;
		foreach (ProfileInfo row in rows) {
			if (!success) {
				break;
			}
			// && binds tighter than ||, so a row is inserted when its Path is non-empty or when it
			// is Selected; a null Path is stored as empty text.
			if (row.Path != null && row.Path != string.Empty || row.Selected) {
				line++;
				success = connection.Execute("INSERT INTO `reportlines` (`RlItem`, `RlCode`, `RlYear`, `RlType`, `RvKey`, `RlLine`, `RlText`) VALUES (?, ?, ?, ?, ?, ?, ?)", new List<QueryParameter> {
					new QueryParameter { Name = StringTable.Get(-598163697), Value = recordId },
					new QueryParameter { Name = StringTable.Get(-598169887), Value = year },
					new QueryParameter { Name = StringTable.Get(-598169857), Value = month },
					new QueryParameter { Name = StringTable.Get(-598163627), Value = row.Name },
					new QueryParameter { Name = StringTable.Get(-598163613), Value = row.Host },
					new QueryParameter { Name = "RlLine", Value = formatter.FormatFixed(line, 0) },
					new QueryParameter { Name = StringTable.Get(-598163599), Value = row.Path ?? string.Empty }
				}, transaction) >= 0;
			}
		}
		return success;
	}
}
