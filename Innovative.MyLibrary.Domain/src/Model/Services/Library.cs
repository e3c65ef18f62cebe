/*
 * Holds one library's settings for the app: its contact details, which account and hold actions
 * the patron may take, its site category, and its links and material type map.
 */
using System.Collections.Generic;
using Innovative.MyLibrary.Domain.Model.ApiModel;

namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// One library's details. BookJacketUrl holds "%@" where an ISBN goes.
    /// </summary>
    public class Library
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

        public SiteCategory SiteCategory { get; set; }

        /// <summary>
        /// Starts as an empty list, so a Library built without links can still be enumerated.
        /// SocialMediaLinks and MaterialTypeMap have no such default and may be null.
        /// </summary>
        public List<Link> Links { get; set; } = new List<Link>();

        public List<SocialMediaLink> SocialMediaLinks { get; set; }

        public List<MaterialTypeMapApiModel> MaterialTypeMap { get; set; }
    }
}
