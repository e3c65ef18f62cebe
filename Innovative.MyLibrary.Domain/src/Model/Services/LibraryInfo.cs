namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// One entry of the list of libraries a patron can choose from.
    /// </summary>
    public class LibraryInfo
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Location { get; set; }
    }
}
