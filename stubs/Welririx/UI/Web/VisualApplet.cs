// Stand-in for the framework: the applet base classes. An applet lives in the ASP.NET session
// under its instance id, with its state values and components; its views are pages requested
// with ?inst=<InstanceId>. AppletHost runs the request cycle around the members below.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Page = Welririx.UI.Web.Controls.Page;

namespace Welririx.UI.Web
{
	#region VisualApplet
	/// <summary>
	/// An applet with views.
	/// </summary>
	public abstract class VisualApplet
	{
		#region Fields
		private readonly Dictionary<string, object> m_State = new Dictionary<string, object>();
		private readonly VContext m_VContext = new VContext();
		private readonly ComponentList m_CompList;
		private readonly Page m_DetachedPage = new Page();
		#endregion

		protected VisualApplet()
		{
			m_CompList = new ComponentList(CurrentUser);
			m_DetachedPage.Owner = this;
			Views = new List<string>();
			Swaps = new Dictionary<string, string>();
			PendingCalls = new List<KeyValuePair<Delegate, object[]>>();
			PendingCommands = new List<Command>();
			ValidationMessages = new List<KeyValuePair<string, string>>();
			DisabledButtons = new Dictionary<string, bool>();
			RemovedItems = new Dictionary<string, List<string>>();
			ControlSets = new Dictionary<string, object>();
			ControlStates = new Dictionary<string, Dictionary<string, object[]>>();
			Offers = new Dictionary<string, Dictionary<string, List<string>>>();
			GridStates = new Dictionary<string, GridState>();
			Trees = new Dictionary<string, List<TreeNodeWeb>>();
		}

		#region Host state
		/// <summary>The applet that called this one as a child, and the delegate its result goes to.</summary>
		public VisualApplet Parent { get; set; }
		public EventDelegate Callback { get; set; }

		/// <summary>The views opened, the current one last.</summary>
		public List<string> Views { get; private set; }

		/// <summary>The user control each container shows (SwapView).</summary>
		public Dictionary<string, string> Swaps { get; private set; }

		/// <summary>True until the current view has run InitialLoad.</summary>
		public bool NeedsInitialLoad { get; set; }

		/// <summary>Calls to make when the applet's view is next served (a closed modal or child).</summary>
		public List<KeyValuePair<Delegate, object[]>> PendingCalls { get; private set; }

		public List<Command> PendingCommands { get; private set; }
		public List<KeyValuePair<string, string>> ValidationMessages { get; private set; }
		public Dictionary<string, bool> DisabledButtons { get; private set; }

		/// <summary>The items taken out of drop-down boxes (texts by control id); they stay out.</summary>
		public Dictionary<string, List<string>> RemovedItems { get; private set; }
		public Dictionary<string, object> ControlSets { get; private set; }

		/// <summary>What the applet made of each view's input controls when it was last served, by view (see AppletHost).</summary>
		public Dictionary<string, Dictionary<string, object[]>> ControlStates { get; private set; }

		/// <summary>What each view let the browser post when it was last rendered, by view (see AppletHost.Offer).</summary>
		public Dictionary<string, Dictionary<string, List<string>>> Offers { get; private set; }

		/// <summary>True when SetViewPage showed the applet's view as a window of its own.</summary>
		public bool HasWindow { get; private set; }

		/// <summary>True when the current view is a modal view or popup, which its window's close box closes.</summary>
		public bool IsModal
		{
			get { return Views.Count > 1 || Parent != null || !HasWindow; }
		}
		public Dictionary<string, GridState> GridStates { get; private set; }

		/// <summary>The nodes of each tree, by tree id.</summary>
		public Dictionary<string, List<TreeNodeWeb>> Trees { get; private set; }

		/// <summary>The delegate the answer of an open question goes to.</summary>
		public EventDelegate QuestionDelegate { get; set; }
		#endregion

		#region Context
		public VContext VContext
		{
			get { return m_VContext; }
		}

