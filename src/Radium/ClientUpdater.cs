using System;
using System.Threading;
using Dratavo.Common.Base;
using Dratavo.Logging;
using Dratavo.Radium.Networking;
using Dratavo.Radium.Settings;

namespace Dratavo.Radium
{
	/// <summary>
	/// Asks the service for the newest client version.
	/// </summary>
	public class ClientUpdater : BaseSingleton<ClientUpdater>
	{
		public event EventHandler ClientUpdating;

		/// <summary>
		/// Raises ClientUpdating and returns true when the service has a newer version.
		/// </summary>
		public bool StartupCheck(CancellationToken token, bool silent)
		{
			Logger.Info("Checking for a client update.", new { Silent = silent });
			if (IsUpdateAvailable(token) != true)
			{
				return false;
			}
			EventHandler handler = ClientUpdating;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
			return true;
		}

		/// <summary>
		/// Null when the service gave no answer in time, which is remembered as a failed check.
		/// </summary>
		public bool? IsUpdateAvailable(CancellationToken token)
		{
			string answer = ServiceClient.Get("client/version", token);
			GlobalSettings settings = BaseSettings<GlobalSettings>.Instance;
			settings.LastUpdateCheckFailed = answer == null || token.IsCancellationRequested;
			settings.Save();
			if (settings.LastUpdateCheckFailed)
			{
				Logger.Error("The update check got no answer.");
				return null;
			}
			Version latest = Version.Parse(answer.Trim());
			if (latest <= RadiumApp.ApplicationVersion)
			{
				return false;
			}
			Logger.Info("Client update available.", new { Version = latest });
			return true;
		}
	}
}
