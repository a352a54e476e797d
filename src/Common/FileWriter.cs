global using LogFile = FileWriter;
global using ErrorLogger = FileWriter;
using System;
using System.IO;
using System.Text;

/// <summary>
/// A text or byte file opened for reading or writing through a buffered stream, and the program's
/// log and error lines, time-stamped, appended to files beside the program.
/// </summary>
public class FileWriter
{
    private readonly string path;
    private readonly int bufferSize;
    private FileStream stream;
    private Encoding encoding = Encoding.Default;

    public FileWriter(string path, int bufferSize)
    {
        this.path = path;
        this.bufferSize = bufferSize;
    }

    /// <summary>Opens the file in the given mode; false when it cannot be opened.</summary>
    public bool Open(FileMode mode)
    {
        FileAccess access = mode == FileMode.Append ? FileAccess.Write
            : mode == FileMode.Open ? FileAccess.Read : FileAccess.ReadWrite;
        try
        {
            Close();
            stream = new FileStream(path, mode, access, FileShare.Read, bufferSize);
            return true;
        }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
        catch (ArgumentException) { }
        catch (NotSupportedException) { }
        return false;
    }

    public bool OpenFileReadContent(FileMode mode) => Open(mode);

    public string GetContent() => ReadAll();

    /// <summary>The encoding of the text that Write writes and ReadAll reads.</summary>
    public void SetEncoding(Encoding encoding)
    {
        this.encoding = encoding;
    }

    /// <summary>Writes count characters of text, from offset on.</summary>
    public void Write(string text, int offset, int count)
    {
        byte[] bytes = encoding.GetBytes(text.Substring(offset, count));
        stream.Write(bytes, 0, bytes.Length);
    }

    public void Write(byte[] buffer, int offset, int count)
    {
        stream.Write(buffer, offset, count);
    }

    public long Seek(long offset, SeekOrigin origin)
    {
        return stream.Seek(offset, origin);
    }

    /// <summary>The whole file as text.</summary>
    public string ReadAll()
    {
        stream.Seek(0, SeekOrigin.Begin);
        using (StreamReader reader = new StreamReader(stream, encoding, true, bufferSize, true))
        {
            return reader.ReadToEnd();
        }
    }

    public void Close()
    {
        if (stream != null)
        {
            stream.Dispose();
            stream = null;
        }
    }

    public static void Log(string text) { Append("App.log", text); }

    public static void WriteLog(string text) { Append("App.log", text); }

    public static void WriteError(string text) { Append("Error.log", text); }

    private static void Append(string fileName, string text)
    {
        try
        {
            File.AppendAllText(Path.Combine(AppContext.BaseDirectory, fileName),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
        }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
    }
}
