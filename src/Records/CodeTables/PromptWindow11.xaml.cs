namespace App.Records
{
    /// <summary>Editor of a job title: its code and position (the command grid's add, change and delete).</summary>
    public sealed partial class PromptWindow11 : CodeTableWindow
    {
        public PromptWindow11(QueryView queryView)
        {
            InitializeComponent();
            SetupForm(queryView, StringTable.Get(-598205367),
                new[] { StringTable.Get(-598205037), StringTable.Get(-598205374) },
                new[] { CodeLabel, PositionLabel },
                new[] { CodeBox, PositionBox },
                ErrorPanel, SaveButton);
        }
    }
}
