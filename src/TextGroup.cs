/// <summary>
/// A plain holder of four public string fields with no behaviour.
/// </summary>
public sealed class TextGroup
{
 public string FirstText;

 public string SecondText;

 public string ThirdText;

 public string FourthText;
}
