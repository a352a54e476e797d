/*
 * Clamps amounts against per-row caps, loads query fields into a list of ReportRow objects and
 * reads and writes summary records through the shared connection. All database work runs inside a
 * transaction the caller passes in. ApplyLimit and LoadLineAndComputeAmount cap an amount using
 * csr and csq on a matched row. LoadLine and LoadLineAndComputeAmount return the matched index, or
 * rows.Count when nothing matches, so callers must range-check before indexing. SaveSummaryRecord
 * builds totals from two queries, then inserts or updates line records and one main record,
 * skipping later writes once a write reports failure.
 */
using Shared;
using System;
using System.Collections.Generic;

internal sealed partial class AttendanceReport
{
	/// <summary>
	/// Reduces amount in place and never raises it. First it caps amount at csr, where zero means
	/// no cap. Then it caps against csq, where zero also means no limit, after subtracting what
	/// row.css and row.ctc already use, plus linkedRow.ctc when a linked row is given. Example: csq
	/// 100, css 40, ctc 30, linked ctc 20 gives 90 used, so an amount of 25 becomes 10. Without the
	/// linked row 70 is used, and 25 stays because 95 does not exceed 100.
	/// </summary>
	private void ApplyLimit(ReportRow row, ReportRow linkedRow, ref double amount)
	{
		// The csr cap runs before the csq check, so the headroom test below sees the
		// already-reduced amount.
		if (row.csr != 0.0 && row.csr < amount)
		{
			amount = row.csr;
		}
		if (row.csq != 0.0)
		{
			// With a linked row, that row's ctc also counts toward the csq ceiling shared with
			// this row.
			if (linkedRow != null)
			{
				// Used amount already at or over csq leaves no headroom, so nothing more may be
				// added.
				if (row.css + row.ctc + linkedRow.ctc >= row.csq)
				{
					amount = 0.0;
				}
				else if (row.css + row.ctc + linkedRow.ctc + amount > row.csq)
				{
					// Allows only the remaining headroom, csq minus what is used. Example: 100 -
					// 90 = 10.
					amount = row.csq - (row.css + row.ctc + linkedRow.ctc);
					if (amount < 0.0)
					{
						amount = 0.0;
					}
				}
			}
			else if (row.css + row.ctc >= row.csq)
			{
				// Same ceiling rule as above but without a linked row: css + ctc at or past csq
				// forces zero.
				amount = 0.0;
			}
			else if (row.css + row.ctc + amount > row.csq)
			{
				// Trims the amount to csq - (css + ctc). Example: csq 100, used 70, amount 50
				// becomes 30.
				amount = row.csq - (row.css + row.ctc);
				if (amount < 0.0)
				{
					amount = 0.0;
				}
			}
		}
	}

	/// <summary>
	/// Scans rows in order for the first one whose cqa equals a key field of the query's current
	/// row and copies nine fields from the query into it. Returns that index. When no row matches
	/// it returns rows.Count and changes nothing. With duplicate cqa values only the earliest row
	/// is filled.
	/// </summary>
	private int LoadLine(MyQuery query, List<ReportRow> rows)
	{
		int index = 0;
		while (true)
		{
			if (index < rows.Count)
			{
				// Compares strings with ==, so the match is exact and case-sensitive.
				if (query.FieldGet(StringTable.akd(-598199340)) == rows[index].cqa)
				{
					rows[index].cso = query.FieldGet(StringTable.akd(-598199326));
					rows[index].csn = query.FieldGet(StringTable.akd(-598199312));
					rows[index].csp = query.FieldGet(StringTable.akd(-598114910));
					rows[index].csw = query.FieldGetDouble(StringTable.akd(-598115324));
					rows[index].csx = query.FieldGetDouble(StringTable.akd(-598115310));
					rows[index].csy = query.FieldGetDouble(StringTable.akd(-598115296));
					rows[index].csz = query.FieldGet(StringTable.akd(-598115266));
					rows[index].cta = query.FieldGet(StringTable.akd(-598115124));
					rows[index].ctb = query.FieldGet(StringTable.akd(-598115110));
					// Stops at the first match, so index still points at the filled row when
					// returned.
					break;
				}
				index++;
				continue;
			}
			// Reached when index hits rows.Count with no match; that out-of-range index is the
			// not-found signal.
			break;
		}
		return index;
	}

