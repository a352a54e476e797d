namespace App.Records
{
    /// <summary>Editor of a main menu item: its number, code, title, prefix, signature, icon and picture (the command grid's add, change and delete).</summary>
    public sealed partial class PromptWindow01 : CodeTableWindow
    {
        public PromptWindow01(QueryView queryView)
        {
            InitializeComponent();
            SetupForm(queryView, "menu",
                new[] { StringTable.Get(-598144983), StringTable.Get(-598062507), StringTable.Get(-598144986), StringTable.Get(-598064486), StringTable.Get(-598062578), StringTable.Get(-598059350), StringTable.Get(-598059340) },
                new[] { IdLabel, CodeLabel, TitleLabel, PrefixLabel, SignatureLabel, IconLabel, ImageLabel },
                new[] { IdBox, CodeBox, TitleBox, PrefixBox, SignatureBox, IconBox, ImageBox },
                ErrorPanel, SaveButton);
        }
    }
}
