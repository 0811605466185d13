namespace EVDELIN.Framework.Utilities
{
    public static class IntExtension
    {

        /// <summary>
        /// Appends an English ordinal suffix: 1 -&gt; "1st", 22 -&gt; "22nd", 13 -&gt; "13th", 111
        /// -&gt; "111th".
        /// </summary>
        public static string ToOrdinalString(this int input)
        {
            string suffix;
            string str = input.ToString();
            char ch;
            char ch2;
            // Only the last two digits decide; a single digit gets a blank as its tens digit, so
            // it never matches '1'.
            if (str.Length > 1)
            {
                ch = str[str.Length - 1];
                ch2 = str[str.Length - 2];
            }
            else
            {
                ch = str[0];
                ch2 = ' ';
            }
            switch (ch)
            {
                case '1':
                    // A tens digit of 1 (11, 12, 13) always takes "th".
                    if (ch2 == '1')
                    {
                        suffix = "th";
                        return (str + suffix);
                    }
                    suffix = "st";
                    break;

                case '2':
                    if (ch2 == '1')
                    {
                        suffix = "th";
                        return (str + suffix);
                    }
                    suffix = "nd";
                    break;

                case '3':
                    if (ch2 == '1')
                    {
                        suffix = "th";
                        return (str + suffix);
                    }
                    suffix = "rd";
                    break;

                default:
                    suffix = "th";
                    return (str + suffix);
            }
            return (str + suffix);
        }

    }
}