		public ComponentList CompList
		{
			get { return m_CompList; }
		}

		public UserContext CurrentUser
		{
			get { return UserContext.Current; }
		}

		/// <summary>The folder of the module's views.</summary>
		public string PagePath
		{
			get { return ""; }
		}

		protected virtual string PageUrl
		{
			get { return null; }
		}

		/// <summary>The view being served; between views, a page that only queues commands.</summary>
		public Page Page
		{
			get { return m_VContext.Page ?? m_DetachedPage; }
		}
		#endregion

		#region Life cycle
		protected virtual Result SetDefaultValues()
		{
			return Result.Success;
		}

		public virtual Result InitView()
		{
			return PageUrl == null ? Result.Success : SetViewPage(PageUrl);
		}

		protected virtual Result InitialLoad()
		{
			return Result.Success;
		}

		protected virtual Result RetrieveStateSettings()
		{
			return Result.Success;
		}

		protected virtual void SaveStateSettings(bool final)
		{
		}

		protected virtual void CleanUpStateSettings()
		{
		}

		internal Result RunSetDefaultValues()
		{
			return SetDefaultValues();
		}

		internal Result RunInitialLoad()
		{
			return InitialLoad();
		}

		internal Result RunRetrieveStateSettings()
		{
			return RetrieveStateSettings();
		}

		internal void RunSaveStateSettings()
		{
			SaveStateSettings(false);
		}

		internal void RunCleanUpStateSettings()
		{
			CleanUpStateSettings();
		}
		#endregion

		#region State
		public object GetStateValue(string name)
		{
			object value;
			return m_State.TryGetValue(name, out value) ? value : null;
		}

		/// <summary>A state value as a type; the type's default when it is missing.</summary>
		public T GetStateValue<T>(string name)
		{
			object value = GetStateValue(name);
			return value == null ? default(T) : (T)value;
		}

		public Result SaveStateValue(string name, object value)
		{
			m_State[name] = value;
			return Result.Success;
		}

		public Result ClearStateValue(string name)
		{
			m_State.Remove(name);
			return Result.Success;
		}
		#endregion

		#region Views
		/// <summary>Shows a page as the applet's view.</summary>
		public Result SetViewPage(string url)
		{
			Views.Clear();
			ControlStates.Clear();
			Result result = OpenModalWindow(url, 0, 0, null);
			HasWindow = true;
			return result;
		}

		/// <summary>Opens another view of the applet over the current one.</summary>
		public Result OpenModalWindow(string url, int width, int height, string title)
		{
			HasWindow = HasWindow && Views.Count > 0;
			Views.Add(url);
			ControlStates.Remove(url);
			NeedsInitialLoad = true;
			AppletHost.Show(this);
			return Result.Success;
		}

		/// <summary>Closes the applet's own modal view and calls a method of the applet with the arguments.</summary>
		public Result CloseModalView(string method, params object[] args)
		{
			if (Views.Count > 1 || Parent == null)
			{
				if (Views.Count > 1)
				{
					Views.RemoveAt(Views.Count - 1);
				}
				PendingCalls.Add(new KeyValuePair<Delegate, object[]>(new Func<object[], object>(a => AppletHost.Invoke(this, method, a)), args));
				AppletHost.Show(this);
				return Result.Success;
			}
			object[] values = new object[args.Length + 1];
			values[0] = method;
			args.CopyTo(values, 1);
			return AppletHost.Close(this, values);
		}

		/// <summary>Closes the applet (a child) and hands the values to the delegate its parent gave.</summary>
		public Result CloseModalView(params object[] values)
		{
			if (Views.Count > 1 && Parent == null)
			{
				Views.RemoveAt(Views.Count - 1);
				AppletHost.Show(this);
				return Result.Success;
			}
			return AppletHost.Close(this, values);
		}

