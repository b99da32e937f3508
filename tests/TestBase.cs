using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Dratavo.Common;
using Dratavo.Radium;
using Dratavo.Radium.Settings;
using MonoMac.AppKit;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dratavo.Tests
{
	/// <summary>
	/// Every test shares one data folder and one service stand-in on a free loopback port, and
	/// sees what the program prints.
	/// </summary>
	public abstract class TestBase : IDisposable
	{
		protected static readonly string Root = Directory.CreateTempSubdirectory("dratavo-tests").FullName;
		protected static readonly string ServiceData = Path.Combine(Root, "service");
		private readonly TextWriter _console = Console.Out;
		private readonly StringWriter _output = new StringWriter();

		static TestBase()
		{
			// Tests block pool threads while they wait; timers must still fire on time.
			ThreadPool.SetMinThreads(16, 16);
			RadiumApp.DataPath = Path.Combine(Root, "client");
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			Environment.SetEnvironmentVariable("DRATAVO_SERVICE_HOST", prefix);
			Serve("status", "OK");
			Serve("client/version", "1.0.0");
			Serve("gamecache", "Example Game");
			Serve("announcements", "Welcome");
			Dratavo.Service.Program.Start(prefix, ServiceData);
		}

		protected TestBase()
		{
			Console.SetOut(TextWriter.Synchronized(_output));
		}

		public void Dispose()
		{
			Console.SetOut(_console);
		}

		protected string Output
		{
			get { return _output.ToString(); }
		}

		/// <summary>
		/// Global.settings as saved in the data folder.
		/// </summary>
		protected static string SavedSettings
		{
			get { return File.ReadAllText(Path.Combine(RadiumApp.DataPath, "Global.settings")); }
		}

		protected static GlobalSettings Settings
		{
			get { return GlobalSettings.Instance; }
		}

		/// <summary>
		/// Makes the test's thread the main thread, as NSApplication.Main's would be.
		/// </summary>
		protected static void Init()
		{
			NSApplication.Init();
			AppHelper.UIContext = SynchronizationContext.Current;
		}

		protected static bool Pump(Func<bool> condition, double seconds = 10)
		{
			return NSApplication.SharedApplication.RunUntil(condition, seconds);
		}

		/// <summary>
		/// Puts a file in the service stand-in's data, or takes it away (null).
		/// </summary>
		protected static void Serve(string path, string text)
		{
			string file = Path.Combine(ServiceData, path);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			if (text == null)
				File.Delete(file);
			else
				File.WriteAllText(file, text);
		}

		protected static string[] Reports()
		{
			string folder = Path.Combine(ServiceData, "bugreports");
			return Directory.Exists(folder)
				? Directory.GetFiles(folder).OrderBy(f => int.Parse(Path.GetFileName(f))).Select(File.ReadAllText).ToArray()
				: new string[0];
		}

		/// <summary>
		/// Calls a private method of the program (target: an object, or a type for a static one).
		/// </summary>
		protected static object Call(object target, string name, params object[] args)
		{
			Type type = target as Type ?? target.GetType();
			return type.GetMethod(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
				.Invoke(target is Type ? null : target, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		protected static void SetStatic(Type type, string name, object value)
		{
			type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
		}

		protected static void AssertInOrder(string text, params string[] parts)
		{
			int at = -1;
			foreach (string part in parts)
			{
				int next = text.IndexOf(part, at + 1, StringComparison.Ordinal);
				Assert.True(next > at, "\"" + part + "\" missing or out of order");
				at = next;
			}
		}
	}
}
