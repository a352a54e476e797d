namespace App.Records
{
    /// <summary>Editor of a shift: its code, title, details, start, end, absence and note (the command grid's add, change and delete).</summary>
    public sealed partial class PromptWindow16 : CodeTableWindow
    {
        public PromptWindow16(QueryView queryView)
        {
            InitializeComponent();
            SetupForm(queryView, "shifts",
                new[] { StringTable.Get(-598141427), StringTable.Get(-598188690), StringTable.Get(-598142325), StringTable.Get(-598142456), StringTable.Get(-598142458), StringTable.Get(-598148224), StringTable.Get(-598192977) },
                new[] { CodeLabel, TitleLabel, DetailsLabel, StartLabel, EndLabel, AbsenceLabel, NoteLabel },
                new[] { CodeBox, TitleBox, DetailsBox, StartBox, EndBox, AbsenceBox, NoteBox },
                ErrorPanel, SaveButton);
        }
    }
}
