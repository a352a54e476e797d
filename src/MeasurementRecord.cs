/// <summary>
/// Holds one measurement's label, comment and six double values as separate mutable fields, each
/// read and written only through its own Get/Set pair.
/// </summary>
public sealed class MeasurementRecord
{
	private string label;
	private double minimum;
	private double maximum;
	private double lower;
	private double upper;
	private double threshold;
	private double tolerance;
	private string comment;
	/// <summary>
	/// Strings start as null and every double as 0.0 until its setter runs.
	/// </summary>
	public MeasurementRecord()
	{
	}
	public string GetLabel()
	{
		return label;
	}
	public void SetLabel(string value)
	{
		label = value;
	}
	public double GetMinimum()
	{
		return minimum;
	}
	public void SetMinimum(double value)
	{
		minimum = value;
	}
	public double GetMaximum()
	{
		return maximum;
	}
	public void SetMaximum(double value)
	{
		maximum = value;
	}
	public double GetLower()
	{
		return lower;
	}
	/// <summary>
	/// Setters store values as given, so nothing here keeps lower at or below upper, or minimum at
	/// or below maximum.
	/// </summary>
	public void SetLower(double value)
	{
		lower = value;
	}
	public double GetUpper()
	{
		return upper;
	}
	public void SetUpper(double value)
	{
		upper = value;
	}
	public double GetThreshold()
	{
		return threshold;
	}
	public void SetThreshold(double value)
	{
		threshold = value;
	}
	public double GetTolerance()
	{
		return tolerance;
	}
	public void SetTolerance(double value)
	{
		tolerance = value;
	}
	public string GetComment()
	{
		return comment;
	}
	public void SetComment(string value)
	{
		comment = value;
	}
}
