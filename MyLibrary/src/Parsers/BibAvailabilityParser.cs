using Innovative.MyLibrary.Domain;
using Innovative.MyLibrary.Domain.Interfaces.Utilities;
using Innovative.MyLibrary.Domain.Model.Services;

namespace MyLibrary.Parsers
{
    /// <summary>
    /// A title's availability from its record: available, not available (it can still be
    /// requested), see the staff (neither available nor requestable), or none when the catalogue
    /// did not say.
    /// </summary>
    public class BibAvailabilityParser : IBibAvailabilityParser
    {
        public BibAvailability GetStatus(BibliographicRecord selectedBib)
        {
            switch (selectedBib?.Available)
            {
                case true:
                    return BibAvailability.Available;
                case false:
                    return selectedBib.Requestable == false ? BibAvailability.SeeStaff : BibAvailability.NotAvailable;
                default:
                    return BibAvailability.None;
            }
        }
    }
}
