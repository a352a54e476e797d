/*
 * Imports one month of time records into the application database from a source chosen in this
 * window. The source is either an Excel workbook read through COM automation or a source opened
 * through Shared.MyConnect, and its sheets or tables are listed as checkable items. LoadSettings
 * restores the stored path and both combo boxes. LoadSheets fills sheetItems and sets
 * isExcelSource, which OnRunClick uses to pick ImportFromExcel or ImportFromDatabase. Both imports
 * use one transaction on the shared dbConnection, match each checked name to a row from
 * employeeQuery, and write day, work, day-entry and monthly-total rows unless matching rows
 * already exist. The final value of the integer retVal decides between Commit and Rollback for the
 * whole batch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Windows;

namespace App.Records
{
    public sealed partial class ExcelExportWindow : BaseWindow
    {
        /// <summary>
        /// Code table scanned by TryMapAbsenceCode. Column 0 is compared with the code read from a
        /// cell or source field. Column 1 is the code stored in the day row or in
        /// ApplyAbsenceType's target field. Column 2 is the document code passed to InsertDayEntry.
        /// The scan stops at the first match, so if two rows shared a column-0 value only the
        /// earlier row would ever apply. In most rows the last two columns are equal; the sixth row
        /// is the one whose stored and entry codes differ.
        /// </summary>
        private static readonly string[][] absenceCodes =
        {
            new[] { StringTable.akd(-598101203), "cd4faec0e65c9caec3d77efed603e6a353144f8d9d19a459c8bd1fd2d5e69761", "cd4faec0e65c9caec3d77efed603e6a353144f8d9d19a459c8bd1fd2d5e69761" },
            new[] { StringTable.akd(-598101212), StringTable.akd(-598201556), StringTable.akd(-598201556) },
            new[] { StringTable.akd(-598101186), StringTable.akd(-598200414), StringTable.akd(-598200414) },
            new[] { StringTable.akd(-598101047), StringTable.akd(-598201774), StringTable.akd(-598201774) },
            new[] { StringTable.akd(-598101053), StringTable.akd(-598201774), StringTable.akd(-598201774) },
            new[] { StringTable.akd(-598101028), StringTable.akd(-598201444), StringTable.akd(-598200414) },
            new[] { StringTable.akd(-598101034), StringTable.akd(-598101024), StringTable.akd(-598101024) },
            new[] { StringTable.akd(-598100997), StringTable.akd(-598101006), StringTable.akd(-598101006) },
            new[] { StringTable.akd(-598101107), StringTable.akd(-598172318), StringTable.akd(-598172318) },
            new[] { StringTable.akd(-598101113), StringTable.akd(-598172415), StringTable.akd(-598172415) },
            new[] { StringTable.akd(-598101103), StringTable.akd(-598201410), StringTable.akd(-598201410) },
            new[] { StringTable.akd(-598170547), StringTable.akd(-598196934), StringTable.akd(-598196934) },
            new[] { StringTable.akd(-598170201), StringTable.akd(-598115799), StringTable.akd(-598115799) },
            new[] { StringTable.akd(-598101078), StringTable.akd(-598119034), StringTable.akd(-598119034) },
            new[] { StringTable.akd(-598101084), StringTable.akd(-598201836), StringTable.akd(-598201836) },
            new[] { StringTable.akd(-598101058), StringTable.akd(-598172213), StringTable.akd(-598172213) },
            new[] { StringTable.akd(-598101429), StringTable.akd(-598201737), StringTable.akd(-598201737) },
            new[] { StringTable.akd(-598101436), StringTable.akd(-598101410), StringTable.akd(-598101410) }
        };

        // Source field, sheet column and code of each monthly total
        private static readonly string[][] monthTotals =
        {
            new[] { StringTable.akd(-598101388), StringTable.akd(-598194769), StringTable.akd(-598116052) },
            new[] { StringTable.akd(-598101490), StringTable.akd(-598180484), StringTable.akd(-598116039) },
            new[] { StringTable.akd(-598101480), StringTable.akd(-598200993), StringTable.akd(-598116046) },
            new[] { StringTable.akd(-598101486), StringTable.akd(-598201720), StringTable.akd(-598128650) },
            new[] { StringTable.akd(-598101460), StringTable.akd(-598101611), StringTable.akd(-598115858) },
            new[] { StringTable.akd(-598101466), StringTable.akd(-598101587), StringTable.akd(-598116083) },
            new[] { StringTable.akd(-598101456), StringTable.akd(-598101595), StringTable.akd(-598115984) }
        };

        /// <summary>
        /// Month entries bound to monthCombo. Both imports take SelectedIndex + 1 as the month
        /// number and the first three characters of the selected item's Desc as the month label.
        /// The list therefore has to be in calendar order, and every Desc needs at least three
        /// characters, or Substring throws and the import's catch rolls back the transaction.
        /// </summary>
        private List<LookupItem> monthItems;
        /// <summary>
        /// Entries bound to periodCombo. The selected value, cast to string, becomes typeCode,
        /// which is written into every day, work, day-entry and total row. It is also part of the
        /// existence checks in InsertDayEntry and InsertMonthTotal, so a different selection
        /// creates separate entries and totals for the same month.
        /// </summary>
        private List<LookupItem> periodItems;
        /// <summary>
        /// Shared connection taken from the application's shared values. Every lookup, insert,
        /// commit and rollback against the target database goes through it. The source tables in
        /// the database path are read through a separate Shared.MyConnect that each method opens
        /// itself.
        /// </summary>
        private readonly Shared.MyConnect dbConnection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
        private readonly CommonHelpers helpers = new CommonHelpers();
        /// <summary>
        /// Every dialog title and message passes through Localize, including the format strings
        /// that later receive the sheet or table name as {0}.
        /// </summary>
        private readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue("bfb20b2950df58fdad2a6de395b8928b11cc0a827a4a17b7c33c0f641f02b26ea97ce5b398595bec309d4e40415f6574"));
        /// <summary>
        /// Settings and lookup helper. SaveEntry is called with three nulls where its return is
        /// used as a stored value, and with a value where OnBrowseClick stores the chosen file name
        /// under the same key. LookupValue, QueryTrimmedField and ReadQueryValue read values inside
        /// the import transaction.
        /// </summary>
        private readonly ReportBuilder reportBuilder = new ReportBuilder();
        /// <summary>
        /// Sheet or table names shown in sheetList. Every new item starts checked, and both imports
        /// skip unchecked items. ImportFromExcel uses a name unchanged as the worksheet key, and
        /// ImportFromDatabase puts it unchanged into the source selects. Both also pass a cleaned
        /// form as the code looked up by employeeQuery.
        /// </summary>
        private ObservableCollection<CheckableItem> sheetItems = new ObservableCollection<CheckableItem>();
        /// <summary>
        /// Chooses the import path in OnRunClick. It starts true and is only recomputed in
        /// LoadSheets, so the Excel path runs when the stored path did not exist at start-up. A
        /// failure while listing Excel sheets sets it to false.
        /// </summary>
        private bool isExcelSource = true;

        /// <summary>
        /// Owner is set to the calling window b before InitializeComponent. Show runs before
        /// LoadSettings, so the window is already on screen while the stored path is checked and
        /// the sheet names are read, which for a workbook means starting Excel through COM.
        /// </summary>
        public ExcelExportWindow(Window b)
        {
            Owner = b;
            InitializeComponent();
            this.Show();
            LoadSettings();
        }

        /// <summary>
        /// Restores the stored source path into folderBox.Header, binds both combo boxes and
        /// selects their initial items through FindItemIndex with an exact match. The sheet or
        /// table list is loaded only when that path names an existing file; otherwise sheetItems
        /// stays empty and isExcelSource keeps its initial true.
        /// </summary>
        private void LoadSettings()
        {
            folderBox.Header = reportBuilder.SaveEntry("f617a6e4db099357a31f8a9f170baf1c22f427a43b19cc789d9c0db985964ccac0a1c4275098d319cfd7d0f1ec3383219258bdccecd0b81a5ee42c1d7c504a6ea", null, null, null);
            monthItems = reportBuilder.GetMonthItems();
            periodItems = reportBuilder.BuildChoiceOptions(false);
            monthCombo.ItemsSource = monthItems;
            monthCombo.SelectedIndex = helpers.FindItemIndex("cd4faec0e65c9caec3d77efed603e6a353144f8d9d19a459c8bd1fd2d5e69761", monthItems, MatchMode.Exact);
            periodCombo.ItemsSource = periodItems;
            periodCombo.SelectedIndex = helpers.FindItemIndex("3260ed7a46549589f10c72a3ffe07074e62a96c1ba2c9a3a4c6f906544371f50", periodItems, MatchMode.Exact);
            // The existence check keeps a stale stored path from being opened at start-up. Without
            // it, LoadSheets would try to open the file and show an error message as soon as the
            // window appears.
            if (FileSystemHelper.TryFileExists((string)folderBox.Header))
            {
                LoadSheets((string)folderBox.Header);
            }
        }

        /// <summary>
        /// Fills sheetItems from the source at path b. A second stored setting, compared with a
        /// fixed value, decides whether the source is read as an Excel workbook or opened through
        /// Shared.MyConnect. The outcome is kept in isExcelSource for OnRunClick. Errors in either
        /// branch are shown in a message box instead of propagating to the caller.
        /// </summary>
        private void LoadSheets(string b)
        {
            isExcelSource = reportBuilder.SaveEntry("a84b2dde5f595270131c2f98b9660cbfada36b4448e1512a42acc7c6bcb8f0769c0843de4b51a2c280dcf4829793b30c", null, null, null) == "6d14ae2ee13449488eb405b43c1ef48d13e6dcd8ce26a81a360dccd352dbec80ebde6fe59efa900238b182281d8b0d73";
            if (isExcelSource)
            {
                try
                {
                    // The list is cleared and bound before Excel starts. A failure part way
                    // through leaves an empty or partial list rather than names left over from an
                    // earlier source.
                    sheetItems.Clear();
                    sheetList.ItemsSource = sheetItems;
                    // Creates the COM object registered under this CLSID and casts it to
                    // ExcelApplication. A null result shows an error message and ends the method
                    // with the list still empty.
                    ExcelApplication excelApp = (ExcelApplication)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
                    if (excelApp == null)
                    {
                        DialogService.ShowMessage(this, localizer.Localize("c3dffe406f3a121a4ada775387d268a71ba3b100dde02e9c7f75504db2f73a75"), localizer.Localize("cdc3ef3e9790e757329d977c7a2265c63c286b43c3e49c20e36b1e6ec760b8ee"), MessageIcon.Error);
                        return;
                    }
                    ((ExcelApplication2)excelApp).DisplayAlerts = false;
                    // With alerts already turned off, the workbook opens read-only (the third
                    // argument is true). Every worksheet is added as a checked item in workbook
                    // order, and its name is later used by ImportFromExcel to find the same sheet
                    // again.
                    foreach (Microsoft.Office.Interop.Excel.Worksheet xlSheet in ((ExcelApplication2)excelApp).Workbooks.Open(b, 0, true, 5, string.Empty, string.Empty, true, ExcelConstants.xlWindows, "\t", false, false, 0, true, 1, 0).Worksheets)
                    {
                        sheetItems.Add(new CheckableItem { Checked = true, Name = xlSheet.Name });
                    }

                    ((ExcelApplication2)excelApp).Workbooks.Close();
                    ((ExcelApplication2)excelApp).Quit();
                    // The ObservableCollection has already notified the list on each Add, so this
                    // assignment sets the same instance again.
                    sheetList.ItemsSource = sheetItems;
                }
                catch (Exception excep)
                {
                    // If the sheets cannot be listed, isExcelSource is switched off. A later Run
                    // then takes the database import with the same path in folderBox.Header.
                    isExcelSource = false;
                    DialogService.ShowMessage(this, localizer.Localize("c3dffe406f3a121a4ada775387d268a71ba3b100dde02e9c7f75504db2f73a75"), excep.Message, MessageIcon.Error);
                }
            }
            else
            {
                try
                {
                    // This branch takes the path from the stored setting rather than from b. The
                    // two are the same when called from LoadSettings or OnBrowseClick, because
                    // OnBrowseClick stores the file name before calling LoadSheets.
                    Shared.MyConnect myConn = new Shared.MyConnect("20c8caf7517168be1c9b420bda3e1468097edd667a88de48f12d30f882da7e43", string.Empty, reportBuilder.SaveEntry("f617a6e4db099357a31f8a9f170baf1c22f427a43b19cc789d9c0db985964ccac0a1c4275098d319cfd7d0f1ec3383219258bdccecd0b81a5ee42c1d7c504a6ea", null, null, null), string.Empty, string.Empty, reportBuilder.SaveEntry("dbbc1cb9dfb1386ec5d35ddb64c70b209a2fef50ddfc9a1d84d9f01a57efb4035bebf6de3331474f04a67c683689bfed", null, null, null));
                    myConn.Connect(string.Empty, string.Empty, string.Empty, string.Empty);
                    sheetItems.Clear();
                    // When Tables is null the list stays cleared, and the source is still
                    // disconnected below.
                    if (myConn.Tables != null)
                    {
                        foreach (Shared.DatabaseTable dbTable in myConn.Tables)
                        {
                            // Each table becomes a checked item. ImportFromDatabase uses the name
                            // as it is in its source selects and a cleaned form of it as the code
                            // lookup.
                            sheetItems.Add(new CheckableItem { Checked = true, Name = dbTable.Table });
                        }
                        sheetList.ItemsSource = sheetItems;
                    }
                    myConn.Disconnect();
                }
                catch (Exception excep)
                {
                    DialogService.ShowMessage(this, localizer.Localize("c3dffe406f3a121a4ada775387d268a71ba3b100dde02e9c7f75504db2f73a75"), excep.Message, MessageIcon.Error);
                }
            }
        }

        /// <summary>
        /// Asks for a new source file, starting in the folder of the stored path. It then stores
        /// and shows the chosen name and reloads the sheet or table list. Any exception, for
        /// example from the dialog or from reading settings, is shown as an error message.
        /// </summary>
        private void OnBrowseClick(object b, RoutedEventArgs e)
        {
            try
            {
                string directory = reportBuilder.SaveEntry("f617a6e4db099357a31f8a9f170baf1c22f427a43b19cc789d9c0db985964ccac0a1c4275098d319cfd7d0f1ec3383219258bdccecd0b81a5ee42c1d7c504a6ea", null, null, null);
                // A stored path shorter than two characters, including an empty one, falls back to
                // a fixed starting folder string.
                if (directory.Length < 2)
                {
                    directory = "fc1298566fa6";
                }
                else
                {
                    // Cuts the stored path at its last backslash to keep only the folder, so
                    // C:\Data\hours.xls gives C:\Data. A path with no backslash is used whole.
                    int lastPos = directory.LastIndexOf('\\');
                    directory = lastPos < 0 ? directory : directory.Substring(0, lastPos);
                }
                string fileName = DialogService.PromptInput(this, directory, "4d4a0186679182a49dd2a2fc2e4f0de4bb290478a063", localizer.Localize("144305284cf22a265d68f61176d935203b286c427494d05750af8b4ff3c617ff"), true);
                // Only a non-empty result is stored and loaded. An empty return leaves the current
                // path, the stored setting and the list as they were.
                if (fileName != string.Empty)
                {
                    folderBox.Header = fileName;
                    // Writes the same key that LoadSettings and LoadSheets read, so later reads of
                    // that key return this file name.
                    reportBuilder.SaveEntry("f617a6e4db099357a31f8a9f170baf1c22f427a43b19cc789d9c0db985964ccac0a1c4275098d319cfd7d0f1ec3383219258bdccecd0b81a5ee42c1d7c504a6ea", "cf96cce98046ab5a9243f58d1ce0c347c4c98ca59b1b", fileName, null);
                    LoadSheets(fileName);
                }
            }
            catch (Exception excep)
            {
                DialogService.ShowMessage(this, localizer.Localize("c3dffe406f3a121a4ada775387d268a71ba3b100dde02e9c7f75504db2f73a75"), excep.Message, MessageIcon.Error);
            }
        }

        /// <summary>
        /// Hands the current path to Process.Start, which opens it with the program the shell
        /// associates with it. An empty path or a missing file raises an exception, which is shown
        /// as an error message.
        /// </summary>
        private void OnOpenClick(object b, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start((string)folderBox.Header);
            }
            catch (Exception excep)
            {
                DialogService.ShowMessage(this, localizer.Localize("c3dffe406f3a121a4ada775387d268a71ba3b100dde02e9c7f75504db2f73a75"), excep.Message, MessageIcon.Error);
            }
        }

        /// <summary>
        /// Runs the import that matches the source kind set by the last LoadSheets call, or the
        /// Excel import when the sheet list was never loaded.
        /// </summary>
        private void OnRunClick(object b, RoutedEventArgs e)
        {
            if (isExcelSource)
            {
                ImportFromExcel();
            }
            else
            {
                ImportFromDatabase();
            }
        }

        /// <summary>
        /// Imports the chosen month from source tables read through Shared.MyConnect. For each
        /// checked table it finds the matching employeeQuery row and walks the source rows as
        /// consecutive days from day 1. For each date with no existing rows it writes a day row and
        /// a work row, then adds monthly totals from a second select. retVal starts at 1 and must
        /// stay above 0. Any result of 0 or less stops further writes and ends in a rollback, as do
        /// a failed source connection and any exception.
        /// </summary>
        private void ImportFromDatabase()
        {
            Shared.MyQuery dayQuery, employeeQuery;
            // The transaction is opened outside the try block so that the catch block can still
            // roll it back.
            DbTransaction transaction = dbConnection.BeginTransaction();

            try
            {
                int retVal, day, defaultBreak, month;
                string typeCode, yearText, monthText, userCode, rateText, selectSql;
                string startField, endField, noteField, startTime, endTime, storedCode, entryCode;
                DateTime ddate;
                bool def, insertRow;
                double docPriceDoc;
                Shared.MyQuery totalsQuery, sourceQuery, workQuery, priceQuery;
                Shared.MyConnect myConn;
                List<QueryParameter> args;
                // Format strings for the source selects. The per-day select receives the table
                // name, the number 3 and the month label as {0}, {1} and {2}. The totals select
                // receives only the table name.
                string selectFormat = StringTable.akd(-598100463);
                string selectAllFormat = StringTable.akd(-598100334);
                // Names of stored queries run on dbConnection. The holiday, work, day and total
                // queries each serve first as an existence check and then as the row buffer that
                // is inserted.
                string employeeQueryName = "6cb80a9cafc2bc5e7fe07f0f80bcc10aed159dca44789e3be0977ab2b80f197e860b13df86a81d";
                string holidayQueryName = "f9c8b60888a5e3f6ef163ffae251e63bc1f27f0bd686f411fc1386054cdd75a906b7bbe254b6e72b1bb86e0aa9";
                string workQueryName = "1b7b454ad87b97126498b67310e2cd33a1f07aa52a2b6035a421b52bf159ab85ac0f316b8d0f8e2b3c2d6681";
                string priceQueryName = "27a165e49ac61e61b3add0167dc1fd3c0c13f83373f81ebd9cd85402b9bf";
                string dayQueryName = StringTable.akd(-598100961);
                string totalQueryName = StringTable.akd(-598139389);

                args = new List<QueryParameter>();
                // The year comes from the target database inside the transaction and is later
                // parsed for every date. A value that does not give a valid year makes new
                // DateTime throw, and the catch then rolls back the transaction.
                yearText = reportBuilder.QueryTrimmedField(transaction, StringTable.akd(-598187662), null);
                // Default break in minutes. CalculateWorkTime takes it off only when def is true
                // and the row's own break value is not positive.
                defaultBreak = helpers.ParseIntOrZero(reportBuilder.LookupValue("c955c8b766efd56ebde77f49dba1fb49bf4858daf999139382876b474d5e38b614", transaction));
                month = monthCombo.SelectedIndex + 1;
                // Upper-case three-character month label for the per-day select; a Desc beginning
                // with Mar gives MAR.
                string monthCode = ((LookupItem)monthCombo.SelectedItem).Desc.Substring(0, 3).ToUpper();
                typeCode = (string)periodCombo.SelectedValue;
                docPriceDoc = 0;
                // retVal starts positive so that the first day loop can run. It is then
                // overwritten by every Insert, InsertDayEntry and InsertMonthTotal call.
                retVal = 1;

                // Opens the source named in folderBox.Header. Here the second stored value is read
                // through QueryTrimmedField inside the transaction, where LoadSheets used
                // SaveEntry.
                myConn = new Shared.MyConnect("20c8caf7517168be1c9b420bda3e1468097edd667a88de48f12d30f882da7e43", string.Empty, (string)folderBox.Header, string.Empty, string.Empty, reportBuilder.QueryTrimmedField(transaction, "dbbc1cb9dfb1386ec5d35ddb64c70b209a2fef50ddfc9a1d84d9f01a57efb4035bebf6de3331474f04a67c683689bfed", null));
                myConn.Connect(string.Empty, string.Empty, string.Empty, string.Empty);

                // If the source cannot be opened, the transaction is rolled back without any
                // message.
                if (myConn.Status)
                {
                    // Month number passed through PadNumber with width 2; it is used as the month
                    // key in day entries and totals.
                    monthText = helpers.PadNumber(monthCombo.SelectedIndex + 1, 2);
                    foreach (CheckableItem tableN in sheetItems)
                    {
                        if (tableN.Checked)
                        {
                            // Cleans the table name into the code looked up by employeeQuery:
                            // quotes and dollar signs become spaces, the ends are trimmed and tabs
                            // are removed. For example, 'AB12$' gives AB12. Spaces inside the name
                            // stay, and the raw name is still used in the source selects.
                            userCode = tableN.Name.Replace('\'', ' ');
                            userCode = userCode.Replace('$', ' ').Trim();
                            userCode = userCode.Replace("\t", string.Empty);

                            // args is shared by every query in the loop and cleared before each
                            // one, so parameters from an earlier query never carry over.
                            args.Clear();
                            AddParameter(args, "BDT", yearText);
                            AddParameter(args, "USERCODE", userCode);

                            employeeQuery = dbConnection.AddQuery(transaction, employeeQueryName, args, true);
                            // When no row matches the code, the table is skipped with a warning
                            // and retVal is left as it was. The other tables can then still be
                            // written and committed.
                            if (employeeQuery.Status)
                            {
                                // The per-day select is built from the raw table name, the fixed 3
                                // and the upper-case month label.
                                selectSql = string.Format(selectFormat, tableN.Name, 3, monthCode);

                                // The source select runs on myConn with an empty parameter list.
                                // Its Status tells whether any row came back.
                                sourceQuery = myConn.AddQuery(selectSql, new List<QueryParameter>(), true);

                                if (sourceQuery.Status)
                                {
                                    // A particular value of this employeeQuery field selects the
                                    // first of two ways of filling day rows. Only for that value
                                    // is a price read, and it is written to the day row further
                                    // down.
                                    if (employeeQuery.FieldGet("3d69292c66f67991bfeee9") == StringTable.akd(-598180484))
                                    {
                                        args.Clear();
                                        AddParameter(args, "3b937ba836729383845ffc14", employeeQuery.FieldGet("679235f91f70b566aadf2dc8553305c71d"));

                                        // The price comes from priceQueryName, keyed by another
                                        // employeeQuery field; with no matching row it is 0.
                                        priceQuery = dbConnection.AddQuery(transaction, priceQueryName, args, true);

                                        if (priceQuery.Status)
                                        {
                                            docPriceDoc = priceQuery.FieldGetDouble("ab49b0529363f99fe47");
                                        }
                                        else
                                        {
                                            docPriceDoc = 0;
                                        }

                                        dbConnection.FreeQuery(priceQuery);
                                    }

                                    // Source rows are taken as consecutive days starting at 1, one
                                    // row per calendar day in order. Skip moves to the next row
                                    // only while retVal stays positive. If the source has more
                                    // rows than the month has days, new DateTime throws on the
                                    // first extra day and the catch rolls back everything.
                                    day = 1;
                                    while (sourceQuery.Status && retVal > 0)
                                    {
                                        insertRow = true;
                                        ddate = new DateTime(helpers.ParseIntOrZero(yearText), month, day);

                                        // Dates for which HasDate is false get no query and no
                                        // insert, but they still use up one source row, since day
                                        // and Skip advance regardless.
                                        if (helpers.HasDate(ddate))
                                        {
                                            args.Clear();
                                            AddParameter(args, "1ec3378c608c79bf3b", employeeQuery.FieldGet("671b086f0474cf2cdf9a17"));
                                            AddParameter(args, "3513e8876951658ce8a5c4", helpers.FormatDateSlashed(ddate));
                                            // Looks for an existing day row and an existing work
                                            // row for this date and id. Both queries are reused
                                            // below as the buffers that are filled and inserted.
                                            dayQuery = dbConnection.AddQuery(transaction, holidayQueryName, args, true);

                                            args.Clear();
                                            AddParameter(args, "191ac2665f636864bd037c83de19c209", employeeQuery.FieldGet("671b086f0474cf2cdf9a17"));
                                            AddParameter(args, "dc9c450add1b877cb904e79c7b36", helpers.FormatDateSlashed(ddate));
                                            workQuery = dbConnection.AddQuery(transaction, workQueryName, args, true);

                                            // Only a date with neither row present is written, so
                                            // running the import again for the same month leaves
                                            // the days already stored as they are.
                                            if (!dayQuery.Status && !workQuery.Status)
                                            {
                                                // def tells CalculateWorkTime whether to take off a
                                                // break. It stays false for the work row and can
                                                // only be set from optionCheckBox inside the cascade
                                                // below.
                                                def = false;

                                                // The work row's times come from the source's own
                                                // start and end fields, turned into clock text by
                                                // NormalizeTime; blank or unreadable values become
                                                // empty strings.
                                                startTime = NormalizeTime(sourceQuery.FieldGet(StringTable.akd(-598100845)));
                                                endTime = NormalizeTime(sourceQuery.FieldGet(StringTable.akd(-598100822)));

                                                // ClearFieldsInfo resets the buffer the existence
                                                // query left behind before the new values are put.
                                                workQuery.ClearFieldsInfo();
                                                workQuery.FieldPut("191ac2665f636864bd037c83de19c209", employeeQuery.FieldGet("671b086f0474cf2cdf9a17"));
                                                workQuery.FieldPut("dc9c450add1b877cb904e79c7b36", helpers.FormatDateSlashed(ddate));
                                                workQuery.FieldPut(StringTable.akd(-598153845), startTime);
                                                workQuery.FieldPut(StringTable.akd(-598153832), endTime);
                                                workQuery.FieldPut(StringTable.akd(-598100827), typeCode);
                                                workQuery.FieldPut(StringTable.akd(-598100814), employeeQuery.FieldGet(StringTable.akd(-598131612)));
                                                workQuery.FieldPut(StringTable.akd(-598101181), employeeQuery.FieldGet("679235f91f70b566aadf2dc8553305c71d"));
                                                // Worked hours for the work row. CalculateWorkTime
                                                // receives an empty plan and def false, so no break
                                                // is taken off and the result is the plain span from
                                                // start to end. The two-decimal text is parsed back
                                                // by ParseDoubleInvariant and stored with 2
                                                // decimals.
                                                workQuery.FieldPut(StringTable.akd(-598101168), helpers.ParseDoubleInvariant(CalculateWorkTime(startTime, endTime, string.Empty, employeeQuery.FieldGetDouble(StringTable.akd(-598200968)), def, (int)employeeQuery.FieldGetDouble(StringTable.akd(-598131238)), defaultBreak)), 2, false);
                                                workQuery.FieldPut(StringTable.akd(-598101151), employeeQuery.FieldGet(StringTable.akd(-598201656)));

                                                // The day row starts with its key fields and a fixed
                                                // value in one field. The branches below add the
                                                // code and the times, and some of them later
                                                // overwrite that fixed value with an employeeQuery
                                                // field.
                                                dayQuery.ClearFieldsInfo();
                                                dayQuery.FieldPut("1ec3378c608c79bf3b", employeeQuery.FieldGet("671b086f0474cf2cdf9a17"));
                                                dayQuery.FieldPut("3513e8876951658ce8a5c4", helpers.FormatDateSlashed(ddate));
                                                dayQuery.FieldPut(StringTable.akd(-598200493), "cd4faec0e65c9caec3d77efed603e6a353144f8d9d19a459c8bd1fd2d5e69761");

                                                // Same test as for the price. These rows get a fixed
                                                // code when the source start field is blank.
                                                // Otherwise they get times from the second pair of
                                                // source fields together with the price and the
                                                // worked hours.
                                                if (employeeQuery.FieldGet("3d69292c66f67991bfeee9") == StringTable.akd(-598180484))
                                                {
                                                    // With a blank start only the code is set and
                                                    // typeCode stays empty, so the block after the
                                                    // cascade fills the remaining fields.
                                                    if (helpers.IsAllSpaces(sourceQuery.FieldGet(StringTable.akd(-598101122))))
                                                    {
                                                        dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598101239));
                                                    }
                                                    else
                                                    {
                                                        startTime = NormalizeTime(sourceQuery.FieldGet(StringTable.akd(-598101122)));
                                                        endTime = NormalizeTime(sourceQuery.FieldGet(StringTable.akd(-598101248)));
                                                        dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598101221));
                                                        dayQuery.FieldPut(StringTable.akd(-598189315), startTime);
                                                        dayQuery.FieldPut(StringTable.akd(-598189429), endTime);
                                                        dayQuery.FieldPut(StringTable.akd(-598189417), docPriceDoc, 0, false);
                                                        dayQuery.FieldPut(StringTable.akd(-598189415), employeeQuery.FieldGet(StringTable.akd(-598192743)));
                                                        dayQuery.FieldPut(StringTable.akd(-598191675), typeCode);
                                                        dayQuery.FieldPut(StringTable.akd(-598174122), employeeQuery.FieldGet(StringTable.akd(-598131612)));
                                                        dayQuery.FieldPut(StringTable.akd(-598161963), employeeQuery.FieldGet("679235f91f70b566aadf2dc8553305c71d"));
                                                        // Here the day code just stored is passed as plan.
                                                        // If that code sorts before CalculateWorkTime's
                                                        // fixed string, the employeeQuery hour value
                                                        // replaces the computed span.
                                                        dayQuery.FieldPut(StringTable.akd(-598200504), helpers.ParseDoubleInvariant(CalculateWorkTime(startTime, endTime, dayQuery.FieldGetBuffer(StringTable.akd(-598147517)), employeeQuery.FieldGetDouble(StringTable.akd(-598200968)), def, (int)employeeQuery.FieldGetDouble(StringTable.akd(-598131238)), defaultBreak)), 2, false);
                                                        dayQuery.FieldPut(StringTable.akd(-598200493), employeeQuery.FieldGet(StringTable.akd(-598201656)));
                                                    }
                                                }
                                                else
                                                {
                                                    // ApplyAbsenceType sets the work row's code field
                                                    // from the same source field that supplied the work
                                                    // row's start time.
                                                    ApplyAbsenceType(workQuery, null, -1, sourceQuery);
                                                    startField = sourceQuery.FieldGet(StringTable.akd(-598101122));
                                                    endField = sourceQuery.FieldGet(StringTable.akd(-598101248));
                                                    noteField = sourceQuery.FieldGet(StringTable.akd(-598101230));

                                                    // Cascade on the source start and note fields; the
                                                    // first match wins. The cases are a known absence
                                                    // code, two note values with an empty start, times
                                                    // present (or a particular employeeQuery value),
                                                    // both times empty, and otherwise nothing to insert.
                                                    if (TryMapAbsenceCode(startField, out storedCode, out entryCode))
                                                    {
                                                        dayQuery.FieldPut(StringTable.akd(-598147517), storedCode);
                                                        // A mapped code is stored in the day row, and a day
                                                        // entry is also written through InsertDayEntry. Its
                                                        // return replaces retVal, so a failed entry insert
                                                        // stops both the row insert and the day loop.
                                                        retVal = InsertDayEntry(transaction, dbConnection, ddate, dayQueryName, employeeQuery, yearText, monthText, day, entryCode, typeCode);
                                                    }
                                                    else if (startField == string.Empty && noteField.ToLower() == StringTable.akd(-598101399))
                                                    {
                                                        // For these two note values the stored code depends
                                                        // on one employeeQuery field; when that field has
                                                        // the tested value, both notes give the same code.
                                                        if (employeeQuery.FieldGet(StringTable.akd(-598200428)) == StringTable.akd(-598201774))
                                                        {
                                                            dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598148128));
                                                        }
                                                        else
                                                        {
                                                            dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598178197));
                                                        }
                                                    }
                                                    else if (startField == string.Empty && noteField.ToLower() == StringTable.akd(-598101401))
                                                    {
                                                        if (employeeQuery.FieldGet(StringTable.akd(-598200428)) == StringTable.akd(-598201774))
                                                        {
                                                            dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598148128));
                                                        }
                                                        else
                                                        {
                                                            dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598099379));
                                                        }
                                                    }
                                                    else if (startField != string.Empty && endField != string.Empty || employeeQuery.FieldGet(StringTable.akd(-598200428)) == StringTable.akd(-598201774))
                                                    {
                                                        // Reached when both times are present, or when that
                                                        // employeeQuery field has the tested value even with
                                                        // a time missing. With both times present, def
                                                        // follows optionCheckBox and a break can be taken
                                                        // off. Otherwise the code is the one used for empty
                                                        // days and def stays false.
                                                        if (employeeQuery.FieldGet(StringTable.akd(-598200428)) == StringTable.akd(-598201774))
                                                        {
                                                            if (startField != string.Empty && endField != string.Empty)
                                                            {
                                                                def = optionCheckBox.IsChecked.GetValueOrDefault();
                                                                dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598101221));
                                                            }
                                                            else
                                                            {
                                                                dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598148128));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            def = optionCheckBox.IsChecked.GetValueOrDefault();
                                                            dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598101221));
                                                        }
                                                        // A missing time normalizes to an empty string.
                                                        // CalculateWorkTime then returns a value only
                                                        // through its plan rule.
                                                        startTime = NormalizeTime(startField);
                                                        dayQuery.FieldPut(StringTable.akd(-598189315), startTime);
                                                        endTime = NormalizeTime(endField);
                                                        dayQuery.FieldPut(StringTable.akd(-598189429), endTime);
                                                        dayQuery.FieldPut(StringTable.akd(-598191675), typeCode);
                                                        dayQuery.FieldPut(StringTable.akd(-598174122), employeeQuery.FieldGet(StringTable.akd(-598131612)));
                                                        dayQuery.FieldPut(StringTable.akd(-598161963), employeeQuery.FieldGet("679235f91f70b566aadf2dc8553305c71d"));
                                                        dayQuery.FieldPut(StringTable.akd(-598200504), helpers.ParseDoubleInvariant(CalculateWorkTime(startTime, endTime, dayQuery.FieldGetBuffer(StringTable.akd(-598147517)), employeeQuery.FieldGetDouble(StringTable.akd(-598200968)), def, (int)employeeQuery.FieldGetDouble(StringTable.akd(-598131238)), defaultBreak)), 2, false);
                                                        dayQuery.FieldPut(StringTable.akd(-598200493), employeeQuery.FieldGet(StringTable.akd(-598201656)));
                                                    }
                                                    else if (startField == string.Empty && endField == string.Empty)
                                                    {
                                                        // Both times empty: the default code, empty times
                                                        // and a fixed hours string are stored.
                                                        dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598148128));
                                                        dayQuery.FieldPut(StringTable.akd(-598189315), string.Empty);
                                                        dayQuery.FieldPut(StringTable.akd(-598189429), string.Empty);
                                                        dayQuery.FieldPut(StringTable.akd(-598191675), typeCode);
                                                        dayQuery.FieldPut(StringTable.akd(-598174122), employeeQuery.FieldGet(StringTable.akd(-598131612)));
                                                        dayQuery.FieldPut(StringTable.akd(-598161963), employeeQuery.FieldGet("679235f91f70b566aadf2dc8553305c71d"));
                                                        dayQuery.FieldPut(StringTable.akd(-598200504), "3260ed7a46549589f10c72a3ffe07074e62a96c1ba2c9a3a4c6f906544371f50");
                                                        dayQuery.FieldPut(StringTable.akd(-598200493), employeeQuery.FieldGet(StringTable.akd(-598201656)));
                                                    }
                                                    else
                                                    {
                                                        // Exactly one of the two times is present here, so
                                                        // no rows are written for this date.
                                                        insertRow = false;
                                                    }
                                                    // Runs after every branch of the cascade and
                                                    // replaces the value some branches wrote to this
                                                    // field with a different employeeQuery field.
                                                    dayQuery.FieldPut(StringTable.akd(-598174122), employeeQuery.FieldGet(StringTable.akd(-598156631)));
                                                }

                                                // An empty typeCode field means no branch filled the
                                                // times, for example after a mapped code, a note
                                                // value or a blank start. Start and end are then
                                                // copied exactly as read from the source, and the
                                                // remaining fields are filled. insertRow is not
                                                // changed here, so a date marked not to insert stays
                                                // skipped.
                                                if (dayQuery.FieldGetBuffer(StringTable.akd(-598191675)).Length == 0)
                                                {
                                                    startTime = sourceQuery.FieldGet(StringTable.akd(-598101122));
                                                    endTime = sourceQuery.FieldGet(StringTable.akd(-598101248));
                                                    dayQuery.FieldPut(StringTable.akd(-598189315), startTime);
                                                    dayQuery.FieldPut(StringTable.akd(-598189429), endTime);
                                                    dayQuery.FieldPut(StringTable.akd(-598191675), typeCode);
                                                    dayQuery.FieldPut(StringTable.akd(-598174122), employeeQuery.FieldGet(StringTable.akd(-598131612)));
                                                    dayQuery.FieldPut(StringTable.akd(-598161963), employeeQuery.FieldGet("679235f91f70b566aadf2dc8553305c71d"));
                                                    // With these unnormalized times CalculateWorkTime
                                                    // computes a span only when both are exactly five
                                                    // characters long; otherwise only the plan rule can
                                                    // give a value.
                                                    dayQuery.FieldPut(StringTable.akd(-598200504), helpers.ParseDoubleInvariant(CalculateWorkTime(startTime, endTime, dayQuery.FieldGetBuffer(StringTable.akd(-598147517)), employeeQuery.FieldGetDouble(StringTable.akd(-598200968)), def, (int)employeeQuery.FieldGetDouble(StringTable.akd(-598131238)), defaultBreak)), 2, false);
                                                    dayQuery.FieldPut(StringTable.akd(-598200493), employeeQuery.FieldGet(StringTable.akd(-598201656)));
                                                }

                                                // The day row is inserted first and the work row
                                                // only if that result is not negative. Each Insert
                                                // result becomes retVal, so 0 or a negative value
                                                // stops the loop and leads to the rollback.
                                                if (insertRow && retVal > 0)
                                                {
                                                    retVal = dayQuery.Insert("VRABOTENI_PRAZNICI", transaction);

                                                    if (retVal >= 0)
                                                    {
                                                        retVal = workQuery.Insert("VRABOTENI_OBRABOTKI", transaction);
                                                    }
                                                }
                                            }

                                            // Both buffers are released for every date that passed
                                            // HasDate, whether or not rows were written.
                                            dayQuery.FreeQuery();
                                            workQuery.FreeQuery();
                                        }

                                        // day always advances, but the source row advances only
                                        // while retVal is positive; once it is not, the while
                                        // condition ends the loop.
                                        day++;

                                        if (retVal > 0)
                                        {
                                            sourceQuery.Skip();
                                        }
                                    }

                                    // Totals are read only when every day of this table was
                                    // written without a failing result.
                                    if (retVal > 0)
                                    {
                                        // The totals select reads the whole table by name; the
                                        // values below are taken from the query's current row.
                                        totalsQuery = myConn.AddQuery(string.Format(selectAllFormat, tableN.Name), new List<QueryParameter>(), true);

                                        if (totalsQuery.Status)
                                        {
                                            // Rows with the tested employeeQuery value get no
                                            // totals. For the others, each monthTotals entry is
                                            // read from its source field in column 0 and written
                                            // under its code in column 2.
                                            if (employeeQuery.FieldGet("3d69292c66f67991bfeee9") != StringTable.akd(-598180484))
                                            {
                                                for (int i = 0; i < monthTotals.Length; i++)
                                                {
                                                    string totalValue = totalsQuery.FieldGet(monthTotals[i][0]);
                                                    // A blank total is skipped. The last entry is
                                                    // written only when it parses to more than 0, while
                                                    // the other entries are written even when zero. So 0
                                                    // in the second entry is stored, but 0 in the last
                                                    // one is not.
                                                    if (retVal > 0 && !helpers.IsAllSpaces(totalValue) && (i < monthTotals.Length - 1 || helpers.ParseDoubleInvariant(totalValue) > 0))
                                                    {
                                                        // The rate is LookupValue for the total's code,
                                                        // parsed to a double; InsertMonthTotal's result
                                                        // becomes retVal and guards the next entries.
                                                        rateText = reportBuilder.LookupValue(monthTotals[i][2], transaction);
                                                        retVal = InsertMonthTotal(transaction, dbConnection, totalQueryName, employeeQuery, yearText, monthText, monthTotals[i][2], helpers.ParseDoubleInvariant(rateText), totalValue, typeCode);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A failing totals select only shows a warning. retVal
                                            // keeps its value, so the days already written can
                                            // still be committed.
                                            DialogService.ShowMessage(this, localizer.Localize("c3dffe406f3a121a4ada775387d268a71ba3b100dde02e9c7f75504db2f73a75"), string.Format(localizer.Localize("Грешка при достъпа до ялактите за табела ({0})!"), tableN.Name), MessageIcon.Warning);
                                        }
                                        myConn.FreeQuery(totalsQuery);
                                    }
                                }
                                else
                                {
                                    // A failed per-day select marks the run as failed. Later
                                    // tables still run their lookups, but their day loops and
                                    // totals no longer run, and the final step rolls back.
                                    retVal = -1;
                                    DialogService.ShowMessage(this, localizer.Localize("c3dffe406f3a121a4ada775387d268a71ba3b100dde02e9c7f75504db2f73a75"), string.Format(localizer.Localize("Във файла {0} не е посочен код!"), tableN.Name), MessageIcon.Warning);
                                }
                                sourceQuery.FreeQuery();
                            }
                            else
                            {
                                DialogService.ShowMessage(this, localizer.Localize("c3dffe406f3a121a4ada775387d268a71ba3b100dde02e9c7f75504db2f73a75"), string.Format(localizer.Localize("Избрания файл не отговаря на ({0})!"), tableN.Name), MessageIcon.Warning);
                            }
                            employeeQuery.FreeQuery();
                        }
                    }

                    // With no checked tables retVal is still 1, so the empty transaction is
                    // committed and the success message still appears.
                    if (retVal > 0)
                    {
                        dbConnection.Commit(transaction);
                        DialogService.ShowMessage(this, localizer.Localize("085a9086f968d6428c546ab0f5ec88a0"), localizer.Localize("Записа е успешна!"), MessageIcon.Warning);
                    }
                    else
                    {
                        dbConnection.Rollback(transaction);
                        DialogService.ShowMessage(this, localizer.Localize("085a9086f968d6428c546ab0f5ec88a0"), localizer.Localize("Записа ся ролбекна!"), MessageIcon.Warning);
                    }
                }
                else
                {
                    dbConnection.Rollback(transaction);
                }
                myConn.Disconnect();
            }
            catch (Exception excep)
            {
                // Any exception, such as an invalid date, a short month label or a failed database
                // call, rolls back every row written in this run.
                dbConnection.Rollback(transaction);
                DialogService.ShowMessage(this, localizer.Localize("c3dffe406f3a121a4ada775387d268a71ba3b100dde02e9c7f75504db2f73a75"), excep.Message, MessageIcon.Error);
            }
        }

        /// <summary>
        /// Imports the chosen month from the checked worksheets of the workbook in folderBox.Header
        /// through Excel COM automation. Each sheet needs a fixed header in row 1 and a month label
        /// in row 11 that matches the chosen month. Days are read from row 11 on, one row per
        /// calendar day, and the totals row is then located by a label in column 1. The existence
        /// check covers the whole month, only a negative retVal counts as failure, and dayCount
        /// decides whether a success message is shown.
        /// </summary>
        private void ImportFromExcel()
        {
            Shared.MyQuery dayQuery, employeeQuery;
            DbTransaction transaction = dbConnection.BeginTransaction();

            try
            {
                int retVal, row, labelRow, dayCount;
                string typeCode, yearText, monthText, month3, cellText, monthCell, totalValue;
                string startCell, endCell, noteCell, startTime, endTime, dayKind, storedCode, entryCode;
                DateTime crDate;
                Microsoft.Office.Interop.Excel.Worksheet xlSheet;
                List<QueryParameter> args;
                Shared.MyQuery workQuery, priceQuery;
                double docPriceDoc, rate;
                bool def, insertRow;

                // Starts Excel through the same CLSID as LoadSheets. A null result shows an error
                // and leaves the method.
                ExcelApplication excelApp = (ExcelApplication)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
                if (excelApp == null)
                {
                    DialogService.ShowMessage(this, localizer.Localize("c3dffe406f3a121a4ada775387d268a71ba3b100dde02e9c7f75504db2f73a75"), localizer.Localize("cdc3ef3e9790e757329d977c7a2265c63c286b43c3e49c20e36b1e6ec760b8ee"), MessageIcon.Error);
                    return;
                }

                // Year and default break minutes are read as in ImportFromDatabase; a year that
                // cannot form a date makes the next DateTime throw and ends in the rollback.
                yearText = reportBuilder.QueryTrimmedField(transaction, StringTable.akd(-598187662), null);
                int defaultBreak = helpers.ParseIntOrZero(reportBuilder.LookupValue("c955c8b766efd56ebde77f49dba1fb49bf4858daf999139382876b474d5e38b614", transaction));

                string employeeQueryName = "6cb80a9cafc2bc5e7fe07f0f80bcc10aed159dca44789e3be0977ab2b80f197e860b13df86a81d";
                string holidayQueryName = StringTable.akd(-598101323);
                string workQueryName = StringTable.akd(-598101754);
                string priceQueryName = "27a165e49ac61e61b3add0167dc1fd3c0c13f83373f81ebd9cd85402b9bf";
                string dayQueryName = StringTable.akd(-598100961);
                string totalQueryName = StringTable.akd(-598139389);

                args = new List<QueryParameter>();

                // First and last day of the chosen month bound both the existence checks and the
                // row loop; February of a leap year gives an endMonth on day 29.
                int month = monthCombo.SelectedIndex + 1;
                DateTime begMonth = new DateTime(helpers.ParseIntOrZero(yearText), month, 1);
                DateTime endMonth = new DateTime(begMonth.Year, begMonth.Month, DateTime.DaysInMonth(begMonth.Year, begMonth.Month));

                docPriceDoc = 0;
                dayCount = 0;

                typeCode = (string)periodCombo.SelectedValue;
                // retVal starts at 0 and is tested with >= 0, so an Insert returning 0 does not
                // stop this import; only a negative result counts as failure.
                retVal = 0;
                monthText = helpers.PadNumber(monthCombo.SelectedIndex + 1, 2);
                // Month label kept in its original case. The comparison with the sheet's row-11
                // label upper-cases both sides.
                month3 = ((LookupItem)monthCombo.SelectedItem).Desc.Substring(0, 3);

                // The workbook is opened once, read-only, and every checked sheet is read from
                // this one instance.
                ExcelWorkbook workbook = ((ExcelApplication2)excelApp).Workbooks.Open((string)folderBox.Header, 0, true, 5, string.Empty, string.Empty, true, ExcelConstants.xlWindows, "\t", false, false, 0, true, 1, 0);

                foreach (CheckableItem tableN in sheetItems)
                {
                    if (tableN.Checked)
                    {
                        // The sheet is fetched by the name listed in LoadSheets. A name no longer
                        // in the workbook makes the indexer throw, and the whole run rolls back.
                        xlSheet = (Microsoft.Office.Interop.Excel.Worksheet)workbook.Worksheets[tableN.Name];

                        // ColumnIndex turns the column letter into a 1-based index. The displayed
                        // Text of rows 1 and 11 in that column identifies the sheet and its month.
                        cellText = (string)(xlSheet.Cells[1, ColumnIndex(StringTable.akd(-598166877))] as CellAccessor).Text;
                        monthCell = (string)(xlSheet.Cells[11, ColumnIndex(StringTable.akd(-598166877))] as CellAccessor).Text;

                        // The sheet is accepted only when row 1 holds the expected header and the
                        // first three letters of row 11 match the chosen month, ignoring case: a
                        // label Mar matches a cell starting with MAR. A row-11 text shorter than
                        // three characters makes Substring throw.
                        if (cellText.ToUpper() == StringTable.akd(-598101521) && month3.ToUpper() == monthCell.Substring(0, 3).ToUpper())
                        {
                            args.Clear();
                            AddParameter(args, "BDT", yearText);
                            // Here only tabs are removed and the ends trimmed before the sheet
                            // name is used as the code; quotes and dollar signs are kept.
                            AddParameter(args, "USERCODE", tableN.Name.Replace("\t", string.Empty).Trim());

                            employeeQuery = dbConnection.AddQuery(transaction, employeeQueryName, args, true);
                            if (employeeQuery.Status)
                            {
                                if (employeeQuery.FieldGet("3d69292c66f67991bfeee9") == StringTable.akd(-598180484))
                                {
                                    args.Clear();
                                    AddParameter(args, "3b937ba836729383845ffc14", employeeQuery.FieldGet("679235f91f70b566aadf2dc8553305c71d"));

                                    priceQuery = dbConnection.AddQuery(transaction, priceQueryName, args, true);

                                    if (priceQuery.Status)
                                    {
                                        docPriceDoc = priceQuery.FieldGetDouble("ab49b0529363f99fe47");
                                    }
                                    else
                                    {
                                        docPriceDoc = 0;
                                    }

                                    dbConnection.FreeQuery(priceQuery);
                                }

                                // insertRow is set once per sheet, not per row. The last else of
                                // the cascade clears it, and the block for an empty typeCode sets
                                // it again.
                                insertRow = true;

                                // The day query is keyed by the id and a date range from begMonth
                                // to endMonth, added as two parameters under the same name in that
                                // order. The work query below uses the same range.
                                args.Clear();
                                AddParameter(args, "1ec3378c608c79bf3b", employeeQuery.FieldGet("671b086f0474cf2cdf9a17"));
                                AddParameter(args, "3513e8876951658ce8a5c4", helpers.FormatDateSlashed(begMonth));
                                AddParameter(args, "3513e8876951658ce8a5c4", helpers.FormatDateSlashed(endMonth));
                                dayQuery = dbConnection.AddQuery(transaction, holidayQueryName, args, true);

                                args.Clear();
                                AddParameter(args, "191ac2665f636864bd037c83de19c209", employeeQuery.FieldGet("671b086f0474cf2cdf9a17"));
                                AddParameter(args, "dc9c450add1b877cb904e79c7b36", helpers.FormatDateSlashed(begMonth));
                                AddParameter(args, "dc9c450add1b877cb904e79c7b36", helpers.FormatDateSlashed(endMonth));
                                workQuery = dbConnection.AddQuery(transaction, workQueryName, args, true);

                                // The sheet is imported only when neither table has any row for
                                // this id within the month. Otherwise the whole sheet is skipped
                                // with a warning, so a month already present is not written again.
                                if (!dayQuery.Status && !workQuery.Status)
                                {
                                    // Row 11 holds day 1 and each following row holds the next
                                    // day. The loop ends when crDate leaves the month, so a 30-day
                                    // month reads rows 11 to 40. The row limit endMonth.Day + 11
                                    // is one past the last day row, so the date test is the one
                                    // that stops it.
                                    crDate = new DateTime(begMonth.Year, begMonth.Month, 1);
                                    for (row = 11; row <= endMonth.Day + 11 && crDate.Year == endMonth.Year && crDate.Month == endMonth.Month;
                                        crDate = crDate.AddDays(1), row++)
                                    {
                                        // def is reset for every row, so a break decision never
                                        // carries over to the next day.
                                        def = false;
                                        // The note, start and end cells of this row drive the
                                        // cascade below. ReadCell returns numbers as 15-decimal
                                        // strings, which NormalizeTime reads as fractions of a
                                        // day.
                                        noteCell = ReadCell(xlSheet, row, ColumnIndex(StringTable.akd(-598166853)));
                                        startCell = ReadCell(xlSheet, row, ColumnIndex(StringTable.akd(-598156223)));
                                        endCell = ReadCell(xlSheet, row, ColumnIndex(StringTable.akd(-598167221)));

                                        // The two query buffers are reused for every row, and
                                        // ClearFieldsInfo resets each one before the row's values
                                        // are put.
                                        workQuery.ClearFieldsInfo();
                                        workQuery.FieldPut("191ac2665f636864bd037c83de19c209", employeeQuery.FieldGet("671b086f0474cf2cdf9a17"));
                                        // Dates are stored through FieldPutDate here, where the
                                        // database path passes FormatDateSlashed text.
                                        workQuery.FieldPutDate("dc9c450add1b877cb904e79c7b36", crDate);
                                        // The work row's start and end come from their own pair of
                                        // columns, separate from the start and end cells used for
                                        // the day row.
                                        cellText = ReadCell(xlSheet, row, ColumnIndex(StringTable.akd(-598187740)));
                                        startTime = NormalizeTime(cellText);
                                        workQuery.FieldPut(StringTable.akd(-598153845), startTime);
                                        cellText = ReadCell(xlSheet, row, ColumnIndex(StringTable.akd(-598181677)));
                                        endTime = NormalizeTime(cellText);
                                        workQuery.FieldPut(StringTable.akd(-598153832), endTime);
                                        workQuery.FieldPut(StringTable.akd(-598100827), typeCode);
                                        workQuery.FieldPut(StringTable.akd(-598100814), employeeQuery.FieldGet(StringTable.akd(-598131612)));
                                        workQuery.FieldPut(StringTable.akd(-598101181), employeeQuery.FieldGet("679235f91f70b566aadf2dc8553305c71d"));
                                        // The work row's hours use an empty plan and def false, so
                                        // they are the plain start-to-end span. The row's break
                                        // value is read with ParseIntOrZero, where the database
                                        // path casts FieldGetDouble.
                                        workQuery.FieldPut(StringTable.akd(-598101168), helpers.ParseDoubleInvariant(CalculateWorkTime(startTime, endTime, string.Empty, employeeQuery.FieldGetDouble(StringTable.akd(-598200968)), def, helpers.ParseIntOrZero(employeeQuery.FieldGet(StringTable.akd(-598131238))), defaultBreak)), 2, false);
                                        workQuery.FieldPut(StringTable.akd(-598101151), employeeQuery.FieldGet(StringTable.akd(-598201656)));

                                        dayQuery.ClearFieldsInfo();
                                        dayQuery.FieldPut("1ec3378c608c79bf3b", employeeQuery.FieldGet("671b086f0474cf2cdf9a17"));
                                        dayQuery.FieldPutDate("3513e8876951658ce8a5c4", crDate);
                                        dayQuery.FieldPut(StringTable.akd(-598200493), "cd4faec0e65c9caec3d77efed603e6a353144f8d9d19a459c8bd1fd2d5e69761");

                                        // Same split as in the database path. Rows with the tested
                                        // employeeQuery value get a fixed code when the start cell
                                        // is blank, or times, price and hours when it has text.
                                        if (employeeQuery.FieldGet("3d69292c66f67991bfeee9") == StringTable.akd(-598180484))
                                        {
                                            cellText = ReadCell(xlSheet, row, ColumnIndex(StringTable.akd(-598156223)));
                                            if (cellText.Trim().Length == 0)
                                            {
                                                dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598101239));
                                            }
                                            else
                                            {
                                                dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598101221));
                                                cellText = ReadCell(xlSheet, row, ColumnIndex(StringTable.akd(-598156223)));
                                                startTime = NormalizeTime(cellText);
                                                dayQuery.FieldPut(StringTable.akd(-598189315), startTime);
                                                cellText = ReadCell(xlSheet, row, ColumnIndex(StringTable.akd(-598167221)));
                                                endTime = NormalizeTime(cellText);
                                                dayQuery.FieldPut(StringTable.akd(-598189429), endTime);
                                                dayQuery.FieldPut(StringTable.akd(-598189417), docPriceDoc, 0, false);
                                                dayQuery.FieldPut(StringTable.akd(-598189415), employeeQuery.FieldGet(StringTable.akd(-598192743)));
                                                dayQuery.FieldPut(StringTable.akd(-598191675), typeCode);
                                                dayQuery.FieldPut(StringTable.akd(-598174122), employeeQuery.FieldGet(StringTable.akd(-598131612)));
                                                dayQuery.FieldPut(StringTable.akd(-598161963), employeeQuery.FieldGet("679235f91f70b566aadf2dc8553305c71d"));
                                                dayQuery.FieldPut(StringTable.akd(-598200504), helpers.ParseDoubleInvariant(CalculateWorkTime(startTime, endTime, dayQuery.FieldGetBuffer(StringTable.akd(-598147517)), employeeQuery.FieldGetDouble(StringTable.akd(-598200968)), def, helpers.ParseIntOrZero(employeeQuery.FieldGet(StringTable.akd(-598131238))), defaultBreak)), 2, false);
                                                dayQuery.FieldPut(StringTable.akd(-598200493), employeeQuery.FieldGet(StringTable.akd(-598201656)));
                                            }
                                        }
                                        else
                                        {
                                            // ApplyAbsenceType reads this row's work-start, note
                                            // and day-start cells by their Text and sets the work
                                            // row's code field.
                                            ApplyAbsenceType(workQuery, xlSheet, row, null);

                                            if (TryMapAbsenceCode(startCell, out storedCode, out entryCode))
                                            {
                                                dayQuery.FieldPut(StringTable.akd(-598147517), storedCode);
                                                // row - 10 gives the day of the month for
                                                // InsertDayEntry, so row 11 is day 1 and row 25 is
                                                // day 15. Its return overwrites retVal.
                                                retVal = InsertDayEntry(transaction, dbConnection, crDate, dayQueryName, employeeQuery, yearText, monthText, row - 10, entryCode, typeCode);
                                            }
                                            else if (startCell == string.Empty && noteCell.ToLower() == StringTable.akd(-598101399))
                                            {
                                                if (employeeQuery.FieldGet(StringTable.akd(-598200428)) == StringTable.akd(-598201774))
                                                {
                                                    dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598148128));
                                                }
                                                else
                                                {
                                                    dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598178197));
                                                }
                                            }
                                            else if (startCell == string.Empty && noteCell.ToLower() == StringTable.akd(-598101401))
                                            {
                                                if (employeeQuery.FieldGet(StringTable.akd(-598200428)) == StringTable.akd(-598201774))
                                                {
                                                    dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598148128));
                                                }
                                                else
                                                {
                                                    dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598099379));
                                                }
                                            }
                                            else if (startCell != string.Empty && endCell != string.Empty || employeeQuery.FieldGet(StringTable.akd(-598200428)) == StringTable.akd(-598201774))
                                            {
                                                // As in the database path, def follows
                                                // optionCheckBox only when both times are present
                                                // for rows with the tested field value.
                                                if (employeeQuery.FieldGet(StringTable.akd(-598200428)) == StringTable.akd(-598201774))
                                                {
                                                    if (startCell != string.Empty && endCell != string.Empty)
                                                    {
                                                        def = optionCheckBox.IsChecked.GetValueOrDefault();
                                                        dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598101221));
                                                    }
                                                    else
                                                    {
                                                        dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598148128));
                                                    }
                                                }
                                                else
                                                {
                                                    def = optionCheckBox.IsChecked.GetValueOrDefault();
                                                    dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598101221));
                                                }
                                                startTime = NormalizeTime(startCell);
                                                dayQuery.FieldPut(StringTable.akd(-598189315), startTime);
                                                endTime = NormalizeTime(endCell);
                                                dayQuery.FieldPut(StringTable.akd(-598189429), endTime);
                                                dayQuery.FieldPut(StringTable.akd(-598191675), typeCode);
                                                dayQuery.FieldPut(StringTable.akd(-598174122), employeeQuery.FieldGet(StringTable.akd(-598131612)));
                                                dayQuery.FieldPut(StringTable.akd(-598161963), employeeQuery.FieldGet("679235f91f70b566aadf2dc8553305c71d"));
                                                dayQuery.FieldPut(StringTable.akd(-598200504), helpers.ParseDoubleInvariant(CalculateWorkTime(startTime, endTime, dayQuery.FieldGetBuffer(StringTable.akd(-598147517)), employeeQuery.FieldGetDouble(StringTable.akd(-598200968)), def, helpers.ParseIntOrZero(employeeQuery.FieldGet(StringTable.akd(-598131238))), defaultBreak)), 2, false);
                                                dayQuery.FieldPut(StringTable.akd(-598200493), employeeQuery.FieldGet(StringTable.akd(-598201656)));
                                            }
                                            else if (startCell == string.Empty && endCell == string.Empty)
                                            {
                                                dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598148128));
                                                dayQuery.FieldPut(StringTable.akd(-598189315), string.Empty);
                                                dayQuery.FieldPut(StringTable.akd(-598189429), string.Empty);
                                                dayQuery.FieldPut(StringTable.akd(-598191675), typeCode);
                                                dayQuery.FieldPut(StringTable.akd(-598174122), employeeQuery.FieldGet(StringTable.akd(-598131612)));
                                                dayQuery.FieldPut(StringTable.akd(-598161963), employeeQuery.FieldGet("679235f91f70b566aadf2dc8553305c71d"));
                                                dayQuery.FieldPut(StringTable.akd(-598200504), "3260ed7a46549589f10c72a3ffe07074e62a96c1ba2c9a3a4c6f906544371f50");
                                                dayQuery.FieldPut(StringTable.akd(-598200493), employeeQuery.FieldGet(StringTable.akd(-598201656)));
                                            }
                                            else
                                            {
                                                // Exactly one time is present here. Unlike the
                                                // database path, the block for an empty typeCode
                                                // below sets insertRow back to true, so such a row
                                                // is still written.
                                                insertRow = false;
                                            }
                                            // Applied after every branch of the cascade, replacing
                                            // the value some branches wrote to this field with
                                            // another employeeQuery field.
                                            dayQuery.FieldPut(StringTable.akd(-598174122), employeeQuery.FieldGet(StringTable.akd(-598156631)));
                                        }

                                        // Fills rows that the branches left without typeCode, such
                                        // as mapped codes, note values, a blank start or the
                                        // single-time case. When no code was set either, the code
                                        // comes from a calendar lookup. ReadQueryValue reads from
                                        // one of two sources chosen by an employeeQuery field,
                                        // keyed by the padded month, with a column name built from
                                        // a fixed prefix and the padded day.
                                        if (dayQuery.FieldGetBuffer(StringTable.akd(-598191675)).Length == 0)
                                        {
                                            startTime = NormalizeTime(startCell);
                                            if (dayQuery.FieldGetBuffer(StringTable.akd(-598147517)) == string.Empty)
                                            {
                                                if (employeeQuery.FieldGet(StringTable.akd(-598200428)) == StringTable.akd(-598201774))
                                                {
                                                    dayKind = reportBuilder.ReadQueryValue(StringTable.akd(-598099552), StringTable.akd(-598191372), helpers.PadNumber(crDate.Month, 2), string.Concat(StringTable.akd(-598092662), helpers.PadNumber(crDate.Day, 2)), transaction);
                                                }
                                                else
                                                {
                                                    dayKind = reportBuilder.ReadQueryValue(StringTable.akd(-598099524), StringTable.akd(-598191372), helpers.PadNumber(crDate.Month, 2), string.Concat(StringTable.akd(-598092662), helpers.PadNumber(crDate.Day, 2)), transaction);
                                                }

                                                // The looked-up value selects one of three codes.
                                                // The last is the default for any other value,
                                                // including an empty one.
                                                if (dayKind == StringTable.akd(-598156223))
                                                {
                                                    dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598122366));
                                                }
                                                else if (dayKind == StringTable.akd(-598200993))
                                                {
                                                    dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598101221));
                                                }
                                                else
                                                {
                                                    dayQuery.FieldPut(StringTable.akd(-598147517), StringTable.akd(-598148128));
                                                }
                                            }
                                            dayQuery.FieldPut(StringTable.akd(-598189315), startTime);
                                            endTime = NormalizeTime(endCell);
                                            dayQuery.FieldPut(StringTable.akd(-598189429), endTime);
                                            dayQuery.FieldPut(StringTable.akd(-598191675), typeCode);
                                            dayQuery.FieldPut(StringTable.akd(-598174122), employeeQuery.FieldGet(StringTable.akd(-598131612)));
                                            dayQuery.FieldPut(StringTable.akd(-598161963), employeeQuery.FieldGet("679235f91f70b566aadf2dc8553305c71d"));
                                            // These hours use the code set above as plan and def
                                            // as the cascade left it; start and end here are
                                            // normalized, unlike the matching block in the
                                            // database path.
                                            dayQuery.FieldPut(StringTable.akd(-598200504), helpers.ParseDoubleInvariant(CalculateWorkTime(startTime, endTime, dayQuery.FieldGetBuffer(StringTable.akd(-598147517)), employeeQuery.FieldGetDouble(StringTable.akd(-598200968)), def, helpers.ParseIntOrZero(employeeQuery.FieldGet(StringTable.akd(-598131238))), defaultBreak)), 2, false);
                                            dayQuery.FieldPut(StringTable.akd(-598200493), employeeQuery.FieldGet(StringTable.akd(-598201656)));
                                            insertRow = true;
                                        }

                                        // The day row is inserted, then the work row. The date
                                        // counts in dayCount only when both inserts return 0 or
                                        // more.
                                        if (insertRow && retVal >= 0)
                                        {
                                            retVal = dayQuery.Insert("VRABOTENI_PRAZNICI", transaction);

                                            if (retVal >= 0)
                                            {
                                                retVal = workQuery.Insert("VRABOTENI_OBRABOTKI", transaction);
                                                if (retVal >= 0)
                                                {
                                                    dayCount++;
                                                }
                                            }
                                        }
                                    }

                                    // Totals are read only when retVal is not negative after this
                                    // sheet's rows.
                                    if (retVal >= 0)
                                    {
                                        // Searches column 1 of rows 1 to 44 for the totals label.
                                        // If the label is absent, labelRow ends at 45 and a
                                        // warning is shown instead of totals.
                                        labelRow = 1;
                                        for (; labelRow < 45; labelRow++)
                                        {
                                            if (ReadCell(xlSheet, labelRow, 1) == StringTable.akd(-598101630))
                                            {
                                                break;
                                            }
                                        }

                                        if (labelRow < 45)
                                        {
                                            // Rows whose employeeQuery value starts with L get no
                                            // totals; indexing [0] throws when that value is
                                            // empty.
                                            if (employeeQuery.FieldGet("3d69292c66f67991bfeee9")[0] != 'L')
                                            {
                                                for (int i = 0; i < monthTotals.Length; i++)
                                                {
                                                    // Each total is read from the totals row, in the
                                                    // column whose letter is column 1 of monthTotals.
                                                    // Blank cells are skipped, and the last entry is
                                                    // written only when it parses above 0.
                                                    totalValue = ReadCell(xlSheet, labelRow, ColumnIndex(monthTotals[i][1]));
                                                    if (retVal >= 0 && totalValue != string.Empty && (i < monthTotals.Length - 1 || helpers.ParseDoubleInvariant(totalValue) > 0))
                                                    {
                                                        rate = helpers.ParseDoubleInvariant(reportBuilder.LookupValue(monthTotals[i][2], transaction));
                                                        retVal = InsertMonthTotal(transaction, dbConnection, totalQueryName, employeeQuery, yearText, monthText, monthTotals[i][2], rate, totalValue, typeCode);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            DialogService.ShowMessage(this, localizer.Localize("c3dffe406f3a121a4ada775387d268a71ba3b100dde02e9c7f75504db2f73a75"), string.Format(localizer.Localize("Грешка при достъпа до ялактите за табела ({0})!"), tableN.Name), MessageIcon.Warning);
                                        }
                                    }
                                    else
                                    {
                                        // A negative retVal skips this sheet's totals, and only
                                        // this warning is shown for it.
                                        DialogService.ShowMessage(this, localizer.Localize("c3dffe406f3a121a4ada775387d268a71ba3b100dde02e9c7f75504db2f73a75"), string.Format(localizer.Localize("Грешка при запис в ялактите за табела ({0})!"), tableN.Name), MessageIcon.Warning);
                                    }
                                }
                                else
                                {
                                    DialogService.ShowMessage(this, localizer.Localize("c3dffe406f3a121a4ada775387d268a71ba3b100dde02e9c7f75504db2f73a75"), string.Format(localizer.Localize(StringTable.akd(-598101950)), tableN.Name), MessageIcon.Warning);
                                }
                                dayQuery.FreeQuery();
                                workQuery.FreeQuery();
                            }
                            else
                            {
                                DialogService.ShowMessage(this, localizer.Localize("c3dffe406f3a121a4ada775387d268a71ba3b100dde02e9c7f75504db2f73a75"), string.Format(localizer.Localize("Избрания файл не отговаря на ({0})!"), tableN.Name), MessageIcon.Warning);
                            }
                            employeeQuery.FreeQuery();
                        }
                        else
                        {
                            // A sheet whose header or month does not match ends the whole loop, so
                            // later sheets are not read. Sheets already processed stay in the
                            // transaction and are committed if retVal is not negative.
                            DialogService.ShowMessage(this, localizer.Localize("c3dffe406f3a121a4ada775387d268a71ba3b100dde02e9c7f75504db2f73a75"), string.Format(localizer.Localize("Във файла {0} не е посочен код!"), tableN.Name), MessageIcon.Warning);
                            break;
                        }
                    }
                }

                ((ExcelApplication2)excelApp).Workbooks.Close();
                ((ExcelApplication2)excelApp).Quit();

                // The commit happens when retVal is not negative. The success message appears only
                // if at least one day was written, so a run in which every sheet was skipped
                // commits without any message.
                if (retVal >= 0)
                {
                    dbConnection.Commit(transaction);
                    if (dayCount > 0)
                    {
                        DialogService.ShowMessage(this, localizer.Localize("085a9086f968d6428c546ab0f5ec88a0"), string.Format(localizer.Localize("Записа е успешна!")), MessageIcon.Information);
                    }
                }
                else
                {
                    dbConnection.Rollback(transaction);
                    DialogService.ShowMessage(this, localizer.Localize("085a9086f968d6428c546ab0f5ec88a0"), string.Format(localizer.Localize("Записа ся ролбекна!")), MessageIcon.Warning);
                }
            }
            catch (Exception excep)
            {
                // Any exception, including one from COM, a missing sheet or an invalid date, rolls
                // back every row written in this run.
                dbConnection.Rollback(transaction);
                DialogService.ShowMessage(this, localizer.Localize("c3dffe406f3a121a4ada775387d268a71ba3b100dde02e9c7f75504db2f73a75"), excep.Message, MessageIcon.Error);
            }
        }

        /// <summary>
        /// Appends a named parameter to args in call order. Duplicate names stay as separate
        /// entries, as in the month-range queries of ImportFromExcel.
        /// </summary>
        private static void AddParameter(List<QueryParameter> args, string name, string value)
        {
            QueryParameter arg = new QueryParameter();
            arg.Name = name;
            arg.Value = value;
            args.Add(arg);
        }

        /// <summary>
        /// Looks cellCode up in column 0 of absenceCodes with ordinal, case-sensitive string
        /// equality and returns the first match's stored and entry codes. With no match, both
        /// outputs are null and the result is false, and callers then move on to their other cases.
        /// </summary>
        private static bool TryMapAbsenceCode(string cellCode, out string storedCode, out string entryCode)
        {
            foreach (string[] codes in absenceCodes)
            {
                if (cellCode == codes[0])
                {
                    storedCode = codes[1];
                    entryCode = codes[2];
                    return true;
                }
            }

            storedCode = null;
            entryCode = null;
            return false;
        }

        /// <summary>
        /// Returns a cell's value as text. An empty cell gives an empty string. A value whose
        /// runtime type name equals a fixed name is cast to double and formatted with 15 decimals
        /// by FormatFixed. Any other value is cast to string.
        /// </summary>
        private string ReadCell(Microsoft.Office.Interop.Excel.Worksheet xlSheet, int row, int col)
        {
            string result;
            // get_Value returns the cell's stored value rather than its displayed Text, so a
            // time-formatted cell yields its numeric day fraction, which NormalizeTime converts.
            dynamic value = (xlSheet.Cells[row, col] as CellAccessor).get_Value(Type.Missing);
            if (value != null)
            {
                if (value.GetType().Name == StringTable.akd(-598101895))
                {
                    result = helpers.FormatFixed((double)value, 15);
                }
                else
                {
                    result = (string)value;
                }
            }
            else
            {
                result = string.Empty;
            }
            return result;
        }

        private int ColumnIndex(string value)
        {
            // Converts a column letter to Excel's 1-based column number by subtracting 64 from its
            // character code, so A gives 1 and D gives 4. Only the first character counts, and it
            // must be an upper-case letter for the result to be a valid column.
            return value[0] - 64;
        }

        /// <summary>
        /// Turns a cell or field value into the time text stored in the rows. Blank input gives an
        /// empty string. Input containing the string held in dots is kept when five characters
        /// long; otherwise both sides go through PadLeftZeros with width 2 and are joined around
        /// dots. Any other input is read as a number of days.
        /// </summary>
        private string NormalizeTime(string timeVal)
        {
            string value = string.Empty;
            string dots = "1b";
            timeVal = timeVal.Trim();

            if (timeVal.Length > 0)
            {
                int pos = timeVal.IndexOf(dots);

                if (pos >= 0)
                {
                    // A five-character value containing that string is returned unchanged, without
                    // any check of its digits.
                    if (timeVal.Length == 5)
                    {
                        value = timeVal;
                    }
                    else
                    {
                        value = helpers.PadLeftZeros(timeVal.Substring(0, pos), 2) + dots + helpers.PadLeftZeros(timeVal.Substring(pos + 1), 2);
                    }
                }
                else
                {
                    // A comma counts as the decimal point. The day fraction times 86400 gives
                    // seconds, so 0.375 becomes 32400 seconds, rounded through FormatFixed with 0
                    // decimals and formatted by FormatSecondsAsClock. A value of 0 or below leaves
                    // the result empty.
                    timeVal = timeVal.Replace(',', '.');
                    double hourV = helpers.ParseDoubleInvariant(timeVal);
                    if (hourV > 0)
                    {
                        int hm = helpers.ParseIntOrZero(helpers.FormatFixed(hourV * 86400, 0));
                        value = helpers.FormatSecondsAsClock(hm, false);
                    }
                }
            }

            return value;
        }

        // Изчислява работно време от начало и край
        private string CalculateWorkTime(string tim1, string tim2, string plan, double strPrice, bool def, int hoLg, int defaultBreak)
        {
            // Returns worked hours as a two-decimal string, or an empty string when nothing can be
            // computed. Both times must be exactly five characters. Hours come from the first two
            // characters and minutes from the fourth onward, converted to seconds, so empSMin and
            // empEMin hold seconds. For example, 08:30 to 17:00 gives 61200 - 30600 = 30600
            // seconds, which is 8.5 hours. With def true and hoLg 30 it becomes 8 hours;
            // defaultBreak applies only when hoLg is not positive.
            int result, empSMin, empEMin;
            string value = string.Empty;

            if (tim1.Length == 5 && tim2.Length == 5)
            {
                string hours = tim1.Substring(0, 2);
                string minutes = tim1.Substring(3);
                empSMin = helpers.ParseIntOrZero(hours) * 60 * 60 + helpers.ParseIntOrZero(minutes) * 60;

                hours = tim2.Substring(0, 2);
                minutes = tim2.Substring(3);
                empEMin = helpers.ParseIntOrZero(hours) * 60 * 60 + helpers.ParseIntOrZero(minutes) * 60;

                if (empEMin > empSMin)
                {
                    if (!def)
                    {
                        result = empEMin - empSMin;
                    }
                    else if (hoLg > 0)
                    {
                        result = empEMin - empSMin - hoLg * 60;
                    }
                    else if (defaultBreak > 0)
                    {
                        result = empEMin - empSMin - defaultBreak * 60;
                    }
                    else
                    {
                        result = empEMin - empSMin;
                    }
                }
                else
                {
                    // An end that is not after the start counts as crossing midnight. 22:00 to
                    // 06:00 gives 86400 - 79200 + 21600 = 28800 seconds, 8 hours, and equal times
                    // give a full 86400 seconds.
                    result = 86400 - empSMin;
                    result += empEMin;
                    if (def)
                    {
                        if (hoLg > 0)
                        {
                            result -= hoLg * 60;
                        }
                        else if (defaultBreak > 0)
                        {
                            result -= defaultBreak * 60;
                        }
                    }
                }

                // A break longer than the span would make the result negative, so it is clamped to
                // 0.
                if (result < 0)
                {
                    result = 0;
                }

                // A non-blank plan that sorts before the fixed string under CompareTo, which is
                // culture-sensitive, replaces the computed span with strPrice hours in seconds;
                // strPrice 8 gives 28800.
                if (plan.Trim().Length > 0 && plan.CompareTo("88868889") < 0)
                {
                    result = (int)(strPrice * 60 * 60);
                }

                // Преобразуване в формат време
                value = helpers.FormatFixed(helpers.SecondsToHours(result), 2);
            }
            else if (plan.Length > 0)
            {
                // 06/01/2006 - при почив. ден има само П.време без Д.време
                int res = 0;
                // Without two valid times only the plan rule can produce a value, and only a
                // positive one is returned; otherwise the result stays empty.
                if (plan.CompareTo("88868889") < 0)
                {
                    res = (int)(strPrice * 60 * 60);
                }
                if (res > 0)
                {
                    value = helpers.FormatFixed(helpers.SecondsToHours(res), 2);
                }
            }

            return value;
        }

        /// <summary>
        /// Sets one code field on ppPRS from a work-start value. The value is read from worksheet
        /// cells when workSheet is given, otherwise from quer, otherwise treated as empty; in both
        /// callers time1 comes from the note column. A value starting with a digit gets one fixed
        /// code and a value found in absenceCodes gets its stored code. Every other case, including
        /// empty, gets one default code, since the remaining branches all write it. The method
        /// always returns true, and callers ignore the result.
        /// </summary>
        private bool ApplyAbsenceType(Shared.MyQuery ppPRS, Microsoft.Office.Interop.Excel.Worksheet workSheet, int row, Shared.MyQuery quer)
        {
            string field;
            string time1;
            string time2;
            string storedCode, entryCode;

            if (workSheet != null)
            {
                // The cells are read by their displayed Text here, while ReadCell reads the stored
                // value.
                field = (string)(workSheet.Cells[row, ColumnIndex(StringTable.akd(-598187740))] as CellAccessor).Text;
                time1 = (string)(workSheet.Cells[row, ColumnIndex(StringTable.akd(-598166853))] as CellAccessor).Text;
                time2 = (string)(workSheet.Cells[row, ColumnIndex(StringTable.akd(-598156223))] as CellAccessor).Text;
            }
            else if (quer != null)
            {
                field = quer.FieldGet(StringTable.akd(-598100845));
                time1 = quer.FieldGet(StringTable.akd(-598101230));
                time2 = quer.FieldGet(StringTable.akd(-598101900));
            }
            else
            {
                field = string.Empty;
                time1 = string.Empty;
                time2 = string.Empty;
            }

            if (field.Length > 0)
            {
                // Only the first character is tested, so any text starting with a digit counts as
                // a time.
                if (field[0] >= '0' && field[0] <= '9')
                {
                    ppPRS.FieldPut(StringTable.akd(-598099012), StringTable.akd(-598101221));
                }
                else if (TryMapAbsenceCode(field, out storedCode, out entryCode))
                {
                    ppPRS.FieldPut(StringTable.akd(-598099012), storedCode);
                }
                else if (field.Length > 0 && time1.ToLower() == StringTable.akd(-598101399))
                {
                    ppPRS.FieldPut(StringTable.akd(-598099012), StringTable.akd(-598148128));
                }
                else if (field.Length > 0 && time1.ToLower() == StringTable.akd(-598101401))
                {
                    ppPRS.FieldPut(StringTable.akd(-598099012), StringTable.akd(-598148128));
                }
                else if (field.Length > 0 && time2.Length > 0)
                {
                    ppPRS.FieldPut(StringTable.akd(-598099012), StringTable.akd(-598148128));
                }
                else
                {
                    ppPRS.FieldPut(StringTable.akd(-598099012), StringTable.akd(-598148128));
                }
            }
            else
            {
                ppPRS.FieldPut(StringTable.akd(-598099012), StringTable.akd(-598148128));
            }

            return true;
        }

        /// <summary>
        /// Writes one day entry for the id taken from quer unless one already exists. The lookup
        /// qName is keyed by id, year, month, padded day and typeCode; only when it returns no row
        /// are the fields put and the row inserted, with the padded day written to two fields. An
        /// existing entry returns 1 without any change, so a repeated import keeps the old document
        /// code. Otherwise the Insert result is returned for the caller's retVal.
        /// </summary>
        private int InsertDayEntry(DbTransaction trans, Shared.MyConnect myConn, DateTime crDate, string qName, Shared.MyQuery quer, string yearText, string monthText, int day, string docCode, string typeCode)
        {
            int retVal;
            string dayText = helpers.PadNumber(day, 2);
            List<QueryParameter> args = new List<QueryParameter>();
            // Lookup parameters and inserted fields use the same names, so the check covers
            // exactly the key that the insert writes; only the second day field and docCode lie
            // outside it.
            AddParameter(args, StringTable.akd(-598192902), quer.FieldGet("671b086f0474cf2cdf9a17"));
            AddParameter(args, StringTable.akd(-598193341), yearText);
            AddParameter(args, StringTable.akd(-598193327), monthText);
            AddParameter(args, StringTable.akd(-598193297), dayText);
            AddParameter(args, StringTable.akd(-598192916), typeCode);

            Shared.MyQuery query = myConn.AddQuery(trans, qName, args, true);
            if (!query.Status)
            {
                query.ClearFieldsInfo();
                query.FieldPut(StringTable.akd(-598192902), quer.FieldGet("671b086f0474cf2cdf9a17"));
                query.FieldPut(StringTable.akd(-598193341), yearText);
                query.FieldPut(StringTable.akd(-598193327), monthText);
                query.FieldPut(StringTable.akd(-598193297), dayText);
                query.FieldPut(StringTable.akd(-598193283), dayText);
                query.FieldPut(StringTable.akd(-598202250), docCode);
                query.FieldPut(StringTable.akd(-598192916), typeCode);
                retVal = query.Insert(StringTable.akd(-598175689), trans);
            }
            else
            {
                retVal = 1;
            }
            // The lookup is released through the connection whether or not a row was inserted.
            myConn.FreeQuery(query);
            return retVal;
        }

        /// <summary>
        /// Adds a monthly total unless one already exists for the same id, year, month, typeCode
        /// and docCode. In that case it returns 1 and leaves the stored hours and rate unchanged.
        /// hoursText is converted by ParseClockToHours and stored with two decimals, and the rate
        /// with none. Otherwise the Insert result is returned and becomes the caller's retVal.
        /// </summary>
        private int InsertMonthTotal(DbTransaction trans, Shared.MyConnect myConn, string qName, Shared.MyQuery quer, string yearText, string monthText, string docCode, double rate, string hoursText, string typeCode)
        {
            int retVal;
            double hours = helpers.ParseClockToHours(hoursText);
            List<QueryParameter> args = new List<QueryParameter>();
            // The lookup uses every key field that the insert writes, leaving only hours and rate
            // outside the key.
            AddParameter(args, StringTable.akd(-598200595), quer.FieldGet("671b086f0474cf2cdf9a17"));
            AddParameter(args, StringTable.akd(-598200581), yearText);
            AddParameter(args, StringTable.akd(-598200695), monthText);
            AddParameter(args, StringTable.akd(-598200697), typeCode);
            AddParameter(args, StringTable.akd(-598147642), docCode);

            Shared.MyQuery query = myConn.AddQuery(trans, qName, args, true);
            if (!query.Status)
            {
                query.ClearFieldsInfo();
                query.FieldPut(StringTable.akd(-598200595), quer.FieldGet("671b086f0474cf2cdf9a17"));
                query.FieldPut(StringTable.akd(-598200581), yearText);
                query.FieldPut(StringTable.akd(-598200695), monthText);
                query.FieldPut(StringTable.akd(-598147642), docCode);
                query.FieldPut(StringTable.akd(-598200653), hours, 2, false);
                query.FieldPut(StringTable.akd(-598115966), rate, 0, false);
                query.FieldPut(StringTable.akd(-598200697), typeCode);
                retVal = query.Insert(StringTable.akd(-598082592), trans);
            }
            else
            {
                retVal = 1;
            }
            myConn.FreeQuery(query);
            return retVal;
        }
    }
}
