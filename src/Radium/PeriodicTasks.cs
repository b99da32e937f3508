using System;
using System.Threading;
using Dratavo.Common.Base;
using Dratavo.Logging;

namespace Dratavo.Radium
{
	/// <summary>
	/// Runs the implementation's due tasks once a second.
	/// </summary>
	public class PeriodicTasks : BaseSingleton<PeriodicTasks>
	{
		private Timer _timer;

		public BasePeriodicTaskImplementation Implementation { get; set; }

		public void StartTimer()
		{
			// A task's exception is not caught here: it reaches the unhandled exception handler.
			_timer = new Timer(state => Implementation.RunDueTasks(DateTime.UtcNow), null, 1000, 1000);
		}

		/// <summary>
		/// Ends the session: the timer stops and the tracker is disposed.
		/// </summary>
		public void EndSession()
		{
			Logger.Info("Ending the periodic tasks session.");
			if (_timer != null)
			{
				_timer.Dispose();
				_timer = null;
			}
			if (Implementation != null && Implementation.Tracker != null)
			{
				Implementation.Tracker.Dispose();
			}
		}
	}

	public static class PeriodicTaskOrders
	{
		public const int VoiceManagerOrder = 0;
		public const int IdleCheckOrder = 10;
		public const int AnnouncementCheckOrder = 20;
		public const int ApplicationUpdateCheckOrder = 30;
		public const int GameCacheCheckOrder = 40;
		public const int TrackerOrder = 50;
	}
}
