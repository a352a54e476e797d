/*
 * Builds a landscape spreadsheet report of period-weighted account figures and balances for one
 * selected month. InitializeForm wires a RecordForm with a period field and a date field. LoadData
 * is that form's load handler and fills the period description and the option combo box.
 * ExportReport is its save handler: it resolves a template setting, creates a PageWriter, builds
 * one placeholder row per amount key, fills the rows through FillReportRows and then writes,
 * formats and saves the pages. The yearText, periodText, recordForm, templateName and pageWriter
 * fields carry state from setup into export.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Shared;

namespace App.Records
{
    public partial class ReportWindow5
    {
        /// <summary>
        /// String-table keys whose resolved strings are the ids of the amount rows.
        /// CreateReportRows adds one empty row per key, in this order, before FillReportRows writes
        /// values by the same keys. A key passed to SetAmount or SetScaledAmount therefore needs an
        /// entry here so that its row exists when the value is set.
        /// </summary>
        private static readonly int[] AmountKeyIds =
        {
            -598209959, -598209966, -598209937, -598209928, -598209931, -598210034, -598210021, -598210028,
            -598210015, -598209990, -598209993, -598209856, -598209827, -598209834, -598209821, -598209796,
            -598209911, -598209918, -598209889, -598209880, -598209883, -598209858, -598210229, -598210236,
            -598210223, -598210198, -598210201, -598210192, -598210291, -598210298, -598210285, -598210260,
            -598210247, -598210254, -598210097, -598210088, -598210091, -598210066, -598210053, -598210060,
            -598210175, -598210150, -598210153, -598210144, -598210115, -598210122, -598210493, -598210468,
            -598210455, -598210462, -598210433, -598210552, -598210555, -598210530, -598210517, -598210524,
            -598210511, -598210358, -598210361, -598210352, -598210323
        };

        // INITIAL LOADS

        private void InitializeForm()
        {
            // The entry stored under "PeriodID" becomes yearText. ExportReport uses it as the year
            // in the page title, in the header row and in every query parameter named for the
            // year.
            yearText = queryService.SaveEntry("PeriodID", null, null, null);

            // periodText is read once here and used only to build the output file name in
            // ExportReport.
            periodText = queryService.SaveEntry("PeriodID2", null, null, null);

            //------------------------------------------------------------------------------------------------------

            recordForm = new RecordForm
            {
                TableName = string.Empty,
                Window = this,
                OnLoad = new RefreshHandler(LoadData),
                Mode = EditMode.ReportOnly,
                OnSave = new SaveHandler(ExportReport),
                OnDelete = null,
                ActionButton = exportButton
            };

            // The period field validates through ValidatePeriod. Pressing F1 or using the lookup
            // button opens ShowPeriodDialog, which writes back into inputBox and resultBox.
            recordForm.Fields.Add(recordForm.Build("PeriodID", "StartPeriodID", localizer.Localize("StartPeriod"), "ComboBoxCBDesign", 2, 0, "DecDBDesign", new ActionHandler(ValidatePeriod), titleLabel, inputBox, new List<KeyBinding>
            {
                new KeyBinding { key = Key.F1, trigger = lookupButton, handler = new KeyHandler(ShowPeriodDialog) }
            }, null));

            // The date field starts at the current date and time. ExportReport reads it back with
            // GetDate("Date1") and prints it in the "Date1" header row.
            recordForm.Fields.Add(recordForm.Build("Date1", DateTime.Now, localizer.Localize("Date1"), "ComboBoxRichDesign", 10, 0, "RichDBDesign", new ActionHandler(recordForm.GetValue), startDateLabel, startDateBox, new List<KeyBinding>
            {
                new KeyBinding { key = Key.F1, handler = new KeyHandler(recordForm.PickDate) }
            }, null));

            //------------------------------------------------------------------------------------------------------

            recordForm.Build();
        }

        /// <summary>
        /// Opens a modal select dialog bound to inputBox and resultBox, so the user's choice lands
        /// directly in those controls. It returns true whatever the user picks, including when the
        /// dialog is cancelled.
        /// </summary>
        private bool ShowPeriodDialog()
        {
            // Each DialogField pairs a dialog column name with the control that receives its
            // value: "PeriodField" goes to inputBox and "PeriodField2" goes to resultBox.
            ParameterDialog dialog = new ParameterDialog("Period2", new List<DialogField> { new DialogField { Name = "PeriodField", Control = inputBox }, new DialogField { Name = "PeriodField2", Control = resultBox } }, DialogMode.Select)
            {
                Owner = this
            };

            // ShowDialog blocks until the dialog closes, so the method returns only after the
            // controls hold any new selection.
            dialog.ShowDialog();

            return true;
        }

        /// <summary>
        /// Checks the current PeriodID value against the "Period2" lookup and shows the matching
        /// "PeriodField2" description in resultBox. The boolean result is the field's validation
        /// outcome.
        /// </summary>
        private bool ValidatePeriod()
        {
            var parameters = new List<QueryParameter>();

            parameters.Add(CreateParameter("PeriodField", string.Empty));

            //------------------------------------------------------------------------------------------------------

            string result;

            // The out value is written to resultBox even when the lookup returns false, so the
            // description box follows each validation attempt.
            bool found = lookupService.ExecuteLookupValue(recordForm, "PeriodID", recordForm.GetValue("PeriodID"), 2, ValidationMode.Default, "Period2", parameters, "PeriodField2", out result);

            resultBox.Text = result;

            return found;
        }

        /// <summary>
        /// Runs as the form's load handler. It shows the description for whatever is in inputBox,
        /// fills the option combo box and preselects the option that matches the stored "Settings"
        /// entry. It always returns true.
        /// </summary>
        private bool LoadData()
        {
            // Reads "PeriodField2" from the "Period2" query for the row whose "PeriodField" equals
            // inputBox.Text, so the description agrees with the period already typed in.
            resultBox.Text = queryService.ReadQueryValue("Period2", "PeriodField", inputBox.Text, "PeriodField2", null);

            //------------------------------------------------------------------------------------------------------

            periodChoices = queryService.GetUnitOptions();

            // The SelectedValue of reportComboBox is compared with "Exchange" in ExportReport,
            // which sets the page alignment and currency suffix.
            reportComboBox.ItemsSource = periodChoices;

            // Exact matching against the stored "Settings" entry chooses the starting option.
            // Whatever index FindItemIndex returns is assigned unchanged.
            reportComboBox.SelectedIndex = helper.FindItemIndex(queryService.SaveEntry("Settings", null, null, null), periodChoices, MatchMode.Exact);

            //------------------------------------------------------------------------------------------------------

            return true;
        }

        /// <summary>
        /// Runs as the form's save handler and returns false on every path: success, an empty
        /// template, or an exception. Any exception inside the try block is shown in an error
        /// message dialog and does not propagate. When the template setting is empty, nothing is
        /// built and no message is shown.
        /// </summary>
        private bool ExportReport()
        {
            try
            {
                string setting;

                // An empty templateName skips the whole export. The second value returned in
                // setting is not used below.
                templateName = queryService.ReadSettingValue(StringTable.Get(-598199972), out setting);

                //------------------------------------------------------------------------------------------------------

                if (templateName != string.Empty)
                {
                    //------------------------------------------------------------------------------------------------------

                    string path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName),
                        string.Format(@"Financial Accounts As At " + helper.ConvertSymbols(Title), helper.ConvertSymbols(periodText)));

                    // When "Exchange" is selected, the page is right-aligned and the title ends in
                    // "GBP"; any other selection gives left alignment and "ZAR". The month name
                    // comes from inputBox parsed with ParseIntOrZero, so non-numeric input is
                    // passed to GetMonthName as 0.
                    pageWriter = new PageWriter(this, Title, PageFormat.Standard, PageOrientation2.Landscape, null, PaperSize.A4, (string)reportComboBox.SelectedValue == "Exchange" ? Alignment.Right : Alignment.Left, pageSettings.GetLeft(), path, @"G/L As At " + yearText + @" " + helper.ConvertSymbols(helper.GetMonthName(helper.ParseIntOrZero(inputBox.Text))) + ((string)reportComboBox.SelectedValue == "Exchange" ? "GBP" : "ZAR"));

                    //------------------------------------------------------------------------------------------------------

                    List<ReportRow2> rows = CreateReportRows(recordForm.GetDate("Date1"), yearText, recordForm.GetText("PeriodID"));

                    // The same PeriodID text is passed as both fromMonth and toMonth, so the range
                    // covers one month. For month "3", GetPeriodFactor's range runs from the first
                    // to the last day of March of yearText.
                    FillReportRows(rows, yearText, recordForm.GetText("PeriodID"), recordForm.GetText("PeriodID"));

                    //------------------------------------------------------------------------------------------------------

                    pageWriter.WriteRows(templateName, rows, 0, rows.Count);

                    // The formatting calls run after WriteRows, so they act on content that has
                    // already been written. Save comes after all formatting so the saved output
                    // includes it.
                    pageWriter.FormatHeader();

                    pageWriter.FormatBody();

                    pageWriter.FreezePanes();

                    pageWriter.FormatFooter();

                    pageWriter.SetPrintArea();

                    // The file is saved first and opened only when at least one page was produced,
                    // so an empty result is still saved but not opened.
                    pageWriter.Save();

                    //------------------------------------------------------------------------------------------------------

                    if (pageWriter.GetPageCount() > 0) pageWriter.Open();
                }
            }
            catch (Exception ex) { MessageDialog.ShowMessage(this, localizer.Localize("MessageX1"), ex.Message, MessageKind.Error); }
            // A false result comes back to the RecordForm save handler whether or not the export
            // succeeded.
            return false;
        }

        /// <summary>
        /// Collects the figures for one month from an account query, three summary queries and an
        /// opening-balance query. It then writes each total into the row whose id is the
        /// string-table text for its key. Totals that stay at zero become empty cells, because
        /// SetAmount and SetScaledAmount blank out zero values.
        /// </summary>
        private void FillReportRows(List<ReportRow2> rows, string year, string fromMonth, string toMonth)
        {
            // Each query is released after its loop so the connection does not keep it open. Both
            // variables are declared up front because the release calls sit outside the loops.
            MyQuery accounts, balances;

            string accountType, status;

            // The periodsN variables sum GetPeriodFactor weights for each account category.
            // extraPeriodsN sum the same weights only for the categories named by string-table
            // keys. activePeriods and longTermPeriods gather weights across categories.
            double periods1 = 0d, periods2 = 0d, periods3 = 0d, periods4 = 0d, periods5 = 0d, periods6 = 0d, periods7 = 0d;
            double extraPeriods1 = 0d, extraPeriods2 = 0d, extraPeriods3 = 0d, extraPeriods4 = 0d, extraPeriods5 = 0d;
            double activePeriods = 0d, longTermPeriods = 0d, roundedPeriods = 0d;
            // amount1 to amount5 first sum "Part3" from the account query and then add
            // "LocalBalanceBF" from the opening-balance query. balanceAmount and extraAmount take
            // only part of those same values.
            double amount1 = 0d, amount2 = 0d, amount3 = 0d, amount4 = 0d, amount5 = 0d, extraAmount = 0d, balanceAmount = 0d;

            // The first, second and third groups receive the 13 outputs of SumAccountTypes for the
            // assets, liabilities and equity queries. In each group the seventh is the rounded
            // category total and the thirteenth is the total for rows whose status is not
            // "StartPeriodID".
            double first1 = 0d, first2 = 0d, first3 = 0d, first4 = 0d, first5 = 0d, first6 = 0d, first7 = 0d,
                first8 = 0d, first9 = 0d, first10 = 0d, first11 = 0d, first12 = 0d, first13 = 0d;
            double second1 = 0d, second2 = 0d, second3 = 0d, second4 = 0d, second5 = 0d, second6 = 0d, second7 = 0d,
                second8 = 0d, second9 = 0d, second10 = 0d, second11 = 0d, second12 = 0d, second13 = 0d;
            double third1 = 0d, third2 = 0d, third3 = 0d, third4 = 0d, third5 = 0d, third6 = 0d, third7 = 0d,
                third8 = 0d, third9 = 0d, third10 = 0d, third11 = 0d, third12 = 0d, third13 = 0d;

            string assetsQuery = "Assets";
            string liabilitiesQuery = "Liabilities";
            string equityQuery = "Equity";
            string openingBalanceQuery = "OPENING BALANCE";

            // The parameters are the year under "Active" and the from and to months, both under
            // "BalanceSheet", in that order.
            accounts = connection.AddQuery("TB 2021-05-21",
                new List<QueryParameter>
                    {
                        CreateParameter("Active", year),
                        CreateParameter("BalanceSheet", fromMonth),
                        CreateParameter("BalanceSheet", toMonth)
                    }, true);

            // When the account query returns no rows, the summary and opening-balance queries are
            // not run at all. Every total then stays zero and is written as an empty cell.
            if (accounts.Status)
            {
                // The loop runs while the query reports a current row. Skip at the end of each
                // pass moves to the next row, and the loop ends when Status turns false.
                while (accounts.Status)
                {
                    accountType = accounts.FieldGet("AccountType");
                    status = accounts.FieldGet("Active");

                    // GetPeriodFactor depends only on the current row and the range, so calling it
                    // again within a branch returns the same weight. For example, a row weighted
                    // 0.5 adds 0.5 to its category total and, when active, another 0.5 to
                    // activePeriods.
                    if (accountType == "Balance Sheet")
                    {
                        periods1 += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        amount1 += accounts.FieldGetDouble("Part3");
                        // Rows whose "Active" status differs from "StartPeriodID" also count
                        // toward activePeriods. Each category applies this same test.
                        if (status != "StartPeriodID")
                        {
                            activePeriods += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        }
                        // longTermPeriods gathers GetLongTermFactor weights only for the Balance
                        // Sheet, Liability, Capital and Fixed Asset & Depreciation categories.
                        longTermPeriods += GetLongTermFactor(year, fromMonth, toMonth, accounts);
                    }
                    else if (accountType == "Liability")
                    {
                        periods2 += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        amount2 += accounts.FieldGetDouble("Part3");
                        if (status != "StartPeriodID")
                        {
                            activePeriods += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        }
                        longTermPeriods += GetLongTermFactor(year, fromMonth, toMonth, accounts);
                    }
                    else if (accountType == "Capital")
                    {
                        periods3 += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        amount3 += accounts.FieldGetDouble("Part3");
                        if (status != "StartPeriodID")
                        {
                            activePeriods += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        }
                        longTermPeriods += GetLongTermFactor(year, fromMonth, toMonth, accounts);
                    }
                    else if (accountType == "Fixed Asset & Depreciation")
                    {
                        periods4 += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        amount3 += accounts.FieldGetDouble("Part3");
                        if (status != "StartPeriodID")
                        {
                            activePeriods += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        }
                        longTermPeriods += GetLongTermFactor(year, fromMonth, toMonth, accounts);
                    }
                    else if (accountType == "Cost of Sales")
                    {
                        periods5 += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        amount4 += accounts.FieldGetDouble("Part3");
                        if (status != "StartPeriodID")
                        {
                            activePeriods += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        }
                    }
                    else if (accountType == "Other Income (Continued Operations)")
                    {
                        // This category adds only to periods6 and activePeriods. It takes no
                        // "Part3" amount.
                        periods6 += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        if (status != "StartPeriodID")
                        {
                            activePeriods += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        }
                    }
                    else if (accountType == "Other Income (Discontinued Operations)")
                    {
                        periods7 += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        amount5 += accounts.FieldGetDouble("Part3");
                        if (status != "StartPeriodID")
                        {
                            activePeriods += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        }
                    }
                    else if (accountType == "OTHER")
                    {
                        // "OTHER" rows count twice: in the Balance Sheet totals (periods1 and
                        // amount1) and in their own extraPeriods1 and extraAmount.
                        periods1 += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        extraPeriods1 += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        amount1 += accounts.FieldGetDouble("Part3");
                        extraAmount += accounts.FieldGetDouble("Part3");
                        if (status != "StartPeriodID")
                        {
                            activePeriods += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        }
                    }
                    else if (accountType == StringTable.Get(-598209644))
                    {
                        // The string-table categories follow the same pattern as "OTHER". Each
                        // feeds one main category's period and amount totals plus its own
                        // extraPeriods and the shared extraAmount.
                        periods2 += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        extraPeriods2 += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        amount2 += accounts.FieldGetDouble("Part3");
                        extraAmount += accounts.FieldGetDouble("Part3");
                        if (status != "StartPeriodID")
                        {
                            activePeriods += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        }
                    }
                    else if (accountType == StringTable.Get(-598209618))
                    {
                        periods3 += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        extraPeriods3 += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        amount3 += accounts.FieldGetDouble("Part3");
                        extraAmount += accounts.FieldGetDouble("Part3");
                        if (status != "StartPeriodID")
                        {
                            activePeriods += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        }
                    }
                    else if (accountType == StringTable.Get(-598209608))
                    {
                        periods4 += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        extraPeriods4 += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        amount3 += accounts.FieldGetDouble("Part3");
                        extraAmount += accounts.FieldGetDouble("Part3");
                        if (status != "StartPeriodID")
                        {
                            activePeriods += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        }
                    }
                    else if (accountType == StringTable.Get(-598209614))
                    {
                        periods5 += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        extraPeriods5 += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        amount4 += accounts.FieldGetDouble("Part3");
                        extraAmount += accounts.FieldGetDouble("Part3");
                        if (status != "StartPeriodID")
                        {
                            activePeriods += GetPeriodFactor(year, fromMonth, toMonth, accounts);
                        }
                    }

                    // Without Skip the loop would read the same row forever, since Status would
                    // never change.
                    accounts.Skip();
                }

                // periods1 to periods6 are rounded to whole numbers one by one before being added,
                // with midpoints rounded away from zero. For example, 2.5 and 1.4 give 3 + 1 = 4,
                // where the unrounded sum would be 3.9.
                roundedPeriods = Math.Round(periods1, 0, MidpointRounding.AwayFromZero);
                roundedPeriods += Math.Round(periods2, 0, MidpointRounding.AwayFromZero);
                roundedPeriods += Math.Round(periods3, 0, MidpointRounding.AwayFromZero);
                roundedPeriods += Math.Round(periods4, 0, MidpointRounding.AwayFromZero);
                roundedPeriods += Math.Round(periods5, 0, MidpointRounding.AwayFromZero);
                roundedPeriods += Math.Round(periods6, 0, MidpointRounding.AwayFromZero);

                //------------------------------------------------------------------------------------------------------

                SumAccountTypes(year, fromMonth, toMonth, assetsQuery, ref first1, ref first2, ref first3, ref first4, ref first5, ref first6, ref first7, ref first8, ref first9, ref first10, ref first11, ref first12, ref first13);
                SumAccountTypes(year, fromMonth, toMonth, liabilitiesQuery, ref second1, ref second2, ref second3, ref second4, ref second5, ref second6, ref second7, ref second8, ref second9, ref second10, ref second11, ref second12, ref second13);
                SumAccountTypes(year, fromMonth, toMonth, equityQuery, ref third1, ref third2, ref third3, ref third4, ref third5, ref third6, ref third7, ref third8, ref third9, ref third10, ref third11, ref third12, ref third13);

                //------------------------------------------------------------------------------------------------------

                balances = connection.AddQuery(openingBalanceQuery,
                    new List<QueryParameter>
                        {
                            CreateParameter("Part0", year),
                            CreateParameter(StringTable.Get(-598200695), fromMonth),
                            CreateParameter(StringTable.Get(-598200695), toMonth)
                        }, true);

                // Main categories add to their amount and to balanceAmount. String-table and
                // "OTHER" rows add to their amount and to extraAmount instead, so each balance is
                // counted in exactly one of those two side totals.
                if (balances.Status)
                {
                    while (balances.Status)
                    {
                        accountType = balances.FieldGet("AccountType");

                        if (accountType == "Balance Sheet")
                        {
                            amount1 += balances.FieldGetDouble("LocalBalanceBF");
                            balanceAmount += balances.FieldGetDouble("LocalBalanceBF");
                        }
                        else if (accountType == "Liability")
                        {
                            amount2 += balances.FieldGetDouble("LocalBalanceBF");
                            balanceAmount += balances.FieldGetDouble("LocalBalanceBF");
                        }
                        else if (accountType == "Capital")
                        {
                            amount3 += balances.FieldGetDouble("LocalBalanceBF");
                            balanceAmount += balances.FieldGetDouble("LocalBalanceBF");
                        }
                        else if (accountType == "Fixed Asset & Depreciation")
                        {
                            amount4 += balances.FieldGetDouble("LocalBalanceBF");
                            balanceAmount += balances.FieldGetDouble("LocalBalanceBF");
                        }
                        else if (accountType == "Cost of Sales")
                        {
                            amount4 += balances.FieldGetDouble("LocalBalanceBF");
                            balanceAmount += balances.FieldGetDouble("LocalBalanceBF");
                        }
                        else if (accountType == "Other Income (Continued Operations)")
                        {
                        }
                        else if (accountType == "Other Income (Discontinued Operations)")
                        {
                            // This category's balance goes only to amount5 and is counted in
                            // neither balanceAmount nor extraAmount.
                            amount5 += balances.FieldGetDouble("LocalBalanceBF");
                        }
                        else if (accountType == "OTHER")
                        {
                            amount1 += balances.FieldGetDouble("LocalBalanceBF");
                            extraAmount += balances.FieldGetDouble("LocalBalanceBF");
                        }
                        else if (accountType == StringTable.Get(-598209644))
                        {
                            amount2 += balances.FieldGetDouble("LocalBalanceBF");
                            extraAmount += balances.FieldGetDouble("LocalBalanceBF");
                        }
                        else if (accountType == StringTable.Get(-598209618))
                        {
                            amount3 += balances.FieldGetDouble("LocalBalanceBF");
                            extraAmount += balances.FieldGetDouble("LocalBalanceBF");
                        }
                        else if (accountType == StringTable.Get(-598209608))
                        {
                            amount4 += balances.FieldGetDouble("LocalBalanceBF");
                            extraAmount += balances.FieldGetDouble("LocalBalanceBF");
                        }
                        else if (accountType == StringTable.Get(-598209614))
                        {
                            amount4 += balances.FieldGetDouble("LocalBalanceBF");
                            extraAmount += balances.FieldGetDouble("LocalBalanceBF");
                        }

                        // Skip advances the opening-balance cursor in the same way as in the
                        // account loop.
                        balances.Skip();
                    }
                }

                // The opening-balance query is created and released only inside the branch where
                // the account query had rows.
                connection.FreeQuery(balances);
            }

            // The account query is released after both loops, whether or not it returned rows.
            accounts.FreeQuery();

            //------------------------------------------------------------------------------------------------------

            SetAmount(rows, -598209959, periods1);
            SetScaledAmount(rows, -598209966, first1);
            SetScaledAmount(rows, -598209937, second1);
            SetScaledAmount(rows, -598209928, third1);
            SetAmount(rows, -598209931, periods2);
            SetScaledAmount(rows, -598210034, first2);
            SetScaledAmount(rows, -598210021, second2);
            SetScaledAmount(rows, -598210028, third2);
            SetAmount(rows, -598210015, periods3);
            SetScaledAmount(rows, -598209990, first3);
            SetScaledAmount(rows, -598209993, second3);
            SetScaledAmount(rows, -598209856, third3);
            SetAmount(rows, -598209827, periods4);
            SetScaledAmount(rows, -598209834, first4);
            SetScaledAmount(rows, -598209821, second4);
            SetScaledAmount(rows, -598209796, third4);
            SetAmount(rows, -598209911, periods5);
            SetScaledAmount(rows, -598209918, first5);
            SetScaledAmount(rows, -598209889, second5);
            SetScaledAmount(rows, -598209880, third5);
            SetScaledAmount(rows, -598209883, first6);
            SetScaledAmount(rows, -598209858, second6);
            SetScaledAmount(rows, -598210229, third6);
            SetAmount(rows, -598210236, periods6);
            SetAmount(rows, -598210223, roundedPeriods);
            SetScaledAmount(rows, -598210198, first7);
            SetScaledAmount(rows, -598210201, second7);
            SetScaledAmount(rows, -598210192, third7);
            SetAmount(rows, -598210291, longTermPeriods);
            SetAmount(rows, -598210298, extraPeriods1);
            SetScaledAmount(rows, -598210285, first8);
            SetScaledAmount(rows, -598210260, second8);
            SetScaledAmount(rows, -598210247, third8);
            SetAmount(rows, -598210254, extraPeriods2);
            SetScaledAmount(rows, -598210097, first9);
            SetScaledAmount(rows, -598210088, second9);
            SetScaledAmount(rows, -598210091, third9);
            SetAmount(rows, -598210066, extraPeriods3);
            SetScaledAmount(rows, -598210053, first10);
            SetScaledAmount(rows, -598210060, second10);
            SetScaledAmount(rows, -598210175, third10);
            SetAmount(rows, -598210150, extraPeriods4);
            SetScaledAmount(rows, -598210153, first11);
            SetScaledAmount(rows, -598210144, second11);
            SetScaledAmount(rows, -598210115, third11);
            SetAmount(rows, -598210122, extraPeriods5);
            SetScaledAmount(rows, -598210493, first12);
            SetScaledAmount(rows, -598210468, second12);
            SetScaledAmount(rows, -598210455, third12);
            SetAmount(rows, -598210462, activePeriods);
            SetScaledAmount(rows, -598210433, first13);
            SetScaledAmount(rows, -598210552, second13);
            SetScaledAmount(rows, -598210555, third13);
            SetAmount(rows, -598210530, periods7);
            SetAmount(rows, -598210517, amount1);
            SetAmount(rows, -598210524, amount2);
            SetAmount(rows, -598210511, amount3);
            SetAmount(rows, -598210358, amount4);
            SetAmount(rows, -598210361, balanceAmount);
            SetAmount(rows, -598210352, extraAmount);
            SetAmount(rows, -598210323, amount5);
        }

        /// <summary>
        /// A value of exactly zero becomes an empty cell. Any other value is formatted with "N",
        /// which gives group separators and two decimals in the current culture; 1234.5 becomes
        /// "1,234.50" under an English culture.
        /// </summary>
        private void SetAmount(List<ReportRow2> rows, int keyId, double amount)
        {
            queryService.SetRowValue(rows, StringTable.Get(keyId), amount != 0d ? amount.ToString("N") : string.Empty);
        }

        /// <summary>
        /// A non-zero value has 500 added, is truncated toward zero to a long and is then
        /// integer-divided by 100 before "N" formatting. For example, 12345 becomes 12845, then
        /// 128, then "128.00". A value of exactly zero becomes an empty cell.
        /// </summary>
        private void SetScaledAmount(List<ReportRow2> rows, int keyId, double amount)
        {
            queryService.SetRowValue(rows, StringTable.Get(keyId), amount == 0d ? string.Empty : ((long)(amount + 500d) / 100L).ToString("N"));
        }

        /// <summary>
        /// Runs one named summary query for the year and month range and sums its string-table
        /// amount field into per-category totals. The extra1 to extra5 outputs hold only the
        /// "OTHER" and string-table categories, and activeTotal holds rows whose status is not
        /// "StartPeriodID". total becomes the rounded sum of total1 to total6.
        /// </summary>
        private void SumAccountTypes(string year, string fromMonth, string toMonth, string queryName, ref double total1, ref double total2, ref double total3, ref double total4, ref double total5, ref double total6, ref double total, ref double extra1, ref double extra2, ref double extra3, ref double extra4, ref double extra5, ref double activeTotal)
        {
            // All outputs are zeroed first, so an empty query leaves every value at zero,
            // including total.
            total1 = total2 = total3 = total4 = total5 = total6 = total = extra1 = extra2 = extra3 = extra4 = extra5 = activeTotal = 0d;

            //------------------------------------------------------------------------------------------------------

            string accountType, status;

            // The amount column name comes from the string table and is read for every category.
            string amountField = StringTable.Get(-598196904);

            // The parameters are the year under "Part" and both months under "Active", in that
            // order.
            MyQuery query = connection.AddQuery(queryName,
                new List<QueryParameter>
                    {
                        CreateParameter("Part", year),
                        CreateParameter("Active", fromMonth),
                        CreateParameter("Active", toMonth)
                    }, true);

            if (query.Status)
            {
                while (query.Status)
                {
                    accountType = query.FieldGet("AccountType");
                    status = query.FieldGet("Active");

                    // Every matched category adds to one of total1 to total6 and, when the status
                    // is not "StartPeriodID", to activeTotal as well.
                    if (accountType == "Balance Sheet")
                    {
                        total1 = total1 + query.FieldGetDouble(amountField);
                        if (status != "StartPeriodID")
                        {
                            activeTotal = activeTotal + query.FieldGetDouble(amountField);
                        }
                    }
                    else if (accountType == "Liability")
                    {
                        total2 = total2 + query.FieldGetDouble(amountField);
                        if (status != "StartPeriodID")
                        {
                            activeTotal = activeTotal + query.FieldGetDouble(amountField);
                        }
                    }
                    else if (accountType == "Capital")
                    {
                        total3 = total3 + query.FieldGetDouble(amountField);
                        if (status != "StartPeriodID")
                        {
                            activeTotal = activeTotal + query.FieldGetDouble(amountField);
                        }
                    }
                    else if (accountType == "Fixed Asset & Depreciation")
                    {
                        total4 = total4 + query.FieldGetDouble(amountField);
                        if (status != "StartPeriodID")
                        {
                            activeTotal = activeTotal + query.FieldGetDouble(amountField);
                        }
                    }
                    else if (accountType == "Cost of Sales")
                    {
                        total5 = total5 + query.FieldGetDouble(amountField);
                        if (status != "StartPeriodID")
                        {
                            activeTotal = activeTotal + query.FieldGetDouble(amountField);
                        }
                    }
                    else if (accountType == StringTable.Get(-598210330))
                    {
                        // This string-table category is the only source for total6.
                        total6 = total6 + query.FieldGetDouble(amountField);
                        if (status != "StartPeriodID")
                        {
                            activeTotal = activeTotal + query.FieldGetDouble(amountField);
                        }
                    }
                    else if (accountType == "Other Income (Continued Operations)")
                    {
                    }
                    else if (accountType == "OTHER")
                    {
                        // "OTHER" rows add to total1 and also to extra1, so extra1 is always part
                        // of total1.
                        total1 = total1 + query.FieldGetDouble(amountField);
                        extra1 = extra1 + query.FieldGetDouble(amountField);
                        if (status != "StartPeriodID")
                        {
                            activeTotal = activeTotal + query.FieldGetDouble(amountField);
                        }
                    }
                    else if (accountType == StringTable.Get(-598209644))
                    {
                        total2 = total2 + query.FieldGetDouble(amountField);
                        extra2 = extra2 + query.FieldGetDouble(amountField);
                        if (status != "StartPeriodID")
                        {
                            activeTotal = activeTotal + query.FieldGetDouble(amountField);
                        }
                    }
                    else if (accountType == StringTable.Get(-598209618))
                    {
                        total3 = total3 + query.FieldGetDouble(amountField);
                        extra3 = extra3 + query.FieldGetDouble(amountField);
                        if (status != "StartPeriodID")
                        {
                            activeTotal = activeTotal + query.FieldGetDouble(amountField);
                        }
                    }
                    else if (accountType == StringTable.Get(-598209608))
                    {
                        total4 = total4 + query.FieldGetDouble(amountField);
                        extra4 = extra4 + query.FieldGetDouble(amountField);
                        if (status != "StartPeriodID")
                        {
                            activeTotal = activeTotal + query.FieldGetDouble(amountField);
                        }
                    }
                    else if (accountType == StringTable.Get(-598209614))
                    {
                        total5 = total5 + query.FieldGetDouble(amountField);
                        extra5 = extra5 + query.FieldGetDouble(amountField);
                        if (status != "StartPeriodID")
                        {
                            activeTotal = activeTotal + query.FieldGetDouble(amountField);
                        }
                    }

                    // Skip moves the cursor forward; the loop stops once Status turns false.
                    query.Skip();
                }

                //------------------------------------------------------------------------------------------------------

                total = total + total1 + total2 + total3 + total4 + total5 + total6;

                // Midpoints round away from zero, so 2.5 gives 3 and -2.5 gives -3. This rounding
                // happens only when the query returned rows.
                total = Math.Round(total, 0, MidpointRounding.AwayFromZero);
            }

            // The query is released whether or not it returned rows.
            query.FreeQuery();
        }

        /// <summary>
        /// Weights an account row by how much of the month range its opening-to-closing period
        /// covers. An exact match gives 1. A period inside the range gives closing minus opening
        /// divided by range end minus range start. A period that only overlaps or lies outside
        /// gives 0. For a March range (30 days from the 1st to the 31st), an account open from the
        /// 1st to the 16th gives 15/30 = 0.5.
        /// </summary>
        private double GetPeriodFactor(string year, string fromMonth, string toMonth, MyQuery query)
        {
            DateTime openingDate = query.FieldGetDate("OpeningDate");

            DateTime closingDate = query.FieldGetDate("ClosingDate");

            //------------------------------------------------------------------------------------------------------

            DateTime rangeStart = new DateTime(helper.ParseIntOrZero(year), helper.ParseIntOrZero(fromMonth), 1);

            // The range ends at midnight on the last day of toMonth. A year or month that
            // ParseIntOrZero turns into 0 makes the DateTime constructor or DaysInMonth throw
            // ArgumentOutOfRangeException, which reaches ExportReport's catch block.
            DateTime rangeEnd = new DateTime(helper.ParseIntOrZero(year), helper.ParseIntOrZero(toMonth), DateTime.DaysInMonth(helper.ParseIntOrZero(year), helper.ParseIntOrZero(toMonth)));

            //------------------------------------------------------------------------------------------------------

            if (rangeStart == openingDate && rangeEnd == closingDate)
            {
                // The ratio below would also give 1 for an exact match. Comparing DateTime values
                // includes the time of day, so a closing date later than midnight on the last day
                // does not match.
                return 1d;
            }
            else if (rangeStart <= openingDate && rangeEnd >= closingDate)
            {
                return (closingDate - openingDate).TotalDays / (rangeEnd - rangeStart).TotalDays;
            }

            return 0d;
        }

        /// <summary>
        /// Opens the help search window without blocking, so the report window stays usable while
        /// it is open.
        /// </summary>
        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            new SearchWindow(StringTable.Get(-598210320), false) { Owner = this }.Show();
        }

        /// <summary>
        /// Weights an account row for the from-month only, and only when the range start is fewer
        /// than 300 or more than 660 whole months after the row's string-table reference date. Rows
        /// inside that band always get 0.
        /// </summary>
        private double GetLongTermFactor(string year, string fromMonth, string toMonth, MyQuery query)
        {
            DateTime referenceDate = query.FieldGetDate(StringTable.Get(-598192612));

            // Year times 12 plus month gives a running month count, so subtracting two counts
            // gives whole months apart and ignores days. A reference in month 1 of year Y and a
            // start in month 1 of year Y+20 are 240 months apart, which is under 300, so the
            // weight is calculated.
            long referenceMonths = referenceDate.Year * 12 + referenceDate.Month;

            DateTime rangeStart = new DateTime(helper.ParseIntOrZero(year), helper.ParseIntOrZero(fromMonth), 1);

            long startMonths = rangeStart.Year * 12 + rangeStart.Month;

            //------------------------------------------------------------------------------------------------------

            if (startMonths - referenceMonths < 300L || startMonths - referenceMonths > 660L)
            {
                DateTime openingDate = query.FieldGetDate("OpeningDate");

                DateTime closingDate = query.FieldGetDate("ClosingDate");

                // The end of the range is the last day of the from-month; toMonth is not used
                // here. The weighting then follows the same rules as GetPeriodFactor.
                DateTime rangeEnd = new DateTime(rangeStart.Year, rangeStart.Month, DateTime.DaysInMonth(rangeStart.Year, rangeStart.Month));

                if (rangeStart == openingDate && rangeEnd == closingDate)
                {
                    return 1d;
                }
                else if (rangeStart <= openingDate && rangeEnd >= closingDate)
                {
                    return (closingDate - openingDate).TotalDays / (rangeEnd - rangeStart).TotalDays;
                }

                return 0d;
            }

            return 0d;
        }

        /// <summary>
        /// Header rows come first: the year and month title, the stored "PeriodID2" entry, the
        /// formatted date and the localized "PIN" text. After them comes one empty row per
        /// AmountKeyIds key, which FillReportRows fills in later.
        /// </summary>
        private List<ReportRow2> CreateReportRows(DateTime date, string year, string month)
        {
            List<ReportRow2> rows = new List<ReportRow2>();

            // The month text is parsed with ParseIntOrZero before GetMonthName, so non-numeric
            // input is passed as 0.
            rows.Add(CreateRow("TEXT2", year + StringTable.Get(-598184861) + helper.GetMonthName(helper.ParseIntOrZero(month))));
            // This reads the same stored entry as periodText, but fresh at export time, not from
            // the value cached in InitializeForm.
            rows.Add(CreateRow("STARTPERIOD", queryService.SaveEntry("PeriodID2", null, null, null)));
            rows.Add(CreateRow("Date1", helper.FormatDate(date)));
            rows.Add(CreateRow("PIN", localizer.Localize("PIN")));

            foreach (int keyId in AmountKeyIds)
            {
                // The rows start empty so that keys FillReportRows leaves at zero appear as blank
                // cells, matching how SetAmount and SetScaledAmount write zeros.
                rows.Add(CreateRow(StringTable.Get(keyId), string.Empty));
            }

            return rows;
        }

        /// <summary>
        /// The id is set in the initializer and the value through SetValue, so every row is
        /// complete when the helper returns it.
        /// </summary>
        private static ReportRow2 CreateRow(string id, string value)
        {
            ReportRow2 row = new ReportRow2 { Id = id };

            row.SetValue(value);

            return row;
        }

        /// <summary>
        /// Builds a name-value pair for the query calls. Several parameters in this class reuse the
        /// same name with different values, and their order in each list is preserved.
        /// </summary>
        private static QueryParameter CreateParameter(string name, string value)
        {
            QueryParameter parameter = new QueryParameter();

            parameter.Name = name;
            parameter.Value = value;

            return parameter;
        }
    }
}
