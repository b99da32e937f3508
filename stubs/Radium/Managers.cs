// Stand-ins for the larger client's managers that the Mac front end only notifies: each logs what it is told.
using System;
using Dratavo.Common.Base;
using Dratavo.Logging;

namespace Dratavo.Radium
{
	public static class Window
	{
		public static event EventHandler RequestShutdown;

		public static void RaiseRequestShutdown()
		{
			Logger.Info("Window: shutdown requested.");
			EventHandler handler = RequestShutdown;
			if (handler != null)
			{
				handler(null, EventArgs.Empty);
			}
		}
	}
}

namespace Dratavo.Radium.Desktop
{
	public static class Laguna
	{
		public static void RadiumInitialized()
		{
			Logger.Info("Laguna: Radium initialized.");
		}
	}
}

namespace Dratavo.Radium.Html
{
	public class HtmlManager : BaseSingleton<HtmlManager>
	{
		public void Initialize(bool? devMode)
		{
			Logger.Info("HtmlManager initialized.", new { DevMode = devMode });
		}

		public void RadiumInitialized()
		{
			Logger.Info("HtmlManager: Radium initialized.");
		}
	}
}

namespace Dratavo.Radium.Friends
{
	public class FriendsManager : BaseSingleton<FriendsManager>
	{
		public void Disconnect()
		{
			Logger.Info("FriendsManager disconnected.");
		}

		public void Shutdown()
		{
			Logger.Info("FriendsManager shut down.");
		}
	}
}

namespace Dratavo.Radium.Voice
{
	public class VoiceManager : BaseSingleton<VoiceManager>
	{
		public void DoPeriodicTasks()
		{
			Logger.Debug("VoiceManager periodic tasks.");
		}
	}
}

namespace Dratavo.Radium.Voice.Audio
{
	public class AudioManager : BaseSingleton<AudioManager>, IDisposable
	{
		public void Dispose()
		{
			Logger.Info("AudioManager disposed.");
		}
	}
}

namespace DratavoAudioManager.MacAudio
{
	public class CoreAudioDeviceManager : BaseSingleton<CoreAudioDeviceManager>
	{
		public void Initialize()
		{
			Logger.Info("CoreAudioDeviceManager initialized.");
		}
	}
}

namespace Dratavo.Radium.Plugins
{
	public class PluginManager : BaseSingleton<PluginManager>
	{
		public void SignalLoaded()
		{
			Logger.Info("PluginManager: plugins loaded.");
		}
	}
}

namespace Dratavo.Radium.PackageFormats
{
	public class PackageFormatManager : BaseSingleton<PackageFormatManager>
	{
		public bool IsInitialized { get; private set; }

		public void Initialize()
		{
			IsInitialized = true;
			Logger.Info("PackageFormatManager initialized.");
		}
	}
}
