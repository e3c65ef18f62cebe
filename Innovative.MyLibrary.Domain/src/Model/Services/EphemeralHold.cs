using System;

namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// A physical hold just placed, kept on the device for a few minutes until the server lists it.
    /// </summary>
    public class EphemeralHold
    {
        public string Title { get; set; }

        public string Author { get; set; }

        public string Isbn { get; set; }

        public string RecordNumber { get; set; }

        public Location Location { get; set; }

        public DateTime CreatedDate { get; set; }
    }
}
