using System.Windows.Controls;

// The controls of one day line of the timesheet window: the day, whether it was worked, the
// kind of day, start and end time, hours and the line's summary.
public sealed class DayRow
{
    public TextBlock sp;
    public CheckBox sq;
    public ComboBox sr;
    public TextBox ss;
    public TextBox st;
    public TextBox su;
    public TextBlock sv;
}
