/*
 * Lists site categories; Default is the zero value, so an unset field reads as Default.
 */
namespace Innovative.MyLibrary.Domain.Model.Services
{
    public enum SiteCategory
    {
        Default,
        Sierra,
        Polaris,
        Unknown,
        University,
        Public
    }
}
