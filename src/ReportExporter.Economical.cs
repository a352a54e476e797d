/*
 * Builds markup report files from database records chosen in a UI list, and looks up every node
 * name, query text and message text in StringTable by numeric key. ExportReport writes one file
 * per checked record: it runs a records query over the joined checked IDs, then for each row fills
 * a header and a data section from configuration values, row fields and many single-value lookups
 * made through RunScalarQuery. ExportCheckedItems writes one summary file for a date range
 * instead, adding a numbered block of nodes for each checked item whose query returns a row. Both
 * methods use the connection, localized messages, formatter and configuration reader held in
 * fields, and they report results through dialogs owned by the window they are given.
 */
using App.Records;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using Shared;

/// <summary>
/// Выгрузка данных в файлы разметки
/// </summary>
public sealed partial class ReportExporter
{
    // Пары ключей: имя узла, ключ значения
    private static readonly int[][] DetailFieldKeys =
    {
        new[] { -598150978, -598159550 },
        new[] { -598159521, -598159517 },
        new[] { -598159492, -598159616 },
        new[] { -598159587, -598159583 },
        new[] { -598159558, -598159410 },
        new[] { -598159397, -598159377 },
        new[] { -598159368, -598159476 },
        new[] { -598159463, -598159443 },
        new[] { -598159450, -598159798 },
        new[] { -598159801, -598159765 },
        new[] { -598159772, -598159864 },
        new[] { -598159867, -598159831 },
        new[] { -598159838, -598159818 },
        new[] { -598159677, -598159657 },
        new[] { -598159648, -598159628 },
        new[] { -598159743, -598159723 },
        new[] { -598159698, -598159694 },
        new[] { -598160049, -598160045 },
        new[] { -598160020, -598160016 },
        new[] { -598160115, -598160111 },
        new[] { -598160086, -598160066 },
        new[] { -598159925, -598159905 },
        new[] { -598159896, -598159876 },
        new[] { -598159991, -598159971 },
        new[] { -598159978, -598159942 },
        new[] { -598159945, -598160293 },
        new[] { -598160300, -598160264 },
        new[] { -598160267, -598160359 },
        new[] { -598160366, -598160346 },
        new[] { -598160333, -598160185 },
        new[] { -598160176, -598160156 },
        new[] { -598160143, -598160251 },
        new[] { -598160226, -598160222 },
        new[] { -598160193, -598160573 },
        new[] { -598160548, -598160544 },
        new[] { -598160515, -598160639 },
        new[] { -598160614, -598160594 },
        new[] { -598160581, -598160433 },
        new[] { -598160424, -598160404 },
        new[] { -598160391, -598160499 },
        new[] { -598160506, -598160470 },
        new[] { -598160473, -598160821 },
        new[] { -598160828, -598160792 },
        new[] { -598160795, -598160887 },
        new[] { -598160894, -598160874 },
        new[] { -598160861, -598160841 },
        new[] { -598160704, -598160684 },
        new[] { -598160671, -598160651 },
        new[] { -598160754, -598160750 },
        new[] { -598160721, -598160717 },
        new[] { -598161076, -598161072 },
        new[] { -598161043, -598161039 },
        new[] { -598161142, -598161122 },
        new[] { -598161109, -598161089 },
        new[] { -598160952, -598160932 },
        new[] { -598160919, -598160899 },
        new[] { -598160906, -598160998 },
        new[] { -598161001, -598160965 },
        new[] { -598160972, -598161320 },
        new[] { -598161323, -598161287 },
        new[] { -598161294, -598161402 },
        new[] { -598161389, -598161369 }
    };

    /// <summary>
    /// Four more node-name and value-key pairs, looked up after the monthly block, so their nodes
    /// come after all monthly nodes and before the signer and date nodes.
    /// </summary>
    private static readonly int[][] ClosingFieldKeys =
    {
        new[] { -598161220, -598161600 },
        new[] { -598161571, -598161567 },
        new[] { -598161542, -598161650 },
        new[] { -598161637, -598161619 }
    };

