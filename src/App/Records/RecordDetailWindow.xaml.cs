/*
 * Edits one row of pub.rtlrd, identified by the pair zsbne and qgtro and holding three numeric
 * fields, for the row selected in a parent QueryView. SetupForm fills a FormController from the
 * view's selection and mode and hands it OnFormLoad, the validators and SaveRow as callbacks.
 * ValidateKey requires zsbne to exist through a lookup, and ValidateRowKey rejects a key pair
 * already present in pub.v_syrmh. SaveRow inserts, updates or deletes inside a transaction and
 * then refreshes the parent view's grid.
 */
using System.Collections.Generic;
using Shared;
using System.Windows;
using System.Windows.Input;

namespace App.Records
{
    public sealed partial class RecordDetailWindow : BaseWindow
    {
        private readonly QueryView context;
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue("sql");

        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));

        private readonly DataLookup lookup = new DataLookup();
        /// <summary>
        /// Stays -1 for an insert; otherwise it holds the parent view's selected index.
        /// </summary>
        private int rowIndex = -1;


        private FormController form;

        public RecordDetailWindow(QueryView view)
        {
            Owner = view.OwnerWindow;
            context = view;
            InitializeComponent();
            SetupForm(view);
        }

        private void SetupForm(QueryView view)
        {
            string text;
            string text2;
            // Title suffixes indexed by the numeric value of PendingAction. A mode whose value
            // falls outside 0 to 2 throws IndexOutOfRangeException at the title line.
            var array = new[]
            {
                strings.Localize("esss"),
                strings.Localize("espk"),
                strings.Localize("sbbn")
            };
            // The first key is taken from the parent selection in every mode, including Insert, so
            // a new row starts with the selected zsbne prefilled. The second key and the numbers
            // start empty for an insert.
            text = view.GetSelectedValue("zsbne");
            if (view.PendingAction == EditMode.Insert)
            {
                text2 = string.Empty;
            }
            else
            {
                text2 = view.GetSelectedValue("qgtro");
                rowIndex = view.GetSelectedIndex();
            }

            Title = view.GetTitle() + "." + array[(int)view.PendingAction];
            form = new FormController
            {
                TableName = "pub.rtlrd",
                HostWindow = this,
                OnLoad = OnFormLoad,
                Mode = view.PendingAction,
                OnSave = SaveRow,
                StatusControl = statusPanel,
                SaveButton = saveButton
            };
            // F1 in the first key box is bound to ShowLookup.
            form.Fields.Add(form.CreateField("zsbne", text, ValidateKey, keyLabel, keyTextBox, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = Key.F1,
                    handler = ShowLookup
                }
            }, null));
            form.Fields.Add(form.CreateField("qgtro", text2, ValidateRowKey, valueLabel, valueTextBox, null, null));
            form.Fields.Add(form.CreateField("ydmue", view.PendingAction == EditMode.Insert ? string.Empty : view.GetSelectedValue("ydmue"), form.ValidateNumber, detailLabelOne, detailTextOne, null, null));
            form.Fields.Add(form.CreateField("grere", view.PendingAction == EditMode.Insert ? string.Empty : view.GetSelectedValue("grere"), form.ValidateNumber, detailLabelTwo, detailTextTwo, null, null));
            form.Fields.Add(form.CreateField("xsgao", view.PendingAction == EditMode.Insert ? string.Empty : view.GetSelectedValue("xsgao"), form.ValidateNumber, detailLabelThree, detailTextThree, null, null));
            form.Initialize();
        }

        /// <summary>
        /// Queries the pair currently typed into the two key boxes. A returned row (Status true)
        /// means the pair is taken, so the status panel shows a localized message with the value
        /// and caption and the field fails. An empty result clears the message and passes. The
        /// query is freed before the label is set.
        /// </summary>
        private bool ValidateRowKey()
        {
            var keyParams = new List<QueryParameter>
            {
                new QueryParameter
                {
                    Name = "zsbne",
                    Value = keyTextBox.Text
                },
                new QueryParameter
                {
                    Name = "qgtro",
                    Value = valueTextBox.Text
                }
            };
            var myQuery = connection.AddQuery("select 0 from pub.v_syrmh where zsbne = :zsbne and qgtro = :qgtro", keyParams, true);
            var notExists = !myQuery.Status;
            myQuery.FreeQuery();
            if (!notExists)
            {
                statusPanel.statusLabel.Text = strings.Localize("sjmj") + form.GetFieldValue("qgtro") + "." + form.GetFieldCaption("qgtro");
            }
            else
            {
                statusPanel.statusLabel.Text = string.Empty;
            }

            return notExists;
        }

        /// <summary>
        /// Passes when the typed zsbne is found in pub.rspargpb under MustExist; the lookup's
        /// message output is not used.
        /// </summary>
        private bool ValidateKey()
        {
            var lookupParams = new List<QueryParameter>
            {
                new QueryParameter
                {
                    Name = "grere",
                    Value = string.Empty
                }
            };
            string message;
            var found = lookup.ExecuteLookupValue(form, "zsbne", form.GetFieldValue("zsbne"), 3, ValidationMode.MustExist, "pub.rspargpb", lookupParams, "zsbne", out message);
            return found;
        }

        /// <summary>
        /// Reads the text boxes directly rather than the controller's stored values. Insert writes
        /// both keys and the three numbers, Edit writes only the three numbers matched on the key
        /// pair, and any other mode deletes the matching row. A result of zero or more commits and
        /// refreshes the parent; a negative result rolls back.
        /// </summary>
        private bool SaveRow()
        {
            var keyParams = new List<QueryParameter>
            {
                new QueryParameter
                {
                    Name = "zsbne",
                    Value = keyTextBox.Text
                },
                new QueryParameter
                {
                    Name = "qgtro",
                    Value = valueTextBox.Text
                }
            };
            const string tmpQry = "where zsbne = :zsbne and qgtro = :qgtro";
            var myQuery = connection.AddQuery("pub.rtlrd " + tmpQry, keyParams, true);
            var myTransaction = connection.BeginTransaction();
            int result;
            if (form.Mode == EditMode.Insert)
            {
                myQuery.ClearFieldsInfo();
                myQuery.FieldPut("zsbne", keyTextBox.Text);
                myQuery.FieldPut("qgtro", valueTextBox.Text);
                myQuery.FieldPut("ydmue", detailTextOne.Text);
                myQuery.FieldPut("grere", detailTextTwo.Text);
                myQuery.FieldPut("xsgao", detailTextThree.Text);
                result = myQuery.Insert(form.TableName, myTransaction);
            }
            else if (form.Mode == EditMode.Edit)
            {
                myQuery.ClearFieldsInfo();
                myQuery.FieldPut("ydmue", detailTextOne.Text);
                myQuery.FieldPut("grere", detailTextTwo.Text);
                myQuery.FieldPut("xsgao", detailTextThree.Text);
                result = myQuery.Update(form.TableName, tmpQry, keyParams, myTransaction);
            }
            else
            {
                result = myQuery.Delete(form.TableName, tmpQry, keyParams, myTransaction);
            }

            if (result >= 0)
            {
                // NeedsRefresh takes the commit outcome, but RefreshGrid is called whichever way
                // the commit went.
                context.NeedsRefresh = connection.Commit(myTransaction);
                context.RefreshGrid();
            }
            else
            {
                connection.Rollback(myTransaction);
            }

            myQuery.FreeQuery();
            // The return value follows the command result, so it is true even when Commit returned
            // false.
            return result >= 0;
        }

        /// <summary>
        /// In Edit and Delete the key pair is locked, so the filter in SaveRow still matches the
        /// loaded row. The three numeric fields stay editable in both modes.
        /// </summary>
        private bool OnFormLoad()
        {
            if (form.Mode == EditMode.Edit || form.Mode == EditMode.Delete)
            {
                form.Fields[form.FieldIndex("zsbne")].Editor.IsEnabled = false;
                form.Fields[form.FieldIndex("qgtro")].Editor.IsEnabled = false;
            }

            return true;
        }

        private bool ShowLookup()
        {
            return true;
        }
    }
}
