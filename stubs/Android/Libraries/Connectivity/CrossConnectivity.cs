// Stands in for Plugin.Connectivity (Xam.Plugin.Connectivity): the device's network state, changed by the console's
// offline/online.
using System;
using AndroidStandIn;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Abstractions.ConnectivityImplementation Current { get; } = new Abstractions.ConnectivityImplementation();
    }
}

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityImplementation
    {
        private EventHandler<ConnectivityChangedEventArgs> changed;
        private Device hooked;

        public bool IsConnected => Device.Current.Connected;

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                if (hooked != Device.Current)
                {
                    hooked = Device.Current;
                    Device.Current.ConnectivityChanged += (sender, connected) => changed?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = connected });
                }
                changed += value;
            }
            remove => changed -= value;
        }
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }
}
