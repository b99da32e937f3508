using System.Collections.Generic;
using Dratavo.Common.Base;

namespace Dratavo.Radium.Settings
{
	/// <summary>
	/// Settings of the whole client, kept in Global.settings.
	/// </summary>
	public class GlobalSettings : BaseSettings<GlobalSettings>
	{
		public GlobalSettings()
		{
			PreviousStartupArgs = new List<string>();
			IsFirstRun = true;
		}

		public string Username { get; set; }
		public List<string> PreviousStartupArgs { get; set; }
		public bool LegacyDestroyVoiceSettingsFile { get; set; }
		public bool IsFirstRun { get; set; }
		public string LastClientVersion { get; set; }
		public bool LastUpdateCheckFailed { get; set; }
	}

	/// <summary>
	/// Voice settings, kept in Voice.settings.
	/// </summary>
	public class VoiceSettings : BaseSettings<VoiceSettings>
	{
	}
}
