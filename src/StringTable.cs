/// <summary>
/// Stand-in for the program's string table. The program's own strings (texts, SQL, field names,
/// keys) are hidden behind these ids and are not decoded here, so every id gives one fixed
/// placeholder; a job that needs a hidden string stops there.
/// </summary>
public static class StringTable
{
    private const string Placeholder = "(hidden)";

    public static string Get(int id) => Placeholder;

    public static string akd(int id) => Get(id);

    public static string GetString(int id) => Get(id);

    public static string ChangeStringIndex(int id) => Get(id);
}
