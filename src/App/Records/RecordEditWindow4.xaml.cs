/*
 * Edits a single pub.rtlrm record keyed by grugp, with one text field brud. It works either on a
 * row selected in a caller's QueryView or, when given null, as a standalone insert. The
 * constructor picks the view, SetupForm builds the FormController with ValidateId, SaveRecord and
 * OnFormLoad as callbacks, and SaveRecord writes inside a transaction. After a standalone insert,
 * the saved id and name are kept in an IdentityHolder that the caller reads through GetRecordInfo.
 * The window does not show itself.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Shared;

namespace App.Records
{
    public sealed partial class RecordEditWindow4 : BaseWindow
    {
        private readonly QueryView context;


        private FormController form;

        /// <summary>
        /// True when opened on a caller's view and false for the standalone insert, which changes
        /// how SaveRecord finishes.
        /// </summary>
        private readonly bool isExisting;

        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue("sql");

        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));

        private readonly DataLookup lookup = new DataLookup();

        /// <summary>
        /// Filled only after a successful standalone insert; otherwise GetRecordInfo returns it as
        /// it was created.
        /// </summary>
        private readonly IdentityHolder identity = new IdentityHolder();

        public RecordEditWindow4(QueryView view)
        {
            InitializeComponent();
            if (view != null)
            {
                context = view;
                isExisting = true;
            }
            else
            {
                // Without a view, a QueryView owned by this window supplies the title and the
                // Insert mode, so SetupForm runs the same way in both cases.
                context = new QueryView(this, strings.Localize("nkvv"))
                {
                    PendingAction = EditMode.Insert
                };
                isExisting = false;
            }

            SetupForm(context);
        }

        private void SetupForm(QueryView view)
        {
            string text;
            // Indexed by the numeric value of PendingAction; a value outside 0 to 2 throws at the
            // title line.
            var array = new[]
            {
                strings.Localize("esss"),
                strings.Localize("espk"),
                strings.Localize("sbbn")
            };
            if (view.PendingAction == EditMode.Insert)
            {
                text = string.Empty;
            }
            else
            {
                text = view.GetSelectedValue("grugp");
            }

            Title = view.GetTitle() + "." + array[(int)view.PendingAction];
            form = new FormController
            {
                TableName = "pub.rtlrm",
                HostWindow = this,
                OnLoad = OnFormLoad,
                Mode = view.PendingAction,
                OnSave = SaveRecord,
                StatusControl = statusPanel,
                SaveButton = saveButton
            };
            form.Fields.Add(form.CreateField("grugp", text, ValidateId, idLabel, idTextBox, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = Key.F1,
                    handler = ShowLookup
                }
            }, null));
            form.Fields.Add(form.CreateField("brud", view.PendingAction == EditMode.Insert ? string.Empty : view.GetSelectedValue("brud"), form.ValidateText, nameLabel, nameTextBox, null, null));
            form.Initialize();
        }

        private bool ShowLookup()
        {
            // F1 in the id box opens a modal lookup dialog in select mode bound to idTextBox. The
            // handler returns true whether or not a value was picked.
            var dialog = new LookupDialog("pjwg", new List<string>
            {
                "grugp"
            }, idTextBox, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Checks the typed grugp against the form's own table with MustNotExist, requiring the id
        /// to be new.
        /// </summary>
        private bool ValidateId()
        {
            var parameters = new List<QueryParameter>
            {
                new QueryParameter
                {
                    Name = "grugp",
                    Value = string.Empty
                }
            };
            return lookup.ExecuteUpdate(form, "grugp", form.GetFieldValue("grugp"), 1, ValidationMode.MustNotExist, form.TableName, parameters);
        }

        private bool SaveRecord()
        {
            string filter = "where grugp = :grugp";
            var parameters = new List<QueryParameter>
            {
                new QueryParameter
                {
                    Name = "grugp",
                    Value = idTextBox.Text
                }
            };
            // The same filter and parameter list serve as the update and delete condition below.
            var query = connection.AddQuery("@pub.rtlrm " + filter, parameters, true);
            var transaction = connection.BeginTransaction();
            query.ClearFieldsInfo();
            // The key is written only on insert, while brud is written in every mode.
            if (form.Mode == EditMode.Insert)
            {
                query.FieldPut("grugp", idTextBox.Text);
            }

            query.FieldPut("brud", nameTextBox.Text);
            int result;
            switch (form.Mode)
            {
                case EditMode.Insert:
                    result = query.Insert(form.TableName, transaction);
                    break;
                case EditMode.Edit:
                    result = query.Update(form.TableName, filter, parameters, transaction);
                    break;
                // Delete and any other mode take the delete branch.
                default:
                    result = query.Delete(form.TableName, filter, parameters, transaction);
                    break;
            }

            if (result >= 0)
            {
                context.NeedsRefresh = connection.Commit(transaction);
                // A failed commit makes the result negative, so the method reports failure even
                // though the command itself ran.
                if (!context.NeedsRefresh)
                {
                    result = -1;
                }
                else if (!isExisting && context.PendingAction == EditMode.Insert)
                {
                    identity.Id = idTextBox.Text;
                    identity.SetTag(nameTextBox.Text);
                    context.NeedsRefresh = isExisting;
                }
                else
                {
                    context.RefreshGrid();
                }
            }
            else
            {
                connection.Rollback(transaction);
            }

            query.FreeQuery();
            return result >= 0;
        }

        private bool OnFormLoad()
        {
            // Edit locks only the key, which keeps the filter in SaveRecord aimed at the loaded
            // row. Delete locks every field, so the record is shown read-only before it is
            // removed.
            if (form.Mode == EditMode.Edit || form.Mode == EditMode.Delete)
            {
                form.Fields[form.FieldIndex("grugp")].Editor.IsEnabled = false;
                if (form.Mode == EditMode.Delete)
                {
                    foreach (var field in form.Fields)
                    {
                        field.Editor.IsEnabled = false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the same holder on every call; its values are set only by a standalone insert.
        /// </summary>
        public IdentityHolder GetRecordInfo()
        {
            return identity;
        }
    }
}
