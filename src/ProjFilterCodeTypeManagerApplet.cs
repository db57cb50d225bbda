/*
 * Manages filter code groups through a tree that is built on demand and a grid area whose contents
 * can be swapped. InitialLoad adds four category roots. Expanding a root lists its groups,
 * expanding a group adds two code leaves, and selecting a leaf makes LoadGrid load the matching
 * link collection and swap in its grid control. Node ids carry this structure as "CAT_" + index +
 * "Root", "GROUP_" + name + "¯" + type and "CODE_" + name + "¯" + subtype, and several handlers
 * parse names back out of them. SetDefaultValues has to run first, because the handlers fetch
 * their filter group or link collection from CompList by the IDs below. LoadGrid stores the
 * selected group's key in state, and the link add and delete handlers need it; group create and
 * modify pass the target node and mode to OnCreateGroupSave through state, and popups pass their
 * source control id through the session.
 */
namespace Welririx.CDR.Project
{
	using System;
	using System.Collections;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.Core.Data;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Events;
	using Welririx.UI.Web.Controls;

	/// <summary>
	/// Summary description for the ProjFilterCodeTypeManagerApplet applet
	/// </summary>
	public class ProjFilterCodeTypeManagerApplet : VisualApplet
	{
		/// <summary>
		/// CompList ID of the filter group component that group create, modify, save and delete all
		/// reuse. Loading a group by name into it replaces whatever that component held before.
		/// </summary>
		private const string m_GroupId = "FilterGroup";
		private const string m_AWGroupId = "AWFilterGroup";
		private const string m_WOGroupId = "WOFilterGroup";
		private const string m_RRGroupId = "RRFilterGroup";
		private const string m_IRGroupId = "IRFilterGroup";

		/// <summary>
		/// CompList IDs of the eight link collections. AddGridRows routes a grid by finding one of
		/// these strings anywhere in the grid's Bind, so each grid's Bind has to contain the exact
		/// ID of its collection.
		/// </summary>
		private const string m_ApplTypeGroupLinkColl = "ApplTypeGroupLinkCollection";
		private const string m_WorkTypeGroupLinkColl = "WorkTypeGroupLinkCollection";
		private const string m_ApplWorkGroupLinkColl = "ApplWorkGroupLinkCollection";
		private const string m_OccupancyTypeGroupLinkColl = "OccupancyTypeGroupLinkCollection";
		private const string m_ReviewTypeGroupLinkColl = "ReviewTypeGroupLinkCollection";
		private const string m_ReviewResultGroupLinkColl = "ReviewResultGroupLinkCollection";
		private const string m_InspectionTypeGroupLinkColl = "InspectionTypeGroupLinkCollection";
		private const string m_InspectionResultGroupLinkColl = "InspectionResultGroupLinkCollection";

		/// <summary>
		/// State key for the FilterGroupKey of the group picked in LoadGrid. Every link add and
		/// delete handler reads it as an int and shows "Cannot find selected group key" when it is
		/// absent. CloseGrid and CleanUpStateSettings remove it.
		/// </summary>
		private const string m_CurrentGroupKey = "CurrentGroupKey";

		/// <summary>
		/// Tree control id. Handlers read its TreeSelectionState to learn which node was acted on,
		/// and every tree command is sent to it.
		/// </summary>
		private const string m_treeId = "trFilterGroupTree";
		private const string m_cvGroupId = "ApplType";
		private const string m_cvTypeCollId = "CodeViolationTypeCollection";
		private const string m_inspCVGroupId = "InspectionTypeCodeViolationGroup";
		private const string m_revCVGroupId = "ReviewTypeCodeViolationGroup";
		private const string m_root_id = "";

		#region Public Applet Methods

		public ProjFilterCodeTypeManagerApplet() : base () 
		{
		}

		/// <summary>
		/// Return the full path to the view page to display the tree
		/// </summary>
		protected override string PageUrl
		{
			get	
			{
				// The tree page lives under the applet's PagePath. InitView shows it, and the
				// modal group form and grid controls are resolved against the same path.
				return this.PagePath + "/ProjFilterCodeTypeManagerTree.aspx";
			}
		}

		/// <summary>
		/// Contains the source Id to update after popup closed.  Needs to be instance specific for
		/// multiple instances being open at the same time.
		/// </summary>
		protected string SessionPopupSource
		{
			get
			{
				// The key is the applet instance id plus "_SOURCE", so instance "A1" gives
				// "A1_SOURCE" and two open instances keep separate popup sources. Popup openers
				// write the id of the control that launched them, and close handlers read it to
				// know which control receives the selected value.
				return VContext.InstanceId + "_SOURCE";
			}
		}


		/// <summary>
		/// Remove applet specific state variables from session.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			// Base cleanup runs first. Then the keys this applet writes are cleared: mode and
			// action node from group create and modify, the popup source, and the current group
			// key.
			base.CleanUpStateSettings();
			ClearStateValue("CurrentMode");
			ClearStateValue("ActionNodeId");
			ClearStateValue(SessionPopupSource);
			ClearStateValue(m_CurrentGroupKey);
			ClearStateValue("TypeKey");
			ClearStateValue("AddOrUpdate");
		}

