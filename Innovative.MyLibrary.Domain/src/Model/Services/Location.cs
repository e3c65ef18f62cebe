namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// A branch where a hold can be picked up. Code is what the server takes.
    /// </summary>
    public class Location
    {
        public string Code { get; set; }

        public string Name { get; set; }
    }
}
