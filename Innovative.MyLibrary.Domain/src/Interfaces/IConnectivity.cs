/*
 * Answers synchronously whether a connection is currently available.
 */
namespace Innovative.MyLibrary.Domain.Interfaces
{
    public interface IConnectivity
    {
        bool IsConnected();
    }
}
