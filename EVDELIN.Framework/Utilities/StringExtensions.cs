/*
 * Title-cases text in the invariant culture, lowering it first so that all-caps words like "HELLO"
 * also become "Hello".
 */
using System.Globalization;

namespace EVDELIN.Framework.Utilities
{
    public static class StringExtensions
    {
        public static string ToTitleCase(this string input)
        {
            string lower = input.ToLowerInvariant();
            return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(lower);
        }
    }
}
