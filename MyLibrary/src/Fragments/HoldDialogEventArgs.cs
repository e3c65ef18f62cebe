/*
 * Payload carrying a dialog's result as a string in ActionResult.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using MyLibrary.Managers;

namespace MyLibrary.Fragments
{
    public class HoldDialogEventArgs
    {
        public string ActionResult { get; set; }
    }
}
