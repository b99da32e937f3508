using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Dratavo.Common.Base;
using Dratavo.Logging;
using Dratavo.Radium.Enumerations;
using Dratavo.Radium.Settings;

namespace Dratavo.Radium
{
	public enum RadiumAppInitializationResult
	{
		None,
		Shutdown,
		Handle
	}

	/// <summary>
	/// The client application: its name, version, data folder and launch mode.
	/// </summary>
	public static class RadiumApp
	{
		#region Public Static Properties
		public const string ApplicationTitle = "Dratavo";

		public static Version ApplicationVersion
		{
			get
			{
				Version version = Assembly.GetExecutingAssembly().GetName().Version;
				return new Version(version.Major, version.Minor, version.Build);
			}
		}

		public static string DataPath { get; set; } = Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), ApplicationTitle);

		public static ELaunchMode LaunchMode { get; private set; }

		/// <summary>
		/// The startup update check is skipped after one that failed.
		/// </summary>
		public static bool SkipStartupUpdate
		{
			get { return BaseSettings<GlobalSettings>.Instance.LastUpdateCheckFailed; }
		}
		#endregion

		public static event EventHandler ShutdownRequested;

		#region Public Static Methods
		/// <summary>
		/// Reads the launch mode from the arguments and makes the data folder.
		/// </summary>
		public static RadiumAppInitializationResult Initialize(string[] args)
		{
			args = args ?? new string[0];
			LaunchMode = args.Contains("/silent") ? ELaunchMode.Silent
				: args.Contains("/tray") ? ELaunchMode.Tray : ELaunchMode.Normal;
			try
			{
				Directory.CreateDirectory(DataPath);
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Unable to create the data folder " + DataPath);
				return RadiumAppInitializationResult.Shutdown;
			}
			return RadiumAppInitializationResult.None;
		}

		public static void RequestShutdown()
		{
			EventHandler handler = ShutdownRequested;
			if (handler != null)
			{
				handler(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// An older version left the username in Login.txt: it moves into the settings.
		/// </summary>
		public static void MigrateLogin()
		{
			string path = Path.Combine(DataPath, "Login.txt");
			if (!File.Exists(path))
			{
				return;
			}
			BaseSettings<GlobalSettings>.Instance.Username = File.ReadLines(path).FirstOrDefault();
			File.Delete(path);
			BaseSettings<GlobalSettings>.Instance.Save();
			Logger.Info("Migrated the login of an older version.");
		}
		#endregion
	}
}
