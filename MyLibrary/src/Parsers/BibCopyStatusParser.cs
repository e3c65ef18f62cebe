using Android.App;
using Innovative.MyLibrary.Domain.Interfaces.Utilities;
using Innovative.MyLibrary.Domain.Model.Services;
using MyLibrary.Helpers;

namespace MyLibrary.Parsers
{
    /// <summary>
    /// A copy's status as the catalogue words it (its code when it sends no text), followed by the
    /// due date of a copy on loan.
    /// </summary>
    public class BibCopyStatusParser : ICopyStatusParser
    {
        public string GetStatus(ItemCopyStatus status)
        {
            if (status == null)
            {
                return string.Empty;
            }

            var text = string.IsNullOrWhiteSpace(status.Display) ? status.Code : status.Display;
            if (status.DueDate.HasValue)
            {
                var dueDate = string.Format(Application.Context.GetString(Resource.String.my_account_checkouts_due_date_text),
                    DateTimeHelper.ConvertToDeviceShortDateFormat(status.DueDate.Value));
                text = string.IsNullOrWhiteSpace(text) ? dueDate : text + ", " + dueDate;
            }

            return text ?? string.Empty;
        }
    }
}
