using System;

namespace Dratavo.Radium.Networking
{
	public static class ServiceConstants
	{
		/// <summary>
		/// The Dratavo web service, from DRATAVO_SERVICE_HOST when it is set.
		/// </summary>
		public static string ServiceHost
		{
			get { return Environment.GetEnvironmentVariable("DRATAVO_SERVICE_HOST") ?? "https://services.dratavo.example/"; }
		}
	}
}
