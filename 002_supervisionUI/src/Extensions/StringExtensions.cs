using System;

namespace supervisionUI.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Executes action on string if not null or string empty else actionIfNullOrEmpty if not null
        /// </summary>
        public static void NotEmpty(this string str, Action<string> action, Action actionIfNullOrEmpty = null)
        {
            // A whitespace-only string counts as non-empty here and is passed to action.
            if (str != null && str != String.Empty)
            {
                action(str);
                return;
            }

            actionIfNullOrEmpty?.Invoke();
        }

        /// <summary>
        /// Returns last non empty line of a string, which may be its first line. Empty String will
        /// be returned if no non empty line is found.
        /// </summary>
        public static string GetNonEmptyLastLine(this String str)
        {
            string remainingString = str;
            string lastLine = null;
            // Peels lines from the end until one has visible text. "a\nb\n\n" gives "b".
            while (string.IsNullOrWhiteSpace(lastLine))
            {
                 int lastIndex = remainingString.LastIndexOf('\n');
                if (lastIndex < 0) return remainingString.Trim();
                // The piece keeps its leading '\n', which the final Trim removes.
                lastLine = remainingString.Substring(lastIndex);
                remainingString = remainingString.Remove(lastIndex);
            }
            return lastLine.Trim();
        }

        /// <summary>
        /// Parses "&lt;number&gt; &lt;unit&gt;" with decimal multipliers, so "1.5 MB" gives
        /// 1500000. A number that will not parse gives 0.
        /// </summary>
        public static long ParseFileSize(this String size)
        {
            int multiplier = 1;
            // "KB", "MB" and "GB" all contain "B". The larger units are tested afterwards so they
            // override this one.
            if (size.Contains("B") || size.Contains("Bytes")) multiplier = 1;
            if (size.Contains("KB")) multiplier = 1000;
            if (size.Contains("MB")) multiplier = 1000 * 1000;
            if (size.Contains("GB")) multiplier = 1000 * 1000 * 1000;
            // The text must contain a space, because IndexOf returns -1 otherwise and Remove
            // throws.
            if (float.TryParse(size.Remove(size.IndexOf(' ')),out float fsize))
            {
                return (long)(fsize * multiplier);
            }
            return 0;
        }
    }
}
