/*
 * xUnit tests that drive AppDelegate through TestBase helpers and check the text that reaches
 * Output, along with the saved settings. Call invokes a member by name, on an instance or, when
 * given a type, statically. They cover the OS version check at launch, the refusal of a second
 * running copy of the bundle, how launch arguments choose the client state and dev mode, the
 * legacy voice-settings flag, and the order of the shutdown steps.
 */
using System;
using System.Diagnostics;
using System.IO;
using Dratavo.Radium;
using Dratavo.Radium.Core;
using Dratavo.Radium.Enumerations;
using Dratavo.Radium.Mac;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Xunit;

namespace Dratavo.Tests
{
	public class AppDelegateTests : TestBase
	{
		/// <summary>
		/// The version is set through MONOMAC_SYSTEM_VERSION: 10.7.5 must produce the alert and
		/// 10.8.5 must not. The finally block clears the variable and ends the PeriodicTasks
		/// session, so neither carries over into later tests.
		/// </summary>
		[Theory]
		[InlineData("10.7.5", true)]
		[InlineData("10.8.5", false)]
		public void OnlyMacOS108AndLaterAreSupported(string version, bool refused)
		{
			Init();
			Environment.SetEnvironmentVariable("MONOMAC_SYSTEM_VERSION", version);
			NSProcessInfo.ProcessInfo.Arguments = new string[0];
			try
			{
				new AppDelegate().DidFinishLaunching(null);
				Assert.Equal(refused, Output.Contains("[Alert] Dratavo is currently only supported on 10.8 or higher."));
			}
			finally
			{
				Environment.SetEnvironmentVariable("MONOMAC_SYSTEM_VERSION", null);
				PeriodicTasks.Instance.EndSession();
			}
		}

		[Fact]
		public void ASecondCopyOfTheSameBundleIsRefused()
		{
			var app = new AppDelegate();
			Assert.True((bool)Call(app, "IsOnlyInstance"));
			// A symlink to /bin/sleep at the bundle's executable path looks like a second copy of
			// the app while "sleep 30" runs. The link is made only once and reused on later runs.
			// After the process is killed and waited for, the third check must see it gone.
			string copy = Path.Combine(AppContext.BaseDirectory, "Contents/MacOS/Dratavo");
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			if (!File.Exists(copy))
				File.CreateSymbolicLink(copy, "/bin/sleep");
			using (var other = Process.Start(copy, "30"))
			{
				Assert.False((bool)Call(app, "IsOnlyInstance"));
				other.Kill();
				other.WaitForExit();
			}
			Assert.True((bool)Call(app, "IsOnlyInstance"));
		}

		/// <summary>
		/// For example, with no argument DevMode is null, so the anonymous object prints as "{
		/// DevMode =  }". "/devMode" gives "True", and "/noDevMode" after it gives "False".
		/// </summary>
		[Theory]
		[InlineData("/silent", EClientState.Tray, "")]
		[InlineData("/tray", EClientState.Tray, "")]
		[InlineData("", EClientState.Chat, "")]
		[InlineData("/devMode", EClientState.Chat, "True")]
		[InlineData("/devMode /noDevMode", EClientState.Chat, "False")]
		public void LaunchArgumentsChooseTheStateAndDevMode(string line, EClientState state, string devMode)
		{
			// RemoveEmptyEntries turns the empty case into an empty array instead of one empty
			// argument.
			string[] args = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			RadiumApp.Initialize(args);
			new AppDelegate().InitializeMainWindow(args);
			Assert.Equal(state, CoreManager.State);
			Assert.Contains("HtmlManager initialized. { DevMode = " + devMode + " }", Output);
		}

		/// <summary>
		/// Three passes: with the flag unset the file stays. With the flag set the file is deleted
		/// and the flag cleared. With the flag set and no file, the message is logged and the flag
		/// is still cleared.
		/// </summary>
		[Fact]
		public void LegacyFlagDeletesVoiceSettingsAndIsAlwaysCleared()
		{
			var app = new AppDelegate();
			string voice = Path.Combine(RadiumApp.DataPath, "Voice.settings");
			Directory.CreateDirectory(RadiumApp.DataPath);
			File.WriteAllText(voice, "");
			Call(app, "LegacyDestroyVoiceSettingsFile");
			Assert.True(File.Exists(voice));
			Settings.LegacyDestroyVoiceSettingsFile = true;
			Call(app, "LegacyDestroyVoiceSettingsFile");
			Assert.False(File.Exists(voice));
			Assert.False(Settings.LegacyDestroyVoiceSettingsFile);
			Settings.LegacyDestroyVoiceSettingsFile = true;
			Call(app, "LegacyDestroyVoiceSettingsFile");
			Assert.Contains("LegacyDestroyVoiceSettingsFile true but file not found to destroy.", Output);
			Assert.False(Settings.LegacyDestroyVoiceSettingsFile);
		}

		/// <summary>
		/// PrepareShutdown is called statically. The steps must appear in exactly this order, and
		/// afterwards the saved settings must show IsFirstRun false and LastClientVersion 1.0.0.
		/// </summary>
		[Fact]
		public void PrepareShutdownSavesTheSettingsThenShutsTheClientDownInOrder()
		{
			Settings.IsFirstRun = true;
			Settings.LastClientVersion = null;
			Call(typeof(AppDelegate), "PrepareShutdown");
			AssertInOrder(Output, "PrepareShutdown", "CoreManager shut down.", "AudioManager disposed.",
				"CoreManager saved to disk. { Force = True }", "FriendsManager shut down.");
			string saved = SavedSettings;
			Assert.Contains("<IsFirstRun>false</IsFirstRun>", saved);
			Assert.Contains("<LastClientVersion>1.0.0</LastClientVersion>", saved);
		}
	}
}
