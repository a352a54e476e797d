/*
 * Builds a record-browsing window over a QueryView and provides static handlers that take a
 * QueryView and return a string. The constructors store the caller's settings, call InitializeView
 * to create the view and its six keyboard shortcuts, and then show the window. Once it has loaded,
 * the window selects the grid's first row. The static methods share state only through the
 * QueryView they receive. RunCommandWithMode, RunCurrentRow, RunWithModeOne and RunWithModeTwo set
 * PendingAction, and OpenDialog01 to OpenDialog41 branch on it to either invoke the current
 * action's cah or open a modeless editor window. ShadeRowByContent and ShadeRowByMonth colour a
 * DataGrid row from one of its column values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace App.Records
{
    public sealed partial class CommandWindow : BaseWindow
    {
        /// <summary>
        /// Handles the window's Loaded event. It selects grid index 0. This runs after the
        /// constructor has finished InitializeView, so the view exists by the time a row is
        /// selected.
        /// </summary>
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            mainView.RecordGrid.SelectRow(0);
        }

        /// <summary>
        /// Settings copied from the constructor arguments. They must be assigned before
        /// InitializeView, because the QueryView constructor receives them.
        /// </summary>
        string firstSetting, secondSetting, thirdSetting;
        int extraValue = 0;
        /// <summary>
        /// Created once in InitializeView and used afterwards to decide which buttons are enabled
        /// and to build the title.
        /// </summary>
        QueryView view;
        CommonHelpers helpers = new CommonHelpers();
        /// <summary>
        /// Field initializers run before any constructor body, so the connection is fetched from
        /// the shared value store before InitializeView passes it to QueryView. The cast throws
        /// InvalidCastException if the stored value is some other type.
        /// </summary>
        Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
        /// <summary>
        /// The shared value is cast to string and passed to LocalizedStrings. InitializeView uses
        /// this localizer for the suffix of the window title.
        /// </summary>
        readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));

        /// <summary>
        /// Makes the application's main window the owner. The constructor also shows the window, so
        /// callers only need to construct it. The order matters: the settings are stored before
        /// InitializeComponent and InitializeView, and Show comes last, once the view and title
        /// exist.
        /// </summary>
        public CommandWindow(string first, string second, string third, string fourth, int extra)
        {
            Owner = Application.Current.MainWindow;
            firstSetting = first;
            secondSetting = second;
            thirdSetting = third;
            extraValue = extra;
            // InitializeComponent must run before InitializeView, because the shortcut bindings
            // and the QueryView refer to the XAML-created buttons and mainView.
            InitializeComponent();
            InitializeView();
            Show();
        }

        /// <summary>
        /// Same sequence as the other constructor, but the caller chooses the owner window instead
        /// of Application.Current.MainWindow.
        /// </summary>
        public CommandWindow(Window owner, string first, string second, string third, string fourth, int extra)
        {
            Owner = owner;
            firstSetting = first;
            secondSetting = second;
            thirdSetting = third;
            extraValue = extra;
            InitializeComponent();
            InitializeView();
            Show();
        }


        /// <summary>
        /// Creates the QueryView with its shortcut list and turns off buttons whose edit mode the
        /// view cannot find. It then sets the title. This must run after InitializeComponent,
        /// because every button and mainView it touches comes from the XAML.
        /// </summary>
        private void InitializeView()
        {
            // Each binding pairs a label with a button and a key, for Insert, Return, Delete, F9,
            // F3 and Escape. The list is handed to QueryView, which receives all six pairings.
            List<ShortcutBinding> shortcuts = new List<ShortcutBinding>
            {
                new ShortcutBinding { Label = StringTable.akd(-598196612), TriggerButton = insertButton, TriggerKey = Key.Insert     },
                new ShortcutBinding { Label = StringTable.akd(-598083527), TriggerButton = enterButton, TriggerKey = Key.Return     },
                new ShortcutBinding { Label = StringTable.akd(-598083697), TriggerButton = deleteButton, TriggerKey = Key.Delete     },
                new ShortcutBinding { Label = StringTable.akd(-598083687), TriggerButton = f9Button, TriggerKey = Key.F9         },
                new ShortcutBinding { Label = StringTable.akd(-598083533), TriggerButton = f3Button, TriggerKey = Key.F3         },
                new ShortcutBinding { Label = StringTable.akd(-598083379), TriggerButton = escapeButton, TriggerKey = Key.Escape     },
            };

            // The view is bound to mainView and to the shared connection. It receives the three
            // stored settings in the same order they were passed to the constructor.
            view = new QueryView(this, connection, firstSetting, secondSetting, thirdSetting, mainView, false, shortcuts);
            // FindIndexByMode returns a negative number when a mode is absent, and the matching
            // button is then disabled. Insert, Edit, Delete and Action map to insertButton,
            // enterButton, deleteButton and f9Button. The F3 and Escape buttons are never disabled
            // here.
            if (view.FindIndexByMode(EditMode.Insert) < 0)
                insertButton.IsEnabled = false;
            if (view.FindIndexByMode(EditMode.Edit) < 0)
                enterButton.IsEnabled = false;
            if (view.FindIndexByMode(EditMode.Delete) < 0)
                deleteButton.IsEnabled = false;
            if (view.FindIndexByMode(EditMode.Action) < 0)
                f9Button.IsEnabled = false;

            // The title has three parts: the view's own title, a fixed separator string, and a
            // localized string.
            Title = view.GetTitle() + StringTable.akd(-598194988) + localizer.Localize(StringTable.akd(-598062480));
        }

        /// <summary>
        /// Shows two messages and returns the second value read. The first message formats the
        /// selected cell's text together with the selected column's name. The variable laa is then
        /// overwritten with the value of one named column, and that value is both shown and
        /// returned. The method does not read PendingAction, so any mode a caller set stays on the
        /// query for later handlers.
        /// </summary>
        public static string RunCommand(QueryView query)
        {
            string laa = query.GetSelectedCellText();
            DialogService.ShowMessage(query.OwnerWindow, string.Empty, string.Format(StringTable.akd(-598062110), laa, query.GetSelectedColumnName()), MessageIcon.None);
            // This value, not the cell text shown in the first message, becomes the return value.
            laa = query.GetSelectedValue(StringTable.akd(-598062161));
            DialogService.ShowMessage(query.OwnerWindow, StringTable.akd(-598062150), laa, MessageIcon.None);
            return laa;
        }
        /// <summary>
        /// Stores the given mode on the query before delegating, so handlers that run later, such
        /// as the OpenDialog methods, see this mode.
        /// </summary>
        public static string RunCommandWithMode(QueryView query, EditMode mode)
        {
            query.PendingAction = mode;
            return RunCommand(query);
        }
        /// <summary>
        /// Takes the mode from the caj member of the action at ScanIndex. ScanIndex must therefore
        /// be a valid index into Actions before this is called.
        /// </summary>
        public static string RunCurrentRow(QueryView query)
        { 
            query.PendingAction = query.Actions[query.ScanIndex].Command.caj;
            return RunCommand(query); 
        }
        /// <summary>
        /// Fixes PendingAction to EditMode.Edit, then behaves exactly like RunCommand.
        /// </summary>
        public static string RunWithModeOne(QueryView query)
        { 
            query.PendingAction = EditMode.Edit;
            return RunCommand(query);
        }

        /// <summary>
        /// Fixes PendingAction to EditMode.Delete, then behaves exactly like RunCommand.
        /// </summary>
        public static string RunWithModeTwo(QueryView query)
        {
            query.PendingAction = EditMode.Delete;
            return RunCommand(query);
        }
        
        /// <summary>
        /// Opens the query's filter dialog and always returns an empty string. PendingAction is
        /// left unchanged.
        /// </summary>
        public static string CommitChanges(QueryView query) {
            query.ShowFilterDialog(); 
            return string.Empty;
        }
        /// <summary>
        /// Closes the query's owner window rather than any window this class created, and returns
        /// an empty string.
        /// </summary>
        public static string CloseWindow(QueryView query) {
            query.OwnerWindow.Close();
            return string.Empty;
        }
        /// <summary>
        /// Every OpenDialog method from 01 to 41 follows this rule, differing only in the column it
        /// tests and the window it opens. In Action mode it invokes the cah member of the action at
        /// ScanIndex, passing the query, and performs no column check. In Insert mode it always
        /// opens the window. In any other mode, including Edit and Delete, it opens the window only
        /// when the selected column value differs from the empty string. The return value is always
        /// empty.
        /// </summary>
        public static string OpenDialog01(QueryView query) {
            // Worked example: with PendingAction set to Delete and the selected value equal to "",
            // neither branch runs and the method just returns an empty string.
            if (query.PendingAction == EditMode.Action)
            {
                // ScanIndex must index a valid entry of Actions here. The result of the invoke is
                // discarded.
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598062507)) != string.Empty)
            {
                // Owner is set in the object initializer, before Show, so CenterOwner can position
                // the window over the query's owner. Show rather than ShowDialog leaves the method
                // free to return immediately.
                new PromptWindow01(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same three-way rule as OpenDialog01, opening RecordEditWindow16 for its own column.
        /// </summary>
        public static string OpenDialog02(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598145658)) != string.Empty)
            {
                new RecordEditWindow16(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening SimpleEditWindow.
        /// </summary>
        public static string OpenDialog03(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598142214)) != string.Empty)
            {
                new SimpleEditWindow(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening ItemEditWindow2. Action mode still ignores the column value.
        /// </summary>
        public static string OpenDialog04(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598084930)) != string.Empty)
            {
                new ItemEditWindow2(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening RecordEditWindow13 when inserting or when its column value is
        /// non-empty.
        /// </summary>
        public static string OpenDialog05(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598204997)) != string.Empty)
            {
                new RecordEditWindow13(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening PromptWindow06. The window is centred over the query's owner.
        /// </summary>
        public static string OpenDialog06(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598205882))	!= string.Empty)
            {
                new PromptWindow06(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening RecordEditWindow32.
        /// </summary>
        public static string OpenDialog07(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598121586))	!= string.Empty)
            {
                new RecordEditWindow32(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening AddressEditorView modelessly.
        /// </summary>
        public static string OpenDialog08(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598145860))	!= string.Empty)
            {
                new AddressEditorView(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening RecordEditWindow7.
        /// </summary>
        public static string OpenDialog09(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598121917))	!= string.Empty)
            {
                new RecordEditWindow7(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening RecordEditorWindow2. Note that this is a different type from
        /// RecordEditWindow2, which OpenDialog29 opens.
        /// </summary>
        public static string OpenDialog10(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598170128))	!= string.Empty)
            {
                new RecordEditorWindow2(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening PromptWindow11.
        /// </summary>
        public static string OpenDialog11(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598205037))	!= string.Empty)
            {
                new PromptWindow11(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening RecordEditWindow23.
        /// </summary>
        public static string OpenDialog12(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598094904))	!= string.Empty)
            {
                new RecordEditWindow23(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening MonthEditWindow.
        /// </summary>
        public static string OpenDialog13(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598062494))	!= string.Empty)
            {
                new MonthEditWindow(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening SingleFieldEditWindow2. It tests the same StringTable key that
        /// ShadeRowByMonth parses as a month number.
        /// </summary>
        public static string OpenDialog14(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598187528))	!= string.Empty)
            {
                new SingleFieldEditWindow2(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening RecordEditWindow36.
        /// </summary>
        public static string OpenDialog15(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598097637))	!= string.Empty)
            {
                new RecordEditWindow36(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening PromptWindow16.
        /// </summary>
        public static string OpenDialog16(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598141427))	!= string.Empty)
            {
                new PromptWindow16(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening FlagEditWindow.
        /// </summary>
        public static string OpenDialog17(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598187606))	!= string.Empty)
            {
                new FlagEditWindow(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening SingleFieldEditWindow. This is distinct from SingleFieldEditWindow2,
        /// which OpenDialog14 opens.
        /// </summary>
        public static string OpenDialog18(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598114020))	!= string.Empty)
            {
                new SingleFieldEditWindow(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening RecordEditorView.
        /// </summary>
        public static string OpenDialog19(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598114196))	!= string.Empty)
            {
                new RecordEditorView(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening EntryEditWindow.
        /// </summary>
        public static string OpenDialog20(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598114175)) != string.Empty)
            {
                new EntryEditWindow(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }

        /// <summary>
        /// Same rule, opening ItemEditWindow4.
        /// </summary>
        public static string OpenDialog21(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598053083))	!= string.Empty)
            {
                new ItemEditWindow4(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening RecordEditWindow26.
        /// </summary>
        public static string OpenDialog22(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598093022))	!= string.Empty)
            {
                new RecordEditWindow26(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening RecordEditWindow6.
        /// </summary>
        public static string OpenDialog23(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598053178))	!= string.Empty)
            {
                new RecordEditWindow6(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening the unnumbered RecordEditWindow.
        /// </summary>
        public static string OpenDialog24(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598095249))	!= string.Empty)
            {
                new RecordEditWindow(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening RecordEditWindow20.
        /// </summary>
        public static string OpenDialog25(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598084657))	!= string.Empty)
            {
                new RecordEditWindow20(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening NoteEditWindow.
        /// </summary>
        public static string OpenDialog26(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598084836))	!= string.Empty)
            {
                new NoteEditWindow(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening RecordEditWindow4.
        /// </summary>
        public static string OpenDialog27(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598084610))	!= string.Empty)
            {
                new RecordEditWindow4(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening RecordEditWindow30.
        /// </summary>
        public static string OpenDialog28(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598054563))	!= string.Empty)
            {
                new RecordEditWindow30(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening RecordEditWindow2.
        /// </summary>
        public static string OpenDialog29(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598054402))	!= string.Empty)
            {
                new RecordEditWindow2(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening RecordEditWindow29.
        /// </summary>
        public static string OpenDialog30(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598203729))	!= string.Empty)
            {
                new RecordEditWindow29(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening SimpleEditWindow2.
        /// </summary>
        public static string OpenDialog31(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598055567))	!= string.Empty)
            {
                new SimpleEditWindow2(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening CodeDescriptionWindow.
        /// </summary>
        public static string OpenDialog32(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598094916))	!= string.Empty)
            {
                new CodeDescriptionWindow(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening RecordEditWindow27.
        /// </summary>
        public static string OpenDialog33(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598129458))	!= string.Empty)
            {
                new RecordEditWindow27(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening PromptWindow34.
        /// </summary>
        public static string OpenDialog34(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598139511))	!= string.Empty)
            {
                new PromptWindow34(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening RecordEditWindow28.
        /// </summary>
        public static string OpenDialog35(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598115758))	!= string.Empty)
            {
                new RecordEditWindow28(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening EditRecordWindow.
        /// </summary>
        public static string OpenDialog36(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598091541))	!= string.Empty)
            {
                new EditRecordWindow(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening RecordEditWindow15.
        /// </summary>
        public static string OpenDialog37(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598091461))	!= string.Empty)
            {
                new RecordEditWindow15(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening RecordEditWindow5.
        /// </summary>
        public static string OpenDialog38(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598171944))	!= string.Empty)
            {
                new RecordEditWindow5(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening PromptWindow39.
        /// </summary>
        public static string OpenDialog39(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598050651))	!= string.Empty)
            {
                new PromptWindow39(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening RecordEditWindow17.
        /// </summary>
        public static string OpenDialog40(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598191936))	!= string.Empty)
            {
                new RecordEditWindow17(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rule, opening ItemEditWindow5, the last of the OpenDialog methods.
        /// </summary>
        public static string OpenDialog41(QueryView query) {
            if (query.PendingAction == EditMode.Action)
            {
                query.Actions[query.ScanIndex].Command.cah.Invoke(query);
            } else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(StringTable.akd(-598175715))	!= string.Empty)
            {
                new ItemEditWindow5(query) { 
                    Owner = query.OwnerWindow, 
                    WindowStartupLocation = WindowStartupLocation.CenterOwner 
                }.Show();
            }
            return string.Empty;
        }

        /// <summary>
        /// Colours a row light blue when one named column is blank after trimming, and light yellow
        /// otherwise. Every row therefore gets one of the two colours.
        /// </summary>
        public static void ShadeRowByContent(QueryView query, DataGridRowEventArgs e)
        {
            DataGridRow dgr = e.Row;
            // Each row item must implement IDataRecord, or the cast throws. A DBNull value
            // converts to an empty string, so a null column also counts as blank. Whitespace-only
            // text trims to empty and counts as blank too.
            if (((IDataRecord)dgr.Item)[StringTable.akd(-598062578)].ToString().Trim() == string.Empty)
            {
                dgr.Background = new SolidColorBrush(Colors.LightBlue);
                return;
            }
            dgr.Background = new SolidColorBrush(Colors.LightYellow);
            return;
        }

        /// <summary>
        /// Colours a row by a month number read from one column. Only values 1 to 12 change the
        /// background. Any other value, or text that does not parse, leaves the background as it
        /// was.
        /// </summary>
        public static void ShadeRowByMonth(QueryView query, DataGridRowEventArgs e)
        {
            DataGridRow dgr = e.Row;
            long pmx = 0;
            // On a parse failure TryParse writes 0 into pmx. Zero falls outside 1 to 12, so
            // unparseable text is handled the same way as an out-of-range number.
            long.TryParse(((IDataRecord)dgr.Item)[StringTable.akd(-598187528)].ToString(), out pmx);
            if (pmx >= 1 && pmx <= 12)
            {
                // DateTime.Now is read again for each row this handler shades, and only its Day
                // and Month are used.
                DateTime tt = DateTime.Now;
                // From day 13 onward, the current month gets the same graded colour as every other
                // month. Only during days 1 to 12 does the current month stand out.
                if (tt.Day > 12 && pmx == tt.Month)
                {
                    // The red channel grows with the month: pmx * 2 + 0xE0 gives 226 for January
                    // and 248 for December, so it always fits in a byte. Green and blue stay at
                    // 0xE1 and 0xB9. For example, month 3 on the 20th of March gives ARGB (255,
                    // 230, 225, 185).
                    dgr.Background = new SolidColorBrush(Color.FromArgb(255, (byte)(pmx * 2 + 0xE0), 0xE1, 0xB9));
                    return;
                }
                // Example: on the 5th of March, a row holding 3 gets the fixed colour (0xDF, 0xC7,
                // 0x8C). A row holding 7 gets the graded colour with red 0xEE (238).
                if (tt.Day <= 12 && pmx == tt.Month)
                    dgr.Background = new SolidColorBrush(Color.FromArgb(255, (byte)0xDF, (byte)0xC7, (byte)0x8C));
                else
                    dgr.Background = new SolidColorBrush(Color.FromArgb(255, (byte)(pmx * 2 + 0xE0), 0xE1, 0xB9));
            }
            return;
        }
    }
}
