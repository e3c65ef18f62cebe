/*
 * Carries one library's settings as the server sends them. Library has the same fields, but holds
 * links and social links in its own Link and SocialMediaLink types, and starts Links as an empty
 * list.
 */
using System.Collections.Generic;
using Innovative.MyLibrary.Domain.Model.Services;

namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// One library's details. SiteCategory is sent as a member name, such as "Sierra".
    /// </summary>
    public class LibraryApiModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string BookJacketUrl { get; set; }

        public string SiteUrl { get; set; }

        public string PatronSearchUrl { get; set; }

        public string LogoUrl { get; set; }

        public string LibraryEmail { get; set; }

        public string LibraryPhoneNumber { get; set; }

        public bool ShowScannableBarcode { get; set; }

        public bool CanEditPin { get; set; }

        public bool CanEditEmail { get; set; }

        public bool PatronCanFreezeHold { get; set; }

        /// <summary>
        /// An enum from the Services namespace, which is why this ApiModel file imports it.
        /// </summary>
        public SiteCategory SiteCategory { get; set; }

        public List<LinkApiModel> Links { get; set; }

        public List<SocialMediaLinkApiModel> SocialMediaLinks { get; set; }

        public List<MaterialTypeMapApiModel> MaterialTypeMap { get; set; }
    }
}
