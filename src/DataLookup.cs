/*
 * Keeps a static registry of named delegates and a shared code list, and runs keyed queries
 * through a connection taken from the CommonHelpers shared store; the alias lets other files use
 * the name LookupService. ExecuteLookupValue and ExecuteUpdate share one path: read the form
 * field, trim and optionally zero-pad it, put it into the first query parameter, build the query
 * text from the table name plus one piece per parameter, and run it. They then either write the
 * normalized value back to the field or report the caption and value on the status bar. The query
 * is freed after its result is read.
 */
global using LookupService = DataLookup;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// 存储过程调用函数
/// </summary>
internal sealed class DataLookup
{
	/// <summary>
	/// Pairs a lookup key with the delegate stored under it in Handlers.
	/// </summary>
	public struct HandlerEntry
	{
		public string Key;

		public Delegate Handler;

		public HandlerEntry(string key, Delegate handler)
		{
			this.Key = key;
			this.Handler = handler;
		}
	}

	private CommonHelpers helpers = new CommonHelpers();

	/// <summary>
	/// LoadCodes fills this from the shared store; it is static, so every instance and caller sees
	/// the same list.
	/// </summary>
	public static List<Code> Codes;

	/// <summary>
	/// Static registry read by HasHandler and GetHandler; it stays null until something assigns it,
	/// and both lookups treat null as no match.
	/// </summary>
	public static List<DataLookup.HandlerEntry> Handlers;

	public void LoadCodes()
	{
		// The cast throws InvalidCastException if the shared value is not a List<Code>; a null
		// shared value leaves Codes null.
		DataLookup.Codes = (List<Code>)CommonHelpers.GetSharedValue(StringTable.Get(-598057586));
	}

