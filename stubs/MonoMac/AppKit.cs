// Stand-in for MonoMac's AppKit windows and controls (Cocoa is not on these machines): what a window shows is printed as text, and typed lines fill its fields.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace MonoMac.AppKit
{
	public enum NSWindowStyle { Borderless }

	public enum NSWindowLevel { Normal }

	public enum NSCellStateValue { Off, On }

	public class NSView : NSObject
	{
		internal NSWindow Window;
	}

	public class NSControl : NSView
	{
		public NSObject Target { get; set; }
		public Selector Action { get; set; }
	}

	public class NSTextField : NSControl
	{
		public string StringValue { get; set; } = "";
		public bool Editable { get; set; }
		public float FrameRotation { get; set; }
		public NSTextFieldDelegate Delegate { get; set; }
		/// <summary>
		/// Unlike AppKit, which redraws only this view, this stub prints the whole line of its
		/// window again.
		/// </summary>
		public void Display() => Window?.Redisplay();
	}

	public class NSTextFieldDelegate : NSObject
	{
		public virtual bool DoCommandBySelector(NSControl control, NSTextView textView, Selector commandSelector) => false;
	}

	/// The field editor: what is typed into a field goes in through it.
	public class NSTextView : NSView
	{
		internal NSTextField Field;
		/// <summary>
		/// This stub always appends the text to the end of the field, whereas AppKit inserts it at
		/// the insertion point, replacing any selection.
		/// </summary>
		public void InsertText(NSObject text) => Field.StringValue += text.ToString();
	}

	public class NSButton : NSControl
	{
		internal bool IsCheckBox;
		public string Title { get; set; }
		public NSCellStateValue State { get; set; }
	}

	public class NSArrayController : NSObject
	{
		readonly List<NSObject> content = new List<NSObject>();
		public void AddObject(NSObject item) => content.Add(item);
		public NSObject[] ArrangedObjects() => content.ToArray();
	}

	public class NSCollectionView : NSView
	{
		public NSObject[] Content { get; set; }
	}

	public class NSImage : NSObject { }

	public class NSTableView : NSView { }

	public class NSLayoutManager : NSObject { }

	public class NSTextContainer : NSObject { }

	public class NSMenu : NSObject
	{
		internal readonly List<NSMenuItem> Items = new List<NSMenuItem>();
		public void AddItem(NSMenuItem item) => Items.Add(item);
	}

	public class NSMenuItem : NSObject
	{
		/// <summary>
		/// The charCode argument, which AppKit uses as the item's key equivalent, is ignored in
		/// this stub.
		/// </summary>
		public NSMenuItem(string title, Selector action, string charCode)
		{
			Title = title;
			Action = action;
		}

		public string Title { get; }
		public Selector Action { get; set; }
		public NSObject Target { get; set; }
		public NSImage Image { get; set; }
	}

	public class NSColor : NSObject
	{
		NSColor(float red, float green, float blue, float alpha, string space)
		{
			RedComponent = red;
			GreenComponent = green;
			BlueComponent = blue;
			AlphaComponent = alpha;
			ColorSpaceName = space;
		}

		public float RedComponent { get; }
		public float GreenComponent { get; }
		public float BlueComponent { get; }
		public float AlphaComponent { get; }
		public string ColorSpaceName { get; }
		public static NSColor Clear => FromCalibratedRgba(0, 0, 0, 0);
		public static NSColor FromCalibratedRgba(float red, float green, float blue, float alpha) => new NSColor(red, green, blue, alpha, "NSCalibratedRGBColorSpace");
		public static NSColor FromRgba(float red, float green, float blue, float alpha) => new NSColor(red, green, blue, alpha, "NSDeviceRGBColorSpace");
	}

	public class NSWindow : NSObject
	{
		static readonly List<NSWindow> visible = new List<NSWindow>();
		internal readonly List<NSView> Views = new List<NSView>();
		int step;
		bool editing;

		public NSWindow() { }
		public NSWindow(IntPtr handle) : base(handle) { }
		public NSWindow(NSCoder coder) { }

		public RectangleF Frame { get; internal set; }
		public float AlphaValue { get; set; } = 1;
		public bool IsOpaque { get; set; } = true;
		public NSColor BackgroundColor { get; set; }
		public NSWindowStyle StyleMask { get; set; }
		public bool HasShadow { get; set; } = true;
		public bool MovableByWindowBackground { get; set; }
		public NSWindowLevel Level { get; set; }

		public bool IsVisible
		{
			get
			{
				lock (visible)
					return visible.Contains(this);
			}
		}

		/// <summary>
		/// The display flag is ignored here and nothing is printed; AppKit redraws the window when
		/// the flag is true.
		/// </summary>
		public void SetFrame(RectangleF frame, bool display) => Frame = frame;
		public void SetFrameOrigin(PointF origin) => Frame = new RectangleF(origin, Frame.Size);
		/// <summary>
		/// Unlike AppKit's makeKeyWindow, which does not bring a hidden window on screen, this stub
		/// also shows the window.
		/// </summary>
		public void MakeKeyWindow() => Show();
		public void MakeKeyAndOrderFront(NSObject sender) => Show();

		internal void Show()
		{
			lock (visible)
			{
				if (visible.Contains(this))
					return;
				visible.Add(this);
			}
			Redisplay();
		}

		public void Close()
		{
			bool last;
			lock (visible)
			{
				if (!visible.Remove(this))
					return;
				last = visible.Count == 0;
			}
			Console.WriteLine(Name + " closed");
			var app = NSApplication.SharedApplication;
			if (last && app.Delegate != null && app.Delegate.ApplicationShouldTerminateAfterLastWindowClosed(app))
				app.Terminate(app);
		}

		string Name => "[Window " + GetType().Name + "]";

		/// Prints the window: one line of its fields and buttons, then (items) a line per collection item.
		internal void Redisplay(bool items = true)
		{
			if (!IsVisible)
				return;
			var text = Name + " " + string.Join(" | ", Views.Select(Describe).Where(s => !string.IsNullOrEmpty(s)));
			foreach (var view in Views.OfType<NSCollectionView>().Where(v => items))
				foreach (var item in view.Content ?? new NSObject[0])
					text += "\n  " + Describe(item);
			Console.WriteLine(text);
		}

		static string Describe(NSObject o) => o switch
		{
			NSTextField f when f.Editable => "\"" + f.StringValue.Replace("\n", "\\n") + "\"",
			NSTextField f => f.StringValue,
			NSButton b when b.IsCheckBox => (b.State == NSCellStateValue.On ? "[x] " : "[ ] ") + b.Title,
			NSButton b => "<" + b.Title + ">",
			NSView => null,
			_ => string.Join(" ", o.GetType().GetProperties().Where(p => p.IsDefined(typeof(ExportAttribute))).Select(p => p.GetCustomAttribute<ExportAttribute>().Selector + "=" + p.GetValue(o)))
		};

		/// A shown collection item changed: its line is printed again.
		internal static void ValueChanged(NSObject item)
		{
			NSWindow[] shown;
			lock (visible)
				shown = visible.ToArray();
			foreach (var w in shown)
				foreach (var view in w.Views.OfType<NSCollectionView>())
					if (view.Content != null && view.Content.Contains(item))
						Console.WriteLine("  " + Describe(item));
		}

		List<NSControl> Inputs() => Views.OfType<NSControl>().Where(c => c is NSTextField f ? f.Editable : ((NSButton)c).IsCheckBox).ToList();

		/// Names the input that waits for the next typed line.
		internal void Prompt()
		{
			var inputs = Inputs();
			if (step >= inputs.Count)
				return;
			if (inputs[step] is NSButton b)
				Console.WriteLine(Name + " " + b.Title + " (y/n):");
			else
			{
				var field = (NSTextField)inputs[step];
				var label = Views.Take(Views.IndexOf(field)).OfType<NSTextField>().LastOrDefault(t => !t.Editable);
				Console.WriteLine(Name + " " + (label?.StringValue ?? "Text") + (field.Delegate != null ? " (an empty line ends):" : ":"));
			}
		}

		/// A typed line (text, then Return) goes to the next input; when none is left the push button is pressed.
		internal void Type(string line)
		{
			var inputs = Inputs();
			if (step < inputs.Count)
			{
				if (inputs[step] is NSButton b)
					b.State = line.StartsWith("y", StringComparison.OrdinalIgnoreCase) ? NSCellStateValue.On : NSCellStateValue.Off;
				else
				{
					var field = (NSTextField)inputs[step];
					var editor = new NSTextView { Field = field };
					// Between lines the delegate is asked to take the newline; one it does not take ends the editing.
					if (editing && line != "" && !field.Delegate.DoCommandBySelector(field, editor, new Selector("insertNewline:")))
					{
						editing = false;
						step++;
						Type(line);
						return;
					}
					editor.InsertText(new NSString(line));
					editing = field.Delegate != null && line != "";
					if (editing)
						return;
				}
				step++;
			}
			if (step < inputs.Count)
				Prompt();
			else if (Views.OfType<NSButton>().FirstOrDefault(x => !x.IsCheckBox) is NSButton push)
				NSApplication.SendAction(push.Action, push.Target, push);
		}
	}

	public class NSWindowController : NSObject
	{
		string nibName;
		NSWindow window;

		public NSWindowController(string windowNibName) => nibName = windowNibName;
		public NSWindowController(IntPtr handle) : base(handle) { }
		public NSWindowController(NSCoder coder) { }

		/// Loads the nib, this controller its File's Owner, on first read.
		public NSWindow Window
		{
			get
			{
				if (window == null && nibName != null)
				{
					var name = nibName;
					nibName = null;
					Nib.Load(name, this);
				}
				return window;
			}
			set => window = value;
		}

		public virtual void WindowDidLoad() { }
		public virtual void Close() => window?.Close();
	}
}