		/// <summary>Closes the applet; where a modal view is open, closes that view and shows its opener again, loaded afresh.</summary>
		public Result CloseView()
		{
			if (Views.Count > 1)
			{
				Views.RemoveAt(Views.Count - 1);
				AppletHost.Show(this);
				return SetDefaultValues();
			}
			return AppletHost.Close(this, null);
		}

		/// <summary>Makes a container of the view show a user control, and gives the command that did it.</summary>
		public Result SwapView(string containerId, string url, out CmdSwapView command)
		{
			command = new CmdSwapView();
			return SwapView(containerId, url);
		}

		/// <summary>Makes a container of the view show a user control; null empties it.</summary>
		public Result SwapView(string containerId, string url)
		{
			if (url == null)
			{
				Swaps.Remove(containerId);
			}
			else
			{
				Swaps[containerId] = url;
			}
			AppletHost.ApplySwap(this, containerId);
			return Result.Success;
		}

		/// <summary>Creates a child applet by type name, runs its InitView that fits the arguments and shows its view.</summary>
		public Result CallChildApplet(string appletName, EventDelegate callback, params object[] args)
		{
			return AppletHost.Open(appletName, args, false, this, callback);
		}
		#endregion

		#region Messages
		public Result OpenMessageBox(string text)
		{
			return Page.AddCommand(new CmdShowMessageBox(text, CmdShowMessageBox.MessageBoxType.Information, null));
		}

		public Result OpenMessageBox(string text, CmdShowMessageBox.MessageBoxType type, EventDelegate answer, CmdShowMessageBox.MessageBoxButton[] buttons)
		{
			QuestionDelegate = answer;
			return Page.AddCommand(new CmdShowMessageBox(text, type, buttons));
		}

		public Result OpenErrorBox(Exception exception)
		{
			return Page.AddCommand(new CmdShowMessageBox(exception.Message, CmdShowMessageBox.MessageBoxType.Error, null));
		}

		/// <summary>Shows a validation message at a control ("control" or "grid!column").</summary>
		public Result SetValidationMessage(string controlKey, string message)
		{
			ValidationMessages.Add(new KeyValuePair<string, string>(controlKey, message));
			return Result.Success;
		}

		/// <summary>Checks the required edit boxes of the view; each empty one gets a message. False also when a posted
		/// value did not convert to its property (it has its message already).</summary>
		public bool ValidatePageControls()
		{
			bool valid = ValidationMessages.Count == 0;
			foreach (Control control in AppletHost.AllControls(VContext.Page))
			{
				EditBox box = control as EditBox;
				if (box != null && box.Required && box.Text.Trim().Length == 0)
				{
					SetValidationMessage(box.ClientID, "A value is required.");
					valid = false;
				}
			}
			return valid;
		}

		/// <summary>A string of the applet's resources (its .resx beside the class).</summary>
		public string LoadLocalString(string key)
		{
			return LoadLocalString(key, GetType());
		}

		/// <summary>A string of the resources beside a class.</summary>
		public string LoadLocalString(string key, Type type)
		{
			try
			{
				return new ResourceManager(type).GetString(key) ?? key;
			}
			catch (MissingManifestResourceException)
			{
				return key;
			}
		}

		/// <summary>A resource string with its placeholders ({0} ...) filled.</summary>
		public string LoadLocalString(string key, params object[] args)
		{
			return string.Format(LoadLocalString(key), args);
		}

		/// <summary>Puts a resource string into text.</summary>
		public Result LoadLocalString(ref string text, string key)
		{
			text = LoadLocalString(key);
			return Result.Success;
		}
		#endregion

		#region Controls
		/// <summary>The posted value of a control by decorated name (a plain id is decorated first).</summary>
		public object GetControlValue(string name)
		{
			if (name == null)
			{
				return null;
			}
			if (VContext.ControlValues.Contains(name))
			{
				return VContext.ControlValues[name];
			}
			string decorated = GetDecoratedName(name);
			return decorated != null && VContext.ControlValues.Contains(decorated) ? VContext.ControlValues[decorated] : null;
		}

