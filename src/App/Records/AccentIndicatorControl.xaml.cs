/*
 * WPF user control with no behavior of its own; its visual content comes entirely from its XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Security;

namespace App.Records
{
    /// <summary>
    /// Interaction logic for AccentIndicatorControl.xaml
    /// </summary>
    public sealed partial class AccentIndicatorControl : UserControl
    {
        public AccentIndicatorControl()
        {
            // Loads the control's XAML content; without this call the control would display
            // nothing.
            InitializeComponent();
        }
    }
}
