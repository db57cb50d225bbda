// Stand-in for the framework: the request cycle of the applets. Applet.aspx?open=<type>&args=a,b
// creates an applet and shows its view; each view request (?inst=<InstanceId>) finds the applet
// in the session, copies posted values into controls and bound components, runs the posted grid
// edits, message-box answer and applet method (__call, arguments in __args), each only where the
// view rendered its control, button, row or menu item shown and enabled, then the calls a
// closed modal or child left for this view, and renders the components' values and the queued
// commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Page = Welririx.UI.Web.Controls.Page;

namespace Welririx.UI.Web
{
	/// <summary>
	/// Runs applets for the pages that serve their views.
	/// </summary>
	public static class AppletHost
	{
		#region Fields
		private const string SessionPrefix = "Welririx.Applet.";
		private const string RedirectKey = "Welririx.Redirect";
		public const string ReturnedKey = "Welririx.Returned";
		public const string OpenedKey = "Welririx.Opened";
		private static int s_NextInstance;
		#endregion

		#region Opening and closing
		/// <summary>Creates an applet, runs SetDefaultValues and the InitView that fits the arguments.</summary>
		public static Result Open(string typeName, object[] args, bool fromUrl, VisualApplet parent, EventDelegate callback)
		{
			Type type = ServerApplication.FindType(typeName);
			if (type == null)
			{
				return new Result(1, ResultSeverity.Error, "Unknown applet " + typeName);
			}
			VisualApplet applet = (VisualApplet)Activator.CreateInstance(type);
			applet.VContext.InstanceId = "A" + System.Threading.Interlocked.Increment(ref s_NextInstance);
			applet.Parent = parent;
			applet.Callback = callback;
			if (HttpContext.Current != null && HttpContext.Current.Session != null)
			{
				HttpContext.Current.Session[SessionPrefix + applet.VContext.InstanceId] = applet;
				HttpContext.Current.Items[OpenedKey] = applet;
			}
			Result result = applet.RunSetDefaultValues();
			object[] converted;
			MethodInfo initView = Choose(type, "InitView", args ?? new object[0], fromUrl, out converted);
			if (initView == null)
			{
				return new Result(1, ResultSeverity.Error, "No InitView of " + typeName + " takes these arguments.");
			}
			return result + (Result)initView.Invoke(applet, converted);
		}

		/// <summary>Closes an applet: its values (none when null) go to its parent's delegate, or to the opener page when it has no parent.</summary>
		public static Result Close(VisualApplet applet, object[] values)
		{
			applet.RunCleanUpStateSettings();
			HttpContext context = HttpContext.Current;
			if (context != null && context.Session != null)
			{
				context.Session.Remove(SessionPrefix + applet.VContext.InstanceId);
			}
			if (applet.Parent != null)
			{
				applet.Parent.PendingCommands.AddRange(applet.PendingCommands.OfType<CmdShowMessageBox>());
				if (values != null)
				{
					applet.Parent.PendingCalls.Add(new KeyValuePair<Delegate, object[]>(applet.Callback, values));
				}
				Show(applet.Parent);
			}
			else if (context != null)
			{
				if (values != null && context.Session != null)
				{
					context.Session[ReturnedKey] = values;
				}
				context.Items[RedirectKey] = values != null ? "/Applet.aspx?returned=1" : "/Default.aspx";
			}
			return Result.Success;
		}

		/// <summary>Closes the applet's modal view or popup as its window's close box does: back to the opener, nothing picked.</summary>
		public static void Dismiss(VisualApplet applet)
		{
			if (applet.Views.Count > 1)
			{
				applet.Views.RemoveAt(applet.Views.Count - 1);
				Show(applet);
			}
			else
			{
				Close(applet, null);
			}
		}

