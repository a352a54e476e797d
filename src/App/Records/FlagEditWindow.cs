/*
 * Edits one record keyed by the Id text, through a FormController that ties the Id, Name and Code
 * boxes to validators and F1 lookups and calls LoadRecord and SaveRecord. The constructor either
 * uses the caller's QueryView, so the caller's grid is refreshed after saving, or builds its own
 * view in Add mode and returns the new key through GetResult. PendingAction sets the mode: Add
 * inserts, Edit updates, and any other mode deletes after a check query. SaveRecord does all
 * writes in one transaction, committing when the result is non-negative and rolling back
 * otherwise.
 */
using Shared;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Records
{
    /// <summary>
    /// FlagEditWindow.xaml
    /// </summary>
    public sealed partial class FlagEditWindow : BaseWindow
    {
        readonly MyConnect connect;
        readonly CommonHelpers Tools = new();
        readonly LocalizedStrings Lng;
        readonly QueryView Info;
        /// <summary>
        /// True when the caller supplied the QueryView; SaveRecord uses it to choose between
        /// refreshing the caller's grid and filling _Return_Bank.
        /// </summary>
        readonly bool IsDependent;
        readonly DataLookup _InsertTool = new();
        /// <summary>
        /// Filled only after a successful Add in a window opened without a view; no other path
        /// changes it.
        /// </summary>
        readonly IdentityHolder _Return_Bank = new();
        FormController? Cntr;

        public FlagEditWindow(QueryView info) //Ctor
        {
            InitializeComponent();
            // A null view means the window was opened on its own, so it builds its own QueryView
            // with a localized title and forces Add mode.
            if (info == null)
            {
                IsDependent = false;
                connect = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
                Lng = new((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
                Info = new QueryView((Window)this, Lng.Localize(StringTable.Get(-598098763)))
                {
                    PendingAction = EditMode.Add
                };
            }
            else
            {
                IsDependent = true;
                connect = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
                Lng = new((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
                Info = info;
            }
            _Startup(Info);
        }
        void _Startup(QueryView Info)
        {
            string a1;
            // The three localized mode names are indexed by the integer value of PendingAction, so
            // that value must be 0, 1 or 2 or building the Title throws.
            string[] aa1 = [Lng.Localize(StringTable.Get(-598084967)), Lng.Localize(StringTable.Get(-598084972)), Lng.Localize(StringTable.Get(-598084957))];
            // In Add mode the key starts empty; in every other mode it is read from the row
            // selected in the view.
            if (Info.PendingAction == EditMode.Add) { a1 = string.Empty; }
            else { a1 = Info.GetSelectedValue(StringTable.Get(-598187606)); }
            Title = Info.GetTitle() + StringTable.Get(-598194988) + aa1[(int)Info.PendingAction];
            Cntr = new FormController()
            {
                SourceName = StringTable.Get(-598187631),
                HostWindow = this,
                OnLoad = LoadRecord,
                Mode = Info.PendingAction,
                OnSave = SaveRecord,
                StatusControl = StatusPanel,
                ConfirmControl = ConfirmButton,
            };
            // The field names given here are the keys that GetFieldText and IndexOfField look up
            // later, so they must match the names used in the validators and LoadRecord.
            Cntr.Fields.Add(Cntr.CreateField(StringTable.Get(-598187606), a1, ValidateId, IdLabel, IdBox, new List<ShortcutBinding2>
                {
                    new ()
                    {
                        key = Key.F1,
                        handler = OpenIdLookup,
                    },
                }));
            Cntr.Fields.Add(Cntr.CreateField(StringTable.Get(-598187592), Info.PendingAction == EditMode.Add ? string.Empty : Info.GetSelectedValue(StringTable.Get(-598187592)),
                Cntr.AcceptAny, NameLabel, NameBox));
            Cntr.Fields.Add(Cntr.CreateField(StringTable.Get(-598116951), Info.PendingAction == EditMode.Add ? string.Empty : Info.GetSelectedValue(StringTable.Get(-598116951)),
                ValidateCode, CodeLabel, CodeBox, new List<ShortcutBinding2> {
                    new ()
                    {
                        key = Key.F1,
                        handler = OpenCodeLookup,
                    },}));
            Cntr.Initialize();
        }
        bool OpenIdLookup()
        {
            Window wnd = new LookupDialog(StringTable.Get(-598099122),
               new List<string> { StringTable.Get(-598187606) }, IdBox, DialogMode.Select)
            {
                Owner = this
            };
            wnd.ShowDialog();
            return true;
        }
        bool ValidateId()
        {
            List<QueryParameter> fieldsValue = [new QueryParameter { Name = StringTable.Get(-598187606), Value = string.Empty }];
            // The Id text is checked by ExecuteUpdate in ToDb mode against this form's SourceName;
            // the parameter list holds only the key name with an empty value.
            return _InsertTool.ExecuteUpdate(Cntr, StringTable.Get(-598187606), Cntr.GetFieldText(StringTable.Get(-598187606)), 4,
                ValidationMode.ToDb, Cntr.SourceName, fieldsValue);
        }
        bool ValidateCode()
        {
            List<QueryParameter> fieldsValue = [new QueryParameter { Name = StringTable.Get(-598084930), Value = string.Empty }];
            // Code is checked in FromDb mode against a separate source; the text returned through
            // rm is not used here.
            return _InsertTool.ExecuteLookupValue(Cntr, StringTable.Get(-598116951), Cntr.GetFieldText(StringTable.Get(-598116951)), 8,
                ValidationMode.FromDb, StringTable.Get(-598086793), fieldsValue, StringTable.Get(-598085300), out string? rm);
        }
        bool OpenCodeLookup()
        {
            // Shift+F1 opens a separate editor with no view, so it starts in Add mode, and copies
            // its returned Id into CodeBox only if the Id is non-empty. Plain F1 opens a selection
            // dialog that writes into CodeBox itself. Either way the handler returns true.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                Window wnd = new ItemEditWindow2(null)
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                wnd.ShowDialog();
                IdentityHolder r = ((ItemEditWindow2)wnd).GetRecordData();
                if (r.Id != null && r.Id != string.Empty)
                {
                    CodeBox.Text = r.Id;
                }
            }
            else
            {
                Window wnd = new LookupDialog(StringTable.Get(-598085286),
                 new List<string> { StringTable.Get(-598084930) }, CodeBox, DialogMode.Select)
                {
                    Owner = this
                };
                wnd.ShowDialog();
            }
            return true;
        }
        bool SaveRecord()
        {
            MyQuery q;
            DbTransaction Trn;
            int ret;
            string Table = StringTable.Get(-598099112);
            // F is the key for Update and Delete. In Add mode the Id is also written as an
            // ordinary field, so an Edit never changes the key.
            List<QueryParameter> F = [new QueryParameter { Name = StringTable.Get(-598187606), Value = IdBox.Text } ];
            q = connect.AddQuery(StringTable.Get(-598099092) + Table, F, true);
            Trn = connect.BeginTransaction();
            q.ClearFieldsInfo();
            if (Cntr.Mode == EditMode.Add)
            {
                q.FieldPut(StringTable.Get(-598187606), IdBox.Text);
            }
            q.FieldPut(StringTable.Get(-598187592), NameBox.Text);
            q.FieldPut(StringTable.Get(-598116951), CodeBox.Text);
            q.FieldPut(StringTable.Get(-598099188), Tools.CheckBoxToFlag(ActiveCheckBox));
            if (Cntr.Mode == EditMode.Add)
                ret = q.Insert(Cntr.SourceName, Trn);
            else if (Cntr.Mode == EditMode.Edit)
                ret = q.Update(Cntr.SourceName, Table, F, Trn);
            else
            {
                // Any mode other than Add or Edit deletes. A check query runs in the same
                // transaction with the Id, and a true Status blocks the delete by setting ret to
                // -1, which leads to rollback.
                List<QueryParameter> kq = [new QueryParameter { Name = StringTable.Get(-598179859), Value = IdBox.Text } ];
                var ql = connect.AddQuery(Trn, StringTable.Get(-598099174), kq, true);
                if (ql.Status == false)
                {
                    ret = q.Delete(Cntr.SourceName, Table, F, Trn);
                }
                else
                    ret = -1;
                ql.FreeQuery();
            }
            // NeedsRefresh takes the commit result. A standalone Add then stores the Id and name
            // in _Return_Bank and clears NeedsRefresh, because IsDependent is false there; every
            // other successful save refreshes the caller's grid.
            if (ret >= 0)
            {
                Info.NeedsRefresh = connect.Commit(Trn);
                if (IsDependent == false && Info.PendingAction == EditMode.Add)
                {
                    _Return_Bank.Id = this.IdBox.Text;
                    _Return_Bank.SetTag(this.NameBox.Text);
                    Info.NeedsRefresh = IsDependent;
                }
                else
                {
                    Info.RefreshGrid();
                }
            }
            else
            {
                connect.Rollback(Trn);
            }
            q.FreeQuery();
            return ret >= 0;
        }
        bool LoadRecord()
        {
            // Edit and Lock disable the Id editor because the Id is the Update and Delete key, and
            // they tick the check box when the stored value equals a fixed constant. Lock also
            // disables the check box and every registered field editor, while Add leaves all
            // controls enabled.
            if (Cntr.Mode == EditMode.Edit | Cntr.Mode == EditMode.Lock)
            {
                Cntr.Fields[Cntr.IndexOfField(StringTable.Get(-598187606))].Editor.IsEnabled = false;
                ActiveCheckBox.IsChecked = Info.GetSelectedValue(StringTable.Get(-598099188)) == StringTable.Get(-598180542);

                if (Cntr.Mode == EditMode.Lock)
                {
                    ActiveCheckBox.IsEnabled = false;
                    foreach (InputField item in Cntr.Fields)
                    {
                        item.Editor.IsEnabled = false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Holds the Id and name only when this window was created without a view and its Add was
        /// committed.
        /// </summary>
        public IdentityHolder GetResult() => _Return_Bank;
    }
}
