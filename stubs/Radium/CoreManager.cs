// Stand-in for the larger client's core (CoreManager, CommandProcessor), which the Mac front end only notifies: it logs what it is told.
using Dratavo.Logging;
using Dratavo.Radium.Enumerations;

namespace Dratavo.Radium.Core
{
	public static class CoreManager
	{
		public static string[] StartupArgs { get; set; }
		public static EClientState State { get; private set; }

		public static void ChangeState(EClientState state)
		{
			State = state;
			Logger.Info("Client state: " + state);
		}

		public static void Shutdown()
		{
			Logger.Info("CoreManager shut down.");
		}

		public static void SaveToDisk(bool force)
		{
			Logger.Info("CoreManager saved to disk.", new { Force = force });
		}
	}

	public static class CommandProcessor
	{
		public static void ProcessCommand(string command, bool isStartup)
		{
			Logger.Info("Command processed: " + command, new { IsStartup = isStartup });
		}
	}
}
