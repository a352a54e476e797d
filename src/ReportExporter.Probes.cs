/*
 * Builds a markup document for one year and month from the checked rows of a result list, saves it
 * as a file in a given folder and reports the outcome in a dialog. ExportReport first reads sender
 * details from configuration into a fixed header and a run of body entries. Then, for each checked
 * item, it runs a record query and, when that succeeds, a month query and a check query, appending
 * numbered entries for that record. The queries share one parameter list that is cleared before
 * each use, and each query result is freed after its fields are read. The file is written only if
 * at least one record query succeeded, and any exception is caught and shown as an error message.
 */
using App.Records;
using Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;

public sealed partial class ReportExporter
{
    /// <summary>
    /// Returns true only when at least one record was exported, any existing file at the target
    /// path was deleted and the tree was saved. owner is the parent window for every dialog shown.
    /// year and month are both parsed into a date and passed unchanged as query parameters.
    /// </summary>
    public Boolean ExportReport(Window owner, ObservableCollection<ProbeResult> items, String year, String month, String folder)
    {
        // The same tag and attribute pair is used for every body entry, so the entries differ only
        // in their label and value strings.
        String nodeTag, nodeAttribute;
        // Starts false, so the method returns false if an exception is thrown before the record
        // count is checked.
        Boolean result = false;
        try
        {
            nodeTag = StringTable.akd(-598150630);
            nodeAttribute = StringTable.akd(-598150633);
            MarkupTree tree;
            List<TreeNode> rootNodes, documentNodes, headerNodes, senderNodes, bodyNodes;
            String senderName, secondaryNumber, phone;

            // Nodes are attached as they are created, and AddNode returns the list that later
            // children are added to, so a parent's list must exist before its children are added.
            tree = new MarkupTree();
            String reportCode = StringTable.akd(-598162400);
            // Each sender setting is read through configReader.SaveEntry with null for its
            // remaining arguments. The returned strings are later written as entry values and
            // compared against string.Empty.
            senderName = configReader.SaveEntry(StringTable.akd(-598180885), null, null, null);
            String senderCode = configReader.SaveEntry(StringTable.akd(-598192009), null, null, null);
            String senderNumber = configReader.SaveEntry(StringTable.akd(-598188806), null, null, null);
            String senderType = configReader.SaveEntry(StringTable.akd(-598162370), null, null, null);
            // Secondary number, phone and office number go through StripSeparators before use,
            // both for the emptiness checks and for the written values.
            secondaryNumber = StripSeparators(configReader.SaveEntry(StringTable.akd(-598162058), null, null, null));
            phone = StripSeparators(configReader.SaveEntry(StringTable.akd(-598188247), null, null, null));
            String officeNumber = StripSeparators(configReader.SaveEntry(StringTable.akd(-598162226), null, null, null));
            String headerField1 = configReader.SaveEntry(StringTable.akd(-598162092), null, null, null);
            String headerField2 = configReader.SaveEntry(StringTable.akd(-598162210), null, null, null);
            String checkQueryText = StringTable.akd(-598162194);
            String recordQueryText = StringTable.akd(-598162262);
            String monthQueryText = StringTable.akd(-598162567);
            String headerField3 = configReader.SaveEntry(StringTable.akd(-598162488), null, null, null);
            String headerField4 = configReader.SaveEntry(StringTable.akd(-598162489), null, null, null);
            String headerField5 = configReader.SaveEntry(StringTable.akd(-598162478), null, null, null);
            // Captured once, so every entry that shows the export date uses the same moment.
            DateTime now = DateTime.Now;
            String leadingPart = String.Empty;
            String codePart = String.Empty;
            String restPart = String.Empty;
            // DateTime's constructor throws ArgumentOutOfRangeException when the parsed year is
            // outside 1 to 9999 or the month is outside 1 to 12. For example, month "13" gives 13,
            // the constructor throws, the catch block shows the message, and nothing is queried or
            // written.
            DateTime monthStart = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(month), 1);
            new DateTime(monthStart.Year, monthStart.Month, DateTime.DaysInMonth(monthStart.Year, monthStart.Month));
            // Running number for the records actually exported. It starts at 1, goes into every
            // label of the current record and is advanced only after a record query succeeds, so
            // after the loop it is one more than the exported count.
            Int32 recordNumber = 1;
            MyQuery checkData;
            MyQuery monthData;
            MyQuery record;
            // One list instance is reused for all queries and cleared before each one, so
            // parameters from an earlier query never reach a later one.
            var parameters = new List<QueryParameter>();
            // Charset and title are set before any node is added.
            tree.ParseCharset(StringTable.akd(-598150834));
            tree.SetTitle(StringTable.akd(-598150787));
            // Tree shape: one root node holds a document node, which holds a header node and a
            // body node, and the sender node sits under the header.
            rootNodes = tree.AddNode(null, new TreeNode(StringTable.akd(-598150855), null));
            documentNodes = tree.AddNode(rootNodes, new TreeNode(StringTable.akd(-598150707), null));
            headerNodes = tree.AddNode(documentNodes, new TreeNode(StringTable.akd(-598150689), null));
            tree.AddNode(headerNodes, new TreeNode(StringTable.akd(-598150661), reportCode, null));
            tree.AddNode(headerNodes, new TreeNode(StringTable.akd(-598150780), StringTable.akd(-598150740), null));
            // The phone is written here even when empty, unlike its body entry below.
            senderNodes = tree.AddNode(headerNodes, new TreeNode(StringTable.akd(-598150746), null));
            tree.AddNode(senderNodes, new TreeNode(StringTable.akd(-598150734), senderName, null));
            tree.AddNode(senderNodes, new TreeNode(StringTable.akd(-598151092), phone, null));
            bodyNodes = tree.AddNode(documentNodes, new TreeNode(StringTable.akd(-598151078), null));
            // Phone and secondary number entries are left out of the body when empty, while every
            // other header-derived entry is written even with an empty value.
            if (phone != string.Empty)
            {
                tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598162127), phone, null));
            }
            if (secondaryNumber != string.Empty)
            {
                tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161981), secondaryNumber, null));
            }
            tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598162463), senderName, null));
            // Any sender type other than the one compared string, including an empty one, selects
            // the second value.
            tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598162445), senderType == StringTable.akd(-598162555) ? StringTable.akd(-598194948) : StringTable.akd(-598183876), null));
            tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598162531), senderCode, null));
            tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598162513), senderNumber, null));
            tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598162511), headerField3, null));
            tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598162877), headerField4, null));
            tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598162859), headerField5, null));
            tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598162841), headerField2, null));
            tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598162935), officeNumber, null));
            tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598162917), senderNumber, null));
            // Written with formatter.FormatDateDotted from the time captured above, not from the
            // selected month.
            tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598162899), formatter.FormatDateDotted(now), null));
            tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598162881), headerField1, null));
            // Items are visited in collection order, so record numbers follow the list order of
            // the checked items that have a record.
            foreach (ProbeResult item in items)
            {
                if (item.Checked)
                {
                    // The record query takes only the item's Id, under one parameter name.
                    parameters.Clear();
                    QueryParameter recordParameter = new QueryParameter();
                    recordParameter.Name = StringTable.akd(-598192960);
                    recordParameter.Value = item.Id;
                    parameters.Add(recordParameter);
                    record = connection.AddQuery(recordQueryText, parameters, true);
                    // When the record query fails, the item gets no entries and no number, and the
                    // next successful record reuses this number, so numbering has no gaps.
                    if (record.Status)
                    {
                        // Each label is a fixed prefix, then the PadNumber result for the current
                        // record number with width argument 4, then a fixed suffix naming the
                        // field. For the third exported record, every label carries the PadNumber
                        // result for 3.
                        tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598162751), StripSeparators(record.FieldGet(StringTable.akd(-598193081))), null));
                        tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598162723), StripSeparators(record.FieldGet(StringTable.akd(-598192643))), null));
                        // leadingPart, codePart and restPart are shared by the three
                        // SplitLeadingCode calls, so each pair of entries must be added before the
                        // next call can change them, and leadingPart is never written to the tree.
                        // Each field is trimmed before splitting.
                        SplitLeadingCode(record.FieldGet(StringTable.akd(-598180562)).Trim(), ref leadingPart, ref codePart, ref restPart);
                        tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598162711), codePart, null));
                        tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598162715), restPart, null));
                        SplitLeadingCode(record.FieldGet(StringTable.akd(-598212024)).Trim(), ref leadingPart, ref codePart, ref restPart);
                        tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598162703), codePart, null));
                        tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598162803), restPart, null));
                        SplitLeadingCode(record.FieldGet(StringTable.akd(-598192388)).Trim(), ref leadingPart, ref codePart, ref restPart);
                        tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598162791), codePart, null));
                        tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598162795), restPart, null));
                        // These two fields are copied without any formatting or emptiness check.
                        tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598162783), record.FieldGet(StringTable.akd(-598192598)), null));
                        tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598162755), record.FieldGet(StringTable.akd(-598163127)), null));
                        // This date is written through FormatDateDotted with no year-1 check,
                        // unlike the month dates below.
                        tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598163129), formatter.FormatDateDotted(record.FieldGetDate(StringTable.akd(-598192612))), null));
                        tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598163117), record.FieldGet(StringTable.akd(-598163089)), null));
                        // The month query reuses the cleared list with the item's Id plus the raw
                        // year and month strings passed to this method.
                        parameters.Clear();
                        QueryParameter idParameter = new QueryParameter();
                        idParameter.Name = StringTable.akd(-598163075);
                        idParameter.Value = item.Id;
                        parameters.Add(idParameter);
                        QueryParameter yearParameter = new QueryParameter();
                        yearParameter.Name = StringTable.akd(-598163189);
                        yearParameter.Value = year;
                        parameters.Add(yearParameter);
                        QueryParameter monthParameter = new QueryParameter();
                        monthParameter.Name = StringTable.akd(-598163175);
                        monthParameter.Value = month;
                        parameters.Add(monthParameter);
                        monthData = connection.AddQuery(monthQueryText, parameters, true);
                        // If the month query fails, the record keeps only its record-level entries
                        // but still uses up its number.
                        if (monthData.Status)
                        {
                            // The check query runs only after the month query succeeds and needs
                            // just the item's Id.
                            parameters.Clear();
                            QueryParameter checkParameter = new QueryParameter();
                            checkParameter.Name = StringTable.akd(-598163177);
                            checkParameter.Value = item.Id;
                            parameters.Add(checkParameter);
                            checkData = connection.AddQuery(checkQueryText, parameters, true);
                            // The flag entry is added only when the check succeeds and its numeric
                            // field is at least 3.0. For example, 2.5 adds nothing, while 3.0 adds
                            // the entry with the same fixed value used by the two flag entries
                            // further down.
                            if (checkData.Status && checkData.FieldGetDouble(StringTable.akd(-598179961)) >= 3.0)
                            {
                                tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598163163), StringTable.akd(-598163151), null));
                            }
                            // Freed here because nothing later reads it, and freed even when its
                            // status was false.
                            checkData.FreeQuery();
                            // This month field is always written when the month query succeeds,
                            // even if empty.
                            tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598162999), monthData.FieldGet(StringTable.akd(-598163003)), null));
                            // A date whose year is 1, the year of default(DateTime) and
                            // DateTime.MinValue, is treated as absent and its entry is omitted.
                            // The same test guards each date field below.
                            if (monthData.FieldGetDate(StringTable.akd(-598162989)).Year != 1)
                            {
                                tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598162975), formatter.FormatDateDotted(monthData.FieldGetDate(StringTable.akd(-598162989))), null));
                            }
                            if (monthData.FieldGetDate(StringTable.akd(-598162945)).Year != 1)
                            {
                                tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598163059), formatter.FormatDateDotted(monthData.FieldGetDate(StringTable.akd(-598162945))), null));
                            }
                            if (monthData.FieldGetDate(StringTable.akd(-598163045)).Year != 1)
                            {
                                tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598163031), formatter.FormatDateDotted(monthData.FieldGetDate(StringTable.akd(-598163045))), null));
                            }
                            if (monthData.FieldGetDate(StringTable.akd(-598163033)).Year != 1)
                            {
                                tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598163019), formatter.FormatDateDotted(monthData.FieldGetDate(StringTable.akd(-598163033))), null));
                            }
                            // Text fields are written only when non-empty, and each field is read
                            // twice, once for the test and once for the value.
                            if (monthData.FieldGet(StringTable.akd(-598163389)) != string.Empty)
                            {
                                tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598163375), monthData.FieldGet(StringTable.akd(-598163389)), null));
                            }
                            if (monthData.FieldGet(StringTable.akd(-598163345)) != string.Empty)
                            {
                                tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598163331), monthData.FieldGet(StringTable.akd(-598163345)), null));
                            }
                            if (monthData.FieldGet(StringTable.akd(-598163445)) != string.Empty)
                            {
                                tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598163431), monthData.FieldGet(StringTable.akd(-598163445)), null));
                            }
                            if (monthData.FieldGet(StringTable.akd(-598163433)) != string.Empty)
                            {
                                tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598163419), monthData.FieldGet(StringTable.akd(-598163433)), null));
                            }
                            // Numeric fields are written only when nonzero, formatted by
                            // formatter.FormatFixed with 0 as its second argument, so a value of
                            // exactly 0.0 is skipped.
                            if (monthData.FieldGetDouble(StringTable.akd(-598163405)) != 0.0)
                            {
                                tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598163263), formatter.FormatFixed(monthData.FieldGetDouble(StringTable.akd(-598163405)), 0), null));
                            }
                            if (monthData.FieldGetDouble(StringTable.akd(-598163233)) != 0.0)
                            {
                                tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598163219), formatter.FormatFixed(monthData.FieldGetDouble(StringTable.akd(-598163233)), 0), null));
                            }
                            if (monthData.FieldGetDate(StringTable.akd(-598163205)).Year != 1)
                            {
                                tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598163319), formatter.FormatDateDotted(monthData.FieldGetDate(StringTable.akd(-598163205))), null));
                            }
                            if (monthData.FieldGetDate(StringTable.akd(-598163321)).Year != 1)
                            {
                                tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598163307), formatter.FormatDateDotted(monthData.FieldGetDate(StringTable.akd(-598163321))), null));
                            }
                            // A flag entry is added only when the field equals one specific
                            // string, so any other value, including an empty one, adds nothing.
                            if (monthData.FieldGet(StringTable.akd(-598163293)) == StringTable.akd(-598180542))
                            {
                                tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598163279), StringTable.akd(-598163151), null));
                            }
                            if (monthData.FieldGet(StringTable.akd(-598155441)) == StringTable.akd(-598180542))
                            {
                                tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598155427), StringTable.akd(-598163151), null));
                            }
                            if (monthData.FieldGetDate(StringTable.akd(-598155413)).Year != 1)
                            {
                                tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598155399), formatter.FormatDateDotted(monthData.FieldGetDate(StringTable.akd(-598155413))), null));
                            }
                            if (monthData.FieldGetDate(StringTable.akd(-598155401)).Year != 1)
                            {
                                tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598155515), formatter.FormatDateDotted(monthData.FieldGetDate(StringTable.akd(-598155401))), null));
                            }
                            if (monthData.FieldGetDate(StringTable.akd(-598155501)).Year != 1)
                            {
                                tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598155487), formatter.FormatDateDotted(monthData.FieldGetDate(StringTable.akd(-598155501))), null));
                            }
                            if (monthData.FieldGetDate(StringTable.akd(-598155457)).Year != 1)
                            {
                                tree.AddNode(bodyNodes, new TreeNode(nodeTag, nodeAttribute, StringTable.akd(-598161949) + formatter.PadNumber(recordNumber, 4) + StringTable.akd(-598155315), formatter.FormatDateDotted(monthData.FieldGetDate(StringTable.akd(-598155457))), null));
                            }
                        }
                        // Advanced whenever the record query succeeded, whether or not the month
                        // query did.
                        recordNumber += 1;
                        // monthData is freed after the counter update and before record, so
                        // queries are freed in reverse order of creation. It is freed even when
                        // its status was false.
                        monthData.FreeQuery();
                    }
                    // Freed whether or not the record query succeeded.
                    record.FreeQuery();
                }
            }
            // True when at least one record was exported. For example, two successful records
            // leave recordNumber at 3, so result is true and the message below reports 2.
            result = recordNumber > 1;
            if (result)
            {
                String filePath;
                // The file name comes from a format string filled with the report code, the year
                // and month strings, and the sender name passed through formatter.ConvertSymbols.
                // Path.Combine joins it to the folder.
                filePath = Path.Combine(folder, String.Format(StringTable.akd(-598162348), reportCode, year, month, formatter.ConvertSymbols(senderName)));
                // An existing file is removed first. If removal fails, the save is not attempted
                // and the delete-failure message is shown.
                result = FileSystemHelper.TryDeleteFile(filePath);
                if (result)
                {
                    // SaveFile is called with true as its second argument, and its result decides
                    // between the success and error messages.
                    result = tree.SaveFile(filePath, true);
                    if (result)
                    {
                        // The count shown is recordNumber minus 1, the number of exported records,
                        // followed by the full file path.
                        DialogService.ShowMessage(owner, messages.Localize(StringTable.akd(-598180837)), String.Format(messages.Localize(StringTable.akd(-598162306)), recordNumber - 1, filePath), MessageIcon.Information);
                    }
                    else
                    {
                        DialogService.ShowMessage(owner, messages.Localize(StringTable.akd(-598180830)), String.Format(messages.Localize(StringTable.akd(-598161440)), filePath), MessageIcon.Error);
                    }
                }
                else
                {
                    DialogService.ShowMessage(owner, messages.Localize(StringTable.akd(-598180830)), String.Format(messages.Localize(StringTable.akd(-598161528)), filePath), MessageIcon.Error);
                }
            }
            else
            {
                // With no exported records, no file is deleted or written and a warning is shown,
                // and result stays false.
                DialogService.ShowMessage(owner, messages.Localize(StringTable.akd(-598162429)), messages.Localize(StringTable.akd(-598162415)), MessageIcon.Warning);
            }
        }
        catch (Exception exception)
        {
            // The dialog shows only the exception's message, and result keeps whatever value it
            // held when the exception was thrown.
            DialogService.ShowMessage(owner, messages.Localize(StringTable.akd(-598180830)), exception.Message, MessageIcon.Error);
        }
        return result;
    }
}
