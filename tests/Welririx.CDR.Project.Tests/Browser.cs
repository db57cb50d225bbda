using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Welririx.Hosting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.CDR.Project.Tests
{
	/// <summary>
	/// Test helper: a browser against the module served in-process (one host for the test run),
	/// keeping cookies, following redirects and posting back the page's form.
	/// </summary>
	public class Browser
	{
		private static WebRequestForwarder s_Host;
		private readonly Dictionary<string, string> m_Cookies = new Dictionary<string, string>();

		public static WebRequestForwarder Host
		{
			get
			{
				if (s_Host == null)
				{
					string dir = AppDomain.CurrentDomain.BaseDirectory;
					while (!File.Exists(Path.Combine(dir, "src", "Web.config")))
					{
						dir = Path.GetDirectoryName(dir);
					}
					s_Host = WebRequestForwarder.Create(Path.Combine(dir, "src"));
				}
				return s_Host;
			}
		}

		public int Status { get; private set; }
		public string Url { get; private set; }
		public string Html { get; private set; }

		/// <summary>Requests a page and follows redirects.</summary>
		public Browser Get(string url)
		{
			return Send("GET", url, null);
		}

		/// <summary>Posts the current page's form: its enabled inputs as rendered, changed by the given fields. A field that
		/// presses something (__call, __answer, __close, a tree's or grid's NAME$act) must be what a button the page renders
		/// posts, with the __source its click adds, or the call a row's double click or a box's change posts; it fails otherwise.</summary>
		public Browser Post(params string[] fields)
		{
			List<string> pressed = new List<string>(fields);
			for (int i = 0; i + 1 < fields.Length; i += 2)
			{
				Assert.True(fields[i] != "__source", "A test does not post __source by hand.");
				if (fields[i] == "__call" || fields[i] == "__answer" || fields[i] == "__close" || fields[i].EndsWith("$act"))
				{
					Match button = Regex.Matches(Html, "<button[^>]*>").Cast<Match>().FirstOrDefault(m => !m.Value.Contains(" disabled=")
						&& (Attr(m.Value, "name") ?? "").EndsWith(fields[i]) && HttpUtility.HtmlDecode(Attr(m.Value, "value") ?? "") == fields[i + 1]);
					Assert.True(button != null || (fields[i] == "__call" && Regex.IsMatch(HttpUtility.HtmlDecode(Html), " on(dblclick|change)=\"[^\"]*h.name='__call';h.value='" + Regex.Escape(fields[i + 1]) + "'")),
						"The page has no button " + fields[i] + " = " + fields[i + 1] + ".");
					Match source = Regex.Match(HttpUtility.HtmlDecode(button == null ? "" : button.Value), "h.name='__source';h.value='([^']*)'");
					pressed.AddRange(source.Success ? new[] { "__source", source.Groups[1].Value } : new string[0]);
				}
			}
			return Submit(pressed.ToArray());
		}

		/// <summary>Posts the current page's form changed by the given fields, as a request made by hand does: nothing
		/// checks that the page offers them.</summary>
		public Browser Submit(params string[] fields)
		{
			Dictionary<string, List<string>> form = new Dictionary<string, List<string>>();
			foreach (Match m in Regex.Matches(Html, "<input[^>]*>"))
			{
				string type = Attr(m.Value, "type") ?? "text";
				string name = Attr(m.Value, "name");
				if (name == null || type == "submit" || m.Value.Contains(" disabled=") || ((type == "radio" || type == "checkbox") && !m.Value.Contains("checked")))
				{
					continue;
				}
				Add(form, name, Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : ""));
			}
			foreach (Match m in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>([^<]*)</textarea>"))
			{
				Add(form, m.Groups[1].Value, Regex.Replace(HttpUtility.HtmlDecode(m.Groups[2].Value), "^\r?\n", ""));
			}
			foreach (Match m in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
			{
				Match option = Regex.Match(m.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
				Add(form, m.Groups[1].Value, option.Success ? HttpUtility.HtmlDecode(option.Groups[1].Value) : "");
			}
			for (int i = 0; i + 1 < fields.Length; i += 2)
			{
				string name = Name(fields[i]);
				if (fields[i + 1] == null)
				{
					form.Remove(name);
				}
				else
				{
					form[name] = new List<string> { fields[i + 1] };
				}
			}
			string body = string.Join("&", form.SelectMany(f => f.Value.Select(v => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(v))));
			string action = HttpUtility.HtmlDecode(Attr(Regex.Match(Html, "<form[^>]*>").Value, "action") ?? Url);
			if (!action.StartsWith("/"))
			{
				action = Url.Substring(0, Url.LastIndexOf('/') + 1) + action.TrimStart('.', '/');
			}
			return Send("POST", action, body);
		}

		/// <summary>The full form name of a control whose name ends with the given id (or the name itself).</summary>
		public string Name(string id)
		{
			Match m = Regex.Match(Html, "name=\"([^\"]*?" + Regex.Escape(id) + ")\"");
			return m.Success ? m.Groups[1].Value : id;
		}

		/// <summary>The texts of the grid cells of a column (by its class, the column id), in order.</summary>
		public List<string> Column(string columnId)
		{
			return Regex.Matches(Html, "<td class=\"" + columnId + "\">(?:<input[^>]*value=\"([^\"]*)\"/>(?:<button[^>]*>...</button>)?|([^<]*))</td>").Cast<Match>()
				.Select(m => HttpUtility.HtmlDecode(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value)).ToList();
		}

		/// <summary>The field name prefix ("grid$rN") of the grid row whose editable cell shows the value.</summary>
		public string RowOf(string columnId, string value)
		{
			return Regex.Match(Html, "name=\"([^\"]*)\\$" + columnId + "\" value=\"" + Regex.Escape(HttpUtility.HtmlAttributeEncode(value)) + "\"").Groups[1].Value;
		}

		/// <summary>The rows of a table of the host's data store that meet a DataTable filter.</summary>
		public static string[] Data(string table, string filter)
		{
			return Host.Select(table, filter);
		}

		/// <summary>The messages the page shows (message area and validation messages).</summary>
		public string Messages
		{
			get { return HttpUtility.HtmlDecode(Regex.Replace(Regex.Match(Html, "<div id=\"__messages\">(.*?)</div><!--/messages-->", RegexOptions.Singleline).Groups[1].Value, "<[^>]*>", " ")); }
		}

		/// <summary>The value rendered for the input whose name ends with the given id.</summary>
		public string Value(string id)
		{
			Match m = Regex.Match(Html, "<input[^>]*name=\"[^\"]*?" + Regex.Escape(id) + "\"[^>]*>");
			return m.Success ? HttpUtility.HtmlDecode(Attr(m.Value, "value") ?? "") : null;
		}

		private Browser Send(string verb, string url, string body)
		{
			for (int hop = 0; hop < 10; hop++)
			{
				List<string> names = new List<string>(), values = new List<string>();
				if (m_Cookies.Count > 0)
				{
					names.Add("Cookie");
					values.Add(string.Join("; ", m_Cookies.Select(c => c.Key + "=" + c.Value)));
				}
				byte[] data = body == null ? null : Encoding.UTF8.GetBytes(body);
				if (data != null)
				{
					names.Add("Content-Type");
					values.Add("application/x-www-form-urlencoded");
				}
				WebResponseData response = Host.Process(verb, url, names.ToArray(), values.ToArray(), data);
				string location = null;
				for (int i = 0; i < response.HeaderNames.Length; i++)
				{
					if (response.HeaderNames[i].Equals("Set-Cookie", StringComparison.OrdinalIgnoreCase))
					{
						string pair = response.HeaderValues[i].Split(';')[0];
						m_Cookies[pair.Substring(0, pair.IndexOf('='))] = pair.Substring(pair.IndexOf('=') + 1);
					}
					if (response.HeaderNames[i].Equals("Location", StringComparison.OrdinalIgnoreCase))
					{
						location = response.HeaderValues[i];
					}
				}
				Status = response.Status;
				Url = url;
				Html = Encoding.UTF8.GetString(response.Body ?? new byte[0]);
				if (location == null || Status < 300 || Status >= 400)
				{
					return this;
				}
				url = location.StartsWith("http") ? new Uri(location).PathAndQuery : location;
				verb = "GET";
				body = null;
			}
			return this;
		}

		private static void Add(Dictionary<string, List<string>> form, string name, string value)
		{
			if (!form.ContainsKey(name))
			{
				form[name] = new List<string>();
			}
			form[name].Add(HttpUtility.HtmlDecode(value));
		}

		private static string Attr(string tag, string name)
		{
			Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
			return m.Success ? m.Groups[1].Value : null;
		}
	}
}
