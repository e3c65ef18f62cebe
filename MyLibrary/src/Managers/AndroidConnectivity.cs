/*
 * Reports whether the device currently has network connectivity, using the connectivity plugin.
 */
using Innovative.MyLibrary.Domain.Interfaces;
using Plugin.Connectivity;

namespace MyLibrary.Managers
{
    public class AndroidConnectivity : IConnectivity
    {
        public bool IsConnected()
        {
            return CrossConnectivity.Current.IsConnected;
        }
    }
}
