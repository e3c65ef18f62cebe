using Innovative.MyLibrary.Domain.Model.Services;

namespace MyLibrary.Helpers
{
    /// <summary>
    /// Which actions a catalogue record offers the patron.
    /// </summary>
    public interface IBibActionsHelper
    {
        bool CanPlaceHoldOnThisItem(BibliographicRecord record);

        bool CanCheckoutThisItem(BibliographicRecord record);

        bool ShowSampleLink(BibliographicRecord record);
    }
}
