using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Dratavo.Logging;
using Dratavo.Radium.Networking;
using Dratavo.Radium.Utilities;

namespace Dratavo.Radium
{
	/// <summary>
	/// The client's periodic tasks: each runs in its order when its interval has passed and its
	/// condition holds.
	/// </summary>
	public abstract class BasePeriodicTaskImplementation
	{
		private class PeriodicTask
		{
			public Action Action;
			public int Order;
			public TimeSpan Interval;
			public Func<bool> Condition;
			public DateTime Due;
		}

		private readonly List<PeriodicTask> _tasks = new List<PeriodicTask>();
		private string _lastAnnouncement;

		protected BasePeriodicTaskImplementation()
		{
			RegisterTask(DoDetermineIsIdle, PeriodicTaskOrders.IdleCheckOrder, TimeSpan.FromSeconds(5), () => true);
			RegisterTask(DoAnnouncementCheck, PeriodicTaskOrders.AnnouncementCheckOrder, TimeSpan.FromMinutes(15), () => true);
			RegisterTask(DoApplicationUpdateCheck, PeriodicTaskOrders.ApplicationUpdateCheckOrder, TimeSpan.FromHours(1), () => true);
			RegisterTask(DoCheckForGameCacheUpdate, PeriodicTaskOrders.GameCacheCheckOrder, TimeSpan.FromHours(1), () => true);
		}

		public event EventHandler<TimeSpan> IdleTimeUpdated;

		public ITracker Tracker { get; private set; }

		#region Public Instance Methods
		/// <summary>
		/// The task is first due one interval from now.
		/// </summary>
		public void RegisterTask(Action action, int order, TimeSpan interval, Func<bool> condition)
		{
			lock (_tasks)
			{
				_tasks.Add(new PeriodicTask { Action = action, Order = order, Interval = interval, Condition = condition, Due = DateTime.UtcNow + interval });
			}
		}

		/// <summary>
		/// Runs the due tasks in order, and none after a task has asked for the shutdown; an
		/// exception is not caught here.
		/// </summary>
		public void RunDueTasks(DateTime now)
		{
			List<PeriodicTask> due;
			lock (_tasks)
			{
				due = _tasks.Where(t => t.Due <= now).OrderBy(t => t.Order).ToList();
				// Kept on its own schedule, so a tick a little early skips nothing.
				due.ForEach(t => t.Due = t.Due + t.Interval > now ? t.Due + t.Interval : now + t.Interval);
			}
			bool shutdownRequested = false;
			EventHandler onShutdownRequested = (sender, e) => shutdownRequested = true;
			RadiumApp.ShutdownRequested += onShutdownRequested;
			try
			{
				foreach (PeriodicTask task in due.TakeWhile(t => !shutdownRequested).Where(t => t.Condition()))
				{
					task.Action();
				}
			}
			finally
			{
				RadiumApp.ShutdownRequested -= onShutdownRequested;
			}
		}

		/// <summary>
		/// Navigates the tracker now and once a day.
		/// </summary>
		public void InitializeTracker(ITracker tracker)
		{
			Tracker = tracker;
			tracker.Navigate();
			RegisterTask(tracker.Navigate, PeriodicTaskOrders.TrackerOrder, TimeSpan.FromDays(1), () => true);
		}

		public abstract TimeSpan GetIdleTime();
		#endregion

		#region Periodic Tasks
		protected virtual void DoAnnouncementCheck()
		{
			string text = ServiceClient.Get("announcements");
			if (text != null && text != _lastAnnouncement)
			{
				_lastAnnouncement = text;
				Logger.Info("Announcement: " + text.Trim());
			}
		}

		/// <summary>
		/// A newer client version shuts the client down for the update.
		/// </summary>
		protected virtual void DoApplicationUpdateCheck()
		{
			if (ClientUpdater.Instance.IsUpdateAvailable(CancellationToken.None) == true)
			{
				RadiumApp.RequestShutdown();
			}
		}

		/// <summary>
		/// The service's game cache replaces the local one when they differ.
		/// </summary>
		protected virtual void DoCheckForGameCacheUpdate()
		{
			string text = ServiceClient.Get("gamecache");
			string path = Path.Combine(RadiumApp.DataPath, "GameCache");
			if (text != null && (!File.Exists(path) || File.ReadAllText(path) != text))
			{
				File.WriteAllText(path, text);
				Logger.Info("Game cache updated.");
			}
		}

		protected virtual void DoDetermineIsIdle()
		{
			OnIdleTimeUpdated(GetIdleTime());
		}

		protected void OnIdleTimeUpdated(TimeSpan idleTime)
		{
			EventHandler<TimeSpan> handler = IdleTimeUpdated;
			if (handler != null)
			{
				handler(this, idleTime);
			}
		}
		#endregion
	}
}
