/*
 * Hosts a searchable record grid built on QueryView, with Delete, F9, F3 and Escape each bound to
 * a button. The static RunCommand either runs the command of the pending action or, after the user
 * confirms, executes one fixed statement in a transaction and refreshes the grid if the commit
 * succeeds. RefreshInput copies one column of the selected row into the search box.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;

namespace App.Records;

public sealed partial class OrderEntryWindow : BaseWindow
{
    #region private

    private readonly string screenName;
    private readonly string screenCode;
    private readonly string topic;
    private readonly int editFlags;
    private QueryView view;

    private readonly CommonHelpers helpers = new CommonHelpers();
    private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
    private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

    #endregion

    /// <summary>
    /// Stores the screen identifiers and flags and ignores parameters. The view is built before
    /// Show so the grid exists when the window first appears.
    /// </summary>
    public OrderEntryWindow(string screen, string code, string subject, string parameters, int flags)
    {
        Owner = Application.Current.MainWindow;
        InitializeComponent();
        screenName = screen;
        screenCode = code;
        topic = subject;
        editFlags = flags;
        InitializeView();
        Show();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Selects the first row once the window has loaded.
        GridHost.RecordGrid.SelectRow(0);
    }

    private void InitializeView()
    {
        // Each entry pairs a label with a button and the key that triggers it.
        var shortcuts =
        new List<ShortcutBinding>
        {
            new()
            {
                Label = StringTable.Get(-598083697),
                TriggerButton = DeleteButton,
                TriggerKey = Key.Delete
            },
            new()
            {
                Label = StringTable.Get(-598083687),
                TriggerButton = F9Button,
                TriggerKey = Key.F9
            },
            new()
            {
                Label = StringTable.Get(-598083533),
                TriggerButton = F3Button,
                TriggerKey = Key.F3
            },
            new()
            {
                Label = StringTable.Get(-598083379),
                TriggerButton = EscapeButton,
                TriggerKey = Key.Escape
            }
        };
        view = new QueryView(
         this,
         connection,
         screenName,
         screenCode,
         topic,
         GridHost,
         false,
         shortcuts
        )
        {
            SearchBox = InputBox
        };
        // The Delete and F9 buttons are disabled when the view defines no action of the matching
        // mode.
        if (view.FindIndexByMode(EditMode.Delete) < 0)
            DeleteButton.IsEnabled = false;

        if (view.FindIndexByMode(EditMode.Execute) < 0)
            F9Button.IsEnabled = false;

        Title = view.GetTitle();
    }

    static public void RefreshInput(QueryView view)
    {
        // Replaces the search text with one column value of the selected row.
        view.SearchBox.Text = view.GetSelectedValue(StringTable.Get(-598129875));
    }

    /// <summary>
    /// Carries out the view's pending action and always returns an empty string.
    /// </summary>
    static public string RunCommand(QueryView view)
    {
        switch (view.PendingAction)
        {
            case EditMode.Execute:
            {
                // Runs the command of the action at ScanIndex, passing the view itself.
                view.Actions[view.ScanIndex].Command.Run(view);
                break;
            }
            default:
            {
                // If the selected row has no value in that column, nothing is done and no
                // confirmation is shown.
                if (view.GetSelectedValue(StringTable.Get(-598129823)) == string.Empty)
                    break;

                var localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
                if (DialogService.ConfirmMessage(view.OwnerWindow, localizer.Localize(StringTable.Get(-598162429)), localizer.Localize(StringTable.Get(-598062385)), MessageIcon.Question))
                {
                    var db = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
                    var transaction = db.BeginTransaction();
                    // The statement runs with an empty parameter list. A result of 0 or more
                    // counts as success; NeedsRefresh then records whether the commit succeeded,
                    // and any other result rolls back.
                    if (db.Execute(StringTable.Get(-598062384), new List<QueryParameter>(), transaction) >= 0)
                    {
                        view.NeedsRefresh = db.Commit(transaction);
                        if (view.NeedsRefresh)
                            view.RefreshGrid();
                    }
                    else
                        db.Rollback(transaction);
                }

                break;
            }
        }
        return string.Empty;
    }
}