		/// <summary>The value of the first control whose decorated name contains the text.</summary>
		public object GetControlValueContaining(string part)
		{
			foreach (DictionaryEntry entry in VContext.ControlValues)
			{
				if (((string)entry.Key).Contains(part))
				{
					return entry.Value;
				}
			}
			return null;
		}

		/// <summary>Sets a control's value when the view renders.</summary>
		public Result SetControlValue(string name, object value)
		{
			ControlSets[name] = value;
			return Result.Success;
		}

		/// <summary>Sets the value of the first control whose decorated name contains the text.</summary>
		public Result SetControlValueContaining(string part, object value)
		{
			foreach (DictionaryEntry entry in VContext.ControlValues)
			{
				if (((string)entry.Key).Contains(part))
				{
					return SetControlValue((string)entry.Key, value);
				}
			}
			return Result.Success;
		}

		/// <summary>The decorated name (ClientID) of the control with the id; null when the view has none.</summary>
		public string GetDecoratedName(string id)
		{
			Control control = FindControl(id);
			return control == null ? null : control.ClientID;
		}

		/// <summary>The control of the view with the id (or decorated name).</summary>
		public Control FindControl(string id)
		{
			foreach (Control control in AppletHost.AllControls(VContext.Page))
			{
				if (control.ID == id || control.ClientID == id)
				{
					return control;
				}
			}
			return null;
		}
		#endregion

		#region Components
		public IComponent NewComponent(string moniker)
		{
			return ServerApplication.NewComponent(moniker, null, CurrentUser);
		}

		public IComponent NewComponent(string moniker, object user)
		{
			return ServerApplication.NewComponent(moniker, null, user);
		}

		/// <summary>Creates the component class an interface IX names.</summary>
		public T NewComponent<T>() where T : class
		{
			return (T)ServerApplication.NewComponent(ComponentMetadata.Concrete(typeof(T)).FullName, null, CurrentUser);
		}

		/// <summary>Runs a method of another applet (by moniker) in the given context.</summary>
		public static Result CallEventProc(VisualContext context, string method, object options, object[] args)
		{
			VisualApplet applet = (VisualApplet)Activator.CreateInstance(ServerApplication.FindType(context.AppletMoniker));
			applet.VContext.Page = context.Page;
			applet.VContext.SourceID = context.SourceID;
			applet.VContext.Data = context.Data;
			applet.RunSetDefaultValues();
			return AppletHost.Invoke(applet, method, args) as Result ?? Result.Success;
		}
		#endregion

		#region Grid hooks
		protected virtual Result AddGridRows(GridState grid)
		{
			return Result.Success;
		}

		protected virtual Result AddGridRows(GridState grid, string comp)
		{
			return AddGridRows(grid);
		}

		protected virtual Result UpdateGridRows(GridState grid)
		{
			return Result.Success;
		}

		protected virtual Result UpdateGridRows(GridState grid, string comp)
		{
			return UpdateGridRows(grid);
		}

		protected virtual Result DeleteGridRows(GridState grid)
		{
			return Result.Success;
		}

		protected virtual Result DeleteGridRows(GridState grid, string comp)
		{
			return DeleteGridRows(grid);
		}

		protected internal virtual Result RunGridHook(string action, GridState grid)
		{
			switch (action)
			{
				case "add":
					return AddGridRows(grid, grid.Bind);
				case "change":
					return UpdateGridRows(grid, grid.Bind);
				default:
					return DeleteGridRows(grid, grid.Bind);
			}
		}
		#endregion
	}
	#endregion

	#region ChildVisualApplet
	/// <summary>
	/// An applet another applet calls; it answers with CloseModalView(values).
	/// </summary>
	public abstract class ChildVisualApplet : VisualApplet
	{
		public virtual Result InitView(object key)
		{
			return InitView();
		}
	}
	#endregion
}
