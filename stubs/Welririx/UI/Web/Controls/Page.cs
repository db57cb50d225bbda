// Stand-in for the framework: the base of the module's views. It shows HeaderTitle as the page's
// title and, when the request names an applet instance (?inst=), runs that applet's request cycle.
using System;
using System.Collections.Generic;
using System.Web.UI;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	#region ScriptManager
	/// <summary>
	/// The script files a page includes.
	/// </summary>
	public class ScriptManager
	{
		private readonly List<string> m_Includes = new List<string>();

		public List<string> Includes
		{
			get { return m_Includes; }
		}
	}
	#endregion

	#region Page
	/// <summary>
	/// A view of an applet.
	/// </summary>
	public class Page : System.Web.UI.Page
	{
		#region Fields
		private readonly ScriptManager m_ScriptMgr = new ScriptManager();
		#endregion

		public Page()
		{
			EnableViewState = false;
		}

		#region Properties
		/// <summary>The title shown in the page's header.</summary>
		public string HeaderTitle { get; set; }

		public ScriptManager ScriptMgr
		{
			get { return m_ScriptMgr; }
		}

		/// <summary>The applet whose view this is; null for a page shown on its own.</summary>
		public VisualApplet Owner { get; set; }
		#endregion

		#region Methods
		/// <summary>Queues a command; the page applies it when it renders.</summary>
		public Result AddCommand(Command command)
		{
			if (Owner != null)
			{
				Owner.PendingCommands.Add(command);
			}
			return Result.Success;
		}

		/// <summary>Finds the applet the request names and loads the views its containers show.</summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			Owner = AppletHost.Find(Context);
			if (Owner != null)
			{
				Owner.VContext.Page = this;
				LoadAppletView();
				foreach (string container in new List<string>(Owner.Swaps.Keys))
				{
					AppletHost.ApplySwap(Owner, container);
				}
			}
		}

		/// <summary>Loads the applet's current view where it is a user control.</summary>
		protected virtual void LoadAppletView()
		{
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (Owner != null)
			{
				AppletHost.Run(this, Owner);
				if (AppletHost.RedirectUrl != null)
				{
					Response.Redirect(AppletHost.RedirectUrl, true);
				}
			}
		}

		/// <summary>Renders the view and notes what it lets the browser post.</summary>
		protected override void Render(HtmlTextWriter writer)
		{
			if (Owner == null)
			{
				base.Render(writer);
				return;
			}
			System.IO.StringWriter html = new System.IO.StringWriter();
			base.Render(new HtmlTextWriter(html));
			AppletHost.Offer(Owner, html.ToString());
			writer.Write(html.ToString());
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (Owner != null)
			{
				AppletHost.Render(this, Owner);
			}
			if (Header != null && !string.IsNullOrEmpty(HeaderTitle))
			{
				Title = HeaderTitle;
			}
		}
		#endregion
	}

	/// <summary>
	/// A view that shows and edits the details of one component.
	/// </summary>
	public class InfoViewerPage : Page
	{
	}
	#endregion
}
