/*
 * A WPF window for inserting, updating or deleting one row of the AidatPlanları table, identified
 * by four keys: period, housing type, site code and block code. The constructor stores the keys
 * and the mode, then SetupFields reads the existing row and registers each column with a
 * FormController, giving it an initial value, a validator, a label, an editor and, for the six
 * account codes, an F1 lookup binding. LoadRecord and SaveRecord are handed to the controller as
 * its load and save handlers. LoadRecord fills the key display and locks editing for deletes, and
 * SaveRecord writes the row inside a transaction.
 */
namespace App.Records
{
    using Shared;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public sealed partial class RecordEditWindow34 : BaseWindow
    {
        /// <summary>
        /// Created in SetupFields; the validators, SaveRecord and LoadRecord all reach field values
        /// through it by column name, so those names must match the ones given to CreateField.
        /// </summary>
        private FormController form;
        /// <summary>
        /// Shared connection fetched under the "sql" key and cast to MyConnect; SaveRecord builds
        /// its query and transaction on it.
        /// </summary>
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue("sql");
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));
        /// <summary>
        /// Its integer value indexes the three-entry title array in SetupFields, so it must lie in
        /// 0..2.
        /// </summary>
        private readonly EditMode mode;
        /// <summary>
        /// The four key fields below select the row when it is read, serve as the update and delete
        /// key in SaveRecord, and are shown read-only by LoadRecord.
        /// </summary>
        private readonly string period;
        private readonly string housingType;
        private readonly string siteCode;
        private readonly string blockCode;
        /// <summary>
        /// Filled by LoadRecord and used both as the block combo's source and as the list searched
        /// for blockCode.
        /// </summary>
        private System.Collections.Generic.List<LookupItem> blockItems;
        private readonly CommonHelpers helpers = new CommonHelpers();
        private readonly ReportBuilder reports = new ReportBuilder();
        private readonly DataLookup lookup = new DataLookup();

        public RecordEditWindow34(string period, string housingType, string siteCode, string blockCode, EditMode mode)
        {
            // Must run before SetupFields, because every field registration refers to named
            // controls such as DateBox and Code1Box that this call creates.
            this.InitializeComponent();
            this.period = period;
            this.housingType = housingType;
            this.siteCode = siteCode;
            this.blockCode = blockCode;
            this.mode = mode;
            this.SetupFields();
        }

        private void SetupFields()
        {
            // The entries are ordered add, edit, delete so that (int)mode picks the matching
            // suffix; for example mode value 2 gives the delete title.
            string[] modeTitles = new string[] { this.strings.Localize("Kaydı Ekle"), this.strings.Localize("Kaydı Düzelt"), this.strings.Localize("Kaydı Sil") };
            MyQuery query = null;
            // Reads the row for the four keys; its column values become the initial field values,
            // and it is released only after the controller has started.
            query = this.reports.BuildFourFieldQuery(this.period, this.housingType, this.siteCode, this.blockCode);
            base.Title = this.strings.Localize("Aidat Planı") + " : " + modeTitles[(int) this.mode];
            // The controller gets the table name, this window as owner, the load and save
            // handlers, the mode and the toolbar and action button it drives.
            this.form = new FormController
            {
                TableName = "AidatPlanları",
                OwnerWindow = this,
                OnLoad =  new LoadHandler(this.LoadRecord),
                Mode = this.mode,
                OnSave = new SaveHandler(this.SaveRecord),
                Toolbar = this.ToolbarControl,
                ActionButton = this.ActionButton
            };
            // Each registration pairs a column name with its value from the query, a validator, a
            // label and an editor; the last two arguments are null for the plain date and number
            // fields.
            this.form.Fields.Add(this.form.CreateField("Tarih", query.FieldGetDate("Tarih"), new ValidationHandler(this.form.ValidateDate), this.DateLabel, this.DateBox, null, null));
            this.form.Fields.Add(this.form.CreateField("Gecikme1", query.FieldGetDouble("Gecikme1"), new ValidationHandler(this.form.ValidateNumber), this.AmountLabel, this.AmountBox, null, null));
            this.form.Fields.Add(this.form.CreateField("Gecikme2", query.FieldGetDouble("Gecikme2"), new ValidationHandler(this.form.ValidateNumber), this.RateLabel, this.RateBox, null, null));
            this.form.Fields.Add(this.form.CreateField("Gecikme3", query.FieldGetDouble("Gecikme3"), new ValidationHandler(this.form.ValidateNumber), this.TaxLabel, this.TaxBox, null, null));
            this.form.Fields.Add(this.form.CreateField("Gecikme.GecikmeSonuAdet", query.FieldGetDouble("Gecikme.GecikmeSonuAdet"), new ValidationHandler(this.form.ValidateNumber), this.TotalLabel, this.TotalBox, null, null));
            // Account-code fields use a custom validator and add one F1 binding whose trigger is
            // the matching lookup button, so the key and the button open the same dialog.
            this.form.Fields.Add(this.form.CreateField("DesHesapKodu", query.FieldGet("DesHesapKodu"), new ValidationHandler(this.ValidateCode1), this.Code1Label, this.Code1Box, new System.Collections.Generic.List<ShortcutBinding2>()
            {
                new ShortcutBinding2()
                {
                    key = Key.F1,
                    handler = new KeyHandler(this.ShowCode1Lookup),
                    trigger = this.Code1LookupButton
                }
            }, null));
            this.form.Fields.Add(this.form.CreateField("DesMerkezKodu", query.FieldGet("DesMerkezKodu"), new ValidationHandler(this.ValidateCode2), this.Code2Label, this.Code2Box, new System.Collections.Generic.List<ShortcutBinding2>()
            {
                new ShortcutBinding2()
                {
                    key = Key.F1,
                    handler = new KeyHandler(this.ShowCode2Lookup),
                    trigger = this.Code2LookupButton
                }
            }, null));
            this.form.Fields.Add(this.form.CreateField("DesMuhKodu", query.FieldGet("DesMuhKodu"), new ValidationHandler(this.ValidateCode3), this.Code3Label, this.Code3Box, new System.Collections.Generic.List<ShortcutBinding2>()
            {
                new ShortcutBinding2()
                {
                    key = Key.F1,
                    handler = new KeyHandler(this.ShowCode3Lookup),
                    trigger = this.Code3LookupButton
                }
            }, null));
            this.form.Fields.Add(this.form.CreateField("AlaHesapKodu", query.FieldGet("AlaHesapKodu"), new ValidationHandler(this.ValidateCode4), this.Code4Label, this.Code4Box, new System.Collections.Generic.List<ShortcutBinding2>()
            {
                new ShortcutBinding2()
                {
                    key = Key.F1,
                    handler = new KeyHandler(this.ShowCode4Lookup),
                    trigger = this.Code4LookupButton
                }
            }, null));
            this.form.Fields.Add(this.form.CreateField("AlaMerkezKodu", query.FieldGet("AlaMerkezKodu"), new ValidationHandler(this.ValidateCode5), this.Code5Label, this.Code5Box, new System.Collections.Generic.List<ShortcutBinding2>()
            {
                new ShortcutBinding2()
                {
                    key = Key.F1,
                    handler = new KeyHandler(this.ShowCode5Lookup),
                    trigger = this.Code5LookupButton
                }
            }, null));
            this.form.Fields.Add(this.form.CreateField("AlaMuhKodu", query.FieldGet("AlaMuhKodu"), new ValidationHandler(this.ValidateCode6), this.Code6Label, this.Code6Box, new System.Collections.Generic.List<ShortcutBinding2>()
            {
                new ShortcutBinding2()
                {
                    key = Key.F1,
                    handler = new KeyHandler(this.ShowCode6Lookup),
                    trigger = this.Code6LookupButton
                }
            }, null));
            // Numeric fields, this one included, reuse the controller's own ValidateNumber.
            this.form.Fields.Add(this.form.CreateField("Gecikme.BakiyeTL", query.FieldGetDouble("Gecikme.BakiyeTL"), new ValidationHandler(this.form.ValidateNumber), this.CreditLabel, this.CreditBox, null, null));
            // Called only after every field has been added.
            this.form.Start();
            // Released after Start, when the initial values have already been passed into the
            // fields.
            query.FreeQuery();
        }

        /// <summary>
        /// Opens a modal selection dialog over HesapPlanlari keyed by Kodu that targets Code1Box;
        /// ShowDialog blocks until it closes, and the method returns true whether or not a code was
        /// picked.
        /// </summary>
        private bool ShowCode1Lookup()
        {
            LookupDialog dialog = new LookupDialog("HesapPlanlari", new System.Collections.Generic.List<string> { "Kodu" }, this.Code1Box, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Same lookup as ShowCode1Lookup but targeting Code2Box.
        /// </summary>
        private bool ShowCode2Lookup()
        {
            LookupDialog dialog = new LookupDialog("HesapPlanlari", new System.Collections.Generic.List<string> { "Kodu" }, this.Code2Box, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Same lookup, targeting Code3Box.
        /// </summary>
        private bool ShowCode3Lookup()
        {
            LookupDialog dialog = new LookupDialog("HesapPlanlari", new System.Collections.Generic.List<string> { "Kodu" }, this.Code3Box, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Same lookup, targeting Code4Box.
        /// </summary>
        private bool ShowCode4Lookup()
        {
            LookupDialog dialog = new LookupDialog("HesapPlanlari", new System.Collections.Generic.List<string> { "Kodu" }, this.Code4Box, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Same lookup, targeting Code5Box.
        /// </summary>
        private bool ShowCode5Lookup()
        {
            LookupDialog dialog = new LookupDialog("HesapPlanlari", new System.Collections.Generic.List<string> { "Kodu" }, this.Code5Box, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Same lookup, targeting Code6Box.
        /// </summary>
        private bool ShowCode6Lookup()
        {
            LookupDialog dialog = new LookupDialog("HesapPlanlari", new System.Collections.Generic.List<string> { "Kodu" }, this.Code6Box, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Validator for DesHesapKodu: it builds a one-entry filter named Kodu and asks the lookup
        /// to confirm, in MustExist mode, that the field's current text exists in Hesap Planları;
        /// that answer is the validation result.
        /// </summary>
        private bool ValidateCode1()
        {
            List<QueryParameter> parameters = [];
            // list and filter are the same list object as parameters, so adding through list fills
            // the filter passed below.
            List<QueryParameter> list = parameters;
            QueryParameter parameter = new QueryParameter();
            parameter.Name = "Kodu";
            parameter.Value = string.Format("");
            list.Add(parameter);
            List<QueryParameter> filter = parameters;
            // The extra output of the lookup is discarded; only the boolean result matters to the
            // controller.
            return this.lookup.ExecuteLookupValue(this.form, "DesHesapKodu", this.form.GetText("DesHesapKodu"), 1, ValidationMode.MustExist, "Hesap Planları", filter, "Kodu", out _);
        }

        /// <summary>
        /// Same check as ValidateCode1 but for DesMerkezKodu; all six code validators look in the
        /// same Hesap Planları source.
        /// </summary>
        private bool ValidateCode2()
        {
            List<QueryParameter> parameters = [];
            List<QueryParameter> list = parameters;
            QueryParameter parameter = new QueryParameter();
            parameter.Name = "Kodu";
            parameter.Value = string.Format("");
            list.Add(parameter);
            List<QueryParameter> filter = parameters;
            return this.lookup.ExecuteLookupValue(this.form, "DesMerkezKodu", this.form.GetText("DesMerkezKodu"), 1, ValidationMode.MustExist, "Hesap Planları", filter, "Kodu", out _);
        }

        /// <summary>
        /// Same check for DesMuhKodu.
        /// </summary>
        private bool ValidateCode3()
        {
            List<QueryParameter> parameters = [];
            List<QueryParameter> list = parameters;
            QueryParameter parameter = new QueryParameter();
            parameter.Name = "Kodu";
            parameter.Value = string.Format("");
            list.Add(parameter);
            List<QueryParameter> filter = parameters;
            return this.lookup.ExecuteLookupValue(this.form, "DesMuhKodu", this.form.GetText("DesMuhKodu"), 1, ValidationMode.MustExist, "Hesap Planları", filter, "Kodu", out _);
        }

        /// <summary>
        /// Same check for AlaHesapKodu.
        /// </summary>
        private bool ValidateCode4()
        {
            List<QueryParameter> parameters = [];
            List<QueryParameter> list = parameters;
            QueryParameter parameter = new QueryParameter();
            parameter.Name = "Kodu";
            parameter.Value = string.Format("");
            list.Add(parameter);
            List<QueryParameter> filter = parameters;
            return this.lookup.ExecuteLookupValue(this.form, "AlaHesapKodu", this.form.GetText("AlaHesapKodu"), 1, ValidationMode.MustExist, "Hesap Planları", filter, "Kodu", out _);
        }

        /// <summary>
        /// Same check for AlaMerkezKodu.
        /// </summary>
        private bool ValidateCode5()
        {
            List<QueryParameter> parameters = [];
            List<QueryParameter> list = parameters;
            QueryParameter parameter = new QueryParameter();
            parameter.Name = "Kodu";
            parameter.Value = string.Format("");
            list.Add(parameter);
            List<QueryParameter> filter = parameters;
            return this.lookup.ExecuteLookupValue(this.form, "AlaMerkezKodu", this.form.GetText("AlaMerkezKodu"), 1, ValidationMode.MustExist, "Hesap Planları", filter, "Kodu", out _);
        }

        /// <summary>
        /// Same check for AlaMuhKodu.
        /// </summary>
        private bool ValidateCode6()
        {
            List<QueryParameter> parameters = [];
            List<QueryParameter> list = parameters;
            QueryParameter parameter = new QueryParameter();
            parameter.Name = "Kodu";
            parameter.Value = string.Format("");
            list.Add(parameter);
            List<QueryParameter> filter = parameters;
            return this.lookup.ExecuteLookupValue(this.form, "AlaMuhKodu", this.form.GetText("AlaMuhKodu"), 1, ValidationMode.MustExist, "Hesap Planları", filter, "Kodu", out _);
        }

        /// <summary>
        /// Writes the form to the table in the current mode within one transaction and returns true
        /// when the write's result is zero or more.
        /// </summary>
        private bool SaveRecord()
        {
            MyQuery myQuery;
            DbTransaction transaction;
            int result;
            string tableName = "AidatPlanları";
            // The four key parameters serve both to create the query and as the row key for the
            // update and delete calls below.
            List<QueryParameter> keys = [];
            QueryParameter periodKey = new QueryParameter();
            periodKey.Name = "Donem";
            periodKey.Value = this.period;
            keys.Add(periodKey);
            QueryParameter housingTypeKey = new QueryParameter();
            housingTypeKey.Name = "KonutCinsi";
            housingTypeKey.Value = this.housingType;
            keys.Add(housingTypeKey);
            QueryParameter siteKey = new QueryParameter();
            siteKey.Name = "Sitekodu";
            siteKey.Value = this.siteCode;
            keys.Add(siteKey);
            QueryParameter blockKey = new QueryParameter();
            blockKey.Name = "BlokKodu";
            blockKey.Value = this.blockCode;
            keys.Add(blockKey);
            myQuery = this.connection.AddQuery("delete " + tableName, keys, true);
            // Opened before any values are written; every path below ends in either Commit or
            // Rollback.
            transaction = this.connection.BeginTransaction();
            // Clears the query's field list so only the values put below are sent.
            myQuery.ClearFieldsInfo();
            // Key columns are written only on insert; on update and delete the keys list
            // identifies the row, so the key columns are left unchanged.
            if (this.form.Mode == EditMode.Insert)
            {
                myQuery.FieldPut("Donem", this.period);
                myQuery.FieldPut("KonutCinsi", this.housingType);
                myQuery.FieldPut("Sitekodu", this.siteCode);
                myQuery.FieldPut("BlokKodu", this.blockCode);
            }
            // The remaining columns are put in every mode, delete included.
            myQuery.FieldPutDate("Tarih", this.form.GetDate("Tarih"));
            myQuery.FieldPut("Gecikme1", this.form.GetDouble("Gecikme1"), 0, false);
            myQuery.FieldPut("Gecikme2", this.form.GetDouble("Gecikme2"), 0, false);
            myQuery.FieldPut("Gecikme3", this.form.GetDouble("Gecikme3"), 0, false);
            myQuery.FieldPut("Gecikme.GecikmeSonuAdet", this.form.GetDouble("Gecikme.GecikmeSonuAdet"), 0, false);
            // String codes pass a true flag, while the numeric puts above pass 0 and false.
            myQuery.FieldPut("DesHesapKodu", this.form.GetString("DesHesapKodu"), true);
            myQuery.FieldPut("DesMerkezKodu", this.form.GetString("DesMerkezKodu"), true);
            myQuery.FieldPut("DesMuhKodu", this.form.GetString("DesMuhKodu"), true);
            myQuery.FieldPut("AlaHesapKodu", this.form.GetString("AlaHesapKodu"), true);
            myQuery.FieldPut("AlaMerkezKodu", this.form.GetString("AlaMerkezKodu"), true);
            myQuery.FieldPut("AlaMuhKodu", this.form.GetString("AlaMuhKodu"), true);
            myQuery.FieldPut("Gecikme.BakiyeTL", this.form.GetDouble("Gecikme.BakiyeTL"), 0, false);
            // Insert and Update map to their calls; any other mode falls to Delete, so
            // EditMode.Delete removes the row matching the four keys.
            result = this.form.Mode switch
            {
                EditMode.Insert => myQuery.Insert(this.form.TableName, transaction),
                EditMode.Update => myQuery.Update(this.form.TableName, tableName, keys, transaction),
                _ => myQuery.Delete(this.form.TableName, tableName, keys, transaction),
            };
            // A result of 1 commits and a result of -1 rolls back; the return value follows the
            // same test.
            if (result >= 0)
                this.connection.Commit(transaction);
            else
                this.connection.Rollback(transaction);
            // Freed after the transaction has ended, on both the success and the failure path.
            myQuery.FreeQuery();
            return result >= 0;
        }

        /// <summary>
        /// Shows the fixed keys: housing type and site code with the site's name from
        /// ProjeSiteKutuk, and the period with its name from AidatDonemleri, both matched on Kodu.
        /// </summary>
        private bool LoadRecord()
        {
            this.SecondKeyBox.Text = this.housingType;
            this.ThirdKeyBox.Text = this.siteCode;
            this.ThirdKeyNameBox.Text = this.reports.ReadQueryValue("ProjeSiteKutuk", "Tanimi", this.siteCode, "Kodu", null);
            this.FirstKeyBox.Text = this.period;
            this.FirstKeyNameBox.Text = this.reports.ReadQueryValue("AidatDonemleri", "Tanimi", this.period, "Kodu", null);
            // The options are built before the combo is bound and searched, because FindItemIndex
            // needs the same list.
            this.blockItems = this.reports.BuildChoiceOptions(false);
            this.FourthKeyCombo.ItemsSource = this.blockItems;
            // Only update and delete preselect the stored block; on insert the combo starts with
            // no selection.
            if (this.form.Mode == EditMode.Update || this.form.Mode == EditMode.Delete)
            {
                this.FourthKeyCombo.SelectedIndex = this.helpers.FindItemIndex(this.blockCode, this.blockItems, MatchMode.Exact);
                if (this.form.Mode == EditMode.Delete)
                {
                    // For deletes the combo, the six lookup buttons and every registered editor
                    // are disabled, so the record is only shown before it is removed.
                    this.FourthKeyCombo.IsEnabled = false;
                    this.Code1LookupButton.IsEnabled = false;
                    this.Code2LookupButton.IsEnabled = false;
                    this.Code3LookupButton.IsEnabled = false;
                    this.Code4LookupButton.IsEnabled = false;
                    this.Code5LookupButton.IsEnabled = false;
                    this.Code6LookupButton.IsEnabled = false;
                    foreach (InputField field in this.form.Fields)
                        field.Editor.IsEnabled = false;
                }
            }
            // Always returns true.
            return true;
        }
    }
}
