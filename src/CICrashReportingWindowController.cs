/*
 * Presents a crash-report window and collects a description, an email address and a restart choice
 * from the user. RunCrashWindowModal shows the window and blocks in a modal session until the Send
 * action closes the window and stops the modal loop. The caller then reads the three getters,
 * which take their values straight from the nib outlets. A nested text-field delegate lets the
 * description field accept line breaks.
 */
using System;
using System.Linq;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace Dratavo.Radium.Mac
{
	[Register("CICrashReportingWindowController")]
	public class CICrashReportingWindowController : NSWindowController
	{
		#region IBOutlets
		[Outlet]
    NSTextField itsDescriptionField { get; set; }

    [Outlet]
    NSTextField itsEmailAddressField { get; set; }

    [Outlet]
    NSButton itsRestartCheckBox { get; set; }
		#endregion

		void ReleaseDesignerOutlets()
		{
			if (itsDescriptionField != null)
			{
				itsDescriptionField.Dispose();
				itsDescriptionField = null;
			}

		  if (itsEmailAddressField != null)
		  {
		    itsEmailAddressField.Dispose();
		    itsEmailAddressField = null;
		  }

			if (itsRestartCheckBox != null)
			{
				itsRestartCheckBox.Dispose();
				itsRestartCheckBox = null;
			}
		}

		void Initialize()
		{
		}

		#region Constructors

		// Called when created from unmanaged code
		public CICrashReportingWindowController(IntPtr handle) : base(handle)
		{
			Initialize();
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public CICrashReportingWindowController(NSCoder coder) : base(coder)
		{
			Initialize();
		}
		
		// Call to load from the XIB/NIB file
		public CICrashReportingWindowController() : base("CICrashReportingWindow")
		{
			Initialize();
		}
    #endregion

    public override void AwakeFromNib()
    {
      base.AwakeFromNib();

      // let the description field accept new line characters
      // instead of ending editing.

      itsDescriptionField.Delegate = new DescriptionFieldDelegate();
    }

    //strongly typed window accessor
    public new CICrashReportingWindow Window
    {
      get
      {
        return (CICrashReportingWindow)base.Window;
      }
    }

    public int RunCrashWindowModal()
    {
      Window.MakeKeyAndOrderFront(this);

      IntPtr session = NSApplication.SharedApplication.BeginModalSession(Window);
      // Polls the session every 10 ms. The loop ends once RunModalSession reports anything other
      // than Continues, which happens after ClickedSend calls StopModal.
      while ((int)NSRunResponse.Continues == NSApplication.SharedApplication.RunModalSession(session))
      {
        NSThread.SleepFor(0.01);
      }
      NSApplication.SharedApplication.EndModalSession(session);
      // The result is the constant 1 whatever the user did, so callers must use the getters to
      // learn the outcome.
      return 1;
    }

    [Action("ClickedSend:")]
    void ClickedSend(NSObject sender)
    {
      Close();
      // Closing and then stopping the modal loop lets the polling loop in RunCrashWindowModal exit
      // and end its session.
      NSApplication.SharedApplication.StopModal();
    }

    public string GetDescription()
    {
      return itsDescriptionField.StringValue;
    }

    public string GetEmailAddress()
    {
      return itsEmailAddressField.StringValue;
    }

    public bool ShouldRestartApp()
    {
      // Only the On state counts; Off and Mixed both yield false.
      return (itsRestartCheckBox.State == NSCellStateValue.On);
    }

    class DescriptionFieldDelegate : NSTextFieldDelegate
    {
      public DescriptionFieldDelegate()
      { }

      public override bool DoCommandBySelector(NSControl control, NSTextView textView, Selector commandSelector)
      {
        bool handled = false;

        // Return sends insertNewline:, which normally ends editing in a text field. Inserting a
        // literal newline and reporting the command as handled keeps the cursor in the field.
        // Every other command returns false, so AppKit applies its default behaviour.
        if (commandSelector.Name == "insertNewline:")
        {
          textView.InsertText(new NSString("\n"));
          handled = true;
        }

        return handled;
      }
    }
	}
}
