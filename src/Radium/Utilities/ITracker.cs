using System;

namespace Dratavo.Radium.Utilities
{
	/// <summary>
	/// A page that is loaded to count the client's use.
	/// </summary>
	public interface ITracker : IDisposable
	{
		void Navigate();
		Uri Url { get; }
	}
}
