/*
 * Runs the client's startup sequence behind the splash screen and then hands off to the main
 * window. Loading the nib attaches a handler to CStartupManager.Started and, unless the manager is
 * already initialized, adds three task rows to the collection view and starts the tasks. On
 * success the app delegate launches the main window. On failure the user either sees a warning
 * about incompatible running processes or gets a timed automatic retry, with waits of 30, 60 and
 * 90 seconds for the first three failures.
 */
using System;
using System.Linq;
using System.Timers;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Dratavo.Common;
using Dratavo.Common.Base;
using Dratavo.Radium.Core;
using Dratavo.Radium.Html;
using Dratavo.Radium.Localization;
using Dratavo.Radium.Plugins;
using Dratavo.Logging;
using Dratavo.Radium.Enumerations;
using Dratavo.Radium.Utilities;

namespace Dratavo.Radium.Mac
{
	[Register("CISplashScreenWindowController")]
	public class CISplashScreenWindowController : NSWindowController
	{
		#region IBOutlets
		[Outlet]
		NSTextField itsDevRibbonLabel { get; set; }
		[Outlet]
		NSArrayController itsLoadingItemsArrayCtl { get; set; }

		[Outlet]
		NSCollectionView itsLoadingItemsCV { get; set; }

		[Outlet]
		NSTextField VersionNumberLabel { get; set; }
		#endregion

		void ReleaseDesignerOutlets()
		{
			if (itsDevRibbonLabel != null)
			{
				itsDevRibbonLabel.Dispose();
				itsDevRibbonLabel = null;
			}

			if (itsLoadingItemsArrayCtl != null)
			{
				itsLoadingItemsArrayCtl.Dispose();
				itsLoadingItemsArrayCtl = null;
			}

			if (itsLoadingItemsCV != null)
			{
				itsLoadingItemsCV.Dispose();
				itsLoadingItemsCV = null;
			}

			if (VersionNumberLabel != null)
			{
				VersionNumberLabel.Dispose();
				VersionNumberLabel = null;
			}
		}

		void Initialize()
		{
			
		}

    private AppDelegate itsAppDelegate;
		#region Constructors

		// Called when created from unmanaged code
		public CISplashScreenWindowController(IntPtr handle) : base(handle)
		{
			Initialize();
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public CISplashScreenWindowController(NSCoder coder) : base(coder)
		{
			Initialize();
		}
		
		// Call to load from the XIB/NIB file
		public CISplashScreenWindowController(AppDelegate inDelegate) : base("CISplashScreenWindow")
		{
      itsAppDelegate = inDelegate;
			Initialize();
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string name)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

		public string BuildLabel
		{
			get
			{
				return "BETA";
			}
		}
		#endregion

		private void AttachEventHandlers()
		{
			CStartupManager.Started += OnStartupManagerStarted;
		}

		private void DetachEventHandlers()
		{
			CStartupManager.Started -= OnStartupManagerStarted;
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The handler is attached before startup begins so that it is in place when the
			// manager reports its start.
			AttachEventHandlers();

			DoInitialClientStartup();
		}

		public void DoInitialClientStartup()
		{
			if (!CStartupManager.IsInitialized)
			{
				this.DoClientStartup();
			}
			else
			{
				if (this.promptUserLogin)
				{
				}
				else
				{
          AppHelper.Invoke(delegate() { this.LaunchClientWindow(); }, null);
				}
			}
		}

		public override void WindowDidLoad()
		{
			// Rotates the corner ribbon 45 degrees and fills it with the fixed build label. The
			// version label gets the word Version as a prefix.
			itsDevRibbonLabel.FrameRotation = 45f;
			itsDevRibbonLabel.StringValue = BuildLabel;
			itsDevRibbonLabel.Display();

			VersionNumberLabel.StringValue = "Version " + RadiumApp.ApplicationVersion;
		}

		public override void Close()
		{
			base.Close();

			// Detaching keeps later Started events away from this closed controller. The timer is
			// stopped and dropped only if it is running.
			DetachEventHandlers();

			if (null != _timer && _timer.Enabled)
			{
				_timer.Enabled = false;
				_timer = null;
			}
		}

		//strongly typed window accessor
		public new CISplashScreenWindow Window
		{
			get
			{
				return (CISplashScreenWindow)base.Window;
			}
		}

		/// <summary>
		/// Retry state: the count of failed starts, when the current wait began, and a one-second
		/// tick timer that is created on the first scheduled retry and reused after that.
		/// </summary>
		private bool promptUserLogin = true;
		private int _autoRetryCount = 0;
		private DateTime _autoRetryStartDate = DateTime.UtcNow;
		private Timer _timer = null;

		public int RetryTimerInterval
		{
			// The wait length in seconds grows with each failure: 30 after the first, 60 after the
			// second, 90 after the third.
			get { return _autoRetryCount * 30; }
		}

		public string RetryTimerCountdown
		{
			get
			{
				// Returns the remaining seconds in parentheses while a wait is running; for
				// example, an interval of 60 and 12 seconds elapsed give (48). Returns an empty
				// string when no wait is scheduled or the timer is off.
				if (0 == this.RetryTimerInterval || null == _timer || false == _timer.Enabled)
					return string.Empty;
				else
					return "(" + (this.RetryTimerInterval - this.RetryTimerElapsed).ToString() + ")";
			}
		}

		public int RetryTimerElapsed
		{
			get
			{
				var now = DateTime.UtcNow;
				TimeSpan diff = now.Subtract(_autoRetryStartDate);
				// Whole seconds since the current wait began. The cast truncates, so 12.9 seconds
				// counts as 12.
				return (int)diff.TotalSeconds;
			}
		}

		private void RetryTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// System.Timers.Timer raises this on a thread-pool thread once a second. Each tick
			// refreshes the countdown. When the wait is used up, the timer is switched off before
			// the tasks restart, so it cannot trigger a second restart.
			this.OnPropertyChanged("RetryTimerCountdown");
			if (this.RetryTimerElapsed >= this.RetryTimerInterval)
			{
				_timer.Enabled = false;
				this.RetryStartupTasks();
			}
		}


