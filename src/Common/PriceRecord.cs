global using ReportRecord = PriceRecord;

// One price line of a price report: label, unit, limits, scale and their notes.
public sealed class PriceRecord
{
    private string label = string.Empty;
    private string unit = string.Empty;
    private string note = string.Empty;
    private string source = string.Empty;
    private string category = string.Empty;
    private double minimum;
    private double maximum;
    private double scale;
    private double offset;

    public string GetLabel() => label;
    public void SetLabel(string value) => label = value ?? string.Empty;
    public string GetUnit() => unit;
    public void SetUnit(string value) => unit = value ?? string.Empty;
    public string GetNote() => note;
    public void SetNote(string value) => note = value ?? string.Empty;
    public string GetSource() => source;
    public void SetSource(string value) => source = value ?? string.Empty;
    public string GetCategory() => category;
    public void SetCategory(string value) => category = value ?? string.Empty;
    public double GetMinimum() => minimum;
    public void SetMinimum(double value) => minimum = value;
    public double GetMaximum() => maximum;
    public void SetMaximum(double value) => maximum = value;
    public double GetScale() => scale;
    public void SetScale(double value) => scale = value;
    public double GetOffset() => offset;
    public void SetOffset(double value) => offset = value;
}