    private Window mainWindow;

    /// <summary>
    /// Read from shared state once, when the exporter is created; every query in both methods,
    /// including each scalar lookup, goes through this connection. If the shared value is not a
    /// MyConnect, the explicit cast throws and construction fails.
    /// </summary>
    private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
    /// <summary>
    /// Resolves dialog titles and texts; it is built from another shared value read when the
    /// exporter is created.
    /// </summary>
    private readonly LocalizedStrings messages = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
    /// <summary>
    /// Supplies the dotted and slashed date formats, number padding, fixed-point formatting and the
    /// symbol conversion applied to file-name parts.
    /// </summary>
    private readonly CommonHelpers formatter = new CommonHelpers();
    /// <summary>
    /// In this file it is used only to read configuration entries through SaveEntry, always with
    /// three null extra arguments, and to join the checked IDs.
    /// </summary>
    private readonly ReportBuilder configReader = new ReportBuilder();

    /// <summary>
    /// The field initializers run before this empty body, so a failing shared-value lookup or cast
    /// surfaces from this constructor.
    /// </summary>
    public ReportExporter() { }

    /// <summary>
    /// Формирование файла для каждой отмеченной записи
    /// </summary>
    public bool ExportReport(Window window, ObservableCollection<ProbeResult> items, string filterValue, string folder)
    {
        // Starts true, so when nothing is checked the method returns true without any dialog. It
        // becomes false only when deleting or saving a file fails, and that also ends the record
        // loop.
        bool result = true;

        // Exceptions from queries, configuration reads or file work are caught below and shown in
        // an error dialog instead of propagating.
        try
        {
            // The prefix and namespace URI are attached to every data node, while header nodes are
            // created without them.
            string prefix = StringTable.Get(-598150630);
            string namespaceUri = StringTable.Get(-598150633);
            // reportName goes into the header and into every file name.
            string reportName = StringTable.Get(-598150621);
            int count = 0;
            // This text is a format string; the joined IDs are inserted into it with string.Format
            // when the query is run, not passed as a parameter.
            string recordsQuery = StringTable.Get(-598150604);
            // Run once per record, with the record ID and the filter value passed as parameters.
            string stateQuery = StringTable.Get(-598150406);

            // Configuration values are read once, before the loop, and the same values are reused
            // in every file.
            string companyName = configReader.SaveEntry(StringTable.Get(-598180885), null, null, null);
            string companyInfo = configReader.SaveEntry(StringTable.Get(-598192009), null, null, null);
            string signerName = configReader.SaveEntry(StringTable.Get(-598188806), null, null, null);
            // Separators are removed from the company code before it is used in the header, the
            // data section and nowhere else.
            string companyCode = StripSeparators(configReader.SaveEntry(StringTable.Get(-598188247), null, null, null));

            // An empty result means no item is checked; the whole export is then skipped.
            string ids = configReader.JoinCheckedIds(items);

            if (ids != string.Empty)
            {
                MyQuery records = connection.AddQuery(string.Format(recordsQuery, ids), new List<QueryParameter>(), true);

                // Besides running out of rows, the loop also stops after the first record whose
                // file cannot be deleted or saved, so later records get no file.
                while (records.Status && result)
                {
                    // The ID is read first because it is a parameter for the state query and for
                    // every scalar lookup of this record.
                    string id = records.FieldGet(StringTable.Get(-598192960));
                    // Counts each record processed, including one whose file fails. The count is
                    // only shown in the success message.
                    count++;

                    // Заголовок документа
                    MarkupTree tree = new MarkupTree();
                    // A new tree is built for each record, so nodes from one record never appear
                    // in another file.
                    tree.ParseCharset(StringTable.Get(-598150834));
                    tree.SetTitle(StringTable.Get(-598150787));

                    // AddNode returns a list that is then passed as the parent for nested nodes; a
                    // null parent places the node at the top of the tree.
                    List<TreeNode> root = tree.AddNode(null, new TreeNode(StringTable.Get(-598150855), null));
                    List<TreeNode> body = tree.AddNode(root, new TreeNode(StringTable.Get(-598150707), null));
                    List<TreeNode> header = tree.AddNode(body, new TreeNode(StringTable.Get(-598150689), null));
                    tree.AddNode(header, new TreeNode(StringTable.Get(-598150661), reportName, null));
                    // This header node holds a fixed string rather than a record or configuration
                    // value.
                    tree.AddNode(header, new TreeNode(StringTable.Get(-598150780), StringTable.Get(-598150740), null));
                    List<TreeNode> sender = tree.AddNode(header, new TreeNode(StringTable.Get(-598150746), null));
                    tree.AddNode(sender, new TreeNode(StringTable.Get(-598150734), companyName, null));
                    tree.AddNode(sender, new TreeNode(StringTable.Get(-598151092), companyCode, null));

                    // Данные записи
                    List<TreeNode> data = tree.AddNode(body, new TreeNode(StringTable.Get(-598151078), null));
                    // The first four data nodes come from configuration and are therefore the same
                    // in every file of one export.
                    tree.AddNode(data, new TreeNode(prefix, namespaceUri, StringTable.Get(-598151082), companyName, null));
                    tree.AddNode(data, new TreeNode(prefix, namespaceUri, StringTable.Get(-598151048), companyInfo, null));
                    tree.AddNode(data, new TreeNode(prefix, namespaceUri, StringTable.Get(-598151158), signerName, null));
                    tree.AddNode(data, new TreeNode(prefix, namespaceUri, StringTable.Get(-598151140), companyCode, null));
                    tree.AddNode(data, new TreeNode(prefix, namespaceUri, StringTable.Get(-598151122), records.FieldGet(StringTable.Get(-598180562)), null));
                    // Separators are stripped from this record field, as they are from the company
                    // code.
                    tree.AddNode(data, new TreeNode(prefix, namespaceUri, StringTable.Get(-598151120), StripSeparators(records.FieldGet(StringTable.Get(-598193081))), null));
                    tree.AddNode(data, new TreeNode(prefix, namespaceUri, StringTable.Get(-598150974), formatter.FormatDateDotted(records.FieldGetDate(StringTable.Get(-598192612))), null));
                    tree.AddNode(data, new TreeNode(prefix, namespaceUri, StringTable.Get(-598150956), records.FieldGet(StringTable.Get(-598192598)), null));
                    tree.AddNode(data, new TreeNode(prefix, namespaceUri, StringTable.Get(-598150938), records.FieldGet(StringTable.Get(-598192484)), null));
                    // Two record fields are joined by a fixed separator string into one node
                    // value.
                    tree.AddNode(data, new TreeNode(prefix, namespaceUri, StringTable.Get(-598151032),
                                                    records.FieldGet(StringTable.Get(-598192470)) + StringTable.Get(-598184856) + records.FieldGet(StringTable.Get(-598192456)), null));

                    // A date whose year is 1, the year of default(DateTime), is treated as absent
                    // and its node is left out. If FieldGetDate gives DateTime.MinValue for this
                    // field, no node is added; any other date is written in dotted form.
                    if (records.FieldGetDate(StringTable.Get(-598192877)).Year != 1)
                    {
                        tree.AddNode(data, new TreeNode(prefix, namespaceUri, StringTable.Get(-598151014), formatter.FormatDateDotted(records.FieldGetDate(StringTable.Get(-598192877))), null));
                    }

                    // Состояние записи
                    List<QueryParameter> stateParameters = new List<QueryParameter>
                    {
                        new QueryParameter { Name = StringTable.Get(-598192244), Value = id },
                        new QueryParameter { Name = StringTable.Get(-598192216), Value = filterValue }
                    };

                    // Only whether this query returns a row matters: the node gets one of two
                    // fixed strings. The query is freed right away, so no extra cursor stays open
                    // during the lookups that follow.
                    MyQuery state = connection.AddQuery(stateQuery, stateParameters, true);
                    tree.AddNode(data, new TreeNode(prefix, namespaceUri, StringTable.Get(-598150996),
                                                    state.Status ? StringTable.Get(-598180542) : StringTable.Get(-598201720), null));
                    state.FreeQuery();

                    // Each of the 62 pairs costs one query per record, and nodes appear in array
                    // order, so reordering the array reorders the output.
                    foreach (int[] keys in DetailFieldKeys)
                    {
                        RunScalarQuery(tree, data, prefix, namespaceUri, id, StringTable.Get(keys[0]), StringTable.Get(keys[1]));
                    }

                    // Помесячные показатели
                    for (int month = 1; month <= 12; month++)
                    {
                        // For each month, the four node names take the month formatted by
                        // PadNumber with width 4, and the four value keys take it with width 2.
                        // Over 12 months this makes 48 lookups per record; for month 7,
                        // PadNumber(7, 4) feeds the names and PadNumber(7, 2) feeds the keys.
                        string nodeA = string.Format(StringTable.Get(-598161360), formatter.PadNumber(month, 4));
                        string nodeB = string.Format(StringTable.Get(-598161211), formatter.PadNumber(month, 4));
                        string nodeC = string.Format(StringTable.Get(-598161194), formatter.PadNumber(month, 4));
                        string nodeD = string.Format(StringTable.Get(-598161157), formatter.PadNumber(month, 4));
                        string keyA = string.Format(StringTable.Get(-598161268), formatter.PadNumber(month, 2));
                        string keyB = string.Format(StringTable.Get(-598161256), formatter.PadNumber(month, 2));
                        string keyC = string.Format(StringTable.Get(-598161260), formatter.PadNumber(month, 2));
                        string keyD = string.Format(StringTable.Get(-598161248), formatter.PadNumber(month, 2));

                        // Calling A, B, C, D in this order fixes the node order within each month.
                        RunScalarQuery(tree, data, prefix, namespaceUri, id, nodeA, keyA);
                        RunScalarQuery(tree, data, prefix, namespaceUri, id, nodeB, keyB);
                        RunScalarQuery(tree, data, prefix, namespaceUri, id, nodeC, keyC);
                        RunScalarQuery(tree, data, prefix, namespaceUri, id, nodeD, keyD);
                    }

                    foreach (int[] keys in ClosingFieldKeys)
                    {
                        RunScalarQuery(tree, data, prefix, namespaceUri, id, StringTable.Get(keys[0]), StringTable.Get(keys[1]));
                    }

                    // The signer name and the export date close the data section; DateTime.Now
                    // makes this the time of export, not a record value.
                    tree.AddNode(data, new TreeNode(prefix, namespaceUri, StringTable.Get(-598161626), signerName, null));
                    tree.AddNode(data, new TreeNode(prefix, namespaceUri, StringTable.Get(-598161464), formatter.FormatDateDotted(DateTime.Now), null));

                    // Сохранение файла
                    string fileName = Path.Combine(folder, string.Format(StringTable.Get(-598161446), reportName,
                                                   formatter.ConvertSymbols(companyName),
                                                   formatter.ConvertSymbols(records.FieldGet(StringTable.Get(-598180562)))));

                    // The file name joins reportName with the converted company name and the
                    // converted record field. Any existing file with that name is deleted first;
                    // if that fails, an error dialog names the path and the loop ends.
                    result = FileSystemHelper.TryDeleteFile(fileName);
                    if (result)
                    {
                        // A failed save shows the save-error message with the path, and the false
                        // result ends the loop.
                        result = tree.SaveFile(fileName, true);
                        if (!result)
                        {
                            DialogService.ShowMessage(window, messages.Localize(StringTable.Get(-598180830)),
                                                      string.Format(messages.Localize(StringTable.Get(-598161440)), fileName), MessageIcon.Error);
                        }
                    }
                    else
                    {
                        DialogService.ShowMessage(window, messages.Localize(StringTable.Get(-598180830)),
                                                  string.Format(messages.Localize(StringTable.Get(-598161528)), fileName), MessageIcon.Error);
                    }

                    // Skip also runs after a failure; the loop condition then sees result false
                    // and exits.
                    records.Skip();
                }
                // The records cursor is freed once, whether the loop ended by running out of rows
                // or by a failure.
                records.FreeQuery();

                // The success dialog, with the record count, appears only when every file was
                // written; each failure already had its own dialog.
                if (result)
                {
                    DialogService.ShowMessage(window, messages.Localize(StringTable.Get(-598180837)),
                                              string.Format(messages.Localize(StringTable.Get(-598161520)), count), MessageIcon.Information);
                }
            }
        }
        catch (Exception ex)
        {
            // The exception text is shown as it is, under the same localized error title used for
            // file failures.
            DialogService.ShowMessage(window, messages.Localize(StringTable.Get(-598180830)), ex.Message, MessageIcon.Error);
        }

        return result;
    }

