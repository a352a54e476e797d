/// <summary>The column kinds that MyConnect.CreateTable knows, as a table definition's columns name them.</summary>
public static class GeneralFunction
{
    public const string FN_AUTOINCREMENT = "autoincrement";
    public const string FN_SYNCID = "syncid";
    public const string FN_DECIMAL = "decimal";
    public const string FN_MONEY = "money";
    public const string FN_DATE = "date";
}
