/*
 * Drives client startup from launch through the splash: the startup manager's attempts and
 * results, the splash's growing retry countdown, and the alert that replaces retries when an
 * incompatible program is running. Startup state is static, so each splash test first resets it
 * with ForgetStartup, and tests that take the status reply away restore it in finally.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Dratavo.Radium;
using Dratavo.Radium.Core;
using Dratavo.Radium.Enumerations;
using Dratavo.Radium.Mac;
using Dratavo.Radium.PackageFormats;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Xunit;

namespace Dratavo.Tests
{
	public class StartupTests : TestBase
	{
		/// <summary>
		/// The next splash runs the startup tasks again, as the first one of a process does.
		/// </summary>
		private static void ForgetStartup()
		{
			typeof(CStartupManager).GetProperty("IsInitialized").SetValue(null, false);
		}

		private static CISplashScreenWindowController Splash()
		{
			ForgetStartup();
			var splash = new CISplashScreenWindowController(new AppDelegate());
			splash.Window.MakeKeyWindow();
			return splash;
		}

		[Fact]
		public void LaunchPassesTheStartupTasksAndEndsInChat()
		{
			Init();
			ForgetStartup();
			// IsStarted is static too, so it is cleared before launch to prove that this run sets
			// it.
			AppDelegate.IsStarted = false;
			var app = new AppDelegate();
			NSApplication.SharedApplication.Delegate = app;
			NSProcessInfo.ProcessInfo.Arguments = new string[0];
			app.DidFinishLaunching(null);
			try
			{
				// Launch is done once the splash window reports closed; by then every startup task
				// must be a success and the client in chat.
				Assert.True(Pump(() => Output.Contains("[Window CISplashScreenWindow] closed")));
				Assert.True(AppDelegate.IsStarted);
				Assert.Equal(EClientState.Chat, CoreManager.State);
				AssertInOrder(Output, "[Window CISplashScreenWindow] BETA | Version 1.0.0", "ItsTitle=Internet Connection",
					"ItsTitle=Game Database", "ItsTitle=Plugins", "ItsTitle=Plugins ItsLoading=False ItsSuccess=True");
				foreach (EStartupTask task in Enum.GetValues<EStartupTask>())
					Assert.Equal(EStartupTaskStatus.Success, CStartupManager.GetTask(task).Status);
			}
			finally
			{
				// Stops the periodic timer so it does not keep running into later tests.
				PeriodicTasks.Instance.EndSession();
			}
		}

		[Fact]
		public void StartupPassesOnlyWhenEveryTaskPassesAfterUpToThreeAttempts()
		{
			PackageFormatManager.Instance.Initialize();
			CStartupManager.Initialize();
			// Start takes an attempt count; with every reply served the first pass succeeds.
			CStartupManager.Start(3).Wait();
			Assert.True(CStartupManager.Passed);
			Serve("status", null);
			try
			{
				// Without a status reply Reachability fails all three attempts, giving three 404s,
				// while StorageData still succeeds; one failed task fails the whole start.
				CStartupManager.Start(3).Wait();
				Assert.False(CStartupManager.Passed);
				Assert.Equal(EStartupTaskStatus.Failed, CStartupManager.GetTask(EStartupTask.Reachability).Status);
				Assert.Equal(EStartupTaskStatus.Success, CStartupManager.GetTask(EStartupTask.StorageData).Status);
				Assert.Equal(3, Regex.Matches(Output, "GET /status 404").Count);
			}
			finally
			{
				Serve("status", "OK");
			}
		}

		[Fact]
		public void FailedStartRetriesAfter30Then60Then90SecondsWithACountdown()
		{
			Init();
			Serve("status", null);
			var splash = Splash();
			var countdowns = new List<string>();
			// Records the countdown text at every property change to check that it ticks.
			splash.PropertyChanged += (sender, e) => countdowns.Add(splash.RetryTimerCountdown);
			try
			{
				foreach (int interval in new[] { 30, 60, 90 })
				{
					Assert.True(Pump(() => splash.RetryTimerInterval == interval));
					Assert.Equal("(" + interval + ")", splash.RetryTimerCountdown);
					// The timer raises the countdown every second.
					Assert.True(interval > 30 || Pump(() => countdowns.Count >= 3 && countdowns[2] != "(30)", 5));
					// Calling RetryStartupTasks directly skips the wait, so the next failure moves
					// the interval from 30 to 60 and then to 90.
					Call(splash, "RetryStartupTasks");
				}
				Assert.Contains("[Window CISplashScreenWindow] BETA | Version 1.0.0 | (30)", Output);
				// After the third retry the interval becomes 120 with an empty countdown, so no
				// (120) is shown.
				Assert.True(Pump(() => splash.RetryTimerInterval == 120));
				Assert.Equal("", splash.RetryTimerCountdown);
				Assert.Contains("(90)", countdowns);
			}
			finally
			{
				splash.Close();
				Serve("status", "OK");
			}
		}

		[Fact]
		public void FailedStartWithAnIncompatibleProgramRunningAlertsAndDoesNotRetry()
		{
			Init();
			string list = Path.Combine(AppContext.BaseDirectory, "IncompatibleProcesses.txt");
			string shipped = File.ReadAllText(list);
			string name = Process.GetCurrentProcess().ProcessName;
			// A ClientStartup line naming the test process itself makes the failed start find a
			// running match.
			File.WriteAllText(list, "Incompatible ClientStartup " + name + "\n");
			Serve("status", null);
			var splash = Splash();
			try
			{
				Assert.True(Pump(() => Output.Contains("[Alert] Dratavo has detected running application(s) which may prevent it from starting: " + name)));
				// The alert takes the place of a retry: the interval stays at 0.
				Assert.Equal(0, splash.RetryTimerInterval);
			}
			finally
			{
				splash.Close();
				// Puts the shipped list back so later tests see the usual entries.
				File.WriteAllText(list, shipped);
				Serve("status", "OK");
			}
		}
	}
}
