// Stand-in for MonoMac's ObjCRuntime, WebKit and SystemConfiguration (Cocoa is not on these machines): selectors, native libraries, a web view that fetches nothing, reachability from the host's interfaces.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using MonoMac.Foundation;

namespace MonoMac.ObjCRuntime
{
	public class Selector
	{
		static readonly Dictionary<string, IntPtr> handles = new Dictionary<string, IntPtr>();
		public Selector(string name) => Name = name;
		public string Name { get; }

		/// One handle per name, as the runtime registers it.
		public IntPtr Handle => Register(Name);

		internal static IntPtr Register(string name)
		{
			lock (handles)
				return handles.TryGetValue(name, out var handle) ? handle : handles[name] = (IntPtr)(handles.Count + 1);
		}
	}

	public class Class
	{
		public Class(string name) => Handle = Selector.Register("class " + name);
		public IntPtr Handle { get; }
	}

	public static class Dlfcn
	{
		/// Loads the library when it exists, else gives IntPtr.Zero.
		public static IntPtr dlopen(string path, int mode) => NativeLibrary.TryLoad(path, out var handle) ? handle : IntPtr.Zero;

		public static int dlclose(IntPtr handle)
		{
			NativeLibrary.Free(handle);
			return 0;
		}
	}
}

namespace MonoMac.WebKit
{
	public class WebView : NSObject
	{
		public WebView(RectangleF frame, string frameName, string groupName) => MainFrame = new WebFrame(this);
		public WebFrame MainFrame { get; }
		public event EventHandler OnFinishedLoading;

		/// Test hook: the request that a web view was last asked to load.
		public static NSUrlRequest LastRequest { get; private set; }

		internal void Load(NSUrlRequest request)
		{
			LastRequest = request;
			Console.WriteLine("[WebView] load " + request.Url.AbsoluteString);
			MainLoop.Post(() => OnFinishedLoading?.Invoke(this, EventArgs.Empty));
		}
	}

	/// Loads nothing: the request is recorded and the load finishes at once.
	public class WebFrame : NSObject
	{
		readonly WebView view;
		internal WebFrame(WebView view) => this.view = view;
		public void LoadRequest(NSUrlRequest request) => view.Load(request);
	}
}

namespace MonoMac.SystemConfiguration
{
	[Flags]
	public enum NetworkReachabilityFlags { Reachable = 1, ConnectionRequired = 2 }

	/// Reports from the machine's interfaces, without lookups or traffic: once when scheduled, and at each change.
	public class NetworkReachability
	{
		static readonly List<NetworkReachability> scheduled = new List<NetworkReachability>();
		static readonly Dictionary<string, bool> forced = new Dictionary<string, bool>();
		readonly string host;
		Action<NetworkReachabilityFlags> notify;

		static NetworkReachability() => NetworkChange.NetworkAvailabilityChanged += (sender, e) => Notify(null);

		public NetworkReachability(string host) => this.host = host;
		public void SetNotification(Action<NetworkReachabilityFlags> callback) => notify = callback;

		public void Schedule()
		{
			lock (scheduled)
				scheduled.Add(this);
			Report();
		}

		/// Test hook: host counts as reachable or not, whatever the network says; its watchers are told.
		public static void SetReachableForTests(string host, bool reachable)
		{
			lock (forced)
				forced[host] = reachable;
			Notify(host);
		}

		static void Notify(string host)
		{
			lock (scheduled)
				foreach (var r in scheduled.Where(r => host == null || r.host == host))
					r.Report();
		}

		void Report() => MainLoop.Post(() => notify?.Invoke(Reachable() ? NetworkReachabilityFlags.Reachable : 0));

		/// The loopback interface counts only for a host on this machine.
		bool Reachable()
		{
			lock (forced)
				if (forced.TryGetValue(host, out var reachable))
					return reachable;
			bool local = host == "0.0.0.0" || host.Contains("127.0.0.1") || host.Contains("localhost");
			return NetworkInterface.GetIsNetworkAvailable() || NetworkInterface.GetAllNetworkInterfaces()
				.Any(n => n.OperationalStatus == OperationalStatus.Up && (local || n.NetworkInterfaceType != NetworkInterfaceType.Loopback));
		}
	}
}
