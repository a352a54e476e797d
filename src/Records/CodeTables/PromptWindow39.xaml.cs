namespace App.Records
{
    /// <summary>Editor of a report setting with its prompt: its code, title, details and prompt code (the command grid's add, change and delete).</summary>
    public sealed partial class PromptWindow39 : CodeTableWindow
    {
        public PromptWindow39(QueryView queryView)
        {
            InitializeComponent();
            SetupForm(queryView, StringTable.Get(-598142312),
                new[] { StringTable.Get(-598142214), StringTable.Get(-598188690), StringTable.Get(-598142325), StringTable.Get(-598050651) },
                new[] { CodeLabel, TitleLabel, DetailsLabel, PromptLabel },
                new[] { CodeBox, TitleBox, DetailsBox, PromptBox },
                ErrorPanel, SaveButton);
        }
    }
}
