// Stand-in for TM.ServerControl.DatePickerTextBox (TM.ServerControl.dll, not served): a TextBox that holds a
// date. The extension library only tests for this type and reads and writes its Text.
using System.Web.UI.WebControls;

namespace TM.ServerControl
{
    public class DatePickerTextBox : TextBox
    {
    }
}
