/*
 * Writes one employee's attendance result for a year, month and kind inside the caller's
 * DbTransaction, as a chain of dependent database steps that share a single ok flag. It first
 * inserts or updates the main record. That record takes either settings-driven values or fixed
 * defaults, and when settings exist the per-employee copied rows are rebuilt. A summary record
 * follows, with clamped start and end texts and up to six item slots. Two target gaps are then
 * spread over a range of rows, each qualifying row is written to one of two line tables, and a
 * totals record is saved last. Each later stage runs only while ok is still true, and all SQL
 * texts and field names come from StringTable.akd lookups.
 */
using System;
using System.Collections.Generic;

internal sealed partial class AttendanceReport
{
	/// <summary>
	/// Returns true when the last database step that ran succeeded. The rows list is changed in
	/// place, because ctf and ctg receive shares of the two target gaps. employee is read without
	/// any Status check. altEmployee is consulted for three kinds and only when its Status is true.
	/// </summary>
	private bool SaveRecord(global::DbTransaction transaction, global::Shared.MyQuery employee, global::Shared.MyQuery altEmployee, string employeeId, string year, string month, string payType, string departmentCode, string positionCode, string scheduleCode, string categoryCode, string employmentType, double mainAmount, double mainRate, double dayCount, double carriedAmount, double carriedRate, double paidLeaveDays, double paidLeaveHours, double sickLeaveDays, double sickLeaveHours, double workedDays, double workedHours, double unpaidDays, double overtimeHours, double unpaidHours, double nightHours, double holidayDays, double holidayHours, double standbyDays, double standbyHours, double absenceDays, double extraAmount, double extraRate, string noteCode, string groupCode, string leaveKind, string contractCode, string remarkCode, double spareAmount, double spareRate, DateTime periodFrom, DateTime periodTo, string kind, List<ReportRow> rows, bool isNew, double rateFactor, bool applyOverride, double overrideAmount, double firstExtra, double secondExtra, bool useFirstTarget, double firstTarget, bool useSecondTarget, double secondTarget, bool specialCodes)
	{
		global::Shared.MyQuery record;
		List<QueryParameter> parameters;
		int quarter;
		global::Shared.MyQuery copyTarget;
		global::Shared.MyQuery settings;
		bool ok;
		double remainingFirst;
		double remainingSecond;
		string startText;
		string endText;
		global::Shared.MyQuery copySource;
		int slot;
		double lineAmount;
		global::Shared.MyQuery existing;
		int index;
		double secondLineAmount;
		DateTime now;
		string lineFilter;
		string copySelectSql;
		string sqlTemplate;
		string recordFilter;
		string deleteSql;
		string copyInsertSql;
		string itemsSql;
		string totalsSql;
		string totalsFilter;
		string settingsSql;
		DateTime firstFrom;
		DateTime firstTo;
		DateTime secondFrom;
		DateTime secondTo;
		DateTime entryDate;
		double firstLineAmount;
		double weightedAmount;
		string lastCode;
		int weightedDays;
		int summaryExists;
		double foundAmount;
		double threshold;
		bool specialRule;
		global::Shared.MyQuery summary;
		global::Shared.MyQuery items;
		global::Shared.MyQuery lineQuery;
		global::Shared.MyQuery specialLineQuery;
		global::Shared.MyQuery totalsQuery;
		// For the two pay types, the amount and rate passed in are replaced by totals fetched for
		// the employee over the class values PeriodStart and PeriodEnd, not periodFrom and
		// periodTo. A fetched amount of zero or less keeps the caller's values.
		if (payType == StringTable.akd(-598201774) || payType == StringTable.akd(-598201737))
		{
			double fetchedRate = 0.0;
			double fetchedAmount = 0.0;
			FetchTotals(transaction, employee.FieldGet(StringTable.akd(-598192960)), PeriodStart, PeriodEnd, kind, ref fetchedAmount, ref fetchedRate);
			if (fetchedAmount > 0.0)
			{
				mainAmount = fetchedAmount;
				mainRate = fetchedRate;
			}
		}
		// These three accumulate from regular line rows and are written to the totals record at
		// the end. They stay 0 when no matching row is handled.
		firstLineAmount = 0.0;
		secondLineAmount = 0.0;
		weightedAmount = 0.0;
		// threshold drives the summary flag further down. specialRule enables the ctd-based value
		// for one line code and is true when the looked-up setting parses to any nonzero integer.
		threshold = ValueConverter.ParseLocaleDouble(DbExecutor.LookupValue(StringTable.akd(-598169711), transaction));
		specialRule = ValueConverter.ParseIntOrZero(DbExecutor.LookupValue(StringTable.akd(-598126609), transaction)) != 0;
		now = DateTime.Now;
		// lastCode is also the code passed to GetLineAmount and the code that receives the
		// override amount and the two targets. In the line loop it splits rows by sort order.
		lastCode = StringTable.akd(-598157229);
		// The quarter is the month divided by 3 and rounded up. Month 5 gives 1 plus 1 for the
		// remainder, so 2. Month 12 gives 4 with no remainder. A month that parses to 0 gives
		// quarter 0.
		quarter = ValueConverter.ParseIntOrZero(month) / 3 + ((ValueConverter.ParseIntOrZero(month) % 3 != 0) ? 1 : 0);
		sqlTemplate = StringTable.akd(-598118993);
		lineFilter = StringTable.akd(-598126593);
		recordFilter = StringTable.akd(-598117199);
		itemsSql = StringTable.akd(-598127013);
		totalsSql = StringTable.akd(-598126879);
		totalsFilter = StringTable.akd(-598126928);
		settingsSql = StringTable.akd(-598174877);
		deleteSql = StringTable.akd(-598127240);
		copyInsertSql = StringTable.akd(-598127141);
		copySelectSql = StringTable.akd(-598127221);
		// One parameter list serves every query and command. Before each call it holds only what
		// was added since its last Clear.
		parameters = new List<QueryParameter>();
		parameters.Clear();
		parameters.Add(new QueryParameter
		{
			Name = StringTable.akd(-598174533),
			Value = employeeId
		});
		parameters.Add(new QueryParameter
		{
			Name = StringTable.akd(-598174903),
			Value = ProductCode
		});
		parameters.Add(new QueryParameter
		{
			Name = StringTable.akd(-598174905),
			Value = BranchCode
		});
		parameters.Add(new QueryParameter
		{
			Name = StringTable.akd(-598174891),
			Value = kind
		});
		// Settings row for employee, product, branch and kind. Its Status later decides whether
		// the main record takes values from settings and whether the copied rows are rebuilt. The
		// query stays open until the method returns.
		settings = QueryService.AddQuery(transaction, settingsSql, parameters, true);
		// isNew chooses between inserting a full main record and updating the existing one found
		// by employee, year, month and kind. The two branches do not write the same set of fields.
		if (isNew)
		{
			// The insert command text is the template formatted with a table name plus a suffix.
			// record is filled field by field here and inserted at the end of this branch.
			string insertSql = string.Format(sqlTemplate + StringTable.akd(-598117956), StringTable.akd(-598118310));
			parameters.Clear();
			record = QueryService.AddQuery(transaction, insertSql, parameters, true);
			record.ClearFieldsInfo();
			record.ClearFieldsInfo();
			record.FieldPut(StringTable.akd(-598192244), employeeId);
			record.FieldPut(StringTable.akd(-598192216), year);
			record.FieldPut(StringTable.akd(-598193138), month);
			record.FieldPut(StringTable.akd(-598115198), payType);
			record.FieldPut(StringTable.akd(-598200609), departmentCode);
			record.FieldPut(StringTable.akd(-598181738), mainAmount, 0, false);
			record.FieldPut(StringTable.akd(-598170226), positionCode);
			record.FieldPut(StringTable.akd(-598180211), scheduleCode);
			record.FieldPut(StringTable.akd(-598181710), dayCount, 0, false);
			record.FieldPut(StringTable.akd(-598182136), workedDays, 0, false);
			record.FieldPut(StringTable.akd(-598182138), workedHours, 0, false);
			record.FieldPut(StringTable.akd(-598182124), overtimeHours, 0, false);
			record.FieldPut(StringTable.akd(-598182110), nightHours, 0, false);
			record.FieldPut(StringTable.akd(-598115184), StringTable.akd(-598180542));
			record.FieldPut(StringTable.akd(-598118313), categoryCode);
			record.FieldPut(StringTable.akd(-598181724), mainRate, 1, false);
			record.FieldPut(StringTable.akd(-598182096), standbyHours, 0, false);
			// For the three kinds listed, the two code fields come from altEmployee when it has a
			// row and from employee otherwise. Every other kind uses employee.
			if (kind == StringTable.akd(-598183876) || kind == StringTable.akd(-598183884) || kind == StringTable.akd(-598183732))
			{
				if (altEmployee.Status)
				{
					record.FieldPut(StringTable.akd(-598118299), altEmployee.FieldGet(StringTable.akd(-598127541)));
					record.FieldPut(StringTable.akd(-598126653), altEmployee.FieldGet(StringTable.akd(-598127527)));
				}
				else
				{
					record.FieldPut(StringTable.akd(-598118299), employee.FieldGet(StringTable.akd(-598127529)));
					record.FieldPut(StringTable.akd(-598126653), employee.FieldGet(StringTable.akd(-598156453)));
				}
			}
			else
			{
				record.FieldPut(StringTable.akd(-598118299), employee.FieldGet(StringTable.akd(-598127529)));
				record.FieldPut(StringTable.akd(-598126653), employee.FieldGet(StringTable.akd(-598156453)));
			}
			record.FieldPut(StringTable.akd(-598118285), noteCode);
			record.FieldPut(StringTable.akd(-598182036), paidLeaveDays, 0, false);
			record.FieldPut(StringTable.akd(-598182022), paidLeaveHours, 0, false);
			firstFrom = employee.FieldGetDate(StringTable.akd(-598175097));
			firstTo = employee.FieldGetDate(StringTable.akd(-598175083));
			secondFrom = employee.FieldGetDate(StringTable.akd(-598175367));
			secondTo = employee.FieldGetDate(StringTable.akd(-598175369));
			// Each clause reduces to from <= periodTo and to >= periodFrom, so the test is true
			// when either of the employee's two date ranges overlaps the period. Example: a period
			// of days 1 to 31 and a first range of days 20 to 40 overlap, so the employee value is
			// copied. A first range that ends before day 1 gives an empty value unless the second
			// range overlaps.
			if (((firstFrom <= periodFrom || (firstFrom >= periodFrom && firstFrom <= periodTo)) && (firstTo >= periodTo || (firstTo >= periodFrom && firstTo <= periodTo))) || ((secondFrom <= periodFrom || (secondFrom >= periodFrom && secondFrom <= periodTo)) && (secondTo >= periodTo || (secondTo >= periodFrom && secondTo <= periodTo))))
			{
				record.FieldPut(StringTable.akd(-598156952), employee.FieldGet(StringTable.akd(-598116742)));
			}
			else
			{
				record.FieldPut(StringTable.akd(-598156952), string.Empty, true);
			}
			record.FieldPut(StringTable.akd(-598156704), leaveKind);
			record.FieldPutDate(StringTable.akd(-598200361), periodFrom);
			record.FieldPutDate(StringTable.akd(-598200347), periodTo);
			record.FieldPut(StringTable.akd(-598118173), employee.FieldGet(StringTable.akd(-598177635)));
			record.FieldPut(StringTable.akd(-598192218), kind);
			record.FieldPut(StringTable.akd(-598180498), employmentType);
			record.FieldPut(StringTable.akd(-598201273), absenceDays, 0, false);
			record.FieldPut(StringTable.akd(-598181938), unpaidDays, 0, false);
			record.FieldPut(StringTable.akd(-598181924), unpaidHours, 0, false);
			record.FieldPut(StringTable.akd(-598156736), groupCode);
			record.FieldPut(StringTable.akd(-598164755), contractCode);
			record.FieldPut(StringTable.akd(-598156800), remarkCode);
			record.FieldPut(StringTable.akd(-598177949), employee.FieldGet(StringTable.akd(-598118159)));
			// Same altEmployee rule for four more fields. In the insert path these four and the
			// two above follow it together.
			if (kind == StringTable.akd(-598183876) || kind == StringTable.akd(-598183884) || kind == StringTable.akd(-598183732))
			{
				if (altEmployee.Status)
				{
					record.FieldPut(StringTable.akd(-598192007), altEmployee.FieldGet(StringTable.akd(-598118199)));
					record.FieldPut(StringTable.akd(-598209731), altEmployee.FieldGet(StringTable.akd(-598118201)));
					record.FieldPut(StringTable.akd(-598179700), altEmployee.FieldGet(StringTable.akd(-598114788)));
					record.FieldPut(StringTable.akd(-598195122), altEmployee.FieldGet(StringTable.akd(-598127515)));
				}
				else
				{
					record.FieldPut(StringTable.akd(-598192007), employee.FieldGet(StringTable.akd(-598118369)));
					record.FieldPut(StringTable.akd(-598209731), employee.FieldGet(StringTable.akd(-598118355)));
					record.FieldPut(StringTable.akd(-598179700), employee.FieldGet(StringTable.akd(-598114992)));
					record.FieldPut(StringTable.akd(-598195122), employee.FieldGet(StringTable.akd(-598127501)));
				}
			}
			else
			{
				record.FieldPut(StringTable.akd(-598192007), employee.FieldGet(StringTable.akd(-598118369)));
				record.FieldPut(StringTable.akd(-598209731), employee.FieldGet(StringTable.akd(-598118355)));
				record.FieldPut(StringTable.akd(-598179700), employee.FieldGet(StringTable.akd(-598114992)));
				record.FieldPut(StringTable.akd(-598195122), employee.FieldGet(StringTable.akd(-598127501)));
			}
			record.FieldPut(StringTable.akd(-598181910), sickLeaveDays, 0, false);
			record.FieldPut(StringTable.akd(-598118243), employee.FieldGet(StringTable.akd(-598127615)));
			record.FieldPut(StringTable.akd(-598118229), employee.FieldGet(StringTable.akd(-598127585)));
			record.FieldPut(StringTable.akd(-598118215), StringTable.akd(-598183900));
			record.FieldPut(StringTable.akd(-598181896), sickLeaveHours, 0, false);
			record.FieldPut(StringTable.akd(-598180186), employee.FieldGet(StringTable.akd(-598118187)));
			record.FieldPut(StringTable.akd(-598181898), holidayDays, 0, false);
			record.FieldPut(StringTable.akd(-598182012), standbyDays, 0, false);
			record.FieldPut(StringTable.akd(-598115526), firstExtra, 0, false);
			record.FieldPut(StringTable.akd(-598115384), secondExtra, 0, false);
			record.FieldPut(StringTable.akd(-598181998), holidayHours, 0, false);
			record.FieldPut(StringTable.akd(-598127571), employee.FieldGet(StringTable.akd(-598127557)));
			record.FieldPut(StringTable.akd(-598127415), employee.FieldGet(StringTable.akd(-598127417)));
			record.FieldPut(StringTable.akd(-598127403), employee.FieldGet(StringTable.akd(-598127389)));
			// Stores the quarter worked out above.
			record.FieldPut(StringTable.akd(-598152287), (double)quarter, 0, false);
			// With a settings row, the record copies its fields and the copied per-employee rows
			// are rebuilt. Without one, fixed defaults are written and the carried amount and rate
			// are stored.
			if (settings.Status)
			{
				record.FieldPut(StringTable.akd(-598118257), settings.FieldGet(StringTable.akd(-598174808)));
				record.FieldPut(StringTable.akd(-598118217), settings.FieldGet(StringTable.akd(-598174752)));
				record.FieldPut(StringTable.akd(-598126779), settings.FieldGet(StringTable.akd(-598174722)));
				record.FieldPut(StringTable.akd(-598176607), settings.FieldGet(StringTable.akd(-598174836)));
				record.FieldPut(StringTable.akd(-598126765), settings.FieldGet(StringTable.akd(-598127375)));
				record.FieldPut(StringTable.akd(-598126751), settings.FieldGet(StringTable.akd(-598127473)));
				// The two fields follow settings only when the settings flag equals the same value
				// written into the flag field earlier. Otherwise both get the fixed alternative
				// value.
				if (settings.FieldGet(StringTable.akd(-598174780)) == StringTable.akd(-598180542))
				{
					record.FieldPut(StringTable.akd(-598126721), settings.FieldGet(StringTable.akd(-598174766)));
					record.FieldPut(StringTable.akd(-598126821), settings.FieldGet(StringTable.akd(-598174810)));
				}
				else
				{
					record.FieldPut(StringTable.akd(-598126721), StringTable.akd(-598201720));
					record.FieldPut(StringTable.akd(-598126821), StringTable.akd(-598201720));
				}
				record.FieldPut(StringTable.akd(-598126807), settings.FieldGet(StringTable.akd(-598174780)));
				record.FieldPut(StringTable.akd(-598157902), settings.FieldGet(StringTable.akd(-598127459)));
				// Runs the delete command keyed on employee, product, branch and kind. A negative
				// result makes ok false and skips the copy.
				parameters.Clear();
				parameters.Add(new QueryParameter
				{
					Name = StringTable.akd(-598127445),
					Value = employeeId
				});
				parameters.Add(new QueryParameter
				{
					Name = StringTable.akd(-598176919),
					Value = ProductCode
				});
				parameters.Add(new QueryParameter
				{
					Name = StringTable.akd(-598176921),
					Value = BranchCode
				});
				parameters.Add(new QueryParameter
				{
					Name = StringTable.akd(-598176907),
					Value = kind
				});
				ok = QueryService.Execute(deleteSql, parameters, transaction) >= 0;
				if (ok)
				{
					parameters.Clear();
					parameters.Add(new QueryParameter
					{
						Name = StringTable.akd(-598163177),
						Value = employeeId
					});
					// Source rows are selected by employee id alone. Each one is inserted with
					// this call's year, month and kind plus three of the source's fields.
					copySource = QueryService.AddQuery(transaction, copySelectSql, parameters, true);
					if (copySource.Status)
					{
						parameters.Clear();
						copyTarget = QueryService.AddQuery(transaction, copyInsertSql, parameters, true);
						// The loop ends at the end of the source or at the first failed insert,
						// which leaves ok false.
						while (copySource.Status && ok)
						{
							copyTarget.ClearFieldsInfo();
							copyTarget.FieldPut(StringTable.akd(-598127445), employeeId);
							copyTarget.FieldPut(StringTable.akd(-598176919), year);
							copyTarget.FieldPut(StringTable.akd(-598176921), month);
							copyTarget.FieldPut(StringTable.akd(-598176907), kind);
							copyTarget.FieldPut(StringTable.akd(-598127431), copySource.FieldGet(StringTable.akd(-598176831)));
							copyTarget.FieldPut(StringTable.akd(-598177001), copySource.FieldGet(StringTable.akd(-598127433)));
							copyTarget.FieldPut(StringTable.akd(-598176801), copySource.FieldGet(StringTable.akd(-598127803)));
							ok = copyTarget.Insert(StringTable.akd(-598127789), transaction) >= 0;
							copySource.Skip();
						}
						// copyTarget is freed only when it was opened; copySource is freed either
						// way.
						QueryService.FreeQuery(copyTarget);
					}
					QueryService.FreeQuery(copySource);
				}
			}
			else
			{
				// Without settings, applyOverride alone triggers the same delete-and-copy of the
				// per-employee rows.
				if (applyOverride)
				{
					parameters.Clear();
					parameters.Add(new QueryParameter
					{
						Name = StringTable.akd(-598127445),
						Value = employeeId
					});
					parameters.Add(new QueryParameter
					{
						Name = StringTable.akd(-598176919),
						Value = ProductCode
					});
					parameters.Add(new QueryParameter
					{
						Name = StringTable.akd(-598176921),
						Value = BranchCode
					});
					parameters.Add(new QueryParameter
					{
						Name = StringTable.akd(-598176907),
						Value = kind
					});
					ok = QueryService.Execute(deleteSql, parameters, transaction) >= 0;
					if (ok)
					{
						parameters.Clear();
						parameters.Add(new QueryParameter
						{
							Name = StringTable.akd(-598163177),
							Value = employeeId
						});
						copySource = QueryService.AddQuery(transaction, copySelectSql, parameters, true);
						if (copySource.Status)
						{
							parameters.Clear();
							copyTarget = QueryService.AddQuery(transaction, copyInsertSql, parameters, true);
							while (copySource.Status && ok)
							{
								copyTarget.ClearFieldsInfo();
								copyTarget.FieldPut(StringTable.akd(-598127445), employeeId);
								copyTarget.FieldPut(StringTable.akd(-598176919), year);
								copyTarget.FieldPut(StringTable.akd(-598176921), month);
								copyTarget.FieldPut(StringTable.akd(-598176907), kind);
								copyTarget.FieldPut(StringTable.akd(-598127431), copySource.FieldGet(StringTable.akd(-598176831)));
								copyTarget.FieldPut(StringTable.akd(-598177001), copySource.FieldGet(StringTable.akd(-598127433)));
								copyTarget.FieldPut(StringTable.akd(-598176801), copySource.FieldGet(StringTable.akd(-598127803)));
								ok = copyTarget.Insert(StringTable.akd(-598127789), transaction) >= 0;
								copySource.Skip();
							}
							QueryService.FreeQuery(copyTarget);
						}
						QueryService.FreeQuery(copySource);
					}
				}
				// Fixed defaults replace the settings-driven fields, and the quarter is written
				// again here.
				record.FieldPut(StringTable.akd(-598118257), StringTable.akd(-598183900));
				record.FieldPut(StringTable.akd(-598118217), StringTable.akd(-598183900));
				record.FieldPut(StringTable.akd(-598126779), StringTable.akd(-598183900));
				record.FieldPut(StringTable.akd(-598176607), StringTable.akd(-598183900));
				record.FieldPut(StringTable.akd(-598126765), string.Empty);
				record.FieldPut(StringTable.akd(-598126751), string.Empty);
				record.FieldPut(StringTable.akd(-598126721), StringTable.akd(-598201720));
				record.FieldPut(StringTable.akd(-598152287), (double)quarter, 0, false);
				record.FieldPut(StringTable.akd(-598126835), StringTable.akd(-598201720));
				record.FieldPut(StringTable.akd(-598126821), StringTable.akd(-598201720));
				record.FieldPut(StringTable.akd(-598126807), StringTable.akd(-598201720));
				record.FieldPut(StringTable.akd(-598157902), StringTable.akd(-598201720));
				// In the insert path the carried amount and rate are stored only when no settings
				// row exists.
				record.FieldPut(StringTable.akd(-598182080), carriedAmount, 0, false);
				record.FieldPut(StringTable.akd(-598182050), carriedRate, 0, false);
			}
			// ok takes the result of this insert, which replaces whatever the delete-and-copy step
			// left in it.
			ok = record.Insert(StringTable.akd(-598118310), transaction) >= 0;
			QueryService.FreeQuery(record);
		}
		else
		{
			// Update path. The record is located by employee, year, month and kind, and only
			// changeable fields are written. The key fields, payType, departmentCode and
			// employmentType are not written here.
			parameters.Clear();
			parameters.Add(new QueryParameter
			{
				Name = StringTable.akd(-598192244),
				Value = employeeId
			});
			parameters.Add(new QueryParameter
			{
				Name = StringTable.akd(-598192216),
				Value = year
			});
			parameters.Add(new QueryParameter
			{
				Name = StringTable.akd(-598193138),
				Value = month
			});
			parameters.Add(new QueryParameter
			{
				Name = StringTable.akd(-598192218),
				Value = kind
			});
			// The update target is opened on the template plus the record filter, using the four
			// key values.
			record = QueryService.AddQuery(transaction, string.Format(sqlTemplate, StringTable.akd(-598118310)) + StringTable.akd(-598115099) + recordFilter, parameters, true);
			record.ClearFieldsInfo();
			record.FieldPut(StringTable.akd(-598181738), mainAmount, 0, false);
			record.FieldPut(StringTable.akd(-598170226), positionCode);
			record.FieldPut(StringTable.akd(-598181710), dayCount, 0, false);
			record.FieldPut(StringTable.akd(-598182136), workedDays, 0, false);
			record.FieldPut(StringTable.akd(-598182138), workedHours, 0, false);
			record.FieldPut(StringTable.akd(-598182124), overtimeHours, 0, false);
			record.FieldPut(StringTable.akd(-598182110), nightHours, 0, false);
			record.FieldPut(StringTable.akd(-598115184), StringTable.akd(-598180542));
			record.FieldPut(StringTable.akd(-598118313), categoryCode);
			record.FieldPut(StringTable.akd(-598181724), mainRate, 1, false);
			record.FieldPut(StringTable.akd(-598182096), standbyHours, 0, false);
			// Unlike the insert path, this field always comes from employee and never from
			// altEmployee.
			record.FieldPut(StringTable.akd(-598118299), employee.FieldGet(StringTable.akd(-598127529)), true);
			record.FieldPut(StringTable.akd(-598118285), noteCode);
			record.FieldPut(StringTable.akd(-598182036), paidLeaveDays, 0, false);
			record.FieldPut(StringTable.akd(-598182022), paidLeaveHours, 0, false);
			firstFrom = employee.FieldGetDate(StringTable.akd(-598175097));
			firstTo = employee.FieldGetDate(StringTable.akd(-598175083));
			secondFrom = employee.FieldGetDate(StringTable.akd(-598175367));
			secondTo = employee.FieldGetDate(StringTable.akd(-598175369));
			if (((firstFrom <= periodFrom || (firstFrom >= periodFrom && firstFrom <= periodTo)) && (firstTo >= periodTo || (firstTo >= periodFrom && firstTo <= periodTo))) || ((secondFrom <= periodFrom || (secondFrom >= periodFrom && secondFrom <= periodTo)) && (secondTo >= periodTo || (secondTo >= periodFrom && secondTo <= periodTo))))
			{
				record.FieldPut(StringTable.akd(-598156952), employee.FieldGet(StringTable.akd(-598116742)));
			}
			else
			{
				record.FieldPut(StringTable.akd(-598156952), string.Empty, true);
			}
			record.FieldPut(StringTable.akd(-598156704), leaveKind);
			record.FieldPutDate(StringTable.akd(-598200361), periodFrom);
			record.FieldPutDate(StringTable.akd(-598200347), periodTo);
			record.FieldPut(StringTable.akd(-598118173), employee.FieldGet(StringTable.akd(-598177635)));
			record.FieldPut(StringTable.akd(-598192218), kind);
			record.FieldPut(StringTable.akd(-598201273), absenceDays, 0, false);
			record.FieldPut(StringTable.akd(-598181938), unpaidDays, 0, false);
			record.FieldPut(StringTable.akd(-598181924), unpaidHours, 0, false);
			record.FieldPut(StringTable.akd(-598156736), groupCode);
			record.FieldPut(StringTable.akd(-598164755), contractCode);
			record.FieldPut(StringTable.akd(-598156800), remarkCode);
			record.FieldPut(StringTable.akd(-598177949), employee.FieldGet(StringTable.akd(-598118159)));
			// Here the second code field is grouped with these four, so it follows altEmployee for
			// the three kinds. The first code field, written above, does not.
			if (kind == StringTable.akd(-598183876) || kind == StringTable.akd(-598183884) || kind == StringTable.akd(-598183732))
			{
				if (altEmployee.Status)
				{
					record.FieldPut(StringTable.akd(-598192007), altEmployee.FieldGet(StringTable.akd(-598118199)));
					record.FieldPut(StringTable.akd(-598209731), altEmployee.FieldGet(StringTable.akd(-598118201)));
					record.FieldPut(StringTable.akd(-598179700), altEmployee.FieldGet(StringTable.akd(-598114788)));
					record.FieldPut(StringTable.akd(-598126653), altEmployee.FieldGet(StringTable.akd(-598127527)));
					record.FieldPut(StringTable.akd(-598195122), altEmployee.FieldGet(StringTable.akd(-598127515)));
				}
				else
				{
					record.FieldPut(StringTable.akd(-598192007), employee.FieldGet(StringTable.akd(-598118369)));
					record.FieldPut(StringTable.akd(-598209731), employee.FieldGet(StringTable.akd(-598118355)));
					record.FieldPut(StringTable.akd(-598179700), employee.FieldGet(StringTable.akd(-598114992)));
					record.FieldPut(StringTable.akd(-598126653), employee.FieldGet(StringTable.akd(-598156453)));
					record.FieldPut(StringTable.akd(-598195122), employee.FieldGet(StringTable.akd(-598127501)));
				}
			}
			else
			{
				record.FieldPut(StringTable.akd(-598192007), employee.FieldGet(StringTable.akd(-598118369)));
				record.FieldPut(StringTable.akd(-598209731), employee.FieldGet(StringTable.akd(-598118355)));
				record.FieldPut(StringTable.akd(-598179700), employee.FieldGet(StringTable.akd(-598114992)));
				record.FieldPut(StringTable.akd(-598126653), employee.FieldGet(StringTable.akd(-598156453)));
				record.FieldPut(StringTable.akd(-598195122), employee.FieldGet(StringTable.akd(-598127501)));
			}
			record.FieldPut(StringTable.akd(-598181910), sickLeaveDays, 0, false);
			record.FieldPut(StringTable.akd(-598118243), employee.FieldGet(StringTable.akd(-598127615)));
			record.FieldPut(StringTable.akd(-598118229), employee.FieldGet(StringTable.akd(-598127585)));
			record.FieldPut(StringTable.akd(-598181896), sickLeaveHours, 0, false);
			record.FieldPut(StringTable.akd(-598180186), employee.FieldGet(StringTable.akd(-598118187)));
			record.FieldPut(StringTable.akd(-598181898), holidayDays, 0, false);
			record.FieldPut(StringTable.akd(-598182012), standbyDays, 0, false);
			record.FieldPut(StringTable.akd(-598115526), firstExtra, 0, false);
			record.FieldPut(StringTable.akd(-598115384), secondExtra, 0, false);
			record.FieldPut(StringTable.akd(-598181998), holidayHours, 0, false);
			record.FieldPut(StringTable.akd(-598127571), employee.FieldGet(StringTable.akd(-598127557)));
			record.FieldPut(StringTable.akd(-598127415), employee.FieldGet(StringTable.akd(-598127417)));
			record.FieldPut(StringTable.akd(-598127403), employee.FieldGet(StringTable.akd(-598127389)));
			record.FieldPut(StringTable.akd(-598152287), (double)quarter, 0, false);
			if (settings.Status)
			{
				record.FieldPut(StringTable.akd(-598118257), settings.FieldGet(StringTable.akd(-598174808)));
				record.FieldPut(StringTable.akd(-598118217), settings.FieldGet(StringTable.akd(-598174752)));
				record.FieldPut(StringTable.akd(-598126779), settings.FieldGet(StringTable.akd(-598174722)));
				record.FieldPut(StringTable.akd(-598176607), settings.FieldGet(StringTable.akd(-598174836)));
				record.FieldPut(StringTable.akd(-598126765), settings.FieldGet(StringTable.akd(-598127375)));
				record.FieldPut(StringTable.akd(-598126751), settings.FieldGet(StringTable.akd(-598127473)));
				// Unlike the insert path, these two are copied from settings without checking its
				// flag, and one extra settings field is copied as well.
				record.FieldPut(StringTable.akd(-598126721), settings.FieldGet(StringTable.akd(-598174766)));
				record.FieldPut(StringTable.akd(-598126835), settings.FieldGet(StringTable.akd(-598127764)));
				record.FieldPut(StringTable.akd(-598126821), settings.FieldGet(StringTable.akd(-598174810)));
				record.FieldPut(StringTable.akd(-598126807), settings.FieldGet(StringTable.akd(-598174780)));
				record.FieldPut(StringTable.akd(-598157902), settings.FieldGet(StringTable.akd(-598127459)));
				parameters.Clear();
				parameters.Add(new QueryParameter
				{
					Name = StringTable.akd(-598127445),
					Value = employeeId
				});
				parameters.Add(new QueryParameter
				{
					Name = StringTable.akd(-598176919),
					Value = ProductCode
				});
				parameters.Add(new QueryParameter
				{
					Name = StringTable.akd(-598176921),
					Value = BranchCode
				});
				parameters.Add(new QueryParameter
				{
					Name = StringTable.akd(-598176907),
					Value = kind
				});
				// Same delete-and-copy of per-employee rows as in the insert path.
				ok = QueryService.Execute(deleteSql, parameters, transaction) >= 0;
				if (ok)
				{
					parameters.Clear();
					parameters.Add(new QueryParameter
					{
						Name = StringTable.akd(-598163177),
						Value = employeeId
					});
					copySource = QueryService.AddQuery(transaction, copySelectSql, parameters, true);
					if (copySource.Status)
					{
						parameters.Clear();
						copyTarget = QueryService.AddQuery(transaction, copyInsertSql, parameters, true);
						while (copySource.Status && ok)
						{
							copyTarget.ClearFieldsInfo();
							copyTarget.FieldPut(StringTable.akd(-598127445), employeeId);
							copyTarget.FieldPut(StringTable.akd(-598176919), year);
							copyTarget.FieldPut(StringTable.akd(-598176921), month);
							copyTarget.FieldPut(StringTable.akd(-598176907), kind);
							copyTarget.FieldPut(StringTable.akd(-598127431), copySource.FieldGet(StringTable.akd(-598176831)));
							copyTarget.FieldPut(StringTable.akd(-598177001), copySource.FieldGet(StringTable.akd(-598127433)));
							copyTarget.FieldPut(StringTable.akd(-598176801), copySource.FieldGet(StringTable.akd(-598127803)));
							ok = copyTarget.Insert(StringTable.akd(-598127789), transaction) >= 0;
							copySource.Skip();
						}
						QueryService.FreeQuery(copyTarget);
					}
					QueryService.FreeQuery(copySource);
				}
			}
			else
			{
				record.FieldPut(StringTable.akd(-598118257), StringTable.akd(-598183900));
				record.FieldPut(StringTable.akd(-598118217), StringTable.akd(-598183900));
				record.FieldPut(StringTable.akd(-598126779), StringTable.akd(-598183900));
				record.FieldPut(StringTable.akd(-598176607), StringTable.akd(-598183900));
				record.FieldPut(StringTable.akd(-598126765), string.Empty);
				record.FieldPut(StringTable.akd(-598126751), string.Empty);
				record.FieldPut(StringTable.akd(-598126721), StringTable.akd(-598201720));
				record.FieldPut(StringTable.akd(-598152287), (double)quarter, 0, false);
				record.FieldPut(StringTable.akd(-598126835), StringTable.akd(-598201720));
				record.FieldPut(StringTable.akd(-598126821), StringTable.akd(-598201720));
				record.FieldPut(StringTable.akd(-598126807), StringTable.akd(-598201720));
				record.FieldPut(StringTable.akd(-598157902), StringTable.akd(-598201720));
			}
			// In the update path the carried amount and rate are written regardless of the
			// settings state.
			record.FieldPut(StringTable.akd(-598182080), carriedAmount, 0, false);
			record.FieldPut(StringTable.akd(-598182050), carriedRate, 0, false);
			parameters.Clear();
			parameters.Add(new QueryParameter
			{
				Name = StringTable.akd(-598192244),
				Value = employeeId
			});
			parameters.Add(new QueryParameter
			{
				Name = StringTable.akd(-598192216),
				Value = year
			});
			parameters.Add(new QueryParameter
			{
				Name = StringTable.akd(-598193138),
				Value = month
			});
			parameters.Add(new QueryParameter
			{
				Name = StringTable.akd(-598192218),
				Value = kind
			});
			// The update filter reuses the four key values that located the record, and ok takes
			// its result.
			ok = record.Update(StringTable.akd(-598118310), recordFilter, parameters, transaction) >= 0;
			QueryService.FreeQuery(record);
		}
		// The summary stage runs only when the main record was saved.
		if (ok)
		{
			string summarySql = StringTable.akd(-598198274);
			string summaryFilter = StringTable.akd(-598127750);
			// weightedDays is 5 times a factor read from altEmployee (three kinds with an alt row)
			// or from employee, truncated by the int cast. A factor of 0.8 gives 4, and 0.75 gives
			// 3.75, so 3.
			int dayUnit = 5;
			if (kind == StringTable.akd(-598183876) || kind == StringTable.akd(-598183884) || kind == StringTable.akd(-598183732))
			{
				if (altEmployee.Status)
				{
					weightedDays = (int)((double)dayUnit * altEmployee.FieldGetDouble(StringTable.akd(-598200968)));
				}
				else
				{
					weightedDays = (int)((double)dayUnit * employee.FieldGetDouble(StringTable.akd(-598200968)));
				}
			}
			else
			{
				weightedDays = (int)((double)dayUnit * employee.FieldGetDouble(StringTable.akd(-598200968)));
			}
			parameters.Clear();
			parameters.Add(new QueryParameter
			{
				Name = StringTable.akd(-598198701),
				Value = employeeId
			});
			parameters.Add(new QueryParameter
			{
				Name = StringTable.akd(-598198687),
				Value = year
			});
			parameters.Add(new QueryParameter
			{
				Name = StringTable.akd(-598157150),
				Value = month
			});
			parameters.Add(new QueryParameter
			{
				Name = StringTable.akd(-598198657),
				Value = kind
			});
			// Whether a summary row already exists is captured before its fields are cleared. That
			// flag later decides between insert and update.
			summary = QueryService.AddQuery(transaction, summarySql, parameters, true);
			if (summary.Status)
			{
				summaryExists = 1;
			}
			else
			{
				summaryExists = 0;
			}
			summary.ClearFieldsInfo();
			summary.FieldPut(StringTable.akd(-598198701), employeeId);
			if (kind == StringTable.akd(-598183876) || kind == StringTable.akd(-598183884) || kind == StringTable.akd(-598183732))
			{
				if (altEmployee.Status)
				{
					summary.FieldPut(StringTable.akd(-598177853), altEmployee.FieldGet(StringTable.akd(-598127820)));
				}
				else
				{
					summary.FieldPut(StringTable.akd(-598177853), employee.FieldGet(StringTable.akd(-598192626)));
				}
			}
			else
			{
				summary.FieldPut(StringTable.akd(-598177853), employee.FieldGet(StringTable.akd(-598192626)));
			}
			// A Year of 1 is DateTime's default value and is treated as no date. The start becomes
			// the later of the employee start date and periodFrom. The end becomes the earlier of
			// the employee end date and periodTo.
			DateTime startDate = employee.FieldGetDate(StringTable.akd(-598192418));
			DateTime endDate = employee.FieldGetDate(StringTable.akd(-598192877));
			if (endDate.Year != 1)
			{
				if (periodTo <= endDate)
				{
					endDate = periodTo;
				}
			}
			else
			{
				endDate = periodTo;
			}
			if (startDate.Year != 1)
			{
				if (periodFrom >= startDate)
				{
					startDate = periodFrom;
				}
			}
			else
			{
				startDate = periodFrom;
			}
			// When the start falls in a different month from periodFrom, only the month is
			// formatted. Otherwise month and day are formatted, each padded to two digits.
			if (periodFrom.Year != startDate.Year || periodFrom.Month != startDate.Month)
			{
				startText = string.Format(StringTable.akd(-598127678), ValueConverter.PadNumber(startDate.Month, 2));
			}
			else
			{
				startText = string.Format(StringTable.akd(-598188444), ValueConverter.PadNumber(startDate.Month, 2), ValueConverter.PadNumber(startDate.Day, 2));
			}
			// An end in a different month from periodTo is printed with that month's last day from
			// DateTime.DaysInMonth, so an end in February of a leap year prints day 29. Otherwise
			// the actual end day is used.
			if (periodTo.Year != endDate.Year || periodTo.Month != endDate.Month)
			{
				endText = string.Format(StringTable.akd(-598188444), ValueConverter.PadNumber(endDate.Month, 2), ValueConverter.PadNumber(DateTime.DaysInMonth(endDate.Year, endDate.Month), 2));
			}
			else
			{
				endText = string.Format(StringTable.akd(-598188444), ValueConverter.PadNumber(endDate.Month, 2), ValueConverter.PadNumber(endDate.Day, 2));
			}
			// One leaveKind value skips all the date, weighted-day and item fields. A second value
			// keeps the dates but skips the weighted days.
			if (leaveKind != StringTable.akd(-598174144))
			{
				summary.FieldPut(StringTable.akd(-598198771), startText);
				summary.FieldPut(StringTable.akd(-598198757), endText);
				if (leaveKind != StringTable.akd(-598178759))
				{
					if (kind == StringTable.akd(-598183876) || kind == StringTable.akd(-598183884) || kind == StringTable.akd(-598183732))
					{
						if (altEmployee.Status)
						{
							// The employee flag field picks which of two field triples receives
							// weightedDays and the start and end texts. The source row follows the
							// same altEmployee rule as before.
							if (altEmployee.FieldGet(StringTable.akd(-598127650)) == StringTable.akd(-598180542))
							{
								summary.FieldPut(StringTable.akd(-598178094), (double)weightedDays, 0, false);
								summary.FieldPut(StringTable.akd(-598178250), startText);
								summary.FieldPut(StringTable.akd(-598178164), endText);
							}
							else
							{
								summary.FieldPut(StringTable.akd(-598178290), (double)weightedDays, 0, false);
								summary.FieldPut(StringTable.akd(-598178206), startText);
								summary.FieldPut(StringTable.akd(-598178248), endText);
							}
						}
						else if (employee.FieldGet(StringTable.akd(-598127650)) == StringTable.akd(-598180542))
						{
							summary.FieldPut(StringTable.akd(-598178094), (double)weightedDays, 0, false);
							summary.FieldPut(StringTable.akd(-598178250), startText);
							summary.FieldPut(StringTable.akd(-598178164), endText);
						}
						else
						{
							summary.FieldPut(StringTable.akd(-598178290), (double)weightedDays, 0, false);
							summary.FieldPut(StringTable.akd(-598178206), startText);
							summary.FieldPut(StringTable.akd(-598178248), endText);
						}
					}
					else if (employee.FieldGet(StringTable.akd(-598127650)) == StringTable.akd(-598180542))
					{
						summary.FieldPut(StringTable.akd(-598178094), (double)weightedDays, 0, false);
						summary.FieldPut(StringTable.akd(-598178250), startText);
						summary.FieldPut(StringTable.akd(-598178164), endText);
					}
					else
					{
						summary.FieldPut(StringTable.akd(-598178290), (double)weightedDays, 0, false);
						summary.FieldPut(StringTable.akd(-598178206), startText);
						summary.FieldPut(StringTable.akd(-598178248), endText);
					}
				}
				// When the employee field is blank after trimming, the three fields are written
				// empty with the extra true argument. Otherwise the field value and the start and
				// end texts are stored.
				if (employee.FieldGet(StringTable.akd(-598127529)).Trim() == string.Empty)
				{
					summary.FieldPut(StringTable.akd(-598157490), string.Empty, true);
					summary.FieldPut(StringTable.akd(-598127636), string.Empty, true);
					summary.FieldPut(StringTable.akd(-598127622), string.Empty, true);
				}
				else
				{
					summary.FieldPut(StringTable.akd(-598157490), employee.FieldGet(StringTable.akd(-598127529)));
					summary.FieldPut(StringTable.akd(-598127636), startText);
					summary.FieldPut(StringTable.akd(-598127622), endText);
				}
				parameters.Clear();
				parameters.Add(new QueryParameter
				{
					Name = StringTable.akd(-598192902),
					Value = employeeId
				});
				parameters.Add(new QueryParameter
				{
					Name = StringTable.akd(-598193341),
					Value = year
				});
				parameters.Add(new QueryParameter
				{
					Name = StringTable.akd(-598193341),
					Value = month
				});
				parameters.Add(new QueryParameter
				{
					Name = StringTable.akd(-598192916),
					Value = kind
				});
				// The items are read for employee, year, month and kind, and the query is freed
				// whether or not it returned rows.
				items = QueryService.AddQuery(transaction, itemsSql, parameters, true);
				if (items.Status)
				{
					// Items fill at most six numbered slot field groups, in order. A row with an
					// empty code is skipped without using a slot, so codes A, empty, B fill slots
					// one and two with A and B. Each from and to text joins a shared field with
					// the row's start or end field.
					slot = 0;
					while (items.Status && slot < 6)
					{
						string itemCode = items.FieldGet(StringTable.akd(-598115828));
						string fromText = items.FieldGet(StringTable.akd(-598193327)) + items.FieldGet(StringTable.akd(-598193297));
						string toText = items.FieldGet(StringTable.akd(-598193327)) + items.FieldGet(StringTable.akd(-598193283));
						if (slot == 0)
						{
							if (itemCode != string.Empty)
							{
								slot++;
								summary.FieldPut(StringTable.akd(-598157136), itemCode);
								summary.FieldPut(StringTable.akd(-598157366), fromText);
								summary.FieldPut(StringTable.akd(-598157332), toText);
							}
						}
						else if (slot == 1)
						{
							if (itemCode != string.Empty)
							{
								slot++;
								summary.FieldPut(StringTable.akd(-598157422), itemCode);
								summary.FieldPut(StringTable.akd(-598157408), fromText);
								summary.FieldPut(StringTable.akd(-598157758), toText);
							}
						}
						else if (slot == 2)
						{
							if (itemCode != string.Empty)
							{
								slot++;
								summary.FieldPut(StringTable.akd(-598157816), itemCode);
								summary.FieldPut(StringTable.akd(-598157818), fromText);
								summary.FieldPut(StringTable.akd(-598157768), toText);
							}
						}
						else if (slot == 3)
						{
							if (itemCode != string.Empty)
							{
								slot++;
								summary.FieldPut(StringTable.akd(-598157586), itemCode);
								summary.FieldPut(StringTable.akd(-598157572), fromText);
								summary.FieldPut(StringTable.akd(-598157666), toText);
							}
						}
						else if (slot == 4)
						{
							if (itemCode != string.Empty)
							{
								slot++;
								summary.FieldPut(StringTable.akd(-598158012), itemCode);
								summary.FieldPut(StringTable.akd(-598157998), fromText);
								summary.FieldPut(StringTable.akd(-598157964), toText);
							}
						}
						else if (slot == 5)
						{
							if (itemCode != string.Empty)
							{
								slot++;
								summary.FieldPut(StringTable.akd(-598158022), itemCode);
								summary.FieldPut(StringTable.akd(-598157880), fromText);
								summary.FieldPut(StringTable.akd(-598157846), toText);
							}
						}
						else
						{
							break;
						}
						items.Skip();
					}
				}
				items.FreeQuery();
			}
			// These key and fixed fields are written whether or not the leaveKind branch ran.
			summary.FieldPut(StringTable.akd(-598198687), year);
			summary.FieldPut(StringTable.akd(-598157150), month);
			summary.FieldPut(StringTable.akd(-598127736), StringTable.akd(-598180521));
			summary.FieldPut(StringTable.akd(-598198657), kind);
			// The employee date used above as the end date is stored only when it falls in the
			// report's year and month.
			entryDate = employee.FieldGetDate(StringTable.akd(-598192877));
			if (entryDate.Year != 1 && ValueConverter.ParseIntOrZero(year) == entryDate.Year && ValueConverter.ParseIntOrZero(month) == entryDate.Month)
			{
				summary.FieldPutDate(StringTable.akd(-598127738), entryDate);
			}
			// A substring test of leaveKind plus a fixed suffix against a list string. A listed
			// leaveKind writes an empty flag.
			if (!StringTable.akd(-598127724).Contains(leaveKind + StringTable.akd(-598178689)))
			{
				// foundAmount is the ctd of the first row with the given code, or 0 when there is
				// none. The flag is set when the employee field matches and foundAmount is below
				// threshold. A threshold of 1000 and a ctd of 800 sets it, and with no matching
				// row it is set whenever threshold is above 0.
				foundAmount = 0.0;
				index = 0;
				while (index < rows.Count)
				{
					if (rows[index].cqa == StringTable.akd(-598198743))
					{
						foundAmount = rows[index].ctd;
						break;
					}
					index++;
				}
				if (employee.FieldGet(StringTable.akd(-598127650)) == StringTable.akd(-598201720) && foundAmount < threshold)
				{
					summary.FieldPut(StringTable.akd(-598178697), StringTable.akd(-598180542));
				}
				else
				{
					summary.FieldPut(StringTable.akd(-598178697), StringTable.akd(-598201720));
				}
			}
			else
			{
				summary.FieldPut(StringTable.akd(-598178697), string.Empty);
			}
			summary.FieldPut(StringTable.akd(-598157940), employee.FieldGet(StringTable.akd(-598128018)));
			// Only four kinds store the summary. For any other kind it is built but not written,
			// and ok is forced true.
			if (kind == StringTable.akd(-598183900) || kind == StringTable.akd(-598183876) || kind == StringTable.akd(-598183884) || kind == StringTable.akd(-598183732))
			{
				if (summaryExists == 0)
				{
					ok = summary.Insert(StringTable.akd(-598128004), transaction) >= 0;
				}
				else
				{
					parameters.Clear();
					parameters.Add(new QueryParameter
					{
						Name = StringTable.akd(-598198701),
						Value = employeeId
					});
					parameters.Add(new QueryParameter
					{
						Name = StringTable.akd(-598198687),
						Value = year
					});
					parameters.Add(new QueryParameter
					{
						Name = StringTable.akd(-598157150),
						Value = month
					});
					parameters.Add(new QueryParameter
					{
						Name = StringTable.akd(-598198657),
						Value = kind
					});
					ok = summary.Update(StringTable.akd(-598128004), summaryFilter, parameters, transaction) >= 0;
				}
			}
			else
			{
				ok = true;
			}
			QueryService.FreeQuery(summary);
			// The line stage runs only when the summary was saved or skipped.
			if (ok)
			{
				// If GetLineAmount for lastCode is below firstTarget, the gap is spread into ctf
				// over rows whose cqa lies in an inclusive code range and whose ctd is nonzero.
				// Example: a target of 100 and an amount of 60 give a gap of 40. Rows with ctd 25
				// and 30 receive 25 and then 15, the gap falls to -15, and later rows get nothing.
				lineAmount = GetLineAmount(rows, StringTable.akd(-598157229));
				if (lineAmount < firstTarget)
				{
					remainingFirst = firstTarget - lineAmount;
					int i = 0;
					while (i < rows.Count)
					{
						if (string.Compare(rows[i].cqa, StringTable.akd(-598167529)) >= 0 && string.Compare(rows[i].cqa, StringTable.akd(-598193095)) <= 0 && rows[i].ctd != 0.0)
						{
							if (rows[i].ctd >= remainingFirst && remainingFirst > 0.0)
							{
								rows[i].ctf = remainingFirst;
								remainingFirst -= rows[i].ctd;
							}
							else if (remainingFirst > 0.0 && rows[i].ctd < remainingFirst)
							{
								rows[i].ctf = rows[i].ctd;
								remainingFirst -= rows[i].ctd;
							}
						}
						i++;
					}
				}
				// The same spreading is done for secondTarget into ctg, and GetLineAmount is
				// called again first.
				lineAmount = GetLineAmount(rows, StringTable.akd(-598157229));
				if (lineAmount < secondTarget)
				{
					remainingSecond = secondTarget - lineAmount;
					int j = 0;
					while (j < rows.Count)
					{
						if (string.Compare(rows[j].cqa, StringTable.akd(-598167529)) >= 0 && string.Compare(rows[j].cqa, StringTable.akd(-598193095)) <= 0 && rows[j].ctd != 0.0)
						{
							if (rows[j].ctd >= remainingSecond && remainingSecond > 0.0)
							{
								rows[j].ctg = remainingSecond;
								remainingSecond -= rows[j].ctd;
							}
							else if (remainingSecond > 0.0 && rows[j].ctd < remainingSecond)
							{
								rows[j].ctg = rows[j].ctd;
								remainingSecond -= rows[j].ctd;
							}
						}
						j++;
					}
				}
				// Both line query objects are opened once and reused for every row. The special
				// one serves listed codes and the other serves all remaining rows.
				parameters.Clear();
				specialLineQuery = QueryService.AddQuery(transaction, string.Format(sqlTemplate, StringTable.akd(-598128119)) + StringTable.akd(-598128122), parameters, true);
				lineQuery = QueryService.AddQuery(transaction, string.Format(sqlTemplate, StringTable.akd(-598115096)) + StringTable.akd(-598128122), parameters, true);
				index = 0;
				while (index < rows.Count && ok)
				{
					// A row is handled when its cqp flag is set, when any of ctd, csi or cth is
					// positive, or when its cqa sorts after lastCode. Other rows are left
					// untouched.
					if (rows[index].cqp == StringTable.akd(-598180542) || rows[index].ctd > 0.0 || rows[index].csi > 0.0 || rows[index].cth > 0.0 || string.Compare(lastCode, rows[index].cqa) < 0)
					{
						// With specialCodes on, codes found in the list string by a substring test
						// go to the special line table instead of the regular one.
						if (specialCodes && StringTable.akd(-598128092).Contains(rows[index].cqa))
						{
							parameters.Clear();
							parameters.Add(new QueryParameter
							{
								Name = StringTable.akd(-598192230),
								Value = employeeId
							});
							parameters.Add(new QueryParameter
							{
								Name = StringTable.akd(-598179845),
								Value = year
							});
							parameters.Add(new QueryParameter
							{
								Name = StringTable.akd(-598179959),
								Value = month
							});
							parameters.Add(new QueryParameter
							{
								Name = StringTable.akd(-598183914),
								Value = kind
							});
							parameters.Add(new QueryParameter
							{
								Name = StringTable.akd(-598180127),
								Value = rows[index].cqa
							});
							// existing tells whether a stored line already exists for this
							// employee, year, month, kind and code. It is freed after the row is
							// handled.
							existing = QueryService.AddQuery(transaction, string.Format(sqlTemplate, StringTable.akd(-598128119)) + StringTable.akd(-598115099) + lineFilter, parameters, true);
							specialLineQuery.ClearFieldsInfo();
							specialLineQuery.FieldPut(StringTable.akd(-598192230), employeeId);
							specialLineQuery.FieldPut(StringTable.akd(-598179845), year);
							specialLineQuery.FieldPut(StringTable.akd(-598179959), month);
							specialLineQuery.FieldPut(StringTable.akd(-598180127), rows[index].cqa);
							specialLineQuery.FieldPut(StringTable.akd(-598180492), rows[index].ctd, 2, false);
							specialLineQuery.FieldPutDate(StringTable.akd(-598118005), now);
							// The user value is read from CommonHelpers.GetSharedValue and cast to
							// string, so a non-string value there would throw.
							specialLineQuery.FieldPut(StringTable.akd(-598117991), (string)CommonHelpers.GetSharedValue(StringTable.akd(-598187931)));
							specialLineQuery.FieldPut(StringTable.akd(-598193102), rows[index].csi, 0, false);
							// A blank csh falls back to a fixed value.
							if (rows[index].csh.Trim() != string.Empty)
							{
								specialLineQuery.FieldPut(StringTable.akd(-598170078), rows[index].csh);
							}
							else
							{
								specialLineQuery.FieldPut(StringTable.akd(-598170078), StringTable.akd(-598193052));
							}
							specialLineQuery.FieldPut(StringTable.akd(-598183914), kind);
							// A special line is written only when cqp or cqg is set or ctd is
							// positive. An existing line is deleted and reinserted rather than
							// updated, and a failed delete skips the insert.
							if (rows[index].cqp == StringTable.akd(-598180542) || rows[index].cqg == StringTable.akd(-598180542) || rows[index].ctd > 0.0)
							{
								if (existing.Status)
								{
									parameters.Clear();
									parameters.Add(new QueryParameter
									{
										Name = StringTable.akd(-598192230),
										Value = employeeId
									});
									parameters.Add(new QueryParameter
									{
										Name = StringTable.akd(-598179845),
										Value = year
									});
									parameters.Add(new QueryParameter
									{
										Name = StringTable.akd(-598179959),
										Value = month
									});
									parameters.Add(new QueryParameter
									{
										Name = StringTable.akd(-598183914),
										Value = kind
									});
									parameters.Add(new QueryParameter
									{
										Name = StringTable.akd(-598180127),
										Value = rows[index].cqa
									});
									ok = specialLineQuery.Delete(StringTable.akd(-598128119), lineFilter, parameters, transaction) >= 0;
									if (ok)
									{
										ok = specialLineQuery.Insert(StringTable.akd(-598128119), transaction) >= 0;
									}
								}
								else
								{
									ok = specialLineQuery.Insert(StringTable.akd(-598128119), transaction) >= 0;
								}
							}
							existing.FreeQuery();
						}
						else
						{
							parameters.Clear();
							parameters.Add(new QueryParameter
							{
								Name = StringTable.akd(-598192230),
								Value = employeeId
							});
							parameters.Add(new QueryParameter
							{
								Name = StringTable.akd(-598179845),
								Value = year
							});
							parameters.Add(new QueryParameter
							{
								Name = StringTable.akd(-598179959),
								Value = month
							});
							parameters.Add(new QueryParameter
							{
								Name = StringTable.akd(-598183914),
								Value = kind
							});
							parameters.Add(new QueryParameter
							{
								Name = StringTable.akd(-598180127),
								Value = rows[index].cqa
							});
							existing = QueryService.AddQuery(transaction, string.Format(sqlTemplate, StringTable.akd(-598115096)) + StringTable.akd(-598115099) + lineFilter, parameters, true);
							// These two codes feed the totals record, and when a code appears on
							// more than one handled row the last one wins. weightedAmount is
							// secondLineAmount times rateFactor, so 200 at 1.5 gives 300.
							if (rows[index].cqa == StringTable.akd(-598127915))
							{
								firstLineAmount = rows[index].ctd;
							}
							else if (rows[index].cqa == StringTable.akd(-598194839))
							{
								secondLineAmount = rows[index].ctd;
								weightedAmount = secondLineAmount * rateFactor;
							}
							lineQuery.ClearFieldsInfo();
							lineQuery.FieldPut(StringTable.akd(-598192230), employeeId);
							lineQuery.FieldPut(StringTable.akd(-598179845), year);
							lineQuery.FieldPut(StringTable.akd(-598179959), month);
							lineQuery.FieldPut(StringTable.akd(-598180127), rows[index].cqa);
							if (rows[index].cqa == StringTable.akd(-598172059) || rows[index].cqa == StringTable.akd(-598157013))
							{
								lineQuery.FieldPut(StringTable.akd(-598180492), rows[index].ctd, 2, false);
							}
							else
							{
								lineQuery.FieldPut(StringTable.akd(-598180492), rows[index].ctd, 2, false);
							}
							lineQuery.FieldPutDate(StringTable.akd(-598118005), now);
							lineQuery.FieldPut(StringTable.akd(-598117991), (string)CommonHelpers.GetSharedValue(StringTable.akd(-598187931)));
							// For the given employment type and code with specialRule on, the
							// value is ctd / 90 * 10, so 450 gives 50. Otherwise the value is csi
							// when csh is not blank, and cte when it is.
							if ((employmentType == StringTable.akd(-598200993) && rows[index].cqa == StringTable.akd(-598176468)) & specialRule)
							{
								lineQuery.FieldPut(StringTable.akd(-598193102), rows[index].ctd / 90.0 * 10.0, 2, false);
							}
							else if (rows[index].csh.Trim() != string.Empty)
							{
								lineQuery.FieldPut(StringTable.akd(-598193102), rows[index].csi, 0, false);
							}
							else
							{
								lineQuery.FieldPut(StringTable.akd(-598193102), rows[index].cte, 0, false);
							}
							if (rows[index].csh.Trim() != string.Empty)
							{
								lineQuery.FieldPut(StringTable.akd(-598170078), rows[index].csh);
							}
							else
							{
								lineQuery.FieldPut(StringTable.akd(-598170078), StringTable.akd(-598193052));
							}
							lineQuery.FieldPut(StringTable.akd(-598183914), kind);
							if (rows[index].cqa == StringTable.akd(-598172059) || rows[index].cqa == StringTable.akd(-598157013))
							{
								lineQuery.FieldPut(StringTable.akd(-598180606), rows[index].cth, 2, false);
							}
							else
							{
								lineQuery.FieldPut(StringTable.akd(-598180606), rows[index].cth, 2, false);
							}
							// When crs is set, the three fields come from cso, csn and csp for
							// codes in the inclusive range, and from csc, csd and crz otherwise.
							if (rows[index].crs == StringTable.akd(-598180542))
							{
								if (rows[index].cqa.CompareTo(StringTable.akd(-598127890)) >= 0 && rows[index].cqa.CompareTo(StringTable.akd(-598127877)) <= 0)
								{
									lineQuery.FieldPut(StringTable.akd(-598202014), rows[index].cso, true);
									lineQuery.FieldPut(StringTable.akd(-598127884), rows[index].csn, true);
									lineQuery.FieldPut(StringTable.akd(-598127998), rows[index].csp, true);
								}
								else
								{
									lineQuery.FieldPut(StringTable.akd(-598202014), rows[index].csc, true);
									lineQuery.FieldPut(StringTable.akd(-598127884), rows[index].csd, true);
									lineQuery.FieldPut(StringTable.akd(-598127998), rows[index].crz, true);
								}
							}
							// With cru set and applyOverride on, the given code gets the fixed
							// value, the lastCode row gets overrideAmount, and any other row gets
							// its ctd. With cru set and applyOverride off, the field gets the
							// fixed value. Without cru, only the lastCode row under applyOverride
							// gets overrideAmount.
							if (rows[index].cru == StringTable.akd(-598180542))
							{
								if (applyOverride)
								{
									if (rows[index].cqa == StringTable.akd(-598176468))
									{
										lineQuery.FieldPut(StringTable.akd(-598170104), StringTable.akd(-598183900));
									}
									else if (rows[index].cqa == StringTable.akd(-598157229))
									{
										lineQuery.FieldPut(StringTable.akd(-598170104), overrideAmount, 0, false);
									}
									else
									{
										lineQuery.FieldPut(StringTable.akd(-598170104), rows[index].ctd, 0, false);
									}
								}
								else
								{
									lineQuery.FieldPut(StringTable.akd(-598170104), StringTable.akd(-598183900));
								}
							}
							else if (rows[index].cqa == StringTable.akd(-598157229) & applyOverride)
							{
								lineQuery.FieldPut(StringTable.akd(-598170104), overrideAmount, 0, false);
							}
							else
							{
								lineQuery.FieldPut(StringTable.akd(-598170104), StringTable.akd(-598183900));
							}
							// For the lastCode row, these flags write the targets themselves in
							// place of the ctf and ctg shares computed above.
							if (useFirstTarget && rows[index].cqa == StringTable.akd(-598157229))
							{
								lineQuery.FieldPut(StringTable.akd(-598170106), firstTarget, 0, false);
							}
							else
							{
								lineQuery.FieldPut(StringTable.akd(-598170106), rows[index].ctf, 0, false);
							}
							if (useSecondTarget && rows[index].cqa == StringTable.akd(-598157229))
							{
								lineQuery.FieldPut(StringTable.akd(-598170092), secondTarget, 0, false);
							}
							else
							{
								lineQuery.FieldPut(StringTable.akd(-598170092), rows[index].ctg, 0, false);
							}
							// A row whose cqa sorts before lastCode, with ctd, csi and cth all 0,
							// has its stored line deleted. Such a row reaches this point only
							// through its cqp flag. A row equal to lastCode never takes this path.
							if (string.Compare(lastCode, rows[index].cqa) > 0 && rows[index].ctd == 0.0 && rows[index].csi == 0.0 && rows[index].cth == 0.0)
							{
								parameters.Clear();
								parameters.Add(new QueryParameter
								{
									Name = StringTable.akd(-598192230),
									Value = employeeId
								});
								parameters.Add(new QueryParameter
								{
									Name = StringTable.akd(-598179845),
									Value = year
								});
								parameters.Add(new QueryParameter
								{
									Name = StringTable.akd(-598179959),
									Value = month
								});
								parameters.Add(new QueryParameter
								{
									Name = StringTable.akd(-598183914),
									Value = kind
								});
								parameters.Add(new QueryParameter
								{
									Name = StringTable.akd(-598180127),
									Value = rows[index].cqa
								});
								ok = lineQuery.Delete(StringTable.akd(-598115096), lineFilter, parameters, transaction) >= 0;
							}
							else if (rows[index].cqp == StringTable.akd(-598180542) || rows[index].cqg == StringTable.akd(-598180542) || rows[index].ctd > 0.0 || rows[index].csi > 0.0 || rows[index].cth > 0.0)
							{
								if (existing.Status)
								{
									parameters.Clear();
									parameters.Add(new QueryParameter
									{
										Name = StringTable.akd(-598192230),
										Value = employeeId
									});
									parameters.Add(new QueryParameter
									{
										Name = StringTable.akd(-598179845),
										Value = year
									});
									parameters.Add(new QueryParameter
									{
										Name = StringTable.akd(-598179959),
										Value = month
									});
									parameters.Add(new QueryParameter
									{
										Name = StringTable.akd(-598183914),
										Value = kind
									});
									parameters.Add(new QueryParameter
									{
										Name = StringTable.akd(-598180127),
										Value = rows[index].cqa
									});
									ok = lineQuery.Update(StringTable.akd(-598115096), lineFilter, parameters, transaction) >= 0;
								}
								else
								{
									ok = lineQuery.Insert(StringTable.akd(-598115096), transaction) >= 0;
								}
							}
							existing.FreeQuery();
						}
					}
					index++;
				}
				QueryService.FreeQuery(lineQuery);
			}
			// Totals stage. It holds one record per employee, year and month, with the three
			// amounts gathered from line rows and the run time.
			if (ok)
			{
				entryDate = employee.FieldGetDate(StringTable.akd(-598192877));
				parameters.Clear();
				parameters.Add(new QueryParameter
				{
					Name = StringTable.akd(-598177529),
					Value = employeeId
				});
				parameters.Add(new QueryParameter
				{
					Name = StringTable.akd(-598177515),
					Value = year
				});
				parameters.Add(new QueryParameter
				{
					Name = StringTable.akd(-598177501),
					Value = month
				});
				// The select's three parameters are reused as the update filter values, so the
				// list must stay unchanged between here and the update.
				totalsQuery = QueryService.AddQuery(transaction, totalsSql, parameters, true);
				totalsQuery.ClearFieldsInfo();
				totalsQuery.FieldPut(StringTable.akd(-598177529), employeeId);
				totalsQuery.FieldPut(StringTable.akd(-598177515), year);
				totalsQuery.FieldPut(StringTable.akd(-598177501), month);
				totalsQuery.FieldPut(StringTable.akd(-598177487), kind);
				totalsQuery.FieldPutDate(StringTable.akd(-598127984), now);
				totalsQuery.FieldPut(StringTable.akd(-598177281), firstLineAmount, 0, false);
				totalsQuery.FieldPut(StringTable.akd(-598177381), secondLineAmount, 0, false);
				totalsQuery.FieldPut(StringTable.akd(-598177369), weightedAmount, 0, false);
				// Same year-and-month test on the employee date as for the summary.
				if (entryDate.Year != 1 && ValueConverter.ParseIntOrZero(year) == entryDate.Year && ValueConverter.ParseIntOrZero(month) == entryDate.Month)
				{
					totalsQuery.FieldPutDate(StringTable.akd(-598177329), entryDate);
				}
				// As with the summary, only four kinds write totals and the others leave ok true.
				// The record is updated when the select found a row and inserted otherwise.
				if (kind == StringTable.akd(-598183900) || kind == StringTable.akd(-598183876) || kind == StringTable.akd(-598183884) || kind == StringTable.akd(-598183732))
				{
					if (totalsQuery.Status)
					{
						ok = totalsQuery.Update(StringTable.akd(-598127954), totalsFilter, parameters, transaction) >= 0;
					}
					else
					{
						ok = totalsQuery.Insert(StringTable.akd(-598127954), transaction) >= 0;
					}
				}
				else
				{
					ok = true;
				}
				QueryService.FreeQuery(totalsQuery);
			}
		}
		// The settings query opened at the start is freed on every path. ok then reports the
		// result of the last stage that ran.
		QueryService.FreeQuery(settings);
		return ok;
	}
}
