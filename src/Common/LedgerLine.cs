/// <summary>A ledger line that the posting window compares and carries: account (Title), description
/// (Subtitle), reference (Footer) and its amounts.</summary>
public sealed class LedgerLine
{
    public string Title { get; set; }

    public string Subtitle { get; set; }

    public string Footer { get; set; }

    public double PageWidth { get; set; }

    public double PageHeight { get; set; }

    public double MarginWidth { get; set; }

    public double MarginHeight { get; set; }
}
