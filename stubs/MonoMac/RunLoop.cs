// Stand-in for MonoMac's run loop, threads, timers and NSApplication (Cocoa is not on these machines): the main loop runs posted work, timers and lines typed on standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace MonoMac.Foundation
{
	internal static class MainLoop
	{
		internal static Thread MainThread;
		internal static readonly ConcurrentQueue<Action> Work = new ConcurrentQueue<Action>();
		internal static readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();

		internal static void Post(Action action) => Work.Enqueue(action);

		/// Runs the action on the main loop and waits for it; inline on the main thread.
		internal static void Send(Action action)
		{
			if (Thread.CurrentThread == MainThread)
			{
				action();
				return;
			}
			ExceptionDispatchInfo error = null;
			using (var done = new ManualResetEventSlim())
			{
				Post(() =>
				{
					try
					{
						action();
					}
					catch (Exception e)
					{
						error = ExceptionDispatchInfo.Capture(e);
					}
					finally
					{
						done.Set();
					}
				});
				done.Wait();
			}
			error?.Throw();
		}

		/// One pass: the work posted so far, the due timers, one typed line. True when anything ran.
		internal static bool Pass()
		{
			bool ran = false;
			for (int n = Work.Count; n > 0 && Work.TryDequeue(out var action); n--, ran = true)
				action();
			return NSTimer.Fire() | NSApplication.SharedApplication.TakeLine() | ran;
		}
	}

	internal class MainContext : SynchronizationContext
	{
		public override void Post(SendOrPostCallback callback, object state) => MainLoop.Post(() => callback(state));
		public override void Send(SendOrPostCallback callback, object state) => MainLoop.Send(() => callback(state));
		public override SynchronizationContext CreateCopy() => this;
	}

	public class NSThread : NSObject
	{
		public static NSThread MainThread { get; } = new NSThread();
		public static void SleepFor(double seconds) => Thread.Sleep(TimeSpan.FromSeconds(seconds));
	}

	public class NSTimer : NSObject
	{
		static readonly List<NSTimer> scheduled = new List<NSTimer>();
		readonly TimeSpan interval;
		readonly Action action;
		readonly bool repeats;
		DateTime due;

		internal NSTimer(TimeSpan interval, Action action, bool repeats)
		{
			this.interval = interval;
			this.action = action;
			this.repeats = repeats;
			due = DateTime.UtcNow + interval;
			lock (scheduled)
				scheduled.Add(this);
		}

		public static NSTimer CreateRepeatingScheduledTimer(TimeSpan interval, Action action) => new NSTimer(interval, action, true);

		public void Invalidate()
		{
			lock (scheduled)
				scheduled.Remove(this);
		}

		/// Fires the due timers, earliest first; true when one fired.
		internal static bool Fire()
		{
			var now = DateTime.UtcNow;
			NSTimer[] dueNow;
			lock (scheduled)
				dueNow = scheduled.Where(t => t.due <= now).OrderBy(t => t.due).ToArray();
			foreach (var t in dueNow)
			{
				lock (scheduled)
					if (!scheduled.Contains(t))
						continue;
				if (t.repeats)
					t.due = now + t.interval;
				else
					t.Invalidate();
				t.action();
			}
			return dueNow.Length > 0;
		}
	}
}

namespace MonoMac.AppKit
{
	using MonoMac.Foundation;

	public enum NSApplicationTerminateReply { Cancel, Now }

	public enum NSRunResponse { Stopped = -1000, Continues = -1002 }

