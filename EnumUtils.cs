/*
 * Parses an enum name case-insensitively, ignoring surrounding spaces, and returns null for null,
 * empty, numeric or unknown input; a non-enum type argument throws ArgumentException.
 */
using System;
using System.Linq;

public static class EnumUtils {

    public static T? Parse<T>(string input) where T : struct {
        if (!typeof(T).IsEnum)
        {
            throw new ArgumentException("Generic Type 'T' must be an Enum");
        }

        if (!string.IsNullOrEmpty(input) && Enum.GetNames(typeof(T)).Any(
                  e => e.Trim().ToUpperInvariant() == input.Trim().ToUpperInvariant()))
        {
            return (T)Enum.Parse(typeof(T), input, true);
        }

        return null;
    }
}
