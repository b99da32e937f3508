using System;
using System.Threading.Tasks;
using Dratavo.Logging;

namespace Dratavo.Common.Extensions
{
	/// <summary>
	/// Task.Run that logs an exception instead of faulting the task.
	/// </summary>
	public static class TaskEx
	{
		public static Task TryRun(Action action)
		{
			return TryRun<object>(() => { action(); return null; });
		}

		public static Task<T> TryRun<T>(Func<T> action)
		{
			return Task.Run(() =>
			{
				try
				{
					return action();
				}
				catch (Exception ex)
				{
					Logger.Error(ex, "Task failed.");
					return default(T);
				}
			});
		}
	}
}
