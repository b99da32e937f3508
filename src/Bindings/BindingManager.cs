using System;
using Dratavo.Common.Base;

namespace Dratavo.Bindings
{
	/// <summary>
	/// Runs binding value updates where the UI wants them.
	/// </summary>
	public interface IBindingDispatcher
	{
		T Invoke<T>(Func<T> actionToDispatch);
		void BeginInvoke(Action actionToDispatch);
	}

	public class BindingManager : BaseSingleton<BindingManager>
	{
		public IBindingDispatcher DefaultBindingDispatcher { get; set; }
	}
}
