/*
 * Models one startup step: its EStartupTask kind, the Func<bool> that does the work, and a Status
 * that starts at None and raises PropertyChanged for "Status" on every set, even when the value is
 * unchanged.
 */
using System;
using System.ComponentModel;
using Dratavo.Radium.Enumerations;

namespace Dratavo.Radium.Core
{
	/// <summary>
	/// One startup step; its status changes raise PropertyChanged.
	/// </summary>
	public class StartupTask : INotifyPropertyChanged
	{
		private EStartupTaskStatus _status = EStartupTaskStatus.None;

		public StartupTask(EStartupTask type, Func<bool> work)
		{
			Type = type;
			Work = work;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public EStartupTask Type { get; private set; }
		public Func<bool> Work { get; private set; }

		public EStartupTaskStatus Status
		{
			get { return _status; }
			set
			{
				_status = value;
				// The handler is copied to a local first, so an unsubscribe between the null check
				// and the call cannot cause a null call.
				PropertyChangedEventHandler handler = PropertyChanged;
				if (handler != null)
				{
					handler(this, new PropertyChangedEventArgs("Status"));
				}
			}
		}
	}
}
