using System;

namespace Dratavo.Common.Base
{
	/// <summary>
	/// One lazily created instance of T.
	/// </summary>
	public abstract class BaseSingleton<T> where T : class, new()
	{
		private static readonly Lazy<T> _instance = new Lazy<T>(() => new T());

		public static T Instance
		{
			get { return _instance.Value; }
		}
	}
}
