// Stand-in for the Dratavo web service: serves the files of a data folder over HTTP and keeps what is posted.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Dratavo.Service
{
	public static class Program
	{
		/// <summary>
		/// Arguments: the prefix (default http://127.0.0.1:18080/) and the data folder (default data/ beside the project).
		/// </summary>
		public static void Main(string[] args)
		{
			string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:18080/";
			string data = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "../../../data");
			Start(prefix, data);
			Console.WriteLine("Dratavo service stand-in on " + prefix + " over " + Path.GetFullPath(data));
			System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
		}

		/// <summary>
		/// GET path: that file's text, 404 when there is none; POST path: the body saved as a new
		/// numbered file in the folder path.
		/// </summary>
		public static HttpListener Start(string prefix, string data)
		{
			string root = new Uri(prefix).AbsolutePath;
			var listener = new HttpListener();
			listener.Prefixes.Add(prefix);
			listener.Start();
			new System.Threading.Thread(() =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext context;
					try
					{
						context = listener.GetContext();
					}
					catch (HttpListenerException)
					{
						return;
					}
					Answer(context, Path.Combine(data, context.Request.Url.AbsolutePath.Substring(root.Length)));
				}
			}) { IsBackground = true }.Start();
			return listener;
		}

		private static void Answer(HttpListenerContext context, string path)
		{
			string text = "";
			context.Response.StatusCode = 200;
			lock (typeof(Program))
			{
				if (context.Request.HttpMethod == "POST")
				{
					Directory.CreateDirectory(path);
					int number = Directory.GetFiles(path).Length + 1;
					using (var reader = new StreamReader(context.Request.InputStream))
					{
						File.WriteAllText(Path.Combine(path, number.ToString()), reader.ReadToEnd());
					}
					text = number.ToString();
				}
				else if (File.Exists(path))
				{
					text = File.ReadAllText(path);
				}
				else
				{
					context.Response.StatusCode = 404;
				}
			}
			Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + context.Response.StatusCode);
			byte[] body = Encoding.UTF8.GetBytes(text);
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}
}
