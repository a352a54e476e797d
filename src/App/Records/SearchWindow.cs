using App.Records;
using OxyPlot.Axes;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using static System.Collections.Specialized.BitVector32;

namespace App.Records
{
    public sealed partial class SearchWindow : BaseWindow
    {
        CommonHelpers helpers = new CommonHelpers();
        public SearchWindow(string content, bool option)
        {
            InitializeComponent();
            DialogService.LoadRichText(this, DocumentBox, content, option);
        }

        void FindButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                XpsDocumentBuilder builder = new XpsDocumentBuilder(this, this.Title, PageOrientation3.Portrait, PageOrientation2.Left, null, Alignment.Left, 195d, string.Empty, string.Empty);
                builder.WriteRichText(DocumentBox);
                builder.WriteDocument();
                builder.CloseDocument();
                builder.ShowWindowMaximized(new XpsViewerWindow(builder.GetOutputPath(), builder, this, Alignment.Left, true), Alignment.Left);
            }
            catch
            {
            }
        }

        public TextRange FindText(TextRange range, string searchText)
        {
            int index = range.Text.IndexOf(searchText, StringComparison.OrdinalIgnoreCase);
            if (index < 0) { return null; }
            //Get the begin word 
            TextPointer start = GetPositionAtTextOffset(range.Start, index);
            return new TextRange(start, GetPositionAtTextOffset(start, searchText.Length));
        }

        TextPointer GetPositionAtTextOffset(TextPointer position, int offset)
        {
            while (position != null)
            {
                if (position.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                {
                    int runLength = position.GetTextRunLength(LogicalDirection.Forward);
                    if (offset <= runLength)
                    {
                        return position.GetPositionAtOffset(offset);
                    }

                    offset -= runLength;
                }

                TextPointer next = position.GetNextContextPosition(LogicalDirection.Forward);
                if (next == null) { return position; }
                position = next;
            }

            return position;
        }

        void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        void SearchBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                try
                {
                    TextRange documentRange = new TextRange(DocumentBox.Document.ContentStart, DocumentBox.Document.ContentEnd);
                    TextRange found = FindText(documentRange, SearchBox.Text);
                    if (found != null)
                    {
                        DocumentBox.CaretPosition = found.Start;
                        DocumentBox.Focus();
                    }
                }
                catch
                {
                }
            }
        }
    }
}
