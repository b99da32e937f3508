/*
 * Holds the client's launch modes, client states, startup steps and their statuses, plus
 * single-member warning and compatibility kinds. StartupTask's Status starts at None.
 */
namespace Dratavo.Radium.Enumerations
{
	public enum ELaunchMode
	{
		Normal,
		Silent,
		Tray
	}

	public enum EClientState
	{
		Tray,
		Chat
	}

	public enum EStartupTask
	{
		Reachability,
		StorageData,
		PluginData
	}

	public enum EStartupTaskStatus
	{
		None,
		Processing,
		Success,
		Failed
	}

	public enum EWarningFrequency
	{
		ClientStartup
	}

	public enum ECompatibilityLevel
	{
		Incompatible
	}
}
