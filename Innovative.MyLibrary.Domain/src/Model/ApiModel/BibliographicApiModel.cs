using System.Collections.Generic;

namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// Answer of the ISBN search: the ISBN asked for and the titles found.
    /// </summary>
    public class BibliographicApiModel
    {
        public string Author { get; set; }

        public string Title { get; set; }

        public string RequestIsbn { get; set; }

        public List<BibliographicRecordApiModel> BibList { get; set; }
    }
}
