using Microsoft.Win32;

/// <summary>The main window's place and size, kept as values under the program's registry key.</summary>
internal static class WindowPlacement
{
    private const string LeftValue = "WindowLeft";
    private const string TopValue = "WindowTop";
    private const string WidthValue = "WindowWidth";
    private const string HeightValue = "WindowHeight";

    /// <summary>Reads the stored place and size; values that were never stored leave the arguments as they are.</summary>
    public static void cvj(string registryPath, ref int left, ref int top, ref int width, ref int height)
    {
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(registryPath))
        {
            if (key == null)
            {
                return;
            }

            left = ReadInt(key, LeftValue, left);
            top = ReadInt(key, TopValue, top);
            width = ReadInt(key, WidthValue, width);
            height = ReadInt(key, HeightValue, height);
        }
    }

    /// <summary>Stores the place and size (0, 0 for left and top: the window was maximized).</summary>
    public static void cvj(string registryPath, int left, int top, int width, int height)
    {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registryPath))
        {
            key.SetValue(LeftValue, left, RegistryValueKind.DWord);
            key.SetValue(TopValue, top, RegistryValueKind.DWord);
            key.SetValue(WidthValue, width, RegistryValueKind.DWord);
            key.SetValue(HeightValue, height, RegistryValueKind.DWord);
        }
    }

    private static int ReadInt(RegistryKey key, string name, int fallback)
    {
        object value = key.GetValue(name);
        return value is int number ? number : fallback;
    }
}
