/*
 * Extracts the hold request fee amount from a text line.
 */
using System.Text.RegularExpressions;

namespace MyLibrary.Helpers
{
    public static class TextHelper
    {
        public static string ParseFeeAmount(string data)
        {
            var feeAmount = string.Empty;

            // For example, "The library charges $1.00 for hold requests." gives "$1.00". No match,
            // or a line break within the text, yields an empty string.
            var pattern = "^.*The library charges ([^ ]+) for hold requests.*$";
            if (Regex.IsMatch(data, pattern))
            {
                feeAmount = Regex.Replace(data, pattern, "$1");
            }

            return feeAmount;
        }
    }
}
