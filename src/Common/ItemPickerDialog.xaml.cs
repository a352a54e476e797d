using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace App.Records
{
    /// <summary>
    /// Picks items for the event chosen in the view: the items whose name or caption holds the
    /// search text; Add writes a line for each picked item (code, name, quantity) into the event's
    /// note text (or its preview when the view has no note box).
    /// </summary>
    public sealed partial class ItemPickerDialog : BaseWindow
    {
        public sealed class Item
        {
            public string Code { get; set; }
            public string Name { get; set; }
            public string Caption { get; set; }
            public string Quantity { get; set; }
        }

        private readonly QueryView view;
        private readonly RichTextBox target;

        public ItemPickerDialog(QueryView view)
        {
            InitializeComponent();
            this.view = view;
            target = view.NoteTextBox ?? view.SqlTextBox;
            AddButton.IsEnabled = target != null;
            Title = Title + " " + view.GetSelectedValue("fldESAE");
            LoadItems(string.Empty);
        }

        private void LoadItems(string text)
        {
            List<Item> items = new List<Item>();
            Shared.MyQuery query = view.Connection.AddQuery(StringTable.Get(-598144969), new List<QueryParameter>
            {
                new QueryParameter { Name = StringTable.Get(-598180562), Value = "%" + text + "%" },
                new QueryParameter { Name = StringTable.Get(-598192388), Value = "%" + text + "%" }
            }, true);
            while (query.Status)
            {
                items.Add(new Item { Code = query.FieldGet(StringTable.Get(-598192960)), Name = query.FieldGet(StringTable.Get(-598180562)), Caption = query.FieldGet(StringTable.Get(-598192388)), Quantity = query.FieldGet(StringTable.Get(-598192743)) });
                query.Skip();
            }
            query.FreeQuery();
            ItemGrid.ItemsSource = items;
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            LoadItems(SearchBox.Text.Trim());
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            foreach (Item item in ItemGrid.SelectedItems)
            {
                target.Document.Blocks.Add(new Paragraph(new Run(item.Code + "\t" + item.Name + "\t" + item.Quantity)));
            }
            Close();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
