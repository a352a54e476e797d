/*
 * Edits a single name-and-value record in a fixed table. The constructor either uses the caller's
 * QueryView or creates a standalone one in Insert mode. InitializeLayout then hands two fields to
 * a FormController that calls LoadRecord, SaveRecord, ValidateName and ShowLookup. SaveRecord
 * writes the value, plus the name on Insert, inside a transaction. It then either refreshes the
 * parent grid or returns the new name and value through GetResult.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;

namespace App.Records
{
    public sealed partial class RecordEditWindow20 : BaseWindow
    {
        private readonly QueryView queryView;
        private FormController formController;
        /// <summary>
        /// False only when the window is constructed without a view. In that case SaveRecord
        /// returns a new record through result rather than refreshing a grid.
        /// </summary>
        private readonly bool hasParentView;

        // Data initialization (Set 0)
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

        // Local working database
        private readonly DataLookup dataLookup = new DataLookup();

        // Object working class
        private readonly IdentityHolder result = new IdentityHolder();

        public RecordEditWindow20(QueryView view)
        {
            InitializeComponent();
            // With no view, a standalone QueryView is created and the mode is forced to Insert.
            if (view == null)
            {
                queryView = new QueryView(this, localizer.Localize(StringTable.Get(-598053689)))
                {
                    PendingAction = EditMode.Insert
                };

                hasParentView = false;
            }
            else
            {
                queryView = view;
                hasParentView = true;
            }

            InitializeLayout(queryView);
        }

        private void InitializeLayout(QueryView view)
        {
            String nameValue;
            String[] modeTitles =
            {
                localizer.Localize(StringTable.Get(-598084967)),
                localizer.Localize(StringTable.Get(-598084972)),
                localizer.Localize(StringTable.Get(-598084957))
            };

            if (view.PendingAction == EditMode.Insert)
            {
                nameValue = String.Empty;
            }
            else
            {
                nameValue = view.GetSelectedValue(StringTable.Get(-598084657));
            }

            // modeTitles is indexed by PendingAction's integer value, so that value must be 0, 1
            // or 2, in the order of the three titles.
            Title = view.GetTitle() + StringTable.Get(-598194988) + modeTitles[(int)view.PendingAction];

            #region Table and Field Layout

            // TableName is a fixed StringTable entry here rather than the view's Subtitle.
            // SaveRecord and ValidateName both read it from the controller.
            formController = new FormController
            {
                TableName = StringTable.Get(-598084629),
                Window = this,
                LoadAction = LoadRecord,

                Mode = view.PendingAction,

                SaveAction = SaveRecord,

                InfoControl = ValueLookup,
                SaveButton = SaveButton
            };

            // The name is the record key. Its field validates through ValidateName, and F1 on it
            // opens ShowLookup.
            formController.Fields.Add(formController.CreateField(StringTable.Get(-598084657), nameValue, ValidateName, NameLabel, NameBox, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = Key.F1,
                    handler = ShowLookup
                }
            }));

            // The value field starts empty on Insert and accepts empty input through
            // ValidateOptional.
            formController.Fields.Add(formController.CreateField(StringTable.Get(-598084643), view.PendingAction == EditMode.Insert ? String.Empty : view.GetSelectedValue(StringTable.Get(-598084643)), formController.ValidateOptional, ValueLabel, ValueBox));

            formController.Build();

            #endregion Table and Field Layout
        }

        /// <summary>
        /// f1方法
        /// </summary>
        private bool ShowLookup()
        {
            // Opens a modal lookup owned by this window with NameBox as its target. The method
            // returns true regardless of the dialog's outcome.
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598084811), new List<String>
            {
                StringTable.Get(-598084657)
            },
            NameBox)
            {
                Owner = this
            };

            dialog.ShowDialog();

            return true;
        }

        private bool ValidateName()
        {
            List<QueryParameter> parameters = new List<QueryParameter>
            {
                new QueryParameter()
                {
                    Name = StringTable.Get(-598084657),
                    Value = String.Empty
                }
            };

            // The field's validity is whatever dataLookup.ExecuteUpdate returns for the typed
            // name, the controller's table name and this parameter list.
            return dataLookup.ExecuteUpdate(formController, StringTable.Get(-598084657), formController.GetFieldText(StringTable.Get(-598084657)), 1, ValidationMode.HasNone, formController.TableName, parameters);
        }

        private bool SaveRecord()
        {
            // The condition, bound by the name parameter, is appended to the query text and reused
            // for Update and Delete.
            String condition = StringTable.Get(-598053680);

            List<QueryParameter> parameters = new List<QueryParameter>
            {
                new QueryParameter()
                {
                    Name = StringTable.Get(-598084657),
                    Value = NameBox.Text
                }
            };

            MyQuery query = connection.AddQuery(StringTable.Get(-598053660) + condition, parameters, true);
            DbTransaction transaction = connection.BeginTransaction();

            query.ClearFieldsInfo();

            // The name column is written only on Insert. In other modes it is locked and serves as
            // the row key.
            if (formController.Mode == EditMode.Insert)
            {
                query.FieldPut(StringTable.Get(-598084657), NameBox.Text);
            }

            query.FieldPut(StringTable.Get(-598084643), ValueBox.Text);

            Int32 affected;

            if (formController.Mode == EditMode.Insert)
            {
                affected = query.Insert(formController.TableName, transaction);
            }
            else if (formController.Mode == EditMode.Modify)
            {
                affected = query.Update(formController.TableName, condition, parameters, transaction);
            }
            else
            {
                affected = query.Delete(formController.TableName, condition, parameters, transaction);
            }

            // A negative count rolls back, while zero or more commits. The method's return value
            // uses the same test.
            if (affected >= 0)
            {
                queryView.NeedsRefresh = connection.Commit(transaction);

                // For a standalone Insert, the new name and value go into result and NeedsRefresh
                // is reset to false. Otherwise the parent grid is refreshed.
                if (!hasParentView && queryView.PendingAction == EditMode.Insert)
                {
                    result.Id = NameBox.Text;
                    result.SetTag(ValueBox.Text);

                    queryView.NeedsRefresh = hasParentView;
                }
                else
                {
                    queryView.RefreshGrid();
                }
            }
            else
            {
                connection.Rollback(transaction);
            }

            query.FreeQuery();

            return affected >= 0;
        }

        private bool LoadRecord()
        {
            if (formController.Mode == EditMode.Modify || formController.Mode == EditMode.Delete)
            {
                // Locking the name in Modify and Delete keeps the key used by SaveRecord's
                // condition unchanged. Delete disables both fields.
                formController.Fields[formController.IndexOfField(StringTable.Get(-598084657))].Editor.IsEnabled = false;

                if (formController.Mode == EditMode.Delete)
                {
                    foreach (InputField field in formController.Fields)
                    {
                        field.Editor.IsEnabled = false;
                    }
                }
            }

            return true;
        }

        public IdentityHolder GetResult()
        {
            return result;
        }
    }
}
