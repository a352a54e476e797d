namespace App.Records
{
    /// <summary>Editor of an accrual type: its code and name (the command grid's add, change and delete).</summary>
    public sealed partial class RecordEditWindow36 : CodeTableWindow
    {
        public RecordEditWindow36(QueryView queryView)
        {
            InitializeComponent();
            SetupForm(queryView, StringTable.Get(-598097650),
                new[] { StringTable.Get(-598097637), StringTable.Get(-598097623) },
                new[] { CodeLabel, NameLabel },
                new[] { CodeBox, NameBox },
                ErrorPanel, SaveButton);
        }
    }
}
