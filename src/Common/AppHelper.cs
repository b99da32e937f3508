using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using Dratavo.Logging;

namespace Dratavo.Common
{
	/// <summary>
	/// Runs work on the UI context: Invoke waits for it, BeginInvoke does not.
	/// </summary>
	public static class AppHelper
	{
		#region Public Static Properties
		public static SynchronizationContext UIContext { get; set; }

		private static bool IsOnUIContext
		{
			get { return UIContext == null || SynchronizationContext.Current == UIContext; }
		}
		#endregion

		#region Public Static Methods
		public static void Invoke(Action action, string description)
		{
			Invoke<object>(() => { action(); return null; }, description);
		}

		/// <summary>
		/// Runs inline when already on the UI context (or when there is none), else waits for it there.
		/// An exception is logged with the description and rethrown to the caller.
		/// </summary>
		public static T Invoke<T>(Func<T> action, string description)
		{
			T result = default(T);
			Exception error = null;
			SendOrPostCallback work = state =>
			{
				try
				{
					result = action();
				}
				catch (Exception ex)
				{
					error = ex;
				}
			};

			if (IsOnUIContext)
			{
				work(null);
			}
			else
			{
				UIContext.Send(work, null);
			}

			if (error != null)
			{
				Logger.Error(error, description);
				ExceptionDispatchInfo.Capture(error).Throw();
			}
			return result;
		}

		public static void BeginInvoke(Action action)
		{
			if (UIContext == null)
			{
				ThreadPool.QueueUserWorkItem(state => action());
			}
			else
			{
				UIContext.Post(state => action(), null);
			}
		}

		/// <summary>
		/// Runs inline on the UI thread, else posts to it.
		/// </summary>
		public static void MaybeBeginInvoke(Action action, string description)
		{
			if (IsOnUIContext)
			{
				Invoke(action, description);
			}
			else
			{
				BeginInvoke(action);
			}
		}
		#endregion
	}
}
