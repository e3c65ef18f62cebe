/*
 * Drives the static validators and parsers with inline cases, each pairing an input string with
 * its expected result. The cases cover ISBN-10 and ISBN-13 check digits, twelve-digit UPC check
 * digits, extracting the first ISBN from free text, and reducing a patron code to letters and
 * digits. Null input is covered in every group.
 */
using Innovative.MyLibrary.Validators;
using Xunit;

namespace Innovative.MyLibrary.Tests
{
    public class ValidatorTests
    {
        /// <summary>
        /// Both ISBN lengths pass with or without hyphens, and a lower-case check digit x is
        /// accepted. Inputs of the right length still fail on a bad check digit, on an EAN-13
        /// outside the ISBN prefixes, or on a twelve-digit UPC.
        /// </summary>
        [Theory]
        [InlineData("0306406152", true)]
        [InlineData("0-306-40615-2", true)]
        [InlineData("080442957X", true)]
        [InlineData("080442957x", true)]
        [InlineData("9780306406157", true)]
        [InlineData("978-0-306-40615-7", true)]
        [InlineData("0306406153", false)]      // wrong check digit
        [InlineData("9780306406158", false)]   // wrong check digit
        [InlineData("X306406152", false)]      // X only as the check digit
        [InlineData("4006381333931", false)]   // a valid EAN-13 that is not an ISBN
        [InlineData("036000291452", false)]    // a UPC
        [InlineData("", false)]
        [InlineData(null, false)]
        public void IsbnValidator_AcceptsOnlyIsbnsWithTheirCheckDigit(string code, bool valid)
        {
            Assert.Equal(valid, IsbnValidator.IsValid(code));
        }

        [Theory]
        [InlineData("036000291452", true)]
        [InlineData("036000291453", false)]
        [InlineData("9780306406157", false)]
        [InlineData("03600029145", false)]
        [InlineData(null, false)]
        public void UpcValidator_AcceptsTwelveDigitsWithTheirCheckDigit(string code, bool valid)
        {
            Assert.Equal(valid, UpcValidator.IsValid(code));
        }

        /// <summary>
        /// The first ISBN-like run wins and a lower-case x comes back upper-case. Text holding no
        /// ISBN yields its digits, as "no isbn 12" gives "12", and null yields an empty string.
        /// </summary>
        [Theory]
        [InlineData("0-306-40615-2 (pbk.)", "0306406152")]
        [InlineData("9780306406157; 0306406152", "9780306406157")]
        [InlineData("pbk. 080442957x", "080442957X")]
        [InlineData("no isbn 12", "12")]
        [InlineData(null, "")]
        public void GetISBNForImage_TakesTheFirstIsbnOfTheText(string text, string isbn)
        {
            Assert.Equal(isbn, IsbnValidator.GetISBNForImage(text));
        }

        /// <summary>
        /// Spaces and hyphens are dropped and letters keep their case.
        /// </summary>
        [Theory]
        [InlineData(" 2 1234-5678 ", "212345678")]
        [InlineData("A21234B", "A21234B")]
        [InlineData(null, "")]
        public void PatronCodeParser_KeepsLettersAndDigits(string code, string shown)
        {
            Assert.Equal(shown, PatronCodeParser.Sanitize(code));
        }
    }
}
