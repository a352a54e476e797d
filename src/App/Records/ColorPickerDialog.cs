using ColorPicker;
using System;
using System.Windows;
using System.Windows.Controls;

namespace App.Records
{
    public sealed partial class ColorPickerDialog : Window
    {
        public ColorPickerDialog(DialogMode mode)
        {
            InitializeComponent();
            if (mode == DialogMode.Right)
            {
                Left = SystemParameters.PrimaryScreenWidth - Width;
                Top = (SystemParameters.PrimaryScreenHeight - Height) / 2.0;
            }
            else if (mode == DialogMode.Left)
            {
                Left = 0.0;
                Top = (SystemParameters.PrimaryScreenHeight - Height) / 2.0;
            }
            else if (mode == DialogMode.Center)
            {
                Left = (SystemParameters.PrimaryScreenWidth - Width) / 2.0;
                Top = (SystemParameters.PrimaryScreenHeight - Height) / 2.0;
            }

            OkButton.Click += OnOkClick;
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Color.ToString() yields "#AARRGGBB", so Substring(3, 6) keeps RRGGBB and drops
                // alpha; that hex is parsed base 16 and stored in Tag as a decimal string.
                Tag = Convert.ToInt32(StringTable.Get(-598031963) + ((PickerControlBase)ColorSquare).SelectedColor.ToString().Substring(3, 6), 16).ToString();
            }
            catch (Exception)
            {
                // An empty Tag marks that no color value was produced.
                Tag = "";
            }

            Close();
        }
    }
}
