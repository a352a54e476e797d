using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace App.Records
{
    /// <summary>
    /// Help for the program's parameters: every setting with its name, value and note; typing in the
    /// search box keeps the settings whose code, name or note holds the text.
    /// </summary>
    public sealed partial class HelpWindow : BaseWindow
    {
        public sealed class Parameter
        {
            public string Code { get; set; }
            public string Name { get; set; }
            public string Value { get; set; }
            public string Note { get; set; }
        }

        private readonly List<Parameter> parameters = new List<Parameter>();

        public HelpWindow()
        {
            InitializeComponent();
            Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
            Shared.MyQuery query = connection.AddQuery(StringTable.Get(-598024965) + "1 = 1 ORDER BY `" + StringTable.Get(-598145658) + "`", new List<QueryParameter>(), true);
            while (query.Status)
            {
                parameters.Add(new Parameter
                {
                    Code = query.FieldGet(StringTable.Get(-598145658)),
                    Name = query.FieldGet(StringTable.Get(-598146039)),
                    Value = query.FieldGet(StringTable.Get(-598145641)),
                    Note = query.FieldGet(StringTable.Get(-598145998))
                });
                query.Skip();
            }
            query.FreeQuery();
            ParameterGrid.ItemsSource = parameters;
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            string text = SearchBox.Text.Trim().ToLower();
            ParameterGrid.ItemsSource = text == string.Empty ? parameters : parameters.Where(p => (p.Code + " " + p.Name + " " + p.Note).ToLower().Contains(text)).ToList();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
