using System;
using Dratavo.Logging;
using Dratavo.Common;

using MonoMac.AppKit;
using MonoMac.Foundation;


namespace Dratavo.Radium.Mac
{
	/// <summary>
	/// Tracks time since the last mouse or keyboard event, using both local and global monitors.
	/// </summary>
	public class IdleDetection : NSObject
	{
		public IdleDetection()
		{
            // Monitor setup is posted through AppHelper rather than run inline, so the static
            // instance is built before any handler can reach it.
            AppHelper.BeginInvoke(Initialize);
		}


		public static IdleDetection Instance
		{
			get
			{
				return _instance;
			}
		}

		/// <summary>
		/// Starts the persistent event monitors. Detects events while VoiceUi is inactive.
		/// </summary>
		private void Initialize()
		{
			// Covers clicks, mouse movement, keys and modifier changes; scroll and drag events are
			// not in the mask and do not reset idle time.
			var mask = NSEventMask.LeftMouseDown | NSEventMask.LeftMouseUp |
			           NSEventMask.RightMouseDown | NSEventMask.RightMouseUp |
			           NSEventMask.MouseMoved |
			           NSEventMask.KeyDown | NSEventMask.KeyUp | NSEventMask.FlagsChanged |
			           NSEventMask.OtherMouseDown | NSEventMask.OtherMouseUp;

			// The local monitor sees events while this app is active and the global one sees
			// events sent to other apps, so together they cover both cases.
			_localEventMonitor = NSEvent.AddLocalMonitorForEventsMatchingMask( mask, LocalEventHandler );
			_globalEventMonitor = NSEvent.AddGlobalMonitorForEventsMatchingMask( mask, GlobalEventHandler );

			// Until the first event arrives, idle time is counted from setup.
			_lastIdleTime = DateTime.UtcNow;

			Logger.Debug( "Idle Detection has been initialized." );
		}

		public void Start()
        {

		}


		/// <summary>
		/// Local and global event monitors.
		/// Any events while VoiceUi is active will not be detected by the global monitor.
		/// Any events while VoiceUi is inactive will not be detected by the local monitor.
		/// </summary>
		static NSEvent LocalEventHandler( NSEvent keyEvent )
		{
			// The event is returned unchanged so it still reaches the app.
			Instance.SetIdle( false );

			return keyEvent;
		}

		static void GlobalEventHandler( NSEvent keyEvent )
		{
			Instance.SetIdle( false );
		}


		/// <summary>
		/// Sets the idle state.
		/// </summary>
		/// <param name="idle">If set to <c>true</c> idle.</param>
		private void SetIdle( bool idle )
		{
			// Notification fires only on a change of state, so repeated events do not notify
			// again.
			if( idle ) {
				// Idle == true
				if( _idleState == false ) {
					Logger.Debug( "Idle set to true." );
					NotifyIdleState( true );
				}

				_idleState = true;
			} else {
				// Idle == false
				if( _idleState == true ) {
					Logger.Debug( "Idle set to false." );
					NotifyIdleState( false );
				}

				// Every input event moves the baseline, which is why GetIdleTime measures time
				// since the last input.
				_lastIdleTime = DateTime.UtcNow;

				_idleState = false;
			}

		}


		/// <summary>
		/// Reset the idle timer.
		/// </summary>
		private void ResetIdleTimer()
		{
		}


		/// <summary>
		/// Starts the idle timer.
		/// </summary>
		private void StartIdleTimer()
		{
		}

		/// <summary>
		/// Stops the idle timer.
		/// </summary>
		private void StopIdleTimer()
		{
		}


		/// <summary>
		/// Gets the idle time.
		/// </summary>
		/// <returns>The idle time.</returns>
		public TimeSpan GetIdleTime()
		{
			// UTC, so a daylight-saving change does not shift the reported idle time; setting the
			// system clock still does.
			DateTime now = DateTime.UtcNow;
			return now - _lastIdleTime;
		}


		/// <summary>
		/// Notifies the idle state.
		/// </summary>
		/// <param name="idle">If set to <c>true</c> idle.</param>
		private void NotifyIdleState( bool idle )
		{
		}


		static readonly LogCategory		Logger = new LogCategory( "Idle Detection" ) { BetaLevel = LogLevel.Debug };

		bool                    _idleState = false;
		/// <summary>
		/// Created at type load; its constructor posts Initialize, so monitors start once per
		/// process.
		/// </summary>
		static readonly IdleDetection _instance = new IdleDetection();

		private DateTime		_lastIdleTime = DateTime.UtcNow;


		NSObject				_localEventMonitor = null;
		NSObject				_globalEventMonitor = null;

	}
}