		/// <summary>
		/// Create and set default values for all applet properties
		/// </summary>
		/// <returns>Success if no error occured
		/// Failure if an error occured</returns>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			// TypeKey is dropped before base defaults are set, so a fresh default pass starts
			// without it.
			ClearStateValue("TypeKey");
			try 	
			{
				// Components are created only when base defaults succeed. On failure the base
				// result is returned as it is.
				result = base.SetDefaultValues();
			
				// Success when nothing goes wrong
				if (result.IsSuccess)
				{  
					// Create the filter group components
					if (CompList.GetByID(m_GroupId) == null)
					{
						// Each component is created only when CompList lacks its ID, so a repeated
						// default pass keeps existing components and their loaded data. A null
						// from NewComponent leaves the ID missing, and handlers that fetch it
						// later report that it could not be loaded.
						IFilterGroup group = (IFilterGroup)ServerApplication.NewComponent("Welririx.CDR.Project.FilterGroup", null, CurrentUser);
						if (group != null)
						{
							CompList.Add(group, m_GroupId);
						}
					}

					if (CompList.GetByID(m_AWGroupId) == null)
					{
						IFilterGroup group = (IFilterGroup)ServerApplication.NewComponent("Welririx.CDR.Project.FilterGroup", null, CurrentUser);
						if (group != null)
						{
							CompList.Add(group, m_AWGroupId);
						}
					}

					if (CompList.GetByID(m_WOGroupId) == null)
					{
						IFilterGroup group = (IFilterGroup)ServerApplication.NewComponent("Welririx.CDR.Project.FilterGroup", null, CurrentUser);
						if (group != null)
						{
							CompList.Add(group, m_WOGroupId);
						}
					}

					if (CompList.GetByID(m_RRGroupId) == null)
					{
						IFilterGroup group = (IFilterGroup)ServerApplication.NewComponent("Welririx.CDR.Project.FilterGroup", null, CurrentUser);
						if (group != null)
						{
							CompList.Add(group, m_RRGroupId);
						}
					}

					if (CompList.GetByID(m_IRGroupId) == null)
					{
						IFilterGroup group = (IFilterGroup)ServerApplication.NewComponent("Welririx.CDR.Project.FilterGroup", null, CurrentUser);
						if (group != null)
						{
							CompList.Add(group, m_IRGroupId);
						}
					}

			
					// Create an instance of the ApplTypeGroupLinkCollection component
					if (CompList.GetByID(m_ApplTypeGroupLinkColl) == null)
					{
						// Link collections are added empty. LoadGrid clears and loads the one that
						// matches the selected code node, and the add and delete handlers edit and
						// reload it.
						IApplTypeGroupLinkCollection link = (IApplTypeGroupLinkCollection)ServerApplication.NewComponent("Welririx.CDR.Project.ApplTypeGroupLinkCollection", null, CurrentUser);
						if (link != null)
						{
							CompList.Add(link, m_ApplTypeGroupLinkColl);
						}
					}

					// Create an instance of the ApplWorkGroupLinkCollection component
					if (CompList.GetByID(m_ApplWorkGroupLinkColl) == null)
					{
						IApplWorkGroupLinkCollection link = (IApplWorkGroupLinkCollection)ServerApplication.NewComponent("Welririx.CDR.Project.ApplWorkGroupLinkCollection", null, CurrentUser);
						if (link != null)
						{
							CompList.Add(link, m_ApplWorkGroupLinkColl);
						}
					}

					// Create an instance of the WorkTypeGroupLinkCollection component
					if (CompList.GetByID(m_WorkTypeGroupLinkColl) == null)
					{
						IWorkTypeGroupLinkCollection link = (IWorkTypeGroupLinkCollection)ServerApplication.NewComponent("Welririx.CDR.Project.WorkTypeGroupLinkCollection", null, CurrentUser);
						if (link != null)
						{
							CompList.Add(link, m_WorkTypeGroupLinkColl);
						}
					}

					// Create an instance of the OccupancyTypeGroupLinkCollection component
					if (CompList.GetByID(m_OccupancyTypeGroupLinkColl) == null)
					{
						IOccupancyTypeGroupLinkCollection link = (IOccupancyTypeGroupLinkCollection)ServerApplication.NewComponent("Welririx.CDR.Project.OccupancyTypeGroupLinkCollection", null, CurrentUser);
						if (link != null)
						{
							CompList.Add(link, m_OccupancyTypeGroupLinkColl);
						}
					}

					// Create an instance of the ReviewTypeGroupLinkCollection component
					if (CompList.GetByID(m_ReviewTypeGroupLinkColl) == null)
					{
						IReviewTypeGroupLinkCollection link = (IReviewTypeGroupLinkCollection)ServerApplication.NewComponent("Welririx.CDR.Project.ReviewTypeGroupLinkCollection", null, CurrentUser);
						if (link != null)
						{
							CompList.Add(link, m_ReviewTypeGroupLinkColl);
						}
					}

					// Create an instance of the ReviewResultGroupLinkCollection component
					if (CompList.GetByID(m_ReviewResultGroupLinkColl) == null)
					{
						IReviewResultGroupLinkCollection link = (IReviewResultGroupLinkCollection)ServerApplication.NewComponent("Welririx.CDR.Project.ReviewResultGroupLinkCollection", null, CurrentUser);
						if (link != null)
						{
							CompList.Add(link, m_ReviewResultGroupLinkColl);
						}
					}

					// Create an instance of the InspectionTypeGroupLinkCollection component
					if (CompList.GetByID(m_InspectionTypeGroupLinkColl) == null)
					{
						IInspectionTypeGroupLinkCollection link = (IInspectionTypeGroupLinkCollection)ServerApplication.NewComponent("Welririx.CDR.Project.InspectionTypeGroupLinkCollection", null, CurrentUser);
						if (link != null)
						{
							CompList.Add(link, m_InspectionTypeGroupLinkColl);
						}
					}

					// Create an instance of the InspectionResultGroupLinkCollection component
					if (CompList.GetByID(m_InspectionResultGroupLinkColl) == null)
					{
						IInspectionResultGroupLinkCollection link = (IInspectionResultGroupLinkCollection)ServerApplication.NewComponent("Welririx.CDR.Project.InspectionResultGroupLinkCollection", null, CurrentUser);
						if (link != null)
						{
							CompList.Add(link, m_InspectionResultGroupLinkColl);
						}
					}
				}
			}
			catch (Exception e)
			{
				// An exception is shown to the user and not rethrown. The returned result is
				// whatever was last assigned before the throw.
				OpenErrorBox(e);
			}
			return result;
		}


		/// <summary>
		/// Called to show the tree for this applet
		/// </summary>
		/// <returns>Success</returns>
		public override Result InitView()
		{
			// Shows the tree page. The tree content itself is queued by InitialLoad and
			// LoadChildren.
			return SetViewPage(PageUrl);
		}

		/// <summary>
		/// Performs the first load of the form before it is displayed
		/// </summary>
		/// <returns></returns>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			try
			{
				// Results are combined with +=, and the later roots are still attempted after one
				// fails. The roots are queued in this order: AW, WO, RR, IR.
				result = base.InitialLoad();
				result += InitialFilterGroup("AW", "Work Group", "none");
				result += InitialFilterGroup("WO", "Occupancy Group", "none");
				result += InitialFilterGroup("RR", "Review - Result", "none");
				result += InitialFilterGroup("IR", "Inspection - Result", "none");
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}

		/// <summary>
		/// Adds one category root and decides whether it can expand. The root id is ROOT_PREFIX +
		/// index + "Root", so "AW" gives "CAT_AWRoot"; LoadChildren, LoadCategoryNode and
		/// OnCreateGroupSave all parse that form. The groups loaded here only decide whether the
		/// root can expand. LoadCategoryNode adds the group nodes themselves when the root is
		/// expanded.
		/// </summary>
		protected Result InitialFilterGroup(string RootNodeTextIndex, string DisplayText, string imageFile)
		{
			Result result = Result.Success;

			const string ROOT_PREFIX = "CAT_";

			// create root nodes
			TreeNodeWeb nod = new TreeNodeWeb(ROOT_PREFIX + RootNodeTextIndex + "Root", DisplayText);
			nod.IconUrl = "none";
			// Roots start collapsed, and their children are fetched on demand through MakeTree.
			nod.IsInitiallyExpanded = false;

			// Category roots carry this menu item, so the ActionNodeId that OnCreateGroup saves is
			// a CAT_ id. OnCreateGroupSave turns its prefix into the group type.
			MenuCommand cmd = new MenuCommand("Create a group", "OnCreateGroup");
			nod.ContextMenu.Add(cmd);

			result += (Page.AddCommand(new CmdAddRootTreeNode(m_treeId, nod)));

			IFilterGroupCollection groupColl = (IFilterGroupCollection)NewComponent("Welririx.CDR.Project.FilterGroupCollection", CurrentUser);
			if (groupColl != null)
			{
				DBOperativeCollection opColl = new DBOperativeCollection();

				// The index picks the GroupType filter. An index other than these four adds no
				// filter at all.
				if (RootNodeTextIndex == "AW")
				{
					opColl.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.ApplTypeAndWorkTypeGroup));
				}
				else if (RootNodeTextIndex == "WO")
				{
					opColl.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.WorkTypeOccTypeGroup));
				}
				else if (RootNodeTextIndex == "IR")
				{
					opColl.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.InspectionTypeAndResultGroup));
				}
				else if (RootNodeTextIndex == "RR")
				{
					opColl.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.ReviewTypeAndResultGroup));
				}

				// This assignment replaces the result built up from AddCommand, so when the
				// collection is created the method returns the outcome of the load.
				result = groupColl.Load(opColl);


				// When no groups match, the root is marked as having no children, so it shows no
				// expander.
				if (result.IsSuccess && result.IsNoDataFound)
				{
					Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, nod.NodeId));
				}
			}

			return result;
		}


		#endregion

		#region Public Event Handlers
		/// <summary>
		/// Opens the review result code popup for the control that was clicked. The control id goes
		/// to the session under SessionPopupSource, and the control's current text is preset as the
		/// Code of the ReviewResult passed to the popup. OnResultPopupClosed later writes the
		/// chosen key back into that control.
		/// </summary>
		public Result OnReviewResPopup()
		{
			Result result = Result.Success;

			VContext.Session[SessionPopupSource] = VContext.SourceID;
			string code = (string) GetControlValue(VContext.SourceID);
			IReviewResult rt = (IReviewResult) NewComponent("Welririx.CDR.Project.ReviewResult");
			rt.Code = code;

			result = CallChildApplet("Welririx.CDR.Project.ProjReviewResultCodePopupApplet", new EventDelegate(OnResultPopupClosed), rt);

			return result;
		}

		/// <summary>
		/// Works the same way as OnReviewResPopup, for inspection results, and shares
		/// OnResultPopupClosed as its close handler.
		/// </summary>
		public Result OnInspectionResPopup()
		{
			Result result = Result.Success;

			VContext.Session[SessionPopupSource] = VContext.SourceID;
			string code = (string) GetControlValue(VContext.SourceID);
			IInspectionResult rt = (IInspectionResult) NewComponent("Welririx.CDR.Project.InspectionResult");
			rt.Code = code;

			result = CallChildApplet("Welririx.CDR.Project.ProjInspectionResultCodePopupApplet", new EventDelegate(OnResultPopupClosed), rt);

			return result;
		}

		/// <summary>
		/// Performed when the Lookup is closed
		/// </summary>
		/// <param name="info">An array containing 1 element, the grid state</param>
		/// <returns>The result of the event</returns>
		public Result OnResultPopupClosed(params object[] info) 
		{
			// Writes the popup's selected key into the control that opened it. Nothing happens
			// unless the first argument is a GridState and a source id is stored. The key is
			// removed before the value is set, so a later close cannot reuse it. If the popup
			// returns no selected key, the control keeps its value and the result stays Success.
			Result result = Result.Success;
			if (info != null 
				&& info.Length > 0 
				&& info[0] is GridState 
				&& VContext.Session[SessionPopupSource] != null)
			{
				string instance = (string) VContext.Session[SessionPopupSource];
				VContext.Session.Remove(SessionPopupSource);

				GridState grid = (GridState)info[0];
				if (grid.SelectedKey != null) 
				{
					result = SetControlValue(instance, Converter.CastToString(grid.SelectedKey));
				}
			}
			return result;
		}

		/// <summary>
		/// Used by AddControlRows - adds rows from the grid to the component list
		/// </summary>
		/// <param name="grid">The state of the grid</param>
		/// <returns>The result of the event</returns>
		protected override Result AddGridRows(Welririx.UI.Web.Controls.GridState grid)
		{
			// Dispatches to the add handler whose collection ID appears in grid.Bind. The checks
			// are independent, not else-if, so a Bind that holds several IDs runs several handlers
			// and the last one's result is returned. A Bind that matches none returns Success.
			Result result = Result.Success;
			if (grid.Bind.IndexOf(m_ApplTypeGroupLinkColl) > -1)
			{
				result = AddApplTypeGroupLinkGridRow(grid);
			}
			if (grid.Bind.IndexOf(m_WorkTypeGroupLinkColl) > -1)
			{
				result = AddWorkTypeGroupLinkGridRow(grid);
			}
			if (grid.Bind.IndexOf(m_ApplWorkGroupLinkColl) > -1)
			{
				result = AddApplWorkGroupLinkGridRow(grid);
			}
			if (grid.Bind.IndexOf(m_OccupancyTypeGroupLinkColl) > -1)
			{
				result = AddOccupancyTypeGroupLinkGridRow(grid);
			}
			// The inspection type and review type handlers take rows from this grid's
			// SelectedRows. The other handlers read AddedRows from the grid control they look up
			// themselves.
			if (grid.Bind.IndexOf(m_InspectionTypeGroupLinkColl) > -1)
			{
				result = AddInspectionTypeGroupLinkGridRow(grid);
			}
			if (grid.Bind.IndexOf(m_InspectionResultGroupLinkColl) > -1)
			{
				result = AddInspectionResultGroupLinkGridRow(grid);
			}
			if (grid.Bind.IndexOf(m_ReviewTypeGroupLinkColl) > -1)
			{
				result = AddReviewTypeGroupLinkGridRow(grid);
			}
			if (grid.Bind.IndexOf(m_ReviewResultGroupLinkColl) > -1)
			{
				result = AddReviewResultGroupLinkGridRow(grid);
			}
			return result;
		}

		/// <summary>
		/// Performed when a new group is selected
		/// </summary>
		public void LoadGrid()
		{
			// Code leaves load a grid for their group and subtype. Category and group nodes close
			// the grid instead. A missing tree selection does nothing.
			try
			{
				Result result = Result.Success;

				// Get the selected node in the tree
				TreeSelectionState treeState = GetControlValue(m_treeId) as TreeSelectionState;
				if (treeState != null)
				{
					string nodeId = treeState.ActionNodeId;
					// Only load for a code, not a category node
					if (nodeId.StartsWith("CODE_"))
					{
						// The group name lies between the "CODE_" prefix and the first ¯. For
						// "CODE_Fire¯WorkTypeAW" the ¯ is at index 9, which gives Substring(5, 4)
						// = "Fire". A name that contains ¯ would be cut at its first ¯.
						string name = nodeId.Substring(5, nodeId.IndexOf("¯")-5);
						IFilterGroup group = (IFilterGroup)NewComponent("Welririx.CDR.Project.FilterGroup", CurrentUser);
						if (group != null)
						{
							group.Name = name;
							// The group is looked up by name to obtain its key. An unknown name
							// shows "Invalid Group Name." and leaves the stored key unchanged.
							result = group.LoadByID();
							if (result.IsSuccess && !result.IsNoDataFound)
							{
								// The key is stored before the branch is chosen, so the add and
								// delete handlers act on this group even when a blank view is
								// shown.
								SaveStateValue(m_CurrentGroupKey, group.FilterGroupKey);


								// The node id suffix picks the code list, matching the leaves that
								// LoadGroupNode creates. ApplicationTypeAW and WorkTypeAW belong
								// to AW groups, WorkTypeWO and OccupancyTypeWO to WO groups,
								// InspectionTypeIR and ResultIR to IR groups, and ReviewTypeRR and
								// ResultRR to RR groups.
								DBOperativeCollection opColl = new DBOperativeCollection();
								if (nodeId.EndsWith("¯ApplicationTypeAW"))
								{
									IApplTypeGroupLinkCollection link = (IApplTypeGroupLinkCollection)CompList.GetByID(m_ApplTypeGroupLinkColl);
									if (link != null)
									{
										// The shared collection is cleared before loading so rows
										// from the group shown before do not remain. It is then
										// filtered by group name, and the grid control is swapped
										// into the uccFilterCodeType area.
										link.Clear();

										opColl.Add(new IDOperativeByCommonID("CDR.Project", "ApplTypeGroupLink.FilterGroup.Name", Welririx.Core.Data.ComparisonOperator.Equal, name));
										link.Load(opColl);

										SwapView("uccFilterCodeType", PagePath + "/ProjApplTypeGroupGrid.ascx");
									}
									else
									{
										OpenMessageBox("Unable to load ApplTypeGroupLinkCollection into the grid.");
									}
								}
								else if (nodeId.EndsWith("¯WorkTypeAW"))
								{
									// A group with ShowAllCode set shows a blank message control
									// here instead of a work type grid. The same rule applies to
									// occupancy types and to both result lists, but not to
									// application, inspection or review types.
									if (!group.ShowAllCode)
									{
										IWorkTypeGroupLinkCollection link = (IWorkTypeGroupLinkCollection)CompList.GetByID(m_WorkTypeGroupLinkColl);
										if (link != null)
										{
											link.Clear();
											opColl.Add(new IDOperativeByCommonID("CDR.Project", "WorkTypeGroupLink.FilterGroup.Name", Welririx.Core.Data.ComparisonOperator.Equal, name));
											link.Load(opColl);

											SwapView("uccFilterCodeType", PagePath + "/ProjWorkTypeGroupGrid.ascx");
										}
										else
										{
											OpenMessageBox("Unable to load WorkTypeGroupLinkCollection into the grid.");
										}
									}
									else
									{
										SwapView("uccFilterCodeType", PagePath + "/ProjBlankMsg.ascx");
									}
								}
								else if (nodeId.EndsWith("¯WorkTypeWO"))
								{
									IApplWorkGroupLinkCollection link = (IApplWorkGroupLinkCollection)CompList.GetByID(m_ApplWorkGroupLinkColl);
									if (link != null)
									{
										link.Clear();
										// For work-occupancy links the selected WO group is the
										// WorkOccGroup side, so the filter matches on
										// WorkOccGroup.Name and the rows list the AW groups linked
										// to it.
										opColl.Add(new IDOperativeByCommonID("CDR.Project", "ApplWorkGroupLink.WorkOccGroup.Name", Welririx.Core.Data.ComparisonOperator.Equal, name));
										link.Load(opColl);

										SwapView("uccFilterCodeType", PagePath + "/ProjApplWorkGroupGrid.ascx");
									}
									else
									{
										OpenMessageBox("Unable to load ApplWorkGroupLinkCollection into the grid.");
									}
								}
								else if (nodeId.EndsWith("¯OccupancyTypeWO"))
								{
									if (!group.ShowAllCode)
									{
										IOccupancyTypeGroupLinkCollection link = (IOccupancyTypeGroupLinkCollection)CompList.GetByID(m_OccupancyTypeGroupLinkColl);
										if (link != null)
										{
											link.Clear();
											opColl.Add(new IDOperativeByCommonID("CDR.Project", "OccupancyTypeGroupLink.FilterGroup.Name", Welririx.Core.Data.ComparisonOperator.Equal, name));
											link.Load(opColl);

											SwapView("uccFilterCodeType", PagePath + "/ProjOccupancyTypeGroupGrid.ascx");
										}
										else
										{
											OpenMessageBox("Unable to load OccupancyTypeGroupLinkCollection into the grid.");
										}
									}
									else
									{
										SwapView("uccFilterCodeType", PagePath + "/ProjBlankMsg.ascx");
									}
								}
								else if (nodeId.EndsWith("¯InspectionTypeIR"))
								{
									IInspectionTypeGroupLinkCollection link = (IInspectionTypeGroupLinkCollection)CompList.GetByID(m_InspectionTypeGroupLinkColl);
									if (link != null)
									{
										link.Clear();
										opColl.Add(new IDOperativeByCommonID("CDR.Project", "InspectionTypeGroupLink.FilterGroup.Name", Welririx.Core.Data.ComparisonOperator.Equal, name));
										link.Load(opColl);

										SwapView("uccFilterCodeType", PagePath + "/ProjInspectionTypeGroupGrid.ascx");
									}
									else
									{
										OpenMessageBox("Unable to load InspectionTypeGroupLinkCollection into the grid.");
									}
								}
								else if (nodeId.EndsWith("¯ResultIR"))
								{
									if (!group.ShowAllCode)
									{
										IInspectionResultGroupLinkCollection link = (IInspectionResultGroupLinkCollection)CompList.GetByID(m_InspectionResultGroupLinkColl);
										if (link != null)
										{
											link.Clear();
											opColl.Add(new IDOperativeByCommonID("CDR.Project", "InspectionResultGroupLink.FilterGroup.Name", Welririx.Core.Data.ComparisonOperator.Equal, name));
											link.Load(opColl);

											SwapView("uccFilterCodeType", PagePath + "/ProjInspectionResultGroupGrid.ascx");
										}
										else
										{
											OpenMessageBox("Unable to load InspectionResultGroupLinkCollection into the grid.");
										}
									}
									else
									{
										SwapView("uccFilterCodeType", PagePath + "/ProjBlankMsg.ascx");
									}
								}

								else if (nodeId.EndsWith("¯ReviewTypeRR"))
								{
									IReviewTypeGroupLinkCollection link = (IReviewTypeGroupLinkCollection)CompList.GetByID(m_ReviewTypeGroupLinkColl);
									if (link != null)
									{
										link.Clear();
										opColl.Add(new IDOperativeByCommonID("CDR.Project", "ReviewTypeGroupLink.FilterGroup.Name", Welririx.Core.Data.ComparisonOperator.Equal, name));
										link.Load(opColl);

										SwapView("uccFilterCodeType", PagePath + "/ProjReviewTypeGroupGrid.ascx");
									}
									else
									{
										OpenMessageBox("Unable to load ReviewTypeGroupLinkCollection into the grid.");
									}
								}
								else if (nodeId.EndsWith("¯ResultRR"))
								{
									if (!group.ShowAllCode)
									{
										IReviewResultGroupLinkCollection link = (IReviewResultGroupLinkCollection)CompList.GetByID(m_ReviewResultGroupLinkColl);
										if (link != null)
										{
											link.Clear();
											opColl.Add(new IDOperativeByCommonID("CDR.Project", "ReviewResultGroupLink.FilterGroup.Name", Welririx.Core.Data.ComparisonOperator.Equal, name));
											link.Load(opColl);

											SwapView("uccFilterCodeType", PagePath + "/ProjReviewResultGroupGrid.ascx");
										}
										else
										{
											OpenMessageBox("Unable to load ReviewResultGroupLinkCollection into the grid.");
										}
									}
									else
									{
										SwapView("uccFilterCodeType", PagePath + "/ProjBlankMsg.ascx");
									}
								}
							}
							else
							{
								OpenMessageBox("Invalid Group Name.");
							}
						}
						else
						{
							OpenMessageBox("Unable to create filter group component.");
						}
					}
					else
					{
						// Category and group nodes have no grid, so the current group key is
						// cleared and the grid area is emptied.
						CloseGrid();
					}
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
		}

		/// <summary>
		/// Called when the popup search applet is called for filter group
		/// </summary>
		/// <returns>The Result object</returns>
		public Result OnWorkGroupPopup()
		{
			// Opens the work group search popup with the module name as its argument. It stores
			// the source control so WorkGroupPopupClosed can fill it.
			Result result = Result.Success;
			object[] args = { "CDR.Project" };
			VContext.Session[SessionPopupSource] = VContext.SourceID;
			result = CallChildApplet("Welririx.CDR.WorkGroupSearchPopupApplet", new EventDelegate(WorkGroupPopupClosed),  args);
			return result;
		}
	
		/// <summary>
		/// Performed when the WorkGroup Lookup is closed
		/// </summary>
		/// <param name="info">An array containing 1 element, the grid state</param>
		/// <returns>The result of the event</returns>
		public Result WorkGroupPopupClosed(params object[] info) 
		{
			// The stored source id is read and removed, and the chosen key, if there is one, is
			// written into that control as text. Focus is queued on the control whether or not a
			// key was chosen. The AddCommand result is the one returned.
			Result result = Result.Success;
			if (info != null 
				&& info.Length > 0 
				&& info[0] is GridState)
			{
				string instance = (string) VContext.Session[SessionPopupSource];
				VContext.Session.Remove(SessionPopupSource);
				GridState grid = (GridState) info[0];
				if (grid.SelectedKey != null)
				{
					SetControlValue(instance, grid.SelectedKey.ToString());
				}
				result = Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetFocus(instance));
			}
			return result;
		}
        
		/// <summary>
		/// Event called when 'Delete' menu item is selected - ask user to confirm delete
		/// </summary>
		/// <returns>Success if no error occured
		/// Failure if an error occured</returns> 
		public Result OnDeleteGroup()
		{	
			// Only asks for confirmation. The Yes/No answer goes to OnConfirmDeleteGroup, which
			// does the work.
			Result result = Result.Success;
			result = OpenMessageBox("Do you want to remove this group?", CmdShowMessageBox.MessageBoxType.QuestionYesNo,
				new EventDelegate(OnConfirmDeleteGroup),  
				new CmdShowMessageBox.MessageBoxButton[]{CmdShowMessageBox.MessageBoxButton.Yes, CmdShowMessageBox.MessageBoxButton.No});
			return result;
		}
		
		/// <summary>
		/// Event called when the user confirms that a group is to be deleted
		/// </summary>
		/// <returns>Success if no error occured
		/// Failure if an error occured</returns>
		public Result OnConfirmDeleteGroup(params object[] obj)
		{	
			Result result = Result.Success;
			try
			{
				// The message box passes the pressed button as the first argument. Only the exact
				// text "Yes" goes on; any other answer returns Success and changes nothing.
				if (obj.Length > 0 && Converter.CastToString(obj[0]).Equals("Yes"))
				{	IFilterGroup group = (IFilterGroup)CompList.GetByID(m_GroupId);
					if (group != null)
					{
						// Get the selected node in the tree
						TreeSelectionState treeState = GetControlValue(m_treeId) as TreeSelectionState;
						if (treeState != null)
						{
							string nodeId = treeState.ActionNodeId;
							// Strip the "GROUP_" prefix and the type suffix to get the group name
							string name = nodeId.Substring(6, nodeId.IndexOf("¯")-6);
							// ActionNodeId is a group node id here. For "GROUP_Fire¯AW" the ¯ is
							// at index 10, so Substring(6, 4) gives "Fire".
							group.Name = name;
							// The group is loaded into the shared m_GroupId component, which
							// replaces whatever an earlier create or modify left there.
							result = group.LoadByID();
							if (result.IsSuccess && !result.IsNoDataFound)
							{
								// The category root id is rebuilt from the group type so the
								// category can be reloaded after the delete. A type outside these
								// four matches no root, and then no category is reloaded.
								String cat = "";
								if (group.GroupType == CDRFilterCodeGroupType.ApplTypeAndWorkTypeGroup)
								{
									cat = "CAT_AWRoot";
								}
								else if (group.GroupType == CDRFilterCodeGroupType.WorkTypeOccTypeGroup)
								{
									cat = "CAT_WORoot";
								}
								else if (group.GroupType == CDRFilterCodeGroupType.InspectionTypeAndResultGroup)
								{
									cat = "CAT_IRRoot";
								}
								else if (group.GroupType == CDRFilterCodeGroupType.ReviewTypeAndResultGroup)
								{
									cat = "CAT_RRRoot";
								}

								// Deletion needs both relationship lists to be empty. When both
								// are non-empty, the work-occupancy message is shown because it is
								// checked first.
								if (group.ApplWorkRelationships.Count == 0 && group.WorkOccRelationships.Count == 0)
								{
									result = group.Delete();
									if (result.IsSuccess)
									{
										// After a successful delete the category is reloaded,
										// which resets its children. The grid is closed because
										// its group no longer exists.
										LoadChildren(cat);
										CloseGrid();
									}
								}
								else
								{
									string msg = "";
									if (group.WorkOccRelationships.Count > 0)
									{
										msg = "This group is being used by Work-Occupancy Type. Remove it before deleting this group.";
									}
									else
									{
										msg = "Remove ApplicationType-WorkType Group link before deleting this group.";
									}
									OpenMessageBox(msg);
								}
							}
							else
							{
								OpenMessageBox("Cannot load selected group.");
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}
		
		/// <summary>
		/// Event called when 'Modify' menu item is selected - load and prepare for editing
		/// </summary>
		/// <returns>Success if no error occured
		/// Failure if an error occured</returns>
		public Result OnModifyGroup()
		{	
			// Loads the selected group into the shared component that the modal form edits, then
			// opens that form in UPDATE mode. A group that cannot be found by its parsed name
			// shows "Cannot load selected group." and opens no form.
			Result result = Result.Success;
			try
			{
				IFilterGroup group = (IFilterGroup)CompList.GetByID(m_GroupId);
				if (group != null)
				{
					// Get the selected node in the tree
					TreeSelectionState treeState = GetControlValue(m_treeId) as TreeSelectionState;
					if (treeState != null)
					{
						string nodeId = treeState.ActionNodeId;
						// Strip the "GROUP_" prefix and the type suffix to get the group name
						string name = nodeId.Substring(6, nodeId.IndexOf("¯")-6);
						group.Name = name;
						result = group.LoadByID();

						if (result.IsSuccess && !result.IsNoDataFound)
						{
							String cat = "";
							if (group.GroupType == CDRFilterCodeGroupType.ApplTypeAndWorkTypeGroup)
							{
								cat = "CAT_AWRoot";
							}
							else if (group.GroupType == CDRFilterCodeGroupType.WorkTypeOccTypeGroup)
							{
								cat = "CAT_WORoot";
							}
							else if (group.GroupType == CDRFilterCodeGroupType.InspectionTypeAndResultGroup)
							{
								cat = "CAT_IRRoot";
							}
							else if (group.GroupType == CDRFilterCodeGroupType.ReviewTypeAndResultGroup)
							{
								cat = "CAT_RRRoot";
							}

							// ActionNodeId is set to the category root and not the group node.
							// OnCreateGroupSave passes it to LoadChildren, and reloading the
							// category is what redraws a renamed group.
							SaveStateValue("ActionNodeId", cat);
							SaveStateValue("CurrentMode", "UPDATE");
							// This is a modal window of 450 by 286 showing the group form.
							// OnCreateGroupSave reads the two state values set just above.
							result = OpenModalWindow(PagePath + "/ProjFilterCodeManagerFilterGroup.aspx", 450, 286, "Modify a Filter Group");
						}
						else
						{
							OpenMessageBox("Cannot load selected group.");
						}
					}
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}
		
		/// <summary>
		/// Event called when 'Close' button is selected - calls CloseView to close the form
		/// </summary>
		/// <returns>Success if no error occured
		/// Failure if an error occured</returns>
		public Result OnFilterSetupClosed()
		{	
			// Reset component list
			CompList.Clear();
			// CompList.Clear drops every component created by SetDefaultValues, so the group and
			// link collections have to be created again before they are used.
			return CloseView();
		}
		
		/// <summary>
		/// Event called when the 'New' menu command is selected - opens the edit applet
		/// </summary>
		/// <returns>Success if no error occured
		/// Failure if an error occured</returns>
		public Result OnCreateGroup()
		{	
			// The clicked node is saved as ActionNodeId with mode ADD. The click comes from a
			// category root's menu, so the id is a CAT_ root such as "CAT_WORoot".
			Result result = Result.Success;
			try
			{
				IFilterGroup group = (IFilterGroup)CompList.GetByID(m_GroupId);
				if (group != null)
				{
					// Clear the component each time the edit form is opened - don't want 
					// values from a previous add or update
					group.Clear();
					// Get the selected node in the tree
					TreeSelectionState treeState = GetControlValue(m_treeId) as TreeSelectionState;
					if (treeState != null)
					{
						string nodeId = treeState.ActionNodeId;
						SaveStateValue("ActionNodeId", nodeId);
						SaveStateValue("CurrentMode", "ADD");
						// This is the same 450 by 286 modal form that OnModifyGroup opens, here in
						// ADD mode.
						result = OpenModalWindow(PagePath + "/ProjFilterCodeManagerFilterGroup.aspx", 450, 286, "Create a Filter Group");
					}
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}
		

		/// <summary>
		/// Event called when the 'Button1 Save' button is clicked - saves data to database
		/// </summary>
		/// <returns>Success if no error occured
		/// Failure if an error occured</returns>
		public Result OnCreateGroupSave()
		{	
			// Saves the modal form for both create and update, choosing by the CurrentMode state.
			// A second FilterGroup component looks up the entered name, so the check for
			// duplicates does not overwrite the group being edited.
			Result result = Result.Success;
			try
			{
				IFilterGroup group = (IFilterGroup)CompList.GetByID(m_GroupId);
				if (group != null)
				{
					if (ValidatePageControls())
					{
						//Assign the common field(s)
						string nodeId = (string)GetStateValue("ActionNodeId");
						// CurrentMode is expected to be set by OnCreateGroup or OnModifyGroup.
						// When it is missing, oper is null and ToUpper throws, which the catch
						// reports.
						string oper = (string)GetStateValue("CurrentMode");
						IFilterGroup existing = (IFilterGroup)NewComponent("Welririx.CDR.Project.FilterGroup", CurrentUser);
						if (existing != null)
						{
							existing.Name = group.Name;
							result = existing.LoadByID();
														
							// Perform the Add or Update
							if (oper.ToUpper() == "ADD")
							{
								// ADD goes on only when no group with that name exists. A name
								// that is found sets "Duplicate group name found." on ebGroupName,
								// and the modal is not closed.
								if (result.IsSuccess && result.IsNoDataFound)
								{
									// The group type comes from the category root that
									// OnCreateGroup saved, so "CAT_IRRoot" gives
									// InspectionTypeAndResultGroup. An id that matches none leaves
									// GroupType as it was after Clear.
									if (nodeId.StartsWith("CAT_AWRoot"))
									{
										group.GroupType = CDRFilterCodeGroupType.ApplTypeAndWorkTypeGroup;
									}
									else if (nodeId.StartsWith("CAT_WORoot"))
									{
										group.GroupType = CDRFilterCodeGroupType.WorkTypeOccTypeGroup;
									}
									else if (nodeId.StartsWith("CAT_IRRoot"))
									{
										group.GroupType = CDRFilterCodeGroupType.InspectionTypeAndResultGroup;
									}
									else if (nodeId.StartsWith("CAT_RRRoot"))
									{
										group.GroupType = CDRFilterCodeGroupType.ReviewTypeAndResultGroup;
									}

									result = group.Add();
									if (result.IsSuccess)
									{
										// Closing the modal calls LoadChildren with the saved node
										// id, so the category gains the new group. The component
										// is then cleared for the next add.
										result = CloseModalView("LoadChildren", new object[]{nodeId});
										group.Clear();
									}
								}
								else if (!result.IsNoDataFound)
								{
									SetValidationMessage("ebGroupName",  "Duplicate group name found.");
								}
							}
							else if (oper.ToUpper() == "UPDATE")
							{
								// UPDATE is allowed when the name is free or belongs to this same
								// group. For example, renaming group key 7 from "A" to "B"
								// succeeds if no "B" exists, and saving "A" unchanged also
								// succeeds because the found key is 7. If "B" exists with key 9,
								// the duplicate message is set.
								if (result.IsSuccess && (result.IsNoDataFound || (!result.IsNoDataFound && existing.FilterGroupKey == group.FilterGroupKey)))
								{	
									result = group.Update();
									if (result.IsSuccess)
									{	
										// Update the tree
										result = CloseModalView("LoadChildren", new object[]{nodeId});
										group.Clear();
									}
								}
								else if (!result.IsNoDataFound)
								{
									SetValidationMessage("ebGroupName", "Duplicate group name found.");
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}

		/// <summary>
		/// Loads the children of the selected tree node
		/// </summary>
		public void MakeTree() 
		{
			// Expands the node that was acted on by passing its id to LoadChildren.
			try
			{
				// Get the selected node in the tree
				TreeSelectionState treeState = GetControlValue(m_treeId) as TreeSelectionState;
				if (treeState != null)
				{
					string nodeId = treeState.ActionNodeId;
					LoadChildren(nodeId);
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
		}
		
		/// <summary>
		/// Loaded on demand as the user clicks on a node in the tree - nodes are dynamically loaded
		/// as the user expands each node in the tree
		/// </summary>
		public void LoadChildren(string nodeId)
		{	
			// Category roots list their groups, and group nodes get their two code leaves. CODE_
			// leaves and other ids add nothing.
			if (nodeId.StartsWith("CAT_"))
			{
				LoadCategoryNode(nodeId);
			}
			else if (nodeId.StartsWith("GROUP_"))
			{
				LoadGroupNode(nodeId);
			}
		}

		/// <summary>
		/// Deletes the links whose keys the grid reports as deleted for the current group. Each
		/// deleted key is read as an application type key, so key "34" with group key 12 loads the
		/// link (12, 34), deletes it and removes it from the collection. Once result stops being a
		/// success, the remaining keys are skipped. The collection is then reloaded for the group
		/// and the grid is refreshed.
		/// </summary>
		public Result OnDeleteApplTypeGroupLink()
		{
			Result result = Result.Success;
			
			try
			{
				// Get the collection from the component list	
				IApplTypeGroupLinkCollection condColl = (IApplTypeGroupLinkCollection)CompList.GetByID(m_ApplTypeGroupLinkColl);
				// The collection comes from CompList, so SetDefaultValues must have created it and
				// LoadGrid must have loaded it for this group.
				if (condColl == null)
				{
					// Failures like this one are returned as a Result with code 100 and severity
					// Error, and no message box is shown. The other add and delete handlers follow
					// the same pattern.
					return new Result(100, ResultSeverity.Error, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int groupKey = (int)GetStateValue(m_CurrentGroupKey);
					// This first instance serves only as the null check. Each key below gets a new
					// instance, so no field from the previous key carries over.
					IApplTypeGroupLink condLink = (IApplTypeGroupLink) NewComponent("Welririx.CDR.Project.ApplTypeGroupLink", CurrentUser);
					if (condLink != null)
					{
						// The grid is found by a control id that contains grApplTypeGroupLink, not
						// by its full id.
						GridState grid = (GridState)GetControlValueContaining("grApplTypeGroupLink");

						// An empty list of deleted keys is returned as an error result, with no
						// message box.
						if (grid == null || grid.DeletedKeys.Count == 0)
						{
							return new Result(100, ResultSeverity.Error, "Could not find grid or grids deleted keys in control list");
						}

						foreach (object key in grid.DeletedKeys)
						{
							if (result.IsSuccess)
							{
								condLink = (IApplTypeGroupLink) NewComponent("Welririx.CDR.Project.ApplTypeGroupLink", CurrentUser);

								condLink.FilterGroup.FilterGroupKey = groupKey;
								condLink.ApplicationType.ApplicationTypeKey = Converter.CastToInt(key);

								result = condLink.LoadByKey();
								// if load success, with data, delete
								if (result.IsSuccess && !result.IsNoDataFound)
								{
									result = condLink.Delete();
									if (result.IsSuccess)
									{
										condColl.RemoveByKey(condLink.PrimaryKey);
									}
								}
								else if (result.IsNoDataFound)
								{
									OpenMessageBox("Cannot load selected link");
								}
							}
						}

						// Reloading by FilterGroup resets the collection to the links still stored
						// for this group, whatever RemoveByKey did above.
						condColl.Clear();
						condColl.FilterGroup = groupKey;
						result+= condColl.Load();
						grid.Refresh(true);
					}
				}
				else
				{
					OpenMessageBox("Cannot find selected group key");
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}

		/// <summary>
		/// Adds one link for each new grid row whose application type cell names an existing
		/// application type. Rows are taken from AddedRows of the grid control that is looked up by
		/// partial id. Within a row, only the cell whose column bind ends in ".ApplicationType" is
		/// used.
		/// </summary>
		private Result AddApplTypeGroupLinkGridRow(Welririx.UI.Web.Controls.GridState grid)
		{
			Result result = Result.Success;
			bool needRefresh = false;

			try
			{
				string gridName = GetGridName("grApplTypeGroupLink");
				// Validation messages attach to the application type column of the full grid id,
				// so "page_grApplTypeGroupLink" gives "page_grApplTypeGroupLink!gcApplType".
				// GetGridName returns an empty name when no control matches.
				string validationTag = gridName + "!gcApplType";
				// Get the collection from the component list	
				IApplTypeGroupLinkCollection condColl = (IApplTypeGroupLinkCollection)CompList.GetByID(m_ApplTypeGroupLinkColl);
				if (condColl == null)
				{
					return new Result(100, ResultSeverity.Error, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int groupKey = (int)GetStateValue(m_CurrentGroupKey);
					IApplTypeGroupLink condLink = (IApplTypeGroupLink) NewComponent("Welririx.CDR.Project.ApplTypeGroupLink", CurrentUser);
					if (condLink != null)
					{
						GridState linkGrid = (GridState)GetControlValueContaining("grApplTypeGroupLink");

						if (linkGrid == null || linkGrid.AddedRows.Count == 0)
						{
							return new Result(100, ResultSeverity.Error, "Could not find grid or grids added rows in control list");
						}

						foreach (GridState.GridRow row in linkGrid.AddedRows)
						{
							if (result.IsSuccess)
							{
								condLink = (IApplTypeGroupLink) NewComponent("Welririx.CDR.Project.ApplTypeGroupLink", CurrentUser);

								foreach (GridState.GridCell cell in row.Cells)
								{
									string bind = cell.Column.Bind;
									if (bind.EndsWith(".ApplicationType"))
									{
										IApplicationType appType = (IApplicationType)NewComponent("Welririx.CDR.Project.ApplicationType", CurrentUser);

										appType.ApplicationType = (string)cell.Value;
										// LoadByID with the code set checks that the typed
										// application type exists. A missing one sets "Invalid
										// application type.".
										result = appType.LoadByID();
										if (result.IsSuccess && !result.IsNoDataFound)
										{
											bool duplicateFound = false;
											// The duplicate check compares trimmed, upper-cased
											// values against the links already loaded for this
											// group, so "bldg " and "BLDG" match. Rows added
											// earlier in the same pass are not in the collection
											// until it is reloaded below.
											foreach (IApplTypeGroupLink link in condColl)
											{
												if (link.ApplicationType.ApplicationType.ToUpper().Trim() == ((string)cell.Value).ToUpper().Trim())
												{
													duplicateFound = true;
												}
											}
	
											if (!duplicateFound)
											{
												condLink.FilterGroup.FilterGroupKey = groupKey;
												condLink.ApplicationType.ApplicationType = (string)cell.Value;

												result = condLink.Add();

												// needRefresh is set only after a successful Add, so
												// a pass in which every row was rejected leaves the
												// collection and grid untouched.
												if (result.IsSuccess)
												{
													needRefresh = true;
												}
											}
											else
											{
												SetValidationMessage(validationTag, "Duplicate found.");
											}
										}
										else
										{
											SetValidationMessage(validationTag, "Invalid application type.");
										}
									}
								}
							}
						}

						// The collection is reloaded by group key and the grid is refreshed, so
						// the new rows show their stored values.
						if (needRefresh)
						{
							condColl.Clear();
							condColl.FilterGroup = groupKey;
							result+= condColl.Load();

							linkGrid.Refresh(true);
						}
					}
				}
				else
				{
					OpenMessageBox("Cannot find selected group key");
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}
		
		/// <summary>
		/// Deletes the work-occupancy links of the current WO group. The grid's deleted key is the
		/// key of the linked AW group, so each link is identified by the pair (current group key,
		/// AW group key) and loaded with Load, not LoadByKey. The collection is reloaded with
		/// WorkOccGroup set to the current key.
		/// </summary>
		public Result OnDeleteApplWorkGroupLink()
		{
			Result result = Result.Success;
			
			try
			{
				// Get the collection from the component list	
				IApplWorkGroupLinkCollection condColl = (IApplWorkGroupLinkCollection)CompList.GetByID(m_ApplWorkGroupLinkColl);
				if (condColl == null)
				{
					return new Result(100, ResultSeverity.Error, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int groupKey = (int)GetStateValue(m_CurrentGroupKey);
					IApplWorkGroupLink condLink = (IApplWorkGroupLink) NewComponent("Welririx.CDR.Project.ApplWorkGroupLink", CurrentUser);
					if (condLink != null)
					{
						GridState grid = (GridState)GetControlValueContaining("grApplWorkGroupLink");

						if (grid == null || grid.DeletedKeys.Count == 0)
						{
							return new Result(100, ResultSeverity.Error, "Could not find grid or grids deleted keys in control list");
						}

						foreach (object key in grid.DeletedKeys)
						{
							if (result.IsSuccess)
							{
								condLink = (IApplWorkGroupLink) NewComponent("Welririx.CDR.Project.ApplWorkGroupLink", CurrentUser);

								condLink.WorkOccGroup.FilterGroupKey = groupKey;
								condLink.ApplWorkGroup.FilterGroupKey = Converter.CastToInt(key);

								result = condLink.Load();
								// if load success, with data, delete
								if (result.IsSuccess && !result.IsNoDataFound)
								{
									result = condLink.Delete();
									if (result.IsSuccess)
									{
										condColl.RemoveByKey(condLink.PrimaryKey);
									}
								}
								else if (result.IsNoDataFound)
								{
									OpenMessageBox("Cannot load selected link");
								}
							}
						}

						condColl.Clear();
						condColl.WorkOccGroup = groupKey;
						result+= condColl.Load();
						grid.Refresh(true);
					}
				}
				else
				{
					OpenMessageBox("Cannot find selected group key");
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}

		/// <summary>
		/// Links AW groups to the current WO group. The cell whose bind ends in
		/// "ApplWorkGroup.Name" names a filter group, which must exist and be of type
		/// ApplTypeAndWorkTypeGroup; other types set "Enter an ApplicationType/WorkType group.".
		/// Duplicates are matched by group name, trimmed and upper-cased.
		/// </summary>
		private Result AddApplWorkGroupLinkGridRow(Welririx.UI.Web.Controls.GridState grid)
		{
			Result result = Result.Success;
			bool needRefresh = false;

			try
			{
				string gridName = GetGridName("grApplWorkGroupLink");
				string validationTag = gridName + "!gcApplType";
				// Get the collection from the component list	
				IApplWorkGroupLinkCollection condColl = (IApplWorkGroupLinkCollection)CompList.GetByID(m_ApplWorkGroupLinkColl);
				if (condColl == null)
				{
					return new Result(100, ResultSeverity.Error, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int groupKey = (int)GetStateValue(m_CurrentGroupKey);
					IApplWorkGroupLink condLink = (IApplWorkGroupLink) NewComponent("Welririx.CDR.Project.ApplWorkGroupLink", CurrentUser);
					if (condLink != null)
					{
						GridState linkGrid = (GridState)GetControlValueContaining("grApplWorkGroupLink");

						if (linkGrid == null || linkGrid.AddedRows.Count == 0)
						{
							return new Result(100, ResultSeverity.Error, "Could not find grid or grids added rows in control list");
						}

						foreach (GridState.GridRow row in linkGrid.AddedRows)
						{
							if (result.IsSuccess)
							{
								condLink = (IApplWorkGroupLink) NewComponent("Welririx.CDR.Project.ApplWorkGroupLink", CurrentUser);

								foreach (GridState.GridCell cell in row.Cells)
								{
									string bind = cell.Column.Bind;
									if (bind.EndsWith("ApplWorkGroup.Name"))
									{
										IFilterGroup group = (IFilterGroup)NewComponent("Welririx.CDR.Project.FilterGroup", CurrentUser);

										group.Name = (string)cell.Value;
										result = group.LoadByID();
										if (result.IsSuccess && !result.IsNoDataFound)
										{
											if (group.GroupType == CDRFilterCodeGroupType.ApplTypeAndWorkTypeGroup)
											{
												bool duplicateFound = false;
												foreach (IApplWorkGroupLink link in condColl)
												{
													if (link.ApplWorkGroup.Name.ToUpper().Trim() == ((string)cell.Value).ToUpper().Trim())
													{
														duplicateFound = true;
													}
												}
	
												if (!duplicateFound)
												{
													// The current WO group becomes the WorkOccGroup side
													// and the named AW group the ApplWorkGroup side,
													// which matches the filter LoadGrid uses for this
													// grid.
													condLink.WorkOccGroup.FilterGroupKey = groupKey;
													condLink.ApplWorkGroup.Name = (string)cell.Value;

													result = condLink.Add();

													if (result.IsSuccess)
													{
														needRefresh = true;
													}
												}
												else
												{
													SetValidationMessage(validationTag, "Duplicate found.");
												}
											}
											else
											{
												SetValidationMessage(validationTag, "Enter an ApplicationType/WorkType group.");
											}
										}
										else
										{
											SetValidationMessage(validationTag, "Invalid group link.");
										}
									}
								}
							}
						}

						if (needRefresh)
						{
							condColl.Clear();
							condColl.WorkOccGroup = groupKey;
							result+= condColl.Load();

							linkGrid.Refresh(true);
						}
					}
				}
				else
				{
					OpenMessageBox("Cannot find selected group key");
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}
		
		
		/// <summary>
		/// Deletes the work type links of the current group. Each deleted grid key is taken as a
		/// work type code string, not an int key.
		/// </summary>
		public Result OnDeleteWorkTypeGroupLink()
		{
			Result result = Result.Success;
			
			try
			{
				// Get the collection from the component list	
				IWorkTypeGroupLinkCollection condColl = (IWorkTypeGroupLinkCollection)CompList.GetByID(m_WorkTypeGroupLinkColl);
				if (condColl == null)
				{
					return new Result(100, ResultSeverity.Error, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int groupKey = (int)GetStateValue(m_CurrentGroupKey);
					IWorkTypeGroupLink condLink =(IWorkTypeGroupLink) NewComponent("Welririx.CDR.Project.WorkTypeGroupLink", CurrentUser);
					if (condLink != null)
					{
						GridState grid = (GridState)GetControlValueContaining("grWorkTypeGroupLink");

						if (grid == null || grid.DeletedKeys.Count == 0)
						{
							return new Result(100, ResultSeverity.Error, "Could not find grid or grids deleted keys in control list");
						}

						foreach (object key in grid.DeletedKeys)
						{
							if (result.IsSuccess)
							{
								condLink = (IWorkTypeGroupLink) NewComponent("Welririx.CDR.Project.WorkTypeGroupLink", CurrentUser);

								condLink.FilterGroup.FilterGroupKey = groupKey;
								condLink.WorkType.Code = Converter.CastToString(key);

								result = condLink.LoadByKey();
								// if load success, with data, delete
								if (result.IsSuccess && !result.IsNoDataFound)
								{
									result = condLink.Delete();
									if (result.IsSuccess)
									{
										condColl.RemoveByKey(condLink.PrimaryKey);
									}
								}
								else if (result.IsNoDataFound)
								{
									OpenMessageBox("Cannot load selected link");
								}
							}
						}

						condColl.Clear();
						condColl.FilterGroup = groupKey;
						result+= condColl.Load();
						grid.Refresh(true);
					}
				}
				else
				{
					OpenMessageBox("Cannot find selected group key");
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}

		/// <summary>
		/// Adds work type links from the added grid rows. It uses the cell whose column bind ends
		/// in "Code", and that code must load as an existing work type.
		/// </summary>
		private Result AddWorkTypeGroupLinkGridRow(Welririx.UI.Web.Controls.GridState grid)
		{
			Result result = Result.Success;
			bool needRefresh = false;

			try
			{
				string gridName = GetGridName("grWorkTypeGroupLink");
				string validationTag = gridName + "!gcWorkType";
				// Get the collection from the component list	
				IWorkTypeGroupLinkCollection condColl = (IWorkTypeGroupLinkCollection)CompList.GetByID(m_WorkTypeGroupLinkColl);
				if (condColl == null)
				{
					return new Result(100, ResultSeverity.Error, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int groupKey = (int)GetStateValue(m_CurrentGroupKey);
					IWorkTypeGroupLink condLink = (IWorkTypeGroupLink) NewComponent("Welririx.CDR.Project.WorkTypeGroupLink", CurrentUser);
					if (condLink != null)
					{
						GridState linkGrid = (GridState)GetControlValueContaining("grWorkTypeGroupLink");

						if (linkGrid == null || linkGrid.AddedRows.Count == 0)
						{
							return new Result(100, ResultSeverity.Error, "Could not find grid or grids added rows in control list");
						}

						foreach (GridState.GridRow row in linkGrid.AddedRows)
						{
							if (result.IsSuccess)
							{
								condLink = (IWorkTypeGroupLink) NewComponent("Welririx.CDR.Project.WorkTypeGroupLink", CurrentUser);

								foreach (GridState.GridCell cell in row.Cells)
								{
									string bind = cell.Column.Bind;
									if (bind.EndsWith("Code"))
									{
										IWorkType workType = (IWorkType)NewComponent("Welririx.CDR.Project.WorkType", CurrentUser);

										workType.Code = (string)cell.Value;
										result = workType.LoadByKey();
										if (result.IsSuccess && !result.IsNoDataFound)
										{
											bool duplicateFound = false;
											foreach (IWorkTypeGroupLink link in condColl)
											{
												if (link.WorkType.Code.ToUpper().Trim() == ((string)cell.Value).ToUpper().Trim())
												{
													duplicateFound = true;
												}
											}
	
											if (!duplicateFound)
											{
												condLink.FilterGroup.FilterGroupKey = groupKey;
												condLink.WorkType.Code = (string)cell.Value;

												result = condLink.Add();
												// needRefresh is set after any Add that was
												// attempted, successful or not, so the collection is
												// reloaded whenever a row passed validation.
												needRefresh = true;
											}
											else
											{
												SetValidationMessage(validationTag, "Duplicate found.");
											}
										}
										else
										{
											SetValidationMessage(validationTag, "Invalid work type.");
										}
									}
								}
							}
						}

						if (needRefresh)
						{
							condColl.Clear();
							condColl.FilterGroup = groupKey;
							result+= condColl.Load();

							linkGrid.Refresh(true);
						}
					}
				}
				else
				{
					OpenMessageBox("Cannot find selected group key");
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}


		/// <summary>
		/// Deletes occupancy type links. Each deleted grid key is an occupancy type code.
		/// </summary>
		public Result OnDeleteOccupancyTypeGroupLink()
		{
			Result result = Result.Success;
			
			try
			{
				// Get the collection from the component list	
				IOccupancyTypeGroupLinkCollection condColl = (IOccupancyTypeGroupLinkCollection)CompList.GetByID(m_OccupancyTypeGroupLinkColl);
				if (condColl == null)
				{
					return new Result(100, ResultSeverity.Error, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int groupKey = (int)GetStateValue(m_CurrentGroupKey);
					IOccupancyTypeGroupLink condLink =(IOccupancyTypeGroupLink) NewComponent("Welririx.CDR.Project.OccupancyTypeGroupLink", CurrentUser);
					if (condLink != null)
					{
						GridState grid = (GridState)GetControlValueContaining("grOccupancyTypeGroupLink");

						if (grid == null || grid.DeletedKeys.Count == 0)
						{
							return new Result(100, ResultSeverity.Error, "Could not find grid or grids deleted keys in control list");
						}

						foreach (object key in grid.DeletedKeys)
						{
							if (result.IsSuccess)
							{
								condLink = (IOccupancyTypeGroupLink) NewComponent("Welririx.CDR.Project.OccupancyTypeGroupLink", CurrentUser);

								condLink.FilterGroup.FilterGroupKey = groupKey;
								condLink.OccupancyType.Code = Converter.CastToString(key);

								result = condLink.LoadByKey();
								// if load success, with data, delete
								if (result.IsSuccess && !result.IsNoDataFound)
								{
									result = condLink.Delete();
									if (result.IsSuccess)
									{
										condColl.RemoveByKey(condLink.PrimaryKey);
									}
								}
								else if (result.IsNoDataFound)
								{
									OpenMessageBox("Cannot load selected link");
								}
							}
						}

						condColl.Clear();
						condColl.FilterGroup = groupKey;
						result+= condColl.Load();
						grid.Refresh(true);
					}
				}
				else
				{
					OpenMessageBox("Cannot find selected group key");
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}

		/// <summary>
		/// Adds occupancy type links from the added grid rows. It uses the cell whose bind ends in
		/// "Code" and checks it, without regard to case, against existing occupancy types and
		/// existing links.
		/// </summary>
		private Result AddOccupancyTypeGroupLinkGridRow(Welririx.UI.Web.Controls.GridState grid)
		{
			Result result = Result.Success;
			bool needRefresh = false;

			try
			{
				string gridName = GetGridName("grOccupancyTypeGroupLink");
				string validationTag = gridName + "!gcOccupancyType";
				// Get the collection from the component list	
				IOccupancyTypeGroupLinkCollection condColl = (IOccupancyTypeGroupLinkCollection)CompList.GetByID(m_OccupancyTypeGroupLinkColl);
				if (condColl == null)
				{
					return new Result(100, ResultSeverity.Error, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int groupKey = (int)GetStateValue(m_CurrentGroupKey);
					IOccupancyTypeGroupLink condLink = (IOccupancyTypeGroupLink) NewComponent("Welririx.CDR.Project.OccupancyTypeGroupLink", CurrentUser);
					if (condLink != null)
					{
						GridState linkGrid = (GridState)GetControlValueContaining("grOccupancyTypeGroupLink");

						if (linkGrid == null || linkGrid.AddedRows.Count == 0)
						{
							return new Result(100, ResultSeverity.Error, "Could not find grid or grids added rows in control list");
						}

						foreach (GridState.GridRow row in linkGrid.AddedRows)
						{
							if (result.IsSuccess)
							{
								condLink = (IOccupancyTypeGroupLink) NewComponent("Welririx.CDR.Project.OccupancyTypeGroupLink", CurrentUser);

								foreach (GridState.GridCell cell in row.Cells)
								{
									string bind = cell.Column.Bind;
									if (bind.EndsWith("Code"))
									{
										IOccupancyType occType = (IOccupancyType)NewComponent("Welririx.CDR.Project.OccupancyType", CurrentUser);

										occType.Code = (string)cell.Value;
										result = occType.LoadByKey();
										if (result.IsSuccess && !result.IsNoDataFound)
										{
											bool duplicateFound = false;
											foreach (IOccupancyTypeGroupLink link in condColl)
											{
												if (link.OccupancyType.Code.ToUpper().Trim() == ((string)cell.Value).ToUpper().Trim())
												{
													duplicateFound = true;
												}
											}
	
											if (!duplicateFound)
											{
												condLink.FilterGroup.FilterGroupKey = groupKey;
												condLink.OccupancyType.Code = (string)cell.Value;

												result = condLink.Add();
												needRefresh = true;
											}
											else
											{
												SetValidationMessage(validationTag, "Duplicate found.");
											}
										}
										else
										{
											SetValidationMessage(validationTag, "Invalid occupancy type.");
										}
									}
								}
							}
						}

						if (needRefresh)
						{
							condColl.Clear();
							condColl.FilterGroup = groupKey;
							result+= condColl.Load();

							linkGrid.Refresh(true);
						}
					}
				}
				else
				{
					OpenMessageBox("Cannot find selected group key");
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}

		/// <summary>
		/// Opens the inspection type popup in multi-select mode. Its close handler turns the
		/// selected rows into links of the current group.
		/// </summary>
		public Result OnInspectionTypePopup()
		{
			Result result = Result.Success;

			VContext.Session[SessionPopupSource] = VContext.SourceID;
			// True means multi select
			result = CallChildApplet("Welririx.CDR.Project.ProjInspectionTypePopupApplet", new EventDelegate(OnInspectionTypePopupClosed), true, 1 /* 0 = blank, 1 = not blank*/);

			return result;
		}

		/// <summary>
		/// Adds links only when the popup returns a GridState with at least one selected row.
		/// Cancelling or selecting nothing returns Success and changes nothing.
		/// </summary>
		public Result OnInspectionTypePopupClosed(params object[] info) 
		{
			Result result = Result.Success;
			if (info != null 
				&& info.Length > 0 
				&& info[0] is GridState)
			{
				GridState grid = (GridState)info[0];
				if (grid.SelectedRows.Count > 0) 
				{
					result = AddInspectionTypeGroupLinkGridRow(grid);
				}
			}
			return result;
		}
		/// <summary>
		/// Deletes inspection type links. Each deleted grid key is cast to an int inspection type
		/// key.
		/// </summary>
		public Result OnDeleteInspectionTypeGroupLink()
		{
			Result result = Result.Success;
			
			try
			{
				// Get the collection from the component list	
				IInspectionTypeGroupLinkCollection condColl = (IInspectionTypeGroupLinkCollection)CompList.GetByID(m_InspectionTypeGroupLinkColl);
				if (condColl == null)
				{
					return new Result(100, ResultSeverity.Error, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int groupKey = (int)GetStateValue(m_CurrentGroupKey);
					IInspectionTypeGroupLink condLink = (IInspectionTypeGroupLink) NewComponent("Welririx.CDR.Project.InspectionTypeGroupLink", CurrentUser);
					if (condLink != null)
					{
						GridState grid = (GridState)GetControlValueContaining("grInspectionTypeGroupLink");

						if (grid == null || grid.DeletedKeys.Count == 0)
						{
							return new Result(100, ResultSeverity.Error, "Could not find grid or grids deleted keys in control list");
						}

						foreach (object key in grid.DeletedKeys)
						{
							if (result.IsSuccess)
							{
								condLink = (IInspectionTypeGroupLink) NewComponent("Welririx.CDR.Project.InspectionTypeGroupLink", CurrentUser);

								condLink.FilterGroup.FilterGroupKey = groupKey;
								condLink.InspectionType.InspectionTypeKey = Converter.CastToInt(key);

								result = condLink.LoadByKey();
								// if load success, with data, delete
								if (result.IsSuccess && !result.IsNoDataFound)
								{
									result = condLink.Delete();
									if (result.IsSuccess)
									{
										condColl.RemoveByKey(condLink.PrimaryKey);
									}
								}
								else if (result.IsNoDataFound)
								{
									OpenMessageBox("Cannot load selected link");
								}
							}
						}

						condColl.Clear();
						condColl.FilterGroup = groupKey;
						result+= condColl.Load();
						grid.Refresh(true);
					}
				}
				else
				{
					OpenMessageBox("Cannot find selected group key");
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}

		/// <summary>
		/// Turns the SelectedRows of the given grid into inspection type links. From the popup
		/// close handler it receives the popup's grid; from AddGridRows it receives that grid's
		/// state. Cells whose bind ends in "InspectionTypeKey" are cast to int and must load as an
		/// existing inspection type, and duplicates are compared by key. Problems open a message
		/// box, not a validation message, and the collection is reloaded and the grid refreshed
		/// after each pass.
		/// </summary>
		private Result AddInspectionTypeGroupLinkGridRow(Welririx.UI.Web.Controls.GridState grid)
		{
			Result result = Result.Success;

			try
			{
				string gridName = GetGridName("grInspectionTypeGroupLink");
				string validationTag = gridName + "!gcInspectionType";
				// Get the collection from the component list	
				IInspectionTypeGroupLinkCollection condColl = (IInspectionTypeGroupLinkCollection)CompList.GetByID(m_InspectionTypeGroupLinkColl);
				if (condColl == null)
				{
					return new Result(100, ResultSeverity.Error, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int groupKey = (int)GetStateValue(m_CurrentGroupKey);
					IInspectionTypeGroupLink condLink = (IInspectionTypeGroupLink) NewComponent("Welririx.CDR.Project.InspectionTypeGroupLink", CurrentUser);
					if (condLink != null)
					{
						GridState linkGrid = (GridState)GetControlValueContaining("grInspectionTypeGroupLink");
						// Only the target grid has to be present here, because the rows come from
						// the grid argument.
						if (linkGrid == null)
						{
							return new Result(100, ResultSeverity.Error, "Could not find grid");
						}

						foreach (GridState.GridRow row in grid.SelectedRows)
						{
							if (result.IsSuccess)
							{
								condLink = (IInspectionTypeGroupLink) NewComponent("Welririx.CDR.Project.InspectionTypeGroupLink", CurrentUser);

								foreach (GridState.GridCell cell in row.Cells)
								{
									string bind = cell.Column.Bind;
									if (bind.EndsWith("InspectionTypeKey"))
									{
										IInspectionType inspType = (IInspectionType)NewComponent("Welririx.CDR.Project.InspectionType", CurrentUser);

										inspType.InspectionTypeKey = Converter.CastToInt(cell.Value);
										result = inspType.LoadByKey();
										if (result.IsSuccess && !result.IsNoDataFound)
										{
											bool duplicateFound = false;
											foreach (IInspectionTypeGroupLink link in condColl)
											{
												if (link.InspectionType.InspectionTypeKey == inspType.InspectionTypeKey)
												{
													duplicateFound = true;
												}
											}
	
											if (!duplicateFound)
											{
												condLink.FilterGroup.FilterGroupKey = groupKey;
												condLink.InspectionType.InspectionTypeKey = inspType.InspectionTypeKey;

												result = condLink.Add();
											}
											else
											{
												OpenMessageBox("Duplicate found.");
											}
										}
										else
										{
											OpenMessageBox("Invalid Inspection type.");
										}
									}
								}
							}
						}

						condColl.Clear();
						condColl.FilterGroup = groupKey;
						result+= condColl.Load();

						linkGrid.Refresh(true);
					}
				}
				else
				{
					OpenMessageBox("Cannot find selected group key");
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}
		
		/// <summary>
		/// Deletes inspection result links by result code. This handler does not reload the
		/// collection afterwards; RemoveByKey alone keeps the collection in step before the grid
		/// refresh.
		/// </summary>
		public Result OnDeleteInspectionResultGroupLink()
		{
			Result result = Result.Success;
			
			try
			{
				// Get the collection from the component list	
				IInspectionResultGroupLinkCollection condColl = (IInspectionResultGroupLinkCollection)CompList.GetByID(m_InspectionResultGroupLinkColl);
				if (condColl == null)
				{
					return new Result(100, ResultSeverity.Error, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int groupKey = (int)GetStateValue(m_CurrentGroupKey);
					IInspectionResultGroupLink condLink = (IInspectionResultGroupLink) NewComponent("Welririx.CDR.Project.InspectionResultGroupLink", CurrentUser);
					if (condLink != null)
					{
						GridState grid = (GridState)GetControlValueContaining("grInspectionResultGroupLink");

						if (grid == null || grid.DeletedKeys.Count == 0)
						{
							return new Result(100, ResultSeverity.Error, "Could not find grid or grids deleted keys in control list");
						}

						foreach (object key in grid.DeletedKeys)
						{
							if (result.IsSuccess)
							{
								condLink = (IInspectionResultGroupLink) NewComponent("Welririx.CDR.Project.InspectionResultGroupLink", CurrentUser);

								condLink.FilterGroup.FilterGroupKey = groupKey;
								condLink.InspectionResult.Code = Converter.CastToString(key);

								result = condLink.LoadByKey();
								// if load success, with data, delete
								if (result.IsSuccess && !result.IsNoDataFound)
								{
									result = condLink.Delete();
									if (result.IsSuccess)
									{
										condColl.RemoveByKey(condLink.PrimaryKey);
									}
								}
								else if (result.IsNoDataFound)
								{
									OpenMessageBox("Cannot load selected link");
								}
							}
						}
						grid.Refresh(true);
					}
				}
				else
				{
					OpenMessageBox("Cannot find selected group key");
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}

		/// <summary>
		/// Adds inspection result links from the added rows. The cell whose bind ends in
		/// "Result.Code" must name an existing inspection result, and codes that are already linked
		/// are rejected without regard to case.
		/// </summary>
		private Result AddInspectionResultGroupLinkGridRow(Welririx.UI.Web.Controls.GridState grid)
		{
			Result result = Result.Success;
			bool needRefresh = false;

			try
			{
				string gridName = GetGridName("grInspectionResultGroupLink");
				string validationTag = gridName + "!gcInspectionResult";
				// Get the collection from the component list	
				IInspectionResultGroupLinkCollection condColl = (IInspectionResultGroupLinkCollection)CompList.GetByID(m_InspectionResultGroupLinkColl);
				if (condColl == null)
				{
					return new Result(100, ResultSeverity.Error, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int groupKey = (int)GetStateValue(m_CurrentGroupKey);
					IInspectionResultGroupLink condLink = (IInspectionResultGroupLink) NewComponent("Welririx.CDR.Project.InspectionResultGroupLink", CurrentUser);
					if (condLink != null)
					{
						GridState linkGrid = (GridState)GetControlValueContaining("grInspectionResultGroupLink");

						if (linkGrid == null || linkGrid.AddedRows.Count == 0)
						{
							return new Result(100, ResultSeverity.Error, "Could not find grid or grids added rows in control list");
						}

						foreach (GridState.GridRow row in linkGrid.AddedRows)
						{
							if (result.IsSuccess)
							{
								condLink = (IInspectionResultGroupLink) NewComponent("Welririx.CDR.Project.InspectionResultGroupLink", CurrentUser);

								foreach (GridState.GridCell cell in row.Cells)
								{
									string bind = cell.Column.Bind;
									if (bind.EndsWith("Result.Code"))
									{
										IInspectionResult inspResult = (IInspectionResult)NewComponent("Welririx.CDR.Project.InspectionResult", CurrentUser);

										inspResult.Code = (string)cell.Value;
										result = inspResult.LoadByKey();
										if (result.IsSuccess && !result.IsNoDataFound)
										{
											bool duplicateFound = false;
											foreach (IInspectionResultGroupLink link in condColl)
											{
												if (link.InspectionResult.Code.ToUpper().Trim() == ((string)cell.Value).ToUpper().Trim())
												{
													duplicateFound = true;
												}
											}
	
											if (!duplicateFound)
											{
												condLink.FilterGroup.FilterGroupKey = groupKey;
												condLink.InspectionResult.Code = (string)cell.Value;

												result = condLink.Add();
												needRefresh = true;
											}
											else
											{
												SetValidationMessage(validationTag, "Duplicate found.");
											}
										}
										else
										{
											SetValidationMessage(validationTag, "Invalid inspection result.");
										}
									}
								}
							}
						}

						if (needRefresh)
						{
							condColl.Clear();
							condColl.FilterGroup = groupKey;
							result+= condColl.Load();

							linkGrid.Refresh(true);
						}
					}
				}
				else
				{
					OpenMessageBox("Cannot find selected group key");
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}

		/// <summary>
		/// Opens the review type popup in multi-select mode. OnReviewTypePopupClosed adds the
		/// chosen types as links of the current group.
		/// </summary>
		public Result OnReviewTypePopup()
		{
			Result result = Result.Success;

			VContext.Session[SessionPopupSource] = VContext.SourceID;
			// True means multi select
			result = CallChildApplet("Welririx.CDR.Project.ProjReviewTypePopupApplet", new EventDelegate(OnReviewTypePopupClosed), true, 1 /* 0 = blank, 1 = not blank*/);

			return result;
		}

		/// <summary>
		/// Adds links only when the popup returns a GridState with selected rows. Otherwise it
		/// returns Success and changes nothing.
		/// </summary>
		public Result OnReviewTypePopupClosed(params object[] info) 
		{
			Result result = Result.Success;
			if (info != null 
				&& info.Length > 0 
				&& info[0] is GridState)
			{
				GridState grid = (GridState)info[0];
				if (grid.SelectedRows.Count > 0) 
				{
					result = AddReviewTypeGroupLinkGridRow(grid);
				}
			}
			return result;
		}

		/// <summary>
		/// Deletes review type links. Each deleted grid key is cast to an int review type key.
		/// </summary>
		public Result OnDeleteReviewTypeGroupLink()
		{
			Result result = Result.Success;
			
			try
			{
				// Get the collection from the component list	
				IReviewTypeGroupLinkCollection condColl = (IReviewTypeGroupLinkCollection)CompList.GetByID(m_ReviewTypeGroupLinkColl);
				if (condColl == null)
				{
					return new Result(100, ResultSeverity.Error, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int groupKey = (int)GetStateValue(m_CurrentGroupKey);
					IReviewTypeGroupLink condLink = (IReviewTypeGroupLink) NewComponent("Welririx.CDR.Project.ReviewTypeGroupLink", CurrentUser);
					if (condLink != null)
					{
						GridState grid = (GridState)GetControlValueContaining("grReviewTypeGroupLink");

						if (grid == null || grid.DeletedKeys.Count == 0)
						{
							return new Result(100, ResultSeverity.Error, "Could not find grid or grids deleted keys in control list");
						}

						foreach (object key in grid.DeletedKeys)
						{
							if (result.IsSuccess)
							{
								condLink = (IReviewTypeGroupLink) NewComponent("Welririx.CDR.Project.ReviewTypeGroupLink", CurrentUser);

								condLink.FilterGroup.FilterGroupKey = groupKey;
								condLink.ReviewType.ReviewTypeKey = Converter.CastToInt(key);

								result = condLink.LoadByKey();
								// if load success, with data, delete
								if (result.IsSuccess && !result.IsNoDataFound)
								{
									result = condLink.Delete();
									if (result.IsSuccess)
									{
										condColl.RemoveByKey(condLink.PrimaryKey);
									}
								}
								else if (result.IsNoDataFound)
								{
									OpenMessageBox("Cannot load selected link");
								}
							}
						}

						condColl.Clear();
						condColl.FilterGroup = groupKey;
						result+= condColl.Load();
						grid.Refresh(true);
					}
				}
				else
				{
					OpenMessageBox("Cannot find selected group key");
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}

		/// <summary>
		/// Works like AddInspectionTypeGroupLinkGridRow, for review types. Rows come from the
		/// argument's SelectedRows, the cell whose bind ends in "ReviewTypeKey" is cast to int, and
		/// duplicates are compared by key. Problems open a message box, and the collection is
		/// reloaded after each pass.
		/// </summary>
		private Result AddReviewTypeGroupLinkGridRow(Welririx.UI.Web.Controls.GridState grid)
		{
			Result result = Result.Success;

			try
			{
				string gridName = GetGridName("grReviewTypeGroupLink");
				string validationTag = gridName + "!gcReviewType";
				// Get the collection from the component list	
				IReviewTypeGroupLinkCollection condColl = (IReviewTypeGroupLinkCollection)CompList.GetByID(m_ReviewTypeGroupLinkColl);
				if (condColl == null)
				{
					return new Result(100, ResultSeverity.Error, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int groupKey = (int)GetStateValue(m_CurrentGroupKey);
					IReviewTypeGroupLink condLink = (IReviewTypeGroupLink) NewComponent("Welririx.CDR.Project.ReviewTypeGroupLink", CurrentUser);
					if (condLink != null)
					{
						GridState linkGrid = (GridState)GetControlValueContaining("grReviewTypeGroupLink");
						if (linkGrid == null)
						{
							return new Result(100, ResultSeverity.Error, "Could not find grid");
						}

						foreach (GridState.GridRow row in grid.SelectedRows)
						{
							if (result.IsSuccess)
							{
								condLink = (IReviewTypeGroupLink) NewComponent("Welririx.CDR.Project.ReviewTypeGroupLink", CurrentUser);

								foreach (GridState.GridCell cell in row.Cells)
								{
									string bind = cell.Column.Bind;
									if (bind.EndsWith("ReviewTypeKey"))
									{
										IReviewType reviewType = (IReviewType)NewComponent("Welririx.CDR.Project.ReviewType", CurrentUser);

										reviewType.ReviewTypeKey = Converter.CastToInt(cell.Value);
										result = reviewType.LoadByKey();
										if (result.IsSuccess && !result.IsNoDataFound)
										{
											bool duplicateFound = false;
											foreach (IReviewTypeGroupLink link in condColl)
											{
												if (link.ReviewType.ReviewTypeKey == reviewType.ReviewTypeKey)
												{
													duplicateFound = true;
												}
											}
	
											if (!duplicateFound)
											{
												condLink.FilterGroup.FilterGroupKey = groupKey;
												condLink.ReviewType.ReviewTypeKey = reviewType.ReviewTypeKey;

												result = condLink.Add();
											}
											else
											{
												OpenMessageBox("Duplicate found.");
											}
										}
										else
										{
											OpenMessageBox("Invalid review type.");
										}
									}
								}
							}
						}
						condColl.Clear();
						condColl.FilterGroup = groupKey;
						result+= condColl.Load();

						linkGrid.Refresh(true);
					}
				}
				else
				{
					OpenMessageBox("Cannot find selected group key");
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}

		/// <summary>
		/// Deletes review result links. Each deleted grid key is a review result code string.
		/// </summary>
		public Result OnDeleteReviewResultGroupLink()
		{
			Result result = Result.Success;
			
			try
			{
				// Get the collection from the component list	
				IReviewResultGroupLinkCollection condColl = (IReviewResultGroupLinkCollection)CompList.GetByID(m_ReviewResultGroupLinkColl);
				if (condColl == null)
				{
					return new Result(100, ResultSeverity.Error, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int groupKey = (int)GetStateValue(m_CurrentGroupKey);
					IReviewResultGroupLink condLink = (IReviewResultGroupLink) NewComponent("Welririx.CDR.Project.ReviewResultGroupLink", CurrentUser);
					if (condLink != null)
					{
						GridState grid = (GridState)GetControlValueContaining("grReviewResultGroupLink");

						if (grid == null || grid.DeletedKeys.Count == 0)
						{
							return new Result(100, ResultSeverity.Error, "Could not find grid or grids deleted keys in control list");
						}

						foreach (object key in grid.DeletedKeys)
						{
							if (result.IsSuccess)
							{
								condLink = (IReviewResultGroupLink) NewComponent("Welririx.CDR.Project.ReviewResultGroupLink", CurrentUser);

								condLink.FilterGroup.FilterGroupKey = groupKey;
								condLink.ReviewResult.Code = Converter.CastToString(key);

								result = condLink.LoadByKey();
								// if load success, with data, delete
								if (result.IsSuccess && !result.IsNoDataFound)
								{
									result = condLink.Delete();
									if (result.IsSuccess)
									{
										condColl.RemoveByKey(condLink.PrimaryKey);
									}
								}
								else if (result.IsNoDataFound)
								{
									OpenMessageBox("Cannot load selected link");
								}
							}
						}

						condColl.Clear();
						condColl.FilterGroup = groupKey;
						result+= condColl.Load();
						grid.Refresh(true);
					}
				}
				else
				{
					OpenMessageBox("Cannot find selected group key");
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}


		/// <summary>
		/// Adds review result links from the added rows, using the cell whose bind ends in
		/// "Result.Code". The code must load as an existing review result and must not already be
		/// linked, compared trimmed and upper-cased.
		/// </summary>
		private Result AddReviewResultGroupLinkGridRow(Welririx.UI.Web.Controls.GridState grid)
		{
			Result result = Result.Success;
			bool needRefresh = false;

			try
			{
				string gridName = GetGridName("grReviewResultGroupLink");
				string validationTag = gridName + "!gcReviewResult";
				// Get the collection from the component list	
				IReviewResultGroupLinkCollection condColl = (IReviewResultGroupLinkCollection)CompList.GetByID(m_ReviewResultGroupLinkColl);
				if (condColl == null)
				{
					return new Result(100, ResultSeverity.Error, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int groupKey = (int)GetStateValue(m_CurrentGroupKey);
					IReviewResultGroupLink condLink = (IReviewResultGroupLink) NewComponent("Welririx.CDR.Project.ReviewResultGroupLink", CurrentUser);
					if (condLink != null)
					{
						GridState linkGrid = (GridState)GetControlValueContaining("grReviewResultGroupLink");

						if (linkGrid == null || linkGrid.AddedRows.Count == 0)
						{
							return new Result(100, ResultSeverity.Error, "Could not find grid or grids added rows in control list");
						}

						foreach (GridState.GridRow row in linkGrid.AddedRows)
						{
							if (result.IsSuccess)
							{
								condLink = (IReviewResultGroupLink) NewComponent("Welririx.CDR.Project.ReviewResultGroupLink", CurrentUser);

								foreach (GridState.GridCell cell in row.Cells)
								{
									string bind = cell.Column.Bind;
									if (bind.EndsWith("Result.Code"))
									{
										IReviewResult reviewResult = (IReviewResult)NewComponent("Welririx.CDR.Project.ReviewResult", CurrentUser);

										reviewResult.Code = (string)cell.Value;
										result = reviewResult.LoadByKey();
										if (result.IsSuccess && !result.IsNoDataFound)
										{
											bool duplicateFound = false;
											foreach (IReviewResultGroupLink link in condColl)
											{
												if (link.ReviewResult.Code.ToUpper().Trim() == ((string)cell.Value).ToUpper().Trim())
												{
													duplicateFound = true;
												}
											}
	
											if (!duplicateFound)
											{
												condLink.FilterGroup.FilterGroupKey = groupKey;
												condLink.ReviewResult.Code = (string)cell.Value;

												result = condLink.Add();
												needRefresh = true;
											}
											else
											{
												SetValidationMessage(validationTag, "Duplicate found.");
											}
										}
										else
										{
											SetValidationMessage(validationTag, "Invalid review result.");
										}
									}
								}
							}
						}

						if (needRefresh)
						{
							condColl.Clear();
							condColl.FilterGroup = groupKey;
							result+= condColl.Load();

							linkGrid.Refresh(true);
						}
					}
				}
				else
				{
					OpenMessageBox("Cannot find selected group key");
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}
		#endregion
		
		#region Private Methods


		/// <summary>
		/// Empties the grid area and forgets the current group key, so the link handlers stop
		/// acting on a group that is no longer shown. Only a ResultException is swallowed here; any
		/// other exception reaches the caller's catch.
		/// </summary>
		private void CloseGrid()
		{
			// Clear stale data in sessions for validation
			try
			{
				this.ClearStateValue(m_CurrentGroupKey);
				SwapView("uccFilterCodeType", null);
			}
			catch (Welririx.Core.ResultException)
			{
			}
		}
		/// <summary>
		/// Creates the tree node for filter groups
		/// </summary>
		/// <param name="nodeId">The ID of the node to add the children to</param>
		/// <returns>Success if no error occured
		/// Failure if an error occured</returns>
		private Result LoadCategoryNode(string nodeId)
		{
			// Rebuilds the group nodes under a category root. The reset is queued first, so a
			// reload replaces the existing children and does not add a second copy.
			Result result = Result.Success;
			Page.AddCommand(new CmdResetNode(m_treeId, nodeId));

			try
			{
				IFilterGroupCollection coll = (IFilterGroupCollection) NewComponent("Welririx.CDR.Project.FilterGroupCollection", CurrentUser);
				DBOperativeCollection opColl = new DBOperativeCollection();
				if (coll != null)
				{
					// Get rid of "CAT_" in the node ID to dervice the object role to filter
					string Cat = nodeId.Substring(4, nodeId.Length - 4);
					// The id without "CAT_" picks both the GroupType filter and the suffix for
					// child ids. "CAT_AWRoot" gives "AWRoot", which matches as "AWROOT" when
					// upper-cased, so its children get "¯AW".
					string typeStr = "";
					switch (Cat.ToUpper())
					{
						case "AWROOT":
							typeStr = "¯AW";
							opColl.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.ApplTypeAndWorkTypeGroup));
							break;
						case "WOROOT":
							typeStr = "¯WO";
							opColl.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.WorkTypeOccTypeGroup));
							break;
						case "IRROOT":
							typeStr = "¯IR";
							opColl.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.InspectionTypeAndResultGroup));
							break;
						case "RRROOT":
							typeStr = "¯RR";
							opColl.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.ReviewTypeAndResultGroup));
							break;
					}	
					//Pre-defined sorting ocurrence
					DBOperativeCollection sortColl = new DBOperativeCollection();
					// Groups are loaded ordered by FilterGroup.Name, so their nodes are added in
					// that order.
					sortColl.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.Name"));
					result = coll.Load(null, opColl, sortColl);
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						foreach (IFilterGroup comp in coll)
						{
							string displayName = comp.Name;
							// Groups with ShowAllCode get " (ALL)" in their label only; the node
							// id keeps the plain name, which the handlers parse back. For example,
							// group "Fire" in AW gets id "GROUP_Fire¯AW" and label "Fire (ALL)".
							if (comp.ShowAllCode)
							{
								displayName += " (ALL)";
							}
							TreeNodeWeb node = new TreeNodeWeb("GROUP_" + comp.Name +  typeStr, displayName);
							node.IconUrl = "page";

							// Group nodes carry Delete and Modify menu items wired to
							// OnDeleteGroup and OnModifyGroup, which read this node id through the
							// tree's ActionNodeId.
							MenuCommand cmdDel = new MenuCommand("Delete " + comp.Name, "OnDeleteGroup");
							node.ContextMenu.Add(cmdDel);
					
							MenuCommand cmdModify = new MenuCommand("Modify " + comp.Name, "OnModifyGroup");
							node.ContextMenu.Add(cmdModify);

							Page.AddCommand(new CmdAddTreeNode(m_treeId, nodeId, node, true));
						}
					}
					else if (coll.Count <= 0)
					{
						Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, nodeId));
					}
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}
		
		/// <summary>
		/// Finds the full id of a control whose id ends with the given name by scanning the posted
		/// control values. The first match in enumeration order wins, and an empty string is
		/// returned when none matches.
		/// </summary>
		private string GetGridName(string sName)
		{
			string gridName = "";
			string ctrlName = "";
			IDictionaryEnumerator ctrlEnum = VContext.ControlValues.GetEnumerator();
			if (ctrlEnum != null)
			{
				while (ctrlEnum.MoveNext())
				{
					ctrlName = ctrlEnum.Key.ToString();

					if (ctrlName.EndsWith(sName))
					{
						gridName = ctrlName;
						break;
					}
				}
			}

			return gridName;
		}
		/// <summary>
		/// Creates the child tree nodes of a filter group
		/// </summary>
		/// <param name="nodeId">The ID of the node to add the children to</param>
		/// <returns>Success if no error occured
		/// Failure if an error occured</returns>
		private Result LoadGroupNode(string nodeId)
		{
			// Adds the two code leaves under a group node; the suffix after ¯ picks the pair. The
			// reset comes first so that expanding again does not duplicate the leaves. For
			// "GROUP_Fire¯IR" the parsed name is "Fire".
			Result result = Result.Success;
			Page.AddCommand(new CmdResetNode(m_treeId, nodeId));

			// Get rid of "GROUP_" in the node ID to derive the group name
			string name = nodeId.Substring(6, nodeId.IndexOf("¯")-6);

			try
			{
				// Each leaf id is "CODE_" + name + "¯" + subtype, the form LoadGrid parses. For
				// example, "GROUP_Fire¯WO" yields "CODE_Fire¯WorkTypeWO", shown as "Work Group",
				// and "CODE_Fire¯OccupancyTypeWO". Each leaf is marked as having no children, so
				// it does not try to expand.
				if (nodeId.EndsWith("¯AW"))
				{
					// then display application type
					TreeNodeWeb node = new TreeNodeWeb("CODE_" + name + "¯ApplicationTypeAW", "Application Type");
					node.IconUrl = "none";
					Page.AddCommand(new CmdAddTreeNode(m_treeId, nodeId, node, true));
					Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, node.NodeId));

					// then display work type
					TreeNodeWeb node2 = new TreeNodeWeb("CODE_" + name + "¯WorkTypeAW", "Work Type");
					node2.IconUrl = "none";
					Page.AddCommand(new CmdAddTreeNode(m_treeId, nodeId, node2, true));
					Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, node2.NodeId));
				}
				else if (nodeId.EndsWith("¯WO"))
				{
					// then display work type
					TreeNodeWeb node = new TreeNodeWeb("CODE_" + name + "¯WorkTypeWO", "Work Group");
					node.IconUrl = "none";
					Page.AddCommand(new CmdAddTreeNode(m_treeId, nodeId, node, true));
					Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, node.NodeId));

					// then display occupancy type
					TreeNodeWeb node2 = new TreeNodeWeb("CODE_" + name + "¯OccupancyTypeWO", "Occupancy Type");
					node2.IconUrl = "none";
					Page.AddCommand(new CmdAddTreeNode(m_treeId, nodeId, node2, true));
					Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, node2.NodeId));
				}
				else if (nodeId.EndsWith("¯IR"))
				{
					// then display inspection type
					TreeNodeWeb node = new TreeNodeWeb("CODE_" + name + "¯InspectionTypeIR", "Inspection Type");
					node.IconUrl = "none";
					Page.AddCommand(new CmdAddTreeNode(m_treeId, nodeId, node, true));
					Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, node.NodeId));

					// then display inspection result 
					TreeNodeWeb node2 = new TreeNodeWeb("CODE_" + name + "¯ResultIR", "Result");
					node2.IconUrl = "none";
					Page.AddCommand(new CmdAddTreeNode(m_treeId, nodeId, node2, true));
					Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, node2.NodeId));
				}
				else if (nodeId.EndsWith("¯RR"))
				{
					// then display review type
					TreeNodeWeb node = new TreeNodeWeb("CODE_" + name + "¯ReviewTypeRR", "Review Type");
					node.IconUrl = "none";
					Page.AddCommand(new CmdAddTreeNode(m_treeId, nodeId, node, true));
					Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, node.NodeId));

					// then display review result
					TreeNodeWeb node2 = new TreeNodeWeb("CODE_" + name + "¯ResultRR", "Result");
					node2.IconUrl = "none";
					Page.AddCommand(new CmdAddTreeNode(m_treeId, nodeId, node2, true));
					Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, node2.NodeId));
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}

		#endregion
	}
}
