using App.Records;
using System.Windows;

/// <summary>
/// The list commands of the record editors that take the list they edit: OpenEditorNN opens the
/// editor for the list's current row in the list's pending mode (add, change, view),
/// RunActionNN / RunSpecialNN run the print (F9) and own commands of those lists.
/// </summary>
public static class DocumentWindow
{
    // Opens the editor for the list's row when the list adds or when a row is selected
    static string OpenFor(QueryView query, string key, System.Func<QueryView, Window> create)
    {
        if (query.PendingAction == EditMode.Action)
        {
            query.Actions[query.ScanIndex].Command.cah.Invoke(query);
        }
        else if (query.PendingAction == EditMode.Insert || query.GetSelectedValue(key) != string.Empty)
        {
            Window editor = create(query);
            editor.Owner = query.OwnerWindow;
            editor.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            editor.Show();
        }
        return string.Empty;
    }

    // Opens an editor that takes the row's keys and the mode instead of the list
    static string OpenWithKeys(QueryView query, Window editor)
    {
        editor.Owner = query.OwnerWindow;
        editor.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        editor.Show();
        return string.Empty;
    }

    public static string OpenEditor01(QueryView query) => OpenFor(query, StringTable.Get(-598192244), q => new RecordEditWindow14(q));
    public static string OpenEditor02(QueryView query) => OpenFor(query, StringTable.Get(-598119135), q => new RecordEditWindow24(q));
    public static string OpenEditor03(QueryView query) => OpenFor(query, StringTable.Get(-598200387), q => new RecordEditWindow22(q));
    public static string OpenEditor04(QueryView query) => OpenFor(query, StringTable.Get(-598200595), q => new RecordEditWindow21(q));
    public static string OpenEditor05(QueryView query) => OpenFor(query, StringTable.Get(-598192230), q => new RecordEditorWindow5(q));
    public static string OpenEditor06(QueryView query) => OpenFor(query, StringTable.Get(-598116024), q => new RecordEditorWindow4(q));
    public static string OpenEditor07(QueryView query) => OpenFor(query, "a038Abog", q => new BookingEditWindow(q));
    public static string OpenEditor08(QueryView query) => OpenFor(query, StringTable.Get(-598122264), q => new DetailedRecordEditWindow(q));
    public static string OpenEditor09(QueryView query) => OpenFor(query, StringTable.Get(-598195073), q => new EntryWindow(q));
    public static string OpenEditor10(QueryView query) => OpenFor(query, StringTable.Get(-598200970), q => new RecordEditWindow33(q));
    public static string OpenEditor11(QueryView query) => OpenFor(query, StringTable.Get(-598193830), q => new TimesheetWindow(q));

    // Survey of a hospital (SurveyHospital) for a period (SurveyMaster)
    public static string OpenEditor12(QueryView query) => OpenWithKeys(query,
        new RecordEditWindow18(query.GetSelectedValue(StringTable.Get(-598166094)), query.GetSelectedValue(StringTable.Get(-598166464)), query.PendingAction));

    // Event by code, period, group and category
    public static string OpenEditor13(QueryView query) => OpenWithKeys(query,
        new RecordEditPage(query.GetSelectedValue(StringTable.Get(-598198701)), query.GetSelectedValue(StringTable.Get(-598198687)), query.GetSelectedValue(StringTable.Get(-598157150)), query.GetSelectedValue(StringTable.Get(-598198657)), query.PendingAction));

    // Exports the slips of the period's month
    public static string RunAction02(QueryView query) => OpenWithKeys(query, new ExportWindow4(query));

    // Dosage settings of the list's group
    public static string RunAction03(QueryView query) => OpenWithKeys(query, new PathSettingsWindow(query));

    // Lists that have no report of their own search their rows, like the other lists
    public static string RunAction01(QueryView query) => CommandWindow.CommitChanges(query);
    public static string RunAction04(QueryView query) => CommandWindow.CommitChanges(query);
    public static string RunAction05(QueryView query) => CommandWindow.CommitChanges(query);
    public static string RunAction06(QueryView query) => CommandWindow.CommitChanges(query);

    // Copies a month of the period to another month (the window shows itself)
    public static string RunSpecial01(QueryView query)
    {
        new MonthCopyWindow(query);
        return string.Empty;
    }

    // Posts the month's rows and refreshes the list
    public static string RunSpecial02(QueryView query) => OpenWithKeys(query, new MonthlyPostingWindow(query));
}
