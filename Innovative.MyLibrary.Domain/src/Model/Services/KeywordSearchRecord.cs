using Innovative.MyLibrary.Domain.Model.ApiModel;

namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// One record of the keyword search response: a title as in the other searches, whose
    /// RequestabilityType is "etitle", "elink" or "physical".
    /// </summary>
    public class KeywordSearchRecord : BibliographicRecordApiModel
    {
    }
}
