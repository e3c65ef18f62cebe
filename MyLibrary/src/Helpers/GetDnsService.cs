using Plugin.CurrentActivity;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;

namespace MyLibrary.Helpers
{
	public static class GetDnsService
	{
		public static string[] GetDnsServers()
		{
			string[] dnsServerAddresses;
			// From Lollipop on, connectivity APIs give per-network DNS; older versions fall back
			// to .NET interface data.
			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
			{
				dnsServerAddresses = GetServersMethodConnectivityManager();
			}
			else
			{
				dnsServerAddresses = GetDnsAdressAndroidOld();
			}

			// An empty list is turned into null so callers check a single condition.
			if (dnsServerAddresses == null || dnsServerAddresses.Length == 0) return null;

			return dnsServerAddresses;
		}

		/// <summary>
		/// All the routes on the system are scanned, until the route is found all traffic by default
		/// If found, you will receive a list of DNS servers that are used for this connection
		/// </summary>
		/// <param name="linkProperties">an object containing information related to the network</param>
		/// <returns>Is there a default route</returns>
		private static bool LinkPropertiesHasDefaultRoute(Android.Net.LinkProperties linkProperties)
		{
			foreach (var route in linkProperties.Routes)
			{
				if (route.IsDefaultRoute) return true;
			}

			return false;
		}

		/// <summary>
		/// The method uses the standard .Net method,
		/// which information is displayed for all networks used by the device.
		/// </summary> 
		/// <returns>Array of strings with DNS addresses</returns>
		public static string[] GetDnsAdressAndroidOld()
		{
			try
			{
				var networkCards = NetworkInterface.GetAllNetworkInterfaces();
				var dnsAddresses = new List<string>();
				foreach (var networkCard in networkCards)
				{
					var networkCardProperties = networkCard.GetIPProperties();
					var dnsAddressCollection = networkCardProperties.DnsAddresses;
					// Interfaces with no DNS entries are skipped; duplicates across interfaces are
					// listed once.
					if (dnsAddressCollection == null || dnsAddressCollection.Count == 0) continue;

					foreach (IPAddress ipAddress in dnsAddressCollection)
					{
						var ipData = ipAddress.ToString();
						if (!dnsAddresses.Contains(ipData))
							dnsAddresses.Add(ipData);
					}
				}

				return dnsAddresses.ToArray();
			}
			catch (Exception)
			{
			}

			return null;
		}

		/// <summary>
		///  The method uses only Android methods to receive all the necessary information,
		///  information is filtered by connection, are not taken into account connection via VPN and others.
		/// </summary> 
		/// <returns>Array of strings with DNS addresses</returns>
		private static string[] GetServersMethodConnectivityManager()
		{
			try
			{
				var defaultRouteDnsServerAddresses = new List<string>();
				var connectionsDnsServerAddresses = new List<string>();
				var context = CrossCurrentActivity.Current.AppContext;
				// Context comes from the application, so no activity need be current.
				var connectivityManager = context.GetSystemService(Android.Content.Context.ConnectivityService) as Android.Net.ConnectivityManager;
				if (connectivityManager != null)
				{
					var allNetworks = connectivityManager.GetAllNetworks();

					//For every network
					foreach (var network in allNetworks)
					{
						var networkInfo = connectivityManager.GetNetworkInfo(network);

						//if you work through VPN / proxy server / etc or outdated data on the active network, we skip the iteration
						if(networkInfo.IsConnected)
						{
							var linkProperties = connectivityManager.GetLinkProperties(network);
							var dnsServers = linkProperties.DnsServers;
							// Networks holding the default route are preferred; others are kept
							// only as a fallback.
							if (LinkPropertiesHasDefaultRoute(linkProperties))
							{
								foreach (var ipAddress in dnsServers)
								{
									var host = ipAddress.HostAddress;
									defaultRouteDnsServerAddresses.Add(host);
								}
							}
							else
							{
								foreach (var ipAddress in dnsServers)
								{
									var host = ipAddress.HostAddress;
									connectionsDnsServerAddresses.Add(host);
								}
							}
						}
					}
				}

				//At this stage, this situation should not work out,
				//that there are no available routes/networks,
				//but possible available connections/networks.
				//In this case, the list will contain bound networks.
				if (defaultRouteDnsServerAddresses.Count == 0)
				{
					// Used only when no connected network has a default route.
					defaultRouteDnsServerAddresses.AddRange(connectionsDnsServerAddresses);
				}

				if (defaultRouteDnsServerAddresses.Count > 0)
				{
					return defaultRouteDnsServerAddresses.ToArray();
				}
			}
			catch (Exception)
			{
			}

			return null;
		}
	}
}
