namespace Innovative.MyLibrary.Domain.Model.Services
{
    public enum AuthMethodName
    {
        /// <summary>
        /// Ldap is the zero value and thus the default when unset.
        /// </summary>
        Ldap,
        Native,
        /// <summary>
        /// The sign-in screen's name for the native method ("native" on the server).
        /// </summary>
        NativeSIP = Native,
        Sip2
    }
}
