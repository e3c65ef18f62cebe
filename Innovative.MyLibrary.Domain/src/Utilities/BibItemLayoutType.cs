namespace Innovative.MyLibrary.Domain.Utilities
{
    /// <summary>
    /// The two kinds of row in a list of search results: a title, and the "show more" row at the end.
    /// </summary>
    public enum BibItemLayoutType
    {
        Bib = 0,
        ShowMore = 1
    }
}
