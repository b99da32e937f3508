// Stand-in for Cocoa's nib loading (Cocoa is not on these machines): makes the objects of an Interface Builder .xib and connects its outlets and actions.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace MonoMac.AppKit
{
	internal static class Nib
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		internal static readonly List<NSMenu> Menus = new List<NSMenu>();
		/// <summary>
		/// Only these .xib element kinds become objects. Unlike Cocoa, elements of any other kind
		/// are skipped, though their listed descendants are still made.
		/// </summary>
		static readonly Dictionary<string, Type> kinds = new Dictionary<string, Type>
		{
			["window"] = typeof(NSWindow), ["textField"] = typeof(NSTextField), ["button"] = typeof(NSButton),
			["arrayController"] = typeof(NSArrayController), ["collectionView"] = typeof(NSCollectionView),
			["menu"] = typeof(NSMenu), ["menuItem"] = typeof(NSMenuItem), ["customObject"] = typeof(NSObject)
		};

		/// Loads Contents/Resources/name.xib with owner as File's Owner.
		internal static void Load(string name, NSObject owner)
		{
			// This stub parses the .xib source at run time, whereas Cocoa loads the compiled nib
			// from the bundle's resources.
			var root = XDocument.Load(NSBundle.MainBundle.BundlePath + "/Contents/Resources/" + name + ".xib").Root.Element("objects");
			// -1 First Responder (nil: the application's delegate), -2 File's Owner, -3 Application.
			var objects = new Dictionary<string, NSObject> { ["-1"] = null, ["-2"] = owner, ["-3"] = NSApplication.SharedApplication };
			var made = new List<NSObject>();
			foreach (var e in root.Descendants())
			{
				string id = Text(e, "id"), customClass = Text(e, "customClass");
				if (id == null || objects.ContainsKey(id) || !kinds.TryGetValue(e.Name.LocalName, out var type))
					continue;
				if (customClass != null)
					type = Registered(customClass) ?? type;
				var cell = e.Elements().FirstOrDefault(c => Text(c, "key") == "cell");
				string title = Text(cell, "title") ?? Text(e, "title") ?? "";
				var o = type == typeof(NSMenuItem) ? new NSMenuItem(title, null, Text(e, "keyEquivalent"))
					: (NSObject)(type.GetConstructor(Members, new[] { typeof(NSCoder) })?.Invoke(new object[] { new NSCoder() }) ?? Activator.CreateInstance(type, true));
				objects[id] = o;
				made.Add(o);
				switch (o)
				{
					case NSWindow w:
						var r = e.Elements("rect").First(x => Text(x, "key") == "contentRect");
						w.Frame = new RectangleF(Number(r, "x"), Number(r, "y"), Number(r, "width"), Number(r, "height"));
						break;
					case NSTextField f:
						f.StringValue = title;
						f.Editable = Text(cell, "editable") == "YES";
						break;
					case NSButton b:
						b.Title = title;
						b.IsCheckBox = Text(cell, "type") == "check";
						b.State = Text(cell, "state") == "on" ? NSCellStateValue.On : NSCellStateValue.Off;
						break;
					case NSMenuItem i:
						((NSMenu)objects[Text(e.Ancestors("menu").First(), "id")]).AddItem(i);
						break;
					case NSMenu m:
						Menus.Add(m);
						break;
				}
				if (o is NSView v && e.Ancestors("window").FirstOrDefault() is XElement window)
					(v.Window = (NSWindow)objects[Text(window, "id")]).Views.Add(v);
			}
			foreach (var c in root.Descendants("connections"))
			{
				var o = objects[Text(c.Parent, "id")];
				foreach (var outlet in c.Elements("outlet"))
					SetOutlet(o, Text(outlet, "property"), objects[Text(outlet, "destination")]);
				foreach (var action in c.Elements("action"))
				{
					var target = objects[Text(action, "target")];
					var selector = new Selector(Text(action, "selector"));
					if (o is NSControl control)
						(control.Target, control.Action) = (target, selector);
					else if (o is NSMenuItem item)
						(item.Target, item.Action) = (target, selector);
				}
				foreach (var binding in c.Elements("binding"))
					Bind((NSTextField)o, objects[Text(binding, "destination")], Text(binding, "keyPath"));
			}
			foreach (var o in made)
				o.AwakeFromNib();
			owner.AwakeFromNib();
			(owner as NSWindowController)?.WindowDidLoad();
			foreach (var w in root.Descendants("window").Where(w => Text(w, "visibleAtLaunch") == "YES"))
				((NSWindow)objects[Text(w, "id")]).Show();
		}

		static string Text(XElement e, string attribute) => (string)e?.Attribute(attribute);

		static float Number(XElement e, string attribute) => float.Parse(Text(e, attribute), CultureInfo.InvariantCulture);

		/// The type registered under the Objective-C class name, in the assemblies that use this library.
		static Type Registered(string name) => AppDomain.CurrentDomain.GetAssemblies()
			.Where(a => a == typeof(NSObject).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == "MonoMac"))
			.SelectMany(a =>
			{
				try
				{
					return a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					return e.Types.Where(t => t != null).ToArray();
				}
			})
			.FirstOrDefault(t => t.GetCustomAttribute<RegisterAttribute>(false)?.Name == name);

		/// A field bound to a property of an object that tells of its changes (a PropertyChanged event) shows its value, and the window's line is printed again.
		static void Bind(NSTextField field, NSObject source, string key)
		{
			// This stub only listens for a PropertyChanged event and never sets an initial value.
			// Cocoa bindings observe through key-value observing and show the current value as
			// soon as they are bound.
			source.GetType().GetEvent("PropertyChanged")?.AddEventHandler(source, new PropertyChangedEventHandler((sender, e) =>
			{
				if (e.PropertyName != key)
					return;
				field.StringValue = source.GetType().GetProperty(key).GetValue(source)?.ToString() ?? "";
				field.Window?.Redisplay(false);
			}));
		}

		/// Sets the property named by the outlet, public or not, on the most derived class that can set it.
		static void SetOutlet(NSObject o, string name, NSObject value)
		{
			for (var t = o.GetType(); t != null; t = t.BaseType)
				if (t.GetProperty(name, Members | BindingFlags.IgnoreCase) is PropertyInfo p && p.CanWrite)
				{
					p.SetValue(o, value);
					return;
				}
			throw new InvalidOperationException(o.GetType().Name + " has no outlet " + name);
		}
	}
}
