// How a period total of a report is worked out: not at all, or as the sum of each group's ratio.
public enum CalculationMode
{
    None,
    Ratio
}
