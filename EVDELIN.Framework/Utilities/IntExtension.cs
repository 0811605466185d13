/*
 * Appends an English ordinal suffix to an integer, choosing the suffix from the last two
 * characters of its decimal text.
 */
namespace EVDELIN.Framework.Utilities
{
    public static class IntExtension
    {

        public static string ToOrdinalString(this int input)
        {
            string suffix;
            // A minus sign counts as a character, so -1 becomes "-1st" and -11 becomes "-11th".
            string digits = input.ToString();
            char lastDigit;
            char tensDigit;
            // Single-digit input gets a blank tens character, so it can never match the teen rule.
            if (digits.Length > 1)
            {
                lastDigit = digits[digits.Length - 1];
                tensDigit = digits[digits.Length - 2];
            }
            else
            {
                lastDigit = digits[0];
                tensDigit = ' ';
            }
            switch (lastDigit)
            {
                case '1':
                    // Teens take "th": 11 gives "11th" and 111 gives "111th", while 21 gives
                    // "21st".
                    if (tensDigit == '1')
                    {
                        suffix = "th";
                        return (digits + suffix);
                    }
                    suffix = "st";
                    break;

                case '2':
                    if (tensDigit == '1')
                    {
                        suffix = "th";
                        return (digits + suffix);
                    }
                    suffix = "nd";
                    break;

                case '3':
                    if (tensDigit == '1')
                    {
                        suffix = "th";
                        return (digits + suffix);
                    }
                    suffix = "rd";
                    break;

                // The digits 0 and 4 to 9 take "th", e.g. 0 gives "0th".
                default:
                    suffix = "th";
                    return (digits + suffix);
            }
            return (digits + suffix);
        }

    }
}
