using System;
using System.IO;
using System.Text;

/// <summary>
/// The program's protected key resource (ProtectedKeys.txt, embedded): one entry a line,
/// <c>name&lt;TAB&gt;base64 bytes</c>. GetContext gives the reader, ReadObject the bytes of one entry.
/// </summary>
internal sealed class ResourceLoader
{
    private const string ResourceName = "ProtectedKeys.txt";

    private static readonly ResourceLoader context = new ResourceLoader();

    public static ResourceLoader GetContext()
    {
        return context;
    }

    public static Stream GetResourceStream()
    {
        return typeof(ResourceLoader).Assembly.GetManifestResourceStream(ResourceName);
    }

    /// <summary>Reads the entry <paramref name="name"/> from the stream and closes the stream.</summary>
    /// <param name="args">Reserved; entries take no arguments.</param>
    /// <returns>The entry's bytes.</returns>
    public object ReadObject(Stream stream, string name, object[] args)
    {
        if (stream == null)
        {
            throw new ArgumentNullException(nameof(stream));
        }
        using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                int tab = line.IndexOf('\t');
                if (tab > 0 && string.Equals(line.Substring(0, tab), name, StringComparison.Ordinal))
                {
                    return Convert.FromBase64String(line.Substring(tab + 1));
                }
            }
        }
        throw new InvalidDataException("No protected key entry " + name + ".");
    }
}
