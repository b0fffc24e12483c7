/*
 * Stateless static helpers for time text, string case, NGUI sprites and MD5 checks.
 */
using System;
using System.Security.Cryptography;

public static class Utils
{
    public delegate void VoidDelegate();
    public delegate void VoidBoolDelegate(bool value);

    public static string FormatTime(double seconds)
    {
        // Negative values show as 0:00 and fractions are dropped, so 125.7 gives 2:05.
        int s = (int)Math.Max(0, seconds);
        return string.Format("{0}:{1:00}", s / 60, s % 60);
    }

    public static string UppercaseFirst(this string s)
    {
        if (string.IsNullOrEmpty(s))
            return s;
        // The rest of the string is lowercased, so "hELLO" gives "Hello".
        return char.ToUpperInvariant(s[0]) + s.Substring(1).ToLowerInvariant();
    }

    public static void setSprite(UISprite sprite, Image image, bool pixelPerfect = false)
    {
        if (sprite == null || image == null)
            return;
        sprite.spriteName = image.spriteName;
        if (pixelPerfect)
            sprite.MakePixelPerfect();
    }

    public static bool isHashMatch(byte[] data, string hash)
    {
        // ToHexString gives uppercase, so the expected hash matches whatever its case and despite
        // surrounding whitespace.
        return string.Equals(Convert.ToHexString(MD5.HashData(data)), hash.Trim(), StringComparison.OrdinalIgnoreCase);
    }
}
