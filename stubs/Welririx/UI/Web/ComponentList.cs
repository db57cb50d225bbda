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
	#region ComponentList
	/// <summary>
	/// The components of an applet, by id; views bind to them ("Id.Property.Path").
	/// </summary>
	public class ComponentList
	{
		private readonly Dictionary<string, IComponent> m_Components = new Dictionary<string, IComponent>();
		private readonly UserContext m_User;

		public ComponentList(UserContext user)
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
			return Add(ServerApplication.NewComponent(moniker, null, m_User), id);
		}

		/// <summary>The component with the id; null if there is none.</summary>
		public IComponent GetByID(string id)
		{
			IComponent component;
			return id != null && m_Components.TryGetValue(id, out component) ? component : null;
		}

		public Result RemoveByID(string id)
		{
			m_Components.Remove(id);
			return Result.Success;
		}

		public Result Remove(IComponent component, string id)
		{
			return RemoveByID(id);
		}

		public Result Clear()
		{
			m_Components.Clear();
			return Result.Success;
		}
	}
	#endregion
}

namespace Welririx.UI.Web.Events
{
	/// <summary>
	/// The method a child applet or a message box answers to.
	/// </summary>
	public delegate Welririx.Core.Result EventDelegate(params object[] values);
}

namespace Welririx.UI.Web
{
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

		/// <summary>Data the host hands along with an event.</summary>
		public object Data { get; set; }
	}

	/// <summary>
	/// The context an event procedure of another applet runs in.
	/// </summary>
	public class VisualContext
	{
		public VisualContext(string sourceId, Welririx.UI.Web.Controls.Page page, Hashtable eventArgs, object control, string appletMoniker, object data, object options)
		{
			SourceID = sourceId;
			Page = page;
			AppletMoniker = appletMoniker;
			Data = data;
		}

		public string SourceID { get; private set; }
		public Welririx.UI.Web.Controls.Page Page { get; private set; }
		public string AppletMoniker { get; private set; }
		public object Data { get; private set; }
	}

	/// <summary>How a page validates its controls.</summary>
	public enum PageValidationMode
	{
		Page,
		Detail
	}
	#endregion
}