	public class NSApplicationDelegate : NSObject
	{
		public virtual void DidFinishLaunching(NSNotification notification) { }
		public virtual bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender) => false;
		public virtual bool ApplicationShouldHandleReopen(NSApplication sender, bool hasVisibleWindows) => true;
		public virtual NSApplicationTerminateReply ApplicationShouldTerminate(NSApplication sender) => NSApplicationTerminateReply.Now;
		public virtual void WillTerminate(NSNotification notification) { }
	}

	public class NSApplication : NSObject
	{
		class Session
		{
			internal NSWindow Window;
			internal Thread Owner;
			internal bool Stopped;
		}

		static NSApplication shared;
		static PosixSignalRegistration sigterm;
		static bool running;
		Session modal;

		public static NSApplication SharedApplication => shared ??= new NSApplication();
		public NSApplicationDelegate Delegate { get; set; }
		public bool Terminated { get; private set; }

		/// Makes the calling thread the main thread, its posted work running on the main loop.
		public static void Init()
		{
			MainLoop.MainThread = Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext(new MainContext());
		}

		public static void Main(string[] args)
		{
			var app = SharedApplication;
			running = true;
			NSProcessInfo.ProcessInfo.Arguments = args;
			// SIGTERM stands for power-off: the observers are told, then the application terminates.
			sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
			{
				context.Cancel = true;
				MainLoop.Post(() =>
				{
					NSWorkspace.SharedWorkspace.NotificationCenter.Post(NSWorkspace.WillPowerOffNotification);
					MainLoop.Post(() => app.Terminate(app));
				});
			});
			new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
					TypeLine(line);
			}) { IsBackground = true }.Start();
			Nib.Load(NSBundle.MainBundle.Info.GetValueOrDefault("NSMainNibFile"), app);
			app.Delegate?.DidFinishLaunching(new NSNotification("NSApplicationDidFinishLaunchingNotification"));
			while (true)
				if (!MainLoop.Pass())
					Thread.Sleep(10);
		}

		/// Test hook: runs loop passes on the calling thread (now the main thread) until condition holds or the time is out.
		public bool RunUntil(Func<bool> condition, double seconds)
		{
			MainLoop.MainThread = Thread.CurrentThread;
			var end = DateTime.UtcNow.AddSeconds(seconds);
			while (!condition() && DateTime.UtcNow < end)
				if (!MainLoop.Pass())
					Thread.Sleep(5);
			return condition();
		}

		/// A line typed by the person (the standard input reader uses it too).
		public static void TypeLine(string line) => MainLoop.Lines.Enqueue(line);

		[Export("terminate:")]
		public void Terminate(NSObject sender)
		{
			lock (this)
			{
				if (Terminated || Delegate?.ApplicationShouldTerminate(this) == NSApplicationTerminateReply.Cancel)
					return;
				Delegate?.WillTerminate(new NSNotification("NSApplicationWillTerminateNotification"));
				Terminated = true;
			}
			// The process ends here, as it does on a Mac; a test (no Main) only sees Terminated.
			if (running)
				Environment.Exit(0);
		}

		public void OrderFrontStandardAboutPanel(NSObject sender)
		{
			var info = NSBundle.MainBundle.Info;
			Console.WriteLine("[About] " + info.GetValueOrDefault("CFBundleName") + " Version " + info.GetValueOrDefault("CFBundleShortVersionString"));
		}

		public IntPtr BeginModalSession(NSWindow window)
		{
			modal = new Session { Window = window, Owner = Thread.CurrentThread };
			window.Show();
			window.Prompt();
			return GCHandle.ToIntPtr(GCHandle.Alloc(modal));
		}

		/// On the main thread a loop pass; on another thread only the typed lines, which go to the session's window.
		public int RunModalSession(IntPtr session)
		{
			var s = (Session)GCHandle.FromIntPtr(session).Target;
			if (Thread.CurrentThread == MainLoop.MainThread)
				MainLoop.Pass();
			else
				TakeLine();
			return (int)(s.Stopped || !s.Window.IsVisible ? NSRunResponse.Stopped : NSRunResponse.Continues);
		}

		public void EndModalSession(IntPtr session)
		{
			var handle = GCHandle.FromIntPtr(session);
			if (modal == handle.Target)
				modal = null;
			handle.Free();
		}

		public void StopModal()
		{
			if (modal != null)
				modal.Stopped = true;
		}

		/// Takes one typed line: a key-down for the local monitors, then the modal window's, else a click on the menu item of that title.
		internal bool TakeLine()
		{
			var s = modal;
			if (s != null && s.Owner != Thread.CurrentThread || !MainLoop.Lines.TryDequeue(out var line))
				return false;
			if (!NSEvent.KeyDown())
				return true;
			if (s != null)
				s.Window.Type(line);
			else if (Nib.Menus.SelectMany(m => m.Items).FirstOrDefault(i => i.Title == line && i.Action != null) is NSMenuItem item)
				SendAction(item.Action, item.Target, item);
			else
				Console.WriteLine("[Menu] no item \"" + line + "\"");
			return true;
		}

		/// A nil target is the first responder: the application's delegate.
		internal static void SendAction(Selector action, NSObject target, NSObject sender) => Perform(target ?? SharedApplication.Delegate, action, sender);
	}

	public enum NSAlertStyle { Warning, Informational, Critical }

	public class NSAlert : NSObject
	{
		public string MessageText { get; set; }
		public NSAlertStyle AlertStyle { get; set; }
		public NSButton AddButton(string title) => new NSButton { Title = title };

		/// Prints the message; the first button answers.
		public int RunModal()
		{
			Console.WriteLine("[Alert] " + MessageText);
			return 1000;
		}
	}

	[Flags]
	public enum NSEventMask : ulong
	{
		LeftMouseDown = 1, LeftMouseUp = 2, RightMouseDown = 4, RightMouseUp = 8, MouseMoved = 16, KeyDown = 32,
		KeyUp = 64, FlagsChanged = 128, OtherMouseDown = 256, OtherMouseUp = 512
	}

	public class NSEvent : NSObject
	{
		static readonly List<(NSEventMask Mask, Func<NSEvent, NSEvent> Handler)> local = new List<(NSEventMask, Func<NSEvent, NSEvent>)>();

		public static NSObject AddLocalMonitorForEventsMatchingMask(NSEventMask mask, Func<NSEvent, NSEvent> handler)
		{
			lock (local)
				local.Add((mask, handler));
			return new NSObject();
		}

		/// Events sent to other applications never reach this stand-in, so the handler is not called.
		public static NSObject AddGlobalMonitorForEventsMatchingMask(NSEventMask mask, Action<NSEvent> handler) => new NSObject();

		/// A typed line as a key-down through the local monitors; false when one of them swallowed it.
		internal static bool KeyDown()
		{
			var e = new NSEvent();
			(NSEventMask Mask, Func<NSEvent, NSEvent> Handler)[] all;
			lock (local)
				all = local.ToArray();
			foreach (var m in all.Where(m => m.Mask.HasFlag(NSEventMask.KeyDown)))
				if (e != null)
					e = m.Handler(e);
			return e != null;
		}
	}
}
