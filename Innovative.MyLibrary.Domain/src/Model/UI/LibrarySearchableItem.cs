namespace Innovative.MyLibrary.Domain.Model.UI
{
    /// <summary>
    /// A library in the search list. StartIndex and EndIndex mark the part of Name that matches the
    /// search text.
    /// </summary>
    public class LibrarySearchableItem
    {
        public int? Id { get; set; }

        public string Name { get; set; }

        public string Location { get; set; }

        public int StartIndex { get; set; }

        public int EndIndex { get; set; }
    }
}
