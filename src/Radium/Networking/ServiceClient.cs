using System;
using System.IO;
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
				using (var response = _client.Send(new HttpRequestMessage(HttpMethod.Get, ServiceConstants.ServiceHost + path), token))
				using (var reader = new StreamReader(response.Content.ReadAsStream()))
				{
					return response.IsSuccessStatusCode ? reader.ReadToEnd() : null;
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
			var request = new HttpRequestMessage(HttpMethod.Post, ServiceConstants.ServiceHost + path)
			{
				Content = new StringContent(text, Encoding.UTF8, "text/plain")
			};
			using (var response = _client.Send(request))
			{
				response.EnsureSuccessStatusCode();
			}
		}
	}
}
