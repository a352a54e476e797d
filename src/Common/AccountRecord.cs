// One user account row: login, password code, names and the data, cache and backup folders.
public sealed class AccountRecord
{
    private string cbvValue = string.Empty;
    private string cbwValue = string.Empty;
    private string cbxValue = string.Empty;
    private string cbyValue = string.Empty;
    private string cbzValue = string.Empty;
    private string ccaValue = string.Empty;
    private string ccbValue = string.Empty;
    private string cccValue = string.Empty;
    private string ccdValue = string.Empty;
    private string cceValue = string.Empty;
    private string ccfValue = string.Empty;
    private string ccgValue = string.Empty;
    private string cchValue = string.Empty;
    private bool enabled;

    public string cbv() => cbvValue;
    public void cbv(string value) => cbvValue = value ?? string.Empty;
    public string cbw() => cbwValue;
    public void cbw(string value) => cbwValue = value ?? string.Empty;
    public string cbx() => cbxValue;
    public void cbx(string value) => cbxValue = value ?? string.Empty;
    public string cby() => cbyValue;
    public void cby(string value) => cbyValue = value ?? string.Empty;
    public string cbz() => cbzValue;
    public void cbz(string value) => cbzValue = value ?? string.Empty;
    public string cca() => ccaValue;
    public void cca(string value) => ccaValue = value ?? string.Empty;
    public string ccb() => ccbValue;
    public void ccb(string value) => ccbValue = value ?? string.Empty;
    public string ccc() => cccValue;
    public void ccc(string value) => cccValue = value ?? string.Empty;
    public string ccd() => ccdValue;
    public void ccd(string value) => ccdValue = value ?? string.Empty;
    public string cce() => cceValue;
    public void cce(string value) => cceValue = value ?? string.Empty;
    public string ccf() => ccfValue;
    public void ccf(string value) => ccfValue = value ?? string.Empty;
    public string ccg() => ccgValue;
    public void ccg(string value) => ccgValue = value ?? string.Empty;
    public string cch() => cchValue;
    public void cch(string value) => cchValue = value ?? string.Empty;
    public void cbv(bool value) => enabled = value;

    public string GetFolder() => ccg();
    public string GetPassword() => cbw();
}