	/// <summary>
	/// Looks up the matching row like LoadLine but copies a different set of fields, including csq,
	/// csr and css, which ApplyLimit later reads. It then sets amount from baseAmount and a query
	/// field. The returned index is rows.Count when no row matched.
	/// </summary>
	private int LoadLineAndComputeAmount(MyQuery query, double baseAmount, ref double amount, List<ReportRow> rows)
	{
		int index = 0;
		bool found = false;
		while (true)
		{
			if (index < rows.Count)
			{
				// found records whether the loop ended on a match, since index alone cannot be
				// used to index rows when it equals rows.Count.
				found = (query.FieldGet(StringTable.akd(-598118779)) == rows[index].cqa);
				if (found)
				{
					rows[index].crz = query.FieldGet(StringTable.akd(-598114822));
					rows[index].csc = query.FieldGet(StringTable.akd(-598199533));
					rows[index].csd = query.FieldGet(StringTable.akd(-598199519));
					rows[index].csq = query.FieldGetDouble(StringTable.akd(-598114896));
					rows[index].csr = query.FieldGetDouble(StringTable.akd(-598115250));
					rows[index].css = query.FieldGetDouble(StringTable.akd(-598115236));
					rows[index].cst = query.FieldGet(StringTable.akd(-598115222));
					rows[index].csu = query.FieldGet(StringTable.akd(-598115208));
					rows[index].csv = query.FieldGet(StringTable.akd(-598115210));
					break;
				}
				index++;
				continue;
			}
			break;
		}
		// Computed whether or not a row matched: baseAmount times the field value over 100.
		// Example: baseAmount 2000 and a field of 15 give 300.
		amount = baseAmount * query.FieldGetDouble(StringTable.akd(-598199489)) / 100.0;
		// Only a matched row's csr caps the amount, using the value just loaded above. Example:
		// amount 300 with csr 250 becomes 250, and csr 0 leaves it at 300.
		if (found && rows[index].csr != 0.0 && rows[index].csr < amount)
		{
			amount = rows[index].csr;
		}
		return index;
	}

	/// <summary>
	/// Runs one parameterized query for the employee, date range and relationId and writes two
	/// totals from its first result row into the ref arguments. When the query reports no row, both
	/// totals are set to zero, so callers always get defined values.
	/// </summary>
	private void FetchTotals(DbTransaction transaction, string employeeId, DateTime startDate, DateTime endDate, string relationId, ref double firstTotal, ref double secondTotal)
	{
		string commandText = StringTable.akd(-598117266);
		// Dates are passed as text in Dates.FormatDateSlashed form. The parameters are added in
		// the same order as the query text expects them.
		List<QueryParameter> parameters = new List<QueryParameter>
		{
			new QueryParameter { Name = StringTable.akd(-598195073), Value = employeeId },
			new QueryParameter { Name = StringTable.akd(-598195187), Value = Dates.FormatDateSlashed(startDate) },
			new QueryParameter { Name = StringTable.akd(-598195187), Value = Dates.FormatDateSlashed(endDate) },
			new QueryParameter { Name = StringTable.akd(-598191675), Value = relationId }
		};
		MyQuery query = connection.AddQuery(transaction, commandText, parameters, true);
		// Status false leads to the zero branch rather than leaving the caller's previous values
		// in place.
		if (query.Status)
		{
			firstTotal = query.FieldGetDouble(StringTable.akd(-598155123));
			secondTotal = query.FieldGetDouble(StringTable.akd(-598209969));
		}
		else
		{
			firstTotal = 0.0;
			secondTotal = 0.0;
		}
		// The query is freed on both branches, after its values have been read.
		connection.FreeQuery(query);
	}

	/// <summary>
	/// Returns false unless flag equals one specific value. Otherwise it counts whole calendar
	/// years and then compares months, ignoring days. Example: start in March of year Y, end in
	/// March of Y+25 gives true; end in April of Y+25 gives false. An end date before the start
	/// gives a negative difference and so true.
	/// </summary>
	private bool IsWithinTwentyFiveYears(string flag, DateTime startDate, DateTime endDate)
	{
		bool result = flag == StringTable.akd(-598180542);
		if (result)
		{
			if (endDate.Year - startDate.Year < 25)
			{
				result = true;
			}
			else
			{
				// At exactly 25 years apart, the end month must not be later than the start month.
				result = ((endDate.Year - startDate.Year == 25 && endDate.Month <= startDate.Month) ? true : false);
			}
		}
		return result;
	}

	/// <summary>
	/// Same rule as IsWithinTwentyFiveYears with a 30-year limit. Example: start in June of Y, end
	/// in June of Y+30 is true; end in July of Y+30 is false.
	/// </summary>
	private bool IsWithinThirtyYears(string flag, DateTime startDate, DateTime endDate)
	{
		bool result = flag == StringTable.akd(-598180542);
		if (result)
		{
			if (endDate.Year - startDate.Year < 30)
			{
				result = true;
			}
			else
			{
				result = ((endDate.Year - startDate.Year == 30 && endDate.Month <= startDate.Month) ? true : false);
			}
		}
		return result;
	}

