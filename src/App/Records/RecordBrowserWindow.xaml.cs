/*
 * Builds a three-level browse window with a master, a detail and a line QueryView. Each view is
 * bound to its own toolbar, and the three are chained parent to child. Keyboard shortcuts are
 * filtered by a five-character rights string, where an 'I' at a position enables that action. The
 * constructors store the user and rights, then create the controls, then build the views, and
 * finally show the window themselves. The two static handlers take a QueryView and return an empty
 * string on every path; they either run the view's queued command or open RecordEditWindow10, and
 * the delete handler can also run pub.sp_delete inside a transaction.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Shared;

namespace App.Records
{
    public sealed partial class RecordBrowserWindow : BaseWindow
    {
        private QueryView masterView;
        private QueryView detailView;

        private QueryView lineView;

        private readonly string reportCaption;

        private readonly int reportId;

        /// <summary>
        /// The shared SQL connection is fetched by key when the window is created, and all three
        /// views receive this same instance.
        /// </summary>
        private MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue("sql");

        /// <summary>
        /// Defaults to no rights. The owner-only constructor keeps this value, so that window gets
        /// only the F3 and Escape bindings in every view.
        /// </summary>
        private string accessRights = "NNNNN";

        /// <summary>
        /// Read from shared state when the window is created; the first constructor overwrites it
        /// with its user argument.
        /// </summary>
        private string userCode = (string)CommonHelpers.GetSharedValue("DataName");

        public RecordBrowserWindow(string user, string rights, string caption, string note, int id)
        {
            Owner = Application.Current.MainWindow;
            userCode = user;
            accessRights = rights;
            reportCaption = caption;
            reportId = id;
            // InitializeComponent must run before SetupViews, because SetupViews passes the
            // toolbars and buttons it creates into the views. The fields above are already
            // assigned, so the rights check sees the caller's string.
            InitializeComponent();
            SetupViews();
            // The window shows itself, so callers only need to construct it.
            Show();
        }

        /// <summary>
        /// Uses the userCode read from shared state and the all-'N' rights string.
        /// </summary>
        public RecordBrowserWindow(Window owner)
        {
            Owner = owner;
            InitializeComponent();
            SetupViews();
            Show();
        }

        /// <summary>
        /// Rights are read by index, so the string needs at least five characters. Positions 0, 1,
        /// 2 and 4 gate the Insert, Return (line view only), Delete and F9 bindings, and F3 and
        /// Escape are always added last. Example: "INIIN" gives both the master and line views
        /// Insert, Delete, F3 and Escape, with no Return or F9.
        /// </summary>
        private void SetupViews()
        {
            var masterShortcuts = new List<ShortcutBinding>();
            if (accessRights[0] == 'I')
            {
                masterShortcuts.Add(new ShortcutBinding
                {
                    Label = "افزودن",
                    TriggerKey = Key.Insert
                });
            }

            if (accessRights[2] == 'I')
            {
                masterShortcuts.Add(new ShortcutBinding
                {
                    Label = "حذف",
                    TriggerKey = Key.Delete
                });
            }

            if (accessRights[4] == 'I')
            {
                masterShortcuts.Add(new ShortcutBinding
                {
                    Label = "صفر کردن",
                    TriggerKey = Key.F9
                });
            }

            masterShortcuts.Add(new ShortcutBinding
            {
                Label = "گزارش",
                TriggerKey = Key.F3
            });
            masterShortcuts.Add(new ShortcutBinding
            {
                Label = "خروج",
                TriggerKey = Key.Escape
            });
            // The master bindings carry keys only; the line view is the only one whose bindings
            // are tied to on-screen buttons.
            masterView = new QueryView(this, connection, userCode, accessRights, "hm", mainToolbar, false, masterShortcuts);
            // The detail view gets F3 and Escape whatever the rights string holds.
            var detailShortcuts = new List<ShortcutBinding>
            {
                new ShortcutBinding
                {
                    Label = "گزارش",
                    TriggerKey = Key.F3
                },
                new ShortcutBinding
                {
                    Label = "خروج",
                    TriggerKey = Key.Escape
                }
            };
            detailView = new QueryView(this, connection, userCode, accessRights, "xz", secondaryToolbar, true, detailShortcuts);
            var lineShortcuts = new List<ShortcutBinding>();
            if (accessRights[0] == 'I')
            {
                lineShortcuts.Add(new ShortcutBinding
                {
                    Label = "افزودن",
                    TriggerButton = insertButton,
                    TriggerKey = Key.Insert
                });
            }

            if (accessRights[1] == 'I')
            {
                lineShortcuts.Add(new ShortcutBinding
                {
                    Label = "ویرایش",
                    TriggerButton = returnButton,
                    TriggerKey = Key.Return
                });
            }

            if (accessRights[2] == 'I')
            {
                lineShortcuts.Add(new ShortcutBinding
                {
                    Label = "حذف",
                    TriggerButton = deleteButton,
                    TriggerKey = Key.Delete
                });
            }

            if (accessRights[4] == 'I')
            {
                lineShortcuts.Add(new ShortcutBinding
                {
                    Label = "صفر کردن",
                    TriggerButton = lookupButton,
                    TriggerKey = Key.F9
                });
            }

            lineShortcuts.Add(new ShortcutBinding
            {
                Label = "گزارش",
                TriggerButton = searchButton,
                TriggerKey = Key.F3
            });
            lineShortcuts.Add(new ShortcutBinding
            {
                Label = "خروج",
                TriggerButton = escapeButton,
                TriggerKey = Key.Escape
            });
            lineView = new QueryView(this, connection, userCode, accessRights, "ds", detailToolbar, true, lineShortcuts);
            // Links are made only after all three views exist: master to detail to line, with each
            // child pointing back to its parent. HandleDeleteAction relies on this chain when it
            // reaches ChildViews[0].ChildViews[0].
            masterView.SetChildViews(new List<QueryView>
            {
                detailView
            });
            detailView.SetParent(masterView);
            detailView.SetChildViews(new List<QueryView>
            {
                lineView
            });
            lineView.SetParent(detailView);
        }

        /// <summary>
        /// When the pending action is Execute, runs the queued command and stops. Otherwise it
        /// opens RecordEditWindow10 for an insert, or in any other mode only when the selected
        /// "xcp" value is non-empty, so nothing opens on an empty selection. The editor is modeless
        /// and centred on the view's owner window.
        /// </summary>
        public static string HandleOpenAction(QueryView view)
        {
            if (view.PendingAction == EditMode.Execute)
            {
                // ScanIndex picks which entry of Actions runs, so it must be a valid index into
                // that collection.
                view.Actions[view.ScanIndex].Command.Handler(view);
                return string.Empty;
            }

            if (view.PendingAction == EditMode.Insert || view.GetSelectedValue("xcp") != string.Empty)
            {
                var editWindow = new RecordEditWindow10(view)
                {
                    Owner = view.OwnerWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                editWindow.Show();
            }

            return string.Empty;
        }

        /// <summary>
        /// Handles Execute the same way as HandleOpenAction. Insert opens the editor on the
        /// grandchild view after marking it Insert, and Delete asks for confirmation and then calls
        /// pub.sp_delete. Any other mode, or Delete with an empty "rid", does nothing.
        /// </summary>
        public static string HandleDeleteAction(QueryView view)
        {
            if (view.PendingAction == EditMode.Execute)
            {
                view.Actions[view.ScanIndex].Command.Handler(view);
                return string.Empty;
            }

            if (view.PendingAction == EditMode.Insert)
            {
                // Requires a child that itself has a child; with the chain built in SetupViews
                // this holds for the master view, whose grandchild is the line view.
                view.ChildViews[0].ChildViews[0].PendingAction = EditMode.Insert;
                new RecordEditWindow10(view.ChildViews[0].ChildViews[0])
                {
                    Owner = view.OwnerWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            }
            else if (view.PendingAction == EditMode.Delete && view.GetSelectedValue("rid") != string.Empty)
            {
                var strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));
                // The confirmation text is a localized format string filled with the selected
                // "icgr" value; declining leaves the data untouched.
                if (DialogService.ConfirmMessage(view.OwnerWindow, strings.Localize("sbbn"), string.Format(strings.Localize("zkod"), view.GetSelectedValue("icgr")), MessageIcon.Question))
                {
                    // Being static, the method fetches the shared connection itself instead of
                    // using the window's field.
                    var dbConnection = (MyConnect)CommonHelpers.GetSharedValue("sql");
                    var transaction = dbConnection.BeginTransaction();
                    // The key comes from this view's selected "rid" and "ln" from the child view's
                    // selection. A result of zero or more commits, and a negative result rolls
                    // back.
                    if (dbConnection.Execute("pub.sp_delete", new List<QueryParameter>
                        {
                            new QueryParameter
                            {
                                Name = "xcp",
                                Value = view.GetSelectedValue("rid")
                            },
                            new QueryParameter
                            {
                                Name = "ln",
                                Value = view.ChildViews[0].GetSelectedValue("ln")
                            }
                        }, transaction) >= 0)
                    {
                        // NeedsRefresh records whether the commit succeeded, and the grid reloads
                        // only in that case.
                        view.NeedsRefresh = dbConnection.Commit(transaction);
                        if (view.NeedsRefresh)
                        {
                            view.RefreshGrid();
                        }
                    }
                    else
                    {
                        dbConnection.Rollback(transaction);
                    }
                }
            }

            return string.Empty;
        }

        private void OpenRelatedButton_Click(object sender, RoutedEventArgs e)
        {
            // Set before the report window is built so it receives the view in Report mode; the
            // report window is modeless and owned by this window.
            masterView.PendingAction = EditMode.Report;
            new LedgerReportWindow(masterView)
            {
                Owner = this
            }.Show();
        }
    }
}