		/// <summary>Makes the applet's current view the page the browser goes to after this request.</summary>
		public static void Show(VisualApplet applet)
		{
			if (HttpContext.Current != null && applet.Views.Count > 0)
			{
				string url = applet.Views[applet.Views.Count - 1];
				url = url.EndsWith(".ascx") ? "/Applet.aspx?inst=" : url + (url.Contains("?") ? "&" : "?") + "inst=";
				HttpContext.Current.Items[RedirectKey] = url + applet.VContext.InstanceId;
			}
		}

		/// <summary>The page the browser goes to after this request; null to render this one.</summary>
		public static string RedirectUrl
		{
			get { return HttpContext.Current == null ? null : (string)HttpContext.Current.Items[RedirectKey]; }
		}

		/// <summary>The applet a view request names (?inst=).</summary>
		public static VisualApplet Find(HttpContext context)
		{
			string instance = context.Request.QueryString["inst"];
			return instance == null || context.Session == null ? null : (VisualApplet)context.Session[SessionPrefix + instance];
		}
		#endregion

		#region Calls
		/// <summary>The public method with the name that fits the arguments (posted strings are converted).</summary>
		public static MethodInfo Choose(Type type, string name, object[] args, bool convert, out object[] converted)
		{
			MethodInfo best = null;
			int bestCost = int.MaxValue;
			converted = args;
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				ParameterInfo[] parameters = method.GetParameters();
				bool paramsArray = parameters.Length == 1 && parameters[0].ParameterType == typeof(object[]) && !(args.Length == 1 && args[0] is object[]);
				if (method.Name != name || (parameters.Length != args.Length && !paramsArray))
				{
					continue;
				}
				object[] values = paramsArray ? new object[] { args } : new object[args.Length];
				int cost = paramsArray ? 50 : 0;
				for (int i = 0; i < args.Length && !paramsArray && cost < int.MaxValue; i++)
				{
					Type target = parameters[i].ParameterType;
					if (convert && args[i] is string && target == typeof(object))
					{
						values[i] = Guess((string)args[i]);
						cost += 1;
					}
					else if (args[i] == null ? !target.IsValueType : target.IsInstanceOfType(args[i]))
					{
						values[i] = args[i];
						cost += target == typeof(object) ? 1 : 0;
					}
					else if (convert && args[i] is string)
					{
						try
						{
							values[i] = target == typeof(object) ? Guess((string)args[i]) : Converter.ChangeType(args[i], target);
							// A string that names a member of an enum parameter fits it better than a string parameter.
							cost += target.IsEnum && Enum.IsDefined(target, args[i]) ? -2 : 10;
						}
						catch (Exception)
						{
							cost = int.MaxValue;
						}
					}
					else
					{
						cost = int.MaxValue;
					}
				}
				for (Type declaring = type; cost < int.MaxValue && declaring != method.DeclaringType && declaring != null; declaring = declaring.BaseType)
				{
					cost += 2;
				}
				if (cost < bestCost)
				{
					best = method;
					bestCost = cost;
					converted = values;
				}
			}
			return best;
		}

		private static object Guess(string text)
		{
			int number;
			bool flag;
			return int.TryParse(text, out number) ? (object)number : bool.TryParse(text, out flag) ? (object)flag : text;
		}

		/// <summary>Calls a method of the applet by name.</summary>
		public static object Invoke(VisualApplet applet, string method, object[] args)
		{
			object[] converted;
			MethodInfo target = Choose(applet.GetType(), method, args ?? new object[0], true, out converted);
			if (target == null)
			{
				throw new ResultException(new Result(1, ResultSeverity.Error, "No method " + method + " of " + applet.GetType().Name + " takes these arguments."));
			}
			try
			{
				return target.Invoke(applet, converted);
			}
			catch (TargetInvocationException exception)
			{
				throw exception.InnerException;
			}
		}
		#endregion

		#region Request cycle
		/// <summary>All controls below a control.</summary>
		public static IEnumerable<Control> AllControls(Control root)
		{
			if (root == null)
			{
				yield break;
			}
			foreach (Control child in root.Controls)
			{
				yield return child;
				foreach (Control below in AllControls(child))
				{
					yield return below;
				}
			}
		}

