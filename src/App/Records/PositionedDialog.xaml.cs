/*
 * Places a font-picking window on the primary screen by mode, then closes it with the picker's
 * selected font name in Tag on OK click or font-list double-click.
 */
using System.Windows;

#pragma warning disable 1591

namespace App.Records
{
    public sealed partial class PositionedDialog : Window
    {
        public PositionedDialog(DialogMode mode)
        {
            InitializeComponent();

            // Offsets use Width and Height as set by InitializeComponent; each placed mode centers
            // vertically, others leave Left and Top untouched.
            switch (mode)
            {
                case DialogMode.Right: // right
                    // A 400-wide window on a 1920-wide screen gets Left 1520, touching the right
                    // edge.
                    this.Left = SystemParameters.PrimaryScreenWidth - this.Width;
                    this.Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;
                    break;
                case DialogMode.Left: // left
                    this.Left = 0;
                    this.Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;
                    break;
                case DialogMode.Center: // center
                    this.Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2; ;
                    this.Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;
                    break;
                default:
                    break;
            }

            this.picker.FontList.MouseDoubleClick += Accept;
            this.okButton.Click += Accept;
        }

        private void Accept(object sender, RoutedEventArgs e)
        { // Ok
            this.Tag = (picker.GetSelectedFontName());
            this.Close();
        }
        /// <summary>
        /// This overload matches MouseDoubleClick's handler signature.
        /// </summary>
        private void Accept(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.Tag = (picker.GetSelectedFontName());
            this.Close();
        }
    }
}
