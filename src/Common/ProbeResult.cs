// One selectable item of a report's item list (id, names, weight) and whether it is checked.
public sealed class ProbeResult
{
    private double weight;

    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Section { get; set; } = string.Empty;
    public string Caption { get; set; } = string.Empty;
    public string Group { get; set; } = string.Empty;
    public string Method { get; set; } = string.Empty;
    public string Source { get; set; } = string.Empty;
    public bool Checked { get; set; }

    public double GetWeight() => weight;

    public void SetWeight(double value)
    {
        weight = value;
    }
}
