global using DataCell = DetailColumn;

using System.Windows;

// One text of a report page's detail header: its text, alignment, left and right edge (mm),
// style, and the header line it stands on.
public sealed class DetailColumn
{
    public string Desc { get; set; } = string.Empty;

    public TextAlignment Alignment { get; set; } = TextAlignment.Left;

    public double Left { get; set; }

    public double Width { get; set; }

    public TextStyle Style { get; set; }

    public int Order { get; set; }

    public TextStyle bzj { get => Style; set => Style = value; }

    public void SetAlignment(TextAlignment value) => Alignment = value;

    public void SetWidth(double value) => Width = value;

    public void SetRight(double value) => SetWidth(value);

    public void SetIndex(int value) => Order = value;

    public void SetLine(int value) => SetIndex(value);

    public void bzk(TextAlignment value) => SetAlignment(value);

    public void bzk(double value) => SetWidth(value);

    public void bzk(int value) => SetIndex(value);
}
