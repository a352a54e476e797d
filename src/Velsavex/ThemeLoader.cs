/*
 * Swaps the application's resources for a dictionary chosen by a language code. LoadTheme maps
 * five codes to relative XAML resource URIs and falls back to the first of them for any other
 * value. ReplaceAppResources loads the chosen dictionary, clears the application resources and
 * merges it in.
 */
using System;
using System.Windows;

namespace Velsavex
{
    public sealed class ThemeLoader
    {
        public static void ReplaceAppResources(Uri source)
        {
            // Setting Source loads the dictionary immediately, so a bad URI throws before the
            // existing resources are cleared.
            ResourceDictionary ResourceDictionaryLanguage = new ResourceDictionary {Source = source};
            Application.Current.Resources.Clear();
            Application.Current.Resources.MergedDictionaries.Add(ResourceDictionaryLanguage);
        }

        public static void LoadTheme(string language)
        {
            if(language == StringTable.Get(-598057307))
            {
                ReplaceAppResources(new Uri(StringTable.Get(-598057282), UriKind.Relative));
            }
            else if(language == StringTable.Get(-598057634))
            {
                ReplaceAppResources(new Uri(StringTable.Get(-598057622), UriKind.Relative));
            }
            else if(language == StringTable.Get(-598057715))
            {
                ReplaceAppResources(new Uri(StringTable.Get(-598057703), UriKind.Relative));
            }
            else if(language == StringTable.Get(-598057672))
            {
                ReplaceAppResources(new Uri(StringTable.Get(-598057675), UriKind.Relative));
            }
            else if(language == StringTable.Get(-598057515))
            {
                ReplaceAppResources(new Uri(StringTable.Get(-598057490), UriKind.Relative));
            }
            else
            {
                // Unknown codes, including null, load the same dictionary as the first branch.
                ReplaceAppResources(new Uri(StringTable.Get(-598057282), UriKind.Relative));
            }
        }
    }
}
