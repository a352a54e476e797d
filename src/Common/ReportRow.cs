// One pay line of an attendance report: its code, flags, limits and the amounts posted to it.
public sealed class ReportRow
{
    public string cqa = string.Empty;
    public string cqg = string.Empty;
    public string cqp = string.Empty;
    public string crs = string.Empty;
    public string cru = string.Empty;
    public double cry;
    public string crz = string.Empty;
    public string csa = string.Empty;
    public string csc = string.Empty;
    public string csd = string.Empty;
    public string csh = string.Empty;
    public double csi;
    public string csn = string.Empty;
    public string cso = string.Empty;
    public string csp = string.Empty;
    public double csq;
    public double csr;
    public double css;
    public string cst = string.Empty;
    public string csu = string.Empty;
    public string csv = string.Empty;
    public double csw;
    public double csx;
    public double csy;
    public string csz = string.Empty;
    public string cta = string.Empty;
    public string ctb = string.Empty;
    public double ctc;
    public double ctd;
    public double cte;
    public double ctf;
    public double ctg;
    public double cth;

    public string Code { get => cqa; set => cqa = value; }

    public double Amount { get => ctd; set => ctd = value; }

    public double SecondaryAmount { get => cth; set => cth = value; }

    public double ExtraAmount { get; set; }

    public double Rate { get; set; }

    public string Level { get; set; } = string.Empty;
}
