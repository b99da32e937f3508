using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dratavo.Logging;
using Dratavo.Radium.Enumerations;
using Dratavo.Radium.Networking;
using Dratavo.Radium.PackageFormats;

namespace Dratavo.Radium.Core
{
	/// <summary>
	/// The tasks that must pass before the client starts: the service answers, the game
	/// database is there, the package formats are loaded.
	/// </summary>
	public static class CStartupManager
	{
		private static readonly List<StartupTask> _tasks = new List<StartupTask>();

		public static event EventHandler Started;

		#region Public Static Properties
		public static bool IsInitialized { get; private set; }
		public static bool Passed { get; private set; }
		#endregion

		#region Public Static Methods
		public static void Initialize()
		{
			_tasks.Clear();
			_tasks.Add(new StartupTask(EStartupTask.Reachability, () => ServiceClient.Get("status") != null));
			_tasks.Add(new StartupTask(EStartupTask.StorageData, LoadGameCache));
			_tasks.Add(new StartupTask(EStartupTask.PluginData, () => PackageFormatManager.Instance.IsInitialized));
			IsInitialized = true;
		}

		public static StartupTask GetTask(EStartupTask type)
		{
			return _tasks.First(t => t.Type == type);
		}

		/// <summary>
		/// Runs the tasks on a worker, each up to attempts times, then raises Started.
		/// </summary>
		public static Task Start(int attempts)
		{
			return Task.Run(() =>
			{
				bool passed = true;
				foreach (StartupTask task in _tasks)
				{
					task.Status = EStartupTaskStatus.Processing;
					bool success = false;
					for (int attempt = 0; attempt < attempts && !success; attempt++)
					{
						try
						{
							success = task.Work();
						}
						catch (Exception ex)
						{
							Logger.Error(ex, "Startup task " + task.Type + " failed.");
						}
					}
					task.Status = success ? EStartupTaskStatus.Success : EStartupTaskStatus.Failed;
					passed &= success;
				}
				Passed = passed;
				Logger.Info("Startup tasks finished.", new { Passed = passed });
				EventHandler handler = Started;
				if (handler != null)
				{
					handler(null, EventArgs.Empty);
				}
			});
		}
		#endregion

		/// <summary>
		/// The game database in the data folder, fetched from the service when it is missing.
		/// </summary>
		private static bool LoadGameCache()
		{
			string path = Path.Combine(RadiumApp.DataPath, "GameCache");
			if (!File.Exists(path))
			{
				string text = ServiceClient.Get("gamecache");
				if (text == null)
				{
					return false;
				}
				File.WriteAllText(path, text);
			}
			return true;
		}
	}
}
