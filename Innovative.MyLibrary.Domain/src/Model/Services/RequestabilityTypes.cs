namespace Innovative.MyLibrary.Domain.Model.Services
{
    public enum RequestabilityTypes
    {
        Etitle,
        Elink,
        Physical,
        None,
        RequestTitle,
        BothAndShowCopies,
        unspecified,
        /// <summary>
        /// Unknown is last, not the zero value; an unset field reads as Etitle.
        /// </summary>
        Unknown,
        ETitle = Etitle,
        ELink = Elink,
        /// <summary>
        /// The details screen's name for a physical title, requested through its copies.
        /// </summary>
        RequestCopies = Physical
    }
}
