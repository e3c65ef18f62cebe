using System.Linq;

namespace Innovative.MyLibrary.Validators
{
    /// <summary>
    /// Library card numbers as printed under the card's barcode.
    /// </summary>
    public static class PatronCodeParser
    {
        /// <summary>
        /// Keeps the letters and digits of a card number, dropping spaces, dashes and other marks.
        /// </summary>
        public static string Sanitize(string patronCode)
        {
            return patronCode == null ? string.Empty : new string(patronCode.Where(char.IsLetterOrDigit).ToArray());
        }
    }
}
