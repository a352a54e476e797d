// The amount of one month (named by its number) in a monthly chart.
public sealed class MonthlyValue
{
    private double amount;

    public string Name { get; set; } = string.Empty;

    public double GetAmount() => amount;

    public void SetAmount(double value) => amount = value;
}
