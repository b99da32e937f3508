/*
 * Wraps one startup task as a row of key-value-observable values (title, loading, success, fail)
 * for binding in a collection view. The task's PropertyChanged events become calls to the exported
 * selectors, each run on the main thread so observers and bound views update there. Each of those
 * methods brackets its change with WillChangeValue and DidChangeValue so bindings refresh.
 */
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using MonoMac.AppKit;
using Dratavo.Radium.Core;

namespace Dratavo.Radium.Mac
{
	public class CILoadingObject : NSObject
	{
		// Data members
		StartupTask _task = null;

		// Constructors
    public CILoadingObject(string title, StartupTask task)
		{
			_task = task;
			_task.PropertyChanged += HandlePropertyChanged;

			// Initial values are assigned without change notifications, since no observer can be
			// bound yet.
			ItsTitle = new NSString(title);
			ItsLoading = false;
			ItsSuccess = false;
			ItsFail = false;
		}

		/// <summary>
		/// Handles changes to the task status and updates displayed information
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Status")
			{
				// Any status other than Processing stops loading. StopLoading is queued with wait
				// set to true, so it finishes before the success or fail selector is queued. A
				// status that is neither Success nor Failed only stops loading.
				if (_task.Status != Radium.Enumerations.EStartupTaskStatus.Processing)
				{
					PerformSelector(new Selector("StopLoading"), NSThread.MainThread, this, true);
					if (_task.Status == Radium.Enumerations.EStartupTaskStatus.Success)
					{
						PerformSelector(new Selector("SetSuccessful"), NSThread.MainThread, this, false);
					}
					else if (_task.Status == Radium.Enumerations.EStartupTaskStatus.Failed)
					{
						PerformSelector(new Selector("SetFail"), NSThread.MainThread, this, false);
					}
				}
				else
				{
					PerformSelector(new Selector("StartLoading"), NSThread.MainThread, this, false);
				}
			}
		}
		#region Exports
		/// <summary>
		/// Called when the task is started
		/// </summary>
		[Export("StartLoading")]
		public void StartLoading()
		{
			WillChangeValue("ItsLoading");
			ItsLoading = true;
			DidChangeValue("ItsLoading");
		}

		/// <summary>
		/// Called when the task is stopped
		/// </summary>
		[Export("StopLoading")]
		public void StopLoading()
		{
			WillChangeValue("ItsLoading");
			ItsLoading = false;
			DidChangeValue("ItsLoading");
		}

		/// <summary>
		/// Called when the task succeeds
		/// </summary>
		[Export("SetSuccessful")]
		public void SetSuccessful()
		{
			// Success and fail are always set as a pair, so a row that earlier failed stops
			// showing the fail flag.
			WillChangeValue("ItsSuccess");
			ItsSuccess = true;
			DidChangeValue("ItsSuccess");
			WillChangeValue("ItsFail");
			ItsFail = false;
			DidChangeValue("ItsFail");
		}

		/// <summary>
		/// Called when it fails
		/// </summary>
		[Export("SetFail")]
		public void SetFail()
		{
			WillChangeValue("ItsFail");
			ItsFail = true;
			DidChangeValue("ItsFail");
			WillChangeValue("ItsSuccess");
			ItsSuccess = false;
			DidChangeValue("ItsSuccess");
		}
		#endregion
		#region IBOutlets
		/// <summary>
		/// These auto-properties raise no KVO notifications themselves; only the exported methods
		/// above notify observers.
		/// </summary>
		[Export("ItsTitle")]
		public NSString ItsTitle { get; set; }

		[Export("ItsLoading")]
		public bool ItsLoading { get; set; }

		[Export("ItsSuccess")]
		public bool ItsSuccess { get; set; }

		[Export("ItsFail")]
		public bool ItsFail { get; set; }
		#endregion
	}
}
