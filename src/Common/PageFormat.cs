// The paper of a page writer's document: always an A4 sheet, under the names its callers use.
public enum PageFormat
{
    A4,
    Default = A4,
    Standard = A4,
    Pdf = A4
}
