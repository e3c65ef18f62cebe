/*
 * Holds the string keys under which local storage entries are saved and looked up.
 */
namespace Innovative.MyLibrary.Infrastructure.LocalStorage
{
    public static class StorageConstants
    {
        public static readonly string HoldsKey = "holds";
        public static readonly string CheckoutKey = "checkouts";
        public static readonly string AccountHoldsKey = "account_holds";
        public static readonly string AccountCheckoutsKey = "account_checkouts";
        public static readonly string AccountProfileKey = "account_profile";
        public static readonly string AccountFinesKey = "account_fines";
        public static readonly string AccountEtitleCheckOut = "account_etitle";
        public static readonly string LoginsKey = "library_logins";
        /// <summary>
        /// Unlike the other keys, this one is a prefix: LibraryStorage appends the library id, so
        /// each library gets its own entry, such as "library_7".
        /// </summary>
        public static readonly string LibraryKey = "library_";
        public static readonly string EphemeralHoldsKey = "ephemeral_holds_key";
        public static readonly string NotificationsKey = "notifications";
    }
}
