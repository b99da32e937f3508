using System;
using System.Drawing;
using System.Runtime.InteropServices;

using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

using Dratavo.Logging;

namespace Dratavo.Radium.Mac
{
	/// <summary>
	/// Mac OS X compatibility.
	/// 
	/// Additional utility methods specifically for Mac OS X.
	/// </summary>
	public class NSStringExtended
	{
		#region DLLImports

		// NativeOSX Implementation
		private const int RTLD_NOW = 0x2;

		private const string LIBOBJC_DYLIB = "/usr/lib/libobjc.dylib";
		private const string NATIVEOSX_DYLIB = "@executable_path/../MonoBundle/NativeOSX.dylib";
		private const string NATIVEOSX_CLASS = "NativeOSX";


		//Returns a new Rect; a rectangle is too large to come back in registers, so it takes the stret entry
		[DllImport( LIBOBJC_DYLIB, EntryPoint = "objc_msgSend_stret" )]
		public static extern RectangleF RectangleF_objc_msgSend_stret_BoundingRectWithSize( IntPtr receiver, IntPtr selector, SizeF arg1, uint arg2, IntPtr arg3, IntPtr arg4 );

		#endregion

		#region Static Methods

		/// <summary>
		/// Returns the bounding rectangle of a string drawn with the given size, options and attributes.
		/// </summary>
		/// <returns>The bounding rectangle.</returns>
		/// <param name="str">String.</param>
		/// <param name="size">Size.</param>
		/// <param name="options">Options.</param>
		/// <param name="attributes">Attributes.</param>
		public static RectangleF BoundingRectWithSize( NSString str, SizeF size, NSStringDrawingOptions options, NSDictionary attributes)
		{
			// A zero rectangle is returned when the native call cannot be made.
			RectangleF retRect = RectangleF.Empty;
			
			try 
			{
				IntPtr lib = Dlfcn.dlopen (NSStringExtended.NATIVEOSX_DYLIB, NSStringExtended.RTLD_NOW);
				if(lib != IntPtr.Zero)
				{
					Class nativeClass = new Class(NSStringExtended.NATIVEOSX_CLASS);
					Selector nativeClassSelector = new Selector("boundingRectWithSize:options:attributes:forString:");
					
					if( nativeClass != null && nativeClassSelector != null)
					{
						// The string handle goes last because the selector takes it as forString.
						retRect = NSStringExtended.RectangleF_objc_msgSend_stret_BoundingRectWithSize
							( nativeClass.Handle, nativeClassSelector.Handle, size, (uint)options, attributes.Handle, str.Handle );
					}
					Dlfcn.dlclose(lib);
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception: BoundingRectWithSize() - {0}", ex.Message);
			}

            return retRect;
        }
		#endregion

	}
}
