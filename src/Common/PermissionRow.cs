// One program entry of a user's rights: its code, name, description, path and file, and the
// read, write, delete, execute and admin rights (stored as five "o"/"-" marks).
public sealed class PermissionRow
{
    private string name = string.Empty;
    private string description = string.Empty;

    public string I1iIil1Il1II { get; set; } = string.Empty;
    public string l1lilliIililI { get; set; } = string.Empty;
    public string ii1i1i1IIlll { get; set; } = string.Empty;
    public bool l11iIIlIi1iI1 { get; set; }
    public bool l1IllliilI1li { get; set; }
    public bool iilIIiiiliIl { get; set; }
    public bool IiIIIiIi11lI { get; set; }
    public bool IllliIiiilli { get; set; }

    public void cuj(string value) => name = value ?? string.Empty;

    public void cul(string value) => description = value ?? string.Empty;
}