		/// <summary>Loads the user controls the applet's containers show.</summary>
		public static void ApplySwap(VisualApplet applet, string containerId)
		{
			Page page = applet.VContext.Page;
			Control container = applet.FindControl(containerId);
			if (page == null || container == null)
			{
				return;
			}
			container.Controls.Clear();
			string url;
			if (applet.Swaps.TryGetValue(containerId, out url))
			{
				Control view = page.LoadControl("~" + url);
				view.ID = containerId + "_view";
				container.Controls.Add(view);
			}
		}

		/// <summary>Runs the applet's part of a view request, after the page has loaded.</summary>
		public static void Run(Page page, VisualApplet applet)
		{
			bool post = page.Request.HttpMethod == "POST";
			// Only what the view rendered is taken from the post, as Web Forms raises events only for its own controls.
			Dictionary<string, List<string>> offered = Offers(applet);
			NameValueCollection form = Offered(offered, post ? page.Request.Form : new NameValueCollection());
			VContext context = applet.VContext;
			if (form["__close"] != null)
			{
				Dismiss(applet);
				return;
			}
			RestoreControls(page, applet);
			context.ControlValues.Clear();
			applet.ValidationMessages.Clear();
			context.SourceID = form["__source"];
			List<KeyValuePair<Grid, string>> gridActions = new List<KeyValuePair<Grid, string>>();
			List<KeyValuePair<Tree, string>> treeActions = new List<KeyValuePair<Tree, string>>();
			// Calls queued during this request (CloseModalView) wait for the opener view's request.
			int queued = applet.PendingCalls.Count;
			try
			{
				Report(applet, applet.RunRetrieveStateSettings());
				foreach (Control control in AllControls(page).ToList())
				{
					Grid grid = control as Grid;
					IBoundControl bound = control as IBoundControl;
					Tree tree = control as Tree;
					if (tree != null)
					{
						string action = form[tree.UniqueID + "$act"];
						// The node acted on last stays selected until another is (a question's answer reads it).
						TreeSelectionState selection = applet.GetStateValue("__Tree." + tree.ClientID) as TreeSelectionState ?? new TreeSelectionState();
						applet.SaveStateValue("__Tree." + tree.ClientID, selection);
						if (action != null)
						{
							selection.ActionNodeId = action.Split('|')[1];
							selection.SelectedNodeIds.Add(selection.ActionNodeId);
							treeActions.Add(new KeyValuePair<Tree, string>(tree, action));
						}
						context.ControlValues[tree.ClientID] = selection;
						if (!applet.Trees.ContainsKey(tree.ID))
						{
							applet.Trees[tree.ID] = new List<TreeNodeWeb>(tree.RootNodes);
						}
					}
					else if (grid != null)
					{
						GridState state;
						if (!applet.GridStates.TryGetValue(grid.ClientID, out state))
						{
							applet.GridStates[grid.ClientID] = state = grid.State;
						}
						grid.State = state;
						if (post)
						{
							grid.ReadPost(form);
							string action = form[grid.UniqueID + "$act"];
							if (action != null)
							{
								gridActions.Add(new KeyValuePair<Grid, string>(grid, action));
							}
						}
						context.ControlValues[grid.ClientID] = grid.State;
					}
					else if (bound != null && control.ID != null)
					{
						object shown;
						bool rendered = post && offered.ContainsKey(control.UniqueID);
						if (post && form[control.UniqueID] == null && (!rendered || !(control is Welririx.UI.Web.Controls.CheckBox))
							&& !string.IsNullOrEmpty(bound.Bind) && TryGetPath(applet, bound.Bind, out shown))
						{
							bound.Value = shown;
						}
						else if (rendered)
						{
							Post(control, form[control.UniqueID]);
						}
						context.ControlValues[control.ClientID] = bound.Value;
					}
				}
				if (!post && applet.NeedsInitialLoad)
				{
					applet.NeedsInitialLoad = false;
					Report(applet, applet.RunInitialLoad());
				}
				if (post)
				{
					foreach (Control control in AllControls(page))
					{
						IBoundControl bound = control as IBoundControl;
						if (bound != null && !string.IsNullOrEmpty(bound.Bind))
						{
							SetPath(applet, bound.Bind, bound.Value);
						}
					}
					foreach (KeyValuePair<Grid, string> action in gridActions)
					{
						RunGridAction(applet, action.Key, action.Value, form);
					}
					foreach (KeyValuePair<Tree, string> action in treeActions)
					{
						RunTreeAction(applet, action.Key, action.Value.Split('|'));
					}
					string answer = form["__answer"];
					if (answer != null && applet.QuestionDelegate != null)
					{
						EventDelegate question = applet.QuestionDelegate;
						applet.QuestionDelegate = null;
						Report(applet, question(answer));
					}
					string call = form["__call"];
					if (!string.IsNullOrEmpty(call) && (!Validates(page, call) || applet.ValidatePageControls()))
					{
						string args = form["__args"];
						Report(applet, Invoke(applet, call, string.IsNullOrEmpty(args) ? new object[0] : args.Split(',')));
					}
				}
				for (; queued > 0 && applet.PendingCalls.Count > 0; queued--)
				{
					KeyValuePair<Delegate, object[]> pending = applet.PendingCalls[0];
					applet.PendingCalls.RemoveAt(0);
					Report(applet, pending.Key.DynamicInvoke(new object[] { pending.Value }));
				}
			}
			catch (Exception exception)
			{
				Exception shown = exception is TargetInvocationException ? exception.InnerException : exception;
				applet.OpenMessageBox(shown.GetType().Name + ": " + shown.Message);
			}
			applet.RunSaveStateSettings();
		}

