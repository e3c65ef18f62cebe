using System.Linq;
using Android.Text;
using MyLibrary.Activities;

namespace MyLibrary.Filters
{
    /// <summary>
    /// Keeps the ISBN field to the characters an ISBN has: digits and the check character X.
    /// </summary>
    public class ISBNTextChangedListener : Java.Lang.Object, ITextWatcher
    {
        public ScanBookManuallyActivity ScanBookManuallyActivity { get; set; }

        public void AfterTextChanged(IEditable s)
        {
            var text = s.ToString();
            var isbn = new string(text.Where(c => char.IsDigit(c) || c == 'X' || c == 'x').ToArray()).ToUpperInvariant();
            if (isbn != text)
            {
                ScanBookManuallyActivity?.SetIsbnEditText(isbn);
            }
        }

        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
        }

        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
        }
    }
}
