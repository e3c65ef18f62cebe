/*
 * Declares a parser that derives a BibAvailability from one selected BibliographicRecord.
 */
using Innovative.MyLibrary.Domain.Model.Services;

namespace Innovative.MyLibrary.Domain.Interfaces.Utilities
{
    public interface IBibAvailabilityParser
    {
        BibAvailability GetStatus(BibliographicRecord selectedBib);
    }
}
