namespace App.Records
{
    /// <summary>Editor of a pay type: its code and name (the command grid's add, change and delete).</summary>
    public sealed partial class PromptWindow06 : CodeTableWindow
    {
        public PromptWindow06(QueryView queryView)
        {
            InitializeComponent();
            SetupForm(queryView, StringTable.Get(-598205875),
                new[] { StringTable.Get(-598205882), StringTable.Get(-598192843) },
                new[] { CodeLabel, NameLabel },
                new[] { CodeBox, NameBox },
                ErrorPanel, SaveButton);
        }
    }
}
