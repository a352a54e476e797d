public sealed class LayoutMetrics
{
    private string label;
    private int index;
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

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string b)
    {
        label = b;
    }

    public int GetIndex()
    {
        return index;
    }

    public void SetIndex(int b)
    {
        index = b;
    }

    public double GetValue1()
    {
        return value1;
    }

    public void SetValue1(double b)
    {
        value1 = b;
    }

    public double GetValue2()
    {
        return value2;
    }

    public void SetValue2(double b)
    {
        value2 = b;
    }

    public double GetValue3()
    {
        return value3;
    }

    public void SetValue3(double b)
    {
        value3 = b;
    }

    public double GetValue4()
    {
        return value4;
    }

    public void SetValue4(double b)
    {
        value4 = b;
    }

    public double GetValue5()
    {
        return value5;
    }

    public void SetValue5(double b)
    {
        value5 = b;
    }

    public double GetValue6()
    {
        return value6;
    }

    public void SetValue6(double b)
    {
        value6 = b;
    }

    public double GetValue7()
    {
        return value7;
    }

    public void SetValue7(double b)
    {
        value7 = b;
    }

    public double GetValue8()
    {
        return value8;
    }

    public void SetValue8(double b)
    {
        value8 = b;
    }

    public double GetValue9()
    {
        return value9;
    }

    public void SetValue9(double b)
    {
        value9 = b;
    }

    public double GetValue10()
    {
        return value10;
    }

    public void SetValue10(double b)
    {
        value10 = b;
    }

    public double GetValue11()
    {
        return value11;
    }

    public void SetValue11(double b)
    {
        value11 = b;
    }

    public double GetValue12()
    {
        return value12;
    }

    public void SetValue12(double b)
    {
        value12 = b;
    }
}
