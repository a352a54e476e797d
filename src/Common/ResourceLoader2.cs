using System.IO;

/// <summary>
/// Reads a resource embedded in the program's assembly, whole.
/// </summary>
internal static class ResourceLoader2
{
    /// <returns>The resource's bytes, or null when the assembly holds no resource of that name.</returns>
    public static byte[] ReadResource(string name)
    {
        using (Stream stream = typeof(ResourceLoader2).Assembly.GetManifestResourceStream(name))
        {
            if (stream == null)
            {
                return null;
            }
            MemoryStream buffer = new MemoryStream();
            stream.CopyTo(buffer);
            return buffer.ToArray();
        }
    }
}
