/*
 * Looks up text in one of the application's merged resource dictionaries, falling back to the key
 * itself.
 */
global using Localizer = LocalizedStrings;
using System;
using System.Linq;
using System.Windows;

public sealed class LocalizedStrings
{
    private readonly ResourceDictionary dictionary;

    public LocalizedStrings(string b)
    {
        foreach (object current in System.Windows.Application.Current.Resources.MergedDictionaries)
        {
            ResourceDictionary resourceDictionary = (ResourceDictionary)current;
            // Only the source path is lowercased, so any uppercase letter in b prevents a match;
            // the first match wins, and no match leaves dictionary null.
            if (resourceDictionary.Source.ToString().ToLower().Contains(b))
            {
                this.dictionary = resourceDictionary;
                break;
            }
        }
    }

    public string Localize(string b)
    {
        string result;
        if (this.dictionary != null)
        {
            string text = (string)this.dictionary[b];
            result = ((text == null || text == string.Empty) ? b : text);
        }
        else
        {
            result = b;
        }

        return result;
    }

}
