/*
 * Gets the rectangles that a character range occupies in a text container. It calls a class method
 * of the native NativeOSX class, loaded from the bundled dylib. The native call returns an NSArray
 * of NSValue items, which are converted to RectangleF. Null is returned when the library, the
 * class or the array is missing, or when an exception occurs.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;

using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;


namespace Dratavo.Radium.Mac
{
	public class NSLayoutManagerExtended
	{
		#region DLLImports

		// NativeOSX Implementation
		private const int RTLD_NOW = 0x2;

		private const string LIBOBJC_DYLIB = "/usr/lib/libobjc.dylib";
		private const string NATIVEOSX_DYLIB = "@executable_path/../MonoBundle/NativeOSX.dylib";
		private const string NATIVEOSX_CLASS = "NativeOSX";

		//Returns an array of rect values
		[DllImport( LIBOBJC_DYLIB, EntryPoint = "objc_msgSend" )]
		public static extern IntPtr IntPtr_objc_msgSend_NSRange_NSRange_IntPtr_out_uint_IntPtr( IntPtr receiver, IntPtr selector, NSRange arg1, NSRange arg2, IntPtr arg3, out uint arg4, IntPtr arg5 );

		#endregion

		public static RectangleF[] RectArrayForCharacterRange(NSLayoutManager layoutManager, NSRange range, NSRange selectedRange, NSTextContainer container, out uint rectCount )
		{
			RectangleF[] rects = null;
			// Reset first, so the out-parameter holds 0 if the library cannot be opened.
			rectCount = 0;

			try 
			{
				IntPtr lib = Dlfcn.dlopen (NSLayoutManagerExtended.NATIVEOSX_DYLIB, NSLayoutManagerExtended.RTLD_NOW);
				if(lib != IntPtr.Zero)
				{
					Class layoutMgrClass = new Class(NSLayoutManagerExtended.NATIVEOSX_CLASS);
					Selector layoutMgrSelector = new Selector("rectArrayForCharacterRange:withinSelectedCharacterRange:inTextContainer:rectCount:forLayoutManager:");

					if( layoutMgrClass != null && layoutMgrSelector != null)
					{

						// invoke our native method to get back our array of NSValue Items
						IntPtr ptrToArray = NSLayoutManagerExtended.IntPtr_objc_msgSend_NSRange_NSRange_IntPtr_out_uint_IntPtr 
							( layoutMgrClass.Handle, layoutMgrSelector.Handle, range, selectedRange, container.Handle, out rectCount, layoutManager.Handle );

						// If the native side returns a null array, rects stays null while
						// rectCount keeps whatever the native call wrote.
						if(ptrToArray != IntPtr.Zero)
						{
							// convert our IntPtr to an NSValue Array
							NSValue[] values = NSArray.ArrayFromHandle<NSValue>(ptrToArray);
							
							// convert our NSValue array to a RectangleF array
							rects = values.ToList().ConvertAll(input => input.RectangleFValue).ToArray();

							// update our count
							rectCount = (uint)rects.Count();

						}
					}
					// The library is closed after each call and reopened on the next.
					Dlfcn.dlclose(lib);
				}
			}
			catch (Exception ex)
			{
				// Exceptions are only written to the console, and the method then returns whatever
				// rects holds at that point.
				Console.WriteLine("Exception: RectArrayForCharacterRange() - {0}", ex.Message);
			}

			return rects;
		}


	}
}
