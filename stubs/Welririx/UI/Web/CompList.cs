// Stand-in for the framework: the components an applet holds by id, and the applet's visual
// context (instance id, posted control values, session, the page being served).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.UI.Web
{
	/// <summary>
	/// The method a child applet or a message box answers to.
	/// </summary>
	public delegate Result EventDelegate(params object[] values);

	#region CompList
	/// <summary>
	/// The components of an applet, by id; views bind to them ("Id.Property.Path").
	/// </summary>
	public class CompList
	{
		private readonly Dictionary<string, IComponent> m_Components = new Dictionary<string, IComponent>();
		private readonly UserContext m_User;

		public CompList(UserContext user)
		{
			m_User = user;
		}

		public Result Add(IComponent component, string id)
		{
			m_Components[id] = component;
			return Result.Success;
		}

		/// <summary>Creates the component a moniker names and adds it.</summary>
		public Result Add(string moniker, string id)
		{
			return Add((IComponent)ServerApplication.NewComponent(moniker, null, m_User), id);
		}

		/// <summary>The component with the id; null if there is none.</summary>
		public IComponent GetByID(string id)
		{
			IComponent component;
			return id != null && m_Components.TryGetValue(id, out component) ? component : null;
		}

		public Result Clear()
		{
			m_Components.Clear();
			return Result.Success;
		}
	}
	#endregion

	#region VContext
	/// <summary>
	/// The visual context of an applet.
	/// </summary>
	public class VContext
	{
		private readonly Hashtable m_ControlValues = new Hashtable();

		public string InstanceId { get; set; }

		/// <summary>The posted control values by decorated name (the control's ClientID).</summary>
		public IDictionary ControlValues
		{
			get { return m_ControlValues; }
		}

		public HttpSessionState Session
		{
			get { return HttpContext.Current == null ? null : HttpContext.Current.Session; }
		}

		/// <summary>The id of the control that raised the posted event (the form field __source).</summary>
		public string SourceID { get; set; }

		/// <summary>The view being served.</summary>
		public Welririx.UI.Web.Controls.Page Page { get; set; }
	}
	#endregion
}
