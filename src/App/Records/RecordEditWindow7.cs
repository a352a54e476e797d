/*
 * Edits one record with three fields for insert, edit or delete, the mode coming from a
 * QueryView's pending action. Given an owner view, the dialog works on that view's selected row;
 * given null, it creates its own insert-mode view. InitForm builds the form controller,
 * PrepareFields locks fields for edit and delete, and SaveRecord writes inside a transaction.
 * After saving, it either refreshes the parent grid or, for a standalone insert, keeps the new key
 * and description for GetEditedRecord.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Shared;

namespace App.Records {
    public sealed partial class RecordEditWindow7 : BaseWindow {

        #region "Variables"
        readonly CommonHelpers helpers = new CommonHelpers();
        readonly MyConnect myc = (MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
        readonly LocalizedStrings lc = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));
        /// <summary>
        /// Its PendingAction and selected row drive the title, the initial field values and the
        /// save mode.
        /// </summary>
        readonly QueryView wparent;
        FormController fmm;
        /// <summary>
        /// True only when an owner view was passed in; it selects refresh-versus-store behaviour in
        /// SaveRecord.
        /// </summary>
        readonly bool autonomous;
        readonly DataLookup oImg = new DataLookup();
        /// <summary>
        /// Filled only by a successful insert made without an owner view.
        /// </summary>
        readonly IdentityHolder fieldref = new IdentityHolder();
        #endregion

        #region "Ini"
        public RecordEditWindow7(QueryView owner) {
            InitializeComponent();
            if(owner == null) {
                // The self-created view uses this window as owner and a localized title, and
                // always starts in Insert mode.
                wparent = new QueryView(this, lc.Localize(StringTable.akd(-598091162))) { PendingAction = EditMode.Insert };
                autonomous = false;
            } else {
                wparent = owner;
                autonomous = true;
            }
            InitForm(wparent);
        }
        private void InitForm(QueryView parentForm) {
            // Indexed by (int)PendingAction, so the mode value must be 0, 1 or 2 or the title line
            // throws.
            string[] modeNames = new string[] {
                    lc.Localize(StringTable.akd(-598084967)),
                    lc.Localize(StringTable.akd(-598084972)),
                    lc.Localize(StringTable.akd(-598084957))
                };
            string id;
            string desc;
            // Insert starts with empty key and description; other modes copy them from the
            // parent's selected row.
            if(parentForm.PendingAction == EditMode.Insert) {
                id = string.Empty;
                desc = string.Empty;
            } else {
                id = parentForm.GetSelectedValue(StringTable.akd(-598121917));
                desc = parentForm.GetSelectedValue(StringTable.akd(-598121903));
            }
            Title = $"{parentForm.GetTitle()} - {modeNames[(int)parentForm.PendingAction]}";
            fmm = new FormController {
                btn = StringTable.akd(-598121546),
                btw = this,
                bua = new LoadHandler(PrepareFields),
                buf = parentForm.PendingAction,
                btz = new SaveHandler(SaveRecord),
                bub = lookupControl,
                buc = saveButton
            };
            #region "Parameters Group"
            // The first field accepts any value, while the second must not be empty.
            fmm.bud.Add(fmm.CreateField(StringTable.akd(-598121917), id, new ValidationHandler(fmm.AlwaysValid), firstLabel, firstTextBox));
            fmm.bud.Add(fmm.CreateField(StringTable.akd(-598121903), desc, new ValidationHandler(fmm.ValidateRequired), secondLabel, secondTextBox));
            #endregion
            #region "Parameters Single"
            // The third field is filled from the selected row except on insert.
            fmm.bud.Add(fmm.CreateField(StringTable.akd(-598121873), parentForm.PendingAction == EditMode.Insert ? string.Empty : parentForm.GetSelectedValue(StringTable.akd(-598121873)), new ValidationHandler(fmm.AlwaysValid), thirdLabel, thirdTextBox));
            #endregion
            fmm.Initialize();
        }
        #endregion

        #region "Events"
        /// <summary>
        /// Loads the row matching the first two fields, then inserts, updates or deletes it inside
        /// a transaction, and returns true only when that operation returns a non-negative count.
        /// </summary>
        private bool SaveRecord() {
            string mosql = StringTable.akd(-598091149);
            var filas = new List<QueryParameter>() {
                        new QueryParameter { Name = StringTable.akd(-598121917), Value = helpers.LocalizeDecimalSeparator(firstTextBox.Text) },
                        new QueryParameter { Name = StringTable.akd(-598121903), Value = helpers.LocalizeDecimalSeparator(secondTextBox.Text) }
                    };
            MyQuery records = myc.AddQuery(StringTable.akd(-598091223) + mosql, filas, true);
            DbTransaction transaction = myc.BeginTransaction();
            // Field info is cleared before FieldPut so that only the values set below are written.
            records.ClearFieldsInfo();
            // The key fields are written only on insert, matching PrepareFields, which disables
            // them in the other modes.
            if(fmm.buf == EditMode.Insert) {
                records.FieldPut(StringTable.akd(-598121917), helpers.LocalizeDecimalSeparator(firstTextBox.Text));
                records.FieldPut(StringTable.akd(-598121903), helpers.LocalizeDecimalSeparator(secondTextBox.Text));
            }
            records.FieldPut(StringTable.akd(-598121873), helpers.LocalizeDecimalSeparator(thirdTextBox.Text));
            // Insert and Edit are matched explicitly; any other mode falls through to Delete.
            int mr = fmm.buf == EditMode.Insert ? records.Insert(fmm.btn, transaction) : (fmm.buf == EditMode.Edit ? records.Update(fmm.btn, mosql, filas, transaction) : records.Delete(fmm.btn, mosql, filas, transaction));
            if(mr >= 0) {
                // The refresh flag takes the commit result.
                wparent.NeedsRefresh = myc.Commit(transaction);
                // A standalone insert keeps the new key and description in fieldref and clears the
                // refresh flag, since autonomous is false here; every other case refreshes the
                // parent grid.
                if(!autonomous && wparent.PendingAction == EditMode.Insert) {
                    fieldref.Id = helpers.LocalizeDecimalSeparator(firstTextBox.Text);
                    fieldref.SetTag(helpers.LocalizeDecimalSeparator(secondTextBox.Text));
                    wparent.NeedsRefresh = autonomous;
                } else {
                    wparent.RefreshGrid();
                }
            } else {
                myc.Rollback(transaction);
            }
            // Freed on both the commit and rollback paths.
            records.FreeQuery();
            return mr >= 0;
        }
        private bool PrepareFields() {
            // Edit and Delete lock the two key fields, and Delete also locks every other field, so
            // nothing can be changed before deletion.
            if(fmm.buf == EditMode.Edit || fmm.buf == EditMode.Delete) {
                fmm.bud[fmm.IndexOf(StringTable.akd(-598121917))].Editor.IsEnabled = false;
                fmm.bud[fmm.IndexOf(StringTable.akd(-598121903))].Editor.IsEnabled = false;
                if(fmm.buf == EditMode.Delete) {
                    foreach(InputField order in fmm.bud) {
                        order.Editor.IsEnabled = false;
                    }
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Returns the same holder each time; it stays empty unless a standalone insert succeeded.
        /// </summary>
        public IdentityHolder GetEditedRecord() {
            return fieldref;
        }
    }
}
