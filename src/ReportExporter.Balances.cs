/*
 * Fills report field lists for one employee and period from a sorted list of measurement records
 * and from queries run in the caller's transaction. Each of the three methods writes employee
 * header fields through ApplyRowOperation. Each then walks the four slots of codes and codeKeys,
 * skipping empty codes, and looks up records by a key built from keyFormat with employee, year,
 * month, code key and a per-section suffix. Found values go into fields through
 * ApplyNumericOperation, and some also go into totals. AddTotals and AddDetailLines return at the
 * first qualifying code, while AddBalanceLines visits every code. Slots 0 to 3 are read directly,
 * so codes and codeKeys need at least four entries, and so does codeQueries where it is read.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Controls;
using System.Windows.Documents;

public sealed partial class ReportExporter
{
	/// <summary>
	/// Writes the summary block: header fields, per-code amounts looked up in records, and a net
	/// figure that is also added into totals unless suppressNet is set. It ends with values from
	/// employerQuery for the first code whose record is positive. Records are found by key, so they
	/// must be ordered the way FindSortedIndex expects. Of the ref parameters, the body reads
	/// grossTotal and suppressNet and assigns none of them.
	/// </summary>
	void AddTotals(DbTransaction transaction, List<ProfileInfo> totals, List<ProfileInfo> fields, List<MeasurementRecord> records, string year, string month, MyQuery employee, string employeeId, string operation, string numericOperation, string category, string companyName, string companyCode, string title, DateTime periodStart, DateTime periodEnd, string[] codes, string[] codeKeys, string keyFormat, ref double grossTotal, ref double deductionTotal, ref double netTotal, ref bool suppressNet, string employerQuery, MyQuery[] codeQueries)
	{
		var	index		= 0;
		var recordIndex	= 0;
		var sum			= 0d;
		var query		= default(MyQuery);
		var hasRecord	= default(bool);
		var codePrefix	= string.Empty;
		var codeBody	= string.Empty;
		var codeSuffix	= string.Empty;

		// Header fields are written first, in a fixed order, each with the same operation string;
		// the fourth is always written as empty.
		ApplyRowOperation(fields, StringTable.akd(-598156332), operation, companyName);
		ApplyRowOperation(fields, StringTable.akd(-598156314), operation, companyCode);
		// The employee value passes through StripSeparators before it is written, while
		// companyName and companyCode go in as given.
		ApplyRowOperation(fields, StringTable.akd(-598156408), operation, StripSeparators(employee.FieldGet(StringTable.akd(-598193081))));
		ApplyRowOperation(fields, StringTable.akd(-598156390), operation, string.Empty);
		// The three ref strings start empty, so any part SplitLeadingCode does not fill is written
		// as empty.
		SplitLeadingCode(employee.FieldGet(StringTable.akd(-598180562)).Trim(), ref codePrefix, ref codeBody, ref codeSuffix);
		ApplyRowOperation(fields, StringTable.akd(-598156372), operation, codePrefix);
		ApplyRowOperation(fields, StringTable.akd(-598156354), operation, codeBody);
		ApplyRowOperation(fields, StringTable.akd(-598156706), operation, codeSuffix);

		// Sums one record type across all non-empty codes and writes the total only when it is
		// positive, so a zero or negative sum leaves the field untouched. For example, records of
		// 120 and 30 under two codes write 150.
		sum = 0d;
		for (index=0; index<4; index ++) if (codes[index] != string.Empty)
		{
			// The key combines employee, year, month, this slot's code key and a section suffix
			// through keyFormat; a negative index is treated as no record.
			recordIndex	= FindSortedIndex(records, string.Format(keyFormat, employeeId, year, month, codeKeys[index], StringTable.akd(-598156904)));

			if (recordIndex >= 0) sum += records[recordIndex].GetMinimum();
		}
		if (sum > 0d) ApplyNumericOperation(fields, StringTable.akd(-598176283), operation, sum, false);

		// Unlike the block above, each code's value is written separately instead of summed, and
		// only when positive; how repeated writes to one field combine is decided by operation
		// inside ApplyNumericOperation.
		for (index=0; index<4; index ++) if (codes[index] != string.Empty)
		{
			recordIndex	= FindSortedIndex(records, string.Format(keyFormat, employeeId, year, month, codeKeys[index], StringTable.akd(-598156871)));

			if (recordIndex >= 0)
			{
				if (records[recordIndex].GetMinimum() > 0d) ApplyNumericOperation(fields, StringTable.akd(-598176375), operation, records[recordIndex].GetMinimum(), false);
			}
		}

		for (index=0; index<4; index ++) if (codes[index] != string.Empty)
		{
			recordIndex	= FindSortedIndex(records, string.Format(keyFormat, employeeId, year, month, codeKeys[index], StringTable.akd(-598176355)));

			if (recordIndex >= 0)
			{
				if (records[recordIndex].GetMinimum() > 0d) ApplyNumericOperation(fields, StringTable.akd(-598176362), operation, records[recordIndex].GetMinimum(), false);
			}
		}

		sum = 0d;
		// hasRecord tells the next loop whether any code had a record under this suffix.
		hasRecord = false;
		for (index=0; index<4; index ++) if (codes[index] != string.Empty)
		{
			recordIndex	= FindSortedIndex(records, string.Format(keyFormat, employeeId, year, month, codeKeys[index], StringTable.akd(-598157200)));

			if (recordIndex >= 0)
			{
				hasRecord = true;

				// Every value found is written here, including zero or negative ones, with no
				// positive check.
				ApplyNumericOperation(fields, StringTable.akd(-598176326), operation, records[recordIndex].GetMinimum(), false);
				sum -= records[recordIndex].GetMinimum();
			}
		}

		sum = 0d;
		for (index=0; index<4; index ++) if (codes[index] != string.Empty)
		{
			recordIndex	= FindSortedIndex(records, string.Format(keyFormat, employeeId, year, month, codeKeys[index], StringTable.akd(-598157242)));

			if (recordIndex >= 0)
			{
				ApplyNumericOperation(fields, StringTable.akd(-598176690), operation, records[recordIndex].GetMinimum(), false);
				sum -= records[recordIndex].GetMinimum();
			}
			else
			{
				// A code without a record still gets an explicit zero, written with the final flag
				// set, when grossTotal is positive or the previous loop found at least one record.
				if (grossTotal > 0d | hasRecord) ApplyNumericOperation(fields, StringTable.akd(-598176690), operation, 0d, true);
			}
		}

		// Builds the net figure by adding values under two suffixes over all codes. For example,
		// 200 and 50 under the first suffix plus 10 under the second give 260.
		sum = 0d;
		for (index=0; index<4; index ++) if (codes[index] != string.Empty)
		{
			recordIndex	= FindSortedIndex(records, string.Format(keyFormat, employeeId, year, month, codeKeys[index], StringTable.akd(-598194901)));

			if (recordIndex >= 0)
			{
				sum += records[recordIndex].GetMinimum();
			}
		}
		for (index=0; index<4; index ++) if (codes[index] != string.Empty)
		{
			recordIndex	= FindSortedIndex(records, string.Format(keyFormat, employeeId, year, month, codeKeys[index], StringTable.akd(-598194895)));

			if (recordIndex >= 0)
			{
				sum += records[recordIndex].GetMinimum();
			}
		}

		// With suppressNet set, both net fields get zero and totals is left untouched; otherwise
		// the sum goes to both fields with operation and into totals with numericOperation.
		if (!suppressNet)
		{
			ApplyNumericOperation(fields, StringTable.akd(-598176686), operation, sum, true);
			ApplyNumericOperation(fields, StringTable.akd(-598176666), operation, sum, true);
			ApplyNumericOperation(totals, StringTable.akd(-598176758), numericOperation, sum, false);
		}
		else
		{
			ApplyNumericOperation(fields, StringTable.akd(-598176686), operation, 0d, true);
			ApplyNumericOperation(fields, StringTable.akd(-598176666), operation, 0d, true);
		}

		// Finds the first code whose record under this suffix is positive, runs employerQuery for
		// the employee in the transaction, copies its fields and returns, so later codes are not
		// examined. If no code qualifies, no query runs.
		for (index=0; index<4; index ++) if (codes[index] != string.Empty)
		{
			recordIndex	= FindSortedIndex(records, string.Format(keyFormat, employeeId, year, month, codeKeys[index], StringTable.akd(-598156871)));

			if (recordIndex >= 0)
			{
				if (records[recordIndex].GetMinimum() > 0d)
				{
					query = connection.AddQuery(employerQuery, new List<QueryParameter> { new QueryParameter { Name = StringTable.akd(-598176738), Value = employeeId } }, true, transaction);

					if (query.Status)
					{
						// The first value is trimmed and passed through StripSeparators; the
						// second is only trimmed.
						ApplyRowOperation(fields, StringTable.akd(-598176724), operation, StripSeparators(query.FieldGet(StringTable.akd(-598176720)).Trim()));
						ApplyRowOperation(fields, StringTable.akd(-598176562), operation, query.FieldGet(StringTable.akd(-598176558)).Trim());

						// A date whose Year is 1, the year of DateTime.MinValue, is treated as
						// unset, so nothing is written for it.
						if (employee.FieldGetDate(StringTable.akd(-598176544)).Year != 1)
						{
							ApplyRowOperation(fields, StringTable.akd(-598176514), operation, formatter.FormatDateDotted(employee.FieldGetDate(StringTable.akd(-598176544))));
						}
					}
					// The query is freed whether or not Status was true, before the early return.
					query.FreeQuery();
					return;
				}
			}
		}
	}
	/// <summary>
	/// Writes numbered detail lines for the first code that qualifies, either by having a record
	/// under the section suffix or by a matching employee field with referenceDate on or after the
	/// employee date. For that code it writes header fields keyed by line number and a marker
	/// chosen by a value from codeQueries. It then runs detailQuery and writes rows in groups of up
	/// to four, advancing the line number after each group. It then frees the query and returns, so
	/// later codes produce nothing.
	/// </summary>
	void AddDetailLines(DbTransaction transaction, List<ProfileInfo> totals, List<ProfileInfo> fields, List<MeasurementRecord> records, string year, string month, MyQuery employee, string employeeId, string operation, string numericOperation, string category, string companyName, string companyCode, DateTime referenceDate, DateTime periodEnd, string[] codes, string[] codeKeys, string keyFormat, string employerQuery, string detailQuery, MyQuery[] codeQueries)
	{
		var lineNumber	= 0;
		// fieldFormat starts as a key format taking one number and is reset for each slot, because
		// the detail rows below switch it to a two-number format.
		var fieldFormat	= StringTable.akd(-598176638);
		var query		= default(MyQuery);
		var rowNumber	= 0; 
		var index		= 0;
		var parameters	= new List<QueryParameter>();
		var recordIndex	= 0;

		var codePrefix = string.Empty;
		var codeBody = string.Empty;
		var codeSuffix = string.Empty;
		for (index=0; index<4; index ++)
		{
			fieldFormat	= StringTable.akd(-598176638);
			// The lookup runs for every slot, but its result only counts when the code is
			// non-empty.
			recordIndex	= FindSortedIndex(records, string.Format(keyFormat, employeeId, year, month, codeKeys[index], StringTable.akd(-598157200)));

			// Both branches require a non-empty code; the second lets a code without a record
			// still produce a line when the employee field equals the compared value and
			// referenceDate has reached the employee date.
			if ((codes[index] != string.Empty && recordIndex >= 0) || 
				(codes[index] != string.Empty && employee.FieldGet(StringTable.akd(-598156587)) == StringTable.akd(-598180542) && referenceDate >= employee.FieldGetDate(StringTable.akd(-598176621))))
			{
				// lineNumber starts at 0, so the first line is 1; PadNumber pads it to four digits
				// in every key.
				lineNumber++;

				ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), StringTable.akd(-598158197)), operation, formatter.FormatFixed(lineNumber, 0));
				ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), StringTable.akd(-598158201)), operation, companyName);
				ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), StringTable.akd(-598158189)), operation, companyCode);
				ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), StringTable.akd(-598158161)), operation, employee.FieldGet(StringTable.akd(-598193081)));
				ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), StringTable.akd(-598158149)), operation, string.Empty);
				SplitLeadingCode(employee.FieldGet(StringTable.akd(-598180562)).Trim(), ref codePrefix, ref codeBody, ref codeSuffix);
				ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), StringTable.akd(-598158153)), operation, codePrefix);
				ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), StringTable.akd(-598158525)), operation, codeBody);
				ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), StringTable.akd(-598158497)), operation, codeSuffix);

				// The codeQueries value picks the marker: exactly 100 and exactly 0 get fixed
				// values, and anything else gets a third value and also pulls two fields from
				// employerQuery. The tests are exact floating-point equality, so 99.999 falls into
				// the last case.
				if (codeQueries[index].FieldGetDouble(StringTable.akd(-598176607)) == 100d)
				{
					ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), StringTable.akd(-598176577)), operation, StringTable.akd(-598194948));
				}
				else if (codeQueries[index].FieldGetDouble(StringTable.akd(-598176607)) == 0d)
				{
					ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), StringTable.akd(-598176577)), operation, string.Empty);
				}
				else
				{
					ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), StringTable.akd(-598176577)), operation, StringTable.akd(-598183876));

					query = connection.AddQuery(employerQuery, new List<QueryParameter> { new QueryParameter { Name = StringTable.akd(-598176738), Value = employeeId } }, true, transaction);

					if (query.Status)
					{
						// The same two employerQuery fields as in AddTotals are written trimmed
						// here, but without StripSeparators.
						ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), StringTable.akd(-598176947)), operation, query.FieldGet(StringTable.akd(-598176720)).Trim());
						ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), StringTable.akd(-598176933)), operation, query.FieldGet(StringTable.akd(-598176558)).Trim());
						query.FieldGet(StringTable.akd(-598176720)).Trim();
						query.FieldGet(StringTable.akd(-598176558)).Trim();
					}
					// Freed even when Status was false; the variable is reused for detailQuery
					// below.
					query.FreeQuery();
				}

				// The list is cleared before reuse and holds employee, year, month and this slot's
				// code key.
				parameters.Clear();
				parameters.Add(new QueryParameter { Name = StringTable.akd(-598163177), Value = employeeId });
				parameters.Add(new QueryParameter { Name = StringTable.akd(-598176919), Value = year });
				parameters.Add(new QueryParameter { Name = StringTable.akd(-598176921), Value = month });
				parameters.Add(new QueryParameter { Name = StringTable.akd(-598176907), Value = codeKeys[index] });

				query = connection.AddQuery(detailQuery, parameters, true, transaction);

				if (query.Status)
				{
					// From here keys take both a line number and a row number, so detail rows use
					// a different key shape from the header fields above.
					fieldFormat		= StringTable.akd(-598177021);

					// The outer loop runs until the query has no more rows; the inner one takes at
					// most four rows per pass, with rowNumber going from 350 to 353, and
					// lineNumber advances after each pass. For example, six rows fill 350 to 353
					// of the current line and 350 to 351 of the next.
					while (query.Status)
					{
						rowNumber	= 350;

						while (query.Status && rowNumber <= 353)
						{
							// The key does not change inside the loop, so recordIndex is the same
							// for every row.
							recordIndex	= FindSortedIndex(records, string.Format(keyFormat, employeeId, year, month, codeKeys[index], StringTable.akd(-598157200)));
	
							// When the employee date is set (Year not 1), referenceDate must also
							// have reached it for the status-based markers; the else branch has no
							// date to compare and ignores referenceDate.
							if (employee.FieldGetDate(StringTable.akd(-598176621)).Year != 1)
							{
								if (recordIndex >= 0)
								{
									// When this row field equals the compared value, the marker is
									// fixed whatever the employee status; otherwise the status
									// decides.
									if (query.FieldGet(StringTable.akd(-598177001)) == StringTable.akd(-598201720))
									{
										ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598166877)), operation, StringTable.akd(-598183876));
									}
									else if (employee.FieldGet(StringTable.akd(-598156587)) == StringTable.akd(-598180542) && referenceDate >= employee.FieldGetDate(StringTable.akd(-598176621)))
									{
										ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598166877)), operation, StringTable.akd(-598188449));
									}
									else if (employee.FieldGet(StringTable.akd(-598156587)) != StringTable.akd(-598180542) && referenceDate >= employee.FieldGetDate(StringTable.akd(-598176621)))
									{
										ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598166877)), operation, StringTable.akd(-598194948));
									}
								}
								else
								{
									// Without a record, a marker is written only when the employee
									// status matches and referenceDate has reached the date; its
									// value then depends on whether the row field starts with 'K'.
									if (employee.FieldGet(StringTable.akd(-598156587)) == StringTable.akd(-598180542) && referenceDate >= employee.FieldGetDate(StringTable.akd(-598176621)))
									{
										if (query.FieldGet(StringTable.akd(-598177001))[0] == 'K')
										{
											if (employee.FieldGet(StringTable.akd(-598156587)) == StringTable.akd(-598180542) && referenceDate >= employee.FieldGetDate(StringTable.akd(-598176621)))
											{
												ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598166877)), operation, StringTable.akd(-598188449));
											}
											else if (employee.FieldGet(StringTable.akd(-598156587)) != StringTable.akd(-598180542) && referenceDate >= employee.FieldGetDate(StringTable.akd(-598176621)))
											{
												ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598166877)), operation, StringTable.akd(-598194948));
											}
										}
										else
										{
											ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598166877)), operation, StringTable.akd(-598183876));
										}
									}
								}
							}
							else
							{
								// With no employee date, a record picks the marker by the row
								// field and then by employee status; without a record the same
								// value as the matching-row case is always written.
								if (recordIndex >= 0)
								{
									if (query.FieldGet(StringTable.akd(-598177001)) == StringTable.akd(-598201720))
									{
										ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598166877)), operation, StringTable.akd(-598183876));
									}
									else if (employee.FieldGet(StringTable.akd(-598156587)) == StringTable.akd(-598180542))
									{
										ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598166877)), operation, StringTable.akd(-598188449));
									}
									else if (employee.FieldGet(StringTable.akd(-598156587)) != StringTable.akd(-598180542))
									{
										ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598166877)), operation, StringTable.akd(-598194948));
									}
								}
								else
								{
									ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598166877)), operation, StringTable.akd(-598183876));
								}
							}
							// Both optional text fields are written only when present; the first
							// test checks the raw value and the second checks it trimmed.
							if (query.FieldGet(StringTable.akd(-598176987)) != string.Empty)
							{
								ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598180542)), operation, query.FieldGet(StringTable.akd(-598176987)).Trim());
							}
							if (query.FieldGet(StringTable.akd(-598176973)).Trim() != string.Empty)
							{
								ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598166853)), operation, query.FieldGet(StringTable.akd(-598176973)).Trim());
							}

							// This field is written for every row, even when it is empty after
							// trimming.
							ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598187740)), operation, query.FieldGet(StringTable.akd(-598176831)).Trim());

							// The first character of the row field selects the value: K, E and F
							// each map to their own, 4 and 5 to two more, N writes nothing, and
							// any other character writes empty. The first character is read
							// directly, so the field is expected to be non-empty.
							if (query.FieldGet(StringTable.akd(-598177001))[0] == 'K')
							{
								ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598181677)), operation, StringTable.akd(-598183876));
							}
							else if (query.FieldGet(StringTable.akd(-598177001))[0] == 'E')
							{
								ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598181677)), operation, StringTable.akd(-598194948));
							}
							else if (query.FieldGet(StringTable.akd(-598177001))[0] == 'F')
							{
								ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598181677)), operation, StringTable.akd(-598188449));
							}
							else if (query.FieldGet(StringTable.akd(-598177001))[0] != 'N')
							{
								if (query.FieldGet(StringTable.akd(-598177001))[0] == '4')
								{
									ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598181677)), operation, StringTable.akd(-598189048));
								}
								else if (query.FieldGet(StringTable.akd(-598177001))[0] == '5')
								{
									ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598181677)), operation, StringTable.akd(-598188158));
								}
								else
								{
									ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598181677)), operation, string.Empty);
								}
							}

							// For rows whose field is not the compared value, a trimmed code is
							// mapped to one of four output values; any other code leaves the field
							// unwritten.
							if (query.FieldGet(StringTable.akd(-598177001)) != StringTable.akd(-598201720))
							{
								if (query.FieldGet(StringTable.akd(-598176801)).Trim() == StringTable.akd(-598189048))
								{
									ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598166861)), operation, StringTable.akd(-598176787));
								}
								else if (query.FieldGet(StringTable.akd(-598176801)).Trim() == StringTable.akd(-598188158))
								{
									ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598166861)), operation, StringTable.akd(-598176795));
								}
								else if (query.FieldGet(StringTable.akd(-598176801)).Trim() == StringTable.akd(-598176771))
								{
									ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598166861)), operation, StringTable.akd(-598176779));
								}
								else if (query.FieldGet(StringTable.akd(-598176801)).Trim() == StringTable.akd(-598183884))
								{
									ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598166861)), operation, StringTable.akd(-598176883));
								}
							}

							// Rows with that value instead write a trimmed text field and, when
							// its date is set (Year not 1), a dotted date.
							if (query.FieldGet(StringTable.akd(-598177001)) == StringTable.akd(-598201720))
							{
								ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598156223)), operation, query.FieldGet(StringTable.akd(-598176891)).Trim());

								if (query.FieldGetDate(StringTable.akd(-598176877)).Year != 1)
								{
									ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(lineNumber, 4), formatter.PadNumber(rowNumber, 4), StringTable.akd(-598167221)), operation, formatter.FormatDateDotted(query.FieldGetDate(StringTable.akd(-598176877))));
								}
							}

							// rowNumber and Skip advance together, one key per query row; both
							// loops end when Status turns false after Skip.
							rowNumber++;
							
							query.Skip();
						}
						lineNumber++;
					}
				}

				// Freed whether or not detailQuery returned rows, and the method then returns
				// without trying later codes.
				query.FreeQuery();
				return;
			}
		}
	}
	/// <summary>
	/// Writes balance fields for all codes: header fields, amounts under two suffixes plus the same
	/// amounts multiplied by rate, optional percentage fields based on divisor, and per-code values
	/// from balanceQuery and secondaryQuery. Nothing is written unless at least one of the four
	/// codes differs from a specific compared value.
	/// </summary>
	void AddBalanceLines(DbTransaction transaction, List<ProfileInfo> totals, List<ProfileInfo> fields, List<MeasurementRecord> records, string year, string month, MyQuery employee, string employeeId, string operation, string numericOperation, string category, string companyName, string companyCode, DateTime referenceDate, DateTime periodEnd, string[] codes, string[] codeKeys, string keyFormat, string balanceQuery, string secondaryQuery, MyQuery[] codeQueries, double rate, double divisor, bool skipPercentages)
	{
		var index		= 0;
		var query		= default(MyQuery);
		var recordIndex	= 0;
		var fieldFormat	= string.Empty;
		var parameters	= default(List<QueryParameter>);
		var codePrefix	= string.Empty;
		var codeBody	= string.Empty;
		var codeSuffix	= string.Empty;

		// Skips the whole block when all four codes equal the compared value; one differing slot
		// is enough to enable it.
		if (codes[0] != StringTable.akd(-598180484) || codes[1] != StringTable.akd(-598180484) || codes[2] != StringTable.akd(-598180484) || codes[3] != StringTable.akd(-598180484))
		{
			parameters = new List<QueryParameter>();

			ApplyRowOperation(fields, StringTable.akd(-598170321), operation, companyName);
			ApplyRowOperation(fields, StringTable.akd(-598170319), operation, companyCode);
			ApplyRowOperation(fields, StringTable.akd(-598176863), operation, employee.FieldGet(StringTable.akd(-598193081)));
			ApplyRowOperation(fields, StringTable.akd(-598158272), operation, string.Empty);
			SplitLeadingCode(employee.FieldGet(StringTable.akd(-598180562)).Trim(), ref codePrefix, ref codeBody, ref codeSuffix);
			ApplyRowOperation(fields, StringTable.akd(-598176845), operation, codePrefix);
			ApplyRowOperation(fields, StringTable.akd(-598177211), operation, codeBody);
			ApplyRowOperation(fields, StringTable.akd(-598177193), operation, codeSuffix);

			// For each code with a record under the first suffix, the raw amount goes to two
			// fields and the amount times rate to four others. With rate 0.2, a record of 500
			// contributes 500 and 100.
			for (index=0; index<4; index ++)
			{
				if (codes[index] != string.Empty)
				{
					recordIndex	= FindSortedIndex(records, string.Format(keyFormat, employeeId, year, month, codeKeys[index], StringTable.akd(-598194846)));

					if (recordIndex >= 0)
					{
						ApplyNumericOperation(fields, StringTable.akd(-598177159), numericOperation, records[recordIndex].GetMinimum(), false);
						ApplyNumericOperation(fields, StringTable.akd(-598177267), numericOperation, records[recordIndex].GetMinimum(), false);
						ApplyNumericOperation(fields, StringTable.akd(-598177263), numericOperation, records[recordIndex].GetMinimum() * rate, false);
						ApplyNumericOperation(fields, StringTable.akd(-598177243), numericOperation, records[recordIndex].GetMinimum() * rate, false);
						ApplyNumericOperation(fields, StringTable.akd(-598177079), numericOperation, records[recordIndex].GetMinimum() * rate, false);
						ApplyNumericOperation(fields, StringTable.akd(-598177059), numericOperation, records[recordIndex].GetMinimum() * rate, false);
					}
				}
			}

			// Same pattern under a second suffix; three keys are shared with the loop above, so
			// those fields receive amounts from both suffixes through numericOperation.
			for (index=0; index<4; index ++)
			{
				if (codes[index] != string.Empty)
				{
					recordIndex	= FindSortedIndex(records, string.Format(keyFormat, employeeId, year, month, codeKeys[index], StringTable.akd(-598194817)));

					if (recordIndex >= 0)
					{
						ApplyNumericOperation(fields, StringTable.akd(-598177055), numericOperation, records[recordIndex].GetMinimum(), false);
						ApplyNumericOperation(fields, StringTable.akd(-598177267), numericOperation, records[recordIndex].GetMinimum(), false);
						ApplyNumericOperation(fields, StringTable.akd(-598177035), numericOperation, records[recordIndex].GetMinimum() * rate, false);
						ApplyNumericOperation(fields, StringTable.akd(-598177243), numericOperation, records[recordIndex].GetMinimum() * rate, false);
						ApplyNumericOperation(fields, StringTable.akd(-598177127), numericOperation, records[recordIndex].GetMinimum() * rate, false);
						ApplyNumericOperation(fields, StringTable.akd(-598177059), numericOperation, records[recordIndex].GetMinimum() * rate, false);
					}
				}
			}

			// Runs after both loops so that ClearZeroValue sees the combined values; three of
			// these four keys are written in the loops above.
			ClearZeroValue(fields, StringTable.akd(-598177267));
			ClearZeroValue(fields, StringTable.akd(-598177107));
			ClearZeroValue(fields, StringTable.akd(-598177243));
			ClearZeroValue(fields, StringTable.akd(-598177059));

			// Percentage fields are skipped entirely when skipPercentages is set.
			if (!skipPercentages)
			{
				for (index=0; index<4; index ++)
				{
					// A code qualifies only if it is non-empty, equals neither of two excluded
					// values, and its codeQueries field parses to 0 through ParseIntOrZero.
					if (codes[index] != string.Empty && codes[index] != StringTable.akd(-598180484) && codes[index] != StringTable.akd(-598194769) && formatter.ParseIntOrZero(codeQueries[index].FieldGet(StringTable.akd(-598156952))) == 0)
					{
						recordIndex	= FindSortedIndex(records, string.Format(keyFormat, employeeId, year, month, codeKeys[index], StringTable.akd(-598177103)));

						if (recordIndex >= 0)
						{
							// The percentage is amount * 100 / divisor; for example, 30 with
							// divisor 1200 gives 2.5.
							ApplyNumericOperation(fields, StringTable.akd(-598177462), numericOperation, records[recordIndex].GetMinimum() * 100d / divisor, true);
							ApplyNumericOperation(fields, StringTable.akd(-598177442), numericOperation, records[recordIndex].GetMinimum(), true);

							// When a second codeQueries field parses to 46, the percentage also
							// goes to an extra field and the amount field is written once more.
							if (formatter.ParseIntOrZero(codeQueries[index].FieldGet(StringTable.akd(-598156704))) == 46)
							{
								ApplyNumericOperation(fields, StringTable.akd(-598177438), numericOperation, records[recordIndex].GetMinimum() * 100d / divisor, true);
								ApplyNumericOperation(fields, StringTable.akd(-598177442), numericOperation, records[recordIndex].GetMinimum(), true);
							}
						}
					}
				}
			}

			// Every non-empty code other than the excluded value runs balanceQuery; all keys use
			// line number 1, so every code writes to the same keys and numericOperation decides
			// how the values combine.
			for (index=0; index<4; index ++)
			{
				if (codes[index] != string.Empty && codes[index] != StringTable.akd(-598180484))
				{
					fieldFormat	= StringTable.akd(-598177418);
					parameters.Clear();
					parameters.Add(new QueryParameter { Name = StringTable.akd(-598177529), Value = employeeId });
					parameters.Add(new QueryParameter { Name = StringTable.akd(-598177515), Value = year });
					parameters.Add(new QueryParameter { Name = StringTable.akd(-598177501), Value = month });
					parameters.Add(new QueryParameter { Name = StringTable.akd(-598177487), Value = codeKeys[index] });
					query = connection.AddQuery(balanceQuery, parameters, true, transaction);
					if (query.Status)
					{
						// A Year of 1 is treated as an unset date, so the date field is skipped.
						if (query.FieldGetDate(StringTable.akd(-598177329)).Year != 1)
						{
							ApplyRowOperation(fields, StringTable.akd(-598177315), operation, formatter.FormatDateDotted(query.FieldGetDate(StringTable.akd(-598177329))));
						}

						ApplyNumericOperation(fields, string.Format(fieldFormat, formatter.PadNumber(1, 4), StringTable.akd(-598177311)), numericOperation, query.FieldGetDouble(StringTable.akd(-598177281)), false);
						ApplyNumericOperation(fields, string.Format(fieldFormat, formatter.PadNumber(1, 4), StringTable.akd(-598177395)), numericOperation, query.FieldGetDouble(StringTable.akd(-598177381)), false);
						ApplyNumericOperation(fields, string.Format(fieldFormat, formatter.PadNumber(1, 4), StringTable.akd(-598177367)), numericOperation, query.FieldGetDouble(StringTable.akd(-598177369)), false);
						// This balance value also goes into totals under a fixed key.
						ApplyNumericOperation(totals, StringTable.akd(-598177355), numericOperation, query.FieldGetDouble(StringTable.akd(-598177369)), false);

						// secondaryQuery reuses the same parameter list, so it sees the same
						// employee, year, month and code key, and it runs only when balanceQuery
						// succeeded.
						var	secondQuery	= connection.AddQuery(secondaryQuery, parameters, true, transaction);

						if (secondQuery.Status)
						{
							ApplyNumericOperation(fields, string.Format(fieldFormat, formatter.PadNumber(1, 4), StringTable.akd(-598177703)), numericOperation, secondQuery.FieldGetDouble(StringTable.akd(-598177381)), false);
							ApplyNumericOperation(fields, string.Format(fieldFormat, formatter.PadNumber(1, 4), StringTable.akd(-598177705)), numericOperation, secondQuery.FieldGetDouble(StringTable.akd(-598177369)), false);
						}

						// Freed whatever its Status was.
						secondQuery.FreeQuery();

						// Each text field is written only when its raw value is non-empty, through
						// ApplyRowOperation but with numericOperation, unlike the header rows,
						// which use operation.
						if (query.FieldGet(StringTable.akd(-598177691)) != string.Empty)
						{
							ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(1, 4), StringTable.akd(-598177677)), numericOperation, query.FieldGet(StringTable.akd(-598177691)).Trim());
						}
						if (query.FieldGet(StringTable.akd(-598177791)) != string.Empty)
						{
							ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(1, 4), StringTable.akd(-598177761)), numericOperation, query.FieldGet(StringTable.akd(-598177791)).Trim());
						}
						if (query.FieldGet(StringTable.akd(-598177747)) != string.Empty)
						{
							ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(1, 4), StringTable.akd(-598177733)), numericOperation, query.FieldGet(StringTable.akd(-598177747)).Trim());
						}

						if (query.FieldGet(StringTable.akd(-598177591)) != string.Empty)
						{
							ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(1, 4), StringTable.akd(-598177593)), numericOperation, query.FieldGet(StringTable.akd(-598177591)).Trim());
						}
						if (query.FieldGet(StringTable.akd(-598177579)) != string.Empty)
						{
							ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(1, 4), StringTable.akd(-598177565)), numericOperation, query.FieldGet(StringTable.akd(-598177579)).Trim());
						}
						if (query.FieldGet(StringTable.akd(-598177551)) != string.Empty)
						{
							ApplyRowOperation(fields, string.Format(fieldFormat, formatter.PadNumber(1, 4), StringTable.akd(-598177649)), numericOperation, query.FieldGet(StringTable.akd(-598177551)).Trim());
						}
					}
					// Freed for every code that ran balanceQuery, whether or not a row was found.
					query.FreeQuery();
				}
			}
		}
	}
}
