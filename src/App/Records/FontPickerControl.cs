using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace App.Records
{
    public sealed partial class FontPickerControl : UserControl
    {
        private IEnumerable<FontFamily> fontFamilies;
        public FontPickerControl()
        {
            InitializeComponent();
            fontFamilies = Fonts.SystemFontFamilies;
            _ = FontList.ItemsSource = fontFamilies;
        }

        /// <summary>
        /// Indexes match because FontList shows this same sequence; with nothing chosen,
        /// SelectedIndex is -1 and ElementAt throws.
        /// </summary>
        public string GetSelectedFontName() => fontFamilies.ElementAt(FontList.SelectedIndex).Source;
    }
}
