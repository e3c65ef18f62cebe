namespace Innovative.MyLibrary.Domain.Model.Services
{
    public enum RequestabilityTypes
    {
        Etitle,
        Elink,
        Physical,
        ETitle = Etitle,
        ELink = Elink,
        None,
        RequestCopies,
        RequestTitle,
        BothAndShowCopies,
        unspecified,
        /// <summary>
        /// Unknown is last, not the zero value; an unset field reads as Etitle.
        /// </summary>
        Unknown
    }
}
