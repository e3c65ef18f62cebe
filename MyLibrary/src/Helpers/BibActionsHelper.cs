using Innovative.MyLibrary.Domain.Extensions;
using Innovative.MyLibrary.Domain.Model.Services;

namespace MyLibrary.Helpers
{
    /// <summary>
    /// E-titles of the two integrated vendors follow the links the server sent; other titles can be
    /// held when the catalogue marks them requestable. A title already on hold or checked out to
    /// the patron offers neither again.
    /// </summary>
    public class BibActionsHelper : IBibActionsHelper
    {
        public bool CanPlaceHoldOnThisItem(BibliographicRecord record)
        {
            if (record == null || record.IsOnHold || record.IsCheckedOut)
            {
                return false;
            }

            return record.IsOverDriveOr3M() ? record.CanBeOnHoldOverDriveOr3M() : record.CanPlaceHoldOnPhysicalItem();
        }

        public bool CanCheckoutThisItem(BibliographicRecord record)
        {
            return record != null && !record.IsCheckedOut && record.CanBeCheckedOut();
        }

        public bool ShowSampleLink(BibliographicRecord record)
        {
            return record.IsOverDriveOr3M() && !string.IsNullOrWhiteSpace(record.EBib.SampleLink);
        }
    }
}
