/*
 * Calls class methods of a native Objective-C class, NativeOSX, from a dylib bundled next to the
 * executable. Each method opens the library with dlopen, looks up the class and a selector by
 * name, and sends the message through a typed objc_msgSend binding. It then closes the library
 * again. Failures go to the console, and the caller gets a default value: a zero range or an empty
 * mutable string.
 */
using System;
using System.Runtime.InteropServices;

using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

using Dratavo.Logging;


namespace Dratavo.Radium.Mac
{
	public class NSAttributedStringExtended
	{
		#region DLLImports

		// NativeOSX Implementation
		private const int RTLD_NOW = 0x2;

		private const string LIBOBJC_DYLIB = "/usr/lib/libobjc.dylib";
		private const string NATIVEOSX_DYLIB = "@executable_path/../MonoBundle/NativeOSX.dylib";
		private const string NATIVEOSX_CLASS = "NativeOSX";

		/// <summary>
		/// This binds the same objc_msgSend symbol but declares an NSRange return, so the struct
		/// result is read for this selector.
		/// </summary>
		[DllImport( LIBOBJC_DYLIB, EntryPoint = "objc_msgSend" )]
		public static extern NSRange NSRange_objc_msgSend_IntPtr_IntPtr( IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2 );
		/// <summary>
		/// This binding is the same entry point with a void return. The result is written into the
		/// mutable string argument rather than returned.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public static extern void AttributedString_initWithHTMLText( IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2 );

		#endregion

		/// <summary>
		/// Returns the range of a string within an attributed string.
		/// </summary>
		/// <returns>The range of the string.</returns>
		/// <param name="attrString">Attributed string.</param>
		/// <param name="strText">Find string.</param>
		public static NSRange RangeOfString(NSAttributedString attrString, NSString strText)
		{
			NSRange range = new NSRange();
			range.Location = 0;
			range.Length = 0;

			try 
			{
				// RTLD_NOW resolves all symbols at load time. If the dylib cannot be opened, the
				// zero range set above is returned.
				IntPtr lib = Dlfcn.dlopen (NSAttributedStringExtended.NATIVEOSX_DYLIB, NSAttributedStringExtended.RTLD_NOW);
				if(lib != IntPtr.Zero)
				{
					Class attrClass = new Class(NSAttributedStringExtended.NATIVEOSX_CLASS);
					Selector attrClassSelector = new Selector("rangeOfString:forAttributedString:");
				
					if( attrClass != null && attrClassSelector != null)
					{
						// The arguments follow the selector's order: the search string first, then
						// the attributed string.
						range = NSAttributedStringExtended.NSRange_objc_msgSend_IntPtr_IntPtr
							( attrClass.Handle, attrClassSelector.Handle, strText.Handle, attrString.Handle );
					}
					// The library is closed after every call, so each call opens it again.
					Dlfcn.dlclose(lib);
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception: NSAttributedStringExtended RangeOfString() - {0}", ex.Message);
			}

			return range;
		}

		public static NSMutableAttributedString InitWithHTMLText(string htmlText)
		{
			// Created empty up front, so the caller gets an empty string when the library is
			// missing or the call throws.
			NSMutableAttributedString mutAttrString = new NSMutableAttributedString();

			try 
			{
				IntPtr lib = Dlfcn.dlopen (NSAttributedStringExtended.NATIVEOSX_DYLIB, NSAttributedStringExtended.RTLD_NOW);
				if(lib != IntPtr.Zero)
				{
					Class attrClass = new Class(NSAttributedStringExtended.NATIVEOSX_CLASS);
					Selector attrClassSelector = new Selector("initWithHTMLText:forMutableAttributedString:");

					if( attrClass != null && attrClassSelector != null)
					{
						// The native method receives this text together with the mutable string,
						// and whatever it writes into that string is what gets returned.
						NSString strText = new NSString( htmlText );
						NSAttributedStringExtended.AttributedString_initWithHTMLText
							( attrClass.Handle, attrClassSelector.Handle, strText.Handle, mutAttrString.Handle );
					}
					Dlfcn.dlclose(lib);
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception: NSAttributedStringExtended InitWithHTMLText() - {0}", ex.Message);
			}

			return mutAttrString;
		}
	}
}
