using System.Security.Cryptography;

/// <summary>
/// The key schedule that CryptoHelpers protects strings with: drawn at random once per run,
/// so what it protects in memory can be read back only by the same process.
/// </summary>
internal static class TransformSettings
{
    private static KeySchedule defaultSchedule;

    private static readonly object syncRoot = new object();

    public static KeySchedule GetDefault()
    {
        lock (syncRoot)
        {
            if (defaultSchedule == null)
            {
                byte[] keys = RandomNumberGenerator.GetBytes(16);
                defaultSchedule = new KeySchedule(
                    System.BitConverter.ToUInt32(keys, 0),
                    System.BitConverter.ToUInt32(keys, 4),
                    System.BitConverter.ToUInt32(keys, 8),
                    System.BitConverter.ToUInt32(keys, 12));
            }
            return defaultSchedule;
        }
    }
}
