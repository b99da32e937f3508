/*
 * Adds a convenience AddItem that builds a menu item from a title, action and key equivalent, sets
 * an optional image, appends it, and returns it.
 */
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;


namespace Dratavo.Radium.Mac
{
	public class NSMenuExtended : NSMenu
	{
		public NSMenuExtended()
		{

		}

		public NSMenuItem AddItem( string title, Selector action, string charCode, NSImage image  )
		{
			NSMenuItem item = new NSMenuItem(title, action, charCode);

			// A null image leaves the item without an image.
			if( image != null ) {
				item.Image = image;
			}

			this.AddItem( item );
			return item;
		}
	}
}
