// Stand-in for MonoMac's process, bundle, workspace and screen classes (Cocoa is not on these machines): facts read from this Linux host.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace MonoMac.Foundation
{
	public class NSProcessInfo : NSObject
	{
		public static NSProcessInfo ProcessInfo { get; } = new NSProcessInfo();
		public string[] Arguments { get; set; } = Environment.GetCommandLineArgs().Skip(1).ToArray();
		public int ProcessIdentifier => Environment.ProcessId;
		public string OperatingSystemVersionString => "Version " + (Environment.GetEnvironmentVariable("MONOMAC_SYSTEM_VERSION") ?? "10.9.5") + " (Build 0A000)";
	}

	public class NSBundle : NSObject
	{
		NSBundle(string path) => BundlePath = path;

		/// The .app around Contents/MacOS, or the program's own folder when it does not run from one.
		public static NSBundle MainBundle { get; } = new NSBundle(Path.GetFileName(AppContext.BaseDirectory.TrimEnd('/')) == "MacOS"
			? Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../..")).TrimEnd('/') : AppContext.BaseDirectory.TrimEnd('/'));

		public string BundlePath { get; }
		internal Dictionary<string, string> Info => ReadInfo(BundlePath);

		/// The string values of a bundle's Contents/Info.plist, empty when there is none.
		internal static Dictionary<string, string> ReadInfo(string bundle)
		{
			var info = new Dictionary<string, string>();
			var path = Path.Combine(bundle, "Contents/Info.plist");
			if (File.Exists(path))
			{
				var entries = XDocument.Load(path).Root.Element("dict").Elements().ToArray();
				for (int i = 0; i + 1 < entries.Length; i++)
					if (entries[i].Name == "key")
						info[entries[i].Value] = entries[i + 1].Value;
			}
			return info;
		}
	}

	public class NSTask : NSObject
	{
		public static NSTask LaunchFromPath(string path, string[] arguments)
		{
			Process.Start(new ProcessStartInfo(path, arguments) { UseShellExecute = false });
			return new NSTask();
		}
	}
}

namespace MonoMac.AppKit
{
	using MonoMac.Foundation;

	public class NSRunningApplication : NSObject
	{
		readonly int pid;
		readonly string bundle;

		NSRunningApplication(int pid, string bundle)
		{
			this.pid = pid;
			this.bundle = bundle;
		}

		public static NSRunningApplication CurrentApplication => new NSRunningApplication(Environment.ProcessId, NSBundle.MainBundle.BundlePath);
		public string LocalizedName => NSBundle.ReadInfo(bundle).GetValueOrDefault("CFBundleName");
		public string BundleIdentifier => NSBundle.ReadInfo(bundle).GetValueOrDefault("CFBundleIdentifier");
		public NSUrl BundleUrl => new NSUrl("file://" + bundle + "/");
		public bool Terminated => !Directory.Exists("/proc/" + pid);

		/// This process, and each other one whose program is in some bundle's Contents/MacOS.
		internal static NSRunningApplication[] All()
		{
			var all = new List<NSRunningApplication> { CurrentApplication };
			foreach (var dir in Directory.GetDirectories("/proc"))
			{
				if (!int.TryParse(Path.GetFileName(dir), out var pid) || pid == Environment.ProcessId)
					continue;
				try
				{
					var cwd = new DirectoryInfo(dir + "/cwd").LinkTarget;
					// The program is the command itself, or what dotnet runs: not a wrapper's argument (timeout, sh -c).
					var argv = File.ReadAllText(dir + "/cmdline").Split('\0');
					var program = argv.Take(Path.GetFileName(argv[0]) == "dotnet" ? argv.Length : 1).FirstOrDefault(a => Path.GetFileName(Path.GetDirectoryName(a)) == "MacOS"
						&& Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(a))) == "Contents");
					if (program != null)
						all.Add(new NSRunningApplication(pid, Path.GetFullPath(Path.Combine(cwd, program, "../../..")).TrimEnd('/')));
				}
				catch (Exception)
				{
					// the process ended while it was read, or is not ours to read
				}
			}
			return all.ToArray();
		}
	}

	public class NSWorkspace : NSObject
	{
		public static NSWorkspace SharedWorkspace { get; } = new NSWorkspace();
		public static NSString WillPowerOffNotification { get; } = new NSString("NSWorkspaceWillPowerOffNotification");
		public NSNotificationCenter NotificationCenter { get; } = new NSNotificationCenter();
		public NSRunningApplication[] RunningApplications => NSRunningApplication.All();
	}

	public class NSScreen : NSObject
	{
		public static NSScreen MainScreen { get; } = new NSScreen();
		public static NSScreen[] Screens => new[] { MainScreen };
		public RectangleF Frame => new RectangleF(0, 0, 1440, 900);
		public RectangleF VisibleFrame => new RectangleF(0, 0, 1440, 877);
		public NSDictionary DeviceDescription { get; } = new NSDictionary(new NSString("NSScreenNumber"), new NSNumber(1));
	}
}
