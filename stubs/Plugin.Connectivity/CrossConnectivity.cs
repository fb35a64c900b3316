// Stand-in for Xam.Plugin.Connectivity, which no registry here serves: the members that the
// app calls, reporting the real state of this machine's network.
using System;
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    public interface IConnectivity
    {
        bool IsConnected { get; }

        event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new NetworkConnectivity();

        class NetworkConnectivity : IConnectivity
        {
            public NetworkConnectivity()
            {
                NetworkChange.NetworkAvailabilityChanged += (s, e) =>
                    ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = e.IsAvailable });
            }

            public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();

            public event ConnectivityChangedEventHandler ConnectivityChanged;
        }
    }
}