    /// <summary>
    /// Чтение одного значения и добавление узла
    /// </summary>
    private string RunScalarQuery(MarkupTree tree, List<TreeNode> parent, string prefix, string namespaceUri,
                                  string recordId, string nodeName, string key)
    {
        // RunScalarQuery runs one lookup for a record ID and value key. When a row comes back, the
        // trimmed field becomes a node under parent. Otherwise no node is added and an empty
        // string is returned, so a missing value leaves its element out rather than writing an
        // empty one.
        List<QueryParameter> parameters = new List<QueryParameter>
        {
            new QueryParameter { Name = StringTable.Get(-598161910), Value = recordId },
            new QueryParameter { Name = StringTable.Get(-598161896), Value = key }
        };

        string value;
        // The same query text serves every lookup; only the two parameters change between calls.
        MyQuery query = connection.AddQuery(StringTable.Get(-598161497), parameters, true);
        if (query.Status)
        {
            // Trim removes leading and trailing whitespace, so " 12 " becomes "12" before it is
            // stored in the node.
            value = query.FieldGet(StringTable.Get(-598161898)).Trim();
            tree.AddNode(parent, new TreeNode(prefix, namespaceUri, nodeName, value, null));
        }
        else
        {
            value = string.Empty;
        }
        // The query is freed on both paths before returning, so the 114 lookups per record (62 +
        // 48 + 4) do not leave queries open.
        query.FreeQuery();

        return value;
    }

