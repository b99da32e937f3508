/*
 * Starts the macOS client and manages its lifetime from launch to exit. Main starts the Cocoa
 * event loop, and AppDelegate.DidFinishLaunching then checks the OS, starts periodic tasks,
 * enforces a single instance, installs crash handlers and runs ApplicationStartup.
 * ApplicationStartup initializes the app, clears quarantine attributes, checks for updates,
 * replays startup commands and opens the main window in tray or chat state. Many paths end in
 * ShutdownSafely: quit, shutdown requests, detected updates and crashes. ShutdownSafely and
 * HandleCrash share the static IsStarted, Current and _isHandlingCrash state.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Dratavo.Logging;
using Dratavo.Common.Base;
using Dratavo.Common.Extensions;
using System.Threading;
using Dratavo.Common;
using System.Diagnostics;
using System.Linq;
using Dratavo.Radium.PackageFormats;
using Dratavo.ServiceClients.Contracts;
using Dratavo.Radium;
using Dratavo.Radium.BugReporting;
using Dratavo.Radium.Core;
using Dratavo.Radium.Enumerations;
using Dratavo.Radium.Friends;
using Dratavo.Radium.Html;
using Dratavo.Radium.Voice;
using Dratavo.Radium.Voice.Audio;
using Dratavo.Radium.Settings;
using DratavoAudioManager.MacAudio;
using Dratavo.Bindings;
using Dratavo.Radium.Utilities;

namespace Dratavo.Radium.Mac
{
	/// <summary>
	/// Process entry point; all real startup work happens in the delegate callbacks once the Cocoa
	/// event loop is running.
	/// </summary>
	class MainClass
	{
		public MainClass ()
		{
		}

		static void Main (string[] args)
		{
			NSApplication.Init ();
			// Init must run before Main; Main runs the AppKit event loop and does not return until
			// the application terminates.
			NSApplication.Main (args);
		}
	}

	[MonoMac.Foundation.Register("AppDelegate")]
	public class AppDelegate : NSApplicationDelegate
	{
		/// <summary>
		/// Splash window controller, created only after startup succeeds and no update is pending.
		/// </summary>
		CISplashScreenWindowController itsSplashScreenController;
		#region Private Instance Fields
		/// <summary>
		/// Launch arguments, captured in DidFinishLaunching before ApplicationStartup reads them to
		/// initialize the app and replay commands.
		/// </summary>
		private string[] args;
		private GlobalSettings gs;
		#endregion

		#region Public Autoproperties
		/// <summary>
		/// Set only once startup has passed the update check; ShutdownSafely sends terminate: only
		/// when this is non-null.
		/// </summary>
		public static NSApplicationDelegate Current { get; set; }
		/// <summary>
		/// Set by ApplicationStartup when the update check reports an update, so DidFinishLaunching
		/// shuts down instead of showing the UI.
		/// </summary>
		public bool AppUpdateDetected { get; set; }
		#endregion

		#region Constructors
		public AppDelegate () : base ()
		{
			// The delegate is constructed on the main thread, so this captures the UI context that
			// AppHelper later posts work to.
			AppHelper.UIContext = SynchronizationContext.Current;
		}
		#endregion

		private static readonly object _syncRoot = new object ();
		/// <summary>
		/// Set by the first crash and never reset, so report submission and the crash dialog run at
		/// most once per process.
		/// </summary>
		private static bool _isHandlingCrash = false;

		/// <summary>
		/// SetObserved stops the runtime from escalating the exception; the lock keeps concurrent
		/// reports from overlapping.
		/// </summary>
		static void OnUnobservedTaskException (object sender,
		                                      UnobservedTaskExceptionEventArgs e)
		{
			lock (_syncRoot) {
				e.SetObserved ();
				BugReportingHelper.SafelySubmitAutoReport (e.Exception ?? new Exception ("Unknown task exception"), "An unhandled exception occurred in a background worker thread.");
			}
		}

		/// <summary>
		/// The finally block logs the exception even if HandleCrash itself throws.
		/// </summary>
		static void HandleUnhandledException (object sender, UnhandledExceptionEventArgs e)
		{
			try {
				HandleCrash ("AppDomain UnhandledException",
				            e.ExceptionObject as Exception ?? new Exception ("Unknown"),
				            new { e.IsTerminating });
			} catch (Exception ex) {
				Logger.Error (ex, "Crash reporter crashed.");
			} finally {
				Logger.Error (
	                e.ExceptionObject as Exception,
	                "Crash and burn said the blind man...");
			}
		}

		/// <summary>
		/// Logs the crash, submits an automatic report, shows a modal dialog that can send a second
		/// report or restart the app, and always ends with ShutdownSafely.
		/// </summary>
		private static void HandleCrash (string source, Exception ex, object data = null)
		{
			try {
				try {
					// Returning from inside the lock still runs both finally blocks, so a repeated
					// crash is still logged as fatal and still calls ShutdownSafely, but it skips
					// the reports and the dialog.
					lock (_syncRoot) {
						if (_isHandlingCrash)
							return;

						_isHandlingCrash = true;
					}
				} catch (Exception e) {
					Logger.Error (e);
				} finally {
					// We'll log this critical error in addition to submitting a crash report
					// since the client may not ever exit if this is a UI exception.
					Logger.Fatal (ex, "Crash Detection - " + source, data);
				}

				try {
					// This first report is sent with the stored username before the user sees the
					// dialog.
					BugReportingHelper.SubmitCrashReport (
						ex,
						BaseSettings<GlobalSettings>.Instance.Username,
						"Automatic Crash Report",
						BugReportType.Crash);
				} catch (Exception ex1) {
					Logger.Error (ex1, "Failed to submit crash report!");
				}

				try {
					CICrashReportingWindowController itsCrashReportDialog = new CICrashReportingWindowController ();
					itsCrashReportDialog.RunCrashWindowModal ();

					// A second report is sent only if the user typed a description; it carries the
					// email address the user entered.
					if (!string.IsNullOrEmpty (itsCrashReportDialog.GetDescription ())) {
				
						try {
							BugReportingHelper.SubmitCrashReport (
								ex,
								itsCrashReportDialog.GetEmailAddress (),
								itsCrashReportDialog.GetDescription (),
								BugReportType.Crash);
						} catch(Exception ex1) {
							Logger.Error (ex1, "Failed to submit error report!");
						}
					}

					if (itsCrashReportDialog.ShouldRestartApp ()) {
						// The restarter receives the bundle path and this process id as arguments.
						String itsCommandString = NSBundle.MainBundle.BundlePath + "/Contents/Resources/CrashHandling/DratavoRestarter";
						String[] itsCommandParameters = { NSBundle.MainBundle.BundlePath, NSProcessInfo.ProcessInfo.ProcessIdentifier.ToString () };
						NSTask.LaunchFromPath (itsCommandString, itsCommandParameters);
					}
				} catch (Exception ex2) {
					Logger.Error (ex2, "Failed to display crash reporting dialog.");
				}
			} finally {
				Logger.Info ("Shutting down after unhandled error");
				// Shutdown runs whether reporting succeeded or not.
				ShutdownSafely ();
			}
		}

		/// <summary>
		/// Returns true only when the startup check finishes within 10 seconds and reports an
		/// update. A skipped check, a timeout or an exception all give false. Any launch mode other
		/// than Normal is passed to StartupCheck as true.
		/// </summary>
		private static bool CheckForUpdates()
		{
			try {
				if (RadiumApp.SkipStartupUpdate)
				{
					Logger.Error("Skipping startup update check because last update check failed.");

					return false;
				}

				Logger.Info("Starting update check task...");

				var cts = new CancellationTokenSource();
				var task = TaskEx.TryRun(() => ClientUpdater.Instance.StartupCheck(cts.Token, RadiumApp.LaunchMode != ELaunchMode.Normal));

				bool result = false;

				// Wait takes milliseconds, so 10000 is the 10-second limit. On timeout the token
				// is cancelled and false is returned without waiting for the task to stop.
				if (task.Wait(10000))
				{
					Logger.Info("The startup update check has completed.", new { Result = task.Result });
					result = task.Result;
				}
				else
				{
					Logger.Error("The startup update check failed to complete after 10 seconds.");
					cts.Cancel();
				}

				return result;
			}
			catch (Exception ex)
			{
				Logger.Error(ex);

				return false;
			}
		}

		/// <summary>
		/// Blocks on a modal alert with a single OK button until the user dismisses it.
		/// </summary>
		internal static void ShowAlert(string message, NSAlertStyle style = NSAlertStyle.Informational)
		{
			var alert = new NSAlert() { MessageText = message, AlertStyle = style };
			alert.AddButton("OK");
			alert.RunModal();
		}

		#region NSApplicationDelegate Overriden Methods
		public override void DidFinishLaunching(NSNotification notification)
		{
			try {
				// Removing the handler before adding it keeps a repeated launch callback from
				// subscribing twice.
				ClientUpdater.Instance.ClientUpdating -= ClientUpdater_ClientUpdating;
				ClientUpdater.Instance.ClientUpdating += ClientUpdater_ClientUpdating;

				// Shuts down when the minor OS version is below 8.
				if (OSHelper.getMinorOperatingSystemVersion() < 8) {
					Logger.Warn("Dratavo cannot run on 10.7 and lower.");
					ShowAlert("Dratavo is currently only supported on 10.8 or higher.", NSAlertStyle.Warning);
					Logger.Info("Dratavo is currently only supported on 10.8 or higher.");
					ShutdownSafely();
				}

				try {
					Logger.Info ("Initializing Periodic Tasks");
					// The implementation must be assigned before StartTimer and before the tracker
					// is handed to it.
					PeriodicTasks.Instance.Implementation = new MacPeriodicTaskImplementation ();
					PeriodicTasks.Instance.StartTimer ();
					PeriodicTasks.Instance.Implementation.InitializeTracker (new MacTracker ());
				} catch (Exception ex) {
					Logger.Error (ex, "Unable to initialize timer!");
				}

				gs = BaseSettings<GlobalSettings>.Instance;

				// Crash handlers, the splash screen, audio and idle tracking are set up only in
				// the first running instance.
				if (IsOnlyInstance ()) {
					AppDomain.CurrentDomain.UnhandledException += HandleUnhandledException;
					TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;

					//get the launch arguments so they are saved in case of a forced restart
					args = NSProcessInfo.ProcessInfo.Arguments;
					Logger.Info ("DidFinishLaunching, args:", args);

					//initialize the app and create the main window - should startup the client

					ApplicationStartup ();
					// An update was found during startup, so the app exits before creating any
					// windows.
					if (AppUpdateDetected) {
						Logger.Info ("App Update Detected");
						ShutdownSafely ();
						return;
					}
					Logger.Info ("DratavoVoice OS X starting up.");
					Logger.Info ("Version " + RadiumApp.ApplicationVersion);

					Current = this; 

					itsSplashScreenController = new CISplashScreenWindowController (this);
					itsSplashScreenController.Window.MakeKeyWindow ();

					Logger.Info ("initializing CoreAudioDeviceManager.Instance...");
					CoreAudioDeviceManager.Instance.Initialize ();
					Logger.Info ("initializing CoreAudioDeviceManager.Instance...COMPLETED");
					
					//track user idle status
					IdleDetection.Instance.Start();

					// The power-off notification may arrive off the UI thread, so ending the
					// session is posted to the captured UI context.
					NSWorkspace.SharedWorkspace.NotificationCenter.AddObserver (
						NSWorkspace.WillPowerOffNotification, 
						(note) => {
							AppHelper.BeginInvoke(() => {
								Logger.Info ("Powering off.");

								PeriodicTasks.Instance.EndSession();
							});
						});
				} else {
					ShowAlert("There is already an instance of Dratavo running.", NSAlertStyle.Warning);
					Logger.Info ("There is already an instance of Dratavo running.");
					ShutdownSafely ();
				}
			} catch (Exception ex) {
				Logger.Error (ex, ex.Message);
			}
		}

		/// <summary>
		/// Runs PrepareShutdown in the background and waits up to 5 seconds. A timeout is only
		/// logged; the task is not cancelled.
		/// </summary>
		private static void ClientUpdater_ClientUpdating(object sender, EventArgs e)
		{
			try {
				var shutdownTask = TaskEx.TryRun(() => PrepareShutdown());

				if (!shutdownTask.Wait(5000))
				{
					Logger.Error(new Exception("Prepare shutdown timed out!"), "Prepare shutdown timed out!");
				}
			} catch (Exception ex) {
				Logger.Error(ex, "Failed to prepare shutdown during client update, after 5 seconds.");
			}
		}

		//Keep the app running in the system tray
		public override bool ApplicationShouldTerminateAfterLastWindowClosed (NSApplication sender)
		{
			return false;
		}
		#endregion

		#region Public Instance Methods
		/// <summary>
		/// Counts running apps whose localized name, bundle identifier and case-insensitive bundle
		/// URL match this one and that have not terminated. The current process counts itself, so 1
		/// means it is the only instance. An app whose properties throw is skipped, and on minor OS
		/// versions 8 or lower it always returns true.
		/// </summary>
		private bool IsOnlyInstance()
		{
			if (OSHelper.getMinorOperatingSystemVersion() > 8) {
				NSRunningApplication[] itsApplications = NSWorkspace.SharedWorkspace.RunningApplications;
				NSRunningApplication itsCurrentApplication = NSRunningApplication.CurrentApplication; 

				int itsDratavoInstances = 0;
				foreach(NSRunningApplication itsApp in itsApplications) {
					try {
						if ((itsApp.LocalizedName == itsCurrentApplication.LocalizedName) &&
						    (itsApp.BundleIdentifier == itsCurrentApplication.BundleIdentifier) &&
						    (!itsApp.Terminated)) {
							if (itsApp.BundleUrl.AbsoluteString.ToLowerInvariant() == itsCurrentApplication.BundleUrl.AbsoluteString.ToLowerInvariant())
								itsDratavoInstances++;
						}
					} catch {
					}
				}

				return itsDratavoInstances <= 1;
			} else {
				return true;
			}
		}

		/// <summary>
		/// Runs a process synchronously and blocks until it exits. The working directory defaults
		/// to the app bundle.
		/// </summary>
		private static void Terminal(string process, string args, string workingDir = null)
		{
			if (workingDir == null)
			{
				workingDir = NSBundle.MainBundle.BundlePath;
			}
			System.Diagnostics.Process p = new System.Diagnostics.Process();
			p.StartInfo.FileName = process;
			p.StartInfo.WorkingDirectory = workingDir;
			p.StartInfo.Arguments = args;
			p.StartInfo.UseShellExecute = false;
			p.Start();
			p.WaitForExit();
			p.Dispose();
		}
		/// <summary>
		/// Returns early when RadiumApp.Initialize asks for shutdown or handling, or when an update
		/// is found. Otherwise it deletes the legacy voice settings, replays commands, migrates
		/// login and opens the main window.
		/// </summary>
		private void ApplicationStartup()
		{
			try
			{
				RadiumApp.ShutdownRequested += RadiumApp_ShutdownRequested;

				BindingManager.Instance.DefaultBindingDispatcher = new BindingDispatcher();

				// Any result not listed here falls through and startup continues.
				switch (RadiumApp.Initialize(args))
				{
					//Continue with start up
					case RadiumAppInitializationResult.None: break;
					//Shutdown, causing exit
					case RadiumAppInitializationResult.Shutdown: return;
					//Handling of deeplink or command
					case RadiumAppInitializationResult.Handle: return;
				}

				LegacyDestroyVoiceSettingsFile();

				try
				{
					// "-dr" recursively removes the quarantine extended attribute. The "." is
					// resolved against the working directory, which here is the bundle path.
					Terminal("xattr", "-dr com.apple.quarantine .");

					Logger.Info("Ran XATTR command.");

					string path = Path.Combine(RadiumApp.DataPath, "Dratavo Updater.app");

					if (Directory.Exists(path))
					{
						Terminal("xattr", "-dr com.apple.quarantine .", path);
					}

					path = Path.Combine(NSBundle.MainBundle.BundlePath, "Contents/Resources/Dratavo Updater.app");

					if (Directory.Exists(path))
					{
						Terminal("xattr", "-dr com.apple.quarantine .", path);
					}
				}
				catch (Exception ex)
				{
					Logger.Error(ex, "Failed to run XATTR.");
				}
				
				if (CheckForUpdates ()) {
					AppUpdateDetected = true;
					try{
						// Saves the launch arguments so the next launch after the update can
						// replay them.
						if(args != null && args.Count() != 0){
							BaseSettings<GlobalSettings>.Instance.PreviousStartupArgs.Clear();
							BaseSettings<GlobalSettings>.Instance.PreviousStartupArgs.AddRange(args);
							BaseSettings<GlobalSettings>.Instance.Save();
						}
					}catch(Exception ex){
						Logger.Error(ex);
					}
					return;
				}
			}
			catch (Exception ex)
			{
				// Errors in this first phase go only to the console, and startup continues with
				// the steps below.
				Console.WriteLine(ex.Message);
			}

			try
			{
				PackageFormatManager.Instance.Initialize();
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Unable to initialize plugins!");
			}

			try {
				// Current arguments come first, followed by those saved before an update restart.
				// The saved list is cleared and saved, so it is replayed only once.
				if (args != null) {
					List<string> argsList = new List<string>();
					argsList.AddRange(args);

					try{
						if (BaseSettings<GlobalSettings>.Instance.PreviousStartupArgs != null && BaseSettings<GlobalSettings>.Instance.PreviousStartupArgs.Count != 0){
							var previousArgs = new string[BaseSettings<GlobalSettings>.Instance.PreviousStartupArgs.Count];
							BaseSettings<GlobalSettings>.Instance.PreviousStartupArgs.CopyTo(previousArgs, 0);
							argsList.AddRange(previousArgs);
							BaseSettings<GlobalSettings>.Instance.PreviousStartupArgs.Clear();
							BaseSettings<GlobalSettings>.Instance.Save();
						}
						// Only the current launch arguments are published here; the replayed ones
						// are not included.
						CoreManager.StartupArgs = args.ToArray();
					}catch(Exception ex){
						Logger.Error(ex);
					}

					// Each argument is processed on its own, so one failing command does not stop
					// the others.
					foreach (string arg in argsList) {
						try {
							Logger.Info("StartupArg: " + arg);
							CommandProcessor.ProcessCommand(arg, true);
						} catch (Exception ex) {
							Logger.Error(ex);
						}
					}
				}
			} catch (Exception ex) {
				Logger.Error(ex);
			}

			if (RadiumApp.LaunchMode == ELaunchMode.Silent) // Silent mode just goes to tray
			{
				CoreManager.ChangeState(EClientState.Tray);
			}

			try
			{
				RadiumApp.MigrateLogin ();
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Failed to migrate login");
			}

			InitializeMainWindow(args);
		}

		void RadiumApp_ShutdownRequested (object sender, EventArgs e)
		{
			Logger.Info("Shutdown Requested");
			ShutdownSafely();
		}

		/// <summary>
		/// With both flags present, /noDevMode wins because it is checked second. With neither
		/// flag, null lets the configured default apply.
		/// </summary>
		public void InitializeMainWindow(string[] args)
		{
			bool? isDevMode = null; //Leave null to have the default be used (Set by configuration)
			if (args != null) {
				if (args.Contains ("/devMode"))
					isDevMode = true;
				if (args.Contains ("/noDevMode"))
					isDevMode = false;
			}
			HtmlManager.Instance.Initialize(isDevMode);

			// Silent and Tray launches start in the tray; every other mode opens chat. Only a
			// failure when switching to tray is caught here.
			if (RadiumApp.LaunchMode == ELaunchMode.Silent || RadiumApp.LaunchMode == ELaunchMode.Tray)
			{
				try
				{
					CoreManager.ChangeState(EClientState.Tray);
				}
				catch (Exception ex)
				{
					Logger.Error(ex, "Unable to set trayed state!");
				}
			}
			else
			{
				CoreManager.ChangeState(EClientState.Chat);
			}
		}

		/// <summary>
		/// Marks the app as started, which lets ShutdownSafely run its normal path instead of
		/// terminating at once.
		/// </summary>
		public void LaunchMainWindow()
		{
			IsStarted = true;
		}

		[Action("Quit:")]
		public void Quit (NSObject sender)
		{
			Logger.Info ("User Quit");
			ShutdownSafely ();
		}

		[Action("About:")]
		public void About (NSObject sender)
		{
			NSApplication.SharedApplication.OrderFrontStandardAboutPanel (sender);
		}
		#endregion

		#region Properties
		public static bool IsStarted { get; set; }
		#endregion

		/// <summary>
		/// One-shot removal of the voice settings file. The flag is cleared in the finally block on
		/// every path, but this method does not save it.
		/// </summary>
		private void LegacyDestroyVoiceSettingsFile ()
		{
			try {
				if (BaseSettings<GlobalSettings>.Instance.LegacyDestroyVoiceSettingsFile) {
					if (!Directory.Exists (RadiumApp.DataPath)) {
						Logger.Error ("LegacyDestroyVoiceSettingsFile true but no file path found to destroy.");
						return;
					}

					string path = Path.Combine (RadiumApp.DataPath, BaseSettings<VoiceSettings>.Instance.SettingsFileName);
					if (!File.Exists (path)) {
						Logger.Error ("LegacyDestroyVoiceSettingsFile true but file not found to destroy.");
						return;
					}

					File.Delete (path);

					if (File.Exists (path)) {
						Logger.Error ("LegacyDestroyVoiceSettingsFile attempted to delete the file but failed as it still exists.");
						return;
					}
				}
			} catch (Exception ex) {
				Logger.Error ("Destroying Voice.settings file had an error.", ex);
			} finally {
				BaseSettings<GlobalSettings>.Instance.LegacyDestroyVoiceSettingsFile = false;
			}
		}

		#region NSApplicationDelegate Overrides
		/// <summary>
		/// Returns true so AppKit performs its default reopen handling.
		/// </summary>
		public override bool ApplicationShouldHandleReopen (NSApplication sender, bool hasVisibleWindows)
		{
			try {

			} catch (Exception ex) {
				Logger.Error (ex);
			}
			return true;
		}

		/// <summary>
		/// Allows termination immediately, without deferring it.
		/// </summary>
		public override NSApplicationTerminateReply ApplicationShouldTerminate (NSApplication sender)
		{
			return NSApplicationTerminateReply.Now;
		}

		/// <summary>
		/// Saves settings, shuts down the core and audio, saves core data and shuts down friends.
		/// Each group has its own try, so a failure does not skip the later groups. AudioManager is
		/// not disposed if CoreManager.Shutdown throws, because they share a try.
		/// </summary>
		private static void PrepareShutdown()
		{
			try {
				Logger.Info ("PrepareShutdown");
				BaseSettings<GlobalSettings>.Instance.IsFirstRun = false;
				BaseSettings<GlobalSettings>.Instance.LastClientVersion = RadiumApp.ApplicationVersion.ToString();
				BaseSettings<GlobalSettings>.Instance.Save();
			} catch (Exception ex) {
				Logger.Error(ex, "CClientApp - DoShutdown - Exception occurred while saving settings");
			}
			try {
				CoreManager.Shutdown();
				AudioManager.Instance.Dispose();
			} catch (Exception ex) {
				Logger.Error(ex, "CClientApp - DoShutdown - Exception while shutting down core");
			}
			try {
				CoreManager.SaveToDisk(true);
			} catch (Exception ex) {
				Logger.Error(ex, "CClientApp - DoShutdown - Exception while saving to disk");
			}
			try {
				FriendsManager.Instance.Shutdown();
			} catch (Exception ex) {
				Logger.Error(ex);
			}
		}

		/// <summary>
		/// Raises the shutdown request, runs PrepareShutdown, clears IsStarted and flushes logs.
		/// When the app never started, it calls Terminate on the application first.
		/// </summary>
		public static void ShutdownSafely ()
		{
			Logger.Info ("Starting Shutdown");
			Window.RaiseRequestShutdown();
			if (!IsStarted) {
				Logger.Error("Application is not started while shutting down. Forcing a shutdown.");
				NSApplication.SharedApplication.Terminate (NSApplication.SharedApplication.Delegate);
			}

			PrepareShutdown();

			IsStarted = false;
			Logger.Info ("Shutdown Completed");
			Logger.Flush ();

			if (Current != null) {
				// A zero-delay PerformSelector queues terminate: on the run loop, so this method
				// returns before termination begins.
				NSApplication.SharedApplication.PerformSelector(new MonoMac.ObjCRuntime.Selector("terminate:"), Current, 0.0);
			}
		}

		public override void WillTerminate (NSNotification notification)
		{
			Console.WriteLine("WillTerminate()");
		}

		/// <summary>
		/// Maps a bare language code to a region-specific culture name, for example "pt" to
		/// "pt-BR".
		/// </summary>
		private static readonly Dictionary<string, string>DefaultLocales = new Dictionary<string, string> 
		{ 
			{"es", "es-ES"}, 
			{"pt", "pt-BR"},
			{"sv", "sv-SE"},
			{"zh", "zh-TW"},
		};
		#endregion

		private void ReleaseDesignerOutlets ()
		{
		}
	}
}
