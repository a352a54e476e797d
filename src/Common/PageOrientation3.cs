// The paper a report is printed on.
public enum PageOrientation3
{
    A4,
    Portrait = A4,
    Default = A4
}
