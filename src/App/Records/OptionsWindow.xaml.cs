/*
 * Builds a window with three query views over one shared connection: a master view and two detail
 * views, which are linked to the master after construction. Each view gets its own list of
 * keyboard shortcuts, assembled from the rights string. The public static methods set a view's
 * pending edit mode and open one of three editor windows, or the filter dialog, for that view.
 * Each of those static methods returns an empty string.
 */
using System.Collections.Generic;
using static System.Windows.Input.Key;
using static System.Windows.WindowStartupLocation;

namespace App.Records
{
    public sealed partial class OptionsWindow : BaseWindow
    {
        private QueryView masterView;

        private QueryView firstDetailView;

        private QueryView secondDetailView;

        private string queryName;

        private string rights;

        private string caption;

        private int level;

        /// <summary>
        /// Field initializers run before the constructor body, so a failed cast of the shared value
        /// throws during construction, before any view is built.
        /// </summary>
        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));

        /// <summary>
        /// Only query, rights, caption and level are stored. The window is shown non-modally as
        /// soon as the views exist.
        /// </summary>
        public OptionsWindow(string query, string rights, string caption, string reserved, int level)
        {
            // Owner is set before InitializeComponent, so the main window owns this one from the
            // start.
            Owner = System.Windows.Application.Current.MainWindow;
            queryName = query;
            this.rights = rights;
            this.caption = caption;
            this.level = level;
            InitializeComponent();
            // This must run after InitializeComponent, because it reads the named buttons and
            // panels that the XAML creates.
            InitializeViews();
            Show();
        }

        /// <summary>
        /// Builds the three views in the order master, first detail, second detail, then links
        /// them. A detail view can only be given its parent once the master exists. The rights
        /// string must have at least five characters, because the master checks index 4. A null
        /// rights string throws.
        /// </summary>
        private void InitializeViews()
        {
            List<ShortcutBinding> masterKeys = new List<ShortcutBinding>();
            // Each of positions 0, 1, 2 and 4 enables one shortcut when its character code equals
            // 73. Any other value leaves that shortcut out.
            if (rights[0] == 73)
            {
                // Master shortcuts also name a TriggerButton, so each key is tied to a visible
                // button.
                masterKeys.Add(new ShortcutBinding
                {
                    Label = StringTable.akd(-598196612),
                    TriggerButton = insertButton,
                    TriggerKey = Insert
                });
            }
            if (rights[1] == 73)
            {
                masterKeys.Add(new ShortcutBinding
                {
                    Label = StringTable.akd(-598083527),
                    TriggerButton = returnButton,
                    TriggerKey = Return
                });
            }
            if (rights[2] == 73)
            {
                masterKeys.Add(new ShortcutBinding
                {
                    Label = StringTable.akd(-598083697),
                    TriggerButton = deleteButton,
                    TriggerKey = Delete
                });
            }
            if (rights[4] == 73)
            {
                masterKeys.Add(new ShortcutBinding
                {
                    Label = StringTable.akd(-598083687),
                    TriggerButton = f9Button,
                    TriggerKey = F9
                });
            }
            // F3 and Escape are added whatever the rights. For example, if rights starts with five
            // characters whose codes are all 73, the master gets six shortcuts; with none of them,
            // it gets two.
            masterKeys.Add(new ShortcutBinding
            {
                Label = StringTable.akd(-598083533),
                TriggerButton = f3Button,
                TriggerKey = F3
            });
            masterKeys.Add(new ShortcutBinding
            {
                Label = StringTable.akd(-598083379),
                TriggerButton = escapeButton,
                TriggerKey = Escape
            });
            // The master is placed in primaryPanel and passes false where both detail views pass
            // true.
            masterView = new QueryView(this, connection, queryName, rights, StringTable.akd(-598031368), primaryPanel, false, masterKeys);
            // Detail shortcuts carry only a label and a key, with no button, and never include F9.
            // Only the first three rights positions are checked here.
            List<ShortcutBinding> firstKeys = new List<ShortcutBinding>();
            if (rights[0] == 73)
            {
                firstKeys.Add(new ShortcutBinding
                {
                    Label = StringTable.akd(-598196612),
                    TriggerKey = Insert
                });
            }
            if (rights[1] == 73)
            {
                firstKeys.Add(new ShortcutBinding
                {
                    Label = StringTable.akd(-598083527),
                    TriggerKey = Return
                });
            }
            if (rights[2] == 73)
            {
                firstKeys.Add(new ShortcutBinding
                {
                    Label = StringTable.akd(-598083697),
                    TriggerKey = Delete
                });
            }
            firstKeys.Add(new ShortcutBinding
            {
                Label = StringTable.akd(-598083533),
                TriggerKey = F3
            });
            firstKeys.Add(new ShortcutBinding
            {
                Label = StringTable.akd(-598083379),
                TriggerKey = Escape
            });
            // The first detail view goes into tertiaryPanel; the second goes into secondaryPanel.
            firstDetailView = new QueryView(this, connection, queryName, rights, StringTable.akd(-598031374), tertiaryPanel, true, firstKeys);
            List<ShortcutBinding> secondKeys = new List<ShortcutBinding>();
            if (rights[0] == 73)
            {
                secondKeys.Add(new ShortcutBinding
                {
                    Label = StringTable.akd(-598196612),
                    TriggerKey = Insert
                });
            }
            if (rights[1] == 73)
            {
                secondKeys.Add(new ShortcutBinding
                {
                    Label = StringTable.akd(-598083527),
                    TriggerKey = Return
                });
            }
            if (rights[2] == 73)
            {
                secondKeys.Add(new ShortcutBinding
                {
                    Label = StringTable.akd(-598083697),
                    TriggerKey = Delete
                });
            }
            secondKeys.Add(new ShortcutBinding
            {
                Label = StringTable.akd(-598083533),
                TriggerKey = F3
            });
            secondKeys.Add(new ShortcutBinding
            {
                Label = StringTable.akd(-598083379),
                TriggerKey = Escape
            });
            secondDetailView = new QueryView(this, connection, queryName, rights, StringTable.akd(-598031476), secondaryPanel, true, secondKeys);
            // The link is set up in both directions: each detail view points to the master, and
            // the master holds both detail views in this order.
            firstDetailView.SetParent(masterView);
            secondDetailView.SetParent(masterView);
            masterView.SetChildViews(new List<QueryView>
            {
                firstDetailView,
                secondDetailView
            });
        }

        /// <summary>
        /// Opens the editor non-modally, centred on the view's owner window, so the caller returns
        /// before the user finishes.
        /// </summary>
        private static void ShowDetailEditor(QueryView view)
        {
            new RecordEditWindow19(view)
            {
                Owner = view.OwnerWindow,
                WindowStartupLocation = CenterOwner
            }.Show();
        }

        public static string OpenDetailNew(QueryView view)
        {
            // PendingAction is assigned before the editor is constructed, so it is already set
            // when the editor receives the view.
            view.PendingAction = EditMode.New;
            ShowDetailEditor(view);
            return string.Empty;
        }

        public static string OpenDetailChange(QueryView view)
        {
            view.PendingAction = EditMode.Change;
            ShowDetailEditor(view);
            return string.Empty;
        }

        public static string OpenDetailView(QueryView view)
        {
            view.PendingAction = EditMode.View;
            ShowDetailEditor(view);
            return string.Empty;
        }

        /// <summary>
        /// Opens the view's filter dialog rather than an editor, and returns an empty string like
        /// the other handlers.
        /// </summary>
        public static string RunCommand(QueryView view)
        {
            view.ShowFilterDialog();
            return string.Empty;
        }

        /// <summary>
        /// Works like ShowDetailEditor but opens a different editor window type for the same view.
        /// </summary>
        private static void ShowResultEditor(QueryView view)
        {
            new RecordEditWindow8(view)
            {
                Owner = view.OwnerWindow,
                WindowStartupLocation = CenterOwner
            }.Show();
        }

        /// <summary>
        /// Each New, Change and View method differs only in the EditMode it sets before opening the
        /// editor.
        /// </summary>
        public static string OpenResultNew(QueryView view)
        {
            view.PendingAction = EditMode.New;
            ShowResultEditor(view);
            return string.Empty;
        }

        public static string OpenResultChange(QueryView view)
        {
            view.PendingAction = EditMode.Change;
            ShowResultEditor(view);
            return string.Empty;
        }

        public static string OpenResultView(QueryView view)
        {
            view.PendingAction = EditMode.View;
            ShowResultEditor(view);
            return string.Empty;
        }

        /// <summary>
        /// Opens a third kind of editor window, with the same owner and centring as the other two.
        /// </summary>
        private static void ShowHelpEditor(QueryView view)
        {
            new RecordDetailWindow(view)
            {
                Owner = view.OwnerWindow,
                WindowStartupLocation = CenterOwner
            }.Show();
        }

        /// <summary>
        /// The same mode-then-open pattern as the detail and result methods, aimed at this editor.
        /// </summary>
        public static string OpenHelpNew(QueryView view)
        {
            view.PendingAction = EditMode.New;
            ShowHelpEditor(view);
            return string.Empty;
        }

        public static string OpenHelpChange(QueryView view)
        {
            view.PendingAction = EditMode.Change;
            ShowHelpEditor(view);
            return string.Empty;
        }

        public static string OpenHelpView(QueryView view)
        {
            view.PendingAction = EditMode.View;
            ShowHelpEditor(view);
            return string.Empty;
        }
    }
}
