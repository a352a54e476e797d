using System;
using System.IO;

/// <summary>Appends the program's log and error lines, time-stamped, to files beside the program.</summary>
public static class FileWriter
{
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
