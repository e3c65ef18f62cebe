/*
 * Vendor configuration with an enabled flag and LibraryId, AccountId and AccessCode strings.
 */
namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    public class ThreeMLibraryConfigurationApiModel
    {
        public bool Enabled { get; set; }

        public string LibraryId { get; set; }

        public string AccountId { get; set; }

        public string AccessCode { get; set; }
    }
}