    /// <summary>
    /// Формирование сводного файла по отмеченным записям за период
    /// </summary>
    public bool ExportCheckedItems(Window window, ObservableCollection<ProbeResult> items, string filterValue,
                                   DateTime dateFrom, DateTime dateTo, string folder)
    {
        // Starts false and becomes true only when at least one checked item returned a row and the
        // summary file was both deleted and saved.
        bool result = false;

        try
        {
            string prefix = StringTable.Get(-598150630);
            string namespaceUri = StringTable.Get(-598150633);
            // A single tree collects the nodes of all items, unlike ExportReport, which builds one
            // tree per record.
            MarkupTree tree = new MarkupTree();
            string reportName = StringTable.Get(-598161884);
            int count = 0;
            // Run once per checked item, with four parameters.
            string itemQuery = StringTable.Get(-598161867);

            string companyName = configReader.SaveEntry(StringTable.Get(-598180885), null, null, null);
            string companyCode = StripSeparators(configReader.SaveEntry(StringTable.Get(-598188247), null, null, null));
            string firstSetting = configReader.SaveEntry(StringTable.Get(-598162092), null, null, null);
            string secondSetting = configReader.SaveEntry(StringTable.Get(-598162073), null, null, null);
            // Separators are stripped from this code, as they are from the company code.
            string extraCode = StripSeparators(configReader.SaveEntry(StringTable.Get(-598162058), null, null, null));

            // One list is reused for every item and cleared before it is refilled.
            List<QueryParameter> parameters = new List<QueryParameter>();

            // Заголовок документа
            tree.ParseCharset(StringTable.Get(-598150834));
            tree.SetTitle(StringTable.Get(-598150787));

            List<TreeNode> root = tree.AddNode(null, new TreeNode(StringTable.Get(-598150855), null));
            List<TreeNode> body = tree.AddNode(root, new TreeNode(StringTable.Get(-598150707), null));
            List<TreeNode> header = tree.AddNode(body, new TreeNode(StringTable.Get(-598150689), null));
            tree.AddNode(header, new TreeNode(StringTable.Get(-598150661), reportName, null));
            tree.AddNode(header, new TreeNode(StringTable.Get(-598150780), StringTable.Get(-598150740), null));
            List<TreeNode> sender = tree.AddNode(header, new TreeNode(StringTable.Get(-598150746), null));
            tree.AddNode(sender, new TreeNode(StringTable.Get(-598150734), companyName, null));
            tree.AddNode(sender, new TreeNode(StringTable.Get(-598151092), companyCode, null));

            List<TreeNode> data = tree.AddNode(body, new TreeNode(StringTable.Get(-598151078), null));

            // Both codes are optional: a code that is empty after stripping adds no node. The two
            // setting nodes below are always written, even when empty.
            if (companyCode != string.Empty)
            {
                tree.AddNode(data, new TreeNode(prefix, namespaceUri, StringTable.Get(-598162151), companyCode, null));
            }
            if (extraCode != string.Empty)
            {
                tree.AddNode(data, new TreeNode(prefix, namespaceUri, StringTable.Get(-598162131), extraCode, null));
            }
            tree.AddNode(data, new TreeNode(prefix, namespaceUri, StringTable.Get(-598162127), firstSetting, null));
            tree.AddNode(data, new TreeNode(prefix, namespaceUri, StringTable.Get(-598161981), secondSetting, null));

            // Each checked item gets its own query here, instead of one query over joined IDs.
            foreach (ProbeResult item in items)
            {
                if (item.Checked)
                {
                    // Without this Clear, parameters from earlier items would pile up in the
                    // reused list.
                    parameters.Clear();
                    parameters.Add(new QueryParameter { Name = StringTable.Get(-598195073), Value = item.Id });
                    // The last three parameters share one name string, so only their order in the
                    // list tells them apart: start date, end date, filter value. Dates are slashed
                    // here, but dotted in node values and in the file name.
                    parameters.Add(new QueryParameter { Name = StringTable.Get(-598195187), Value = formatter.FormatDateSlashed(dateFrom) });
                    parameters.Add(new QueryParameter { Name = StringTable.Get(-598195187), Value = formatter.FormatDateSlashed(dateTo) });
                    parameters.Add(new QueryParameter { Name = StringTable.Get(-598195187), Value = filterValue });

                    MyQuery query = connection.AddQuery(itemQuery, parameters, true);
                    // An item whose query returns no row is skipped without raising count, so the
                    // numbering of item blocks stays continuous.
                    if (query.Status)
                    {
                        // All fields, including the date below, are read from the first row before
                        // the counting loop moves the cursor.
                        string number = query.FieldGet(StringTable.Get(-598180562));
                        string firstCode = StripSeparators(query.FieldGet(StringTable.Get(-598193081)));
                        string secondCode = StripSeparators(query.FieldGet(StringTable.Get(-598192643)));
                        string thirdCode = StripSeparators(query.FieldGet(StringTable.Get(-598161963)));
                        long rows = 0L;
                        // count is raised before it is used for numbering, so the first item block
                        // gets index 1.
                        count++;
                        DateTime date = query.FieldGetDate(StringTable.Get(-598195187));

                        // Counts rows up to a cap: the loop runs while a row is present and rows
                        // is at most 20. The result is the row count, or 21 for larger results; 5
                        // rows give 5, 30 rows give 21.
                        while (query.Status && rows <= 20)
                        {
                            rows++;
                            query.Skip();
                        }

                        // Each block's node names start with a fixed string plus count padded to
                        // width 4, so the seven nodes of item 3 use PadNumber(3, 4) and do not
                        // clash with other items.
                        string itemPrefix = StringTable.Get(-598161949) + formatter.PadNumber(count, 4);
                        tree.AddNode(data, new TreeNode(prefix, namespaceUri, itemPrefix + StringTable.Get(-598161926), number, null));
                        tree.AddNode(data, new TreeNode(prefix, namespaceUri, itemPrefix + StringTable.Get(-598162040), firstCode, null));
                        tree.AddNode(data, new TreeNode(prefix, namespaceUri, itemPrefix + StringTable.Get(-598162042), secondCode, null));
                        // This node always holds a fixed string, not a query value.
                        tree.AddNode(data, new TreeNode(prefix, namespaceUri, itemPrefix + StringTable.Get(-598162028), StringTable.Get(-598162014), null));
                        tree.AddNode(data, new TreeNode(prefix, namespaceUri, itemPrefix + StringTable.Get(-598161990), thirdCode, null));
                        tree.AddNode(data, new TreeNode(prefix, namespaceUri, itemPrefix + StringTable.Get(-598162360), formatter.FormatDateDotted(date), null));
                        // The capped row count is written as a fixed-point number with zero
                        // decimals.
                        tree.AddNode(data, new TreeNode(prefix, namespaceUri, itemPrefix + StringTable.Get(-598162362), formatter.FormatFixed((double)rows, 0), null));
                    }
                    // Freed for every checked item, including items whose query returned no row.
                    query.FreeQuery();
                }
            }

            // With no matching item, no file is written; a warning dialog is shown and false is
            // returned.
            result = count > 0;
            if (result)
            {
                // Сохранение файла
                string fileName = Path.Combine(folder, string.Format(StringTable.Get(-598162348), reportName,
                                               formatter.FormatDateDotted(dateFrom), formatter.FormatDateDotted(dateTo),
                                               formatter.ConvertSymbols(companyName)));

                // An existing file with the same name is deleted first; if that fails, an error
                // dialog names the path and result stays false.
                result = FileSystemHelper.TryDeleteFile(fileName);
                if (result)
                {
                    result = tree.SaveFile(fileName, true);
                    if (result)
                    {
                        // The success message reports the number of items written and the file
                        // path.
                        DialogService.ShowMessage(window, messages.Localize(StringTable.Get(-598180837)),
                                                  string.Format(messages.Localize(StringTable.Get(-598162306)), count, fileName), MessageIcon.Information);
                    }
                    else
                    {
                        DialogService.ShowMessage(window, messages.Localize(StringTable.Get(-598180830)),
                                                  string.Format(messages.Localize(StringTable.Get(-598161440)), fileName), MessageIcon.Error);
                    }
                }
                else
                {
                    DialogService.ShowMessage(window, messages.Localize(StringTable.Get(-598180830)),
                                              string.Format(messages.Localize(StringTable.Get(-598161528)), fileName), MessageIcon.Error);
                }
            }
            else
            {
                DialogService.ShowMessage(window, messages.Localize(StringTable.Get(-598162429)),
                                          messages.Localize(StringTable.Get(-598162415)), MessageIcon.Warning);
            }
        }
        catch (Exception ex)
        {
            // Errors from queries, configuration reads or saving are shown with the raw exception
            // message under the localized error title.
            DialogService.ShowMessage(window, messages.Localize(StringTable.Get(-598180830)), ex.Message, MessageIcon.Error);
        }

        return result;
    }
}
