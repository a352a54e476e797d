namespace App.Records
{
    /// <summary>Editor of a tariff: its code, rate and account (the command grid's add, change and delete).</summary>
    public sealed partial class PromptWindow34 : CodeTableWindow
    {
        public PromptWindow34(QueryView queryView)
        {
            InitializeComponent();
            SetupForm(queryView, StringTable.Get(-598094786),
                new[] { StringTable.Get(-598139511), StringTable.Get(-598142430), StringTable.Get(-598200461) },
                new[] { CodeLabel, RateLabel, AccountLabel },
                new[] { CodeBox, RateBox, AccountBox },
                ErrorPanel, SaveButton);
        }
    }
}
