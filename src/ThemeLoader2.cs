/*
 * Loads a resource dictionary once from a relative URI built from two table strings and caches it.
 * If loading throws, null is returned and the next call tries again.
 */
using System;
using System.Windows;

internal sealed class ThemeLoader2
{
    private ResourceDictionary theme;

    public ThemeLoader2()
    {
    }

    internal ResourceDictionary LoadTheme()
    {
        if (theme == null)
        {
            try
            {
                Uri source = new Uri(string.Format(StringTable.Get(-598020918), StringTable.Get(-598020886)), UriKind.Relative);
                ResourceDictionary dictionary = new ResourceDictionary { Source = source };
                theme = dictionary;
            }
            catch (Exception)
            {
            }
        }
        return theme;
    }
}
