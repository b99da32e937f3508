/*
 * Gets a display's product name by mapping an NSScreen to its CoreGraphics display ID and then to
 * an IOKit service port. It then reads the IOKit display info dictionary. "Unknown" is returned
 * when no name is found or when any step throws.
 */
using System;
using System.Net.NetworkInformation;

using MonoMac.AppKit;
using MonoMac.Foundation;

using System.Runtime.InteropServices;
using Dratavo.Logging;


namespace Dratavo.Radium.Mac
{
	public class ScreenUtility
	{
		#region DLLImports

		[DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint="CGDisplayIOServicePort")]
		private static extern uint CGDisplayIOServicePort(uint display);

		[DllImport("/System/Library/Frameworks/IOKit.framework/IOKit", EntryPoint="IODisplayCreateInfoDictionary")]
		private static extern IntPtr IODisplayCreateInfoDictionary( uint frameBuffer, uint optionBits);

		[Flags]
		private enum IOGraphicsLibEnum : int
		{
			/// <summary>
			/// Only kIODisplayOnlyPreferredName is used below, so the name list is limited to the
			/// preferred name.
			/// </summary>
			kIODisplayMatchingInfo = 0x100,
			kIODisplayOnlyPreferredName = 0x200,
			kIODisplayNoProductName = 0x0400
		}

		#endregion

		/// <summary>
		/// Gets the name of the screen.
		/// </summary>
		/// <returns>The screen name.</returns>
		/// <param name="screen">NSScreen</param>
		public static string GetScreenName(NSScreen screen)
		{
			try
			{
				// The screen's device description carries its CoreGraphics display ID under
				// "NSScreenNumber".
				NSNumber number = (NSNumber)screen.DeviceDescription.ObjectForKey( new NSString( "NSScreenNumber" ));
				uint displayPort = CGDisplayIOServicePort(number.UInt32Value);
				NSDictionary dictionary = new NSDictionary(IODisplayCreateInfoDictionary(displayPort, (uint)IOGraphicsLibEnum.kIODisplayOnlyPreferredName));
				// The Create function's own reference is dropped; the wrapper holds one of its own.
				dictionary.Release();

				NSDictionary names = (NSDictionary)dictionary.ObjectForKey( new NSString( "DisplayProductName" ));
				// If the key is absent, names is null and the resulting exception is caught, so
				// the method returns "Unknown".
				if(names.Count > 0)
				{
					// The value of the first key in the dictionary is taken, whichever key that
					// is.
					return ((NSString)names.ObjectForKey(names.Keys[0])).ToString();
				}
			}
			catch(Exception exn)
			{
				Logger.Error(exn);
			}
			// This is reached when the name dictionary is empty or when an exception was logged.
			return "Unknown";
		}
	}
}
