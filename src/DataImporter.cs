/*
 * Copies data from a second database, opened at a given path with the shared connection's login,
 * into the shared connection inside one transaction, and imports rows from markup files using
 * mapping rows stored in the database. RunMigration clears and refills a list of tables through
 * CopyTable, then copies setting and option values, updates matching items and entries, inserts
 * source records that the target lacks, and runs closing statements, committing only when every
 * step reports success. ImportRecords and ImportSecondaryRecords load a markup tree, choose
 * entries by a code in their header, and pass each entry to ImportEntry or ImportSeries. Those
 * methods split each mapping line on ';' and fill one target row per entry or per numbered index.
 * All methods share the connection, localized strings, helpers and report builder that are created
 * with the object.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using App.Records;
using Shared;

internal sealed class DataImporter
{
	/// <summary>
	/// The shared "sql" value is cast to MyConnect when the object is built. It receives every
	/// write here, and RunMigration also takes its login name and password from it.
	/// </summary>
	private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue("sql");
	/// <summary>
	/// Dialog texts are localized for the language held in the shared "Language" value.
	/// </summary>
	private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));
	private readonly CommonHelpers helpers = new CommonHelpers();
	private readonly ReportBuilder reports = new ReportBuilder();
	public DataImporter()
	{
	}
	/// <summary>
	/// Returns true only if the source opened, every stage succeeded and the transaction was
	/// committed. An exception is logged and shown, the open transaction is rolled back, the source
	/// is disconnected, and the method returns false.
	/// </summary>
	public bool RunMigration(Window owner, string sourcePath)
	{
		bool success;
		DbTransaction transaction = null;
		MyConnect source = null;
		try
		{
			MyQuery items;
			source = new MyConnect("", string.Empty, sourcePath, string.Empty, string.Empty, string.Empty);
			// The source is opened with the shared connection's login name and password, so both
			// databases must accept the same credentials.
			success = source.Connect(connection.GetLoginName(), connection.GetPassword(), string.Empty, string.Empty);
			if (success)
			{
				MyQuery lookup;
				MyQuery entries;
				ReportSection section;
				MyQuery sourceRecords;
				int fieldIndex;
				MyQuery targetRecord;
				string updateSettingSql;
				LookupHolder lookupHolder = new LookupHolder();
				string[] tables = new string[] {
					"", "", "", "", "", "", "", "", "", "",
					"", "", "", "", "" };
				string clearTableSql = "";
				string[] settingKeys = new string[] {
					"", "", "", "", "", "", "", "", "", "",
					"", "", "", "", "", "", "", "", "", "",
					"", "", "", "", "", "", "", "", "", "",
					"", "", "", "", "", "", "", "", "", "",
					"", "", "", "", "", "", "", "", "", "",
					"", "", "", "", "", "", "", "", "", "",
					"", "", "", "", "", "", "", "", "", "",
					"", "", "", "", "", "", "", "" };
				string[] optionKeys = new string[] { "", "", "", "" };
				string selectSettingSql = "";
				updateSettingSql = "";
				string selectOptionSql = "";
				string finalizeSql = "";
				string updateOptionSql = "";
				string updateItemSql = "";
				string selectItemsSql = "";
				string findItemSql = "";
				string updateSourcePathSql = "";
				string findEntrySql = "";
				string selectEntriesSql = "";
				string updateEntrySql = "";
				string cleanupSql = "";
				string finishSql = "";
				string selectRecordsSql = "";
				string findRecordSql = "";
				// Every target write below passes this transaction, so a failure at any stage
				// rolls back the whole migration.
				transaction = connection.BeginTransaction();
				// The first missing source table or failed clear or copy ends this loop with
				// success false. Every later stage checks success, so nothing after that point
				// runs.
				foreach (string tableKey in tables)
				{
					section = lookupHolder.Lookup(tableKey);
					if (source.TableExist(section.Table))
					{
						// A result of zero or more counts as success; a negative result means the
						// statement failed.
						success = connection.Execute(string.Format(clearTableSql, section.Table), new List<QueryParameter>(), transaction) >= 0;
						if (success)
						{
							success = CopyTable(owner, source, connection, transaction, section.Table);
						}
						else
						{
							DialogService.ShowMessage(owner, strings.Localize(""),
								string.Format(strings.Localize(""), section.Table),
								MessageIcon.Error);
						}
					}
					else
					{
						DialogService.ShowMessage(owner, strings.Localize(""),
							string.Format(strings.Localize(""), section.Table, section.Description),
							MessageIcon.Error);
					}
					if (!success)
					{
						break;
					}
				}
				if (success)
				{
					// A key with no row in the source (Status false) is skipped and leaves the
					// target value as it was. The first failed update ends the loop.
					foreach (string settingKey in settingKeys)
					{
						lookup = source.AddQuery(selectSettingSql, new List<QueryParameter>
						{
							new QueryParameter { Name = "", Value = settingKey }
						}, true);
						if (lookup.Status)
						{
							success = connection.Execute(updateSettingSql, new List<QueryParameter>
							{
								new QueryParameter { Name = "", Value = lookup.FieldGet("") },
								new QueryParameter { Name = "", Value = settingKey }
							}, transaction) >= 0;
							if (!success)
							{
								break;
							}
						}
						lookup.FreeQuery();
					}
				}
				if (success)
				{
					foreach (string optionKey in optionKeys)
					{
						lookup = source.AddQuery(selectOptionSql, new List<QueryParameter>
						{
							new QueryParameter { Name = "", Value = optionKey }
						}, true);
						if (lookup.Status)
						{
							success = connection.Execute(updateOptionSql, new List<QueryParameter>
							{
								new QueryParameter { Name = "", Value = lookup.FieldGet("") },
								new QueryParameter { Name = "", Value = optionKey }
							}, transaction) >= 0;
							if (!success)
							{
								break;
							}
						}
						lookup.FreeQuery();
					}
				}
				if (success)
				{
					items = source.AddQuery(selectItemsSql, new List<QueryParameter>(), true);
					// The loop reads source rows with Skip until they run out or a write fails. A
					// source item only updates the target when a matching item is already there;
					// unmatched items are ignored.
					while (items.Status & success)
					{
						MyQuery existingItem = connection.AddQuery(findItemSql, new List<QueryParameter>
						{
							new QueryParameter { Name = "", Value = items.FieldGet("") }
						}, true, transaction);
						if (existingItem.Status)
						{
							success = connection.Execute(updateItemSql, new List<QueryParameter>
							{
								new QueryParameter { Name = "", Value = items.FieldGet("") },
								new QueryParameter { Name = "", Value = items.FieldGet("") },
								new QueryParameter { Name = "", Value = items.FieldGet("") },
								new QueryParameter { Name = "", Value = items.FieldGet("") },
								new QueryParameter { Name = "", Value = items.FieldGet("") },
								new QueryParameter { Name = "", Value = items.FieldGet("") },
								new QueryParameter { Name = "", Value = items.FieldGet("") }
							}, transaction) >= 0;
						}
						existingItem.FreeQuery();
						items.Skip();
					}
					items.FreeQuery();
				}
				if (success)
				{
					// The target stores the path that the migration read from.
					success = connection.Execute(updateSourcePathSql, new List<QueryParameter>
					{
						new QueryParameter { Name = "", Value = sourcePath }
					}, transaction) >= 0;
				}
				if (success)
				{
					entries = source.AddQuery(selectEntriesSql, new List<QueryParameter>(), true);
					while (entries.Status & success)
					{
						MyQuery existingEntry = connection.AddQuery(findEntrySql, new List<QueryParameter>
						{
							new QueryParameter { Name = "", Value = entries.FieldGet("") }
						}, true, transaction);
						if (existingEntry.Status)
						{
							success = connection.Execute(updateEntrySql, new List<QueryParameter>
							{
								new QueryParameter
								{
									// If the source field parses to 0 through ParseIntOrZero, a
									// fixed value is written instead of the field's own text.
									Name = "",
									Value = helpers.ParseIntOrZero(entries.FieldGet("")) == 0 ? "" : entries.FieldGet("")
								},
								new QueryParameter { Name = "", Value = entries.FieldGet("") }
							}, transaction) >= 0;
						}
						existingEntry.FreeQuery();
						entries.Skip();
					}
					entries.FreeQuery();
				}
				if (success)
				{
					// This statement runs after items and entries are updated and before missing
					// records are inserted.
					success = connection.Execute(cleanupSql, new List<QueryParameter>(), transaction) >= 0;
				}
				if (success)
				{
					// Only source records with no match in the target are inserted; records that
					// already exist are left unchanged.
					sourceRecords = source.AddQuery(selectRecordsSql, new List<QueryParameter>(), true);
					while (sourceRecords.Status & success)
					{
						targetRecord = connection.AddQuery(findRecordSql, new List<QueryParameter>
						{
							new QueryParameter { Name = "", Value = sourceRecords.FieldGet("") }
						}, true, transaction);
						if (!targetRecord.Status)
						{
							// The lookup query that found no match is reused as the insert buffer
							// once its field info is cleared. Fields are copied by position, so
							// both tables need the same column order.
							targetRecord.ClearFieldsInfo();
							for (fieldIndex = 0; fieldIndex < sourceRecords.FieldCount; fieldIndex++)
							{
								targetRecord.FieldPut(fieldIndex, sourceRecords.FieldGet(fieldIndex));
							}
							success = targetRecord.Insert("", transaction) >= 0;
						}
						targetRecord.FreeQuery();
						sourceRecords.Skip();
					}
					sourceRecords.FreeQuery();
				}
				if (success)
				{
					success = connection.Execute(finalizeSql, new List<QueryParameter>(), transaction) >= 0;
				}
				if (success)
				{
					success = connection.Execute(finishSql, new List<QueryParameter>(), transaction) >= 0;
				}
				if (success)
				{
					// The results of these two updates are not checked, so they cannot stop the
					// commit.
					connection.Execute(updateSettingSql, new List<QueryParameter>
					{
						new QueryParameter { Name = "", Value = "" },
						new QueryParameter { Name = "", Value = "" }
					}, transaction);
					connection.Execute(updateSettingSql, new List<QueryParameter>
					{
						new QueryParameter { Name = "", Value = "" },
						new QueryParameter { Name = "", Value = "" }
					}, transaction);
				}
				if (success)
				{
					connection.Commit(transaction);
					// Clearing the reference after commit or rollback keeps the catch block from
					// rolling back the same transaction a second time.
					transaction = null;
					DialogService.ShowMessage(owner, strings.Localize(""), strings.Localize(""), MessageIcon.Information);
				}
				else
				{
					connection.Rollback(transaction);
					transaction = null;
					DialogService.ShowMessage(owner, strings.Localize(""), strings.Localize(""), MessageIcon.Error);
				}
				// These report entries are saved after both a commit and a rollback.
				CommonHelpers.SetSharedValue("", reports.SaveEntry("", null, null, null));
				reports.SaveEntry("", string.Empty, "", null);
			}
			else
			{
				DialogService.ShowMessage(owner, strings.Localize(""), strings.Localize(""), MessageIcon.Error);
			}
			// This is the normal-path disconnect; the catch block disconnects when an exception
			// occurs.
			source.Disconnect();
		}
		catch (Exception ex)
		{
			FileWriter.WriteLog("" + ex.Message);
			if (transaction != null)
			{
				connection.Rollback(transaction);
			}
			if (source != null)
			{
				source.Disconnect();
			}
			DialogService.ShowMessage(owner, strings.Localize(""), ex.Message, MessageIcon.Error);
			success = false;
		}
		return success;
	}
	/// <summary>
	/// Copies every row of table from source to target by column position inside the transaction.
	/// Column counts must match unless the table is one of the listed names. For example, 12 source
	/// and 12 target columns are copied, while 12 and 13 show an error unless the table is listed.
	/// Returns false on a count mismatch or at the first failed insert. Both queries are freed on
	/// every path that returns.
	/// </summary>
	private bool CopyTable(Window owner, MyConnect source, MyConnect target, DbTransaction transaction, string table)
	{
		bool success;
		MyQuery sourceRows;
		MyQuery targetRows;
		int fieldIndex;
		string selectSql = "";
		sourceRows = source.AddQuery(string.Format(selectSql, table), new List<QueryParameter>(), true);
		// The target is read inside the transaction so it reflects the clear that was just done.
		// This query supplies the column layout and serves as the insert buffer.
		targetRows = target.AddQuery(string.Format(selectSql, table), new List<QueryParameter>(), true, transaction);
		success = sourceRows.FieldCount == targetRows.FieldCount;
		if (!success)
		{
			success = table == "" || table == "" || table == "" || table == "" || table == "";
			if (!success)
			{
				DialogService.ShowMessage(owner, strings.Localize(""),
					string.Format(strings.Localize(""), sourceRows.FieldCount, targetRows.FieldCount, table),
					MessageIcon.Error);
			}
		}
		if (success)
		{
			// Copying stops at the first insert that returns a negative result.
			while (sourceRows.Status & success)
			{
				for (fieldIndex = 0; fieldIndex < sourceRows.FieldCount; fieldIndex++)
				{
					targetRows.FieldPut(fieldIndex, sourceRows.FieldGet(fieldIndex));
				}
				success = targetRows.Insert(table, transaction) >= 0;
				sourceRows.Skip();
			}
		}
		targetRows.FreeQuery();
		sourceRows.FreeQuery();
		return success;
	}
	/// <summary>
	/// Loads the markup file and handles each entry that has both header and field children.
	/// Characters 2 to 4 of the header leaf's path choose the mapping. count is passed through
	/// ImportEntry to number the rows. The method commits only if count is above zero; for example,
	/// three mapped entries give count 3 and a commit. With no rows it rolls back and returns
	/// false. A file with no entries returns false without opening a transaction.
	/// </summary>
	public bool ImportRecords(string path)
	{
		DbTransaction transaction = null;
		MarkupTree tree;
		int count;
		bool success;
		try
		{
			tree = new MarkupTree();
			tree.LoadFile(path);
			List<TreeNode> fields;
			TreeNode typeNode;
			List<TreeNode> entries = tree.FindChildren(null, "");
			success = entries != null;
			if (success)
			{
				count = 0;
				transaction = connection.BeginTransaction();
				List<TreeNode> header;
				foreach (TreeNode entry in entries)
				{
					header = tree.FindChildren(entry.GetChildren(), "");
					fields = tree.FindChildren(entry.GetChildren(), "");
					if (header != null && fields != null)
					{
						typeNode = tree.FindLeaf(header, "");
						if (typeNode != null)
						{
							// Substring(2, 3) throws ArgumentOutOfRangeException for a path
							// shorter than 5 characters. The catch block then rolls back and
							// returns false.
							if (typeNode.GetPath().Substring(2, 3) == "")
							{
								count = ImportEntry(transaction, tree, fields, "", "", count);
							}
							else if (typeNode.GetPath().Substring(2, 3) == "")
							{
								count = ImportEntry(transaction, tree, fields, "", "", count);
							}
						}
					}
				}
				if (count > 0)
				{
					connection.Commit(transaction);
				}
				else
				{
					connection.Rollback(transaction);
					success = false;
				}
			}
		}
		catch (Exception ex)
		{
			FileWriter.WriteLog("" + ex.Message);
			if (transaction != null)
			{
				connection.Rollback(transaction);
			}
			success = false;
		}
		return success;
	}
	/// <summary>
	/// Builds one target row for an entry from the mapping rows named by mappingName. The column is
	/// parts[0] and the source key is usually parts[1]. When mode matches the compared value,
	/// fields only go to QueryTrimmedField, fieldCount stays 0 and nothing is inserted. If the
	/// insert fails, both queries are freed and an exception is thrown, which the caller's catch
	/// turns into a rollback.
	/// </summary>
	private int ImportEntry(DbTransaction transaction, MarkupTree tree, List<TreeNode> fields, string mappingName, string mode, int count)
	{
		string[] parts;
		MyQuery target;
		TreeNode node;
		MyQuery mappings = connection.AddQuery(string.Format("", mappingName), new List<QueryParameter>(), true, transaction);
		if (mappings.Status)
		{
			int fieldCount = 0;
			target = connection.AddQuery("", new List<QueryParameter>(), true, transaction);
			while (mappings.Status)
			{
				parts = mappings.FieldGet("").Split(new char[] { ';' });
				// Mapping text without a ';' yields a single part and is skipped.
				if (parts.Length >= 2)
				{
					// For these columns the key comes from the third part when one is present;
					// otherwise the second part is used.
					if ((parts[0] == "" || parts[0] == "" || parts[0] == "" || parts[0] == "") && parts.Length > 2)
					{
						node = tree.FindByKey(fields, parts[2]);
					}
					else
					{
						node = tree.FindByKey(fields, parts[1]);
					}
					if (node != null)
					{
						if (mode == "")
						{
							reports.QueryTrimmedField(transaction, parts[0], node.GetPath());
						}
						else
						{
							if (parts[0] == "" || parts[0] == "" || parts[0] == "" || parts[0] == ""
								|| parts[0] == "" || parts[0] == "" || parts[0] == "" || parts[0] == ""
								|| parts[0] == "" || parts[0] == "" || parts[0] == "" || parts[0] == ""
								|| parts[0] == "")
							{
								target.FieldPutDate(parts[0], node.GetPath());
							}
							else if (parts[0] == "" || parts[0] == "" || parts[0] == "" || parts[0] == ""
								|| parts[0] == "" || parts[0] == "" || parts[0] == "" || parts[0] == ""
								|| parts[0] == "" || parts[0] == "" || parts[0] == "" || parts[0] == ""
								|| parts[0] == "" || parts[0] == "" || parts[0] == "" || parts[0] == "")
							{
								// These columns are stored as numbers parsed with
								// ParseDoubleInvariant instead of as text.
								target.FieldPut(parts[0], helpers.ParseDoubleInvariant(node.GetPath()), 0, false);
							}
							else if (parts[0] == "" || parts[0] == "" || parts[0] == "" || parts[0] == "")
							{
								string joined = string.Empty;
								// Joins the values of every key from parts[1] onward, with ", "
								// after each one. Trim removes only the trailing space, so values
								// a and b give "a, b,".
								for (int partIndex = 1; partIndex < parts.Length; partIndex++)
								{
									node = tree.FindByKey(fields, parts[partIndex]);
									if (node != null)
									{
										joined = joined + node.GetPath() + ", ";
									}
								}
								target.FieldPut(parts[0], joined.Trim());
							}
							else if (parts[0] == "")
							{
								target.FieldPut(parts[0], "");
							}
							else if (parts[0] == "")
							{
								if (node.GetPath() == "")
								{
									target.FieldPut(parts[0], "");
								}
								else
								{
									target.FieldPut(parts[0], "");
								}
							}
							else
							{
								target.FieldPut(parts[0], node.GetPath());
							}
							// fieldCount rises for each field written, so an entry with no
							// matching keys produces no row.
							fieldCount++;
						}
					}
				}
				mappings.Skip();
			}
			if (fieldCount > 0)
			{
				// Numbering continues from the caller's count: 0 coming in gives this row 1, which
				// is written through PadNumber with width 5.
				count = count + 1;
				target.FieldPut("", helpers.PadNumber(count, 5));
				target.FieldPut("", "");
				target.FieldPut("", "");
				target.FieldPut("", "");
				target.FieldPut("", "");
				target.FieldPut("", "");
				target.FieldPut("", "");
				target.FieldPut("", "");
				target.FieldPut("", "");
				if (target.Insert("", transaction) < 0)
				{
					target.FreeQuery();
					mappings.FreeQuery();
					throw new InvalidOperationException("Insert failed: " + mappingName);
				}
			}
			target.FreeQuery();
		}
		mappings.FreeQuery();
		// count comes back unchanged when the mapping has no rows or no field was written.
		return count;
	}
	/// <summary>
	/// Handles only entries with a matching name whose header leaf path is exactly 7 characters,
	/// with characters 2 to 6 matching the code. index starts at 1 and each inserted row raises it,
	/// so index &gt; 1 means at least one row was inserted and the method commits. Otherwise it
	/// rolls back and returns false.
	/// </summary>
	public bool ImportSecondaryRecords(string path)
	{
		DbTransaction transaction = null;
		MarkupTree tree;
		bool success;
		try
		{
			tree = new MarkupTree();
			tree.LoadFile(path);
			int index;
			TreeNode typeNode;
			List<TreeNode> entries = tree.FindChildren(null, "");
			success = entries != null;
			if (success)
			{
				index = 1;
				transaction = connection.BeginTransaction();
				List<TreeNode> header;
				List<TreeNode> fields;
				foreach (TreeNode entry in entries)
				{
					if (entry.GetName() == "")
					{
						header = tree.FindChildren(entry.GetChildren(), "");
						fields = tree.FindChildren(entry.GetChildren(), "");
						if (header != null && fields != null)
						{
							typeNode = tree.FindLeaf(header, "");
							if (typeNode != null)
							{
								// The length check keeps Substring(2, 5) within range.
								if (typeNode.GetPath().Length == 7)
								{
									if (typeNode.GetPath().Substring(2, 5) == "")
									{
										index = ImportSeries(transaction, tree, fields, "", index);
									}
								}
							}
						}
					}
				}
				if (index > 1)
				{
					connection.Commit(transaction);
				}
				else
				{
					connection.Rollback(transaction);
					success = false;
				}
			}
		}
		catch (Exception ex)
		{
			FileWriter.WriteLog("" + ex.Message);
			if (transaction != null)
			{
				connection.Rollback(transaction);
			}
			success = false;
		}
		return success;
	}
	/// <summary>
	/// Inserts one row per numbered index. Each key in a mapping line is a format string filled
	/// with the index through PadNumber with width 4. Passes repeat while a pass meets a list
	/// column. That pass's row is inserted and the index advanced. A pass with no list column
	/// inserts nothing and ends the loop. Returns the next unused index.
	/// </summary>
	private int ImportSeries(DbTransaction transaction, MarkupTree tree, List<TreeNode> fields, string mappingName, int index)
	{
		string[] parts;
		MyQuery target;
		TreeNode node;
		MyQuery mappings = connection.AddQuery(string.Format("", mappingName.Length, mappingName), new List<QueryParameter>(), true, transaction);
		if (mappings.Status)
		{
			bool hasListField;
			int partIndex;
			string joined;
			target = connection.AddQuery("", new List<QueryParameter>(), true, transaction);
			// The lines are copied into a list because the query only moves forward with Skip, and
			// every pass has to read all of them again.
			List<string> mappingLines = new List<string>();
			while (mappings.Status)
			{
				mappingLines.Add(mappings.FieldGet(""));
				mappings.Skip();
			}
			hasListField = true;
			while (hasListField)
			{
				hasListField = false;
				foreach (string line in mappingLines)
				{
					parts = line.Split(new char[] { ';' });
					if (parts.Length >= 2)
					{
						node = tree.FindByKey(fields, string.Format(parts[1], helpers.PadNumber(index, 4)));
						if (node == null)
						{
							// A key not found for this index ends only the current pass. If a list
							// column was met earlier in the pass, its row is still inserted.
							break;
						}
						if (parts[0] == "" || parts[0] == "" || parts[0] == "" || parts[0] == ""
							|| parts[0] == "" || parts[0] == "" || parts[0] == "" || parts[0] == ""
							|| parts[0] == "" || parts[0] == "" || parts[0] == "" || parts[0] == ""
							|| parts[0] == "")
						{
							target.FieldPutDate(parts[0], node.GetPath());
						}
						else if (parts[0] == "" || parts[0] == "" || parts[0] == "")
						{
							hasListField = true;
							joined = string.Empty;
							for (partIndex = 1; partIndex < parts.Length; partIndex++)
							{
								node = tree.FindByKey(fields, string.Format(parts[partIndex], helpers.PadNumber(index, 4)));
								if (node != null)
								{
									joined = joined + node.GetPath() + ", ";
								}
							}
							target.FieldPut(parts[0], joined.Trim());
						}
						else
						{
							target.FieldPut(parts[0], node.GetPath());
						}
					}
				}
				if (hasListField)
				{
					target.FieldPut("", helpers.PadNumber(index, 5));
					target.FieldPut("", "");
					target.FieldPut("", "");
					target.FieldPut("", "");
					target.FieldPut("", "");
					target.FieldPut("", "");
					target.FieldPut("", "");
					target.FieldPut("", "");
					target.FieldPut("", "");
					target.FieldPut("", "");
					if (target.Insert("", transaction) < 0)
					{
						target.FreeQuery();
						mappings.FreeQuery();
						throw new InvalidOperationException("Insert failed: " + mappingName);
					}
					// For example, an index of 1 coming in with keys present for 0001 and 0002
					// inserts two rows and returns 3.
					index = index + 1;
				}
			}
			target.FreeQuery();
		}
		mappings.FreeQuery();
		return index;
	}
}
