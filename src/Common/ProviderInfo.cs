/// <summary>An OleDb provider installed on the machine (MyConnect.Provider).</summary>
public class ProviderInfo
{
    public string Name { get; set; }
}
