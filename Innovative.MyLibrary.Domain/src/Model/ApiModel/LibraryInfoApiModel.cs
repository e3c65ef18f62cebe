namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// One entry of the list of libraries.
    /// </summary>
    public class LibraryInfoApiModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Location { get; set; }
    }
}