		private static void RunGridAction(VisualApplet applet, Grid grid, string action, NameValueCollection form)
		{
			if (action.StartsWith("lookup|"))
			{
				// A column's lookup (lookup|COLUMN for the new row, lookup|COLUMN|INDEX for a row): the row becomes the
				// editor's row, and its cell the source the applet's popup answers into.
				string[] parts = action.Split('|');
				GridColumn column = grid.Columns.Find(c => c.ID == parts[1]);
				grid.OpenEditor(parts.Length > 2 ? int.Parse(parts[2]) : -1);
				applet.VContext.SourceID = grid.UniqueID + (parts.Length > 2 ? "$r" + parts[2] + "$" : "$new$") + column.ID;
				applet.VContext.ControlValues[applet.VContext.SourceID] = form[applet.VContext.SourceID];
				Report(applet, Invoke(applet, column.OnLookup, new object[0]));
				return;
			}
			bool refused = false;
			foreach (GridState.GridRow row in action == "add" ? grid.State.AddedRows : action == "change" ? grid.State.UpdatedRows : new List<GridState.GridRow>())
			{
				foreach (GridState.GridCell cell in row.Cells.FindAll(c => !Grid.IsValid(c)))
				{
					applet.SetValidationMessage(grid.ClientID + "!" + cell.Column.ID, (cell.Column.HeaderText ?? cell.Column.ID) + ": the value is not valid.");
					refused = true;
				}
			}
			if (refused)
			{
				return;
			}
			string handler = action == "add" ? grid.OnRowAdd : action == "change" ? grid.OnRowChange : action == "delete" ? grid.OnRowDelete : grid.OnRowSelected;
			if (!string.IsNullOrEmpty(handler))
			{
				// A handler that takes one argument gets the key of the selected row.
				object[] none;
				bool takesKey = Choose(applet.GetType(), handler, new object[0], true, out none) == null && grid.State.SelectedKey != null;
				Report(applet, Invoke(applet, handler, takesKey ? new object[] { grid.State.SelectedKey } : new object[0]));
			}
			else if (action != "select")
			{
				Report(applet, applet.RunGridHook(action, grid.State));
			}
			if (action == "delete")
			{
				DropDeletedRows(applet, grid);
			}
		}

