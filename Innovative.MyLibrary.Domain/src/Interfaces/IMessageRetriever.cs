/*
 * Maps an error code and message to a localized error message.
 */
using Innovative.MyLibrary.Domain.Model.Exceptions;

namespace Innovative.MyLibrary.Domain.Interfaces
{
    public interface IMessageRetriever
    {
        LocalizedErrorMessage GetMessage(string code, string message);
    }
}
