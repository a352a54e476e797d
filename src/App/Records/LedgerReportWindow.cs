/*
 * Takes a partner code and a date range, computes many ledger figures for that partner and stores
 * each one as a keyed value row, all inside one database transaction. The constructor builds a
 * form controller with three input fields. The controller calls back into LoadPartnerName and
 * SaveReport, and the partner field's validation and F1 lookup put the partner's name into
 * ResultBox. SaveReport runs a long chain of period queries whose parameters come from
 * AddPeriodParameters, and writes every result through SaveValue, which updates or inserts one row
 * per partner, section and field. AccumulateMonth and ReadMonthValue add per-month rows and yearly
 * totals, and the transaction is committed only while a chained ok flag stays true.
 */
namespace App.Records
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Shared;

    public sealed partial class LedgerReportWindow : BaseWindow
    {
        /// <summary>
        /// Built in InitializeForm. SaveReport reads the two dates back from it by the same field
        /// keys used when the fields were created.
        /// </summary>
        private FormController formController;
        /// <summary>
        /// The view that opened the window. It supplies the initial partner code and the pending
        /// action, and it is refreshed after a successful commit.
        /// </summary>
        private readonly QueryView queryView;
        /// <summary>
        /// Only seeds the default date range. SaveReport reads its own year string again instead of
        /// using this field.
        /// </summary>
        private int transactionYear;
        /// <summary>
        /// Shared connection taken from the common value store and cast. Every query, and the
        /// transaction in SaveReport, goes through it.
        /// </summary>
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
        /// <summary>
        /// Localizer built from a shared string value. It supplies the date field text and the
        /// message box texts.
        /// </summary>
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));
        private readonly CommonHelpers helpers = new CommonHelpers();
        private readonly ReportBuilder reportBuilder = new ReportBuilder();
        private readonly DataLookup dataLookup = new DataLookup();

        /// <summary>
        /// InitializeComponent must run before InitializeForm so that the named controls handed to
        /// the controller already exist.
        /// </summary>
        public LedgerReportWindow(QueryView view)
        {
            InitializeComponent();
            queryView = view;
            InitializeForm(queryView);
        }

        //Action
        private void InitializeForm(QueryView view)
        {
            // The year comes from the same SaveEntry call that SaveReport makes. A result that
            // parses to zero or less falls back to the current calendar year, so the default dates
            // are always valid.
            transactionYear = helpers.ParseIntOrZero(reportBuilder.SaveEntry(StringTable.akd(-598187662), null, null, null));
            if (transactionYear <= 0) transactionYear = DateTime.Now.Year;
            // The controller receives this window, LoadPartnerName and SaveReport as callbacks,
            // the view's pending action, and the period picker and run button controls.
            formController = new FormController
            {
                btn = StringTable.akd(-598082623),
                btw = this,
                bua = new LoadHandler(LoadPartnerName),
                buf = view.PendingAction,
                btz = new SaveHandler(SaveReport),
                bub = PeriodPicker,
                buc = RunButton,
            };
            // Partner code field, pre-filled from the view's selected row. ValidatePartner checks
            // it, and F1 or LookupButton opens the partner lookup.
            formController.bud.Add(formController.CreateField(
                StringTable.akd(-598161910),
                view.GetSelectedValue(StringTable.akd(-598192960)),
                new ValidationHandler(ValidatePartner),
                CodeLabel,
                CodeBox,
                new List<ShortcutBinding2>() { new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(OpenPartnerLookup), trigger = LookupButton }, },
                (TextBox)null));
            // Start date field, defaulting to the first day of transactionYear. Its key is the one
            // SaveReport passes to GetDate for startDate, so the two must stay identical.
            formController.bud.Add(formController.CreateField(
                StringTable.akd(-598111119),
                new DateTime(transactionYear, 1, 1),
                strings.Localize(StringTable.akd(-598111230)),
                StringTable.akd(-598181677),
                10,
                0,
                StringTable.akd(-598181653),
                new ValidationHandler(formController.ValidateDate),
                DateLabel,
                StartDateBox,
                new List<ShortcutBinding2>() { new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(formController.PickDateForCurrent), }, },
                (TextBox)null));
            // End date field, defaulting to the last day of the same year. It shares the label and
            // the F1 date picker with the start field, and its key must match the endDate read in
            // SaveReport.
            formController.bud.Add(formController.CreateField(
                StringTable.akd(-598111209),
                new DateTime(transactionYear, 12, 31),
                strings.Localize(StringTable.akd(-598111230)),
                StringTable.akd(-598181677),
                10,
                0,
                StringTable.akd(-598181653),
                new ValidationHandler(formController.ValidateDate),
                DateLabel,
                EndDateBox,
                new List<ShortcutBinding2>() { new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(formController.PickDateForCurrent), }, },
                (TextBox)null));
            // Runs only after all three fields are added, so the controller sets itself up with
            // the complete field list.
            formController.Initialize();
        }

        //Event
        private bool OpenPartnerLookup()
        {
            // Maps two result columns of the lookup to CodeBox and ResultBox, so picking a row
            // fills both the code and the name. The dialog is owned by this window.
            LookupDialog lookupPartner = new LookupDialog(
                StringTable.akd(-598095042),
                new List<DialogField>
                {
                    new DialogField
                    {
                        bck = StringTable.akd(-598192960),
                        bcl = CodeBox,
                    },
                    new DialogField
                    {
                        bck = StringTable.akd(-598180562),
                        bcl = ResultBox,
                    },
                },
                DialogMode.Lookup) { Owner = this };
            lookupPartner.ShowDialog();
            // Returns true whatever the dialog outcome was.
            return true;
        }

        private bool ValidatePartner()
        {
            // The only extra lookup parameter is sent with an empty value.
            List<QueryParameter> parameters = new List<QueryParameter>
            {
                CreateParameter(StringTable.akd(-598192960), string.Empty)
            };

            // Checks the text of the partner field against a lookup query, passing 5 and the
            // default validation mode straight through. The matching name column comes back in
            // partnerName.
            bool valid = dataLookup.ExecuteLookupValue(formController, StringTable.akd(-598161910), formController.GetText(StringTable.akd(-598161910)), 5, default(ValidationMode), StringTable.akd(-598204694), parameters, StringTable.akd(-598180562), out string partnerName);

            // ResultBox receives the name output on every call, whether or not validation passed.
            ResultBox.Text = partnerName;

            return valid;
        }

        private bool LoadPartnerName()
        {
            // Reads the name column for the code currently in CodeBox. As the controller's load
            // callback it refreshes the name without any validation.
            ResultBox.Text = reportBuilder.ReadQueryValue(StringTable.akd(-598204694), StringTable.akd(-598192960), CodeBox.Text, StringTable.akd(-598180562), null);
            return true;
        }

        /// <summary>
        /// Loads the partner row, then opens a transaction and computes the report section by
        /// section. Each section fills a shared parameter list, runs a query inside the transaction
        /// and writes formatted numbers through the local Save. Most sections run only while ok is
        /// true. A few sections run whatever ok is: the net total, the values A to C, and the
        /// monthly loop with its year totals. The run commits when ok survives to the end and rolls
        /// back otherwise. When the partner row is missing, a warning is shown and nothing is
        /// written. The method returns false on every path.
        /// </summary>
        private bool SaveReport()
        {
            List<QueryParameter> parameters;
            MyQuery query;
            // This year string is read fresh and passed unchanged as a parameter to nearly every
            // query.
            string year = reportBuilder.SaveEntry(StringTable.akd(-598187662), null, null, null);
            // A null check state counts as unchecked. The flag decides whether AccumulateMonth
            // writes months that have no existing record.
            bool includeEmpty = IncludeEmptyCheck.IsChecked.GetValueOrDefault();
            string partnerCode = CodeBox.Text;
            // Both dates are read from the controller by the keys the date fields were created
            // with.
            DateTime startDate = formController.GetDate(StringTable.akd(-598111119)),
                endDate = formController.GetDate(StringTable.akd(-598111209));

            parameters = new List<QueryParameter>();
            // Year totals that the twelve AccumulateMonth calls add to by reference.
            double yearTotal = 0d, yearTax = 0d, yearOther = 0d, yearExtra = 0d;
            // Group totals summed from two query sections below, then written again together as
            // one group.
            double groupTotal1 = 0d, groupTotal2 = 0d, groupTotal3 = 0d, groupTotal4 = 0d;
            // Each deduction takes the amount of one earlier section and is later subtracted from
            // the net total. A deduction stays zero when its section found no row or a write
            // failed.
            double deduction1 = 0d, deduction2 = 0d, deduction3 = 0d, deduction4 = 0d, deduction5 = 0d, deduction6 = 0d;

            // Query text templates. Most contain a placeholder that string.Format fills with
            // rowFormat or another format string before the query runs.
            string accountQuery = StringTable.akd(-598111194),
                periodQuery = StringTable.akd(-598111288),
                filteredQuery = StringTable.akd(-598111610),
                listQuery = StringTable.akd(-598112190),
                existsQuery = StringTable.akd(-598112390),
                sourceQuery = StringTable.akd(-598169738);

            // Column and parameter names shared by every section. emptyValue is written in places
            // where a code would otherwise be blank or a total zero.
            string partnerKey = StringTable.akd(-598192960),
                amountField = StringTable.akd(-598112658),
                codeField = StringTable.akd(-598112678),
                debitField = StringTable.akd(-598112684),
                creditField = StringTable.akd(-598196908),
                emptyValue = StringTable.akd(-598183900);

            // Looks up the partner by code. Without a row, nothing is computed or written.
            MyQuery partner = connection.AddQuery(StringTable.akd(-598112303), new List<QueryParameter>()
            {
                CreateParameter(partnerKey, partnerCode),
            }, true);
            if (partner.Status)
            {
                // Chains every guarded write. After the first failed Save, later guarded sections
                // are skipped and the transaction is rolled back at the end.
                bool ok = true;
                double netAmount = 0d, valueA = 0d, valueB = 0d, valueC = 0d;
                // All queries and writes below share this transaction, so the whole report is
                // committed or discarded as one unit.
                DbTransaction transaction = connection.BeginTransaction();
                // The partner's key column value, taken from the partner row, becomes the owner
                // key of every value row written.
                string partnerId = partner.FieldGet(partnerKey);
                string section = StringTable.akd(-598196612);
                string rowFormat = StringTable.akd(-598112692);

                // Local shorthand that binds the transaction, the partner id and the section, so
                // each call only names the target field and its text.
                bool Save(string field, string value) => SaveValue(transaction, partnerId, section, field, value);

                if (ok)
                {
                    parameters.Clear();
                    // The pattern every section follows: clear the shared list, add dates, partner
                    // code, year and the section's codes, run the formatted period query, write
                    // the figures, then free the query.
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598167529));
                    query = connection.AddQuery(string.Format(periodQuery, rowFormat), parameters, true, transaction);
                    if (query.Status)
                    {
                        // Writes code, debit, credit and amount in that order. Each write runs
                        // only if the previous one succeeded, and numbers are formatted with zero
                        // as the second argument.
                        ok = Save(StringTable.akd(-598159517), query.FieldGet(codeField).Trim());
                        if (ok) { ok = Save(StringTable.akd(-598159616), helpers.FormatFixed(query.FieldGetDouble(debitField), 0)); }
                        if (ok) { ok = Save(StringTable.akd(-598159583), helpers.FormatFixed(query.FieldGetDouble(creditField), 0)); }
                        if (ok) { ok = Save(StringTable.akd(-598126021), helpers.FormatFixed(query.FieldGetDouble(amountField), 0)); }
                        // deduction1 is set only after all four writes succeeded.
                        if (ok) { deduction1 = query.FieldGetDouble(amountField); }
                    }
                    // The query is freed whether or not it returned a row.
                    query.FreeQuery();
                }

                if (ok)
                {
                    string lastCode = string.Empty;
                    double debitSum = 0d, creditSum = 0d, amountSum = 0d;

                    // Each row of this list query supplies the code for one period query.
                    MyQuery sources = connection.AddQuery(sourceQuery, new List<QueryParameter>(), true, transaction);
                    // Steps through the rows with Skip until Status turns false. For two rows with
                    // amounts 200 and 300, amountSum is 500. lastCode holds the code of the last
                    // row whose period query returned data.
                    while (sources.Status)
                    {
                        parameters.Clear();
                        AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, sources.FieldGet(StringTable.akd(-598203769)));
                        query = connection.AddQuery(string.Format(periodQuery, rowFormat), parameters, true, transaction);
                        if (query.Status)
                        {
                            lastCode = query.FieldGet(codeField).Trim();
                            debitSum += query.FieldGetDouble(debitField);
                            creditSum += query.FieldGetDouble(creditField);
                            amountSum += query.FieldGetDouble(amountField);
                        }
                        query.FreeQuery();
                        sources.Skip();
                    }
                    // Writes only when at least one sum is positive. If every sum is zero or
                    // negative, nothing is written and deduction2 stays 0.
                    if (debitSum > 0d || creditSum > 0d || amountSum > 0d)
                    {
                        ok = Save(StringTable.akd(-598159410), lastCode);
                        if (ok) { ok = Save(StringTable.akd(-598159377), helpers.FormatFixed(debitSum, 0)); }
                        if (ok) { ok = Save(StringTable.akd(-598159476), helpers.FormatFixed(creditSum, 0)); }
                        if (ok) { ok = Save(StringTable.akd(-598125862), helpers.FormatFixed(amountSum, 0)); }
                        if (ok) { deduction2 = amountSum; }
                    }
                    connection.FreeQuery(sources);
                }

                if (ok)
                {
                    parameters.Clear();
                    // Single-amount section whose result becomes deduction3.
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598175988));
                    query = connection.AddQuery(string.Format(periodQuery, rowFormat), parameters, true, transaction);
                    if (query.Status)
                    {
                        ok = Save(StringTable.akd(-598159443), helpers.FormatFixed(query.FieldGetDouble(amountField), 0));
                        if (ok) { deduction3 = query.FieldGetDouble(amountField); }
                    }
                    query.FreeQuery();
                }

                if (ok)
                {
                    parameters.Clear();
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598175767));
                    // This section fills the period template with a different format string
                    // instead of rowFormat. Its amount becomes deduction4.
                    query = connection.AddQuery(string.Format(periodQuery, StringTable.akd(-598112648)), parameters, true, transaction);
                    if (query.Status)
                    {
                        ok = Save(StringTable.akd(-598159798), helpers.FormatFixed(query.FieldGetDouble(amountField), 0));
                        if (ok) { deduction4 = query.FieldGetDouble(amountField); }
                    }
                    query.FreeQuery();
                }

                if (ok)
                {
                    parameters.Clear();
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598175774));
                    query = connection.AddQuery(string.Format(periodQuery, rowFormat), parameters, true, transaction);
                    if (query.Status)
                    {
                        // A blank code is replaced by emptyValue, so the code field is always
                        // written when the query returns a row.
                        if (query.FieldGet(codeField).Trim() != string.Empty)
                        { ok = Save(StringTable.akd(-598159765), query.FieldGet(codeField).Trim()); }
                        else { ok = Save(StringTable.akd(-598159765), emptyValue); }

                        if (ok) { ok = Save(StringTable.akd(-598159864), helpers.FormatFixed(query.FieldGetDouble(debitField), 0)); }
                        if (ok) { ok = Save(StringTable.akd(-598159831), helpers.FormatFixed(query.FieldGetDouble(creditField), 0)); }
                        if (ok) { ok = Save(StringTable.akd(-598125911), helpers.FormatFixed(query.FieldGetDouble(amountField), 0)); }
                        if (ok) { deduction5 = query.FieldGetDouble(amountField); }
                    }
                    connection.FreeQuery(query);
                }

                if (ok)
                {
                    parameters.Clear();
                    // filteredQuery is given three codes, each added as one more parameter in the
                    // order shown. The result becomes deduction6.
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598193095), StringTable.akd(-598194939), StringTable.akd(-598194914));
                    query = connection.AddQuery(string.Format(filteredQuery, rowFormat), parameters, true, transaction);
                    if (query.Status)
                    {
                        if (query.FieldGet(codeField).Trim() != string.Empty)
                        { ok = Save(StringTable.akd(-598159818), query.FieldGet(codeField).Trim()); }
                        else { ok = Save(StringTable.akd(-598159818), emptyValue); }

                        if (ok) { ok = Save(StringTable.akd(-598159657), helpers.FormatFixed(query.FieldGetDouble(debitField), 0)); }
                        if (ok) { ok = Save(StringTable.akd(-598159628), helpers.FormatFixed(query.FieldGetDouble(creditField), 0)); }
                        if (ok) { ok = Save(StringTable.akd(-598126264), helpers.FormatFixed(query.FieldGetDouble(amountField), 0)); }
                        if (ok) { deduction6 = query.FieldGetDouble(amountField); }
                    }
                    query.FreeQuery();
                }

                // Two codes are queried separately and their columns summed: debits of 40 and 60
                // give 100. The three sums are written only if any of them is positive.
                if (ok)
                {
                    double debitValue = 0d, creditValue = 0d, amountValue = 0d;

                    parameters.Clear();
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598194939));
                    query = connection.AddQuery(string.Format(periodQuery, rowFormat), parameters, true, transaction);
                    if (query.Status)
                    {
                        debitValue = query.FieldGetDouble(debitField);
                        creditValue = query.FieldGetDouble(creditField);
                        amountValue = query.FieldGetDouble(amountField);
                    }
                    query.FreeQuery();

                    parameters.Clear();
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598194914));
                    query = connection.AddQuery(string.Format(periodQuery, rowFormat), parameters, true, transaction);
                    if (query.Status)
                    {
                        debitValue += query.FieldGetDouble(debitField);
                        creditValue += query.FieldGetDouble(creditField);
                        amountValue += query.FieldGetDouble(amountField);
                    }
                    query.FreeQuery();

                    if (debitValue > 0d || creditValue > 0d || amountValue > 0d)
                    {
                        if (ok) { ok = Save(StringTable.akd(-598159694), helpers.FormatFixed(debitValue, 0)); }
                        if (ok) { ok = Save(StringTable.akd(-598126229), helpers.FormatFixed(creditValue, 0)); }
                        if (ok) { ok = Save(StringTable.akd(-598126236), helpers.FormatFixed(amountValue, 0)); }
                    }
                }

                // This query runs even when ok is already false; only the Save inside it is
                // guarded. The values read here feed later sections.
                parameters.Clear();
                AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598157229));
                query = connection.AddQuery(string.Format(periodQuery, rowFormat), parameters, true, transaction);
                if (query.Status)
                {
                    // Worked example: a total of 1000 with deductions 100, 50, 0, 0, 20 and 30
                    // leaves 800, which is the value written here.
                    netAmount = query.FieldGetDouble(amountField);
                    netAmount -= deduction1;
                    netAmount -= deduction2;
                    netAmount -= deduction3;
                    netAmount -= deduction4;
                    netAmount -= deduction5;
                    netAmount -= deduction6;
                    if (ok)
                    {
                        ok = Save(StringTable.akd(-598159550), helpers.FormatFixed(netAmount, 0));
                    }
                    // netAmount is reset to the raw total, 1000 in the example, and that raw value
                    // is what the later net write stores. valueA to valueC come from three further
                    // columns of the same row.
                    netAmount = query.FieldGetDouble(amountField);
                    valueA = query.FieldGetDouble(StringTable.akd(-598165576));
                    valueB = query.FieldGetDouble(StringTable.akd(-598112650));
                    valueC = query.FieldGetDouble(StringTable.akd(-598112762));
                }
                connection.FreeQuery(query);

                // Sums the amounts of two codes. A zero sum writes emptyValue instead of a number.
                double pairTotal = 0d;
                if (ok)
                {
                    parameters.Clear();
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598194901));
                    query = connection.AddQuery(string.Format(periodQuery, rowFormat), parameters, true, transaction);
                    if (query.Status)
                    {
                        pairTotal += query.FieldGetDouble(amountField);
                    }
                    query.FreeQuery();

                    parameters.Clear();
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598194895));
                    query = connection.AddQuery(string.Format(periodQuery, rowFormat), parameters, true, transaction);
                    if (query.Status)
                    {
                        pairTotal += query.FieldGetDouble(amountField);
                    }
                    query.FreeQuery();

                    ok = Save(StringTable.akd(-598160185), pairTotal == 0d ? emptyValue : helpers.FormatFixed(pairTotal, 0));
                }

                // The partner's date column is written, in dotted format, only when it actually
                // holds a date.
                if (ok && helpers.HasDate(partner.FieldGetDate(StringTable.akd(-598192877))))
                {
                    ok = Save(StringTable.akd(-598088345), helpers.FormatDateDotted(partner.FieldGetDate(StringTable.akd(-598192877))));
                }

                if (ok)
                {
                    // Writes the raw total kept in netAmount. The value is 0 if the total query
                    // found no row.
                    ok = Save(StringTable.akd(-598126506), helpers.FormatFixed(netAmount, 0));
                }

                // baseAmount is added to the first two group totals and to the figures of the next
                // section.
                double baseAmount = 0d;
                if (ok)
                {
                    parameters.Clear();
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598194846));
                    query = connection.AddQuery(string.Format(periodQuery, rowFormat), parameters, true, transaction);
                    if (query.Status)
                    {
                        baseAmount = query.FieldGetDouble(amountField);
                        groupTotal1 += baseAmount;
                        groupTotal2 += baseAmount;
                    }
                    connection.FreeQuery(query);
                }

                if (ok)
                {
                    parameters.Clear();
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598194817));
                    query = connection.AddQuery(string.Format(periodQuery, rowFormat), parameters, true, transaction);
                    if (query.Status)
                    {
                        // Both fields receive the same sum. baseAmount 100 with a query amount of
                        // 50 writes 150 twice, and groupTotal1 and groupTotal2 each become 150.
                        ok = Save(StringTable.akd(-598160573), helpers.FormatFixed(query.FieldGetDouble(amountField) + baseAmount, 0));
                        if (ok) { ok = Save(StringTable.akd(-598160544), helpers.FormatFixed(query.FieldGetDouble(amountField) + baseAmount, 0)); }
                        groupTotal1 += query.FieldGetDouble(amountField);
                        groupTotal2 += query.FieldGetDouble(amountField);
                    }
                    else if (baseAmount != 0d)
                    {
                        ok = Save(StringTable.akd(-598160573), helpers.FormatFixed(baseAmount, 0));
                        if (ok) { ok = Save(StringTable.akd(-598160544), helpers.FormatFixed(baseAmount, 0)); }
                    }
                    query.FreeQuery();
                }

                if (ok)
                {
                    parameters.Clear();
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598194908));
                    query = connection.AddQuery(string.Format(periodQuery, rowFormat), parameters, true, transaction);
                    if (query.Status)
                    {
                        // The same amount is written to two fields and added to groupTotal3 and
                        // groupTotal4.
                        ok = Save(StringTable.akd(-598160639), helpers.FormatFixed(query.FieldGetDouble(amountField), 0));
                        if (ok) { ok = Save(StringTable.akd(-598160594), helpers.FormatFixed(query.FieldGetDouble(amountField), 0)); }
                        groupTotal3 += query.FieldGetDouble(amountField);
                        groupTotal4 += query.FieldGetDouble(amountField);
                    }
                    query.FreeQuery();
                }

                if (ok)
                {
                    // Writes all four group fields again when any group total is positive. The
                    // results of these writes are not assigned to ok.
                    if (groupTotal1 > 0d || groupTotal2 > 0d || groupTotal3 > 0d || groupTotal4 > 0d)
                    {
                        Save(StringTable.akd(-598160573), helpers.FormatFixed(groupTotal1, 0));
                        Save(StringTable.akd(-598160544), helpers.FormatFixed(groupTotal2, 0));
                        Save(StringTable.akd(-598160639), helpers.FormatFixed(groupTotal3, 0));
                        Save(StringTable.akd(-598160594), helpers.FormatFixed(groupTotal4, 0));
                    }
                }
                // valueA to valueC come from the total query. Each is written only when positive,
                // and these writes run whatever ok is.
                if (valueA > 0d)
                {
                    Save(StringTable.akd(-598160717), helpers.FormatFixed(valueA, 0));
                }
                if (valueB > 0d)
                {
                    Save(StringTable.akd(-598161072), helpers.FormatFixed(valueB, 0));
                }
                if (valueC > 0d)
                {
                    Save(StringTable.akd(-598161039), helpers.FormatFixed(valueC, 0));
                }

                if (ok)
                {
                    parameters.Clear();
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598156904));
                    query = connection.AddQuery(string.Format(periodQuery, rowFormat), parameters, true, transaction);
                    if (query.Status)
                    {
                        ok = Save(StringTable.akd(-598160932), helpers.FormatFixed(query.FieldGetDouble(amountField), 0));
                    }
                    query.FreeQuery();
                }

                // For each row of the first template query, a second query (filled with a value
                // from that row) fetches the matching earlier row. The smaller of the two amounts
                // is added, or the current amount when no earlier row exists. Current 500 with
                // earlier 300 adds 300; 500 with no earlier row adds 500.
                double minimumTotalA = 0d;
                if (ok)
                {
                    string firstTemplate = StringTable.akd(-598112746);
                    parameters.Clear();
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598157229));
                    query = connection.AddQuery(string.Format(firstTemplate, rowFormat), parameters, true, transaction);
                    if (query.Status)
                    {
                        // previous is a separate query object, so the outer row stays current
                        // while it runs. The shared parameter list is rebuilt before each inner
                        // query.
                        while (query.Status)
                        {
                            string previousFormat = string.Format(StringTable.akd(-598112808), query.FieldGet(StringTable.akd(-598179959)));
                            parameters.Clear(); AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598157229));
                            MyQuery previous = connection.AddQuery(string.Format(firstTemplate, previousFormat), parameters, true, transaction);
                            if (previous.Status)
                            {
                                if (query.FieldGetDouble(amountField) > previous.FieldGetDouble(amountField))
                                {
                                    minimumTotalA += previous.FieldGetDouble(amountField);
                                }
                                else
                                {
                                    minimumTotalA += query.FieldGetDouble(amountField);
                                }
                            }
                            else
                            {
                                minimumTotalA += query.FieldGetDouble(amountField);
                            }
                            previous.FreeQuery();
                            query.Skip();
                        }
                        // The minimum total is written only when the outer query returned at least
                        // one row.
                        ok = Save(StringTable.akd(-598160899), helpers.FormatFixed(minimumTotalA, 0));
                    }
                    connection.FreeQuery(query);
                }

                // Applies the same smaller-of-pair rule with a second template and a different
                // code.
                double minimumTotalB = 0d;
                if (ok)
                {
                    string secondTemplate = StringTable.akd(-598112810);
                    parameters.Clear();
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598157200));
                    query = connection.AddQuery(string.Format(secondTemplate, rowFormat), parameters, true, transaction);
                    if (query.Status)
                    {
                        while (query.Status)
                        {
                            string previousFormat = string.Format(StringTable.akd(-598112808), query.FieldGet(StringTable.akd(-598179959)));
                            parameters.Clear(); AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598157200));
                            MyQuery previous = connection.AddQuery(string.Format(secondTemplate, previousFormat), parameters, true, transaction);
                            if (previous.Status)
                            {
                                if (query.FieldGetDouble(amountField) > previous.FieldGetDouble(amountField))
                                {
                                    minimumTotalB += previous.FieldGetDouble(amountField);
                                }
                                else
                                {
                                    minimumTotalB += query.FieldGetDouble(amountField);
                                }
                            }
                            else
                            {
                                minimumTotalB += query.FieldGetDouble(amountField);
                            }
                            connection.FreeQuery(previous);
                            query.Skip();
                        }
                        ok = Save(StringTable.akd(-598160965), helpers.FormatFixed(minimumTotalB, 0));
                        if (ok)
                        {
                            // Runs only when the second minimum total was written. An existence
                            // check by partner code and year decides which of two fixed texts is
                            // stored.
                            parameters.Clear(); parameters.Add(CreateParameter(StringTable.akd(-598192230), partnerCode));
                            parameters.Add(CreateParameter(StringTable.akd(-598179845), year));
                            MyQuery exists = connection.AddQuery(existsQuery, parameters, true, transaction);
                            if (exists.Status)
                            {
                                ok = Save(StringTable.akd(-598160998), StringTable.akd(-598183876));
                            }
                            else
                            {
                                ok = Save(StringTable.akd(-598160998), StringTable.akd(-598194948));
                            }
                            connection.FreeQuery(exists);
                        }
                    }
                    connection.FreeQuery(query);
                }

                if (ok)
                {
                    // The parameters are built by hand: both dates, then a fixed code, then
                    // partner code and year. This order differs from AddPeriodParameters, which
                    // puts the codes last.
                    parameters.Clear();
                    parameters.Add(CreateParameter(StringTable.akd(-598200361), helpers.FormatDateSlashed(startDate)));
                    parameters.Add(CreateParameter(StringTable.akd(-598200361), helpers.FormatDateSlashed(endDate)));
                    parameters.Add(CreateParameter(StringTable.akd(-598121456), StringTable.akd(-598201774)));
                    parameters.Add(CreateParameter(StringTable.akd(-598192230), partnerCode));
                    parameters.Add(CreateParameter(StringTable.akd(-598179845), year));
                    query = connection.AddQuery(string.Format(accountQuery, rowFormat), parameters, true, transaction);
                    if (query.Status)
                    {
                        ok = Save(StringTable.akd(-598161320), helpers.FormatFixed(query.FieldGetDouble(amountField), 0));
                    }
                    connection.FreeQuery(query);
                }

                if (ok)
                {
                    parameters.Clear();
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598194839));
                    query = connection.AddQuery(string.Format(periodQuery, rowFormat), parameters, true, transaction);
                    if (query.Status)
                    {
                        ok = Save(StringTable.akd(-598161402), helpers.FormatFixed(query.FieldGetDouble(amountField), 0));
                        if (ok)
                        {
                            // The second field stores the same amount times 0.15, so 2000 gives
                            // 300.
                            ok = Save(StringTable.akd(-598161287), helpers.FormatFixed(query.FieldGetDouble(amountField) * 0.15, 0));
                        }
                    }
                    connection.FreeQuery(query);
                }

                // Runs whatever ok is. For months 1 to 12, the four field names and the month key
                // are built from format strings with the padded month number. AccumulateMonth then
                // adds that month's figures to the year totals.
                for (int month = 1; month <= 12; month++)
                {
                    string monthTotalField = string.Format(StringTable.akd(-598161268), helpers.PadNumber(month, 2)),
                        monthTaxField = string.Format(StringTable.akd(-598161256), helpers.PadNumber(month, 2)),
                        monthOtherField = string.Format(StringTable.akd(-598161260), helpers.PadNumber(month, 2)),
                        monthExtraField = string.Format(StringTable.akd(-598161248), helpers.PadNumber(month, 2)),
                        monthKey = string.Format(StringTable.akd(-598180146), helpers.PadNumber(month, 2));

                    // partner.FieldGet(partnerKey) returns the same column value as partnerId.
                    AccumulateMonth(transaction, partner.FieldGet(partnerKey), year, monthKey, monthTotalField, monthTaxField, monthOtherField, monthExtraField, ref yearTotal, ref yearTax, ref yearOther, ref yearExtra, includeEmpty);
                }
                // Each year total is written only when positive, and these writes do not affect
                // ok.
                if (yearTotal > 0d)
                {
                    Save(StringTable.akd(-598135158), helpers.FormatFixed(yearTotal, 0));
                }
                if (yearTax > 0d)
                {
                    Save(StringTable.akd(-598135161), helpers.FormatFixed(yearTax, 0));
                }
                if (yearOther > 0d)
                {
                    Save(StringTable.akd(-598135152), helpers.FormatFixed(yearOther, 0));
                }
                // The extra field is written when either the extra or the other total is positive,
                // so a zero extra is still stored next to a positive other.
                if (yearExtra > 0d || yearOther > 0d)
                {
                    Save(StringTable.akd(-598135123), helpers.FormatFixed(yearExtra, 0));
                }

                if (ok)
                {
                    parameters.Clear();
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598156633));
                    query = connection.AddQuery(string.Format(periodQuery, rowFormat), parameters, true, transaction);
                    if (query.Status)
                    {
                        ok = Save(StringTable.akd(-598161600), helpers.FormatFixed(query.FieldGetDouble(amountField), 0));
                    }
                    connection.FreeQuery(query);
                }

                if (ok)
                {
                    parameters.Clear();
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598116142));
                    query = connection.AddQuery(string.Format(periodQuery, rowFormat), parameters, true, transaction);
                    if (query.Status)
                    {
                        ok = Save(StringTable.akd(-598161567), helpers.FormatFixed(query.FieldGetDouble(amountField), 0));
                    }
                    connection.FreeQuery(query);
                }

                if (ok)
                {
                    // Each combined amount sums two codes. It is written only when nonzero, so a
                    // negative sum is stored as well.
                    double combinedAmount1 = 0d, combinedAmount2 = 0d;

                    parameters.Clear();
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598116104));
                    query = connection.AddQuery(string.Format(periodQuery, rowFormat), parameters, true, transaction);
                    if (query.Status)
                    {
                        combinedAmount1 = query.FieldGetDouble(amountField);
                    }
                    connection.FreeQuery(query);

                    parameters.Clear();
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598116210));
                    query = connection.AddQuery(string.Format(periodQuery, rowFormat), parameters, true, transaction);
                    if (query.Status)
                    {
                        combinedAmount1 += query.FieldGetDouble(amountField);
                    }
                    if (combinedAmount1 != 0d)
                    {
                        ok = Save(StringTable.akd(-598113149), helpers.FormatFixed(combinedAmount1, 0));
                    }
                    connection.FreeQuery(query);

                    parameters.Clear();
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598116107));
                    query = connection.AddQuery(string.Format(periodQuery, rowFormat), parameters, true, transaction);
                    if (query.Status)
                    {
                        combinedAmount2 = query.FieldGetDouble(amountField);
                    }
                    connection.FreeQuery(query);

                    parameters.Clear();
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year, StringTable.akd(-598116197));
                    query = connection.AddQuery(string.Format(periodQuery, rowFormat), parameters, true, transaction);
                    if (query.Status)
                    {
                        combinedAmount2 += query.FieldGetDouble(amountField);
                    }
                    if (combinedAmount2 != 0d)
                    {
                        ok = Save(StringTable.akd(-598161650), helpers.FormatFixed(combinedAmount2, 0));
                    }
                    connection.FreeQuery(query);
                }

                if (ok)
                {
                    // Concatenates one formatted line per row. The separator follows the lines at
                    // positions 2, 4, 6 and so on, counting from 0. For rows r0 to r3, it follows
                    // only r2.
                    string summary = string.Empty;
                    parameters.Clear();
                    // No codes are passed, so the only parameters are the two dates, the partner
                    // code and the year.
                    AddPeriodParameters(parameters, startDate, endDate, partnerCode, year);
                    MyQuery rows = connection.AddQuery(listQuery, parameters, true, transaction);
                    if (rows.Status)
                    {
                        int counter = 0;
                        while (rows.Status)
                        {
                            string line = string.Format(StringTable.akd(-598113124), rows.FieldGet(StringTable.akd(-598180097)), rows.FieldGetDouble(amountField).ToString(StringTable.akd(-598192888)));
                            if (counter % 2 == 0 && counter != 0)
                            {
                                line += StringTable.akd(-598181448);
                            }
                            summary += line;
                            counter++;
                            rows.Skip();
                        }
                    }
                    rows.FreeQuery();
                    // With no rows the summary is empty, so SaveValue skips the write and returns
                    // true. The result is not assigned to ok.
                    Save(StringTable.akd(-598161619), summary);
                }

                if (ok)
                {
                    // The commit result is stored on the view. Only a successful commit refreshes
                    // the grid and shows the information message.
                    queryView.NeedsRefresh = connection.Commit(transaction);
                    if (queryView.NeedsRefresh)
                    {
                        queryView.RefreshGrid();
                        DialogService.ShowMessage(this, strings.Localize(StringTable.akd(-598180837)), strings.Localize(StringTable.akd(-598113118)), MessageIcon.Information);
                    }
                }
                else
                {
                    // Discards every write made in this run, including the unguarded ones.
                    connection.Rollback(transaction);
                }
            }
            else
            {
                // Reached only when no partner row matches the entered code.
                DialogService.ShowMessage(this, strings.Localize(StringTable.akd(-598180830)), strings.Localize(StringTable.akd(-598113100)), MessageIcon.Warning);
            }
            // The partner query is freed on both paths.
            partner.FreeQuery();
            return false;
        }

        /// <summary>
        /// Writes total, tax, other and extra for one month and adds them to the four year totals.
        /// rate is the looked-up percentage divided by 100: a value of 15 gives 0.15, and an amount
        /// of 2000 then gives a tax of 300. With a record for partner, year and month, the total is
        /// the amount, and other and extra are each two fields summed. Without a record, the total
        /// is opening plus amount and other is 0, but only when includeEmpty is set; otherwise
        /// nothing is written. The write results are not checked.
        /// </summary>
        private void AccumulateMonth(DbTransaction transaction, string partnerId, string year, string monthKey,
            string totalField, string taxField, string otherField, string extraField,
            ref double yearTotal, ref double yearTax, ref double yearOther, ref double yearExtra, bool includeEmpty)
        {
            double extra, tax, other, amount, sum, opening, taxAmount, rate;
            string checkQuery = StringTable.akd(-598113447);
            string section = StringTable.akd(-598196612);
            sum = 0d;
            tax = 0d;
            // The looked-up text is parsed with invariant culture before dividing by 100.
            rate = helpers.ParseDoubleInvariant(reportBuilder.LookupValue(StringTable.akd(-598121818), transaction)) / 100d;

            MyQuery existing = connection.AddQuery(checkQuery, new List<QueryParameter>
            {
                CreateParameter(StringTable.akd(-598192230), partnerId),
                CreateParameter(StringTable.akd(-598179845), year),
                CreateParameter(StringTable.akd(-598179959), monthKey),
            }, true, transaction);
            // This check decides which branch runs; neither branch runs when no record exists and
            // includeEmpty is false.
            if (existing.Status)
            {
                amount = ReadMonthValue(transaction, year, monthKey, StringTable.akd(-598157275), partnerId);
                taxAmount = amount * rate;
                other = ReadMonthValue(transaction, year, monthKey, StringTable.akd(-598179101), partnerId);
                other += ReadMonthValue(transaction, year, monthKey, StringTable.akd(-598157085), partnerId);
                extra = ReadMonthValue(transaction, year, monthKey, StringTable.akd(-598194745), partnerId);
                extra += ReadMonthValue(transaction, year, monthKey, StringTable.akd(-598194736), partnerId);
                // sum and tax start at zero on every call, so here they simply equal amount and
                // taxAmount.
                sum += amount;
                tax += taxAmount;
                SaveValue(transaction, partnerId, section, totalField, helpers.FormatFixed(sum, 0));
                SaveValue(transaction, partnerId, section, taxField, helpers.FormatFixed(tax, 0));
                SaveValue(transaction, partnerId, section, otherField, helpers.FormatFixed(other, 0));
                SaveValue(transaction, partnerId, section, extraField, helpers.FormatFixed(extra, 0));
                yearTotal = yearTotal + sum;
                yearTax = yearTax + tax;
                yearOther = yearOther + other;
                yearExtra = yearExtra + extra;
            }
            else if (includeEmpty)
            {
                // Without a record, the opening value plus the month amount forms the total, and
                // other is forced to 0.
                opening = ReadMonthValue(transaction, year, monthKey, StringTable.akd(-598198743), partnerId);
                amount = ReadMonthValue(transaction, year, monthKey, StringTable.akd(-598157275), partnerId);
                taxAmount = amount * rate;
                tax += taxAmount;
                other = 0d;
                extra = ReadMonthValue(transaction, year, monthKey, StringTable.akd(-598194745), partnerId);
                extra += ReadMonthValue(transaction, year, monthKey, StringTable.akd(-598194736), partnerId);
                opening += amount;
                SaveValue(transaction, partnerId, section, totalField, helpers.FormatFixed(opening, 0));
                SaveValue(transaction, partnerId, section, taxField, helpers.FormatFixed(tax, 0));
                SaveValue(transaction, partnerId, section, otherField, helpers.FormatFixed(other, 0));
                SaveValue(transaction, partnerId, section, extraField, helpers.FormatFixed(extra, 0));
                yearTotal = yearTotal + opening;
                yearTax = yearTax + tax;
                yearOther = yearOther + other;
                yearExtra = yearExtra + extra;
            }
            // The check query is freed on every path.
            existing.FreeQuery();
        }

        /// <summary>
        /// Reads one numeric field for a partner and year. When monthKey equals one specific key,
        /// the opening query runs without a month parameter; any other key runs the month query
        /// with the month added. Returns 0 when no row is found.
        /// </summary>
        private double ReadMonthValue(DbTransaction transaction, string year, string monthKey, string field, string partnerId)
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            double value = 0d;
            string queryText;
            string monthQuery = StringTable.akd(-598113319);
            string openingQuery = StringTable.akd(-598113761);
            if (monthKey == StringTable.akd(-598165599))
            {
                queryText = openingQuery;
                parameters.Add(CreateParameter(StringTable.akd(-598192230), partnerId));
                parameters.Add(CreateParameter(StringTable.akd(-598179845), year));
                parameters.Add(CreateParameter(StringTable.akd(-598180127), field));
            }
            else
            {
                queryText = monthQuery;
                parameters.Add(CreateParameter(StringTable.akd(-598192230), partnerId));
                parameters.Add(CreateParameter(StringTable.akd(-598179845), year));
                parameters.Add(CreateParameter(StringTable.akd(-598179959), monthKey));
                parameters.Add(CreateParameter(StringTable.akd(-598180127), field));
            }
            MyQuery result = connection.AddQuery(queryText, parameters, true, transaction);
            if (result.Status)
            {
                value = result.FieldGetDouble(StringTable.akd(-598196904));
            }
            result.FreeQuery();
            return value;
        }

        /// <summary>
        /// Stores one value as an update or insert. An empty value skips the database entirely and
        /// returns true. Otherwise the row is selected by partner id, section and field. If it
        /// exists, only the value column is updated; if not, a new row with all four columns is
        /// inserted. Success means Update or Insert returned zero or more.
        /// </summary>
        private bool SaveValue(DbTransaction transaction, string partnerId, string section, string field, string value)
        {
            bool returnValue = true;
            if (value != string.Empty)
            {
                string selectQuery = StringTable.akd(-598110955);
                string whereClause = StringTable.akd(-598110748);
                List<QueryParameter> keys = new List<QueryParameter>
                {
                    CreateParameter(StringTable.akd(-598161910), partnerId),
                    CreateParameter(StringTable.akd(-598110559), section),
                    CreateParameter(StringTable.akd(-598161896), field),
                };
                MyQuery row = connection.AddQuery(selectQuery, keys, true, transaction);
                if (row.Status)
                {
                    // The selected row's field info is cleared before the value is put, and the
                    // same keys drive the update's where clause.
                    row.ClearFieldsInfo();
                    row.FieldPut(StringTable.akd(-598161898), value);
                    returnValue = row.Update(StringTable.akd(-598082623), whereClause, keys, transaction) >= 0;
                }
                else
                {
                    // The same query object is reused to build the insert, with the key columns
                    // filled first and the value last.
                    row.FieldPut(StringTable.akd(-598161910), partnerId);
                    row.FieldPut(StringTable.akd(-598110559), section);
                    row.FieldPut(StringTable.akd(-598161896), field);
                    row.FieldPut(StringTable.akd(-598161898), value);
                    returnValue = row.Insert(StringTable.akd(-598082623), transaction) >= 0;
                }
                row.FreeQuery();
            }
            return returnValue;
        }

        /// <summary>
        /// Adds the start date, end date, partner code and year, then one parameter per code in the
        /// order given. Both dates use the same parameter name, with the start date added first.
        /// Passing no codes adds nothing more, as the list query does.
        /// </summary>
        private void AddPeriodParameters(List<QueryParameter> parameters, DateTime startDate, DateTime endDate, string partnerCode, string year, params string[] codes)
        {
            parameters.Add(CreateParameter(StringTable.akd(-598200361), helpers.FormatDateSlashed(startDate)));
            parameters.Add(CreateParameter(StringTable.akd(-598200361), helpers.FormatDateSlashed(endDate)));
            parameters.Add(CreateParameter(StringTable.akd(-598192230), partnerCode));
            parameters.Add(CreateParameter(StringTable.akd(-598179845), year));
            foreach (string code in codes)
            {
                parameters.Add(CreateParameter(StringTable.akd(-598180127), code));
            }
        }

        /// <summary>
        /// Creates a name and value pair. The value is stored as given, including an empty string.
        /// </summary>
        private static QueryParameter CreateParameter(string name, string value)
        {
            return new QueryParameter { Name = name, Value = value };
        }
    }
}
