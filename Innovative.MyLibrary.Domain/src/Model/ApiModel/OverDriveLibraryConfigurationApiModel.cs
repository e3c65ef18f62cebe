/*
 * Vendor configuration for a library: an enabled flag plus LibraryId, WebsiteId, IlsName and
 * LinkHost strings.
 */
namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    public class OverDriveLibraryConfigurationApiModel
    {
        public bool Enabled { get; set; }

        public string LibraryId { get; set; }

        public string WebsiteId { get; set; }

        public string IlsName { get; set; }

        public string LinkHost { get; set; }
    }
}
