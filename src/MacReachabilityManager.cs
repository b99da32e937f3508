/*
 * Tracks reachability for named hosts, each wrapped in a Host that schedules a system
 * NetworkReachability notification. Initialize registers three entries once: the any-address, a
 * public web host and the service host. Losing the service host disconnects FriendsManager.
 * IsMacReachable combines the service host and network entries, and callers use it to gate network
 * checks.
 */
using System;
using Dratavo.Logging;
using System.Collections.Generic;
using System.Net;
using Dratavo.Radium.Friends;
using Dratavo.Common.Base;
using Dratavo.Radium.Networking;

namespace Dratavo.Radium.Mac
{

	
	public class MacReachabilityManager : BaseSingleton<MacReachabilityManager>
	{
		/// <summary>
		/// The flag is static, so a later Initialize call does nothing even though the constructor
		/// already ran it. MacPeriodicTaskImplementation makes such a call.
		/// </summary>
		private static Boolean Initialized = false;
		Dictionary<string, Host> connectionsByName = new Dictionary<string, Host> ();
		
		private class Host
		{
			public MonoMac.SystemConfiguration.NetworkReachability Reachability;

			/// <summary>
			/// Starts as true, so a first notification that reports the host as reachable changes
			/// nothing and fires no callback.
			/// </summary>
			public Boolean _reachable = true;
			public Action<Boolean> OnNetworkChanged = null;
			public string Address { get; set; }

			public Host (string addr, Action<Boolean> onChanged)
			{
				Address = addr;
				OnNetworkChanged = onChanged;
				Reachability = new MonoMac.SystemConfiguration.NetworkReachability (Address);
				// A host counts as reachable only when the Reachable flag is set and
				// ConnectionRequired is clear.
				Reachability.SetNotification (flags => { Reachable = (flags.HasFlag (MonoMac.SystemConfiguration.NetworkReachabilityFlags.Reachable) && !flags.HasFlag (MonoMac.SystemConfiguration.NetworkReachabilityFlags.ConnectionRequired)); }
				);
				Reachability.Schedule ();
			}

			public Boolean Reachable { 
				get {
					return _reachable;
				} 
				set {
					// The callback and the log line run only when the value actually changes.
					if (_reachable != value) {
						_reachable = value;
						if (OnNetworkChanged != null) {
							OnNetworkChanged (_reachable);
							Logger.Info ("[MacReachabilityManager] " + Address + " Test: " + (Reachable ? "Connected" : "No Connection Available."));
						}
					}
				}
			}


		}

		public MacReachabilityManager ()
		{
			Initialize ();
		}

		

		public void Initialize ()
		{
			if (Initialized) {
				return;
			}
			Initialized = true;

			//Monitors the IP 0.0.0.0, The is the most reliable test to see if they're connected to a LAN
			CreateReachability ("Network", System.Net.IPAddress.Any.ToString ());

			//Monitors Google to test if the Internet is available.
			CreateReachability ("Google", "www.google.com");

			//Monitors the host address for our service
			String host = ServiceConstants.ServiceHost.Replace ("https://", "");
			host = host.Replace ("/", "");
			CreateReachability ("ServiceHost", host, (connected) => {
				if (!connected) {
					Logger.Debug ("Calling Disconnect on FriendsManager from mac reachability.");
					FriendsManager.Instance.Disconnect ();
				}
			}
			);
		}

		public void CreateReachability (string name, string ipAddr, Action<Boolean> OnChanged = null)
		{
			try {
				Host host = new Host (ipAddr, OnChanged);
				// A duplicate name makes Add throw. That exception, and any failure while
				// constructing the Host, is caught and logged, and the entry is not added.
				connectionsByName.Add (name, host);
			} catch (Exception ex) {
				Logger.Error (ex, "[MacReachabilityManager] Unable to create reachability for " + name);
			}
		}

		public Boolean IsMacReachable ()
		{
			// The public web host entry is not consulted here. Only ServiceHost and Network decide
			// the result.
			return connectionsByName ["ServiceHost"].Reachable && connectionsByName ["Network"].Reachable;
		}
	}
}
