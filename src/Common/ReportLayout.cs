using System.Collections.Generic;

/// <summary>The running page layout of a printed report: the current row and line height on the page,
/// the page size and number, the header texts and fields, the columns and the text styles that the
/// report's printer draws the page header and the rows with.</summary>
public sealed class ReportLayout
{
    private List<LabelLayout> headerLabels = new List<LabelLayout>();

    public double Row { get; set; }

    public double LineHeight { get; set; }

    public double PageWidth { get; set; }

    public double PageHeight { get; set; }

    public int PageIndex { get; set; }

    public int PageNumber { get => PageIndex; set => PageIndex = value; }

    public string Title { get; set; }

    public string Subtitle { get; set; }

    public string Reference { get; set; }

    public string DateText { get; set; }

    public string PageText { get; set; }

    public string HeaderTitle { get => Title; set => Title = value; }

    public string HeaderSubtitle { get => Reference; set => Reference = value; }

    public string HeaderCaption { get => Subtitle; set => Subtitle = value; }

    public string HeaderDate { get => DateText; set => DateText = value; }

    public int HeaderRows { get; set; }

    public List<LabelLayout> HeaderFields { get => headerLabels; set => headerLabels = value; }

    public List<LabelInfo2> Columns { get; set; } = new List<LabelInfo2>();

    public TextStyle TitleStyle { get; set; }

    public TextStyle LabelStyle { get; set; }

    public TextStyle ValueStyle { get; set; }

    public TextStyle SmallStyle { get; set; }

    public TextStyle HeaderStyle { get => LabelStyle; set => LabelStyle = value; }

    public TextStyle BoldStyle { get => LabelStyle; set => LabelStyle = value; }

    public TextStyle BodyStyle { get => ValueStyle; set => ValueStyle = value; }

    public double GetLineHeight() { return LineHeight; }

    public void SetLineHeight(double value) { LineHeight = value; }

    public double GetPageWidth() { return PageWidth; }

    public void SetPageWidth(double value) { PageWidth = value; }

    public double GetPageHeight() { return PageHeight; }

    public void SetPageHeight(double value) { PageHeight = value; }

    public int GetPageIndex() { return PageIndex; }

    public void SetPageIndex(int value) { PageIndex = value; }

    public string GetPageInfo() { return PageText; }

    public void SetPageText(string value) { PageText = value; }

    public void SetTitle(string value) { Title = value; }

    public void SetSubtitle(string value) { Subtitle = value; }

    public void SetCode(string value) { Reference = value; }

    public void SetDateText(string value) { DateText = value; }

    public void SetHeaderRows(int value) { HeaderRows = value; }

    public List<LabelLayout> GetHeaderLabels() { return headerLabels; }

    public void SetHeaderLabels(List<LabelLayout> value) { headerLabels = value; }

    public void SetColumns(List<LabelInfo2> value) { Columns = value; }
}
