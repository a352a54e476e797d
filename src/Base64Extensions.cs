/*
 * Encodes a string's bytes, in the given encoding, as Base64 text and decodes such text back to a
 * string; null text returns null instead of throwing.
 */
using System.Text;

public static class Base64Extensions
{
    public static string EncodeBase64(this Encoding encoding, string text)
    {
        if (text == null)
        {
            return (string)null;
        }
        return System.Convert.ToBase64String(encoding.GetBytes(text));
    }

    public static string DecodeBase64(this Encoding encoding, string text)
    {
        if (text == null)
        {
            return (string)null;
        }
        byte[] bytes = System.Convert.FromBase64String(text);
        return encoding.GetString(bytes);
    }
}
