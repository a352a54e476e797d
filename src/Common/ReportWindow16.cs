namespace App.Records
{
    /// <summary>
    /// A list report of the report collection: the query definition REPORTWINDOW16 (or the one that the
    /// menu row names), shown and printed; from a grid's command it takes the grid's selected row.
    /// </summary>
    public sealed class ReportWindow16 : ReportCollectionWindow
    {
        public ReportWindow16(string user, string rights, string report, string argument, int menu)
            : base(user, rights, report, StringTable.Get(-598105337))
        {
        }

        private ReportWindow16(QueryView source)
            : base(source, StringTable.Get(-598105337))
        {
        }

        public static string OpenReport(QueryView view)
        {
            new ReportWindow16(view);
            return string.Empty;
        }
    }
}