		/// <summary>Takes the items of the deleted rows (found by the grid's key column) that are no longer stored out of the collection the grid shows.</summary>
		private static void DropDeletedRows(VisualApplet applet, Grid grid)
		{
			object target;
			IComponentCollection collection = !string.IsNullOrEmpty(grid.Bind) && TryGetPath(applet, grid.Bind, out target) ? target as IComponentCollection : null;
			string keyBind = grid.Columns.Find(c => c.ID == (string.IsNullOrEmpty(grid.KeyColumn) ? grid.Columns[0].ID : grid.KeyColumn)).Bind;
			foreach (object key in collection == null ? new ArrayList() : grid.State.DeletedKeys)
			{
				foreach (IComponent item in collection.Cast<IComponent>().ToList())
				{
					object value;
					if (TryGetValue(item, keyBind, out value) && Grid.FormatCell(value) == Grid.FormatCell(key))
					{
						IComponent stored = (IComponent)Activator.CreateInstance(item.GetType());
						stored.PrimaryKey = item.PrimaryKey;
						stored.LoadByKey();
						if (!stored.IsLoaded)
						{
							collection.Remove(item);
						}
					}
				}
			}
		}

		/// <summary>Expands (or collapses) a node, selects it or runs a context-menu method on it.</summary>
		private static void RunTreeAction(VisualApplet applet, Tree tree, string[] action)
		{
			List<TreeNodeWeb> roots;
			TreeNodeWeb node = applet.Trees.TryGetValue(tree.ID, out roots) ? FindNode(roots, action[1]) : null;
			string method = action[0] == "expand" ? tree.OnExpand : action[0] == "select" ? tree.OnSelect : action[2];
			if (action[0] == "expand" && node != null)
			{
				bool open = node.Expanded || node.IsInitiallyExpanded;
				node.Expanded = !open;
				node.IsInitiallyExpanded = false;
				if (open)
				{
					return;
				}
			}
			if (!string.IsNullOrEmpty(method))
			{
				// A context-menu method that takes one argument gets the node's id.
				object[] none;
				bool takesId = action[0] == "menu" && Choose(applet.GetType(), method, new object[0], true, out none) == null;
				Report(applet, Invoke(applet, method, takesId ? new object[] { action[1] } : new object[0]));
			}
		}

