/// <summary>
/// Holds a name, readable and writable as a property, and a double amount read and written through
/// a pair of methods.
/// </summary>
public sealed class Amount
{
    private string name;
    private double amount;

    public Amount()
    {
    }

    public string Name
    {
        get
        {
            return this.name;
        }
        set
        {
            this.name = value;
        }
    }

    public double GetAmount()
    {
        return this.amount;
    }

    public void SetAmount(double b)
    {
        this.amount = b;
    }
}
