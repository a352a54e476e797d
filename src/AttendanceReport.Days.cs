/*
 * Reads and writes the daily attendance figures of a consolidated timesheet through the shared
 * connection, inside a transaction supplied by the caller. SaveDailyAmounts sums each person's day
 * amounts from a source query and writes one summary row per person, inserting it or updating it.
 * LoadTotals reads a rate and hours for a code. DeductWeekendDays and CountMarkedDays read the
 * timesheet's per-day columns by zero-based index, so day 1 is column 0. IsPaidDay decides whether
 * an absence reason counts as paid. Queries opened here are freed before each method returns
 * normally.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using Shared;

internal sealed partial class AttendanceReport
{
	//------
	//Выгрузка консолидированного табеля
	//------
	private void SaveDailyAmounts(DbTransaction transaction, string periodId, string fromDate, string toDate, string sourceId)
	{
		Shared.MyQuery insertQuery;
		Shared.MyQuery sourceQuery;

		string personId;
		string insertQueryName;
		string whereClause;
		string selectQueryName;

		List<QueryParameter> parameters;

		double total;

		insertQueryName = StringTable.akd(-598118455);
		whereClause = StringTable.akd(-598118407);
		selectQueryName = StringTable.akd(-598118495);

		List<QueryParameter> selectParameters = new List<QueryParameter>();

		QueryParameter periodParameter = new QueryParameter();
		periodParameter.Name = StringTable.akd(-598118541);
		periodParameter.Value = periodId;
		selectParameters.Add(periodParameter);

		QueryParameter fromParameter = new QueryParameter();
		fromParameter.Name = StringTable.akd(-598118655);
		fromParameter.Value = fromDate;
		selectParameters.Add(fromParameter);

		QueryParameter toParameter = new QueryParameter();
		toParameter.Name = StringTable.akd(-598118625);
		toParameter.Value = toDate;
		selectParameters.Add(toParameter);

		QueryParameter sourceParameter = new QueryParameter();
		sourceParameter.Name = StringTable.akd(-598118611);
		sourceParameter.Value = sourceId;
		selectParameters.Add(sourceParameter);

		parameters = selectParameters;
		// The source rows are read as a forward cursor: Status stays true while a current row
		// exists, and Skip advances it.
		sourceQuery = connection.AddQuery(transaction, selectQueryName, parameters, true);

		if (sourceQuery.Status == true)
		{
			// Цикл по табельным номерам
			while (sourceQuery.Status == true)
			{
				personId = sourceQuery.FieldGet(StringTable.akd(-598118597));
				total = 0.0f;

				// Сложить все дни
				while (sourceQuery.Status == true && personId == sourceQuery.FieldGet(StringTable.akd(-598118597)))
				{
					// Example: day amounts 8, 8 and 0 give a total of 16, and one summary row is
					// written. A person whose amounts are all zero gets no row at all.
					total = total + sourceQuery.FieldGetDouble(StringTable.akd(-598118880));
					sourceQuery.Skip();
				}

				// Если сумма больше 0
				if (total > 0.0f)
				{
					// This query is used only as a field buffer for the Insert or Update below.
					// ClearFieldsInfo empties it so that fields from a previous person cannot
					// carry over.
					insertQuery = connection.AddQuery(transaction, insertQueryName, new List<QueryParameter>(), true);
					insertQuery.ClearFieldsInfo();

					// This is the same list object that was passed to the source query. It is
					// reused here as the key (period, person, source) for both the existence
					// lookup and the update's where clause.
					parameters.Clear();

					QueryParameter keyPeriodParameter = new QueryParameter();
					keyPeriodParameter.Name = StringTable.akd(-598199479);
					keyPeriodParameter.Value = periodId;
					parameters.Add(keyPeriodParameter);

					QueryParameter keyPersonParameter = new QueryParameter();
					keyPersonParameter.Name = StringTable.akd(-598118850);
					keyPersonParameter.Value = personId;
					parameters.Add(keyPersonParameter);

					QueryParameter keySourceParameter = new QueryParameter();
					keySourceParameter.Name = StringTable.akd(-598118708);
					keySourceParameter.Value = sourceId;
					parameters.Add(keySourceParameter);

					Shared.MyQuery existingQuery = connection.AddQuery(transaction, StringTable.akd(-598118694) + whereClause, parameters, true);

					// Запись в таблицу есть
					if (existingQuery.Status == true)
					{
						insertQuery.FieldPut(StringTable.akd(-598118662), total, 0, false);
						insertQuery.FieldPut(StringTable.akd(-598199347), StringTable.akd(-598201720));
						insertQuery.Update(StringTable.akd(-598118776), whereClause, parameters, transaction);
					}
					// Запись в таблице нет
					else
					{
						insertQuery.FieldPut(StringTable.akd(-598199479), periodId);
						insertQuery.FieldPut(StringTable.akd(-598118850), personId);
						insertQuery.FieldPut(StringTable.akd(-598118779), StringTable.akd(-598187976));
						insertQuery.FieldPut(StringTable.akd(-598199489), StringTable.akd(-598183900));
						insertQuery.FieldPut(StringTable.akd(-598118708), sourceId);
						insertQuery.FieldPut(StringTable.akd(-598118765), StringTable.akd(-598118751));
						insertQuery.FieldPut(StringTable.akd(-598118662), total, 0, false);
						insertQuery.FieldPut(StringTable.akd(-598199347), StringTable.akd(-598201720));
						insertQuery.Insert(StringTable.akd(-598118776), transaction);
					}
					existingQuery.FreeQuery();
					insertQuery.FreeQuery();
				}
			}
		}
		// Freed even when the source query returned no rows.
		connection.FreeQuery(sourceQuery);
	}


	/// <summary>
	/// Takes only the first row returned for the code and the from/to range. When nothing is found,
	/// rate and hours are set to zero, an entry is written to the log inside the transaction, and a
	/// warning dialog naming the code and name is shown.
	/// </summary>
	private void LoadTotals(DbTransaction transaction, string code, string name, string fromValue, string toValue, ref double rate, ref double hours)
	{
		Shared.MyQuery query;

		string queryName = StringTable.akd(-598118734);

		List<QueryParameter> parameters = new List<QueryParameter>();

		QueryParameter fromParameter = new QueryParameter();
		fromParameter.Name = StringTable.akd(-598119163);
		fromParameter.Value = fromValue;
		parameters.Add(fromParameter);

		QueryParameter toParameter = new QueryParameter();
		toParameter.Name = StringTable.akd(-598119149);
		toParameter.Value = toValue;
		parameters.Add(toParameter);

		QueryParameter codeParameter = new QueryParameter();
		codeParameter.Name = StringTable.akd(-598119135);
		codeParameter.Value = code;
		parameters.Add(codeParameter);

		query = connection.AddQuery(transaction, queryName, parameters, true);

		// Ставка
		if (query.Status == true)
		{
			rate = query.FieldGetDouble(StringTable.akd(-598119105));
			hours = query.FieldGetDouble(StringTable.akd(-598118963));
		}
		else
		{
			rate = 0.0f;
			hours = 0.0f;
			Resolver.InsertLogEntry(string.Format(Config.Localize(StringTable.akd(-598118949)), code, name), transaction);
			DialogService.ShowMessage(OwnerWindow, Config.Localize(StringTable.akd(-598180830)), string.Format(Config.Localize(StringTable.akd(-598118949)), code, name), MessageIcon.Warning);
		}

		query.FreeQuery();
	}

	/// <summary>
	/// Lowers the day count by one for each returned date whose timesheet column has the marked
	/// value and whose other field compares less than or equal to a fixed string. The comparison
	/// uses culture-sensitive CompareTo. Example: days 20 with two matching rows returns 18. With
	/// no rows, days is returned unchanged, and nothing keeps the result from going below zero.
	/// </summary>
	private long DeductWeekendDays(DbTransaction transaction, Shared.MyQuery timesheet, string queryName, string personId, int periodStart, int periodEnd, string status, long days)
	{
		List<QueryParameter> parameters = new List<QueryParameter>();

		QueryParameter personParameter = new QueryParameter();
		personParameter.Name = StringTable.akd(-598195073);
		personParameter.Value = personId;
		parameters.Add(personParameter);

		QueryParameter startParameter = new QueryParameter();
		startParameter.Name = StringTable.akd(-598195187);
		startParameter.Value = periodStart.ToString();
		parameters.Add(startParameter);

		QueryParameter endParameter = new QueryParameter();
		endParameter.Name = StringTable.akd(-598195187);
		endParameter.Value = periodEnd.ToString();
		parameters.Add(endParameter);

		QueryParameter statusParameter = new QueryParameter();
		statusParameter.Name = StringTable.akd(-598191675);
		statusParameter.Value = status;
		parameters.Add(statusParameter);

		Shared.MyQuery query = connection.AddQuery(queryName, parameters, true, transaction);

		if (query.Status == true)
		{
			while (query.Status == true)
			{
				if (timesheet.FieldGet(query.FieldGetDate(StringTable.akd(-598195187)).Day - 1) == StringTable.akd(-598200993) && query.FieldGet(StringTable.akd(-598147517)).CompareTo(StringTable.akd(-598201302)) <= 0)
				{
					days = days - 1;
				}

				query.Skip();
			}
		}
		query.FreeQuery();

		return days;
	}


	// Вычислить количество дней отработанных
	private int CountMarkedDays(Shared.MyQuery timesheet, Shared.MyQuery employee, Shared.MyQuery schedule, string departmentKind)
	{
		// Калькуляция дней в табеле
		int count = 0;
		int day;
		int firstDay;
		int lastDay;

		DateTime hireDate;
		DateTime dismissalDate;

		// Year and month come from the timesheet row. A zero from ParseIntOrZero makes the
		// DateTime constructor throw.
		DateTime monthStart = new DateTime(Dates.ParseIntOrZero(timesheet.FieldGet(StringTable.akd(-598191386))), Dates.ParseIntOrZero(timesheet.FieldGet(StringTable.akd(-598191372))), 1);
		DateTime monthEnd = new DateTime(Dates.ParseIntOrZero(timesheet.FieldGet(StringTable.akd(-598191386))), Dates.ParseIntOrZero(timesheet.FieldGet(StringTable.akd(-598191372))), DateTime.DaysInMonth(monthStart.Year, monthStart.Month));

		hireDate = employee.FieldGetDate(StringTable.akd(-598192418));
		dismissalDate = employee.FieldGetDate(StringTable.akd(-598192877));

		// Если месяц приема равен отчетному
		if (hireDate.Year == monthStart.Year && hireDate.Month == monthStart.Month)
		{
			firstDay = hireDate.Day;
		}
		else
		{
			firstDay = 1;
		}

		// Если месяц увольнения равен отчетному
		if (dismissalDate.Year == monthEnd.Year && dismissalDate.Month == monthEnd.Month)
		{
			lastDay = dismissalDate.Day;
		}
		else
		{
			lastDay = monthEnd.Day;
		}

		// На протяжении месяца
		for (day = firstDay; day <= lastDay; day++)
		{
			// Only days carrying one of two marks are candidates.
			if (timesheet.FieldGet(day - 1) == StringTable.akd(-598200993) || timesheet.FieldGet(day - 1) == StringTable.akd(-598156223))
			{
				// When the department kind matches, the schedule kind is read from the employee
				// row; otherwise it is read from the schedule row. In both branches, three of the
				// five recognised kinds count only days with the first mark, two kinds count days
				// with either mark, and any other kind counts nothing.
				if (departmentKind == StringTable.akd(-598183900))
				{
					if (employee.FieldGet(StringTable.akd(-598200428)) == StringTable.akd(-598180521))
					{
						if (timesheet.FieldGet(day - 1) == StringTable.akd(-598200993))
						{
							count++;
						}
					}
					else if (employee.FieldGet(StringTable.akd(-598200428)) == StringTable.akd(-598201556))
					{
						count++;
					}
					else if (employee.FieldGet(StringTable.akd(-598200428)) == StringTable.akd(-598200414))
					{
						count++;
					}
					else if (employee.FieldGet(StringTable.akd(-598200428)) == StringTable.akd(-598201774))
					{
						if (timesheet.FieldGet(day - 1) == StringTable.akd(-598200993))
						{
							count++;
						}
					}
					else if (employee.FieldGet(StringTable.akd(-598200428)) == StringTable.akd(-598201737) && timesheet.FieldGet(day - 1) == StringTable.akd(-598200993))
					{
						count++;
					}
				}
				else if (schedule.FieldGet(StringTable.akd(-598118932)) == StringTable.akd(-598180521))
				{
					if (timesheet.FieldGet(day - 1) == StringTable.akd(-598200993))
					{
						count++;
					}
				}
				else if (schedule.FieldGet(StringTable.akd(-598118932)) == StringTable.akd(-598201556))
				{
					count++;
				}
				else if (schedule.FieldGet(StringTable.akd(-598118932)) == StringTable.akd(-598200414))
				{
					count++;
				}
				else if (schedule.FieldGet(StringTable.akd(-598118932)) == StringTable.akd(-598201774))
				{
					if (timesheet.FieldGet(day - 1) == StringTable.akd(-598200993))
					{
						count++;
					}
				}
				else if (schedule.FieldGet(StringTable.akd(-598118932)) == StringTable.akd(-598201737) && timesheet.FieldGet(day - 1) == StringTable.akd(-598200993))
				{
					count++;
				}
			}
		}

		return count;
	}

	/// <summary>
	/// Returns false whenever checkReason is false. Otherwise it returns true if the reason is one
	/// of nine fixed values. It also returns true if dayMark sorts at or after a fixed value under
	/// culture-sensitive string.Compare and either of two employee fields holds a fixed value.
	/// </summary>
	private bool IsPaidDay(bool checkReason, Shared.MyQuery employee, Shared.MyQuery schedule, string dayMark, string departmentKind)
	{
		bool result;

		if (checkReason == true)
		{
			string reason;

			// The department-kind test is the same one CountMarkedDays uses to pick the employee
			// row over the schedule row.
			if (departmentKind == StringTable.akd(-598183900))
			{
				reason = employee.FieldGet(StringTable.akd(-598118918));
			}
			else
			{
				reason = schedule.FieldGet(StringTable.akd(-598119032));
			}

			// Причины для оплачиваемого отсутствия на работе
			if (reason == StringTable.akd(-598172372) || reason == StringTable.akd(-598178032) || reason == StringTable.akd(-598201302) ||
				reason == StringTable.akd(-598178788) || reason == StringTable.akd(-598178793) || reason == StringTable.akd(-598178770) ||
				reason == StringTable.akd(-598178811) || reason == StringTable.akd(-598178759) || reason == StringTable.akd(-598119034) ||
				(string.Compare(dayMark, StringTable.akd(-598200414)) >= 0 && (employee.FieldGet(StringTable.akd(-598119023)) == StringTable.akd(-598180542) || employee.FieldGet(StringTable.akd(-598179535)) == StringTable.akd(-598180542))))
			{
				result = true;
			}
			else
			{
				result = false;
			}
		}
		else
		{
			result = false;
		}

		return result;
	}
}
