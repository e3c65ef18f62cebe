/*
 * Supplies the current locale as a string for culture-dependent code.
 */
namespace Innovative.MyLibrary.Domain.Interfaces
{
    public interface ILocalization
    {
        string GetCurrentLocale();
    }
}
