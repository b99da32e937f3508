using System;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace Dratavo.Radium.Networking
{
	/// <summary>
	/// Plain-text requests to a path of the service host.
	/// </summary>
	public static class ServiceClient
	{
		private static readonly HttpClient _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(5) };

		/// <summary>
		/// The answer's text, or null when there is none.
		/// </summary>
		public static string Get(string path, CancellationToken token = default(CancellationToken))
		{
			try
			{
				using (var response = _client.GetAsync(ServiceConstants.ServiceHost + path, token).Result)
				{
					return response.IsSuccessStatusCode ? response.Content.ReadAsStringAsync().Result : null;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Throws when the service does not take the text.
		/// </summary>
		public static void Post(string path, string text)
		{
			using (var content = new StringContent(text, Encoding.UTF8, "text/plain"))
			using (var response = _client.PostAsync(ServiceConstants.ServiceHost + path, content).Result)
			{
				response.EnsureSuccessStatusCode();
			}
		}
	}
}
