/*
 * Reloads chosen rows and columns of a table view through a class method of the native NativeOSX
 * class in the bundled dylib. Nothing happens when the library cannot be opened.
 */
using System;
using System.Runtime.InteropServices;

using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;


namespace Dratavo.Radium.Mac
{
	public class NSTableViewExtended
	{
		#region DLLImports

		// NativeOSX Implementation
		private const int RTLD_NOW = 0x2;

		private const string LIBOBJC_DYLIB = "/usr/lib/libobjc.dylib";
		private const string NATIVEOSX_DYLIB = "@executable_path/../MonoBundle/NativeOSX.dylib";
		private const string NATIVEOSX_CLASS = "NativeOSX";

		/// <summary>
		/// This is a void objc_msgSend binding taking three object handles after the receiver and
		/// selector.
		/// </summary>
		[DllImport( LIBOBJC_DYLIB, EntryPoint = "objc_msgSend" )]
		public static extern void void_objc_msgSend_IntPtr_IntPtr_IntPtr( 
			IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3 );

		#endregion

		public static void ReloadDataForRowIndexes(NSTableView tableView, NSIndexSet rowIndexes, NSIndexSet columnIndexes)
		{
			try 
			{
				// The library is opened on each call and closed afterwards.
				IntPtr lib = Dlfcn.dlopen (NSTableViewExtended.NATIVEOSX_DYLIB, NSTableViewExtended.RTLD_NOW);
				if(lib != IntPtr.Zero)
				{
					Class nativeList = new Class(NSTableViewExtended.NATIVEOSX_CLASS);
					Selector nativeSelector = new Selector("reloadDataForRowIndexes:columnIndexes:forTableView:");

					if( nativeList != null && nativeSelector != null)
					{
						// The row set, the column set and then the table view are passed in the
						// selector's order, with the table view last.
						NSTableViewExtended.void_objc_msgSend_IntPtr_IntPtr_IntPtr( 
							nativeList.Handle, nativeSelector.Handle, rowIndexes.Handle, columnIndexes.Handle, tableView.Handle );
					}
					Dlfcn.dlclose(lib);
				}
			}
			catch (Exception ex)
			{
				// Failures are only written to the console, so the caller cannot tell whether the
				// reload ran.
				Console.WriteLine("Exception: ReloadDataForRowIndexes() - {0}", ex.Message);
			}
		}
	}
}
