/*
 * Inserts, updates or deletes a row of key and value, according to the pending action of a
 * QueryView. When no view is passed, the window makes its own view in Insert mode. After a
 * committed insert it stores the new key and value in an IdentityHolder, which callers read
 * through GetRecordState, instead of refreshing a grid. The FormController checks the key for
 * uniqueness and the value for non-emptiness, then calls SaveRecord, which runs the write inside a
 * single transaction.
 */
#pragma warning disable CS1591

namespace App.Records {
    using Shared;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    
    
    /// <summary>
    /// RecordEditWindow30
    /// </summary>
    public sealed partial class RecordEditWindow30 : App.Records.BaseWindow {

        private readonly QueryView queryView;
        private FormController form;
        /// <summary>
        /// True only when a view was passed in. SaveRecord uses it to choose between refreshing
        /// that view's grid and filling identity.
        /// </summary>
        private readonly bool hasParentView;

        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private readonly DataLookup lookup = new DataLookup();
        private readonly IdentityHolder identity = new IdentityHolder();

        public RecordEditWindow30(QueryView view) {
            InitializeComponent();
            if (view != null) {
                queryView = view;
                hasParentView = true;
            } else {
                // Standalone use: a view created here and forced into Insert mode, so the rest of
                // the class can always rely on queryView being non-null.
                queryView = new QueryView(this, strings.Localize(StringTable.Get(-598054592))) { PendingAction = EditMode.Insert };
                hasParentView = false;
            }
            InitializeForm(queryView);
        }

        private void InitializeForm(QueryView view) {
            string key;
            string[] modeTitles = new string[] {
                strings.Localize(StringTable.Get(-598084967)),
                strings.Localize(StringTable.Get(-598084972)),
                strings.Localize(StringTable.Get(-598084957))
            };
            // Insert starts with an empty key. The other modes take the key of the selected row.
            if (view.PendingAction == EditMode.Insert) {
                key = string.Empty;
            } else {
                key = view.GetSelectedValue(StringTable.Get(-598054563));
            }
            // The title is built the same way as in the other edit windows: view title, separator,
            // then the mode title indexed by PendingAction.
            Title = view.GetTitle() + StringTable.Get(-598194988) + modeTitles[(int)view.PendingAction];
            form = new FormController {
                TableName = StringTable.Get(-598054549),
                Window = this,
                OnLoad = new LoadHandler(OnFormLoad),
                Mode = view.PendingAction,
                OnSave = new SaveHandler(SaveRecord),
                InfoPanel = RecordGrid,
                SaveButton = LookupButton
            };
            // Key field with an F1 lookup and no trigger button. The value field below has no
            // shortcuts.
            form.Fields.Add(form.CreateField(StringTable.Get(-598054563), key, new ValidationHandler(ValidateKey), KeyLabel, KeyTextBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(LookupKey) } }, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-598054556), view.PendingAction == EditMode.Insert ? string.Empty : view.GetSelectedValue(StringTable.Get(-598054556)), new ValidationHandler(form.ValidateNotEmpty), ValueLabel, ValueTextBox, null, null));
            form.Initialize();
        }

        private bool LookupKey() {
            // Single-column lookup that writes only into KeyTextBox.
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598054542), new List<string> { StringTable.Get(-598054563) }, KeyTextBox, DialogMode.Lookup);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        private bool ValidateKey() {
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.Name = StringTable.Get(-598054563);
            parameter.Value = string.Empty;
            parameters.Add(parameter);
            // Checks in MustBeUnique mode against the form's own table, with one parameter whose
            // value is empty.
            return lookup.ExecuteUpdate(form, StringTable.Get(-598054563), form.GetFieldText(StringTable.Get(-598054563)), 2, ValidationMode.MustBeUnique, form.TableName, parameters);
        }

        private bool SaveRecord() {
            MyQuery query;
            DbTransaction transaction;
            int result;
            // The condition is bound to one parameter holding the current key. Update and delete
            // both use it as their where clause.
            string condition = StringTable.Get(-598054644);
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.Name = StringTable.Get(-598054563);
            parameter.Value = KeyTextBox.Text;
            parameters.Add(parameter);
            query = connection.AddQuery(StringTable.Get(-598054640) + condition, parameters, true);
            transaction = connection.BeginTransaction();
            query.ClearFieldsInfo();
            // The key is put only on insert, while the value is always put. Update therefore
            // changes only the value, and OnFormLoad locks the key editor in that mode.
            if (form.Mode == EditMode.Insert) {
                query.FieldPut(StringTable.Get(-598054563), KeyTextBox.Text);
            }
            query.FieldPut(StringTable.Get(-598054556), ValueTextBox.Text);
            if (form.Mode == EditMode.Insert) {
                result = query.Insert(form.TableName, transaction);
            } else if (form.Mode == EditMode.Edit) {
                result = query.Update(form.TableName, condition, parameters, transaction);
            } else {
                // Any mode other than Insert or Edit is treated as Delete.
                result = query.Delete(form.TableName, condition, parameters, transaction);
            }
            if (result >= 0) {
                queryView.NeedsRefresh = connection.Commit(transaction);
                // If the commit reports false, result is set to -1, so the method returns false
                // and the caller sees a failure.
                if (!queryView.NeedsRefresh) {
                    result = -1;
                } else if (!hasParentView && queryView.PendingAction == EditMode.Insert) {
                    // A standalone insert records the new key and value in identity. NeedsRefresh
                    // is then reset to hasParentView, which is false here.
                    identity.Id = KeyTextBox.Text;
                    identity.SetTag(ValueTextBox.Text);
                    queryView.NeedsRefresh = hasParentView;
                } else {
                    // With a parent view, or in a mode other than Insert, the grid is refreshed
                    // after the commit.
                    queryView.RefreshGrid();
                }
            } else {
                connection.Rollback(transaction);
            }
            // The query is freed after either a commit or a rollback.
            query.FreeQuery();
            return result >= 0;
        }

        private bool OnFormLoad() {
            if (form.Mode == EditMode.Edit || form.Mode == EditMode.Delete) {
                // In edit and delete modes the key editor is locked, so the row the condition
                // matches keeps the key it was loaded with.
                form.Fields[form.IndexOfField(StringTable.Get(-598054563))].Editor.IsEnabled = false;
                if (form.Mode == EditMode.Delete) {
                    // Delete disables every field editor, including the key that was already
                    // locked.
                    foreach (InputField field in form.Fields) {
                        field.Editor.IsEnabled = false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the same holder instance every time. It is filled only after a committed insert
        /// made without a parent view.
        /// </summary>
        public IdentityHolder GetRecordState() {
            return identity;
        }
    }
}

#pragma warning restore CS1591
