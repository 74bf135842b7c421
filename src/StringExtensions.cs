using System;
using System.Text;

/// <summary>
/// This class is simply here to put different kind of extension methods for the string class
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// This method is for replacing html tags with the actual english characters
    /// </summary>
    /// <param name="s">String being extended</param>
    /// <returns>Unescaped string</returns>
    public static string UnescapeXML(this string s)
    {
        // Null or empty input is returned unchanged, so a null string stays null.
        if (string.IsNullOrEmpty(s))
        {
            return s;
        }
        StringBuilder sb = new StringBuilder(s);// Create a stringbuilder with the original string
        sb.Replace("&amp;apos;", "'");// Replace this:	&amp;apos;	With this:	'
        sb.Replace("&amp;quot;", "\"");//	&amp;quot;	"
        sb.Replace("&amp;gt;", ">");//		&amp;gt;		>
        sb.Replace("&amp;lt;", "<");//		&amp;lt;	<
        sb.Replace("&amp;#39;", "'");//		&amp;#39;	'
        sb.Replace("&amp;#39;", "'");//		&amp;#39;	'
        // This runs last, so "&amp;amp;lt;" becomes "&lt;" and is not decoded again into "<" in
        // this call.
        sb.Replace("&amp;amp;", "&");//		&amp;amp;	&
        
        return sb.ToString(); // Get a string out of the stringbuilder
    }
}
