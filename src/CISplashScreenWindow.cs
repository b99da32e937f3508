/*
 * Makes the splash screen a transparent, borderless, shadowless window that can be dragged by its
 * background. When the nib loads, it centers the window on the screen with the lowest nonzero
 * screen number.
 */
using System;
using System.Linq;
using System.Drawing;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace Dratavo.Radium.Mac
{
	[Register("CISplashScreenWindow")]
	public class CISplashScreenWindow : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public CISplashScreenWindow(IntPtr handle) : base(handle)
		{
			Initialize();
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public CISplashScreenWindow(NSCoder coder) : base(coder)
		{
			Initialize();
		}
		
		// Shared initialization code
		void Initialize()
		{
			IsOpaque = false;
			BackgroundColor = NSColor.Clear;
			StyleMask = NSWindowStyle.Borderless;
			HasShadow = false;
			MovableByWindowBackground = true;
			Level = NSWindowLevel.Normal;
		}
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			SetToFirstScreen();
		}

		/// <summary>
		/// Centers this window on the screen with the lowest screen number
		/// </summary>
		private void SetToFirstScreen()
		{
			try
			{
				NSScreen firstScreen = NSScreen.MainScreen;
				long firstScreenNumber = ((NSNumber)firstScreen.DeviceDescription.ObjectForKey(new NSString("NSScreenNumber"))).LongValue;

				// Starts from the main screen's NSScreenNumber. Any other screen with a smaller
				// nonzero number replaces it.
				foreach (NSScreen screen in NSScreen.Screens)
				{
					long screenNumber = ((NSNumber)screen.DeviceDescription.ObjectForKey(new NSString("NSScreenNumber"))).LongValue;
					if (screenNumber < firstScreenNumber && screenNumber != 0)
					{
						firstScreenNumber = screenNumber;
						firstScreen = screen;
					}
				}

				RectangleF newFrame = this.Frame;
				// Centers within the visible frame, which leaves out the menu bar and Dock. For
				// example, a 1440-point-wide visible frame at X 0 and a 400-point window give X =
				// 0 + 720 - 200 = 520.
				newFrame.X = firstScreen.VisibleFrame.X + (firstScreen.VisibleFrame.Width / 2) - (newFrame.Width / 2);
				newFrame.Y = firstScreen.VisibleFrame.Y + (firstScreen.VisibleFrame.Height / 2) - (newFrame.Height / 2);

				SetFrameOrigin(newFrame.Location);
			}
			catch (Exception error)
			{
				// Any exception is only printed to the console, and the window keeps the position
				// it already had.
				System.Console.WriteLine("ScreenFail!!!!");
				System.Console.WriteLine(error.Message);
			}
		}

		void ReleaseDesignerOutlets()
		{
		}
		#endregion
	}
}
