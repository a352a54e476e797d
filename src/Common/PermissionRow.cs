/// <summary>
/// One folder right of an account in the password form: the folder's path, file and code, its
/// code name and description, and the five rights (read, write, delete, execute, admin) that
/// the form stores as a five-letter "o"/"-" mask.
/// </summary>
public class PermissionRow
{
    private string codeName = string.Empty;
    private string description = string.Empty;

    // Path of the folder.
    public string l1lilliIililI { get; set; }

    // File name of the folder.
    public string ii1i1i1IIlll { get; set; }

    // Code of the folder.
    public string I1iIil1Il1II { get; set; }

    // Read right.
    public bool l11iIIlIi1iI1 { get; set; }

    // Write right.
    public bool l1IllliilI1li { get; set; }

    // Delete right.
    public bool iilIIiiiliIl { get; set; }

    // Execute right.
    public bool IiIIIiIi11lI { get; set; }

    // Admin right.
    public bool IllliIiiilli { get; set; }

    // Sets the code name.
    public void cuj(string value) { codeName = value ?? string.Empty; }

    // Sets the description.
    public void cul(string value) { description = value ?? string.Empty; }

    // The list shows the row as its code name, its description and its rights mask.
    public override string ToString()
    {
        string rights = (l11iIIlIi1iI1 ? "o" : "-") + (l1IllliilI1li ? "o" : "-") + (iilIIiiiliIl ? "o" : "-")
            + (IiIIIiIi11lI ? "o" : "-") + (IllliIiiilli ? "o" : "-");
        return codeName + " " + description + " " + rights;
    }
}
