using System.Collections.Generic;

namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// One page of keyword search results and the number of hits in all pages.
    /// </summary>
    public class BibliographicRecordDictionary
    {
        public List<BibliographicRecord> Results { get; set; }

        public int TotalCount { get; set; }
    }
}
