namespace App.Records
{
    /// <summary>
    /// A list report of the report collection: the query definition REPORTWINDOW17 (or the one that the
    /// menu row names), shown and printed; from a grid's command it takes the grid's selected row.
    /// </summary>
    public sealed class ReportWindow17 : ReportCollectionWindow
    {
        public ReportWindow17(string user, string rights, string report, string argument, int menu)
            : base(user, rights, report, StringTable.Get(-598098061))
        {
        }

        private ReportWindow17(QueryView source)
            : base(source, StringTable.Get(-598098061))
        {
        }

        public static string OpenReport(QueryView view)
        {
            new ReportWindow17(view);
            return string.Empty;
        }
    }
}
