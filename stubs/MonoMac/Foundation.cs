// Stand-in for MonoMac's Foundation (Cocoa is not on these machines): objects and the messages sent to them, strings, collections, URLs, notifications.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace MonoMac.Foundation
{
	public class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name) => Name = name;
		public string Name { get; }
	}

	public class ExportAttribute : Attribute
	{
		public ExportAttribute(string selector) => Selector = selector;
		public string Selector { get; }
	}

	public class ActionAttribute : ExportAttribute
	{
		public ActionAttribute(string selector) : base(selector) { }
	}

	public class OutletAttribute : Attribute { }

	public class NSObject : IDisposable
	{
		static readonly Dictionary<IntPtr, NSObject> handles = new Dictionary<IntPtr, NSObject>();
		static long lastHandle;
		IntPtr handle;

		public NSObject() { }

		public NSObject(IntPtr handle)
		{
			lock (handles)
				handles[this.handle = handle] = this;
		}

		/// Numbered on first use, so that the object can be found again by it.
		public IntPtr Handle
		{
			get
			{
				lock (handles)
				{
					if (handle == IntPtr.Zero)
						handles[handle = (IntPtr)(++lastHandle)] = this;
					return handle;
				}
			}
		}

		internal static NSObject FromHandle(IntPtr handle)
		{
			lock (handles)
				return handles.GetValueOrDefault(handle);
		}

		public void Dispose()
		{
			lock (handles)
				handles.Remove(handle);
		}

		/// Reference counts are not kept here, so a release changes nothing.
		public void Release() { }

		public virtual void AwakeFromNib() { }

		/// <summary>
		/// This does nothing in this stub; Foundation would notify key-value observers of the key.
		/// </summary>
		public void WillChangeValue(string key) { }

		/// <summary>
		/// The key is ignored here: the only effect is that visible windows showing this object in
		/// a collection print its line again.
		/// </summary>
		public void DidChangeValue(string key) => NSWindow.ValueChanged(this);

		/// <summary>
		/// onThread is ignored in this stub, and the selector always runs through MainLoop;
		/// Foundation runs it on the given thread.
		/// </summary>
		public void PerformSelector(Selector selector, NSThread onThread, NSObject argument, bool waitUntilDone)
		{
			if (waitUntilDone)
				MainLoop.Send(() => Perform(this, selector, argument));
			else
				MainLoop.Post(() => Perform(this, selector, argument));
		}

		public void PerformSelector(Selector selector, NSObject argument, double delay) => new NSTimer(TimeSpan.FromSeconds(delay), () => Perform(this, selector, argument), false);

		/// Sends the message: calls target's method exported under the selector's name.
		internal static void Perform(NSObject target, Selector selector, NSObject argument)
		{
			for (var t = target.GetType(); t != null; t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.GetCustomAttribute<ExportAttribute>()?.Selector == selector.Name)
					{
						m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 1 ? new object[] { argument } : null, null);
						return;
					}
			// This stub throws InvalidOperationException for an unknown selector, where
			// Objective-C raises NSInvalidArgumentException.
			throw new InvalidOperationException(target.GetType().Name + " does not respond to " + selector.Name);
		}
	}

	public class NSString : NSObject
	{
		readonly string text;
		public NSString(string text) => this.text = text;
		public override string ToString() => text;
		public override bool Equals(object other) => other is NSString s && s.text == text;
		public override int GetHashCode() => text.GetHashCode();
	}

	public class NSNumber : NSObject
	{
		readonly long value;
		public NSNumber(long value) => this.value = value;
		public long LongValue => value;
		public uint UInt32Value => (uint)value;
	}

	public class NSValue : NSObject
	{
		public RectangleF RectangleFValue { get; set; }
	}

	public struct NSRange
	{
		public nint Location;
		public nint Length;
	}

	public class NSArray : NSObject
	{
		internal NSObject[] Items = new NSObject[0];
		public static T[] ArrayFromHandle<T>(IntPtr handle) where T : NSObject => ((NSArray)FromHandle(handle)).Items.Cast<T>().ToArray();
	}

	public class NSDictionary : NSObject
	{
		readonly Dictionary<NSObject, NSObject> items = new Dictionary<NSObject, NSObject>();
		internal NSDictionary(NSObject key, NSObject value) => items[key] = value;
		public NSDictionary(IntPtr handle) => items = (FromHandle(handle) as NSDictionary)?.items ?? items;
		public NSObject ObjectForKey(NSObject key) => items.GetValueOrDefault(key);
		public NSObject[] Keys => items.Keys.ToArray();
		public int Count => items.Count;
	}

	public class NSAttributedString : NSObject { }

	public class NSMutableAttributedString : NSAttributedString { }

	public class NSIndexSet : NSObject { }

	public enum NSStringDrawingOptions : uint { }

	public class NSCoder : NSObject { }

	public class NSNotification : NSObject
	{
		internal NSNotification(string name) => Name = new NSString(name);
		public NSString Name { get; }
	}

	public class NSNotificationCenter : NSObject
	{
		readonly List<(NSString Name, Action<NSNotification> Handler)> observers = new List<(NSString, Action<NSNotification>)>();

		public NSObject AddObserver(NSString name, Action<NSNotification> handler)
		{
			lock (observers)
				observers.Add((name, handler));
			return new NSObject();
		}

		internal void Post(NSString name)
		{
			(NSString Name, Action<NSNotification> Handler)[] all;
			lock (observers)
				all = observers.ToArray();
			foreach (var o in all.Where(o => o.Name.Equals(name)))
				o.Handler(new NSNotification(name.ToString()));
		}
	}

	public class NSUrl : NSObject
	{
		public NSUrl(string url) => AbsoluteString = url;
		public string AbsoluteString { get; }
		public static implicit operator Uri(NSUrl url) => new Uri(url.AbsoluteString);
		public static implicit operator NSUrl(Uri uri) => new NSUrl(uri.OriginalString);
	}

	public class NSUrlRequest : NSObject
	{
		public NSUrlRequest(NSUrl url) => Url = url;
		public NSUrl Url { get; }
	}
}
