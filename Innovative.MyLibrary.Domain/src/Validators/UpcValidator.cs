using System.Linq;

namespace Innovative.MyLibrary.Validators
{
    /// <summary>
    /// Checks UPC-A product codes: twelve digits whose last is the check digit.
    /// </summary>
    public static class UpcValidator
    {
        public static bool IsValid(string upc)
        {
            var code = IsbnValidator.Compact(upc);
            // A UPC-A code is an EAN-13 code with a leading zero.
            return code.Length == 12 && code.All(char.IsDigit) && IsbnValidator.IsValidEan13("0" + code);
        }
    }
}