	/// <summary>
	/// Writes one period's summary for an employee, year, month and relation, and returns whether
	/// every attempted write succeeded. It reads flagged and unflagged values and summed item
	/// totals first. When isNew is true it inserts line records and a main record; otherwise it
	/// updates existing ones. If the items query returns no row, nothing is written and true is
	/// returned.
	/// </summary>
	private bool SaveSummaryRecord(DbTransaction transaction, MyQuery sourceQuery, string employeeId, string year, string month, string value1, string value2, string value3, string value4, string value5, string value6, double amount1, double amount2, double amount3, double amount4, double amount5, double amount6, double amount7, double amount8, double amount9, double amount10, double amount11, double amount12, double amount13, double amount14, double amount15, double amount16, double amount17, double amount18, double amount19, string note1, string note2, string note3, string note4, string note5, double extra1, double extra2, DateTime periodStart, DateTime periodEnd, string relationId, List<ReportRow> rows, bool isNew)
	{
		bool success = true;
		// One timestamp is taken once so every line written in this call carries the same value.
		DateTime now = DateTime.Now;
		string templateSql = StringTable.akd(-598118993);
		string mainConditionSql = StringTable.akd(-598117199);
		string lineSql = StringTable.akd(-598117621);
		string lineConditionSql = StringTable.akd(-598117573);
		string itemsSql = StringTable.akd(-598117497);
		string flagSql = StringTable.akd(-598117665);
		string relationSql = StringTable.akd(-598118123);
		double lineTotal = 0.0;
		// Derives the quarter from the month number. Example: month 3 gives 1, month 4 gives 4/3 +
		// 1 = 2, and month 12 gives 4. A month that does not parse becomes 0, and 0 % 3 == 0 gives
		// quarter 0.
		long quarter = (Dates.ParseIntOrZero(month) % 3 == 0) ? (Dates.ParseIntOrZero(month) / 3) : (Dates.ParseIntOrZero(month) / 3 + 1);
		double unflaggedValue = 0.0;
		double flaggedValue = 0.0;
		List<QueryParameter> parameters = new List<QueryParameter>();
		parameters.Add(new QueryParameter { Name = StringTable.akd(-598195073), Value = employeeId });
		parameters.Add(new QueryParameter { Name = StringTable.akd(-598195187), Value = year });
		// The month is passed through Dates.FormatFixed after parsing, not as the raw month string
		// used elsewhere.
		parameters.Add(new QueryParameter { Name = StringTable.akd(-598195187), Value = Dates.FormatFixed(Dates.ParseIntOrZero(month), 0) });
		parameters.Add(new QueryParameter { Name = StringTable.akd(-598191675), Value = relationId });
		MyQuery flagQuery = connection.AddQuery(transaction, flagSql, parameters, true);
		// Each row overwrites rather than adds, so with several rows of one kind the last one read
		// wins.
		while (flagQuery.Status)
		{
			if (flagQuery.FieldGet(StringTable.akd(-598174122)) == StringTable.akd(-598180542))
			{
				flaggedValue = flagQuery.FieldGetDouble(StringTable.akd(-598117934));
			}
			else
			{
				unflaggedValue = flagQuery.FieldGetDouble(StringTable.akd(-598117934));
			}
			flagQuery.Skip();
		}
		flagQuery.FreeQuery();
		// These three totals drive both the line records and the closing total line below.
		double grossTotal = 0.0;
		double firstKindTotal = 0.0;
		double secondKindTotal = 0.0;
		parameters.Clear();
		parameters.Add(new QueryParameter { Name = StringTable.akd(-598195073), Value = employeeId });
		parameters.Add(new QueryParameter { Name = StringTable.akd(-598195187), Value = year });
		parameters.Add(new QueryParameter { Name = StringTable.akd(-598195187), Value = Dates.FormatFixed(Dates.ParseIntOrZero(month), 0) });
		parameters.Add(new QueryParameter { Name = StringTable.akd(-598191675), Value = relationId });
		MyQuery itemsQuery = connection.AddQuery(transaction, itemsSql, parameters, true);
		// Everything written is inside this check, so an empty items result skips all inserts and
		// updates.
		if (itemsQuery.Status)
		{
			while (itemsQuery.Status)
			{
				// grossTotal sums one field over every row. A second field is split between
				// firstKindTotal and secondKindTotal by the row's kind value.
				grossTotal += itemsQuery.FieldGetDouble(StringTable.akd(-598117906));
				if (itemsQuery.FieldGet(StringTable.akd(-598200493)) == StringTable.akd(-598180521))
				{
					firstKindTotal += itemsQuery.FieldGetDouble(StringTable.akd(-598117889));
				}
				else
				{
					secondKindTotal += itemsQuery.FieldGetDouble(StringTable.akd(-598117889));
				}
				itemsQuery.Skip();
			}
			if (isNew)
			{
				parameters.Clear();
				// One query object is reused for every line insert below. After ClearFieldsInfo
				// and the first full set of fields, later inserts re-put only the fields that
				// differ.
				MyQuery lineQuery = connection.AddQuery(transaction, lineSql, parameters, true);
				lineQuery.ClearFieldsInfo();
				lineQuery.FieldPut(StringTable.akd(-598192230), employeeId);
				lineQuery.FieldPut(StringTable.akd(-598179845), year);
				lineQuery.FieldPut(StringTable.akd(-598179959), month);
				lineQuery.FieldPut(StringTable.akd(-598180127), StringTable.akd(-598195102));
				lineQuery.FieldPut(StringTable.akd(-598180492), grossTotal, 0, true);
				lineQuery.FieldPutDate(StringTable.akd(-598118005), now);
				lineQuery.FieldPut(StringTable.akd(-598117991), (string)CommonHelpers.GetSharedValue(StringTable.akd(-598187931)));
				lineQuery.FieldPut(StringTable.akd(-598193102), StringTable.akd(-598183900));
				lineQuery.FieldPut(StringTable.akd(-598183914), relationId);
				lineQuery.FieldPut(StringTable.akd(-598180606), StringTable.akd(-598183900));
				// Insert returning a negative value counts as failure. Each later write checks
				// success first, so the first failure stops the rest, but writes already done are
				// not undone here.
				success = (lineQuery.Insert(StringTable.akd(-598115096), transaction) >= 0);
				// The first- and second-kind lines are inserted only when their totals are
				// nonzero.
				if (firstKindTotal != 0.0 && success)
				{
					lineQuery.FieldPut(StringTable.akd(-598180127), StringTable.akd(-598195108));
					lineQuery.FieldPut(StringTable.akd(-598180492), firstKindTotal, 0, false);
					success = (lineQuery.Insert(StringTable.akd(-598115096), transaction) >= 0);
				}
				if (secondKindTotal != 0.0 && success)
				{
					lineQuery.FieldPut(StringTable.akd(-598180127), StringTable.akd(-598195095));
					lineQuery.FieldPut(StringTable.akd(-598180492), secondKindTotal, 0, false);
					success = (lineQuery.Insert(StringTable.akd(-598115096), transaction) >= 0);
				}
				// Iterates every row in list order; only rows passing the range test below produce
				// lines.
				foreach (ReportRow row in rows)
				{
					// Keeps rows whose cqa falls in either of two half-open string ranges, above
					// the lower bound and up to the upper bound. The comparison is
					// String.CompareTo, which uses the current culture, not ordinal order.
					if ((row.cqa.CompareTo(StringTable.akd(-598167529)) > 0 && row.cqa.CompareTo(StringTable.akd(-598193095)) <= 0) || (row.cqa.CompareTo(StringTable.akd(-598117993)) > 0 && row.cqa.CompareTo(StringTable.akd(-598117981)) <= 0))
					{
						// Rows with both csi and cry at zero produce no line. After any failure,
						// every remaining row is skipped.
						if (!success || (row.csi == 0.0 && row.cry == 0.0))
						{
							continue;
						}
						lineQuery.FieldPut(StringTable.akd(-598180127), row.cqa);
						lineQuery.FieldPut(StringTable.akd(-598180492), row.cry, 0, false);
						lineQuery.FieldPut(StringTable.akd(-598193102), row.csi, 0, false);
						lineQuery.FieldPut(StringTable.akd(-598170078), row.csh);
						lineQuery.FieldPut(StringTable.akd(-598180606), 0.0, 0, false);
						success = (lineQuery.Insert(StringTable.akd(-598115096), transaction) >= 0);
						// lineTotal is added to after each attempted insert, whether or not that
						// insert succeeded.
						lineTotal += row.cry + row.csi;
						// A second line keyed by csa, holding cry + csi, is written only when csa
						// parses to a nonzero number. Example: cry 40 and csi 10 write 50 under
						// csa.
						if (!success || Dates.ParseIntOrZero(row.csa) == 0)
						{
							continue;
						}
						lineQuery.FieldPut(StringTable.akd(-598180127), row.csa);
						lineQuery.FieldPut(StringTable.akd(-598180492), row.cry + row.csi, 0, false);
						lineQuery.FieldPut(StringTable.akd(-598193102), 0.0, 0, false);
						lineQuery.FieldPut(StringTable.akd(-598170078), string.Empty, true);
						lineQuery.FieldPut(StringTable.akd(-598180606), 0.0, 0, false);
						success = (lineQuery.Insert(StringTable.akd(-598115096), transaction) >= 0);
					}
				}
				// The closing total line sums per-row lines and both kind totals, and is skipped
				// when all three are zero.
				if (success && (lineTotal != 0.0 || secondKindTotal != 0.0 || firstKindTotal != 0.0))
				{
					lineQuery.FieldPut(StringTable.akd(-598180127), StringTable.akd(-598180518));
					lineQuery.FieldPut(StringTable.akd(-598180492), lineTotal + secondKindTotal + firstKindTotal, 0, false);
					lineQuery.FieldPut(StringTable.akd(-598193102), 0.0, 0, false);
					lineQuery.FieldPut(StringTable.akd(-598170078), string.Empty, true);
					lineQuery.FieldPut(StringTable.akd(-598180606), 0.0, 0, false);
					success = (lineQuery.Insert(StringTable.akd(-598115096), transaction) >= 0);
				}
				// The main record is inserted only when every line write succeeded.
				if (success)
				{
					// The command text is built from templateSql plus a suffix formatted with a
					// value from the string table.
					string mainSql = string.Format(templateSql + StringTable.akd(-598117956), StringTable.akd(-598118310));
					parameters.Clear();
					MyQuery mainQuery = connection.AddQuery(transaction, mainSql, parameters, true);
					mainQuery.ClearFieldsInfo();
					mainQuery.FieldPut(StringTable.akd(-598192244), employeeId);
					mainQuery.FieldPut(StringTable.akd(-598192216), year);
					mainQuery.FieldPut(StringTable.akd(-598193138), month);
					mainQuery.FieldPut(StringTable.akd(-598115198), value1);
					mainQuery.FieldPut(StringTable.akd(-598200609), value2);
					mainQuery.FieldPut(StringTable.akd(-598181738), amount1, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598170226), value3);
					mainQuery.FieldPut(StringTable.akd(-598180211), value4);
					mainQuery.FieldPut(StringTable.akd(-598181710), amount3, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598182136), amount10, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598182138), amount11, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598182124), amount13, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598182110), amount15, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598115184), StringTable.akd(-598180542));
					mainQuery.FieldPut(StringTable.akd(-598118313), value5);
					mainQuery.FieldPut(StringTable.akd(-598181724), amount2, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598182096), amount16, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598118299), string.Empty);
					mainQuery.FieldPut(StringTable.akd(-598118285), note1);
					mainQuery.FieldPut(StringTable.akd(-598182036), amount6, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598182022), amount7, 0, false);
					// For one specific relationId the three fields come from sourceQuery.
					// Otherwise they come from a relation lookup, falling back to sourceQuery when
					// the lookup finds no row.
					if (relationId == StringTable.akd(-598183900))
					{
						mainQuery.FieldPut(StringTable.akd(-598191472), sourceQuery.FieldGet(StringTable.akd(-598118399)));
						mainQuery.FieldPut(StringTable.akd(-598192007), sourceQuery.FieldGet(StringTable.akd(-598118369)));
						mainQuery.FieldPut(StringTable.akd(-598209731), sourceQuery.FieldGet(StringTable.akd(-598118355)));
					}
					else
					{
						parameters.Clear();
						parameters.Add(new QueryParameter { Name = StringTable.akd(-598114746), Value = employeeId });
						parameters.Add(new QueryParameter { Name = StringTable.akd(-598114732), Value = relationId });
						MyQuery relationQuery = connection.AddQuery(transaction, relationSql, parameters, true);
						if (relationQuery.Status)
						{
							mainQuery.FieldPut(StringTable.akd(-598191472), relationQuery.FieldGet(StringTable.akd(-598118341)));
							mainQuery.FieldPut(StringTable.akd(-598192007), relationQuery.FieldGet(StringTable.akd(-598118199)));
							mainQuery.FieldPut(StringTable.akd(-598209731), relationQuery.FieldGet(StringTable.akd(-598118201)));
						}
						else
						{
							mainQuery.FieldPut(StringTable.akd(-598191472), sourceQuery.FieldGet(StringTable.akd(-598118399)));
							mainQuery.FieldPut(StringTable.akd(-598192007), sourceQuery.FieldGet(StringTable.akd(-598118369)));
							mainQuery.FieldPut(StringTable.akd(-598209731), sourceQuery.FieldGet(StringTable.akd(-598118355)));
						}
						relationQuery.FreeQuery();
					}
					// The fields from here on are the same as in the update branch below, apart
					// from the key handling.
					mainQuery.FieldPut(StringTable.akd(-598180186), sourceQuery.FieldGet(StringTable.akd(-598118187)));
					mainQuery.FieldPut(StringTable.akd(-598156952), string.Empty);
					mainQuery.FieldPut(StringTable.akd(-598156704), note3);
					mainQuery.FieldPutDate(StringTable.akd(-598200361), periodStart);
					mainQuery.FieldPutDate(StringTable.akd(-598200347), periodEnd);
					mainQuery.FieldPut(StringTable.akd(-598118173), sourceQuery.FieldGet(StringTable.akd(-598177635)));
					mainQuery.FieldPut(StringTable.akd(-598195122), StringTable.akd(-598201720));
					mainQuery.FieldPut(StringTable.akd(-598192218), relationId);
					mainQuery.FieldPut(StringTable.akd(-598180498), value6);
					mainQuery.FieldPut(StringTable.akd(-598201273), amount17, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598181938), amount12, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598181924), amount14, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598156736), note2);
					mainQuery.FieldPut(StringTable.akd(-598164755), note4);
					mainQuery.FieldPut(StringTable.akd(-598156800), note5);
					mainQuery.FieldPut(StringTable.akd(-598177949), sourceQuery.FieldGet(StringTable.akd(-598118159)));
					mainQuery.FieldPut(StringTable.akd(-598118257), StringTable.akd(-598183900));
					mainQuery.FieldPut(StringTable.akd(-598181910), amount8, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598118243), StringTable.akd(-598183900));
					mainQuery.FieldPut(StringTable.akd(-598118229), StringTable.akd(-598195545));
					mainQuery.FieldPut(StringTable.akd(-598118215), StringTable.akd(-598183900));
					mainQuery.FieldPut(StringTable.akd(-598118217), StringTable.akd(-598183900));
					mainQuery.FieldPut(StringTable.akd(-598126779), StringTable.akd(-598183900));
					mainQuery.FieldPut(StringTable.akd(-598176607), StringTable.akd(-598183900));
					mainQuery.FieldPut(StringTable.akd(-598126765), string.Empty);
					mainQuery.FieldPut(StringTable.akd(-598126751), string.Empty);
					mainQuery.FieldPut(StringTable.akd(-598126721), StringTable.akd(-598201720));
					// The quarter derived at the top is stored as a double.
					mainQuery.FieldPut(StringTable.akd(-598152287), (double)quarter, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598126835), StringTable.akd(-598201720));
					mainQuery.FieldPut(StringTable.akd(-598126821), StringTable.akd(-598201720));
					mainQuery.FieldPut(StringTable.akd(-598126807), StringTable.akd(-598201720));
					mainQuery.FieldPut(StringTable.akd(-598157902), StringTable.akd(-598201720));
					// These are the values picked up by the flag query at the start.
					mainQuery.FieldPut(StringTable.akd(-598126809), unflaggedValue, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598126795), flaggedValue, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598181896), amount9, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598181898), StringTable.akd(-598183900));
					mainQuery.FieldPut(StringTable.akd(-598182012), StringTable.akd(-598183900));
					mainQuery.FieldPut(StringTable.akd(-598179700), StringTable.akd(-598201720));
					mainQuery.FieldPut(StringTable.akd(-598115526), StringTable.akd(-598183900));
					mainQuery.FieldPut(StringTable.akd(-598115384), StringTable.akd(-598183900));
					mainQuery.FieldPut(StringTable.akd(-598126653), StringTable.akd(-598183900));
					mainQuery.FieldPut(StringTable.akd(-598182080), amount4, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598182050), amount5, 0, false);
					// The insert result becomes the method's result, and mainQuery is freed before
					// lineQuery.
					success = (mainQuery.Insert(StringTable.akd(-598118310), transaction) >= 0);
					connection.FreeQuery(mainQuery);
				}
				connection.FreeQuery(lineQuery);
			}
			else
			{
				// Update path: the line fields are set first, and the parameter list is then
				// rebuilt as the filter for lineConditionSql.
				parameters.Clear();
				MyQuery lineQuery = connection.AddQuery(transaction, lineSql, parameters, true);
				lineQuery.ClearFieldsInfo();
				lineQuery.FieldPut(StringTable.akd(-598180492), grossTotal, 0, false);
				lineQuery.FieldPutDate(StringTable.akd(-598118005), now);
				lineQuery.FieldPut(StringTable.akd(-598117991), (string)CommonHelpers.GetSharedValue(StringTable.akd(-598187931)));
				lineQuery.FieldPut(StringTable.akd(-598193102), StringTable.akd(-598183900));
				lineQuery.FieldPut(StringTable.akd(-598180606), StringTable.akd(-598183900));
				// Parameter order matters: index 3 holds the line code and is changed in place for
				// the kind updates below.
				parameters.Clear();
				parameters.Add(new QueryParameter { Name = StringTable.akd(-598192230), Value = employeeId });
				parameters.Add(new QueryParameter { Name = StringTable.akd(-598179845), Value = year });
				parameters.Add(new QueryParameter { Name = StringTable.akd(-598179959), Value = month });
				parameters.Add(new QueryParameter { Name = StringTable.akd(-598180127), Value = StringTable.akd(-598195102) });
				parameters.Add(new QueryParameter { Name = StringTable.akd(-598183914), Value = relationId });
				// Only the gross line and, when nonzero, the first- and second-kind lines are
				// updated in this branch.
				success = (lineQuery.Update(StringTable.akd(-598115096), lineConditionSql, parameters, transaction) >= 0);
				if (firstKindTotal != 0.0 && success)
				{
					// ClearFieldsInfo comes after the code change, so this update writes only the
					// fields re-put for the first-kind line.
					parameters[3].Value = StringTable.akd(-598195108);
					lineQuery.ClearFieldsInfo();
					lineQuery.FieldPut(StringTable.akd(-598180492), firstKindTotal, 0, false);
					lineQuery.FieldPutDate(StringTable.akd(-598118005), now);
					lineQuery.FieldPut(StringTable.akd(-598117991), (string)CommonHelpers.GetSharedValue(StringTable.akd(-598187931)));
					lineQuery.FieldPut(StringTable.akd(-598193102), StringTable.akd(-598183900));
					lineQuery.FieldPut(StringTable.akd(-598180606), StringTable.akd(-598183900));
					success = (lineQuery.Update(StringTable.akd(-598115096), lineConditionSql, parameters, transaction) >= 0);
				}
				if (secondKindTotal != 0.0 && success)
				{
					// Switches the filter to the second-kind code and re-puts its own field set
					// before updating.
					parameters[3].Value = StringTable.akd(-598195095);
					lineQuery.ClearFieldsInfo();
					lineQuery.FieldPut(StringTable.akd(-598180492), secondKindTotal, 0, false);
					lineQuery.FieldPut(StringTable.akd(-598117991), (string)CommonHelpers.GetSharedValue(StringTable.akd(-598187931)));
					lineQuery.FieldPut(StringTable.akd(-598193102), StringTable.akd(-598183900));
					lineQuery.FieldPut(StringTable.akd(-598180606), StringTable.akd(-598183900));
					success = (lineQuery.Update(StringTable.akd(-598115096), lineConditionSql, parameters, transaction) >= 0);
				}
				// The main record is updated only when every line update succeeded.
				if (success)
				{
					string mainSql = string.Format(templateSql + StringTable.akd(-598117956), StringTable.akd(-598118310));
					parameters.Clear();
					MyQuery mainQuery = connection.AddQuery(transaction, mainSql, parameters, true);
					mainQuery.ClearFieldsInfo();
					mainQuery.FieldPut(StringTable.akd(-598192244), employeeId);
					mainQuery.FieldPut(StringTable.akd(-598192216), year);
					mainQuery.FieldPut(StringTable.akd(-598193138), month);
					mainQuery.FieldPut(StringTable.akd(-598115198), value1);
					mainQuery.FieldPut(StringTable.akd(-598200609), value2);
					mainQuery.FieldPut(StringTable.akd(-598181738), amount1, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598170226), value3);
					mainQuery.FieldPut(StringTable.akd(-598180211), value4);
					mainQuery.FieldPut(StringTable.akd(-598181710), amount3, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598182136), amount10, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598182138), amount11, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598182124), amount13, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598182110), amount15, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598115184), StringTable.akd(-598180542));
					mainQuery.FieldPut(StringTable.akd(-598118313), value5);
					mainQuery.FieldPut(StringTable.akd(-598181724), amount2, 1, false);
					mainQuery.FieldPut(StringTable.akd(-598182096), amount16, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598118299), string.Empty);
					mainQuery.FieldPut(StringTable.akd(-598118285), note1);
					mainQuery.FieldPut(StringTable.akd(-598182036), amount6, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598182022), amount7, 0, false);
					if (relationId == StringTable.akd(-598183900))
					{
						mainQuery.FieldPut(StringTable.akd(-598191472), sourceQuery.FieldGet(StringTable.akd(-598118399)));
						mainQuery.FieldPut(StringTable.akd(-598192007), sourceQuery.FieldGet(StringTable.akd(-598118369)));
						mainQuery.FieldPut(StringTable.akd(-598209731), sourceQuery.FieldGet(StringTable.akd(-598118355)));
					}
					else
					{
						parameters.Clear();
						parameters.Add(new QueryParameter { Name = StringTable.akd(-598114746), Value = employeeId });
						parameters.Add(new QueryParameter { Name = StringTable.akd(-598114732), Value = relationId });
						MyQuery relationQuery = connection.AddQuery(transaction, relationSql, parameters, true);
						if (relationQuery.Status)
						{
							mainQuery.FieldPut(StringTable.akd(-598191472), relationQuery.FieldGet(StringTable.akd(-598118341)));
							mainQuery.FieldPut(StringTable.akd(-598192007), relationQuery.FieldGet(StringTable.akd(-598118199)));
							mainQuery.FieldPut(StringTable.akd(-598209731), relationQuery.FieldGet(StringTable.akd(-598118201)));
						}
						else
						{
							mainQuery.FieldPut(StringTable.akd(-598191472), sourceQuery.FieldGet(StringTable.akd(-598118399)));
							mainQuery.FieldPut(StringTable.akd(-598192007), sourceQuery.FieldGet(StringTable.akd(-598118369)));
							mainQuery.FieldPut(StringTable.akd(-598209731), sourceQuery.FieldGet(StringTable.akd(-598118355)));
						}
						relationQuery.FreeQuery();
					}
					mainQuery.FieldPut(StringTable.akd(-598180186), sourceQuery.FieldGet(StringTable.akd(-598118187)));
					mainQuery.FieldPut(StringTable.akd(-598156952), string.Empty);
					mainQuery.FieldPut(StringTable.akd(-598156704), note3);
					mainQuery.FieldPutDate(StringTable.akd(-598200361), periodStart);
					mainQuery.FieldPutDate(StringTable.akd(-598200347), periodEnd);
					mainQuery.FieldPut(StringTable.akd(-598118173), sourceQuery.FieldGet(StringTable.akd(-598177635)));
					mainQuery.FieldPut(StringTable.akd(-598195122), StringTable.akd(-598201720));
					mainQuery.FieldPut(StringTable.akd(-598192218), relationId);
					mainQuery.FieldPut(StringTable.akd(-598180498), value6);
					mainQuery.FieldPut(StringTable.akd(-598201273), amount17, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598181938), amount12, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598181924), amount14, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598156736), note2);
					mainQuery.FieldPut(StringTable.akd(-598164755), note4);
					mainQuery.FieldPut(StringTable.akd(-598156800), note5);
					mainQuery.FieldPut(StringTable.akd(-598177949), sourceQuery.FieldGet(StringTable.akd(-598118159)));
					mainQuery.FieldPut(StringTable.akd(-598118257), StringTable.akd(-598183900));
					mainQuery.FieldPut(StringTable.akd(-598181910), amount8, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598118243), StringTable.akd(-598183900));
					mainQuery.FieldPut(StringTable.akd(-598118229), StringTable.akd(-598195545));
					mainQuery.FieldPut(StringTable.akd(-598118215), StringTable.akd(-598183900));
					mainQuery.FieldPut(StringTable.akd(-598118217), StringTable.akd(-598183900));
					mainQuery.FieldPut(StringTable.akd(-598126779), StringTable.akd(-598183900));
					mainQuery.FieldPut(StringTable.akd(-598176607), StringTable.akd(-598183900));
					mainQuery.FieldPut(StringTable.akd(-598126765), string.Empty);
					mainQuery.FieldPut(StringTable.akd(-598126751), string.Empty);
					mainQuery.FieldPut(StringTable.akd(-598126721), StringTable.akd(-598201720));
					mainQuery.FieldPut(StringTable.akd(-598152287), (double)quarter, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598126835), StringTable.akd(-598201720));
					mainQuery.FieldPut(StringTable.akd(-598126821), StringTable.akd(-598201720));
					mainQuery.FieldPut(StringTable.akd(-598126807), StringTable.akd(-598201720));
					mainQuery.FieldPut(StringTable.akd(-598157902), StringTable.akd(-598201720));
					mainQuery.FieldPut(StringTable.akd(-598126809), unflaggedValue, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598126795), flaggedValue, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598181896), amount9, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598181898), StringTable.akd(-598183900));
					mainQuery.FieldPut(StringTable.akd(-598182012), StringTable.akd(-598183900));
					mainQuery.FieldPut(StringTable.akd(-598179700), StringTable.akd(-598201720));
					mainQuery.FieldPut(StringTable.akd(-598115526), StringTable.akd(-598183900));
					mainQuery.FieldPut(StringTable.akd(-598115384), StringTable.akd(-598183900));
					mainQuery.FieldPut(StringTable.akd(-598126653), StringTable.akd(-598183900));
					mainQuery.FieldPut(StringTable.akd(-598182080), amount4, 0, false);
					mainQuery.FieldPut(StringTable.akd(-598182050), amount5, 0, false);
					// The main update filters on employee, year, month and relationId, so the main
					// record must already exist with those values.
					parameters.Clear();
					parameters.Add(new QueryParameter { Name = StringTable.akd(-598192244), Value = employeeId });
					parameters.Add(new QueryParameter { Name = StringTable.akd(-598192216), Value = year });
					parameters.Add(new QueryParameter { Name = StringTable.akd(-598193138), Value = month });
					parameters.Add(new QueryParameter { Name = StringTable.akd(-598126639), Value = relationId });
					// The update result replaces success and is returned. A negative count counts
					// as failure.
					success = (mainQuery.Update(StringTable.akd(-598118310), mainConditionSql, parameters, transaction) >= 0);
					connection.FreeQuery(mainQuery);
				}
				connection.FreeQuery(lineQuery);
			}
		}
		// itemsQuery is freed on every path, including when it returned no rows.
		itemsQuery.FreeQuery();
		return success;
	}
}
