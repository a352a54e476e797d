/*
 * Adds, edits or deletes one record through a NameBox and a CodeBox field, either for the selected
 * row of a parent QueryView or standalone in Add mode. The constructor picks the view and
 * BuildForm sets up a FormController. The controller calls OnFormLoaded to lock fields for the
 * current mode and SaveRecord to write the record inside a transaction. After a successful
 * standalone Add, the saved values are kept in an IdentityHolder that callers read through
 * GetRecordInfo.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;

namespace App.Records
{
    /// <summary>
    /// Interaction logic for RecordEditorWindow3.xaml
    /// </summary>
    public sealed partial class RecordEditorWindow3 : BaseWindow
    {
        private readonly QueryView view;

        private FormController form;

        /// <summary>
        /// True only when the constructor got a non-null view; SaveRecord uses it to choose between
        /// refreshing the grid and storing the result.
        /// </summary>
        private readonly bool hasParentView;

        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));

        /// <summary>
        /// Field initializers run before the constructor body, so this is already usable when the
        /// constructor builds its own view.
        /// </summary>
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

        private readonly DataLookup lookup = new DataLookup();

        /// <summary>
        /// Filled only by a successful standalone Add save; in every other case it stays as
        /// constructed.
        /// </summary>
        private readonly IdentityHolder result = new IdentityHolder();

        public RecordEditorWindow3(QueryView parentView)
        {
            InitializeComponent();
            if (parentView != null)
            {
                view = parentView;
                hasParentView = true;
            }
            else
            {
                // Without a parent view the window creates its own view and forces Add mode, so no
                // selected row is ever read.
                view = new QueryView(this, strings.Localize(StringTable.Get(-598101966)))
                {
                    PendingAction = EditMode.Add
                };
                hasParentView = false;
            }
            BuildForm(view);
        }

        private void BuildForm(QueryView source)
        {
            string name;
            string[] modeTitles = new string[3]
            {
                strings.Localize(StringTable.Get(-598084967)),
                strings.Localize(StringTable.Get(-598084972)),
                strings.Localize(StringTable.Get(-598084957))
            };
            // In Add mode the NameBox field starts empty; otherwise it is seeded from the selected
            // row.
            name = ((source.PendingAction == EditMode.Add) ? string.Empty : source.GetSelectedValue(StringTable.Get(-598101809)));
            // modeTitles has three entries indexed by the integer value of PendingAction, so that
            // value must be 0, 1 or 2.
            Title = source.GetTitle() + StringTable.Get(-598194988) + modeTitles[(int)source.PendingAction];
            form = new FormController
            {
                TableName = StringTable.Get(-598101795),
                Window = this,
                LoadCallback = new LoadHandler(OnFormLoaded),
                Mode = source.PendingAction,
                SaveCallback = new SaveHandler(SaveRecord),
                InfoPanel = lookupPicker,
                ConfirmButton = OkButton
            };

            // Pressing F1 in this field runs OpenLookup.
            form.Fields.Add(form.CreateField(StringTable.Get(-598101809), name, new ValidationHandler(ValidateName), NameLabel, NameBox, new List<ShortcutBinding2>
            {
                new ShortcutBinding2()
                {
                    key = Key.F1,
                    handler = OpenLookup
                }
            }));
            form.Fields.Add(form.CreateField(StringTable.Get(-598101802), (source.PendingAction == EditMode.Add) ? string.Empty : source.GetSelectedValue(StringTable.Get(-598101802)), form.DefaultValidation, CodeLabel, CodeBox));
            // Runs only after both fields are added, so the controller sees the full field list.
            form.Initialize();
        }

        private bool OpenLookup()
        {
            // The dialog is modal and is handed NameBox; the method returns true however the
            // dialog is closed.
            new LookupDialog(StringTable.Get(-598093114), new List<string>
            {
                StringTable.Get(-598101809)
            }, NameBox, DialogMode.Lookup)
            {
                Owner = this
            }.ShowDialog();
            return true;
        }

        private bool ValidateName()
        {
            // The field is valid exactly when ExecuteUpdate returns true; the current field text
            // and the form's table name are passed along.
            return lookup.ExecuteUpdate(form, StringTable.Get(-598101809), form.GetFieldText(StringTable.Get(-598101809)), 3, ValidationMode.Default, form.TableName, new List<QueryParameter>
            {
                new QueryParameter
                {
                    Name = StringTable.Get(-598101809),
                    Value = string.Empty
                }
            });
        }

        private bool SaveRecord()
        {
            string condition = StringTable.Get(-598101788);
            // The same condition is appended to the query text and reused for Update and Delete,
            // each time bound to NameBox.Text.
            MyQuery query = connection.AddQuery(StringTable.Get(-598101880) + condition, new List<QueryParameter>
            {
                new QueryParameter
                {
                    Name = StringTable.Get(-598101809),
                    Value = NameBox.Text
                }
            }, true);
            DbTransaction trans = connection.BeginTransaction();
            query.ClearFieldsInfo();
            // The name is written only on insert; in Edit and Delete it identifies the row, and
            // OnFormLoaded keeps it read-only.
            if (form.Mode == EditMode.Add)
            {
                query.FieldPut(StringTable.Get(-598101809), NameBox.Text);
            }

            query.FieldPut(StringTable.Get(-598101802), CodeBox.Text);
            int affected;

            if (form.Mode == EditMode.Add)
            {
                affected = query.Insert(form.TableName, trans);
            }
            else if (form.Mode == EditMode.Edit)
            {
                affected = query.Update(form.TableName, condition, new List<QueryParameter>
                {
                    new QueryParameter
                    {
                        Name = StringTable.Get(-598101809),
                        Value = NameBox.Text
                    }
                }, trans);
            }
            else
            {
                // Any mode other than Add and Edit ends up here.
                affected = query.Delete(form.TableName, condition, new List<QueryParameter>
                {
                    new QueryParameter
                    {
                        Name = StringTable.Get(-598101809),
                        Value = NameBox.Text
                    }
                }, trans);
            }

            // A negative count is treated as failure and the transaction is rolled back.
            if (affected >= 0)
            {
                view.NeedsRefresh = connection.Commit(trans);
                // If Commit returns false, affected is forced to -1 so the method returns false.
                if (!view.NeedsRefresh)
                {
                    affected = -1;
                }
                else if (!hasParentView && view.PendingAction == EditMode.Add)
                {
                    result.Id = NameBox.Text;
                    result.SetTag(CodeBox.Text);
                    // hasParentView is false on this branch, so NeedsRefresh ends false for the
                    // window's own view.
                    view.NeedsRefresh = hasParentView;
                }
                else
                {
                    view.RefreshGrid();
                }
            }
            else
            {
                connection.Rollback(trans);
            }

            // The query is freed on both the success and the failure path before the result is
            // returned.
            query.FreeQuery();
            return affected >= 0;
        }

        private bool OnFormLoaded()
        {
            if (form.Mode == EditMode.Edit || form.Mode == EditMode.Delete)
            {
                // The NameBox field's editor is disabled because SaveRecord uses its text to find
                // the row to update or delete.
                form.Fields[form.IndexOfField(StringTable.Get(-598101809))].Editor.IsEnabled = false;
                if (form.Mode == EditMode.Delete)
                {
                    foreach (InputField field in form.Fields)
                    {
                        field.Editor.IsEnabled = false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the values stored by a standalone Add save, or the untouched holder if no such
        /// save succeeded.
        /// </summary>
        public IdentityHolder GetRecordInfo()
        {
            return result;
        }
    }
}
