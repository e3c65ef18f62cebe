using System.Linq;

namespace Innovative.MyLibrary.Validators
{
    /// <summary>
    /// Checks ISBNs as typed or scanned. Hyphens and spaces are ignored; an ISBN-10 may end in X and
    /// an ISBN-13 begins with 978 or 979. Both must carry the right check digit.
    /// </summary>
    public static class IsbnValidator
    {
        public static bool IsValid(string isbn)
        {
            var code = Compact(isbn);
            if (code.Length == 10)
            {
                return IsValidIsbn10(code);
            }

            return code.Length == 13 && (code.StartsWith("978") || code.StartsWith("979")) && IsValidEan13(code);
        }

        /// <summary>
        /// The ISBN as a book jacket address takes it: the first ISBN in a catalogue's ISBN text, such
        /// as "0-14-312774-8 (pbk.)", without hyphens, or all of the text's digits when it holds none.
        /// </summary>
        public static string GetISBNForImage(string isbn)
        {
            if (string.IsNullOrWhiteSpace(isbn))
            {
                return string.Empty;
            }

            foreach (var part in isbn.Split(' ', ';', ',', '(', ')', ':'))
            {
                var code = part.Replace("-", string.Empty).ToUpperInvariant();
                if ((code.Length == 10 || code.Length == 13) && code.Take(code.Length - 1).All(char.IsDigit)
                    && (char.IsDigit(code[code.Length - 1]) || (code.Length == 10 && code[9] == 'X')))
                {
                    return code;
                }
            }

            return new string(isbn.Where(char.IsDigit).ToArray());
        }

        internal static string Compact(string code)
        {
            return code == null ? string.Empty : code.Replace("-", string.Empty).Replace(" ", string.Empty).ToUpperInvariant();
        }

        private static bool IsValidIsbn10(string code)
        {
            var sum = 0;
            for (var i = 0; i < 10; i++)
            {
                int digit;
                if (char.IsDigit(code[i]))
                {
                    digit = code[i] - '0';
                }
                else if (i == 9 && code[i] == 'X')
                {
                    digit = 10;
                }
                else
                {
                    return false;
                }

                sum += (10 - i) * digit;
            }

            return sum % 11 == 0;
        }

        /// <summary>
        /// EAN-13 check: the digits weighted 1, 3, 1, 3, … add up to a multiple of ten.
        /// </summary>
        internal static bool IsValidEan13(string code)
        {
            return code.All(char.IsDigit) && code.Select((c, i) => (c - '0') * (i % 2 == 0 ? 1 : 3)).Sum() % 10 == 0;
        }
    }
}
