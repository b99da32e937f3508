/*
 * Schedules the Mac's periodic work. The constructor registers a voice task that runs every second
 * and starts reachability monitoring. Announcement, application-update and game-cache checks are
 * skipped while the service host or the local network is unreachable. Idle time comes from
 * IdleDetection.
 */
using System;
using Dratavo.Radium.Voice;
using Dratavo.Logging;
using Dratavo.Common.Base;


namespace Dratavo.Radium.Mac
{
	public class MacPeriodicTaskImplementation : BasePeriodicTaskImplementation
	{
		public MacPeriodicTaskImplementation ()
		{
			// The condition lambda always returns true, so the voice task is never held back by
			// it.
			RegisterTask(DoVoicePluginInstancePeriodicTask, PeriodicTaskOrders.VoiceManagerOrder, TimeSpan.FromSeconds(1), () => { return true; });

			//Start MacReachabilityManager
			MacReachabilityManager.Instance.Initialize();
		}

		void DoVoicePluginInstancePeriodicTask()
		{
			// Any exception from the voice work is logged here and never leaves this task.
			try
			{
				VoiceManager.Instance.DoPeriodicTasks();
			} 
			catch(Exception exn)
			{
				Logger.Error(exn);
			}

		}

		public override TimeSpan GetIdleTime()
		{
			return IdleDetection.Instance.GetIdleTime();
		}

		protected override void DoAnnouncementCheck()
		{
			// Returns early, without calling the base check, unless both the service host and the
			// network are reachable.
			if( !MacReachabilityManager.Instance.IsMacReachable() )
			{
				return;
			}

			base.DoAnnouncementCheck();
		}

		/// <summary>
		/// Occurs when an application update check is triggered.
		/// </summary>
		protected override void DoApplicationUpdateCheck()
		{
			if( !MacReachabilityManager.Instance.IsMacReachable() )
			{
				return;
			}

			base.DoApplicationUpdateCheck();
		}

		protected override void DoCheckForGameCacheUpdate()
		{
			if( !MacReachabilityManager.Instance.IsMacReachable() )
			{
				return;
			}

			base.DoCheckForGameCacheUpdate();
		}

		/// <summary>
		/// Occurs when a test to see if we're idle is triggered.
		/// </summary>
		protected override void DoDetermineIsIdle()
		{
			// This is the time since the last recorded input event. It is passed to the base class
			// through OnIdleTimeUpdated.
			TimeSpan timeSpanIdle = IdleDetection.Instance.GetIdleTime();
			this.OnIdleTimeUpdated( timeSpanIdle );
		}

		

	}
}
