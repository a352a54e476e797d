using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;

namespace App.Records
{
    /// <summary>
    /// Picks a row of a lookup: the grid of the query definition named by the lookup (as the grid
    /// windows show it, read-only), and on Return, double click or OK the chosen row's fields go
    /// into the controls that the caller gave. Tag holds the first field's value (empty when cancelled).
    /// </summary>
    public partial class LookupDialog : BaseWindow
    {
        private readonly List<DialogField> fields;

        private readonly QueryView view;

        // The grid's view: after the dialog closes its definitions hold the chosen row's fields.
        public QueryView Query => view;

        public LookupDialog(string name, List<DialogField> fields, DialogMode mode)
            : this(name, fields, string.Empty, mode)
        {
        }

        public LookupDialog(string name, List<string> names, TextBox target)
            : this(name, names, string.Empty, target, DialogMode.Owner)
        {
        }

        public LookupDialog(string name, List<string> names, TextBox target, DialogMode mode)
            : this(name, names, string.Empty, target, mode)
        {
        }

        public LookupDialog(string name, List<string> names, string filter, TextBox target, DialogMode mode)
            : this(name, ToFields(names, target), filter, mode)
        {
        }

        public LookupDialog(string name, List<DialogField> fields, string filter, DialogMode mode)
        {
            InitializeComponent();
            this.fields = fields;
            Tag = string.Empty;
            Place(mode);
            List<ShortcutBinding> bindings = new List<ShortcutBinding>
            {
                new ShortcutBinding { Label = string.Empty, TriggerKey = Key.Return, Command = new ActionCommand { Execute = Choose, Mode = EditMode.Browse } },
            };
            // Only looking is allowed: no insert, change or delete rights, the fifth (view) right set.
            string rights = string.Empty.PadLeft(4, '-') + StringTable.Get(-598180542);
            MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598084335));
            view = new QueryView(this, connection, name, rights, name, Navigator, true, bindings, filter);
            Title = view.GetTitle();
        }

        // A list of field names with one target: the first field goes into the target.
        private static List<DialogField> ToFields(List<string> names, TextBox target)
        {
            List<DialogField> list = new List<DialogField>();
            if (names.Count > 0)
            {
                list.Add(new DialogField { FieldName = names[0], Target = target });
            }
            return list;
        }

        private void Place(DialogMode mode)
        {
            if (mode == DialogMode.Left)
            {
                WindowStartupLocation = WindowStartupLocation.Manual;
                Left = 0;
                Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;
            }
            else if (mode == DialogMode.Right)
            {
                WindowStartupLocation = WindowStartupLocation.Manual;
                Left = SystemParameters.PrimaryScreenWidth - Width;
                Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;
            }
            else if (mode == DialogMode.Center)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private string Choose(QueryView source)
        {
            if (source.GetSelectedIndex() < 0)
            {
                return string.Empty;
            }
            bool first = true;
            foreach (DialogField field in fields)
            {
                string value = source.GetSelectedValue(field.FieldName);
                if (field.Target is TextBox box)
                {
                    box.Text = value;
                }
                else if (field.Target is ComboBox combo)
                {
                    combo.Text = value;
                }
                else if (field.Target is ContentControl content)
                {
                    content.Content = value;
                }
                if (first)
                {
                    Tag = value;
                    first = false;
                }
            }
            Close();
            return string.Empty;
        }

        private void SelectButton_Click(object sender, RoutedEventArgs e)
        {
            Choose(view);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Tag = string.Empty;
            Close();
        }
    }
}
