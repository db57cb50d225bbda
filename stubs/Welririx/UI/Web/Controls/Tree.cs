// Stand-in for the framework: a tree whose nodes the applet sends as commands (add, reset,
// replace, delete, no more children). The nodes are kept in the applet's state and rendered as
// buttons: a click posts "expand", "select" or a context-menu method with the node id, which the
// request cycle puts into the tree's TreeSelectionState before calling the tree's handler.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace Welririx.UI.Web.Controls
{
	#region Nodes
	/// <summary>
	/// An entry of a node's context menu.
	/// </summary>
	public class MenuCommand
	{
		public MenuCommand(string text, string method)
		{
			Text = text;
			Method = method;
		}

		public string Text { get; set; }
		public string Method { get; set; }
		public int ViewAccessId { get; set; }
	}

	/// <summary>
	/// Context menu entries.
	/// </summary>
	public class MenuCommandCollection : List<MenuCommand>
	{
	}

	/// <summary>
	/// A node of a tree.
	/// </summary>
	public class TreeNodeWeb
	{
		/// <summary>A node declared in markup (NodeId, Text, Menu).</summary>
		public TreeNodeWeb() : this(null, null)
		{
		}

		public TreeNodeWeb(string nodeId, string text)
		{
			NodeId = nodeId;
			Text = text;
			ContextMenu = new MenuCommandCollection();
			Children = new List<TreeNodeWeb>();
		}

		public string NodeId { get; set; }
		public string Text { get; set; }
		public string IconUrl { get; set; }
		public bool IsInitiallyExpanded { get; set; }
		public MenuCommandCollection ContextMenu { get; private set; }
		public bool IsSortedByText { get; set; }

		/// <summary>The context menu as markup writes it: "Text:Method|Text:Method".</summary>
		public string Menu
		{
			get { return string.Join("|", ContextMenu.ConvertAll(c => c.Text + ":" + c.Method).ToArray()); }
			set
			{
				ContextMenu.Clear();
				foreach (string entry in value.Split('|'))
				{
					ContextMenu.Add(new MenuCommand(entry.Split(':')[0], entry.Split(':')[1]));
				}
			}
		}

		/// <summary>The children the applet has sent.</summary>
		public List<TreeNodeWeb> Children { get; private set; }

		/// <summary>True once the applet said the node has no (more) children.</summary>
		public bool NoMoreChildren { get; set; }
		public bool Expanded { get; set; }
	}

	/// <summary>
	/// What the user did in a tree: the node acted on.
	/// </summary>
	public class TreeSelectionState
	{
		public TreeSelectionState()
		{
			SelectedNodeIds = new List<string>();
		}

		public string ActionNodeId { get; set; }

		/// <summary>The nodes selected (the stand-in selects the node acted on).</summary>
		public List<string> SelectedNodeIds { get; private set; }
	}
	#endregion

	#region Commands
	/// <summary>
	/// A command that changes the nodes of a tree.
	/// </summary>
	public abstract class TreeCommand : Command
	{
		protected TreeCommand(string treeId, string nodeId)
		{
			TreeId = treeId;
			NodeId = nodeId;
		}

		public string TreeId { get; private set; }
		public string NodeId { get; private set; }

		/// <summary>Changes the tree's nodes; a page without the tree ignores the command, as a window without it would.</summary>
		public override string Apply(Page page, VisualApplet applet)
		{
			List<TreeNodeWeb> roots;
			if (!AppletHost.AllControls(page).Any(c => c is Tree && c.ID == TreeId))
			{
				return "";
			}
			if (!applet.Trees.TryGetValue(TreeId, out roots))
			{
				applet.Trees[TreeId] = roots = new List<TreeNodeWeb>();
			}
			Apply(roots);
			return "";
		}

		protected abstract void Apply(List<TreeNodeWeb> roots);

		/// <summary>The list that holds the node with the id; null if none does.</summary>
		protected static List<TreeNodeWeb> Owner(List<TreeNodeWeb> nodes, string nodeId)
		{
			foreach (TreeNodeWeb node in nodes)
			{
				if (node.NodeId == nodeId)
				{
					return nodes;
				}
				List<TreeNodeWeb> below = Owner(node.Children, nodeId);
				if (below != null)
				{
					return below;
				}
			}
			return null;
		}

		protected static TreeNodeWeb Find(List<TreeNodeWeb> nodes, string nodeId)
		{
			List<TreeNodeWeb> owner = Owner(nodes, nodeId);
			return owner == null ? null : owner.Find(n => n.NodeId == nodeId);
		}

		/// <summary>Puts a node into a list, in place of one with the same id.</summary>
		protected static void Put(List<TreeNodeWeb> nodes, TreeNodeWeb node)
		{
			int index = nodes.FindIndex(n => n.NodeId == node.NodeId);
			if (index >= 0)
			{
				nodes[index] = node;
			}
			else
			{
				nodes.Add(node);
			}
		}
	}

	public class CmdAddRootTreeNode : TreeCommand
	{
		private readonly TreeNodeWeb m_Node;

		public CmdAddRootTreeNode(string treeId, TreeNodeWeb node) : base(treeId, node.NodeId)
		{
			m_Node = node;
		}

		protected override void Apply(List<TreeNodeWeb> roots)
		{
			Put(roots, m_Node);
		}
	}

	public class CmdAddTreeNode : TreeCommand
	{
		private readonly TreeNodeWeb m_Node;

		public CmdAddTreeNode(string treeId, string parentId, TreeNodeWeb node, bool expandParent) : base(treeId, parentId)
		{
			m_Node = node;
		}

		public CmdAddTreeNode(string treeId, string parentId, TreeNodeWeb node) : this(treeId, parentId, node, true)
		{
		}

		protected override void Apply(List<TreeNodeWeb> roots)
		{
			TreeNodeWeb parent = Find(roots, NodeId);
			if (parent != null)
			{
				Put(parent.Children, m_Node);
				parent.Expanded = true;
			}
		}
	}

	public class CmdNoMoreTreeNodes : TreeCommand
	{
		public CmdNoMoreTreeNodes(string treeId, string nodeId) : base(treeId, nodeId)
		{
		}

		protected override void Apply(List<TreeNodeWeb> roots)
		{
			TreeNodeWeb node = Find(roots, NodeId);
			if (node != null)
			{
				node.NoMoreChildren = node.Children.Count == 0;
			}
		}
	}

	public class CmdResetNode : TreeCommand
	{
		public CmdResetNode(string treeId, string nodeId) : base(treeId, nodeId)
		{
		}

		protected override void Apply(List<TreeNodeWeb> roots)
		{
			TreeNodeWeb node = Find(roots, NodeId);
			if (node != null)
			{
				node.Children.Clear();
				node.NoMoreChildren = false;
			}
		}
	}

	public class CmdTreeDeleteNode : TreeCommand
	{
		public CmdTreeDeleteNode(string treeId, string nodeId) : base(treeId, nodeId)
		{
		}

		protected override void Apply(List<TreeNodeWeb> roots)
		{
			List<TreeNodeWeb> owner = Owner(roots, NodeId);
			if (owner != null)
			{
				owner.RemoveAll(n => n.NodeId == NodeId);
			}
		}
	}

	public class CmdTreeReplaceNode : TreeCommand
	{
		private readonly TreeNodeWeb m_Node;

		public CmdTreeReplaceNode(string treeId, string nodeId, TreeNodeWeb node) : base(treeId, nodeId)
		{
			m_Node = node;
		}

		protected override void Apply(List<TreeNodeWeb> roots)
		{
			List<TreeNodeWeb> owner = Owner(roots, NodeId);
			if (owner != null)
			{
				owner[owner.FindIndex(n => n.NodeId == NodeId)] = m_Node;
			}
		}
	}

	public class CmdAddTreeContextMenuCommands : TreeCommand
	{
		private readonly IEnumerable<MenuCommand> m_Commands;

		public CmdAddTreeContextMenuCommands(string treeId, string nodeId, bool replace, IEnumerable<MenuCommand> commands) : base(treeId, nodeId)
		{
			m_Commands = commands;
		}

		protected override void Apply(List<TreeNodeWeb> roots)
		{
			TreeNodeWeb node = Find(roots, NodeId);
			if (node != null)
			{
				node.ContextMenu.Clear();
				node.ContextMenu.AddRange(m_Commands);
			}
		}
	}
	#endregion

	#region Tree
	/// <summary>
	/// A tree. OnExpand names the applet method that loads a node's children, OnSelect the one a
	/// click on a node calls; both read the node from the tree's TreeSelectionState. The root
	/// nodes may be declared in markup (&lt;RootNodes&gt;&lt;wx:TreeNodeWeb .../&gt;&lt;/RootNodes&gt;).
	/// </summary>
	[ParseChildren(true), PersistChildren(false)]
	public class Tree : System.Web.UI.WebControls.Panel
	{
		private readonly List<TreeNodeWeb> m_RootNodes = new List<TreeNodeWeb>();

		/// <summary>The root nodes the view declares; the tree starts with them.</summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public List<TreeNodeWeb> RootNodes
		{
			get { return m_RootNodes; }
		}

		public string OnExpand { get; set; }
		public string OnSelect { get; set; }

		/// <summary>The nodes to render; the request cycle sets them from the applet's state.</summary>
		public List<TreeNodeWeb> Nodes { get; set; }

		protected override void RenderContents(HtmlTextWriter writer)
		{
			RenderNodes(writer, Nodes ?? new List<TreeNodeWeb>());
		}

		private void RenderNodes(HtmlTextWriter writer, List<TreeNodeWeb> nodes)
		{
			writer.Write("<ul>");
			foreach (TreeNodeWeb node in nodes)
			{
				string id = HttpUtility.HtmlAttributeEncode(node.NodeId);
				writer.Write("<li id=\"node_" + id + "\">");
				if (!node.NoMoreChildren)
				{
					writer.Write(Action("expand|" + node.NodeId, node.Expanded || node.IsInitiallyExpanded ? "-" : "+", "expand"));
				}
				writer.Write(Action("select|" + node.NodeId, node.Text, "node"));
				foreach (MenuCommand command in node.ContextMenu)
				{
					writer.Write(Action("menu|" + node.NodeId + "|" + command.Method, command.Text, "menu"));
				}
				if ((node.Expanded || node.IsInitiallyExpanded) && node.Children.Count > 0)
				{
					RenderNodes(writer, node.Children);
				}
				writer.Write("</li>");
			}
			writer.Write("</ul>");
		}

		private string Action(string value, string text, string cssClass)
		{
			return "<button type=\"submit\" class=\"" + cssClass + "\" name=\"" + UniqueID + "$act\" value=\"" + HttpUtility.HtmlAttributeEncode(value) + "\">" + HttpUtility.HtmlEncode(text) + "</button> ";
		}
	}
	#endregion
}
