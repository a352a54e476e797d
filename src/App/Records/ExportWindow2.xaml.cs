/*
 * Collects an export destination path and column choices, then hands both to ExportRunner.Export.
 * The path box starts with a string-table value, and an input prompt can replace it; the export
 * button passes the current path with twelve column check boxes in fixed order.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace App.Records
{
    public sealed partial class ExportWindow2 : BaseWindow
    {
        public ExportWindow2()
        {
            // Must run before PathTextBox is touched, because it creates the named XAML controls.
            this.InitializeComponent();
            this.PathTextBox.Text = StringTable.Get(-598083075);
        }
        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            string selectedPath = MessageDialog.PromptInput(this, this.PathTextBox.Text, StringTable.Get(-598083160), StringTable.Get(-598083161), true);
            // An empty reply leaves the current path in place; any other text replaces it.
            if (selectedPath != string.Empty)
            {
                this.PathTextBox.Text = selectedPath;
            }
        }
        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            // List order maps check boxes to columns 1 through 12; the path is passed unchecked.
            ExportRunner.Export(this, this.PathTextBox.Text, new List<CheckBox>
            {
                this.ExportColumn1CheckBox,
                this.ExportColumn2CheckBox,
                this.ExportColumn3CheckBox,
                this.ExportColumn4CheckBox,
                this.ExportColumn5CheckBox,
                this.ExportColumn6CheckBox,
                this.ExportColumn7CheckBox,
                this.ExportColumn8CheckBox,
                this.ExportColumn9CheckBox,
                this.ExportColumn10CheckBox,
                this.ExportColumn11CheckBox,
                this.ExportColumn12CheckBox
            });
        }
    }
}
