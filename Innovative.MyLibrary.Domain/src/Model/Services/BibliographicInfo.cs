using System.Collections.Generic;

namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// The titles found for one ISBN, with the author and title the search reported.
    /// </summary>
    public class BibliographicInfo
    {
        public List<BibliographicRecord> BibiliographicRecords { get; set; }

        public string Author { get; set; }

        public string Title { get; set; }

        public string Isbn { get; set; }
    }
}
