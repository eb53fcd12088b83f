/*
 * Converts strings to and from Base64 text through the platform's default encoding; any failure,
 * such as malformed Base64 input, gives an empty string instead of an exception.
 */
using System;
using System.Text;

/// <summary>
/// Base64
/// </summary>
public class Base64
{
    public static string Encode(string value)
    {
        try
        {
            // Decode must read bytes back with this same encoding for a round trip to return the
            // original text.
            byte[] bytes = Encoding.Default.GetBytes(value);

            string result = Convert.ToBase64String(bytes);
            return result;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }


    public static string Decode(string value)
    {
        try
        {
            byte[] bytes = Convert.FromBase64String(value);
            string result = Encoding.Default.GetString(bytes);
            return result;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}
