using System.Collections.Generic;

namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// The keyword search response: one page of records and the number of hits in all pages.
    /// </summary>
    public class KeywordSearchDictionary
    {
        public List<KeywordSearchRecord> Results { get; set; }

        public int TotalCount { get; set; }
    }
}
