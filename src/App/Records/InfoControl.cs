using System.Windows;
using System.Windows.Controls;

namespace App.Records
{
    public sealed partial class InfoControl : UserControl
    {
        public InfoControl()
            => InitializeComponent();

        public TextBlock MessageText => statusLabel;
    }
}