		private static TreeNodeWeb FindNode(List<TreeNodeWeb> nodes, string nodeId)
		{
			foreach (TreeNodeWeb node in nodes)
			{
				TreeNodeWeb found = node.NodeId == nodeId ? node : FindNode(node.Children, nodeId);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>Shows a failed result returned by an applet method.</summary>
		private static void Report(VisualApplet applet, object returned)
		{
			Result result = returned as Result;
			if (result != null && !result.IsSuccess && result.Description.Length > 0)
			{
				applet.OpenMessageBox(result.Description);
			}
		}

		private static void Post(Control control, string value)
		{
			if (control is Welririx.UI.Web.Controls.CheckBox)
			{
				((Welririx.UI.Web.Controls.CheckBox)control).Checked = value != null;
			}
			else if (value != null && !(control is DropDownBox && ((DropDownBox)control).Items.FindByValue(value) == null))
			{
				// A drop-down takes only a value it offers, as ASP.NET's event validation does.
				((IBoundControl)control).Value = value;
			}
		}

		/// <summary>True when the navigation item or button that posts the call validates the page first.</summary>
		private static bool Validates(Page page, string call)
		{
			foreach (Control control in AllControls(page))
			{
				NavigationBar bar = control as NavigationBar;
				Button button = control as Button;
				if ((bar != null && bar.Items.Exists(i => i.Method == call && i.CausesValidation)) || (button != null && button.CallMethod == call && button.CausesValidation))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Puts the components' values and the queued commands into the view before it renders.</summary>
		public static void Render(Page page, VisualApplet applet)
		{
			string html = "";
			foreach (Command command in applet.PendingCommands.ToList())
			{
				html += command.Apply(page, applet);
			}
			applet.PendingCommands.Clear();
			foreach (Control control in AllControls(page).ToList())
			{
				IBoundControl bound = control as IBoundControl;
				Grid grid = control as Grid;
				NavigationBar bar = control as NavigationBar;
				object value;
				List<string> removed;
				if (control is DropDownBox && control.ID != null && (applet.RemovedItems.TryGetValue(control.ClientID, out removed) || applet.RemovedItems.TryGetValue(control.ID, out removed)))
				{
					foreach (string text in removed)
					{
						System.Web.UI.WebControls.ListItem item = ((DropDownBox)control).Items.FindByText(text);
						if (item != null)
						{
							((DropDownBox)control).Items.Remove(item);
						}
					}
				}
				if (bound != null && !string.IsNullOrEmpty(bound.Bind) && TryGetPath(applet, bound.Bind, out value))
				{
					bound.Value = value;
				}
				if (bound != null && (applet.ControlSets.TryGetValue(control.ClientID, out value) || (control.ID != null && applet.ControlSets.TryGetValue(control.ID, out value))))
				{
					bound.Value = value;
				}
				if (grid != null)
				{
					applet.GridStates[grid.ClientID] = grid.State;
					foreach (GridColumn column in grid.Columns)
					{
						string rowCell = applet.ControlSets.Keys.FirstOrDefault(k => k.StartsWith(grid.UniqueID + "$r") && k.EndsWith("$" + column.ID));
						if (applet.ControlSets.TryGetValue(rowCell ?? grid.UniqueID + "$new$" + column.ID, out value))
						{
							grid.State.EditorValues[column.ID] = value;
						}
					}
					FillGrid(applet, grid);
				}
				if (control is Tree)
				{
					List<TreeNodeWeb> nodes;
					((Tree)control).Nodes = applet.Trees.TryGetValue(control.ID, out nodes) ? nodes : null;
				}
				if (bar != null)
				{
					foreach (NavigationItem item in bar.Items)
					{
						bool disabled;
						item.Disabled = item.ID != null && applet.DisabledButtons.TryGetValue(item.ID, out disabled) && disabled;
					}
				}
			}
			applet.ControlSets.Clear();
			SaveControls(page, applet);
			foreach (KeyValuePair<string, string> message in applet.ValidationMessages)
			{
				html += "<div class=\"validation\" data-for=\"" + HttpUtility.HtmlAttributeEncode(message.Key) + "\">" + HttpUtility.HtmlEncode(message.Value) + "</div>";
			}
			if (page.Form != null)
			{
				page.Form.Controls.AddAt(0, new LiteralControl((applet.IsModal ? "<button type=\"submit\" name=\"__close\" value=\"1\" title=\"Close\">&#215;</button>" : "")
					+ "<div id=\"__messages\">" + html + "</div><!--/messages-->"));
			}
		}

		private static void FillGrid(VisualApplet applet, Grid grid)
		{
			GridState state = grid.State;
			object bound;
			if (state.HasOwnRows)
			{
				return;
			}
			state.Rows.Clear();
			object load = state.Data;
			if (state.Data != null)
			{
				foreach (System.Data.DataRow row in state.Data.Rows)
				{
					state.Rows.Add(grid.MakeRow(column =>
					{
						foreach (System.Data.DataColumn data in state.Data.Columns)
						{
							if (data.ColumnName == column.Bind || (string)data.ExtendedProperties["Bind"] == column.Bind)
							{
								return row[data];
							}
						}
						return null;
					}));
				}
			}
			else if (!string.IsNullOrEmpty(grid.Bind) && TryGetPath(applet, grid.Bind, out bound) && bound is IEnumerable)
			{
				load = bound is IComponentCollection ? (object)((IComponentCollection)bound).Loads : bound;
				foreach (object item in (IEnumerable)bound)
				{
					state.Rows.Add(grid.MakeRow(column =>
					{
						object value;
						return TryGetValue(item, column.Bind, out value) ? value : null;
					}));
				}
			}
			if (!Equals(load, state.ShownLoad))
			{
				state.AcceptedRows.Clear();
				state.ShownLoad = load;
			}
			state.Rows.AddRange(state.AcceptedRows.FindAll(a => Grid.FormatCell(a.Key) != "" && !state.Rows.Exists(r => Grid.FormatCell(r.Key) == Grid.FormatCell(a.Key))));
		}
		#endregion

		#region Control states
		/// <summary>Keeps what the applet made of the view's input controls (shown, enabled, read-only, their value and
		/// choices), as the browser's window keeps them: the view shows them so when it is served again, after a post or
		/// when a popup over it closes.</summary>
		private static void SaveControls(Page page, VisualApplet applet)
		{
			Dictionary<string, object[]> states = new Dictionary<string, object[]>();
			foreach (Control control in AllControls(page))
			{
				System.Web.UI.WebControls.WebControl web = control as System.Web.UI.WebControls.WebControl;
				System.Web.UI.WebControls.ListControl list = control as System.Web.UI.WebControls.ListControl;
				if (web != null && control is IBoundControl && control.ID != null && (control.Parent == null || control.Parent.Visible))
				{
					states[control.ClientID] = new object[] { web.Visible, web.Enabled, control is EditBox && ((EditBox)control).ReadOnly, ((IBoundControl)control).Value,
						list == null ? null : list.Items.Cast<System.Web.UI.WebControls.ListItem>().Select(i => new[] { i.Text, i.Value }).ToList() };
				}
			}
			if (applet.Views.Count > 0)
			{
				applet.ControlStates[applet.Views[applet.Views.Count - 1]] = states;
			}
		}

		/// <summary>Gives the view's input controls the state they were served with last; a view that has just opened
		/// starts as its markup has it.</summary>
		private static void RestoreControls(Page page, VisualApplet applet)
		{
			Dictionary<string, object[]> states;
			if (applet.NeedsInitialLoad || applet.Views.Count == 0 || !applet.ControlStates.TryGetValue(applet.Views[applet.Views.Count - 1], out states))
			{
				return;
			}
			foreach (Control control in AllControls(page))
			{
				object[] state;
				System.Web.UI.WebControls.ListControl list = control as System.Web.UI.WebControls.ListControl;
				if (control.ID == null || !states.TryGetValue(control.ClientID, out state))
				{
					continue;
				}
				((System.Web.UI.WebControls.WebControl)control).Visible = (bool)state[0];
				((System.Web.UI.WebControls.WebControl)control).Enabled = (bool)state[1];
				if (control is EditBox)
				{
					((EditBox)control).ReadOnly = (bool)state[2];
				}
				if (list != null)
				{
					list.Items.Clear();
					foreach (string[] item in (List<string[]>)state[4])
					{
						list.Items.Add(new System.Web.UI.WebControls.ListItem(item[0], item[1]));
					}
				}
				if (list == null || list.Items.FindByValue(Convert.ToString(state[3])) != null)
				{
					((IBoundControl)control).Value = state[3];
				}
			}
		}
		#endregion

		#region Offered fields
		/// <summary>Notes what a rendered view lets the browser post: the names of its enabled input controls, and the
		/// values its enabled buttons, rows' double clicks and boxes' changes post (__call, __answer, __close, a grid's or
		/// tree's NAME$act; __source and __args only with the __call that posts them).</summary>
		public static void Offer(VisualApplet applet, string html)
		{
			Dictionary<string, List<string>> offered = new Dictionary<string, List<string>>();
			foreach (Match tag in Regex.Matches(html, "<(input|select|textarea|button|tr)\\b[^>]*>"))
			{
				if (tag.Value.Contains(" disabled="))
				{
					continue;
				}
				string name = Attribute(tag.Value, "name"), value = Attribute(tag.Value, "value");
				string script = Attribute(tag.Value, "onclick") ?? Attribute(tag.Value, "ondblclick") ?? Attribute(tag.Value, "onchange") ?? "";
				bool button = tag.Value.StartsWith("<button");
				string call = name == "__call" && button ? value : null;
				foreach (Match field in Regex.Matches(script, "h.name='(\\w+)';h.value='([^']*)'"))
				{
					call = field.Groups[1].Value == "__call" ? field.Groups[2].Value : call;
					OfferValue(offered, field.Groups[1].Value, field.Groups[1].Value == "__call" ? call : call + "|" + field.Groups[2].Value);
				}
				if (name != null && button)
				{
					OfferValue(offered, name, value ?? "");
				}
				else if (name != null)
				{
					offered[name] = null;
				}
			}
			if (applet.Views.Count > 0)
			{
				applet.Offers[applet.Views[applet.Views.Count - 1]] = offered;
			}
		}

		private static void OfferValue(Dictionary<string, List<string>> offered, string name, string value)
		{
			List<string> values;
			if (!offered.TryGetValue(name, out values))
			{
				offered[name] = values = new List<string>();
			}
			if (values != null)
			{
				values.Add(value);
			}
		}

		private static string Attribute(string tag, string name)
		{
			Match match = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
			return match.Success ? HttpUtility.HtmlDecode(match.Groups[1].Value) : null;
		}

		/// <summary>What the applet's current view offered when it was last rendered (see Offer); nothing when it has not rendered.</summary>
		private static Dictionary<string, List<string>> Offers(VisualApplet applet)
		{
			Dictionary<string, List<string>> offered;
			return applet.Views.Count > 0 && applet.Offers.TryGetValue(applet.Views[applet.Views.Count - 1], out offered) ? offered : new Dictionary<string, List<string>>();
		}

		/// <summary>The posted fields that were offered.</summary>
		private static NameValueCollection Offered(Dictionary<string, List<string>> offered, NameValueCollection posted)
		{
			NameValueCollection form = new NameValueCollection();
			foreach (string name in posted.AllKeys)
			{
				List<string> values = null;
				foreach (string value in name != null && offered.TryGetValue(name, out values) ? posted.GetValues(name) : new string[0])
				{
					if (values == null || values.Contains(name == "__source" || name == "__args" ? posted["__call"] + "|" + value : value))
					{
						form.Add(name, value);
					}
				}
			}
			return form;
		}
		#endregion

		#region Binding
		/// <summary>The value a bind path ("CompListId.Property.Path") reaches; false when it reaches none.</summary>
		public static bool TryGetPath(VisualApplet applet, string bind, out object value)
		{
			int dot = bind.IndexOf('.');
			object component = applet.CompList.GetByID(dot < 0 ? bind : bind.Substring(0, dot));
			value = component;
			return component != null && (dot < 0 || TryGetValue(component, bind.Substring(dot + 1), out value));
		}

		/// <summary>The value a property path reaches from an object.</summary>
		public static bool TryGetValue(object target, string path, out object value)
		{
			value = target;
			if (string.IsNullOrEmpty(path))
			{
				return false;
			}
			foreach (string name in path.Split('.'))
			{
				PropertyInfo property = value == null ? null : ComponentMetadata.Property(value.GetType(), name);
				if (property == null)
				{
					value = null;
					return false;
				}
				value = property.GetValue(value, null);
			}
			return true;
		}

		/// <summary>Sets the property a bind path names.</summary>
		public static void SetPath(VisualApplet applet, string bind, object value)
		{
			int dot = bind.LastIndexOf('.');
			object target;
			if (dot < 0 || !TryGetPath(applet, bind.Substring(0, dot), out target) || target == null)
			{
				return;
			}
			PropertyInfo property = ComponentMetadata.Property(target.GetType(), bind.Substring(dot + 1));
			if (property != null && property.CanWrite)
			{
				try
				{
					property.SetValue(target, Converter.ChangeType(value, property.PropertyType), null);
				}
				catch (Exception exception) when (exception is FormatException || exception is OverflowException || exception is ArgumentException || exception is InvalidCastException)
				{
					applet.SetValidationMessage(bind, "The value is not valid.");
				}
			}
		}
		#endregion
	}
}
