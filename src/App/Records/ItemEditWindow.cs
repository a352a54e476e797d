/*
 * Edits one record keyed by the pair of Id and Name, through a FormController with four text
 * fields plus a category combo box filled in LoadRecord. The Id can be picked with F1 or with two
 * buttons, and validating it also shows the lookup's descriptive text in DetailBox. Name
 * validation repeats the Id check, then rejects the pair when an existence query reports a match.
 * As in the other editor, a null QueryView gives a standalone Add window whose result GetResult
 * returns, while a supplied view is refreshed after a successful save. Add inserts, Edit updates
 * and any other mode deletes, all inside one transaction.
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
    /// ItemEditWindow.xaml
    /// </summary>
    public sealed partial class ItemEditWindow : BaseWindow
    {
        readonly MyConnect connect;
        readonly CommonHelpers Tools = new();
        readonly LocalizedStrings Lng;
        readonly QueryView Info;
        /// <summary>
        /// True when the caller supplied the QueryView; SaveRecord uses it to choose between
        /// refreshing the caller's grid and filling _Return_Employee.
        /// </summary>
        readonly bool IsDependent;
        readonly DataLookup _InsertTool = new();
        readonly IdentityHolder _Return_Employee = new();
        /// <summary>
        /// Category choices bound to CategoryBox; each pairs a stored Item value with a localized
        /// Desc.
        /// </summary>
        readonly List<LookupItem> Ebt = [];
        FormController? Cntr;

        public ItemEditWindow(QueryView info) //Ctor
        {
            InitializeComponent();
            // With no view the window builds its own QueryView and forces Add mode.
            if (info == null)
            {
                IsDependent = false;
                connect = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
                Lng = new((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
                Info = new QueryView((Window)this, Lng.Localize(StringTable.Get(-598110371)))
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
            string a1, a2;
            // PendingAction's integer value indexes these three names, so it must be 0, 1 or 2.
            string[] aa1 = [Lng.Localize(StringTable.Get(-598084967)), Lng.Localize(StringTable.Get(-598084972)), Lng.Localize(StringTable.Get(-598084957))];
            // Both parts of the composite key start empty in Add and are read from the selected
            // row otherwise.
            if (Info.PendingAction == EditMode.Add) { a1 = string.Empty; a2 = string.Empty; }
            else { a1 = Info.GetSelectedValue(StringTable.Get(-598110378)); a2 = Info.GetSelectedValue(StringTable.Get(-598110364)); }
            Title = Info.GetTitle() + StringTable.Get(-598194988) + aa1[(int)Info.PendingAction];
            Cntr = new FormController()
            {
                SourceName = StringTable.Get(-598110350),
                HostWindow = this,
                OnLoad = LoadRecord,
                Mode = Info.PendingAction,
                OnSave = SaveRecord,
                StatusControl = StatusPanel,
                ConfirmControl = ConfirmButton,
            };
            Cntr.Fields.Add(Cntr.CreateField(StringTable.Get(-598110378), a1, ValidateId, IdLabel, IdBox, new List<ShortcutBinding2>
                {
                    new()
                    {
                        key = Key.F1,
                        handler = OpenLookup,
                    },
                }));
            // ValidateName also runs ValidateId, so editing the name re-checks the Id and
            // refreshes DetailBox.
            Cntr.Fields.Add(Cntr.CreateField(StringTable.Get(-598110364), a2, ValidateName, NameLabel, NameBox));
            Cntr.Fields.Add(Cntr.CreateField(StringTable.Get(-598110449), Info.PendingAction == EditMode.Add ? string.Empty : Info.GetSelectedValue(StringTable.Get(-598110449)),
                Cntr.AcceptAny, CodeLabel, CodeBox));
            Cntr.Fields.Add(Cntr.CreateField(StringTable.Get(-598135356), Info.PendingAction == EditMode.Add ? string.Empty : Info.GetSelectedValue(StringTable.Get(-598135356)),
                Cntr.AcceptAny, AmountLabel, AmountBox));
            Cntr.Initialize();
        }
        bool OpenLookup()
        {
            // Shift+F1 opens a separate editor without a view and, if it returns a non-empty Id,
            // copies the Id into IdBox and the returned tag into DetailBox. Plain F1 opens a
            // selection dialog bound to IdBox.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                Window wnd = new RecordEditorWindow3(null)
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                wnd.ShowDialog();
                IdentityHolder r = ((RecordEditorWindow3)wnd).GetRecordInfo();
                if (r.Id != null && r.Id != string.Empty)
                {
                    IdBox.Text = r.Id;
                    DetailBox.Text = r.GetTag();
                }
            }
            else
            {
                Window wnd = new LookupDialog(StringTable.Get(-598110435),
                   new List<string> { StringTable.Get(-598101809) }, IdBox, DialogMode.Select);
                wnd.Owner = this;
                wnd.ShowDialog();
            }
            return true;
        }
        /// <summary>
        /// Button version of the plain F1 branch of OpenLookup; LoadRecord disables it in Edit and
        /// Lock.
        /// </summary>
        void LookupButton_Click(object _, RoutedEventArgs __)
        {
            Window wnd = new LookupDialog(StringTable.Get(-598110435),
               new List<string> { StringTable.Get(-598101809) }, IdBox, DialogMode.Select);
            wnd.Owner = this;
            wnd.ShowDialog();
        }
        /// <summary>
        /// Button version of the Shift+F1 branch of OpenLookup, also disabled in Edit and Lock.
        /// </summary>
        void PickButton_Click(object _, RoutedEventArgs __)
        {
            Window wnd = new RecordEditorWindow3(null)
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            wnd.ShowDialog();
            IdentityHolder r = ((RecordEditorWindow3)wnd).GetRecordInfo();
            if (r.Id != null && r.Id != string.Empty)
            {
                IdBox.Text = r.Id;
                DetailBox.Text = r.GetTag();
            }
        }
        bool ValidateId()
        {
            List<QueryParameter> fieldsValue = [new QueryParameter { Name = StringTable.Get(-598101809), Value = string.Empty }];
            // The lookup's descriptive text comes back through rm and is put in DetailBox whether
            // or not validation passes.
            bool r = _InsertTool.ExecuteLookupValue(Cntr, StringTable.Get(-598110378), Cntr.GetFieldText(StringTable.Get(-598110378)), 3,
                ValidationMode.ToDb, StringTable.Get(-598101795), fieldsValue, StringTable.Get(-598101802), out string? rm);
            DetailBox.Text = rm;
            return r;
        }
        bool ValidateName()
        {
            // The pair query runs only when the Id is valid. A true Status rejects the name and
            // shows a localized message in the status panel, and the query is freed either way.
            bool r = ValidateId();
            if (r)
            {
                string SelectCodeCheckQuery = StringTable.Get(-598110441);
                List<QueryParameter> k = [new QueryParameter { Name = StringTable.Get(-598110378), Value = IdBox.Text },
                    new QueryParameter { Name = StringTable.Get(-598110364), Value = NameBox.Text } ];
                var qry = connect.AddQuery(SelectCodeCheckQuery, k, true);
                r = !qry.Status;
                if (!r)
                    StatusPanel.statusLabel.Text = Lng.Localize(StringTable.Get(-598110252));
                qry.FreeQuery();
            }
            return r;
        }
        bool SaveRecord()
        {
            MyQuery q;
            DbTransaction Trn;
            int ret;
            string Table = StringTable.Get(-598110215);
            // F is the composite key for Update and Delete. Both key parts are written as fields
            // only in Add, so an Edit cannot change them.
            List<QueryParameter> F = [new QueryParameter { Name = StringTable.Get(-598110378), Value = IdBox.Text },
               new QueryParameter { Name = StringTable.Get(-598110364), Value = NameBox.Text } ];
            q = connect.AddQuery(StringTable.Get(-598110305) + Table, F, true);
            Trn = connect.BeginTransaction();
            q.ClearFieldsInfo();
            if (Cntr.Mode == EditMode.Add)
            {
                q.FieldPut(StringTable.Get(-598110378), IdBox.Text);
                q.FieldPut(StringTable.Get(-598110364), NameBox.Text);
            }
            q.FieldPut(StringTable.Get(-598110449), CodeBox.Text);
            q.FieldPut(StringTable.Get(-598135356), AmountBox.Text);
            // The category is saved as CategoryBox's SelectedValue cast to string; in Add mode
            // LoadRecord preselects index 1.
            q.FieldPut(StringTable.Get(-598110273), (string)CategoryBox.SelectedValue);
            // Unlike the flag editor, the delete branch here runs no check query first.
            if(Cntr.Mode == EditMode.Add)
                ret = q.Insert(Cntr.SourceName, Trn);
            else if(Cntr.Mode == EditMode.Edit)
                ret = q.Update(Cntr.SourceName, Table, F, Trn);
            else
                ret = q.Delete(Cntr.SourceName, Table, F, Trn);
            if (ret >= 0)
            {
                Info.NeedsRefresh = connect.Commit(Trn);
                // A standalone Add returns its key pair through _Return_Employee and clears
                // NeedsRefresh; every other successful save refreshes the caller's grid.
                if (IsDependent == false && Info.PendingAction == EditMode.Add)
                {
                    _Return_Employee.Id = this.IdBox.Text;
                    _Return_Employee.SetTag(this.NameBox.Text);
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
            // Returns true only for a successful Edit or delete; an Add reports false even when
            // its insert is committed.
            return Cntr.Mode != EditMode.Add && ret >= 0;
        }
        bool LoadRecord()
        {
            // Each call appends these four entries to Ebt before binding it.
            Ebt.Add(new() { Item = StringTable.Get(-598201720), Desc = Lng.Localize(StringTable.Get(-598110643)) });
            Ebt.Add(new() { Item = StringTable.Get(-598187740), Desc = Lng.Localize(StringTable.Get(-598110628)) });
            Ebt.Add(new() { Item = StringTable.Get(-598181677), Desc = Lng.Localize(StringTable.Get(-598110609)) });
            Ebt.Add(new() { Item = StringTable.Get(-598200993), Desc = Lng.Localize(StringTable.Get(-598110594)) });
            CategoryBox.ItemsSource = Ebt;
            // Edit and Lock show the parent view's detail text and select the category whose Item
            // matches the stored value. They also disable both pickers and both key editors,
            // because Id and Name form the key, and Lock further disables the combo box and every
            // field editor.
            if(Cntr.Mode == EditMode.Edit | Cntr.Mode == EditMode.Lock)
            {
                DetailBox.Text = Info.ParentView.GetSelectedValue(StringTable.Get(-598101802));
                CategoryBox.SelectedIndex = Tools.FindItemIndex(Info.GetSelectedValue(StringTable.Get(-598110273)), Ebt, MatchMode.GetIndexByItem);
                PickButton.IsEnabled = false;
                LookupButton.IsEnabled = false;
                Cntr.Fields[Cntr.IndexOfField(StringTable.Get(-598110378))].Editor.IsEnabled = false;
                Cntr.Fields[Cntr.IndexOfField(StringTable.Get(-598110364))].Editor.IsEnabled = false;
                if (Cntr.Mode == EditMode.Lock)
                {
                    CategoryBox.IsEnabled = false;
                    foreach (InputField item in Cntr.Fields)
                    {
                        item.Editor.IsEnabled = false;
                    }
                }
            }
            else
            {
                // Add preselects the second category.
                CategoryBox.SelectedIndex = 1;
            }
            return true;
        }
        /// <summary>
        /// Holds the Id and name only after a committed Add in a window created without a view.
        /// </summary>
        public IdentityHolder GetResult() => _Return_Employee;
    }
}
