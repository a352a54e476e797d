using System;

/// <summary>Checks made once about how this platform lays out values in memory.</summary>
internal static class PlatformFlags
{
    /// <summary>True when BitConverter gives a float's bytes in IEEE 754 little-endian order (1.5f = 00 00 C0 3F).</summary>
    public static readonly bool SingleLayoutMatches = CheckSingleLayout();

    private static bool CheckSingleLayout()
    {
        byte[] bytes = BitConverter.GetBytes(1.5f);
        return bytes[0] == 0x00 && bytes[1] == 0x00 && bytes[2] == 0xC0 && bytes[3] == 0x3F;
    }
}
