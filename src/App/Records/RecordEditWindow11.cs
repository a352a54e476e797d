/*
 * A WPF window that inserts, edits or deletes one record of three fields and is tied to a
 * QueryView. The constructor uses the caller's view, or builds its own in insert mode when none is
 * given. SetupForm then builds a FormController with one validator per field and passes it
 * PrepareForm and SaveRecord as callbacks. ValidateIdentity checks the first field through a
 * lookup, and ValidateSecond also checks that the pair is not already stored. SaveRecord writes
 * inside a transaction, then either refreshes the caller's grid or keeps the new key for
 * GetResult.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Records
{
    /// <summary>
    /// Interaction logic for RecordEditWindow11.xaml
    /// </summary>
    public sealed partial class RecordEditWindow11 : BaseWindow
    {
        private readonly CommonHelpers helpers = new CommonHelpers();
        /// <summary>
        /// One shared connection, fetched once per window, serves both the duplicate check in
        /// ValidateSecond and the transaction in SaveRecord.
        /// </summary>
        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
        private FormController form;
        private readonly QueryView view;
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));
        /// <summary>
        /// True when the caller supplied a view and false when the window made its own. SaveRecord
        /// reads it to decide whether a committed insert is kept in result or shown by refreshing
        /// the grid.
        /// </summary>
        private readonly bool hasParent=true;
        private readonly DataLookup lookup = new DataLookup();
        /// <summary>
        /// Filled only by a committed insert from a window that made its own view; in every other
        /// case it keeps its initial state.
        /// </summary>
        private readonly IdentityHolder result = new IdentityHolder();
        public RecordEditWindow11(QueryView arg)
        {
            InitializeComponent();
            if (arg != null)
            {
                this.view=arg;
                this.hasParent = true;
            }
            else
            {
                // The view built here is bound to this window and starts in insert mode, so
                // SetupForm always receives a non-null view.
                this.view = new QueryView(this, this.strings.Localize(StringTable.akd(-598110146)))
                {
                    PendingAction = EditMode.please_insert
                };
                this.hasParent = false;
            }
            this.SetupForm(this.view);
        }

        private void SetupForm(QueryView arg)
        {
            string identity;
            string second;

            var modeTitles = new[]
            {
                this.strings.Localize(StringTable.akd(-598084967)),
                this.strings.Localize(StringTable.akd(-598084972)),
                this.strings.Localize(StringTable.akd(-598084957))
            };
            // The title suffix is picked by casting PendingAction to an int index into the
            // three-entry array, so any mode outside 0 to 2 would throw IndexOutOfRangeException.
            this.Title = arg.GetTitle() + StringTable.akd(-598194988) + modeTitles[(int)arg.PendingAction];
            // An insert starts with blank key fields, while edit and delete prefill them from the
            // row selected in the view.
            if (arg.PendingAction == EditMode.please_insert)
            {
                identity = string.Empty;
                second = string.Empty;
            }
            else
            {
                identity = arg.GetSelectedValue(StringTable.akd(-598109783));
                second = arg.GetSelectedValue(StringTable.akd(-598110005));
            }
            // The form controller receives the mode, status bar and action button, along with
            // PrepareForm and SaveRecord as delegates it calls back.
            this.form = new FormController
            {
                btn = StringTable.akd(-598109991),
                btw = this,
                bua = PrepareForm,
                buf = arg.PendingAction,
                btz = SaveRecord,
                bub = this.StatusBar,
                buc = this.ActionButton
            };
            // Field List
            this.form.bud.Add(this.form.CreateField(StringTable.akd(-598109783), identity, this.ValidateIdentity, this.IdentityLabel, this.IdentityBox,
                new System.Collections.Generic.List<ShortcutBinding2>
                {
                    new ShortcutBinding2
                    {
                        // Pressing F1 in the identity box runs OnIdentityKey, which returns true
                        // in every case.
                        key = Key.F1,
                        handler = new KeyHandler(this.OnIdentityKey)
                    }
                },null));
            // The second field's validator runs the identity check again before it looks for an
            // existing pair.
            this.form.bud.Add(this.form.CreateField(StringTable.akd(-598110005), second, this.ValidateSecond, this.SecondLabel, this.SecondBox));
            // The third field only needs the form's generic required check, and it is blank on
            // insert.
            this.form.bud.Add(this.form.CreateField(StringTable.akd(-598109998), arg.PendingAction == EditMode.please_insert ? string.Empty : arg.GetSelectedValue(StringTable.akd(-598109998)), this.form.ValidateRequired, this.ThirdLabel, this.ThirdBox));
            // Initialize runs after all three fields are added to bud.
            this.form.Initialize();
        }
        private bool OnIdentityKey()
        {
            // Shift+F1 opens the code picker, as PickButton does, and plain F1 opens the lookup
            // dialog, as BrowseButton does.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                var pd = new CodeWindow(null)
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                pd.ShowDialog();
                var psy = pd.GetModel();
                // A null or empty Id leaves both IdentityBox and MessageBox as they were.
                if (psy.Id != null && psy.Id != string.Empty)
                {
                    this.IdentityBox.Text = psy.Id;
                    this.MessageBox.Text = psy.GetTag();
                }
            }
            else
            {
                // The dialog is handed IdentityBox itself, and nothing is read back here once
                // ShowDialog returns.
                var com = new LookupDialog(StringTable.akd(-598109717), new System.Collections.Generic.List<string> {StringTable.akd(-598109902)}, this.IdentityBox, DialogMode.autocomplete_search)
                {
                    Owner = this
                };
                com.ShowDialog();
            }
            return true;
        }
        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            var com = new LookupDialog(StringTable.akd(-598109717), new System.Collections.Generic.List<string> {StringTable.akd(-598109902)}, this.IdentityBox, DialogMode.autocomplete_search)
            {
                Owner = this
            };
            com.ShowDialog();
        }
        private void PickButton_Click(object sender, RoutedEventArgs e)
        {
            var pd = new CodeWindow(null)
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            pd.ShowDialog();
            var psy = pd.GetModel();
            if (psy.Id != null && psy.Id != string.Empty)
            {
                this.IdentityBox.Text = psy.Id;
                this.MessageBox.Text = psy.GetTag();
            }
        }
        private bool ValidateIdentity()
        {
            var nameParameter = new QueryParameter();
            nameParameter.Name = StringTable.akd(-598109902);
            nameParameter.Value = string.Empty;
            var field = new System.Collections.Generic.List<QueryParameter>
            {
                nameParameter
            };
            // ExecuteLookupValue returns the pass or fail result and gives back name2 through an
            // out parameter. MessageBox shows name2 whether or not the check passed.
            var check = this.lookup.ExecuteLookupValue(this.form, StringTable.akd(-598109783), this.form.GetText(StringTable.akd(-598109783)), 10, ValidationMode.Digits,StringTable.akd(-598109760), field, StringTable.akd(-598109731), out string name2);
            this.MessageBox.Text = name2;
            return check;
        }
        private bool ValidateSecond()
        {
            // The duplicate query runs only after the identity check passes, so a failed identity
            // skips it and returns false.
            var chk = this.ValidateIdentity();
            if (chk)
            {
                var tblname = StringTable.akd(-598109984);
                var identityParameter = new QueryParameter();
                identityParameter.Name = StringTable.akd(-598109783);
                identityParameter.Value = this.IdentityBox.Text;
                var secondParameter = new QueryParameter();
                secondParameter.Name = StringTable.akd(-598110005);
                secondParameter.Value = this.SecondBox.Text;
                var field=new System.Collections.Generic.List<QueryParameter>
                {
                    identityParameter,
                    secondParameter
                };
                var SQLKAR = this.connection.AddQuery(tblname, field, true);
                // A Status of true means a row with this identity and second value already exists,
                // so the field fails validation and the status label shows a message.
                chk = !SQLKAR.Status;
                if (!chk)
                {
                    this.StatusBar.statusLabel.Text = this.strings.Localize(StringTable.akd(-598110252));
                }
                // The query is freed whether the pair was found or not.
                SQLKAR.FreeQuery();
            }
            return chk;
        }
        private bool SaveRecord()
        {
            var tblname = StringTable.akd(-598110047);
            var identityParameter = new QueryParameter();
            identityParameter.Name = StringTable.akd(-598109783);
            identityParameter.Value = this.IdentityBox.Text;
            var secondParameter = new QueryParameter();
            secondParameter.Name = StringTable.akd(-598110005);
            secondParameter.Value = this.SecondBox.Text;
            var field=new System.Collections.Generic.List<QueryParameter>
            {
                identityParameter,
                secondParameter
            };
            // Q is keyed by the identity and second values, and those same parameters pick the
            // target row for Update and Delete. T is the transaction used by every write below.
            var Q = this.connection.AddQuery(StringTable.akd(-598053049) + tblname, field, true);
            var T = this.connection.BeginTransaction();
            // 1
            Q.ClearFieldsInfo();
            // Key fields are written only on insert, and in edit mode the third field is the only
            // value changed.
            if (this.form.buf == EditMode.please_insert)
            {
                Q.FieldPut(StringTable.akd(-598109783),this.IdentityBox.Text);
                Q.FieldPut(StringTable.akd(-598110005),this.SecondBox.Text);
            }
            Q.FieldPut(StringTable.akd(-598109998),this.ThirdBox.Text);
            
            // 2
            int permit;
            // Any mode other than insert or edit falls through to Delete.
            if (this.form.buf == EditMode.please_insert)
            {
                permit = Q.Insert(this.form.btn, T);
            }
            else if (this.form.buf == EditMode.please_edit)
            {
                permit = Q.Update(this.form.btn, tblname, field, T);
            }
            else
            {
                permit = Q.Delete(this.form.btn, tblname, field, T);
            }
            // 3
            if (permit >= 0)
            {
                // The commit result goes into NeedsRefresh, and a failed commit sets permit to -1
                // so the method returns false.
                this.view.NeedsRefresh = this.connection.Commit(T);
                if (!this.view.NeedsRefresh)
                {
                    permit = -1;
                }
                else if (!this.hasParent && this.view.PendingAction == EditMode.please_insert)
                {
                    // In a window that made its own view, a committed insert stores the new
                    // identity in result with the second value as its tag. NeedsRefresh is then
                    // reset to hasParent, which is false in this branch.
                    this.result.Id = this.IdentityBox.Text;
                    this.result.SetTag(this.SecondBox.Text);
                    this.view.NeedsRefresh = this.hasParent;
                }
                else
                {
                    this.view.RefreshGrid();
                }
            }
            else
            {
                // A negative result from Insert, Update or Delete rolls the transaction back
                // without committing.
                this.connection.Rollback(T);
            }
            // FreeQuery runs on every path, both after a commit and after a rollback.
            Q.FreeQuery();
            return permit >= 0;
        }
        private bool PrepareForm()
        {
            // In insert mode every control stays enabled. Edit mode locks the key fields and both
            // pickers, and delete mode also locks every field editor.
            if (this.form.buf != EditMode.please_edit && this.form.buf != EditMode.please_delete)
            {
                return true;
            }
            // The message text is read from the selected row of the view's ParentView, not from
            // the view itself.
            this.MessageBox.Text = this.view.ParentView.GetSelectedValue(StringTable.akd(-598109731));
            this.PickButton.IsEnabled = false;
            this.BrowseButton.IsEnabled = false;
            this.form.bud[this.form.IndexOf(StringTable.akd(-598109783))].Editor.IsEnabled = false;
            this.form.bud[this.form.IndexOf(StringTable.akd(-598110005))].Editor.IsEnabled = false;
            if (this.form.buf != EditMode.please_delete)
            {
                return true;
            }

            foreach (var field in this.form.bud)
            {
                field.Editor.IsEnabled = false;
            }

            return true;
        }

        /// <summary>
        /// Returns the same IdentityHolder each time, and its Id is set only after a committed
        /// insert from a window that made its own view.
        /// </summary>
        public IdentityHolder GetResult() => this.result;
    }
}
