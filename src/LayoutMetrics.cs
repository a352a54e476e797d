/// <summary>
/// Stores a labelled set of figures, one integer and twelve doubles. Each figure is read by a
/// parameterless method and written by a same-named overload that takes the new value. No method
/// computes anything, so every figure, including Net, Payable and Total, is whatever a caller last
/// stored, and unset figures read as zero.
/// </summary>
public sealed class LayoutMetrics
{
    private string label;
    /// <summary>
    /// Backs the Count pair, so Count returns a stored number, not a tally of anything.
    /// </summary>
    private int index;
    /// <summary>
    /// The twelve doubles back the amount pairs in order, from Gross (value1) to Total (value12).
    /// </summary>
    private double value1;
    private double value2;
    private double value3;
    private double value4;
    private double value5;
    private double value6;
    private double value7;
    private double value8;
    private double value9;
    private double value10;
    private double value11;
    private double value12;

    public LayoutMetrics()
    {
    }

    public string Name()
    {
        return label;
    }

    public void Name(string b)
    {
        label = b;
    }

    public int Count()
    {
        return index;
    }

    public void Count(int b)
    {
        index = b;
    }

    public double Gross()
    {
        return value1;
    }

    public void Gross(double b)
    {
        value1 = b;
    }

    public double Deductions()
    {
        return value2;
    }

    public void Deductions(double b)
    {
        value2 = b;
    }

    public double Adjustments()
    {
        return value3;
    }

    public void Adjustments(double b)
    {
        value3 = b;
    }

    public double OtherIncome()
    {
        return value4;
    }

    public void OtherIncome(double b)
    {
        value4 = b;
    }

    public double OtherDeductions()
    {
        return value5;
    }

    public void OtherDeductions(double b)
    {
        value5 = b;
    }

    public double Withholdings()
    {
        return value6;
    }

    public void Withholdings(double b)
    {
        value6 = b;
    }

    /// <summary>
    /// Returns the stored value only; it is not derived from Gross, Deductions or Withholdings.
    /// </summary>
    public double Net()
    {
        return value7;
    }

    public void Net(double b)
    {
        value7 = b;
    }

    public double Allowances()
    {
        return value8;
    }

    public void Allowances(double b)
    {
        value8 = b;
    }

    public double Advances()
    {
        return value9;
    }

    public void Advances(double b)
    {
        value9 = b;
    }

    public double Additions()
    {
        return value10;
    }

    public void Additions(double b)
    {
        value10 = b;
    }

    public double Payable()
    {
        return value11;
    }

    public void Payable(double b)
    {
        value11 = b;
    }

    /// <summary>
    /// Like Net, this is not a sum of the other figures.
    /// </summary>
    public double Total()
    {
        return value12;
    }

    public void Total(double b)
    {
        value12 = b;
    }
}
