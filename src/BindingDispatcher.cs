/*
 * Routes binding value updates through AppHelper: Invoke returns the function's result, and
 * BeginInvoke hands the action to MaybeBeginInvoke, with both passing the same description text.
 */
using System;
using Dratavo.Bindings;
using Dratavo.Common;


namespace Dratavo.Radium.Mac
{
	public class BindingDispatcher : IBindingDispatcher
	{
		public T Invoke<T>( Func<T> actionToDispatch )
		{
			return AppHelper.Invoke<T>( actionToDispatch, "Dispatching a binding value update." );
		}


        public void BeginInvoke( Action actionToDispatch )
        {
            AppHelper.MaybeBeginInvoke( actionToDispatch, "Dispatching a binding value update." );
        }
    }
}
