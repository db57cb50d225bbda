// Stand-in for the framework's host: forwards HTTP requests into the ASP.NET runtime (System.Web hosting API).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Microsoft.Win32.SafeHandles;

namespace Welririx.Hosting
{
	/// <summary>
	/// The answer to one forwarded request: status line, headers (a name may repeat, e.g. Set-Cookie) and body.
	/// </summary>
	[Serializable]
	public class WebResponseData
	{
		/// <summary>HTTP status code, e.g. 200 or 302.</summary>
		public int Status;
		/// <summary>HTTP status text, e.g. "OK".</summary>
		public string StatusText;
		/// <summary>Response header names, parallel to HeaderValues.</summary>
		public string[] HeaderNames;
		/// <summary>Response header values, parallel to HeaderNames.</summary>
		public string[] HeaderValues;
		/// <summary>Response body bytes.</summary>
		public byte[] Body;
	}

	/// <summary>
	/// Lives in the ASP.NET application domain of a web root and runs requests through HttpRuntime.
	/// </summary>
	public class WebRequestForwarder : MarshalByRefObject
	{
		/// <summary>
		/// Creates the ASP.NET application domain for webRoot (virtual path "/"); Welririx.dll must lie in webRoot/bin.
		/// </summary>
		public static WebRequestForwarder Create(string webRoot)
		{
			return (WebRequestForwarder)ApplicationHost.CreateApplicationHost(typeof(WebRequestForwarder), "/", Path.GetFullPath(webRoot));
		}

		/// <summary>
		/// Keeps the remoting proxy alive for the life of the application domain.
		/// </summary>
		public override object InitializeLifetimeService() { return null; }

		/// <summary>
		/// Runs one request (pathAndQuery like "/Default.aspx?x=1") and returns once ASP.NET has ended it.
		/// </summary>
		public WebResponseData Process(string verb, string pathAndQuery, string[] headerNames, string[] headerValues, byte[] body)
		{
			Worker worker = new Worker(verb, pathAndQuery, headerNames ?? new string[0], headerValues ?? new string[0], body ?? new byte[0]);
			HttpRuntime.ProcessRequest(worker);
			worker.Done.WaitOne();
			return new WebResponseData { Status = worker.Status, StatusText = worker.StatusText, HeaderNames = worker.OutNames.ToArray(), HeaderValues = worker.OutValues.ToArray(), Body = worker.Output.ToArray() };
		}

		/// <summary>
		/// The rows of a table of the host's data store that meet a DataTable filter, each as "Column=value;...".
		/// </summary>
		public string[] Select(string table, string filter)
		{
			lock (Welririx.Core.Data.DataStore.Lock)
			{
				System.Data.DataTable data = Welririx.Core.Data.DataStore.Table(table);
				List<string> rows = new List<string>();
				foreach (System.Data.DataRow row in data.Select(filter))
				{
					List<string> cells = new List<string>();
					foreach (System.Data.DataColumn column in data.Columns)
					{
						cells.Add(column.ColumnName + "=" + Convert.ToString(row[column], System.Globalization.CultureInfo.InvariantCulture));
					}
					rows.Add(string.Join(";", cells.ToArray()));
				}
				return rows.ToArray();
			}
		}

		private sealed class Worker : SimpleWorkerRequest
		{
			private readonly string verb, rawUrl, path;
			private readonly byte[] body;
			private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			public readonly ManualResetEvent Done = new ManualResetEvent(false);
			public readonly MemoryStream Output = new MemoryStream();
			public readonly List<string> OutNames = new List<string>(), OutValues = new List<string>();
			public int Status = 200;
			public string StatusText = "OK";

			public Worker(string verb, string pathAndQuery, string[] names, string[] values, byte[] body)
				: base(Split(pathAndQuery, 0).TrimStart('/'), Split(pathAndQuery, 1), TextWriter.Null)
			{
				this.verb = verb;
				this.rawUrl = pathAndQuery;
				this.path = "/" + Split(pathAndQuery, 0).TrimStart('/');
				this.body = body;
				for (int i = 0; i < names.Length; i++)
				{
					string old;
					headers[names[i]] = headers.TryGetValue(names[i], out old) ? old + (names[i].Equals("Cookie", StringComparison.OrdinalIgnoreCase) ? "; " : ", ") + values[i] : values[i];
				}
				if (body.Length > 0 && !headers.ContainsKey("Content-Length"))
					headers["Content-Length"] = body.Length.ToString();
			}

