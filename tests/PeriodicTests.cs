/*
 * Exercises the periodic task runner: registration, ordering and due times, the shutdown that a
 * found update requests, reachability gating of the network checks, idle reporting and the tracker
 * timer. Tasks subclasses the Mac implementation only to expose its protected checks, so each can
 * be run directly without waiting on the timer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Dratavo.Radium;
using Dratavo.Radium.Mac;
using Dratavo.Radium.Networking;
using MonoMac.SystemConfiguration;
using MonoMac.WebKit;
using Xunit;

namespace Dratavo.Tests
{
	public class PeriodicTests : TestBase
	{
		private class Tasks : MacPeriodicTaskImplementation
		{
			public void RunChecks()
			{
				DoAnnouncementCheck();
				DoApplicationUpdateCheck();
				DoCheckForGameCacheUpdate();
			}

			public void RunIdleCheck()
			{
				DoDetermineIsIdle();
			}
		}

		[Fact]
		public void DueTasksRunInOrderWhenTheirIntervalHasPassedAndTheirConditionHolds()
		{
			var tasks = new Tasks();
			var ran = new List<string>();
			// Arguments are the action, its order number, its interval and a condition; the tick
			// at now runs nothing, so an interval is counted from registration.
			tasks.RegisterTask(() => ran.Add("second"), 2, TimeSpan.FromSeconds(2), () => true);
			tasks.RegisterTask(() => ran.Add("first"), 1, TimeSpan.FromSeconds(2), () => true);
			tasks.RegisterTask(() => ran.Add("unwanted"), 0, TimeSpan.FromSeconds(2), () => false);
			tasks.RegisterTask(() => ran.Add("later"), 0, TimeSpan.FromSeconds(4), () => true);
			DateTime now = DateTime.UtcNow;
			tasks.RunDueTasks(now);
			Assert.Empty(ran);
			// At three seconds the two-second tasks are due; unwanted is skipped by its false
			// condition, later still has a second to wait, and the rest run by ascending order
			// number, 1 before 2.
			tasks.RunDueTasks(now.AddSeconds(3));
			Assert.Equal(new[] { "first", "second" }, ran);
			tasks.RegisterTask(() => { throw new InvalidOperationException(); }, 0, TimeSpan.Zero, () => true);
			// A task that throws is not caught: the exception leaves RunDueTasks.
			Assert.Throws<InvalidOperationException>(() => tasks.RunDueTasks(now.AddSeconds(3.5)));
		}

		[Fact]
		public void ATickThatAsksForTheShutdownRunsNoFurtherTask()
		{
			Init();
			var tasks = new MacPeriodicTaskImplementation();
			string path = Path.Combine(RadiumApp.DataPath, "GameCache");
			Directory.CreateDirectory(RadiumApp.DataPath);
			File.WriteAllText(path, "Example Game");
			Serve("client/version", "1.0.1");
			Serve("gamecache", "Example Game\nSecond Game");
			int requests = 0;
			EventHandler onShutdownRequested = (sender, e) => requests++;
			RadiumApp.ShutdownRequested += onShutdownRequested;
			try
			{
				// Just over an hour makes the update and game cache checks due; 1.0.1 is newer
				// than the version served by default, so the tick requests one shutdown and the
				// game cache task neither fetches nor rewrites the file.
				tasks.RunDueTasks(DateTime.UtcNow.AddHours(1.01));
				Assert.Equal(1, requests);
				Assert.Equal("Example Game", File.ReadAllText(path));
				Assert.DoesNotContain("GET /gamecache", Output);
			}
			finally
			{
				RadiumApp.ShutdownRequested -= onShutdownRequested;
				// Restores the replies the other tests expect.
				Serve("client/version", "1.0.0");
				Serve("gamecache", "Example Game");
			}
		}

		[Fact]
		public void NetworkChecksRunOnlyWhileTheServiceHostAndNetworkAreReachable()
		{
			Init();
			var tasks = new Tasks();
			string host = ServiceConstants.ServiceHost.Replace("https://", "").Replace("/", "");
			NetworkReachability.SetReachableForTests(host, false);
			try
			{
				Assert.True(Pump(() => !MacReachabilityManager.Instance.IsMacReachable()));
				Assert.Contains("FriendsManager disconnected.", Output);
				// While the host is unreachable the checks send no request at all.
				tasks.RunChecks();
				Assert.DoesNotContain("GET /", Output);
			}
			finally
			{
				NetworkReachability.SetReachableForTests(host, true);
			}
			Assert.True(Pump(() => MacReachabilityManager.Instance.IsMacReachable()));
			tasks.RunChecks();
			// Once reachable again, each check makes one request, in the order RunChecks calls
			// them.
			AssertInOrder(Output, "GET /announcements 200", "GET /client/version 200", "GET /gamecache 200");
		}

		[Fact]
		public void IdleTimeStartsAgainAtEachInputEvent()
		{
			Init();
			var tasks = new Tasks();
			TimeSpan reported = TimeSpan.Zero;
			tasks.IdleTimeUpdated += (sender, idle) => reported = idle;
			IdleDetection.Instance.Start();
			Pump(() => false, 0.5);
			tasks.RunIdleCheck();
			// Half a second without input must be reported as at least 400 ms.
			Assert.True(reported >= TimeSpan.FromMilliseconds(400));
			// One typed key restarts the idle count, so the next check reports under 300 ms.
			MonoMac.AppKit.NSApplication.TypeLine("x");
			Assert.True(Pump(() => IdleDetection.Instance.GetIdleTime() < TimeSpan.FromMilliseconds(300)));
			tasks.RunIdleCheck();
			Assert.True(reported < TimeSpan.FromMilliseconds(300));
		}

		[Fact]
		public void TrackerNavigatesAtOnceAndEndSessionStopsTheTimerAndDisposesIt()
		{
			Init();
			var tasks = new Tasks();
			int runs = 0;
			tasks.RegisterTask(() => runs++, 0, TimeSpan.Zero, () => true);
			var tracker = new MacTracker();
			tasks.InitializeTracker(tracker);
			// InitializeTracker navigates right away, so the web view's last request is already
			// the tracker URL.
			Assert.Equal(tracker.Url, (Uri)WebView.LastRequest.Url);
			PeriodicTasks.Instance.Implementation = tasks;
			PeriodicTasks.Instance.StartTimer();
			Thread.Sleep(1500);
			PeriodicTasks.Instance.EndSession();
			int ended = runs;
			Assert.True(ended > 0);
			Thread.Sleep(1500);
			// After EndSession the run count stays still across another 1.5 s, and navigating the
			// ended tracker logs a failure.
			Assert.Equal(ended, runs);
			tracker.Navigate();
			Assert.Contains("Failed to navigate with the tracker.", Output);
		}
	}
}
