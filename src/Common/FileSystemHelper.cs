global using FileHelper = FileSystemHelper;
using System;
using System.IO;

/// <summary>File and folder checks and changes that answer false instead of throwing.</summary>
public static class FileSystemHelper
{
    public static bool TryFileExists(string path)
    {
        return File.Exists(path);
    }

    public static bool TryDirectoryExists(string path)
    {
        return Directory.Exists(path);
    }

    /// <summary>True when the folder is there afterwards.</summary>
    public static bool TryCreateDirectory(string path)
    {
        try
        {
            Directory.CreateDirectory(path);
            return true;
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
        {
            return false;
        }
    }

    /// <summary>True when the file is gone afterwards (also when it was not there).</summary>
    public static bool TryDeleteFile(string path)
    {
        if (!File.Exists(path))
        {
            return true;
        }
        try
        {
            File.Delete(path);
            return true;
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
        {
            return false;
        }
    }

    /// <summary>True when the folder holds at least one file that matches the pattern.</summary>
    public static bool TryListFiles(string path, string pattern)
    {
        try
        {
            return Directory.GetFiles(path, pattern).Length > 0;
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
        {
            return false;
        }
    }
}
