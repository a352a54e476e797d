// One line of a filled report template: the template field it fills (Id) and its text.
public sealed class ReportRow2
{
    public string Id { get; set; } = string.Empty;

    public string Value { get; private set; } = string.Empty;

    public void SetValue(string value)
    {
        Value = value ?? string.Empty;
    }

}