			private static string Split(string pathAndQuery, int part)
			{
				int q = pathAndQuery.IndexOf('?');
				if (part == 0) return q < 0 ? pathAndQuery : pathAndQuery.Substring(0, q);
				return q < 0 ? "" : pathAndQuery.Substring(q + 1);
			}

			#region Request
			/// <summary>
			/// Unlike SimpleWorkerRequest, which always reports GET, this stub reports the verb it
			/// was given, so a POST reaches ASP.NET with its preloaded body.
			/// </summary>
			public override string GetHttpVerbName() { return verb; }
			public override string GetRawUrl() { return rawUrl; }
			public override string GetUriPath() { return path; }
			public override string GetFilePath() { return path; }
			public override string GetPathInfo() { return ""; }
			public override string GetFilePathTranslated() { return MapPath(path); }
			public override string GetRemoteAddress() { return "127.0.0.1"; }
			public override string GetLocalAddress() { return "127.0.0.1"; }
			public override string GetServerName() { return Host(0) ?? "127.0.0.1"; }
			public override int GetLocalPort() { int port; return int.TryParse(Host(1), out port) ? port : 80; }

			private string Host(int part)
			{
				string host;
				if (!headers.TryGetValue("Host", out host)) return null;
				string[] parts = host.Split(':');
				return part < parts.Length ? parts[part] : null;
			}

			public override string GetKnownRequestHeader(int index) { return GetUnknownRequestHeader(GetKnownRequestHeaderName(index)); }
			public override string GetUnknownRequestHeader(string name) { string value; return headers.TryGetValue(name, out value) ? value : null; }

			public override string[][] GetUnknownRequestHeaders()
			{
				List<string[]> unknown = new List<string[]>();
				foreach (KeyValuePair<string, string> header in headers)
					if (GetKnownRequestHeaderIndex(header.Key) < 0)
						unknown.Add(new string[] { header.Key, header.Value });
				return unknown.ToArray();
			}

			public override byte[] GetPreloadedEntityBody() { return body; }
			public override int GetPreloadedEntityBodyLength() { return body.Length; }
			public override int GetTotalEntityBodyLength() { return body.Length; }
			public override bool IsEntireEntityBodyIsPreloaded() { return true; }
			public override int ReadEntityBody(byte[] buffer, int size) { return 0; }
			#endregion

			#region Response
			/// <summary>
			/// SimpleWorkerRequest ignores the status and headers and writes the body to its
			/// TextWriter; this stub records the status, every header in order (repeated names
			/// kept) and the body bytes, so Process can return them in WebResponseData.
			/// </summary>
			public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; StatusText = statusDescription; }
			public override void SendKnownResponseHeader(int index, string value) { SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value); }
			public override void SendUnknownResponseHeader(string name, string value) { OutNames.Add(name); OutValues.Add(value); }
			public override void SendResponseFromMemory(byte[] data, int length) { Output.Write(data, 0, length); }

			public override void SendResponseFromMemory(IntPtr data, int length)
			{
				byte[] copy = new byte[length];
				Marshal.Copy(data, copy, 0, length);
				Output.Write(copy, 0, length);
			}

			public override void SendResponseFromFile(string filename, long offset, long length)
			{
				using (FileStream file = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					Copy(file, offset, length);
			}

			public override void SendResponseFromFile(IntPtr handle, long offset, long length)
			{
				using (FileStream file = new FileStream(new SafeFileHandle(handle, false), FileAccess.Read))
					Copy(file, offset, length);
			}

			private void Copy(FileStream file, long offset, long length)
			{
				if (length < 0) length = file.Length - offset;
				file.Seek(offset, SeekOrigin.Begin);
				byte[] buffer = new byte[(int)length];
				int read, total = 0;
				while (total < buffer.Length && (read = file.Read(buffer, total, buffer.Length - total)) > 0) total += read;
				Output.Write(buffer, 0, total);
			}

			public override void FlushResponse(bool finalFlush) { }
			public override void EndOfRequest() { Done.Set(); }
			#endregion
		}
	}
}
