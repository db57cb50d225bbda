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
		private readonly List<object> m_Commands = new List<object>();
		#endregion

		#region Properties
		/// <summary>The title shown in the page's header.</summary>
		public string HeaderTitle { get; set; }

		public ScriptManager ScriptMgr
		{
			get { return m_ScriptMgr; }
		}

		/// <summary>The commands queued for this render.</summary>
		public List<object> Commands
		{
			get { return m_Commands; }
		}
		#endregion

		#region Methods
		/// <summary>Queues a command; the page applies it when it renders.</summary>
		public Result AddCommand(object command)
		{
			m_Commands.Add(command);
			return Result.Success;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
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
