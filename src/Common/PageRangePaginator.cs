using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

// Prints only the pages of a print dialog's page range: it hands on the pages of the document's
// own paginator from the range's first page (1-based) to its last.
public sealed class PageRangePaginator : DocumentPaginator
{
    private readonly DocumentPaginator source;
    private readonly int first;
    private readonly int count;

    public PageRangePaginator(DocumentPaginator source, PageRange range)
    {
        this.source = source;
        source.ComputePageCount();
        first = Math.Max(range.PageFrom, 1) - 1;
        int last = Math.Min(range.PageTo, source.PageCount);
        count = Math.Max(0, last - first);
    }

    public override DocumentPage GetPage(int pageNumber) => source.GetPage(pageNumber + first);

    public override bool IsPageCountValid => true;

    public override int PageCount => count;

    public override Size PageSize
    {
        get => source.PageSize;
        set => source.PageSize = value;
    }

    public override IDocumentPaginatorSource Source => source.Source;
}
