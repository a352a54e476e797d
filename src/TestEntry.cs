/// <summary>
/// Stores a name, two flags, measurement records and two numbers that start at -1.
/// </summary>
internal sealed class TestEntry : ObjectBase
{
	private string testName;

	private bool isIncoming;

	private bool isProcessed;

	private MeasurementRecord[] values;

	private int orderNumber = -1;

	private int admissionNumber = -1;
}
