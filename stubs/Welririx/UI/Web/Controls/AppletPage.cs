// Stand-in for the framework: the host's applet opener (Applet.aspx). ?open=<type>&args=a,b opens
// an applet; ?inst=<id> shows an applet view that is a user control; ?returned=1 shows what a
// popup opened without a parent returned. A view that no file in the web root holds is a control
// class of the host (its full name + .ascx).
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// The page behind Applet.aspx.
	/// </summary>
	public class AppletPage : Page
	{
		protected PlaceHolder phView;

		protected override void OnInit(EventArgs e)
		{
			string open = Request.QueryString["open"];
			if (!string.IsNullOrEmpty(open))
			{
				string args = Request.QueryString["args"];
				Result result = AppletHost.Open(open, string.IsNullOrEmpty(args) ? new object[0] : args.Split(','), true, null, null);
				if (AppletHost.RedirectUrl != null)
				{
					Response.Redirect(AppletHost.RedirectUrl, true);
				}
				string html = "<div class=\"message\">" + HttpUtility.HtmlEncode(result.Description) + "</div>";
				VisualApplet opened = (VisualApplet)Context.Items[AppletHost.OpenedKey];
				foreach (Command command in opened == null ? new System.Collections.Generic.List<Command>() : opened.PendingCommands)
				{
					html += command.Apply(this, opened);
				}
				phView.Controls.Add(new LiteralControl(html));
			}
			if (Request.QueryString["returned"] != null)
			{
				phView.Controls.Add(new LiteralControl("<div id=\"returned\">Returned: " + HttpUtility.HtmlEncode(Describe(Session[AppletHost.ReturnedKey])) + "</div>"));
			}
			base.OnInit(e);
		}

		protected override void LoadAppletView()
		{
			string url = Owner.Views.Count > 0 ? Owner.Views[Owner.Views.Count - 1] : null;
			if (url != null && url.EndsWith(".ascx"))
			{
				// A view that no file holds is the host's own: the control class the file name names.
				Type type = System.IO.File.Exists(MapPath("~" + url)) ? null : ServerApplication.FindType(System.IO.Path.GetFileNameWithoutExtension(url));
				Control view = type != null ? LoadControl(type, null) : LoadControl("~" + url);
				view.ID = "view";
				phView.Controls.Add(view);
			}
		}

		/// <summary>Text for returned values: a grid's state shows its selected key and the selected rows' cells.</summary>
		private static string Describe(object value)
		{
			GridState grid = value as GridState;
			if (grid != null)
			{
				string text = "SelectedKey=" + Converter.CastToString(grid.SelectedKey);
				foreach (GridState.GridRow row in grid.SelectedRows)
				{
					foreach (GridState.GridCell cell in row.Cells)
					{
						text += "; " + cell.Column.ID + "=" + Grid.FormatCell(cell.Value);
					}
				}
				return text;
			}
			if (value is IEnumerable && !(value is string))
			{
				string text = "";
				foreach (object item in (IEnumerable)value)
				{
					text += (text.Length > 0 ? " | " : "") + Describe(item);
				}
				return text;
			}
			return Converter.CastToString(value);
		}
	}
}
