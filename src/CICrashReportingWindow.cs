using System;
using System.Linq;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
namespace Dratavo.Radium.Mac
{
	/// <summary>
	/// Window class registered for the crash-report nib; holds no logic of its own.
	/// </summary>
	[Register("CICrashReportingWindow")]
	public class CICrashReportingWindow : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public CICrashReportingWindow(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public CICrashReportingWindow(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		// Shared initialization code
		void Initialize()
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
		#endregion
	}
}
