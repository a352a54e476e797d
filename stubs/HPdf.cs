// Stand-in for the HPdf namespace of the libharu .NET binding (hpdf.cs), which no package registry serves.
// The program only holds a font handle of this type (PdfTextFont.Font in src/a2Z-_p0zfsg_2j7lna_1l_n_gdw.cs);
// it calls no member on it.
namespace HPdf
{
    public sealed class HPdfFont
    {
    }
}
