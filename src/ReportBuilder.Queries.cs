/*
 * Reads and writes rows through parameterized statements whose SQL text and parameter names all
 * come from StringTable.Get, so no statement text appears in this code. The methods get their
 * connection in one of three ways: the shared connection from CommonHelpers.GetSharedValue, the
 * class's own connection field, or a connection the caller passes in. Lookup methods run a query,
 * read one field when query.Status is true, release the query and return a fallback otherwise.
 * Builder methods return the open query to the caller. SaveEntry, ExecuteUpdate, RemoveItem and
 * the Execute* methods change data, inside a transaction they start or one passed in.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Функции взаимодействия с базой данных.
/// </summary>
public sealed partial class ReportBuilder
{
   /// <summary>
   /// Upserts the row keyed by field and returns the trimmed value that the field2 column held
   /// before the call, or string.Empty when no row existed and one was inserted. The lookup uses
   /// the same query text, key parameter and read field as FindValue.
   /// </summary>
   public string SaveEntry(string field, string field1, string field2, string field3)
   {
      string result;
      string update;
      Shared.MyQuery query;
      DbTransaction transaction;

      Shared.MyConnect connect;
      // The shared connection is fetched by the same key that LookupValue and ExecuteUpdate use,
      // so all three work on one connection object.
      connect = (Shared.MyConnect) CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
      List<QueryParameter> extList = new List<QueryParameter>();

      string zapros = string.Format(StringTable.Get(-598145559));
      update = StringTable.Get(-598145951);

      // The key parameter goes in first for the lookup. It is added again at the end of the
      // update's parameter list, because the list is cleared in between.
      extList.Add(new QueryParameter { Name = StringTable.Get(-598145658), Value = field });

      // Status is true when the lookup found a row. That outcome alone chooses between updating
      // the row and inserting a new one.
      query = connect.AddQuery(zapros, extList, true);
      if (query.Status)
      {
         // The parameter list is emptied so it can be reused for the update. Only the columns
         // whose arguments are non-null are added back.
         extList.Clear();
         // The value is read under the same name that field2 is later bound to, so the method
         // returns the column's old content before any update.
         result = query.FieldGet(StringTable.Get(-598145641)).Trim();

         if (field1 != null)
         {
            extList.Add(new QueryParameter { Name = StringTable.Get(-598146039), Value = field1 });
            // Each non-null argument adds its own fragment to the update text, so a null argument
            // leaves that column unchanged rather than setting it to null.
            update += StringTable.Get(-598146042);
         }

         if (field2 != null)
         {
            extList.Add(new QueryParameter
               { Name = StringTable.Get(-598145641), Value = field2.Length > 100 ? field2.Substring(0, 100) : field2 });
            update += StringTable.Get(-598146004);
         }

         if (field3 != null)
         {
            extList.Add(new QueryParameter
               { Name = StringTable.Get(-598145998), Value = field3.Length > 50 ? field3.Substring(0, 50) : field3 });
            update += StringTable.Get(-598145853);
         }

         // When all three values are null, no statement runs and no transaction is started. The
         // row stays as it is, and the old value is still returned.
         if (field1 != null || field2 != null || field3 != null)
         {
            // Drops the last character of the fragment text built so far, then appends the closing
            // fragment. This runs only when at least one fragment was added, so the string is
            // never empty here.
            update = update.Substring(0, update.Length - 1);
            update += StringTable.Get(-598145815);

            // The key parameter is appended after the optional ones, so it is always last,
            // whichever subset of values was set.
            extList.Add(new QueryParameter { Name = StringTable.Get(-598145658), Value = field });

            transaction = connect.BeginTransaction();

            // The update runs through the query object left over from the lookup. Its Status after
            // the call decides whether the transaction is committed or rolled back.
            query.Execute(update, extList, transaction);
            if (query.Status)
               connect.Commit(transaction);
            else
               connect.Rollback(transaction);
         }
      }
      else
      {
         // No row was found, so a new row is inserted in its own transaction.
         transaction = connect.BeginTransaction();

         // Field info is cleared before the four FieldPut calls, so the insert is built from a
         // fresh field set on the reused query.
         query.ClearFieldsInfo();
         // All four values are put here, including any that are null. This differs from the update
         // path, which skips null arguments.
         query.FieldPut(StringTable.Get(-598145658), field);
         query.FieldPut(StringTable.Get(-598146039), field1);
         query.FieldPut(StringTable.Get(-598145641), field2);
         query.FieldPut(StringTable.Get(-598145998), field3);

         query.Insert(StringTable.Get(-598145803), transaction);
         connect.Commit(transaction);

         // An empty result tells the caller that no earlier value existed.
         result = string.Empty;
      }

      // The query is released on both paths before the method returns.
      query.FreeQuery();
      return result;
   }

   /// <summary>
   /// Runs the same lookup as SaveEntry on the caller's connection, without writing anything. It
   /// returns the trimmed field value, or string.Empty when no row matches.
   /// </summary>
   public string FindValue(Shared.MyConnect connect, string field)
   {
      Shared.MyQuery query;

      List<QueryParameter> extList = new List<QueryParameter>();

      string zapros = string.Format(StringTable.Get(-598145559));

      extList.Add(new QueryParameter { Name = StringTable.Get(-598145658), Value = field });

      query = connect.AddQuery(zapros, extList, true);

      string result;

      if (query.Status)
      {
         extList.Clear();
         result = query.FieldGet(StringTable.Get(-598145641)).Trim();
      }
      else
         result = string.Empty;

      query.FreeQuery();

      return result;
   }



   /// <summary>
   /// Reads one value by name. It returns the value untrimmed, or string.Empty when no row matches.
   /// ExecuteUpdate binds the same two parameter names, so it writes the value this method reads.
   /// </summary>
   public string LookupValue(string name, DbTransaction transaction)
   {
      Shared.MyConnect connect = (Shared.MyConnect) CommonHelpers.GetSharedValue(StringTable.Get(-598187671));

      Shared.MyQuery query;
      List<QueryParameter> extList = new List<QueryParameter>();

      string zapros = string.Format(StringTable.Get(-598145919));

      extList.Add(new QueryParameter { Name = StringTable.Get(-598145860), Value = name });

      // A null transaction selects the AddQuery overload without one. Otherwise the transaction is
      // passed as the first argument, so the read sees that transaction's uncommitted changes.
      if (transaction == null)
         query = connect.AddQuery(zapros, extList, true);
      else
         query = connect.AddQuery(transaction, zapros, extList, true);

      string result;

      if (query.Status)
         result = query.FieldGet(StringTable.Get(-598146230));
      else
         result = string.Empty;

      query.FreeQuery();

      return result;
   }

   /// <summary>
   /// Writes value into the row identified by name, inside the caller's transaction. It returns
   /// true when Execute returns zero or more. The transaction is neither committed nor rolled back
   /// here.
   /// </summary>
   public bool ExecuteUpdate(DbTransaction transaction, string name, string value)
   {
      Shared.MyConnect connect = (Shared.MyConnect) CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
      List<QueryParameter> extList = new List<QueryParameter>();

      string zapros = string.Format(StringTable.Get(-598146216));

      extList.Add(new QueryParameter { Name = StringTable.Get(-598146230), Value = value });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598145860), Value = name });

      // A result of zero counts as success, so an update that matched no row still returns true.
      return connect.Execute(zapros, extList, transaction) >= 0;
   }

   /// <summary>
   /// Reads one field by a pair of keys. It returns query.Status and sets value to the field, or
   /// leaves it as string.Empty when no row matches.
   /// </summary>
   public bool TryFindField(Shared.MyConnect connect, string key1, string key2, out string value)
   {
      // The out value is set before the query runs, so callers get string.Empty on failure.
      value = string.Empty;

      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598146304), Value = key1 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598146287), Value = key2 });
      Shared.MyQuery query = connect.AddQuery(StringTable.Get(-598146258), extList, true);

      bool result = query.Status;

      if (result)
         value = query.FieldGet(StringTable.Get(-598146078));

      // The query is released through the connection here, while most other methods call FreeQuery
      // on the query itself.
      connect.FreeQuery(query);

      return result;
   }

   /// <summary>
   /// Reads the same field name as TryFindField, but with different query text and parameter names.
   /// When no row matches, it returns a fixed fallback string from StringTable instead of
   /// string.Empty.
   /// </summary>
   public string FindField(Shared.MyConnect connect, string key1, string key2)
   {
      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598146287), Value = key1 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598146061), Value = key2 });

      string result;
      Shared.MyQuery query = connect.AddQuery(StringTable.Get(-598146176), extList, true);

      if (query.Status)
         result = query.FieldGet(StringTable.Get(-598146078));
      else
         result = StringTable.Get(-598146494);

      query.FreeQuery();

      return result;
   }

   /// <summary>
   /// Runs a statement for code with a value, using the class connection inside the caller's
   /// transaction. It returns true when Execute returns zero or more.
   /// </summary>
   public bool RemoveItem(DbTransaction transaction, string code, string value)
   {
      // An empty value is replaced with a default string from StringTable before it is formatted.
      // A null value is not equal to string.Empty and is passed on unchanged.
      if (value == string.Empty)
         value = StringTable.Get(-598183900);

      string zapros = StringTable.Get(-598146466);

      List<QueryParameter> extList = new List<QueryParameter>();
      // The value goes through formatter.LocalizeDecimalSeparator, so what is bound is the
      // reformatted text, not the raw argument.
      extList.Add(new QueryParameter { Name = StringTable.Get(-598192743), Value = formatter.LocalizeDecimalSeparator(value) });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598192960), Value = code });

      return connection.Execute(zapros, extList, transaction) >= 0;
   }

   /// <summary>
   /// Binds two values to one query on the class connection, with the transaction as the last
   /// AddQuery argument. The open query is returned unreleased, so the caller reads it and then
   /// calls FreeQuery.
   /// </summary>
   public Shared.MyQuery BuildQueryA(string value1, string value2, DbTransaction transaction)
   {
      Shared.MyConnect connect = connection;
      string zapros = StringTable.Get(-598191022);

      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598191386), Value = value1 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598191372), Value = value2 });

      return connect.AddQuery(zapros, extList, true, transaction);
   }

   /// <summary>
   /// Uses the same two parameter names as BuildQueryA but different query text. The returned query
   /// is likewise left open for the caller.
   /// </summary>
   public Shared.MyQuery BuildQueryB(string value1, string value2, DbTransaction transaction)
   {
      Shared.MyConnect connect = connection;
      string zapros = StringTable.Get(-598122109);

      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598191386), Value = value1 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598191372), Value = value2 });

      return connect.AddQuery(zapros, extList, true, transaction);
   }

   /// <summary>
   /// Chooses between two query texts. When value3 is non-empty, all four values are bound.
   /// Otherwise a shorter query binds only value1, value2 and value4.
   /// </summary>
   public Shared.MyQuery BuildRangeQuery(string value1, string value2, string value3, string value4, DbTransaction transaction)
   {
      // A null value3 is not equal to string.Empty, so null takes this four-parameter branch and
      // is bound as null.
      if (value3 != string.Empty)
      {
         Shared.MyConnect connect = connection;
         string zapros = StringTable.Get(-598146554);

         List<QueryParameter> extList = new List<QueryParameter>();
         extList.Add(new QueryParameter { Name = StringTable.Get(-598196090), Value = value1 });
         extList.Add(new QueryParameter { Name = StringTable.Get(-598196076), Value = value2 });
         extList.Add(new QueryParameter { Name = StringTable.Get(-598196062), Value = value3 });
         extList.Add(new QueryParameter { Name = StringTable.Get(-598188044), Value = value4 });

         return connect.AddQuery(zapros, extList, true, transaction);
      }

      // When value3 is empty it is left out of the list entirely, so value4 is bound third under
      // its own name.
      Shared.MyConnect connectShort = connection;
      string zaprosShort = StringTable.Get(-598146309);

      List<QueryParameter> extListShort = new List<QueryParameter>();
      extListShort.Add(new QueryParameter { Name = StringTable.Get(-598196090), Value = value1 });
      extListShort.Add(new QueryParameter { Name = StringTable.Get(-598196076), Value = value2 });
      extListShort.Add(new QueryParameter { Name = StringTable.Get(-598188044), Value = value4 });

      return connectShort.AddQuery(zaprosShort, extListShort, true, transaction);
   }

   /// <summary>
   /// Builds a two-parameter query on the class connection without a transaction. The caller owns
   /// the returned query.
   /// </summary>
   public Shared.MyQuery BuildPairQuery(string value1, string value2)
   {
      Shared.MyConnect connect = connection;
      string zapros = StringTable.Get(-598169269);

      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598166094), Value = value1 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598166464), Value = value2 });

      return connect.AddQuery(zapros, extList, true);
   }

   /// <summary>
   /// Binds four values under their own names to one query, without a transaction. The query is
   /// returned open.
   /// </summary>
   public Shared.MyQuery BuildFourFieldQuery(string value1, string value2, string value3, string value4)
   {
      Shared.MyConnect connect = connection;
      string zapros = StringTable.Get(-598168971);

      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598177529), Value = value1 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598177515), Value = value2 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598177501), Value = value3 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598177487), Value = value4 });

      return connect.AddQuery(zapros, extList, true);
   }

   /// <summary>
   /// Has the same shape as BuildFourFieldQuery, but with different query text and parameter names.
   /// </summary>
   public Shared.MyQuery BuildFourFieldQueryAlt(string value1, string value2, string value3, string value4)
   {
      Shared.MyConnect connect = connection;
      string zapros = StringTable.Get(-598198274);

      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598198701), Value = value1 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598198687), Value = value2 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598157150), Value = value3 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598198657), Value = value4 });

      return connect.AddQuery(zapros, extList, true);
   }

   /// <summary>
   /// Binds four values to a different query text. The caller must read the returned query and
   /// release it.
   /// </summary>
   public Shared.MyQuery BuildFourFieldSearch(string value1, string value2, string value3, string value4)
   {
      Shared.MyConnect connect = connection;
      string zapros = StringTable.Get(-598146742);

      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598192244), Value = value1 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598192216), Value = value2 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598193138), Value = value3 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598192218), Value = value4 });

      return connect.AddQuery(zapros, extList, true);
   }

   /// <summary>
   /// Binds five values with no transaction. Several of these parameter names also appear in
   /// GetDoubleValue.
   /// </summary>
   public Shared.MyQuery BuildFiveFieldQuery(string value1, string value2, string value3, string value4, string value5)
   {
      Shared.MyConnect connect = connection;
      string zapros = StringTable.Get(-598146769);

      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598192230), Value = value1 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598179845), Value = value2 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598179959), Value = value3 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598183914), Value = value4 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598180127), Value = value5 });

      return connect.AddQuery(zapros, extList, true);
   }

   /// <summary>
   /// Binds caller values under parameter names that ExecuteFourFieldUpdate and
   /// BuildFourFieldFilter also use, and runs the query inside the given transaction.
   /// </summary>
   public Shared.MyQuery BuildSevenFieldQuery(string value1, string value2, string value3, string value4, string value5, string value6, DbTransaction transaction)
   {
      string zapros = StringTable.Get(-598146638);

      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598192902), Value = value1 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598193341), Value = value2 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598193327), Value = value3 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598192916), Value = value4 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598193297), Value = value5 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598193283), Value = value6 });

      return connection.AddQuery(zapros, extList, true, transaction);
   }

   /// <summary>
   /// Executes a statement on the class connection inside the caller's transaction. Its first four
   /// parameter names match BuildFourFieldFilter. It returns true when Execute returns zero or
   /// more.
   /// </summary>
   public bool ExecuteFourFieldUpdate(string value1, string value2, string value3, string value4, DbTransaction transaction)
   {
      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598192902), Value = value1 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598193341), Value = value2 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598193327), Value = value3 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598192916), Value = value4 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598192916), Value = value4 });

      return connection.Execute(StringTable.Get(-598146869), extList, transaction) >= 0;
   }

   /// <summary>
   /// Executes another statement within the caller's transaction. Its first four parameter names
   /// match BuildSixFieldQueryWithOptions. Success is again a non-negative Execute result.
   /// </summary>
   public bool ExecuteFourFieldDelete(string value1, string value2, string value3, string value4, DbTransaction transaction)
   {
      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598200595), Value = value1 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598200581), Value = value2 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598200695), Value = value3 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598200697), Value = value4 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598192916), Value = value4 });

      return connection.Execute(StringTable.Get(-598146902), extList, transaction) >= 0;
   }

   /// <summary>
   /// Binds the same four names as ExecuteFourFieldUpdate to a query without a transaction, so it
   /// can read the rows that statement addresses.
   /// </summary>
   public Shared.MyQuery BuildFourFieldFilter(string value1, string value2, string value3, string value4)
   {
      Shared.MyConnect connect = connection;
      string zapros = StringTable.Get(-598139123);

      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598192902), Value = value1 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598193341), Value = value2 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598193327), Value = value3 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598192916), Value = value4 });

      return connect.AddQuery(zapros, extList, true);
   }

   /// <summary>
   /// Binds six values to one query, without a transaction. The caller releases the returned query.
   /// </summary>
   public Shared.MyQuery BuildSixFieldQuery(string value1, string value2, string value3, string value4, string value5, string value6)
   {
      Shared.MyConnect connect = connection;
      string zapros = StringTable.Get(-598138898);

      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598200387), Value = value1 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598200757), Value = value2 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598200743), Value = value3 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598139289), Value = value4 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598200745), Value = value5 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598139275), Value = value6 });

      return connect.AddQuery(zapros, extList, true);
   }

   /// <summary>
   /// Binds five values and runs the query inside the given transaction, with the transaction as
   /// the last AddQuery argument.
   /// </summary>
   public Shared.MyQuery BuildSixFieldQueryWithOptions(string value1, string value2, string value3, string value4, string value5, DbTransaction transaction)
   {
      Shared.MyConnect connect = connection;
      string zapros = StringTable.Get(-598139389);

      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598200595), Value = value1 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598200581), Value = value2 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598200695), Value = value3 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598200697), Value = value4 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598147642), Value = value5 });

      return connect.AddQuery(zapros, extList, true, transaction);
   }

   /// <summary>
   /// Binds four values to one query within the given transaction. The returned query is still
   /// open.
   /// </summary>
   public Shared.MyQuery BuildFourFieldRange(string value1, string value2, string value3, string value4, DbTransaction transaction)
   {
      Shared.MyConnect connect = connection;
      string zapros = StringTable.Get(-598139146);

      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598116024), Value = value1 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598116026), Value = value2 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598116012), Value = value3 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598139541), Value = value4 });

      return connect.AddQuery(zapros, extList, true, transaction);
   }

   /// <summary>
   /// Both branches use the same query text and parameters. The only difference is which AddQuery
   /// overload is called, depending on whether a transaction was passed.
   /// </summary>
   public Shared.MyQuery BuildPairQueryOptional(string value1, string value2, DbTransaction transaction)
   {
      // With no transaction, the overload without a transaction argument is used.
      if (transaction == null)
      {
         Shared.MyConnect connect = connection;
         string zapros = StringTable.Get(-598118123);

         List<QueryParameter> extList = new List<QueryParameter>();
         extList.Add(new QueryParameter { Name = StringTable.Get(-598114746), Value = value1 });
         extList.Add(new QueryParameter { Name = StringTable.Get(-598114732), Value = value2 });

         return connect.AddQuery(zapros, extList, true);
      }

      Shared.MyConnect connectTran = connection;
      string zaprosTran = StringTable.Get(-598118123);

      List<QueryParameter> extListTran = new List<QueryParameter>();
      extListTran.Add(new QueryParameter { Name = StringTable.Get(-598114746), Value = value1 });
      extListTran.Add(new QueryParameter { Name = StringTable.Get(-598114732), Value = value2 });

      // Here the transaction goes first in the argument list, the same overload that LookupValue
      // uses.
      return connectTran.AddQuery(transaction, zaprosTran, extListTran, true);
   }

   /// <summary>
   /// Binds four values to a lookup query without a transaction. The caller owns the result.
   /// </summary>
   public Shared.MyQuery BuildFourFieldLookup(string value1, string value2, string value3, string value4)
   {
      Shared.MyConnect connect = connection;
      string zapros = StringTable.Get(-598139527);

      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598114402), Value = value1 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598114388), Value = value2 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598114374), Value = value3 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598114744), Value = value4 });

      return connect.AddQuery(zapros, extList, true);
   }

   /// <summary>
   /// Binds a single value to one query within the given transaction.
   /// </summary>
   public Shared.MyQuery BuildSingleQuery(string value, DbTransaction transaction)
   {
      Shared.MyConnect connect = connection;
      string zapros = StringTable.Get(-598139430);

      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598139511), Value = value });

      return connect.AddQuery(zapros, extList, true, transaction);
   }

   /// <summary>
   /// Binds three values to one query within the given transaction.
   /// </summary>
   public Shared.MyQuery BuildTripleQuery(string value1, string value2, string value3, DbTransaction transaction)
   {
      Shared.MyConnect connect = connection;
      string zapros = StringTable.Get(-598139513);

      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598119135), Value = value1 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598119163), Value = value2 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598119149), Value = value3 });

      return connect.AddQuery(zapros, extList, true, transaction);
   }

   /// <summary>
   /// Binds a code and a date range. Both dates are bound as text produced by
   /// formatter.FormatDateSlashed, not as DateTime values, so the query receives that text format.
   /// </summary>
   public Shared.MyQuery BuildDateRangeQuery(string code, DateTime dateFrom, DateTime dateTo, DbTransaction transaction)
   {
      Shared.MyConnect connect = connection;
      string zapros = StringTable.Get(-598139818);

      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598200970), Value = code });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598201084), Value = formatter.FormatDateSlashed(dateFrom) });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598201070), Value = formatter.FormatDateSlashed(dateTo) });

      return connect.AddQuery(zapros, extList, true, transaction);
   }

   /// <summary>
   /// Binds the same code and date range as BuildDateRangeQuery, but under different parameter
   /// names and with two extra text values.
   /// </summary>
   public Shared.MyQuery BuildDateRangeWithTextQuery(string code, DateTime dateFrom, DateTime dateTo, string value1, string value2, DbTransaction transaction)
   {
      Shared.MyConnect connect = connection;
      string zapros = StringTable.Get(-598139847);

      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598175715), Value = code });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598175631), Value = formatter.FormatDateSlashed(dateFrom) });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598175729), Value = formatter.FormatDateSlashed(dateTo) });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598175701), Value = value1 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598175687), Value = value2 });

      return connect.AddQuery(zapros, extList, true, transaction);
   }

   /// <summary>
   /// Uses the same three parameter names and date formatting as BuildDateRangeQuery, but different
   /// query text.
   /// </summary>
   public Shared.MyQuery BuildDateRangeAltQuery(string code, DateTime dateFrom, DateTime dateTo, DbTransaction transaction)
   {
      Shared.MyConnect connect = connection;
      string zapros = StringTable.Get(-598191085);

      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598200970), Value = code });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598201084), Value = formatter.FormatDateSlashed(dateFrom) });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598201070), Value = formatter.FormatDateSlashed(dateTo) });

      return connect.AddQuery(zapros, extList, true, transaction);
   }

   /// <summary>
   /// Copies every field of the form into the query's field list by name. The FieldPut overload is
   /// chosen by comparing each field's caption with fixed StringTable values.
   /// </summary>
   public void CopyRecordFields(FormController form, Shared.MyQuery query)
   {
      foreach (InputField field in form.Fields)
      {
         if (field.GetCaption() == StringTable.Get(-598181677))
         {
            // For a date caption, the form's date value is put with FieldPutDate.
            query.FieldPutDate(field.Name, form.GetDateValue(field.Name));
         }
         else if (field.GetCaption() == StringTable.Get(-598201720))
         {
            // For a numeric caption, the number is put along with the field's maximum length and a
            // false flag.
            query.FieldPut(field.Name, form.GetNumericValue(field.Name), field.GetMaxLength(), false);
         }
         else if (field.GetCaption() == StringTable.Get(-598187740))
         {
            // For text fields, the third argument is the inverse of IsRequired, so optional fields
            // pass true and required ones pass false.
            query.FieldPut(field.Name, form.GetTextValue(field.Name), !field.IsRequired());
         }
         else
         {
            query.FieldPut(field.Name, form.GetTextValue(field.Name), !field.IsRequired());
         }
      }
   }

   /// <summary>
   /// Runs one query and returns the named field as a double. It returns 0 when no row matches, so
   /// a missing row looks the same as a stored zero.
   /// </summary>
   public double GetDoubleValue(string value1, string value2, string value3, string value4, string fieldName)
   {
      Shared.MyConnect connect = connection;
      string zapros = StringTable.Get(-598139732);

      List<QueryParameter> extList = new List<QueryParameter>();
      extList.Add(new QueryParameter { Name = StringTable.Get(-598179845), Value = value1 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598179959), Value = value2 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598180127), Value = value3 });
      extList.Add(new QueryParameter { Name = StringTable.Get(-598180127), Value = value4 });

      Shared.MyQuery query = connect.AddQuery(zapros, extList, true);

      double result;
      if (query.Status)
         result = query.FieldGetDouble(fieldName);
      else
         result = 0d;

      // The query is freed after the value has been copied out, on both the found and the
      // not-found path.
      query.FreeQuery();

      return result;
   }
}