	/// <summary>
	/// 检测是否存在存储功能
	/// </summary>
	public static bool HasHandler(string key)
	{
		if (DataLookup.Handlers != null)
		{
			// Keys are matched with culture-sensitive CompareTo, scanning from the start, so when
			// keys repeat the first entry decides.
			for (int i = 0; i < DataLookup.Handlers.Count; i++)
			{
				if (DataLookup.Handlers[i].Key.CompareTo(key) == 0)
				{
					return true;
				}
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// 返回存储的函数
	/// </summary>
	public static Delegate GetHandler(string key)
	{
		if (DataLookup.Handlers != null)
		{
			// Same linear scan as HasHandler; null comes back both when Handlers is null and when
			// no key matches, so callers cannot tell those cases apart.
			for (int i = 0; i < DataLookup.Handlers.Count; i++)
			{
				if (DataLookup.Handlers[i].Key.CompareTo(key) == 0)
				{
					return DataLookup.Handlers[i].Handler;
				}
			}
			return null;
		}
		return null;
	}

	/// <summary>
	/// 数据库中设定自动编号
	/// </summary>
	public bool ExecuteLookup(FormController form, string field, int digits, ValidationMode mode, string table, string keyName, string resultField, out string value)
	{
		// The single parameter starts empty; ExecuteLookupValue overwrites its value with the
		// normalized field text before the query runs.
		List<QueryParameter> list = new List<QueryParameter>();
		list.Add(new QueryParameter
		{
			Name = keyName,
			Value = string.Empty
		});
		// The form supplies the field's caption, which is used in any status-bar message.
		return this.ExecuteLookupValue(form, field, form.GetFieldCaption(field), digits, mode, table, list, resultField, out value);
	}

	/// <summary>
	/// 数据库中设定自动编号
	/// </summary>
	public bool ExecuteLookupToBox(FormController form, string field, string caption, int digits, ValidationMode mode, string table, List<QueryParameter> parameters, string resultField, TextBox box)
	{
		string text;
		bool result = this.ExecuteLookupValue(form, field, caption, digits, mode, table, parameters, resultField, out text);
		// The box is filled even when the lookup fails, and then it receives an empty string; a
		// null box is skipped and does not change the result.
		if (box != null)
		{
			box.Text = text;
		}
		return result;
	}

	/// <summary>
	/// 数据库中设定自动编号
	/// </summary>
	public bool ExecuteLookupValue(FormController form, string field, string caption, int digits, ValidationMode mode, string table, List<QueryParameter> parameters, string resultField, out string value)
	{
		bool flag = false;
		Shared.MyConnect myConnect = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
		value = string.Empty;
		LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
		// An empty parameter list returns false at once, without reading the field or touching the
		// database.
		flag = (parameters.Count > 0);
		bool result;
		if (flag)
		{
			string text = form.GetFieldValue(field);
			// With digits 5, PadLeft turns " 42 " into "00042" and PadRight turns it into "42000";
			// a trimmed value of 5 or more characters is left as it is.
			if (mode == ValidationMode.PadRight)
			{
				text = text.Trim().PadRight(digits, '0');
			}
			else if (mode == ValidationMode.PadLeft)
			{
				text = text.Trim().PadLeft(digits, '0');
			}
			else
			{
				text = text.Trim();
			}
			// Only the first parameter is overwritten; any further parameters keep the values the
			// caller set.
			parameters[0].Value = text;
			string sql = StringTable.Get(-598057571) + table + StringTable.Get(-598115099);
			foreach (QueryParameter current in parameters)
			{
				sql = sql + StringTable.Get(-598057568) + current.Name + StringTable.Get(-598057544);
			}
			// Cuts the last character of the built text; the Count > 0 check guarantees the loop
			// appended at least once before this cut.
			sql = sql.Substring(0, sql.Length - 1);
			Shared.MyQuery myQuery = myConnect.AddQuery(sql, parameters, true);
			flag = myQuery.Status;
			if (flag)
			{
				// On success the field is rewritten with the padded form of its value.
				form.SetFieldValue(field, text);
				// An empty resultField skips the read and leaves value empty.
				if (resultField != string.Empty)
				{
					value = myQuery.FieldGet(resultField);
				}
			}
			else if (form.StatusBar != null)
			{
				// The localized message plus a table suffix is formatted with the caption and the
				// normalized text as arguments.
				form.StatusBar.MessageText.Text = string.Format(strings.Localize(StringTable.Get(-598054315)) + StringTable.Get(-598057545), caption, text);
			}
			myQuery.FreeQuery();
			result = flag;
		}
		else
		{
			result = flag;
		}
		return result;
	}

	/// <summary>
	/// 数据库中设定自动编号
	/// </summary>
	public bool ExecuteUpdate(FormController form, string field, string caption, int digits, ValidationMode mode, string table, List<QueryParameter> parameters)
	{
		bool flag = false;
		Shared.MyConnect myConnect = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
		LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
		flag = (parameters.Count > 0);
		bool result;
		if (flag)
		{
			string text = form.GetFieldValue(field);
			if (mode == ValidationMode.PadRight)
			{
				text = text.Trim().PadRight(digits, '0');
			}
			else if (mode == ValidationMode.PadLeft)
			{
				text = text.Trim().PadLeft(digits, '0');
			}
			else
			{
				text = text.Trim();
			}
			parameters[0].Value = text;
			string sql = StringTable.Get(-598057571) + table + StringTable.Get(-598115099);
			foreach (QueryParameter current in parameters)
			{
				sql = sql + StringTable.Get(-598057568) + current.Name + StringTable.Get(-598057913);
			}
			// Cuts the last five characters, where ExecuteLookupValue cuts one; the piece appended
			// per parameter in this loop also differs.
			sql = sql.Substring(0, sql.Length - 5);
			Shared.MyQuery myQuery = myConnect.AddQuery(sql, parameters, true);
			// The outcome is the inverse of the query's Status: true here means Status was false,
			// and only then is the field rewritten.
			flag = !myQuery.Status;
			if (flag)
			{
				form.SetFieldValue(field, text);
			}
			else if (form.StatusBar != null)
			{
				form.StatusBar.MessageText.Text = string.Format(strings.Localize(StringTable.Get(-598097743)) + StringTable.Get(-598057545), caption, text);
			}
			myQuery.FreeQuery();
			result = flag;
		}
		else
		{
			result = flag;
		}
		return result;
	}

	/// <summary>
	/// 数据库中设定自动编号
	/// </summary>
	public bool ExecuteDelete(DbTransaction transaction, FormController form, string caption, string table, List<QueryParameter> parameters)
	{
		Shared.MyConnect myConnect = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
		LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
		bool result = parameters.Count > 0;
		bool outcome;
		if (result)
		{
			string text = StringTable.Get(-598057571) + table + StringTable.Get(-598115099);
			foreach (QueryParameter current in parameters)
			{
				text = text + StringTable.Get(-598057568) + current.Name + StringTable.Get(-598057544);
			}
			text = text.Substring(0, text.Length - 1);
			Shared.MyQuery myQuery;
			// A non-null transaction runs the query inside it; null runs it directly on the
			// connection.
			if (transaction != null)
			{
				myQuery = myConnect.AddQuery(transaction, text, parameters, true);
			}
			else
			{
				myQuery = myConnect.AddQuery(text, parameters, true);
			}
			// As in ExecuteUpdate, the result is the negated Status, and the status-bar message
			// appears only when that result is false.
			result = !myQuery.Status;
			if (!result && form.StatusBar != null)
			{
				form.StatusBar.MessageText.Text = string.Format(strings.Localize(StringTable.Get(-598057898)) + StringTable.Get(-598057859), caption);
			}
			myQuery.FreeQuery();
			outcome = result;
		}
		else
		{
			outcome = result;
		}
		return outcome;
	}

	/// <summary>
	/// 获取数据库中的序列代码
	/// </summary>
	public string FetchField(string key, out string description)
	{
		string result = string.Empty;
		// Both outputs start empty and stay empty when the query's Status is false.
		description = string.Empty;
		List<QueryParameter> list = new List<QueryParameter>();
		list.Add(new QueryParameter
		{
			Name = StringTable.Get(-598142214),
			Value = key
		});
		string cSql = StringTable.Get(-598142259);
		Shared.MyConnect myConnect = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
		Shared.MyQuery myQuery = myConnect.AddQuery(cSql, list, true);
		if (myQuery.Status)
		{
			description = myQuery.FieldGet(StringTable.Get(-598142325));
			result = myQuery.FieldGet(StringTable.Get(-598188690));
		}
		myQuery.FreeQuery();
		return result;
	}

	/// <summary>
	/// 获取数据库中的序列代码(公用)
	/// </summary>
	public bool FetchValue(string prefix, string paramName, string paramValue, string field, out string value, DbTransaction transaction)
	{
		List<QueryParameter> list = new List<QueryParameter>();
		list.Add(new QueryParameter
		{
			Name = paramName,
			Value = paramValue
		});
		// Prefix and parameter name are placed into the query text by string.Format after quote
		// escaping, while paramValue is passed only in the parameter list.
		string cSql = string.Format(StringTable.Get(-598057976), DataLookup.EscapeLiteral(prefix), DataLookup.EscapeLiteral(paramName));
		Shared.MyQuery myQuery = ((Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671))).AddQuery(cSql, list, true, transaction);
		// Status is read before FreeQuery so it can be returned after the query is released.
		bool status = myQuery.Status;
		if (myQuery.Status)
		{
			value = myQuery.FieldGet(field);
		}
		else
		{
			value = string.Empty;
		}
		myQuery.FreeQuery();
		return status;
	}

	private static string EscapeLiteral(string text)
	{
		// Doubles every single quote, so it's becomes it''s; null passes through as null, which
		// string.Format renders as an empty string.
		return text == null ? null : text.Replace("'", "''");
	}
}
