/*
 * Shows an editor window built on a tree of QueryView grids that share one database connection.
 * mainView is the root; six child grids attach to it, and cancelView hangs under noteView.
 * Positions 0 to 3 of the rights string decide which shortcut keys and buttons each grid gets. The
 * static handlers take a QueryView and branch on its PendingAction: Restore reruns the action at
 * ScanIndex, other modes open a dialog or, for delete, run two statements in one transaction. Tab
 * changes either create more grids on first visit or reload detail boxes from mainView's selected
 * row, and RenderTemplate fills the RTF preview by replacing @::field::@ markers.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Packaging;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace App.Records
{
    public sealed partial class RecordEditorWindow7 : BaseWindow
    {
        /// <summary>
        /// Used by the tab-3 branch of MainTabs_SelectionChanged to format date fields for display.
        /// </summary>
        private readonly CommonHelpers helpers = new CommonHelpers();
        /// <summary>
        /// Read from the shared store under "sql" when the window is constructed and handed to
        /// every QueryView below; the cast throws InvalidCastException if the stored value is some
        /// other type.
        /// </summary>
        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue("sql");
        private readonly string formCode = null;
        /// <summary>
        /// Read by character position 0 to 3 in InitializeViews and the tab handler, so it must
        /// hold at least four characters or indexing throws IndexOutOfRangeException.
        /// </summary>
        private readonly string rights = "";
        private readonly string title = "";
        private readonly int formId = 0;
        /// <summary>
        /// Serves the tab-3 and tab-4 detail queries, the code-to-text lookups and the TEMP folder
        /// lookup.
        /// </summary>
        private readonly ReportBuilder reports = new ReportBuilder();
        /// <summary>
        /// Supplies ScratchText1 and ScratchText2 for mainView and secondView; ScratchText1 is the
        /// template that RenderTemplate expands.
        /// </summary>
        private readonly DataLookup lookup = new DataLookup();

        /// <summary>
        /// Root of the grid tree. Its selected fldESAE value feeds tabs 3 and 4 and the Refresh,
        /// Export and Add handlers.
        /// </summary>
        private QueryView mainView = null;
        private QueryView lineView = null;
        private QueryView printView = null;
        private QueryView saveView = null;
        private QueryView dateView = null;
        private QueryView noteView = null;
        private QueryView cancelView = null;
        private QueryView clearView = null;
        /// <summary>
        /// Stays null until its tab is first shown; the null checks in MainTabs_SelectionChanged
        /// make sure each of these grids is created only once.
        /// </summary>
        private QueryView secondView = null;
        private QueryView thirdView = null;
        private QueryView fourthView = null;

        /// <summary>
        /// Makes the application's main window the owner and calls Show itself, so callers only
        /// construct the window and never call Show.
        /// </summary>
        public RecordEditorWindow7(string code, string accessRights, string caption, string extra, int number)
        {
            InitializeComponent();

            this.Owner = Application.Current.MainWindow;

            formCode = code;
            rights = accessRights;
            title = caption;
            formId = number;
            // Runs after InitializeComponent because it refers to named XAML elements such as
            // MainSection and InsertButton, which are only assigned there.
            this.InitializeViews();

            this.Show();
        }

        /// <summary>
        /// Same as the other constructor except that the caller supplies the owner, and Owner is
        /// set before InitializeComponent.
        /// </summary>
        public RecordEditorWindow7(Window owner, string code, string accessRights, string caption, string extra, int number)
        {
            Owner = owner;
            InitializeComponent();

            formCode = code;
            rights = accessRights;
            title = caption;
            formId = number;
            this.InitializeViews();

            this.Show();
        }

        /// <summary>
        /// Builds each grid's shortcut list from the rights positions (0 insert, 1 edit, 2 delete,
        /// 3 restore), creates the grids, and then links them into the parent/child tree.
        /// </summary>
        private void InitializeViews()
        {
            // Only the main list ties each key to a toolbar button. Search (F3) and close (Escape)
            // are added whatever the rights string holds.
            List<ShortcutBinding> elements = new List<ShortcutBinding>();
            if (rights[0] == 'I') { elements.Add(new ShortcutBinding { Label = "Нова подія", TriggerButton = InsertButton, TriggerKey = Key.Insert }); }
            if (rights[1] == 'I') { elements.Add(new ShortcutBinding { Label = "Змінити подію", TriggerButton = ReturnButton, TriggerKey = Key.Return }); }
            if (rights[2] == 'I') { elements.Add(new ShortcutBinding { Label = "Видалити подію", TriggerButton = DeleteButton, TriggerKey = Key.Delete }); }
            if (rights[3] == 'I') { elements.Add(new ShortcutBinding { Label = "Відновити подію", TriggerButton = F9Button, TriggerKey = Key.F9 }); }
            elements.Add(new ShortcutBinding { Label = "Пошук події", TriggerButton = F3Button, TriggerKey = Key.F3 });
            elements.Add(new ShortcutBinding { Label = "Закрити", TriggerButton = EscapeButton, TriggerKey = Key.Escape });

            // The main query takes no parameter, and the boolean argument is false here but true
            // for every child grid. The out message from the first FetchField is overwritten by
            // the second and neither value is read.
            mainView = new QueryView(this, connection, formCode, rights, "exec SPBR03_TSSPR01", MainSection, false, elements)
            {
                ScratchText1 = this.lookup.FetchField("11", out string message),
                ScratchText2 = this.lookup.FetchField("12", out message),
                SqlTextBox = PreviewBox,
            };

            // Button state comes from the grid's action table rather than straight from rights, so
            // a button stays disabled when no action of that mode is registered, even if the
            // matching right is present.
            InsertButton.IsEnabled = mainView.FindIndexByMode(EditMode.Insert) >= 0;
            ReturnButton.IsEnabled = mainView.FindIndexByMode(EditMode.Edit) >= 0;
            DeleteButton.IsEnabled = mainView.FindIndexByMode(EditMode.Delete) >= 0;
            F9Button.IsEnabled = mainView.FindIndexByMode(EditMode.Restore) >= 0;
            // Add and Help both depend only on position 0 of rights.
            AddButton.IsEnabled = rights[0] == 'I'; // Add
            HelpButton.IsEnabled = rights[0] == 'I';

            // In the child lists every key except F3 has no TriggerButton, so those keys act
            // without a toolbar button. F3 is bound to the main F3Button.
            List<ShortcutBinding> elements2 = new List<ShortcutBinding>();
            if (rights[0] == 'I') { elements2.Add(new ShortcutBinding { Label = "Нова подія", TriggerKey = Key.Insert }); }
            if (rights[1] == 'I') { elements2.Add(new ShortcutBinding { Label = "Змінити подію", TriggerKey = Key.Return }); }
            if (rights[2] == 'I') { elements2.Add(new ShortcutBinding { Label = "Видалити подію", TriggerKey = Key.Delete }); }
            if (rights[3] == 'I') { elements2.Add(new ShortcutBinding { Label = "Відновити подію", TriggerKey = Key.F9 }); }
            elements2.Add(new ShortcutBinding { Label = "Пошук події", TriggerButton = F3Button, TriggerKey = Key.F3 });
            elements2.Add(new ShortcutBinding { Label = "Закрити", TriggerKey = Key.Escape });

            // Like every child query here, this one takes @param_fldESAE; the grid is attached to
            // mainView further down through SetParent.
            lineView = new QueryView(this, connection, formCode, rights, "exec SPBR03_TSSPR06 @param_fldESAE", LineSection, true, elements2);

            List<ShortcutBinding> elements4 = new List<ShortcutBinding>();
            if (rights[0] == 'I') { elements4.Add(new ShortcutBinding { Label = "Нова подія", TriggerKey = Key.Insert }); }
            if (rights[1] == 'I') { elements4.Add(new ShortcutBinding { Label = "Змінити подію", TriggerKey = Key.Return }); }
            if (rights[2] == 'I') { elements4.Add(new ShortcutBinding { Label = "Видалити подію", TriggerKey = Key.Delete }); }
            if (rights[3] == 'I') { elements4.Add(new ShortcutBinding { Label = "Відновити подію", TriggerKey = Key.F9 }); }
            elements4.Add(new ShortcutBinding { Label = "Пошук події", TriggerButton = F3Button, TriggerKey = Key.F3 });
            elements4.Add(new ShortcutBinding { Label = "Закрити", TriggerKey = Key.Escape });

            dateView = new QueryView(this, connection, formCode, rights, "exec SPBR03_RSSPR16 @param_fldESAE", DateSection, true, elements4);

            List<ShortcutBinding> elements6 = new List<ShortcutBinding>();
            if (rights[0] == 'I') { elements6.Add(new ShortcutBinding { Label = "Нова подія", TriggerKey = Key.Insert }); }
            if (rights[1] == 'I') { elements6.Add(new ShortcutBinding { Label = "Змінити подію", TriggerKey = Key.Return }); }
            if (rights[2] == 'I') { elements6.Add(new ShortcutBinding { Label = "Видалити подію", TriggerKey = Key.Delete }); }
            if (rights[3] == 'I') { elements6.Add(new ShortcutBinding { Label = "Відновити подію", TriggerKey = Key.F9 }); }
            elements6.Add(new ShortcutBinding { Label = "Пошук події", TriggerButton = F3Button, TriggerKey = Key.F3 });
            elements6.Add(new ShortcutBinding { Label = "Закрити", TriggerKey = Key.Escape });

            printView = new QueryView(this, connection, formCode, rights, "exec SPBR03_TSSPR02 @param_fldESAE", PrintSection, true, elements6);

            // This list differs from the other child lists only in that F3 gets no TriggerButton.
            List<ShortcutBinding> elements4e = new List<ShortcutBinding>();
            if (rights[0] == 'I') { elements4e.Add(new ShortcutBinding { Label = "Нова подія", TriggerKey = Key.Insert }); }
            if (rights[1] == 'I') { elements4e.Add(new ShortcutBinding { Label = "Змінити подію", TriggerKey = Key.Return }); }
            if (rights[2] == 'I') { elements4e.Add(new ShortcutBinding { Label = "Видалити подію", TriggerKey = Key.Delete }); }
            if (rights[3] == 'I') { elements4e.Add(new ShortcutBinding { Label = "Відновити подію", TriggerKey = Key.F9 }); }
            elements4e.Add(new ShortcutBinding { Label = "Пошук події", TriggerKey = Key.F3 });
            elements4e.Add(new ShortcutBinding { Label = "Закрити", TriggerKey = Key.Escape });

            clearView = new QueryView(this, connection, formCode, rights, "exec SPBR03_DSSPR27 @param_fldESAE", ClearSection, true, elements4e);

            List<ShortcutBinding> elements5 = new List<ShortcutBinding>();
            if (rights[0] == 'I') { elements5.Add(new ShortcutBinding { Label = "Нова подія", TriggerKey = Key.Insert }); }
            if (rights[1] == 'I') { elements5.Add(new ShortcutBinding { Label = "Змінити подію", TriggerKey = Key.Return }); }
            if (rights[2] == 'I') { elements5.Add(new ShortcutBinding { Label = "Видалити подію", TriggerKey = Key.Delete }); }
            if (rights[3] == 'I') { elements5.Add(new ShortcutBinding { Label = "Відновити подію", TriggerKey = Key.F9 }); }
            elements5.Add(new ShortcutBinding { Label = "Пошук події", TriggerButton = F3Button, TriggerKey = Key.F3 });
            elements5.Add(new ShortcutBinding { Label = "Закрити", TriggerKey = Key.Escape });

            saveView = new QueryView(this, connection, formCode, rights, "exec SPBR03_DSSPR10 @param_fldESAE", SaveSection, true, elements5);

            // The note grid never gets an Insert shortcut, even when position 0 of rights allows
            // inserting.
            List<ShortcutBinding> elements3 = new List<ShortcutBinding>();
            if (rights[1] == 'I') { elements3.Add(new ShortcutBinding { Label = "Змінити подію", TriggerKey = Key.Return }); }
            if (rights[2] == 'I') { elements3.Add(new ShortcutBinding { Label = "Видалити подію", TriggerKey = Key.Delete }); }
            if (rights[3] == 'I') { elements3.Add(new ShortcutBinding { Label = "Відновити подію", TriggerKey = Key.F9 }); }
            elements3.Add(new ShortcutBinding { Label = "Пошук події", TriggerButton = F3Button, TriggerKey = Key.F3 });
            elements3.Add(new ShortcutBinding { Label = "Закрити", TriggerKey = Key.Escape });

            noteView = new QueryView(this, connection, formCode, rights, "exec SPBR03_TSSPR03 @param_fldESAE", NoteSection, true, elements3);

            List<ShortcutBinding> elements4m = new List<ShortcutBinding>();
            if (rights[0] == 'I') { elements4m.Add(new ShortcutBinding { Label = "Нова подія", TriggerKey = Key.Insert }); }
            if (rights[1] == 'I') { elements4m.Add(new ShortcutBinding { Label = "Змінити подію", TriggerKey = Key.Return }); }
            if (rights[2] == 'I') { elements4m.Add(new ShortcutBinding { Label = "Видалити подію", TriggerKey = Key.Delete }); }
            if (rights[3] == 'I') { elements4m.Add(new ShortcutBinding { Label = "Відновити подію", TriggerKey = Key.F9 }); }
            elements4m.Add(new ShortcutBinding { Label = "Пошук події", TriggerButton = F3Button, TriggerKey = Key.F3 });
            elements4m.Add(new ShortcutBinding { Label = "Закрити", TriggerKey = Key.Escape });

            cancelView = new QueryView(this, connection, formCode, rights, "exec SPBR03_RSSPR12 @param_fldESAE", CancelSection, true, elements4m);

            // Parent links are set only after every grid exists, because each call needs an
            // already-built view.
            lineView.SetParent(mainView);
            dateView.SetParent(mainView);
            printView.SetParent(mainView);
            clearView.SetParent(mainView);
            saveView.SetParent(mainView);
            noteView.SetParent(mainView);

            // This makes the tree three levels deep: mainView, then noteView, then cancelView. The
            // link is set on both sides, as a child list on noteView and a parent on cancelView.
            noteView.SetChildViews(new List<QueryView> { cancelView });
            cancelView.SetParent(noteView);

            // The child list holds exactly the six grids given mainView as parent above; the order
            // is clear, line, date, print, save, note.
            mainView.SetChildViews(new List<QueryView> { clearView, lineView, dateView, printView, saveView, noteView });

            // The Owner links form a separate chain (mainView to saveView to noteView) apart from
            // the parent/child tree.
            mainView.Owner = saveView;
            saveView.Owner = noteView;
        }

        /// <summary>
        /// All the Open* handlers follow the same pattern. On Restore the action at ScanIndex is
        /// invoked directly and no dialog opens. Otherwise the dialog opens only when inserting or
        /// when the selected row's key field is non-empty; for example, Edit with an empty fldESAE
        /// does nothing. The result is always "".
        /// </summary>
        public static string OpenPageEditor(QueryView vcat)
        {
            if (vcat.PendingAction == EditMode.Restore)
            {
                vcat.Actions[vcat.ScanIndex].Command.Handler(vcat);
            }
            else if (vcat.PendingAction == EditMode.Insert || vcat.GetSelectedValue("fldESAE") != "")
            {
                new RecordEditWindow12(vcat) { Owner = vcat.OwnerWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.Show();
            }

            return "";
        }

        /// <summary>
        /// Same dispatch as OpenPageEditor, but it opens ItemPickerDialog, centred on the grid's
        /// owner window.
        /// </summary>
        public static string OpenItemPicker(QueryView vcat)
        {
            if (vcat.PendingAction == EditMode.Restore)
            {
                vcat.Actions[vcat.ScanIndex].Command.Handler(vcat);
            }
            else if (vcat.PendingAction == EditMode.Insert || vcat.GetSelectedValue("fldESAE") != "")
            {
                new ItemPickerDialog(vcat) { Owner = vcat.OwnerWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.Show();
            }

            return "";
        }

        /// <summary>
        /// Handler.Invoke(vcat) does the same as Handler(vcat) in the sibling handlers; the dialog
        /// is ColumnSelectDialog.
        /// </summary>
        public static string OpenColumnSelect(QueryView vcat)
        {
            if (vcat.PendingAction == EditMode.Restore)
            {
                vcat.Actions[vcat.ScanIndex].Command.Handler.Invoke(vcat);
            }
            else if (vcat.PendingAction == EditMode.Insert || vcat.GetSelectedValue("fldESAE") != "")
            {
                new ColumnSelectDialog(vcat) { Owner = vcat.OwnerWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.Show();
            }

            return "";
        }

        /// <summary>
        /// Same pattern, opening RecordEditWindow3 for inserts or rows with a non-empty fldESAE.
        /// </summary>
        public static string OpenDateRange(QueryView vcat)
        {
            if (vcat.PendingAction == EditMode.Restore)
            {
                vcat.Actions[vcat.ScanIndex].Command.Handler.Invoke(vcat);
            }
            else if (vcat.PendingAction == EditMode.Insert || vcat.GetSelectedValue("fldESAE") != "")
            {
                new RecordEditWindow3(vcat) { Owner = vcat.OwnerWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.Show();
            }

            return "";
        }

        /// <summary>
        /// The gate here uses fldESR6 instead of fldESAE, so a row with fldESAE set but fldESR6
        /// empty opens nothing unless it is an insert.
        /// </summary>
        public static string OpenNoteEditor(QueryView vcat)
        {
            if (vcat.PendingAction == EditMode.Restore)
            {
                vcat.Actions[vcat.ScanIndex].Command.Handler.Invoke(vcat);
            }
            else if (vcat.PendingAction == EditMode.Insert || vcat.GetSelectedValue("fldESR6") != "")
            {
                new NoteEditorDialog(vcat) { Owner = vcat.OwnerWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.Show();
            }

            return "";
        }

        /// <summary>
        /// Same fldESR6 gate as OpenNoteEditor, opening ArchiveDialog.
        /// </summary>
        public static string OpenArchive(QueryView vcat)
        {
            if (vcat.PendingAction == EditMode.Restore)
            {
                vcat.Actions[vcat.ScanIndex].Command.Handler(vcat);
            }
            else if (vcat.PendingAction == EditMode.Insert || vcat.GetSelectedValue("fldESR6") != "")
            {
                new ArchiveDialog(vcat) { Owner = vcat.OwnerWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.Show();
            }

            return "";
        }

        /// <summary>
        /// Dispatches on three modes: Restore reruns the action at ScanIndex, Edit opens
        /// ExportDialog, and Delete asks for confirmation and then removes data in a transaction.
        /// Insert and any other mode fall through and return "".
        /// </summary>
        public static string SaveRecord(QueryView vcat)
        {
            if (vcat.PendingAction == EditMode.Restore)
            {
                vcat.Actions[vcat.ScanIndex].Command.Handler(vcat);
            }
            else if (vcat.PendingAction == EditMode.Edit)
            {
                // Inside the Edit branch PendingAction cannot be Insert, so only a non-empty
                // fldESAE lets the dialog open.
                if (vcat.PendingAction == EditMode.Insert || vcat.GetSelectedValue("fldESAE") != "")
                {
                    new ExportDialog(vcat) { Owner = vcat.OwnerWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.Show();
                }
            }
            else if (vcat.PendingAction == EditMode.Delete)
            {
                // Delete

                if (vcat.PendingAction == EditMode.Insert || vcat.GetSelectedValue("fldESAE") != "")
                {
                    // The language key comes from the shared store, so messages follow the
                    // application-wide language setting.
                    LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));

                    if (DialogService.ConfirmMessage(vcat.OwnerWindow, localizer.Localize("Повідомлення"),
                        localizer.Localize("Видалити подію №{0}?"), MessageIcon.Warning))
                    {
                        // Both statements run under one transaction. The first gets fldESAE and
                        // fldESR6 under their own names.
                        const string sp = "exec SPBR03_TSSPR01 @param_fldESAE, @param_fldESR6";
                        const string sp1 = "delete SPBR03_TSSPR050";

                        List<QueryParameter> param = new List<QueryParameter>();
                        param.Add(new QueryParameter { Name = "fldESAE", Value = vcat.GetSelectedValue("fldESAE") });
                        param.Add(new QueryParameter { Name = "fldESR6", Value = vcat.GetSelectedValue("fldESR6") });

                        // The second statement's parameters are shifted: fldESAE's value is sent
                        // as fldESR6 and fldESR6's value as fldESR7.
                        List<QueryParameter> param1 = new List<QueryParameter>();
                        param1.Add(new QueryParameter { Name = "fldESR6", Value = vcat.GetSelectedValue("fldESAE") });
                        param1.Add(new QueryParameter { Name = "fldESR7", Value = vcat.GetSelectedValue("fldESR6") });

                        // A static method cannot use the instance connection field, so it fetches
                        // the shared connection again under the same "sql" key.
                        Shared.MyConnect conn = (Shared.MyConnect)CommonHelpers.GetSharedValue("sql");
                        DbTransaction transaction = conn.BeginTransaction();

                        // Execute returning zero or more counts as success. A negative result from
                        // either statement rolls back both, so neither change stays on its own.
                        if (conn.Execute(sp, param, transaction) >= 0)
                        {
                            // On success the return value of Commit goes into NeedsRefresh, and
                            // RefreshGrid runs right after it whatever that value is.
                            if (conn.Execute(sp1, param1, transaction) >= 0)
                            {
                                // Commit

                                vcat.NeedsRefresh = conn.Commit(transaction); vcat.RefreshGrid();
                            }
                            else
                            {
                                conn.Rollback(transaction); // Закінчення транзакції
                            }
                        }
                        else
                        {
                            conn.Rollback(transaction); // Закінчення транзакції
                        }
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Same fldESR6 gate as OpenNoteEditor, opening PrintPreviewDialog.
        /// </summary>
        public static string OpenExport(QueryView vcat)
        {
            if (vcat.PendingAction == EditMode.Restore)
            {
                vcat.Actions[vcat.ScanIndex].Command.Handler(vcat);
            }
            else if (vcat.PendingAction == EditMode.Insert || vcat.GetSelectedValue("fldESR6") != "")
            {
                new PrintPreviewDialog(vcat) { Owner = vcat.OwnerWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.Show();
            }

            return "";
        }

        /// <summary>
        /// Same fldESAE gate as OpenPageEditor, opening RecordEditorWindow6.
        /// </summary>
        public static string OpenLookup(QueryView vcat)
        {
            if (vcat.PendingAction == EditMode.Restore)
            {
                vcat.Actions[vcat.ScanIndex].Command.Handler(vcat);
            }
            else if (vcat.PendingAction == EditMode.Insert || vcat.GetSelectedValue("fldESAE") != "")
            {
                new RecordEditorWindow6(vcat) { Owner = vcat.OwnerWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.Show();
            }

            return "";
        }

        /// <summary>
        /// This gate uses fldESAD; an insert or a row with a non-empty fldESAD opens
        /// SequencedRecordEditWindow.
        /// </summary>
        public static string OpenSettings(QueryView vcat)
        {
            if (vcat.PendingAction == EditMode.Restore)
            {
                vcat.Actions[vcat.ScanIndex].Command.Handler(vcat);
            }
            else if (vcat.PendingAction == EditMode.Insert || vcat.GetSelectedValue("fldESAD") != "")
            {
                new SequencedRecordEditWindow(vcat) { Owner = vcat.OwnerWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.Show();
            }

            return "";
        }

        /// <summary>
        /// Expands the RTF template in ScratchText1 by replacing each @::name::@ marker with the
        /// selected row's value, formatted by field, and loads the result into SqlTextBox. Any
        /// exception, for example Convert.ToDateTime on a non-date value or Load on invalid RTF, is
        /// caught and ends the method with no message.
        /// </summary>
        public static void RenderTemplate(QueryView cat)
        {
            try
            {
                string code = cat.GetSelectedValue("fldESAE");

                // Nothing happens unless a row with a non-empty fldESAE is selected and a template
                // exists.
                if (code != "" && cat.ScratchText1 != "")
                {
                    // ScratchText3 and ScratchText4 both get the same fldESAE value.
                    cat.ScratchText3 = code;
                    cat.ScratchText4 = cat.GetSelectedValue("fldESAE");

                    CommonHelpers helpers = new CommonHelpers();
                    LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));
                    string output = "";
                    string formatted = "";
                    int previousIndex = 0;
                    // Both first searches start at 0, so if a closing marker comes before the
                    // first opening marker, the field name is cut from the wrong range.
                    int startIndex = cat.ScratchText1.IndexOf("@::", previousIndex);
                    int endIndex = cat.ScratchText1.IndexOf("::@", previousIndex);

                    // Example: the template "A@::fldESZS::@B" with fldESZS = "1" gives startIndex
                    // 1 and endIndex 11. The loop adds "A" and then the localized "Так".
                    // previousIndex becomes 14, no further "@::" is found, the loop ends, and the
                    // tail "B" is added after it.
                    while (startIndex >= 0 && endIndex >= 0 && previousIndex >= 0)
                    {
                        // Copies the literal text between the end of the last marker and the start
                        // of this one.
                        output += cat.ScratchText1.Substring(previousIndex, startIndex - previousIndex);
                        // The field name is whatever lies between the three-character opening and
                        // closing markers; in the example, Substring(4, 7) gives "fldESZS".
                        string field = cat.ScratchText1.Substring(startIndex + 3, endIndex - startIndex - 3);
                        string val = cat.GetSelectedValue(field);

                        // These fields are shown as long dates in the current culture. An empty
                        // value adds nothing, and a value that is not a date throws into the outer
                        // catch.
                        if (field == "fldESR6" || field == "fldESR7" || field == "fldESYP" || field == "fldESYR" || field == "fldESZR")
                        {
                            if (val != "")
                            {
                                DateTime vg = Convert.ToDateTime(val);
                                output += vg.ToLongDateString();
                            }
                        }
                        else if (field == "fldESAP")
                        {
                            // formatted is passed by ref and is also given the return value; the
                            // "ЗС" mask argument is passed on to ApplyFormatMask as it stands.
                            formatted = helpers.ApplyFormatMask(ref formatted, val, "ЗС", false);
                            output += formatted;
                        }
                        else if (field == "fldESZS")
                        {
                            // For fldESZS only "1" means yes; any other value, including an empty
                            // string, gives the localized "Ні".
                            if (val == "1")
                            {
                                output += localizer.Localize("Так");
                            }
                            else
                            {
                                output += localizer.Localize("Ні");
                            }
                        }
                        else if (field == "fldESYV" || field == "fldESYU" || field == "fldESZU")
                        {
                            // These fields work the other way round: only "0" means no, so an
                            // empty value shows the localized "Так".
                            if (val == "0")
                            {
                                output += localizer.Localize("Ні");
                            }
                            else
                            {
                                output += localizer.Localize("Так");
                            }
                        }
                        else
                        {
                            output += val;
                        }

                        // Moves past the three-character closing marker, so the next literal
                        // segment starts right after it.
                        previousIndex = endIndex + 3;

                        // When the last marker closes the template, previousIndex becomes -1 and
                        // the loop stops; otherwise the search goes on from just after the marker.
                        if (previousIndex < cat.ScratchText1.Length)
                        {
                            startIndex = cat.ScratchText1.IndexOf("@::", previousIndex);

                            if (startIndex >= 0)
                            {
                                // The closing marker is searched from the new opening marker, so
                                // it must come after it.
                                endIndex = cat.ScratchText1.IndexOf("::@", startIndex);
                            }
                        }
                        else previousIndex = -1;
                    }

                    // A template with no markers leaves output empty, so the preview is not
                    // touched at all.
                    if (output.Length > 0)
                    {
                        // After a normal end, endIndex still points at the last closing marker,
                        // and the text after it is appended; in the example that is "B".
                        if (endIndex + 3 < cat.ScratchText1.Length)
                        {
                            output += cat.ScratchText1.Substring(endIndex + 3);
                        }

                        // The string is encoded as UTF-8 and loaded as RTF, so the template must
                        // itself be RTF markup.
                        using (MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(output)))
                        {
                            stream.Position = 0;
                            // SelectAll followed by Selection.Load replaces the whole document.
                            // The fixed 1000-unit page width keeps line wrapping the same whatever
                            // size the box has, and the scroll and caret reset show the start of
                            // the document.
                            cat.SqlTextBox.Document.PageWidth = 1000d;
                            cat.SqlTextBox.SelectAll();
                            cat.SqlTextBox.Selection.Load(stream, DataFormats.Rtf);
                            cat.SqlTextBox.ScrollToHome();
                            cat.SqlTextBox.CaretPosition = cat.SqlTextBox.CaretPosition.DocumentStart;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets a row's background from its fldESAF column: exactly "-" after trimming gives white,
        /// and anything else gives light gray. The row item must implement IDataRecord, or the cast
        /// throws.
        /// </summary>
        public static void ShadeGridRow(QueryView cat, DataGridRowEventArgs e)
        {
            var row = e.Row;

            if (((IDataRecord)row.Item)["fldESAF"].ToString().Trim() == "-")
            {
                row.Background = new SolidColorBrush(Colors.White);
            }
            else
            {
                row.Background = new SolidColorBrush(Colors.LightGray);
            }
        }

        /// <summary>
        /// Opens ShortcutWindow with the connection value stored under "myconnect2" and mainView's
        /// query code. The new window object is not stored.
        /// </summary>
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            new ShortcutWindow(this, (string)CommonHelpers.GetSharedValue("myconnect2"), mainView.QueryCode, "vps_statysy1", "опублікування проекту", -1);
        }

        /// <summary>
        /// Opens HistoryDialog on mainView, owned by this window and not modal.
        /// </summary>
        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            new HistoryDialog(mainView) { Owner = this }.Show();
        }

        /// <summary>
        /// Hands the contents of PreviewBox, the rendered template, to
        /// DialogService.TryPrintDocument.
        /// </summary>
        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            DialogService.TryPrintDocument(PreviewBox);
        }

        /// <summary>
        /// Tabs 1 and 2 create their grids on the first visit only. Tabs 3 and 4 reload their
        /// detail boxes from mainView's selected row every time this runs. The IsLoaded and
        /// IsActive checks skip the work while the window is not loaded or not active, for example
        /// while the XAML is still loading.
        /// </summary>
        private void MainTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (MainTabs.SelectedIndex == 1)
            {
                // If the tab is first selected while the window is inactive, the grid is not built
                // until the event fires again under the right conditions.
                if (IsLoaded && IsActive && secondView == null)
                {
                    List<ShortcutBinding> elements2 = new List<ShortcutBinding>();
                    // This grid has no insert or edit keys. Delete is tied to SecondInsertButton,
                    // whose enabled state below also follows position 2 of rights.
                    if (rights[2] == 'I') { elements2.Add(new ShortcutBinding { Label = "Видалити подію", TriggerButton = SecondInsertButton, TriggerKey = Key.Delete }); }
                    if (rights[3] == 'I') { elements2.Add(new ShortcutBinding { Label = "Відновити подію", TriggerButton = SecondF9Button, TriggerKey = Key.F9 }); }
                    elements2.Add(new ShortcutBinding { Label = "Пошук події", TriggerButton = SecondF3Button, TriggerKey = Key.F3 });
                    elements2.Add(new ShortcutBinding { Label = "Закрити", TriggerKey = Key.Escape });

                    // Reuses the same lookup templates as mainView and also sets the Result and
                    // Note boxes, which RefreshPreview fills for this grid.
                    secondView = new QueryView(this, connection, formCode, rights, "exec PBR03_TSSPR03V @param_fldESAE", SecondSection, false, elements2)
                    {
                        ScratchText1 = this.lookup.FetchField("11", out string message),
                        ScratchText2 = this.lookup.FetchField("12", out message),
                        SqlTextBox = SecondPreview,
                        ResultTextBox = SecondBodyBox,
                        NoteTextBox = SecondFooterBox,
                    };

                    SecondInsertButton.IsEnabled = rights[2] == 'I';
                    SecondF9Button.IsEnabled = rights[3] == 'I';
                    // The print button for the body box depends on position 3, the same right as
                    // restore.
                    SecondSaveButton.IsEnabled = rights[3] == 'I';
                }
            }
            else if (MainTabs.SelectedIndex == 2)
            {
                if (IsLoaded && IsActive && thirdView == null)
                {
                    List<ShortcutBinding> elements2 = new List<ShortcutBinding>();
                    if (rights[0] == 'I') { elements2.Add(new ShortcutBinding { Label = "Нова подія", TriggerButton = ThirdInsertButton, TriggerKey = Key.Insert }); }
                    if (rights[1] == 'I') { elements2.Add(new ShortcutBinding { Label = "Змінити подію", TriggerButton = ThirdReturnButton, TriggerKey = Key.Return }); }
                    if (rights[2] == 'I') { elements2.Add(new ShortcutBinding { Label = "Видалити подію", TriggerButton = ThirdDeleteButton, TriggerKey = Key.Delete }); }
                    if (rights[3] == 'I') { elements2.Add(new ShortcutBinding { Label = "Відновити подію", TriggerButton = ThirdF9Button, TriggerKey = Key.F9 }); }
                    elements2.Add(new ShortcutBinding { Label = "Пошук події", TriggerButton = ThirdF3Button, TriggerKey = Key.F3 });
                    elements2.Add(new ShortcutBinding { Label = "Закрити", TriggerButton = ThirdEscapeButton, TriggerKey = Key.Escape });

                    // The third and fourth grids are created together on the first visit to tab 2.
                    // They run the same query text but use different sections and button sets, and
                    // neither gets a parent here.
                    thirdView = new QueryView(this, connection, formCode, rights, "exec PBR03_TSSPR01V @param_fldESAE", ThirdSection, false, elements2);

                    ThirdInsertButton.IsEnabled = rights[0] == 'I';
                    ThirdReturnButton.IsEnabled = rights[1] == 'I';
                    ThirdDeleteButton.IsEnabled = rights[2] == 'I';
                    ThirdF9Button.IsEnabled = rights[3] == 'I';

                    List<ShortcutBinding> elements3 = new List<ShortcutBinding>();
                    if (rights[0] == 'I') { elements3.Add(new ShortcutBinding { Label = "Нова подія", TriggerButton = FourthInsertButton, TriggerKey = Key.Insert }); }
                    if (rights[1] == 'I') { elements3.Add(new ShortcutBinding { Label = "Змінити подію", TriggerButton = FourthReturnButton, TriggerKey = Key.Return }); }
                    if (rights[2] == 'I') { elements3.Add(new ShortcutBinding { Label = "Видалити подію", TriggerButton = FourthDeleteButton, TriggerKey = Key.Delete }); }
                    if (rights[3] == 'I') { elements3.Add(new ShortcutBinding { Label = "Відновити подію", TriggerButton = FourthF9Button, TriggerKey = Key.F9 }); }
                    elements3.Add(new ShortcutBinding { Label = "Пошук події", TriggerButton = FourthF3Button, TriggerKey = Key.F3 });
                    elements3.Add(new ShortcutBinding { Label = "Закрити", TriggerButton = FourthEscapeButton, TriggerKey = Key.Escape });

                    fourthView = new QueryView(this, connection, formCode, rights, "exec PBR03_TSSPR01V @param_fldESAE", FourthSection, false, elements3);

                    FourthInsertButton.IsEnabled = rights[0] == 'I';
                    FourthReturnButton.IsEnabled = rights[1] == 'I';
                    FourthDeleteButton.IsEnabled = rights[2] == 'I';
                    FourthF9Button.IsEnabled = rights[3] == 'I';
                }
            }
            else if (MainTabs.SelectedIndex == 3)
            {
                if (IsLoaded && IsActive && mainView != null)
                {
                    // On tab 3 the Refresh button, which opens the field editor, depends on the
                    // edit right.
                    RefreshButton.IsEnabled = rights[1] == 'I';

                    // The detail query is keyed on mainView's selected fldESAE. When Status is
                    // true the boxes are filled; when it is false they are cleared.
                    Shared.MyQuery query = reports.CreateByCodeQuery(mainView.GetSelectedValue("fldESAE"), null);

                    if (query.Status)
                    {
                        TitleBox.Text = query.FieldGet("fldESAE");
                        // Each date field is parsed and formatted only when its raw text is
                        // non-empty; otherwise the box is set to "".
                        CodeBox.Text = query.FieldGet("fldESR6") != "" ?
                            helpers.FormatDate(query.FieldGetDate("fldESR6")) : "";
                        CreatedBox.Text = query.FieldGet("fldESR7") != "" ?
                            helpers.FormatDate(query.FieldGetDate("fldESR7")) : "";
                        ModifiedBox.Text = query.FieldGet("fldESAP");
                        TypeBox.Text = query.FieldGet("fldESRZ");
                        NumberBox.Text = query.FieldGet("fldESRO");
                        DateBox.Text = query.FieldGet("fldESAD");
                        // Next to the raw code, the text box shows the value ReadQueryValue
                        // returns for that code under the "p530" key; the address code uses "p531"
                        // the same way.
                        DateTextBox.Text = reports.ReadQueryValue("myconnect", "p530", query.FieldGet("fldESAD"), "fldESAD", null);
                        AgeBox.Text = query.FieldGet("fldESRX");
                        SexBox.Text = query.FieldGet("fldESYP") != "" ?
                            helpers.FormatDate(query.FieldGetDate("fldESYP")) : "";
                        AddressBox.Text = query.FieldGet("fldESAF");
                        AddressTextBox.Text = reports.ReadQueryValue("myconnect", "p531", query.FieldGet("fldESAF"), "fldESAF", null);
                        PhoneBox.Text = query.FieldGet("fldESAT");
                        EmailBox.Text = query.FieldGet("fldESAV");

                        // The photo file name is read before FreeQuery, after which the query is
                        // not used again.
                        var photo = query.FieldGet("fldESYU");

                        query.FreeQuery();

                        try
                        {
                            // When the TEMP value starts with two backslashes, the executable's
                            // folder is put in front of the rest; for example "\\photos" with the
                            // program in C:\App becomes C:\App\photos. A value shorter than two
                            // characters makes Substring throw, and that is caught and logged
                            // below.
                            var newpath = reports.LookupValue("TEMP", null);

                            if (newpath.Substring(0, 2) == @"\\")
                            {
                                newpath = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) +
                                    @"\" + (newpath.Substring(0, 2) == @"\\" ? newpath.Substring(2) : newpath);
                            }

                            // Path.Combine ignores newpath when the stored photo name is already
                            // an absolute path.
                            photo = System.IO.Path.Combine(newpath, photo);

                            // If the file is missing, the image is cleared so the previous
                            // record's photo does not stay on screen.
                            if (FileSystemHelper.TryFileExists(photo))
                            {
                                PhotoImage.Source = new BitmapImage(new Uri(photo));
                            }
                            else
                            {
                                PhotoImage.Source = null;
                            }
                        }
                        catch (Exception e7)
                        {
                            // The text boxes filled above keep their values; only the photo step
                            // is abandoned, and the failure is logged.
                            FileWriter.Log("Task cd_SelectionChanged catch - 0: " + e7.Message);
                        }
                    }
                    else
                    {
                        // A failed detail query blanks the listed boxes and the photo.
                        TitleBox.Text = string.Empty;
                        CodeBox.Text = string.Empty;
                        CreatedBox.Text = string.Empty;
                        ModifiedBox.Text = string.Empty;
                        TypeBox.Text = string.Empty;
                        NumberBox.Text = string.Empty;
                        DateBox.Text = string.Empty;
                        DateTextBox.Text = string.Empty;
                        AgeBox.Text = string.Empty;
                        SexBox.Text = string.Empty;
                        AddressBox.Text = string.Empty;
                        AddressTextBox.Text = string.Empty;
                        PhoneBox.Text = string.Empty;

                        PhotoImage.Source = null;
                    }
                }
            }
            else if (MainTabs.SelectedIndex == 4)
            {
                if (IsLoaded && IsActive && mainView != null)
                {
                    // On tab 4, Export depends on the insert right, and the notes button, which
                    // prints DiagnosisBox, depends on the restore right.
                    ExportButton.IsEnabled = rights[0] == 'I';
                    ClearNotesButton.IsEnabled = rights[3] == 'I';

                    // FreeQuery runs after both the success and the failure branch, and a failed
                    // query clears both rich boxes.
                    Shared.MyQuery notesQuery = reports.CreateByNameQuery(mainView.GetSelectedValue("fldESAE"), null);

                    if (notesQuery.Status)
                    {
                        DialogService.SetRichText(DiagnosisBox, notesQuery.FieldGet("fldESYP"), "");
                        DialogService.SetRichText(RecommendBox, notesQuery.FieldGet("fldESZR"), "");
                    }
                    else
                    {
                        DialogService.SetRichText(DiagnosisBox, string.Empty, "");
                        DialogService.SetRichText(RecommendBox, string.Empty, "");
                    }

                    notesQuery.FreeQuery();
                }
            }
        }

        /// <summary>
        /// Expands the template first and then fills the result and note boxes from fldESYS and
        /// fldESYT. Only views with those boxes set, such as secondView, can use it, and any
        /// exception is swallowed.
        /// </summary>
        public static void RefreshPreview(QueryView vcat)
        {
            try
            {
                RenderTemplate(vcat);

                DialogService.SetRichText(vcat.ResultTextBox, vcat.GetSelectedValue("fldESYS"), "");
                DialogService.SetRichText(vcat.NoteTextBox, vcat.GetSelectedValue("fldESYT"), "");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Asks for confirmation, with the selected fldESAE shown in the message, and then runs one
        /// statement inside a transaction. NeedsRefresh records whether Execute succeeded, but
        /// unlike SaveRecord this method does not call RefreshGrid. It always returns "".
        /// </summary>
        public static string SaveBody(QueryView cat)
        {
            LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));

            if (DialogService.ConfirmMessage(cat.OwnerWindow, localizer.Localize("Повідомлення"),
               string.Format(localizer.Localize("Відновити подію №{0}?"), cat.GetSelectedValue("fldESAE")), MessageIcon.Question))
            {
                // The statement text names only @param_fldESAE, but fldESYP is also added to the
                // parameter list.
                const string SQLp = "exec SPBR03_TSSPR01YV @param_fldESAE";

                List<QueryParameter> param = new List<QueryParameter>();
                param.Add(new QueryParameter { Name = "fldESAE", Value = cat.GetSelectedValue("fldESAE") });
                param.Add(new QueryParameter { Name = "fldESYP", Value = cat.GetSelectedValue("fldESYP") });

                Shared.MyConnect conn = (Shared.MyConnect)CommonHelpers.GetSharedValue("sql");
                DbTransaction transaction = conn.BeginTransaction();

                cat.NeedsRefresh = conn.Execute(SQLp, param, transaction) >= 0;

                // Commit/Rollback

                if (cat.NeedsRefresh)
                {
                    conn.Commit(transaction); // Завершення транзакції
                }
                else
                {
                    conn.Rollback(transaction); // Закінчення транзакції
                }
            }

            return "";
        }

        /// <summary>
        /// Hands SecondBodyBox to TryPrintDocument, the same way the preview and notes boxes are
        /// printed.
        /// </summary>
        private void SecondSaveButton_Click(object sender, RoutedEventArgs e)
        {
            DialogService.TryPrintDocument(SecondBodyBox);
        }

        /// <summary>
        /// Opens SearchWindow as a non-modal child of this window.
        /// </summary>
        private void NewButton_Click(object sender, RoutedEventArgs e)
        {
            new SearchWindow("Оберіть файл", false) { Owner = this }.Show();
        }

        /// <summary>
        /// Opens only when mainView has a selected fldESAE. The dialog receives the key and the
        /// tab-3 detail boxes, so it works on the same controls this window shows.
        /// </summary>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            if (mainView.GetSelectedValue("fldESAE") != "")
            {
                new FieldEditorDialog(mainView, mainView.GetSelectedValue("fldESAE"), TypeBox, NumberBox, DateBox, DateTextBox, AgeBox, SexBox, AddressBox, AddressTextBox, PhoneBox, EmailBox) { Owner = this }.Show();
            }
        }

        /// <summary>
        /// Despite its name, this handler prints DiagnosisBox through TryPrintDocument.
        /// </summary>
        private void ClearNotesButton_Click(object sender, RoutedEventArgs e)
        {
            DialogService.TryPrintDocument(DiagnosisBox);
        }

        /// <summary>
        /// Needs a selected fldESAE; the report editor gets that key and DiagnosisBox.
        /// </summary>
        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            if (mainView.GetSelectedValue("fldESAE") != "")
            {
                new ReportEditorWindow(mainView.GetSelectedValue("fldESAE"), DiagnosisBox) { Owner = this }.Show();
            }
        }
    }
}
