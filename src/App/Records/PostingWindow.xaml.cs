/*
 * Posts the lines for one code and period into a single target table, all inside one database
 * transaction, from a form with two input boxes whose save action runs Post. Post does nothing
 * when the existing-rows query returns a row for the same code and period. Otherwise it builds
 * grouped lines from the main query, sorts them by account, rounds each against the value stored
 * for the period before, and inserts them. It then appends rows from several further queries in a
 * fixed order. These steps share one insert buffer, one transaction and one running count. The
 * transaction is committed when that count is above zero and rolled back otherwise.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace App.Records
{
    public sealed partial class PostingWindow : BaseWindow {
        /// <summary>
        /// Context passed in by the caller; its parent view supplies the default period and gets
        /// its grid refreshed after a successful commit.
        /// </summary>
        private readonly RecordContext context;
        private RecordForm form;
        /// <summary>
        /// Period selected in the parent view when the form was built; Post compares it with the
        /// current selection to decide whether to refresh the grid.
        /// </summary>
        private string defaultPeriod;
        private readonly DataHelper helper = new DataHelper();
        /// <summary>
        /// Connection and localizer come from DataHelper's shared values when the window is
        /// constructed, and the casts throw if a stored value has another type. Every query and the
        /// transaction in Post run on this one connection.
        /// </summary>
        private readonly Shared.MyConnect connection = (Shared.MyConnect)DataHelper.GetSharedValue(StringTable.Get(-598187671));
        private readonly Localizer localizer = new Localizer((string)DataHelper.GetSharedValue(StringTable.Get(-598187655)));
        private readonly LookupService lookupService = new LookupService();
        private readonly QueryService queryService = new QueryService();

        /// <summary>
        /// InitializeComponent must run first, because InitializeForm wires the XAML controls, such
        /// as periodPicker, runButton and the boxes, into the form.
        /// </summary>
        public PostingWindow(RecordContext context) { InitializeComponent(); this.context = context; InitializeForm(this.context); }
        /// <summary>
        /// Two fields are added in order before form.Initialize runs, so the field list is complete
        /// when the form sets itself up.
        /// </summary>
        private void InitializeForm(RecordContext context) {
            // Read before the form is built so the second field can start with the parent view's
            // current selection.
            defaultPeriod = context.ParentView.GetSelectedValue(StringTable.Get(-598187528));
            // Save calls Post and Refresh calls RefreshResult; Info and ActionButton hand the
            // period picker and the run button to the form.
            form = new RecordForm {
                TableName = StringTable.Get(-598082601),
                Window = this,
                Refresh = new RefreshHandler(RefreshResult),
                Mode = EditMode.Process,
                Save = new SaveHandler(Post),
                Info = periodPicker,
                ActionButton = runButton
            };
            // First field: its starting value comes from queryService.SaveEntry and it is checked
            // by form.CheckField, with firstLabel and firstBox as its controls.
            form.Fields.Add(form.CreateField(
                StringTable.Get(-598196090),
                queryService.SaveEntry(StringTable.Get(-598187662), null, null, null),
                new ActionHandler(form.CheckField),
                firstLabel,
                firstBox,
                null,
                null
            ));
            // Second field starts at defaultPeriod and is checked by ValidatePeriod; F1 is bound
            // to OpenLookup, with lookupButton as the matching trigger.
            form.Fields.Add(form.CreateField(
                StringTable.Get(-598196076),
                defaultPeriod,
                new ActionHandler(ValidatePeriod),
                secondLabel,
                secondBox,
                new List<KeyBinding> { new KeyBinding { key = Key.F1, trigger = lookupButton, handler = new KeyHandler(OpenLookup) } },
                null
            ));
            // Called only after both fields are in form.Fields.
            form.Initialize();
        }
        /// <summary>
        /// Opens a modal parameter dialog owned by this window, whose two entries write into
        /// secondBox and resultBox. ShowDialog blocks until the dialog closes, and the method
        /// returns true whatever the user chose.
        /// </summary>
        private bool OpenLookup() { var dialog = new ParameterDialog(StringTable.Get(-598187538), new List<DialogField> { new DialogField { Name = StringTable.Get(-598187528), Target = secondBox }, new DialogField { Name = StringTable.Get(-598187530), Target = resultBox } }, DialogMode.Lookup) { Owner = this }; dialog.ShowDialog(); return true; }
        /// <summary>
        /// Looks up the second field's current value with a single parameter whose value is empty.
        /// It writes the looked-up text into resultBox even when nothing is found, and returns
        /// whether a match was found, which serves as the field check result.
        /// </summary>
        private bool ValidatePeriod() { var parameters = new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598187528), Value = string.Empty } }; var found = lookupService.ExecuteLookupValue(form, StringTable.Get(-598196076), form.GetFieldValue(StringTable.Get(-598196076)), 2, ValidationMode.None, StringTable.Get(-598187644)
            , parameters, StringTable.Get(-598187530), out var result); resultBox.Text = result; return found; }
        /// <summary>
        /// Orders lines by Title with string.CompareTo, which compares under the current culture;
        /// Post uses it to sort the built lines by account before inserting them.
        /// </summary>
        private int CompareLines(LedgerLine first, LedgerLine second) { return first.Title.CompareTo(second.Title); }
        /// <summary>
        /// Reads a stored value for the same code, account and description from the period before.
        /// The period text is parsed, one is subtracted, and the result goes to helper.PadNumber
        /// with width 2, so period 08 asks for 7. The query runs inside the caller's transaction.
        /// With no row the amount is 0, and the query is freed on both paths.
        /// </summary>
        private double GetPreviousAmount(string code, string period, string account, string description, string field, DbTransaction transaction) { double amount; var query = queryService.BuildRangeQuery(code, helper.PadNumber(helper.ParseIntOrZero(period) - 1, 2), account, description, transaction); if (query.Status) amount = query.FieldGetDouble(field); else amount = 0; query.FreeQuery(); return amount; }

        /// <summary>
        /// Performs the posting and returns false on every path; outcomes are reported through
        /// message dialogs, and the parent context is told to refresh only after a commit that
        /// succeeds.
        /// </summary>
        private bool Post() {
            // onlyUndated is false when the check box state is null. Code and period are taken
            // from the boxes as typed, not from the form's field values.
            var code = firstBox.Text; var period = secondBox.Text; var onlyUndated = skipUndatedCheck.IsChecked ?? false;
            Shared.MyQuery source, posting;
            bool ok = true;
            var mainSql = StringTable.Get(-598107054);
            var deductionSql = StringTable.Get(-598107194);
            var openSql = StringTable.Get(-598107450);
            var extraSql = StringTable.Get(-598107662);
            var detailSql = StringTable.Get(-598107986);
            var pendingSql = StringTable.Get(-598108579);
            var blockSql = StringTable.Get(-598108802);
            var accountSql = StringTable.Get(-598109142);
            var fallbackSql = StringTable.Get(-598109040);
            var rangeSql = StringTable.Get(-598109400);
            var settingSql = StringTable.Get(-598109189);
            var totalsSql = StringTable.Get(-598169269);
            var existingSql = StringTable.Get(-598109290);
            var fixedSql = StringTable.Get(-598109609);
            // The main query takes code and period; the same parameters list is reused later for
            // the open, block, pending, extra, totals and detail queries.
            var parameters = new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598179845), Value = code }, new QueryParameter { Name = StringTable.Get(-598179959), Value = period } }; source = connection.AddQuery(mainSql, parameters, true);
            // With no main row nothing is posted, and a message is shown at the end of the method.
            if (source.Status) {
                var existingParameters = new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598196090), Value = code }, new QueryParameter { Name = StringTable.Get(-598196076), Value = period } };
                // posting is both the guard and the insert buffer. A row from existingSql means
                // this code and period were already posted, and the else branch reports that
                // without writing anything.
                var lines = new List<LedgerLine>(); posting = connection.AddQuery(existingSql, existingParameters, true); if (!posting.Status) {
                    // count tallies every row prepared for insert across all sections; it decides
                    // between commit and rollback and is shown in the final message.
                    int count = 0; while (source.Status)
                    {
                        string account = string.Empty;
                        // Rows are consumed in runs of equal key, so rows with equal keys must
                        // arrive next to each other; a key that reappears later forms a second
                        // run. Description and reference come from the first row of each run.
                        string groupAccount = string.Empty; string key = source.FieldGet(StringTable.Get(-598180127)); string description = source.FieldGet(StringTable.Get(-598180097)); string reference = source.FieldGet(StringTable.Get(-598121412)); source.FieldGet(StringTable.Get(-598119023)); double amount = 0; double groupAmount = 0; while (source.Status && key == source.FieldGet(StringTable.Get(-598180127)))
                        {
                            // A flag beginning with 'N' adds the row to the plain amount under the
                            // row's own account. Otherwise, certain keys add to groupAmount and
                            // take groupAccount from a fixed lookup, and any other key also goes
                            // to the plain amount. For both totals, the account from the last
                            // matching row of the run is kept.
                            if (source.FieldGet(StringTable.Get(-598119023))[0] == 'N') { account = source.FieldGet(StringTable.Get(-598120996)); amount += source.FieldGetDouble(StringTable.Get(-598125125)); }
                            else if (key == StringTable.Get(-598194901)) { groupAccount = queryService.LookupValue(StringTable.Get(-598081920), null); groupAmount += source.FieldGetDouble(StringTable.Get(-598125125)); }
                            else if (key == StringTable.Get(-598194745)) { groupAccount = queryService.LookupValue(StringTable.Get(-598081815), null); groupAmount += source.FieldGetDouble(StringTable.Get(-598125125)); }
                            else if (key == StringTable.Get(-598194707) || key == StringTable.Get(-598194714) || key == StringTable.Get(-598109676)) { groupAccount = queryService.LookupValue(StringTable.Get(-598082030), null); groupAmount += source.FieldGetDouble(StringTable.Get(-598125125)); }
                            else if (key == StringTable.Get(-598194736)) { groupAccount = queryService.LookupValue(StringTable.Get(-598081883), null); groupAmount += source.FieldGetDouble(StringTable.Get(-598125125)); }
                            else { account = source.FieldGet(StringTable.Get(-598120996)); amount += source.FieldGetDouble(StringTable.Get(-598125125)); }
                            // Skip advances the shared cursor; after the last row Status turns
                            // false, which ends both loops.
                            source.Skip();
                        }
                        // A run gives up to two lines: one for the plain total and one for the
                        // grouped total, whose subtitle gets a fixed prefix. A total of zero or
                        // below gives no line. LedgerLine holds the account in Title, the
                        // description in Subtitle, the reference in Footer and the amount in
                        // PageWidth; the other sizes are zero.
                        if (amount > 0) lines.Add(new LedgerLine { Title = account, Subtitle = description, Footer = reference, PageWidth = amount, PageHeight = 0, MarginWidth = 0, MarginHeight = 0 }); if (groupAmount > 0) lines.Add(new LedgerLine { Title = groupAccount, Subtitle = StringTable.Get(-598109663) + description, Footer = reference, PageWidth = groupAmount, PageHeight = 0, MarginWidth = 0, MarginHeight = 0 });
                    }
                    // The main query is freed before writing, lines are sorted by account, and one
                    // transaction is opened for every insert that follows. posting.Status is set
                    // to true before its empty result object is reused as the buffer for
                    // ClearFieldsInfo, FieldPut and Insert.
                    connection.FreeQuery(source); lines.Sort(CompareLines); DbTransaction transaction = connection.BeginTransaction(); posting.Status = true; foreach (var line in lines)
                    {
                        // previous is read, inside the same transaction and for the period before,
                        // from the column that this loop later fills with rounded minus
                        // difference. Text is cut to 35 characters. ClearFieldsInfo empties the
                        // buffer so that no value carries over from the previous line.
                        var kind = line.Title; double previous = GetPreviousAmount(code, period, line.Title, line.Subtitle, StringTable.Get(-598106767), transaction); var text = line.Subtitle; double amount = line.PageWidth; var reference = line.Footer; count++; if (text.Length > 35) text = text.Substring(0, 35); posting.ClearFieldsInfo(); posting.FieldPut(StringTable.Get(-598196090), code); posting.FieldPut(StringTable.Get(-598196076), period); posting.FieldPut(StringTable.Get(-598196062), line.Title); posting.FieldPut(StringTable.Get(-598188044), text); posting.FieldPut(StringTable.Get(-598188056), amount, 0, false);
                        // difference is the truncated amount minus the truncated previous value,
                        // rounded half up to a multiple of 1000: 1499 gives floor(1.999) × 1000 =
                        // 1000, 1500 gives 2000, and -1500 gives -1000. One kind stores the raw
                        // amount instead. Another first subtracts the summed fixed and deduction
                        // rows, then recomputes the rounding from the reduced amount. Every line
                        // then stores previous and rounded minus difference, for example 1000 -
                        // 1499 = -501. A failed insert, meaning a negative result, stops the loop
                        // with ok false.
                        long difference, rounded; difference = (long)amount - (long)previous; rounded = (long)Math.Floor((difference + 500L) / 1000.0) * 1000L; double roundedAmount = rounded; if (kind == StringTable.Get(-598109637)) { posting.FieldPut(StringTable.Get(-598188070), amount, 2, false); } else if (kind == StringTable.Get(-598109501)) { double deducted = 0; Shared.MyQuery fixedQuery, deductionQuery; fixedQuery = connection.AddQuery(fixedSql, new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598165205), Value = code }, new QueryParameter { Name = StringTable.Get(-598165191), Value = period } }, true, transaction); while (fixedQuery.Status) { deducted += fixedQuery.FieldGetDouble(StringTable.Get(-598165037)); fixedQuery.Skip(); } fixedQuery.FreeQuery(); deductionQuery = connection.AddQuery(deductionSql, new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598179845), Value = code }, new QueryParameter { Name = StringTable.Get(-598179959), Value = period } }, true, transaction); while (deductionQuery.Status) { deducted += deductionQuery.FieldGetDouble(StringTable.Get(-598125125)); deductionQuery.Skip(); } deductionQuery.FreeQuery(); amount -= deducted; posting.FieldPut(StringTable.Get(-598188056), amount, 0, false); difference = (long)amount - (long)previous; rounded = (long)Math.Floor((difference + 500L) / 1000.0) * 1000L; roundedAmount = rounded; posting.FieldPut(StringTable.Get(-598188070), roundedAmount, 2, false); } else { posting.FieldPut(StringTable.Get(-598188070), roundedAmount, 2, false); } posting.FieldPut(StringTable.Get(-598188058), previous, 2, false); roundedAmount = rounded - difference; posting.FieldPut(StringTable.Get(-598106767), roundedAmount, 2, false); posting.FieldPut(StringTable.Get(-598188084), StringTable.Get(-598183900)); posting.FieldPut(StringTable.Get(-598188226), reference); ok = posting.Insert(StringTable.Get(-598082601), transaction) >= 0; if (!ok) { break; }
                    }
                    // The sorted lines are no longer needed once they have been inserted.
                    lines.Clear();
                    // Each following section runs only while ok holds, so the first failed insert
                    // keeps the later sections from writing.
                    if (ok)
                    {
                        // Open rows use the same code and period parameters and are read inside
                        // the posting transaction.
                        var openQuery = connection.AddQuery(openSql, parameters, true, transaction);
                        while (openQuery.Status && ok)
                        {
                            var date = openQuery.FieldGetDate(StringTable.Get(-598192877));
                            // With the check box set, only rows whose date has year 1, the year of
                            // DateTime.MinValue, are posted. Skipped rows are still passed over by
                            // Skip and are not counted.
                            if (!onlyUndated || date.Year == 1)
                            {
                                count++;
                                // Text is two source fields joined by a fixed separator, cut to 35
                                // characters.
                                string text = openQuery.FieldGet(StringTable.Get(-598180562)) + StringTable.Get(-598193052) + openQuery.FieldGet(StringTable.Get(-598183914));
                                if (text.Length > 35)
                                    text = text.Substring(0, 35);
                                posting.ClearFieldsInfo();
                                posting.FieldPut(StringTable.Get(-598196090), code);
                                posting.FieldPut(StringTable.Get(-598196076), period);
                                posting.FieldPut(StringTable.Get(-598196062), openQuery.FieldGet(StringTable.Get(-598191976)));
                                posting.FieldPut(StringTable.Get(-598188044), text);
                                posting.FieldPut(StringTable.Get(-598188056), openQuery.FieldGetDouble(StringTable.Get(-598125125)), 0, false);
                                posting.FieldPut(StringTable.Get(-598188070), openQuery.FieldGetDouble(StringTable.Get(-598125125)), 0, false);
                                // The previous and remainder columns take a fixed string value
                                // here instead of computed numbers, unlike the grouped lines.
                                posting.FieldPut(StringTable.Get(-598188058), StringTable.Get(-598183900));
                                posting.FieldPut(StringTable.Get(-598106767), StringTable.Get(-598183900));
                                posting.FieldPut(StringTable.Get(-598188084), StringTable.Get(-598188449));
                                posting.FieldPut(StringTable.Get(-598188226), openQuery.FieldGet(StringTable.Get(-598180562)));
                                // The loop condition checks ok, so a failed insert ends this
                                // section after its Skip.
                                ok = posting.Insert(StringTable.Get(-598082601), transaction) >= 0;
                            }
                            openQuery.Skip();
                        }
                        openQuery.FreeQuery();
                    }
                    if (ok)
                    {
                        // blockQuery is only tested for Status and never advanced. If it returns
                        // any row, the pending section posts nothing; otherwise pending rows are
                        // posted like the open rows, under the same date filter.
                        var blockQuery = connection.AddQuery(blockSql, parameters, true, transaction); var pendingQuery = connection.AddQuery(pendingSql, parameters, true, transaction);
                        while (!blockQuery.Status && pendingQuery.Status && ok)
                        {
                            var date = pendingQuery.FieldGetDate(StringTable.Get(-598192877));
                            if (!onlyUndated || date.Year == 1)
                            {
                                count++;
                                string text = pendingQuery.FieldGet(StringTable.Get(-598180562)) + StringTable.Get(-598193052) + pendingQuery.FieldGet(StringTable.Get(-598183914));
                                if (text.Length > 35)
                                    text = text.Substring(0, 35);
                                posting.ClearFieldsInfo();
                                posting.FieldPut(StringTable.Get(-598196090), code);
                                posting.FieldPut(StringTable.Get(-598196076), period);
                                posting.FieldPut(StringTable.Get(-598196062), pendingQuery.FieldGet(StringTable.Get(-598191976)));
                                posting.FieldPut(StringTable.Get(-598188044), text);
                                posting.FieldPut(StringTable.Get(-598188056), pendingQuery.FieldGet(StringTable.Get(-598125125)));
                                posting.FieldPut(StringTable.Get(-598188070), pendingQuery.FieldGet(StringTable.Get(-598125125)));
                                posting.FieldPut(StringTable.Get(-598188058), StringTable.Get(-598183900));
                                posting.FieldPut(StringTable.Get(-598106767), StringTable.Get(-598183900));
                                posting.FieldPut(StringTable.Get(-598188084), StringTable.Get(-598188449));
                                posting.FieldPut(StringTable.Get(-598188226), pendingQuery.FieldGet(StringTable.Get(-598180562)));
                                ok = posting.Insert(StringTable.Get(-598082601), transaction) >= 0;
                            }
                            pendingQuery.Skip();
                        }
                        pendingQuery.FreeQuery();
                        blockQuery.FreeQuery();
                    }
                    if (ok)
                    {
                        // Extra rows have no date filter, and one column takes a different fixed
                        // value than it does for the open and pending rows.
                        var extraQuery = connection.AddQuery(extraSql, parameters, true, transaction);
                        while (extraQuery.Status && ok)
                        {
                            count++;
                            string text = extraQuery.FieldGet(StringTable.Get(-598180562)) + StringTable.Get(-598193052) + extraQuery.FieldGet(StringTable.Get(-598183914));
                            if (text.Length > 35)
                                text = text.Substring(0, 35);
                            posting.ClearFieldsInfo();
                            posting.FieldPut(StringTable.Get(-598196090), code);
                            posting.FieldPut(StringTable.Get(-598196076), period);
                            posting.FieldPut(StringTable.Get(-598196062), extraQuery.FieldGet(StringTable.Get(-598191976)));
                            posting.FieldPut(StringTable.Get(-598188044), text);
                            posting.FieldPut(StringTable.Get(-598188056), extraQuery.FieldGetDouble(StringTable.Get(-598125125)), 0, false);
                            posting.FieldPut(StringTable.Get(-598188070), extraQuery.FieldGetDouble(StringTable.Get(-598125125)), 0, false);
                            posting.FieldPut(StringTable.Get(-598188058), StringTable.Get(-598183900));
                            posting.FieldPut(StringTable.Get(-598106767), StringTable.Get(-598183900));
                            posting.FieldPut(StringTable.Get(-598188084), StringTable.Get(-598183876));
                            posting.FieldPut(StringTable.Get(-598188226), extraQuery.FieldGet(StringTable.Get(-598180562)));
                            ok = posting.Insert(StringTable.Get(-598082601), transaction) >= 0;
                            extraQuery.Skip();
                        }
                        connection.FreeQuery(extraQuery);
                    }
                    if (ok)
                    {
                        // Totals are read as one row; each of its three total fields that is above
                        // zero adds one row, in a fixed order.
                        var totalsQuery = connection.AddQuery(totalsSql, parameters, true, transaction);
                        if (totalsQuery.Status)
                        {
                            if (totalsQuery.FieldGetDouble(StringTable.Get(-598166434)) > 0)
                            {
                                // The account for the first total comes from a settings row found
                                // by a fixed key. The row text is the localized field name cut to
                                // 60 characters, and the reference is the setting's name cut to
                                // 32.
                                var settingQuery = connection.AddQuery(settingSql, new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598203729), Value = StringTable.Get(-598109461) } }, true, transaction);
                                if (settingQuery.Status)
                                {
                                    count++;
                                    string text = localizer.Localize(StringTable.Get(-598166434)); if (text.Length > 60)
                                        text = text.Substring(0, 60); posting.ClearFieldsInfo(); posting.FieldPut(StringTable.Get(-598196090), code);
                                    posting.FieldPut(StringTable.Get(-598196076), period); posting.FieldPut(StringTable.Get(-598196062), settingQuery.FieldGet(StringTable.Get(-598109467))); posting.FieldPut(StringTable.Get(-598188044), text); posting.FieldPut(StringTable.Get(-598188056), totalsQuery.FieldGetDouble(StringTable.Get(-598166434)), 0, false); posting.FieldPut(StringTable.Get(-598188070), totalsQuery.FieldGetDouble(StringTable.Get(-598166434)), 0, false); posting.FieldPut(StringTable.Get(-598188058), StringTable.Get(-598183900)); posting.FieldPut(StringTable.Get(-598106767), StringTable.Get(-598183900)); posting.FieldPut(StringTable.Get(-598188084), StringTable.Get(-598189048)); var name = settingQuery.FieldGet(StringTable.Get(-598196918)); if (name.Length > 32)
                                        name = name.Substring(0, 32); posting.FieldPut(StringTable.Get(-598188226), name); ok = posting.Insert(StringTable.Get(-598082601), transaction) >= 0;
                                }
                                else
                                {
                                    // A missing setting only shows an information message; ok
                                    // keeps its value, and the remaining totals and sections still
                                    // run.
                                    MessageDialog.ShowMessage(this, localizer.Localize(StringTable.Get(-598180830)), localizer.Localize(StringTable.Get(-598109453)), MessageKind.Information); }
                                settingQuery.FreeQuery();
                            }
                            // Same steps for the second total with its own settings key, now also
                            // requiring ok.
                            if (totalsQuery.FieldGetDouble(StringTable.Get(-598166358)) > 0 && ok)
                            {
                                var settingQuery = connection.AddQuery(settingSql, new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598203729), Value = StringTable.Get(-598109563) } }, true, transaction);
                                if (settingQuery.Status)
                                {
                                    count++; string text = localizer.Localize(StringTable.Get(-598166358)); if (text.Length > 60)
                                        text = text.Substring(0, 60); posting.ClearFieldsInfo(); posting.FieldPut(StringTable.Get(-598196090), code);
                                    posting.FieldPut(StringTable.Get(-598196076), period); posting.FieldPut(StringTable.Get(-598196062), settingQuery.FieldGet(StringTable.Get(-598109467))); posting.FieldPut(StringTable.Get(-598188044), text); posting.FieldPut(StringTable.Get(-598188056), totalsQuery.FieldGetDouble(StringTable.Get(-598166358)), 0, false); posting.FieldPut(StringTable.Get(-598188070), totalsQuery.FieldGetDouble(StringTable.Get(-598166358)), 0, false); posting.FieldPut(StringTable.Get(-598188058), StringTable.Get(-598183900)); posting.FieldPut(StringTable.Get(-598106767), StringTable.Get(-598183900)); posting.FieldPut(StringTable.Get(-598188084), StringTable.Get(-598189048)); var name = settingQuery.FieldGet(StringTable.Get(-598196918)); if (name.Length > 32)
                                        name = name.Substring(0, 32); posting.FieldPut(StringTable.Get(-598188226), name); ok = posting.Insert(StringTable.Get(-598082601), transaction) >= 0;
                                }
                                else
                                {
                                    MessageDialog.ShowMessage(this, localizer.Localize(StringTable.Get(-598180830)), localizer.Localize(StringTable.Get(-598109537)), MessageKind.Information); }
                                settingQuery.FreeQuery();
                            }
                            // Same steps for the third total with its own settings key.
                            if (totalsQuery.FieldGetDouble(StringTable.Get(-598166598)) > 0 && ok)
                            {
                                var settingQuery = connection.AddQuery(settingSql, new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598203729), Value = StringTable.Get(-598109535) } }, true, transaction);
                                if (settingQuery.Status)
                                {
                                    count++;
                                    string text = localizer.Localize(StringTable.Get(-598166598));
                                    if (text.Length > 60)
                                        text = text.Substring(0, 60);
                                    posting.ClearFieldsInfo();
                                    posting.FieldPut(StringTable.Get(-598196090), code);
                                    posting.FieldPut(StringTable.Get(-598196076), period);
                                    posting.FieldPut(StringTable.Get(-598196062), settingQuery.FieldGet(StringTable.Get(-598109467)));
                                    posting.FieldPut(StringTable.Get(-598188044), text);
                                    posting.FieldPut(StringTable.Get(-598188056), totalsQuery.FieldGetDouble(StringTable.Get(-598166598)), 0, false);
                                    posting.FieldPut(StringTable.Get(-598188070), totalsQuery.FieldGetDouble(StringTable.Get(-598166598)), 0, false);
                                    posting.FieldPut(StringTable.Get(-598188058), StringTable.Get(-598183900));
                                    posting.FieldPut(StringTable.Get(-598106767), StringTable.Get(-598183900));
                                    posting.FieldPut(StringTable.Get(-598188084), StringTable.Get(-598189048));
                                    var name = settingQuery.FieldGet(StringTable.Get(-598196918));
                                    if (name.Length > 32)
                                        name = name.Substring(0, 32);
                                    posting.FieldPut(StringTable.Get(-598188226), name);
                                    ok = posting.Insert(StringTable.Get(-598082601), transaction) >= 0;
                                }
                                else {
                                    MessageDialog.ShowMessage(this, localizer.Localize(StringTable.Get(-598180830)), localizer.Localize(StringTable.Get(-598109509)), MessageKind.Information);
                                }
                                settingQuery.FreeQuery();
                            }
                        }
                        totalsQuery.FreeQuery();
                    }

                    // The detail query reuses the source variable. Unlike the earlier sections, it
                    // is opened even when ok is false, but its loop then inserts nothing.
                    source = connection.AddQuery(detailSql, parameters, true, transaction);

                    while (source.Status && ok)
                    {
                        count++;
                        // Text joins three fields with the fixed separator and is cut to 60
                        // characters.
                        string text = source.FieldGet(StringTable.Get(-598180562)) + StringTable.Get(-598193052) + source.FieldGet(StringTable.Get(-598183914)) + StringTable.Get(-598193052) + source.FieldGet(StringTable.Get(-598180127));
                        if (text.Length > 60)
                            text = text.Substring(0, 60);
                        posting.ClearFieldsInfo();
                        posting.FieldPut(StringTable.Get(-598196090), code);
                        posting.FieldPut(StringTable.Get(-598196076), period);
                        posting.FieldPut(StringTable.Get(-598196062), source.FieldGet(StringTable.Get(-598127884)));
                        posting.FieldPut(StringTable.Get(-598188044), text);
                        posting.FieldPut(StringTable.Get(-598188056), source.FieldGetDouble(StringTable.Get(-598125125)), 0, false);
                        posting.FieldPut(StringTable.Get(-598188070), source.FieldGetDouble(StringTable.Get(-598125125)), 0, false);
                        posting.FieldPut(StringTable.Get(-598188058), StringTable.Get(-598183900));
                        posting.FieldPut(StringTable.Get(-598106767), StringTable.Get(-598183900));
                        posting.FieldPut(StringTable.Get(-598188084), StringTable.Get(-598188158));
                        // The reference falls back to the first field when the second is empty.
                        posting.FieldPut(StringTable.Get(-598188226), (source.FieldGet(StringTable.Get(-598202014)) == string.Empty) ? source.FieldGet(StringTable.Get(-598180562)) : source.FieldGet(StringTable.Get(-598202014)));
                        // The extra column takes the first value found among four sources. The
                        // row's own field comes first. For keys between two fixed bounds under
                        // culture-sensitive CompareTo, the range query is next. Other keys use the
                        // account query, and the fallback query only when that returns no row. If
                        // none gives a value, the column stays unset after ClearFieldsInfo.
                        if (source.FieldGet(StringTable.Get(-598127998)) != string.Empty)
                            posting.FieldPut(StringTable.Get(-598188116), source.FieldGet(StringTable.Get(-598127998)));
                        else if (source.FieldGet(StringTable.Get(-598180127)).CompareTo(StringTable.Get(-598127890)) >= 0 && source.FieldGet(StringTable.Get(-598180127)).CompareTo(StringTable.Get(-598127877)) <= 0)
                        {
                            // Used only when the range row's key field is non-empty.
                            var rangeQuery = connection.AddQuery(rangeSql, new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598199479), Value = source.FieldGet(StringTable.Get(-598192230)) }, new QueryParameter { Name = StringTable.Get(-598118850), Value = StringTable.Get(-598117004) }, new QueryParameter { Name = StringTable.Get(-598199340), Value = source.FieldGet(StringTable.Get(-598180127)) } }, true, transaction);
                            if (rangeQuery.Status && rangeQuery.FieldGet(StringTable.Get(-598199340)) != string.Empty)
                                posting.FieldPut(StringTable.Get(-598188116), rangeQuery.FieldGet(StringTable.Get(-598114910)));
                            rangeQuery.FreeQuery();
                        }
                        else
                        {
                            // An account row with an empty value leaves the column unset and does
                            // not try the fallback.
                            var accountQuery = connection.AddQuery(accountSql, new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598199479), Value = source.FieldGet(StringTable.Get(-598192230)) }, new QueryParameter { Name = StringTable.Get(-598118850), Value = source.FieldGet(StringTable.Get(-598180127)) }, new QueryParameter { Name = StringTable.Get(-598199519), Value = source.FieldGet(StringTable.Get(-598127884)) }, new QueryParameter { Name = StringTable.Get(-598118708), Value = source.FieldGet(StringTable.Get(-598183914)) } }, true, transaction);
                            if (accountQuery.Status)
                            {
                                if (accountQuery.FieldGet(StringTable.Get(-598114822)) != string.Empty)
                                    posting.FieldPut(StringTable.Get(-598188116), accountQuery.FieldGet(StringTable.Get(-598114822)));
                            }
                            else
                            {
                                // The fallback passes a fixed value in place of the key parameter
                                // and sends the row key under a different parameter name.
                                var fallbackQuery = connection.AddQuery(fallbackSql, new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598199479), Value = source.FieldGet(StringTable.Get(-598192230)) }, new QueryParameter { Name = StringTable.Get(-598118850), Value = StringTable.Get(-598117004) }, new QueryParameter { Name = StringTable.Get(-598118779), Value = source.FieldGet(StringTable.Get(-598180127)) }, new QueryParameter { Name = StringTable.Get(-598199519), Value = source.FieldGet(StringTable.Get(-598127884)) }, new QueryParameter { Name = StringTable.Get(-598118708), Value = source.FieldGet(StringTable.Get(-598183914)) } }, true, transaction);
                                if (fallbackQuery.Status)
                                {
                                    if (fallbackQuery.FieldGet(StringTable.Get(-598114822)) != string.Empty)
                                        posting.FieldPut(StringTable.Get(-598188116), fallbackQuery.FieldGet(StringTable.Get(-598114822)));
                                }
                                fallbackQuery.FreeQuery();
                            }
                            connection.FreeQuery(accountQuery);
                        }
                        // Each detail row is inserted inside the transaction; a failure ends the
                        // loop.
                        ok = posting.Insert(StringTable.Get(-598082601), transaction) >= 0;
                        source.Skip();
                    }
                    connection.FreeQuery(source);

                    // Commit happens when count is above zero and rollback otherwise; count is
                    // raised before each insert, so a count of zero means no section had a row to
                    // post.
                    if (count > 0) {
                        // NeedsRefresh carries the commit result back to the caller; the grid is
                        // refreshed now only if the parent view still has the period that was
                        // selected when this form was built.
                        context.NeedsRefresh = connection.Commit(transaction); if (context.NeedsRefresh && defaultPeriod == context.ParentView.GetSelectedValue(StringTable.Get(-598187528))) { context.RefreshGrid(); }
                        // The message reports count through a localized format string.
                        MessageDialog.ShowMessage(this, localizer.Localize(StringTable.Get(-598180837)), string.Format(localizer.Localize(StringTable.Get(-598109875)), count), MessageKind.Information); } else { connection.Rollback(transaction); }
                } else {
                    // Shown when the existing-rows query found rows for this code and period;
                    // nothing is written.
                    MessageDialog.ShowMessage(this, localizer.Localize(StringTable.Get(-598180837)), localizer.Localize(StringTable.Get(-598109857)), MessageKind.Information); }
                connection.FreeQuery(posting);
            } else {
                // Shown when the main query returned no rows for this code and period.
                MessageDialog.ShowMessage(this, localizer.Localize(StringTable.Get(-598180837)), localizer.Localize(StringTable.Get(-598109855)), MessageKind.Information); }
            connection.FreeQuery(source); return false;
        }

        /// <summary>
        /// The form's Refresh handler: reads a single value for the period typed in secondBox into
        /// resultBox and returns true.
        /// </summary>
        private bool RefreshResult() { resultBox.Text = queryService.ReadQueryValue(StringTable.Get(-598187644), StringTable.Get(-598187528), secondBox.Text, StringTable.Get(-598187530), null); return true; }
    }
}
