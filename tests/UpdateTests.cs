/*
 * Covers the client update check at launch: a found update saves the launch arguments and shuts
 * down before any splash, a failed check makes the next one skip, and stored arguments replay
 * after the current ones and are then cleared.
 */
using System.IO;
using Dratavo.Radium;
using Dratavo.Radium.Core;
using Dratavo.Radium.Mac;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Xunit;

namespace Dratavo.Tests
{
	public class UpdateTests : TestBase
	{
		[Fact]
		public void UpdateFoundStoresTheArgumentsAndShutsDownBeforeTheSplash()
		{
			Init();
			Serve("client/version", "1.0.1");
			Settings.LastUpdateCheckFailed = false;
			Settings.PreviousStartupArgs.Add("/old");
			var app = new AppDelegate();
			NSApplication.SharedApplication.Delegate = app;
			NSProcessInfo.ProcessInfo.Arguments = new[] { "/first", "/second" };
			try
			{
				// Version 1.0.1 is found, so the stored /old is replaced by this launch's two
				// arguments and saved to the settings file, and no argument is processed because
				// shutdown starts first.
				app.DidFinishLaunching(null);
				Assert.True(app.AppUpdateDetected);
				Assert.Equal(new[] { "/first", "/second" }, Settings.PreviousStartupArgs);
				Assert.Contains("<string>/second</string>", SavedSettings);
				AssertInOrder(Output, "Client update available.", "PrepareShutdown", "App Update Detected", "Starting Shutdown");
				Assert.DoesNotContain("StartupArg:", Output);
				Assert.DoesNotContain("[Window CISplashScreenWindow]", Output);
			}
			finally
			{
				PeriodicTasks.Instance.EndSession();
				Serve("client/version", "1.0.0");
				Settings.PreviousStartupArgs.Clear();
			}
		}

		[Fact]
		public void UpdateCheckFindsNoUpdateAndAFailedCheckSkipsTheNextOne()
		{
			Settings.LastUpdateCheckFailed = false;
			// With 1.0.0 served there is no update and the failure flag stays clear.
			Assert.False((bool)Call(typeof(AppDelegate), "CheckForUpdates"));
			Assert.False(Settings.LastUpdateCheckFailed);
			Serve("client/version", null);
			try
			{
				// With no version reply the check fails: it still returns false but marks the next
				// check to be skipped, which then logs why.
				Assert.False((bool)Call(typeof(AppDelegate), "CheckForUpdates"));
				Assert.True(RadiumApp.SkipStartupUpdate);
				Assert.False((bool)Call(typeof(AppDelegate), "CheckForUpdates"));
				Assert.Contains("Skipping startup update check because last update check failed.", Output);
			}
			finally
			{
				Serve("client/version", "1.0.0");
				Settings.LastUpdateCheckFailed = false;
			}
		}

		[Fact]
		public void StoredArgumentsReplayOnceAfterTheCurrentOnes()
		{
			Init();
			Settings.PreviousStartupArgs.AddRange(new[] { "/b", "/c" });
			var app = new AppDelegate();
			// args is private, so it is set through reflection as this launch's arguments.
			typeof(AppDelegate).GetField("args", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.SetValue(app, new[] { "/a" });
			Call(app, "ApplicationStartup");
			AssertInOrder(Output, "StartupArg: /a", "StartupArg: /b", "StartupArg: /c");
			// Replayed arguments are processed once and cleared; CoreManager keeps only the
			// current ones, and the saved settings hold an empty list.
			Assert.Empty(Settings.PreviousStartupArgs);
			Assert.Equal(new[] { "/a" }, CoreManager.StartupArgs);
			Assert.Contains("<PreviousStartupArgs />", SavedSettings);
		}
	}
}
