/*
 * Declares a parser that converts an ItemCopyStatus into a string.
 */
using Innovative.MyLibrary.Domain.Model.Services;

namespace Innovative.MyLibrary.Domain.Interfaces.Utilities
{
    public interface ICopyStatusParser
    {
        string GetStatus(ItemCopyStatus status);
    }
}
