/*
 * Vendor response shared by the e-book hold and checkout calls, with status, success and timeout
 * flags; Error and ErrorMessage are untyped objects.
 */
namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    public class PlaceeBookOnHoldResponseApiModel
    {
        public string Date { get; set; }

        public string Vendor { get; set; }

        public int HttpStatus { get; set; }

        public bool Success { get; set; }

        public bool Timeout { get; set; }

        public object ErrorMessage { get; set; }

        public string ActionType { get; set; }

        public object Error { get; set; }

        public string VendorItemId { get; set; }
    }
}