    private bool ShowProcessIncompatibilityMessage(string message)
    {
        // A non-empty result means incompatible processes were found. The warning joins the
        // caller's prefix with that text, and returning true tells the caller not to schedule a
        // retry.
        string result = RunningProcessHelper.GetIncompatiblityMessage(EWarningFrequency.ClientStartup, ECompatibilityLevel.Incompatible);
        if (!string.IsNullOrEmpty(result))
        {
          AppHelper.Invoke(() => AppDelegate.ShowAlert(message + result, NSAlertStyle.Warning), null);
          return true;
        }
      return false;
    }

		#region LaunchClientWindow
		/// <summary>
		/// Handles any final bits of management for showing the Main Window after we're done with the loading screen
		/// Also fires off anything necessary for plugins
		/// </summary>
		private void LaunchClientWindow()
		{
			try
			{
				// A TypeInitializationException from the plugin manager ends the app after an
				// alert. Other exception types from this call are not caught here.
				PluginManager.Instance.SignalLoaded();
			}
			catch (System.TypeInitializationException ex)
			{
				Logger.Error(ex, "Error launching main window");

				AppDelegate.ShowAlert(ex.ToString(), NSAlertStyle.Informational);
				this.itsAppDelegate.Quit(this);
				return;
			}

			try
			{
        HtmlManager.Instance.RadiumInitialized();
        Dratavo.Radium.Desktop.Laguna.RadiumInitialized();
        itsAppDelegate.LaunchMainWindow();
			}
			catch (Exception ex)
			{
				// Any failure while notifying HtmlManager and Laguna or opening the main window is
				// logged, and the splash window closes. If that Close throws, the final Close
				// below runs again.
				Logger.Error(ex, "LoginWindow - Unable to show main window");

				// we couldn't show the main window (the exception got logged),
				// so just quietly bail out, closing this window
				try
				{
					this.Close();
					return;
				}
				catch
				{
				}
			}

			this.Close();
		}

		#endregion
		#region DoClientStartup
		private void DoClientStartup()
		{
			// Initializes all of the necessary tasks.
			CStartupManager.Initialize();

			// Rows are added in this order: the Reachability, StorageData and PluginData tasks.
			// Each row wraps its task, so the task's status drives the row's flags.
			this.itsLoadingItemsArrayCtl.AddObject(new CILoadingObject(L.Startup_InternetConnection, CStartupManager.GetTask(EStartupTask.Reachability)));
			this.itsLoadingItemsArrayCtl.AddObject(new CILoadingObject(L.Startup_GameDatabase, CStartupManager.GetTask(EStartupTask.StorageData)));
			this.itsLoadingItemsArrayCtl.AddObject(new CILoadingObject(L.Startup_Plugins, CStartupManager.GetTask(EStartupTask.PluginData)));

			// Hook up the CollectionView
			this.itsLoadingItemsCV.Content = this.itsLoadingItemsArrayCtl.ArrangedObjects();

			try
			{
				Logger.Debug("Checking Application Integrity");
			}
			catch (Exception e)
			{
				Logger.Error(e);
			}

			this.RetryStartupTasks();
		}
		#endregion

		private void RetryStartupTasks()
		{
			if (null != _timer)
				_timer.Enabled = false;

			CStartupManager.Start(3);
		}

		private void OnStartupManagerStarted(object sender, EventArgs e)
		{
			if (false == CStartupManager.Passed)
			{
        string alert = RadiumApp.ApplicationTitle + " has detected running application(s) which may prevent it from starting: ";
        if (!ShowProcessIncompatibilityMessage(alert))
        {
          // The counter rises on every failure, but only the first three failures schedule a timed
          // retry. Later failures just refresh the countdown, which is then empty because
          // RetryStartupTasks has switched the timer off.
          if (++_autoRetryCount <= 3)
          {
            if (null == _timer)
            {
              _timer = new Timer(1000);
              _timer.Elapsed += RetryTimer_Elapsed;
            }
            _autoRetryStartDate = DateTime.UtcNow;
            _timer.Enabled = true;
          }
          this.OnPropertyChanged("RetryTimerCountdown");
        }
			}
			else
			{
        AppHelper.Invoke(delegate() { this.LaunchClientWindow(); }, null);
			}
		}

	}
}
