namespace Innovative.MyLibrary.Domain.Model.Services
{
    public enum AuthMethodName
    {
        /// <summary>
        /// Ldap is the zero value and thus the default when unset.
        /// </summary>
        Ldap,
        Native,
        NativeSIP,
        Sip2
    }
}
