using System;
using Dratavo.Common.Base;
using Dratavo.Logging;
using Dratavo.Radium.Networking;
using Dratavo.Radium.Settings;
using Dratavo.ServiceClients.Contracts;

namespace Dratavo.Radium.BugReporting
{
	/// <summary>
	/// Sends bug reports to the service's bugreports folder.
	/// </summary>
	public static class BugReportingHelper
	{
		public static void SubmitCrashReport(Exception ex, string user, string description, BugReportType type)
		{
			ServiceClient.Post("bugreports",
				"Type: " + type + "\nUser: " + user + "\nDescription: " + description
				+ "\nVersion: " + RadiumApp.ApplicationVersion + "\nException: " + ex + "\n");
			Logger.Info("Bug report submitted.", new { Type = type, User = user });
		}

		/// <summary>
		/// An automatic crash report with the stored username; never throws.
		/// </summary>
		public static void SafelySubmitAutoReport(Exception ex, string description)
		{
			try
			{
				SubmitCrashReport(ex, BaseSettings<GlobalSettings>.Instance.Username, description, BugReportType.Crash);
			}
			catch (Exception error)
			{
				Logger.Error(error, "Failed to submit automatic report.");
			}
		}
	}
}
