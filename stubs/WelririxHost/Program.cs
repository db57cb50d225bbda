// Start program: serves the web root src/ on 127.0.0.1 (a stand-in for the host's web server).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Welririx.Hosting;

namespace Welririx.Host
{
	/// <summary>
	/// mono src/bin/WelririxHost.exe [port]: serves the folder above the exe's folder on http://127.0.0.1:port/ (default 8080).
	/// </summary>
	public static class Program
	{
		private static readonly HashSet<string> SkippedHeaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"Content-Length", "Transfer-Encoding", "Connection", "Server", "Date", "Keep-Alive"
		};

		private static WebRequestForwarder forwarder;

		/// <summary>
		/// Starts the listener and serves requests until the process is killed.
		/// </summary>
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
			string exeDir = Path.GetDirectoryName(typeof(Program).Assembly.Location);
			string webRoot = Path.GetFullPath(Path.Combine(exeDir, ".."));
			forwarder = WebRequestForwarder.Create(webRoot);

			HttpListener listener = new HttpListener();
			string prefix = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(prefix);
			listener.Start();
			Console.WriteLine("Serving " + webRoot + " at " + prefix);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				ThreadPool.QueueUserWorkItem(Serve, context);
			}
		}

		#region Forwarding
		private static void Serve(object state)
		{
			HttpListenerContext context = (HttpListenerContext)state;
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			try
			{
				List<string> names = new List<string>(), values = new List<string>();
				foreach (string name in request.Headers.AllKeys)
				{
					names.Add(name);
					values.Add(request.Headers[name]);
				}
				MemoryStream body = new MemoryStream();
				if (request.HasEntityBody)
					request.InputStream.CopyTo(body);

				WebResponseData answer = forwarder.Process(request.HttpMethod, request.RawUrl, names.ToArray(), values.ToArray(), body.ToArray());

				response.StatusCode = answer.Status;
				if (!string.IsNullOrEmpty(answer.StatusText))
					response.StatusDescription = answer.StatusText;
				for (int i = 0; i < answer.HeaderNames.Length; i++)
				{
					string name = answer.HeaderNames[i];
					if (SkippedHeaders.Contains(name))
						continue;
					if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
						response.ContentType = answer.HeaderValues[i];
					else
						response.Headers.Add(name, answer.HeaderValues[i]);
				}
				response.ContentLength64 = answer.Body.Length;
				response.OutputStream.Write(answer.Body, 0, answer.Body.Length);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(request.HttpMethod + " " + request.RawUrl + ": " + e);
				try { response.StatusCode = 500; } catch (InvalidOperationException) { }
			}
			finally
			{
				try { response.Close(); } catch (Exception) { }
			}
		}
		#endregion
	}
}
