using System;
using System.Data;
using System.Web.UI;
using Welririx.Core;
using Welririx.Billing;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Project
{
    /// <summary>
    /// The applet class for the ProjProcessManagerApplet.  The ProcessManager applet uses a tree control
    /// to specify hierarchical data.  The hierarchy this applet represents goes from ProcessState to
    /// ContractorLicense, Inspection, Application, Plan, Condition, Constraint, Details, or Status Check.
    /// </summary>
    public partial class ProjProcessManagerApplet : CDRCommonApplet.CDRProcessManagerAppletBase
    {
        /// <summary>
        /// Initial load of Fee Group, renameing will only be allowed from here, altering Fee group code/name later will crash Fee Edit.
        /// </summary>
        /// <returns></returns>
        private Result InitialLoadFeeGroup()
        {
            Result result = Result.Success;
            try
            {
                // This reads CurrentMode as a string and compares it to the enum's name.
                // InitialLoadApplicationTypeData casts the same state value to the enum instead.
                string sCurrentMode = Converter.CastToString(GetStateValue("CurrentMode"));
                if (sCurrentMode == ApplicationPageMode.Update.ToString())
                {
                    // If the page is not a ProjFeeGroup, oPage is null, and the FindControl call
                    // throws into the catch below.
                    ProjFeeGroup oPage = Page as ProjFeeGroup;
                    EditBox ebFeeGroup = oPage.FindControl("ebFeeGroup") as EditBox;
                    // In Update mode the fee group code stays read-only. Renaming is only possible
                    // through the nav bar item gated by RenameFeeGroupAccessID.
                    if (ebFeeGroup != null)
                        ebFeeGroup.Enabled = false;
                    NavigationBar nbFeeGroup = oPage.FindControl("nbFeeGroup") as NavigationBar;
                    if (nbFeeGroup != null)
                        nbFeeGroup.Items[0].ViewAccessId = RenameFeeGroupAccessID;
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return result;
        }

        /// <summary>
        /// This should be called on intial load of the Project -> Configure -> Application Configuration page to display
        /// the proper UI for the Application Configuration panel. Some controls in this panel are hidden in certain modes
        /// like Update, so they do not have to be changed each time as the page is loaded.
        /// </summary>
        /// <returns></returns>
        private Result InitialLoadApplicationTypeData()
        {
            Result result = Result.Success;
            string sAction = string.Empty;
            try
            {
                // CurrentMode has to be stored as an ApplicationPageMode here. A null or a value
                // of another type throws, and the catch below reports it.
                ApplicationPageMode currentMode =
                    (ApplicationPageMode)GetStateValue("CurrentMode");
                if (currentMode == ApplicationPageMode.Update)
                {
                    // hide the 'Add' link on grids
                    NavigationBar nbCreateApplType =
                        base.FindControl("nbCreateProjApplType") as NavigationBar;
                    // Access id 2628 controls whether the Add link on the application type grid is
                    // shown in Update mode.
                    if (nbCreateApplType != null)
                        nbCreateApplType.Items[0].ViewAccessId = 2628;
                    //if invoked for Clone - make Category visible
                    if (GetStateValue("Action") != null)
                    {
                        sAction = Converter.CastToString(GetStateValue("Action"));
                        // Category is shown only when the Action state value is exactly "Clone".
                        if (sAction.Equals("Clone"))
                        {
                            EditBox ebCategory = base.FindControl("ebCategory") as EditBox;
                            if (ebCategory != null)
                                ebCategory.Visible = true;
                        }
                    }
                }
                else
                {
                    //Create mode - set flags to true by default
                    IApplicationType oApptype = (IApplicationType)base.CompList.GetByID(m_AppTypeCompId);
                    if (oApptype != null)
                    {
                        // These defaults are set only when creating. Update mode keeps the values
                        // already stored on the application type.
                        oApptype.AutoFill = true;
                        oApptype.UseEstimation = true;
                    }
                }

                //show CDR billing fields if CDR billing is licensed
                if (base.HasCDRBillingLicense)
                {
                    IApplicationType oApptype = (IApplicationType)base.CompList.GetByID(m_AppTypeCompId);
                    IBillType oBillType = (IBillType)base.CompList.GetByID(m_BillTypeCompId);
                    EditBox edBillType = base.FindControl("ebBillType") as EditBox;
                    if (edBillType != null)
                    {
                        edBillType.Visible = true;
                        edBillType.Required = true;
                        if (currentMode == ApplicationPageMode.Update)
                        {
                            // When billing is licensed, the bill type can only be changed during
                            // Update mode when an application is being cloned.
                            edBillType.Enabled = this.IsCloningApplication;
                        }
                        // Keys of 0 and 1 are never loaded into the bill type component. oBillType
                        // is not null-checked, so a missing component throws into the catch.
                        if (oApptype != null && oApptype.BillTypeKey > 1)
                        {
                            oBillType.BillTypeKey = oApptype.BillTypeKey;
                            oBillType.LoadByKey();
                        }
                    }

                    DropDownBox edAccountType = base.FindControl("ddbAccountType") as DropDownBox;
                    if (edAccountType != null)
                    {
                        edAccountType.Visible = true;
                    }
                    // Failures here are combined into the returned result, but the bill type and
                    // account type fields have already been shown.
                    result += SetRespAccountHolderDropDownProperties(RespAccountHolderDDBCtrlId);
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return result;
        }

        /// <summary>
        /// Loads cdr bill types which belong to a Common Billing Family
        /// </summary>
        /// <returns></returns>
        private Result LoadCDRBillTypes()
        {
            Result result = Result.Success;
            DropDownBox oDDBox = (DropDownBox)FindControl("ddlBillType");
            if (oDDBox != null)
            {
                SqlBuilder oSqlBuilder = new SqlBuilder(CurrentUser.UserInfo.UsersDefaultProvider);
                oSqlBuilder.InitializeQuery();
                DBOperativeCollection where = new DBOperativeCollection();
                where.Add(new IDOperativeByCommonID("Billing", "BillType.BillingFamily", ComparisonOperator.Equal, 1));
                if (where.Count > 0)
                    oSqlBuilder.SetAllWhereOperatives(where);
                oSqlBuilder.AddTableToQuery("Billing", m_BillTypeCompId);
                // Column order matters: index 0 (the key) becomes the item ID and Value, and index
                // 1 becomes the displayed text.
                oSqlBuilder.AddSelectColumn("Billing", "BillType.BillTypeKey");
                oSqlBuilder.AddSelectColumn("Billing", "BillType.BillType");
                DataSetPager oSet;
                // This method has no catch. A failing query is reported only through the returned
                // result, and the list stays empty when oSet is null.
                result = oSqlBuilder.ExecuteSql(out oSet);

                if (oSet != null)
                {
                    DataTablePager oTable = oSet.Tables[0];
                    DropDownItem oItem;
                    foreach (DataRow oRow in oTable.Rows)
                    {
                        oItem = new DropDownItem();
                        if (oItem != null)
                        {
                            oItem.ID = oRow[0].ToString();
                            oItem.Text = oRow[1].ToString();
                            oItem.Value = oRow[0].ToString();
                        }
                        oDDBox.AddItem(oItem);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a TreeNodeWeb, adds contex menu options for processStateNode 
        /// and adds it to the tree control tree controls
        /// </summary>
        /// <param name="oPS"></param>
        /// <param name="sNodeId"></param>
        /// <returns></returns>
        private string AddProcessStateCommands(IApplicationProcessState oPS, string sNodeId)
        {
            Result result = Result.Success;
            // This "PS@<key>" id is the format that PopulateProcessStateNode, OnEditProcessState
            // and OnDeleteProcessState parse back. Changing it means changing all three.
            string sProcessStateNodeId = "PS@" + oPS.ProcessStateKey.ToString();
            TreeNodeWeb node = new TreeNodeWeb(sProcessStateNodeId, oPS.Code);

            //Add context menu items
            MenuCommand menu = null;

            //'Edit Milestone'
            menu = new MenuCommand(EditProcessStateDisplayText, EditProcessStateHandler);
            menu.ViewAccessId = EditProcessStateAccessID;
            node.ContextMenu.Add(menu);


            //'Delete Milestone'
            menu = new MenuCommand(DeleteProcessStateDisplayText, DeleteProcessStateHandler);
            menu.ViewAccessId = DeleteProcessStateAccessID;
            node.ContextMenu.Add(menu);

            node.IconUrl = "page"; // use icon for grids/pages
            result += Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, sNodeId, node));
            return sProcessStateNodeId;
        }

        /// <summary>
        /// Creates and populates the AC/Insp/Plan/Cond/Fee/Constraint/Details nodes
        /// </summary>
        /// <param name="strNodeId">node name</param>
        /// <returns>result</returns>
        private Result PopulateProcessStateNode(string strNodeId)
        {
            Result result = Result.Success;

            // create node and add in new state deltas
            if (strNodeId.Length > 0)
            {
                // Strips the three-character "PS@" prefix written by AddProcessStateCommands, so
                // "PS@42" gives 42. A node id without that prefix or with a non-numeric key
                // throws, and this method has no catch of its own.
                int nProcStateKeyFromNode = Int32.Parse((strNodeId.Substring(3, strNodeId.Length - 3)));
                IApplicationProcessState oPS = (IApplicationProcessState)NewComponent(ProcessStateMoniker);
                if (oPS != null)
                {
                    oPS.ProcessStateKey = nProcStateKeyFromNode;
                    result = oPS.LoadByKey();
                    if (result.IsSuccess)
                    {
                        // The calls queue the child branches in this order. Their results are
                        // ignored, so the returned result reflects only the milestone load.
                        AddContractorLicenseNode(oPS.ApplicationType.ApplicationTypeKey, oPS.ProcessStateKey, strNodeId);
                        AddInspectionCategoryNode(oPS.ApplicationType.ApplicationTypeKey, oPS.ProcessStateKey, strNodeId);
                        AddPlanReviewCategoryNode(oPS.ApplicationType.ApplicationTypeKey, oPS.ProcessStateKey, strNodeId);
                        AddConditionCategoryNode(oPS.ApplicationType.ApplicationTypeKey, oPS.ProcessStateKey, strNodeId);
                        // Fees are keyed by the application type alone, not by the milestone,
                        // unlike the other branches.
                        AddFeesNode(oPS.ApplicationType.ApplicationTypeKey, strNodeId, DetailsParentNodeType.ProcessStateNode);
                        AddConstraintsNode(oPS.ApplicationType.ApplicationTypeKey, oPS.ProcessStateKey, strNodeId);
                        AddDetailsGroupNode(oPS.ProcessStateKey, DetailsParentNodeType.ProcessStateNode, strNodeId);
                        AddStatusChecksNode(oPS.ProcessStateKey, strNodeId);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Will get and add all the ProcessState to the Tree Control.
        /// </summary>
        /// <param name="strNodeId">node name</param>
        /// <returns>succesful result</returns>
        private Result PopulateProcessStates(string strNodeId)
        {
            Result result = Result.Success;
            try
            {
                // pass in the tree ID and the node ID to reset
                Page.AddCommand(new CmdResetNode(m_PROCESSMANAGER_TREE_ID, strNodeId));
                IApplicationProcessStateCollection oStateList = (IApplicationProcessStateCollection)NewComponent("Welririx.CDR.Project.ApplicationProcessStateCollection", CurrentUser);
                if (oStateList == null)
                {
                    OpenMessageBox("Failed to create ApplicationProcessStateCollection component.");
                    // Returns success even though the collection could not be created. The message
                    // box is the only signal.
                    return result;
                }
                //pass through the application type that the ProcessState belongs to.
                oStateList.ApplicationType = (Int32.Parse(strNodeId.Substring(4, strNodeId.IndexOf("@") - 4)));
                // Milestones appear in ascending DisplayOrder.
                oStateList.SetOrderBy("DisplayOrder", OrderByDirection.Ascending);
                result = oStateList.Load();
                // An empty milestone list adds no nodes. Inside the loop, result is overwritten by
                // each load, so the returned value reflects only the last milestone.
                if (result.IsSuccess && result != Result.NoDataFound)
                {
                    foreach (IApplicationProcessState oPS in oStateList)
                    {
                        result = oPS.Load();

                        if (result.IsSuccess)
                        {
                            //add the milestone node with its context menu
                            AddProcessStateCommands(oPS, strNodeId);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                base.OpenErrorBox(e);
            }
            return result;
        }

        /// <summary>
        /// Populates Application Types in the HTML Tree for given Project Workflow
        /// </summary>
        /// <param name="sNodeId"></param>
        private Result AddApplicationTypesNode(string sNodeId)
        {
            Result result = Result.Success;
            try
            {
                TreeNodeWeb node = new TreeNodeWeb("PSAPTYPE_" + sNodeId, "Application Types");
                node.IconUrl = "page"; // use icon for grids/pages
                Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, sNodeId, node));
                // Queued right after the add, for the same node id that
                // LoadApplicationTypesForProcessState later parses.
                Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, "PSAPTYPE_" + sNodeId));
                return result;
            }
            catch (Exception e)
            {
                base.OpenErrorBox(e);
                return result;
            }
        }

        /// <summary>
        /// Loads grid with application types that belong to selected project workflow (Project Workflow tree)
        /// </summary>
        /// <param name="sProcessState"></param>
        /// <param name="bHandled"></param>
        /// <returns></returns>
        private Result LoadApplicationTypesForProcessState(string sProcessState, out bool bHandled)
        {
            Result result = Result.Success;
            bHandled = true;

            IApplicationProcessState oPS = (IApplicationProcessState)CompList.GetByID(m_ProjProcessState);
            if (oPS != null)
            {
                // The registered component is cleared and reused, so fields from an earlier
                // selection do not carry over. It stays registered under m_ProjProcessState for
                // the grid that is swapped in.
                oPS.Clear();
            }
            else
            {
                oPS = (IApplicationProcessState)ServerApplication.NewComponent(ProcessStateMoniker, null, CurrentUser);
                CompList.Add(oPS, m_ProjProcessState);
            }

            if (oPS != null)
            {
                int nProcStateKeyFromNode = 1; // default to the default app type
                if (sProcessState.StartsWith("PSAPTYPE_"))
                {
                    // "PSAPTYPE_" is nine characters, so the rest of the id is the key.
                    // AddApplicationTypesNode builds that id from its parent node id, so the
                    // parent id has to be numeric here. This method has no catch, so a parse
                    // failure propagates to the caller.
                    nProcStateKeyFromNode = Int32.Parse((sProcessState.Substring(9)));
                }
                // do not load the default app type
                if (nProcStateKeyFromNode != 1)
                {
                    oPS.ProcessStateKey = nProcStateKeyFromNode;
                    result = oPS.LoadByKey();

                    if (result.IsSuccess)
                    {
                        // swaps view to app type grid.
                        CmdSwapView dummy;
                        this.SwapView("uccTypes", PagePath + "/ProjProcessManagerAppTypeGrid.ascx", out dummy);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Populates Status checks in the HTML Tree for given Project Workflow
        /// </summary>
        /// <param name="sNodeId"></param>
        private Result AddStatusChecksNode(Int32 ProcStateKey, string sNodeId)
        {
            Result result = Result.Success;
            try
            {
                // The Status Checks branch is added only for users holding access 2737.
                if (CurrentUser.HasAccess(2737))
                {
                    TreeNodeWeb node = new TreeNodeWeb("PSSTACHK_" + ProcStateKey.ToString(), "Status Checks");
                    node.IconUrl = "none";
                    Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, sNodeId, node));
                    // The node id is built from the milestone key, which
                    // LoadStatusChecksForProcessState reads back after its nine-character prefix.
                    Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, "PSSTACHK_" + ProcStateKey.ToString()));
                }
            }
            catch (Exception e)
            {
                base.OpenErrorBox(e);
            }
            return result;
        }

        /// <summary>
        /// Creates a Details node with children. It is added under either an Application Type node or a Process State node,
        /// depending on the value of "parentNodeType".
        /// </summary>
        /// <param name="parentNodeKey">The Primary key of the parent node which can either be an Application Type or a Process State</param>
        /// <param name="parentNodeType">The type of parent node - Application Type or Process State.</param>
        /// <param name="parentNodeID">The node id of the parent.</param>
        /// <returns></returns>
        private Result AddDetailsGroupNode(int parentNodeKey, DetailsParentNodeType parentNodeType, string parentNodeID)
        {
            Result result = Result.Success;
            try
            {
                string detailsGroupNodeID = null;

                // The group node appears if the user has any of the three detail accesses. Each
                // child method then checks its own access, so a group can show fewer than three
                // children.
                if (CurrentUser.HasAccess(4063) || CurrentUser.HasAccess(4071)
                    || CurrentUser.HasAccess(4067))
                {
                    // The suffix keeps ids distinct when an application type and a process state
                    // share the same key. If parentNodeType is neither value, the id stays null.
                    if (parentNodeType == DetailsParentNodeType.ProcessStateNode)
                        detailsGroupNodeID = m_DetailsGroupNodePrefix + parentNodeKey.ToString() + m_ProcessStateNodeSuffix;
                    else if (parentNodeType == DetailsParentNodeType.AppTypeNode)
                        detailsGroupNodeID = m_DetailsGroupNodePrefix + parentNodeKey.ToString() + m_ApplicationTypeNodeSuffix;

                    TreeNodeWeb detailsGroupTreeNode = new TreeNodeWeb(detailsGroupNodeID, m_DetailsGroupNodeDisplayText);
                    detailsGroupTreeNode.IconUrl = "none";
                    Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, parentNodeID, detailsGroupTreeNode));
                    result += AddApplicationDetailsNode(parentNodeKey, parentNodeType, detailsGroupNodeID);
                    result += AddInspectionDetailsNode(parentNodeKey, parentNodeType, detailsGroupNodeID);
                    result += AddReviewDetailsNode(parentNodeKey, parentNodeType, detailsGroupNodeID);
                }
            }
            catch (Exception e)
            {
                base.OpenErrorBox(e);
            }
            return result;
        }

        /// <summary>
        /// Creates an Application Details node.
        /// </summary>
        /// <param name="parentNodeKey">The Primary key of the parent node which can either be an Application Type or a Process State</param>
        /// <param name="parentNodeType">The type of parent node - Application Type or Process State.</param>
        /// <param name="parentNodeID">The node id of the parent.</param>
        /// <returns></returns>
        private Result AddApplicationDetailsNode(int parentNodeKey, DetailsParentNodeType parentNodeType, string parentNodeID)
        {
            Result result = Result.Success;
            try
            {
                if (CurrentUser.HasAccess(4063))
                {
                    string appDetailsNodeID = null;

                    if (parentNodeType == DetailsParentNodeType.ProcessStateNode)
                        appDetailsNodeID = m_ApplicationDetailsNodePrefix + parentNodeKey.ToString() + m_ProcessStateNodeSuffix;
                    else if (parentNodeType == DetailsParentNodeType.AppTypeNode)
                        appDetailsNodeID = m_ApplicationDetailsNodePrefix + parentNodeKey.ToString() + m_ApplicationTypeNodeSuffix;

                    TreeNodeWeb detailsGroupTreeNode = new TreeNodeWeb(appDetailsNodeID, m_ApplicationDetailsNodeDisplayText);
                    detailsGroupTreeNode.IconUrl = "none";
                    Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, parentNodeID, detailsGroupTreeNode, false));
                    Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, appDetailsNodeID));
                }
            }
            catch (Exception e)
            {
                base.OpenErrorBox(e);
            }
            return result;
        }

        /// <summary>
        /// Creates a Review Details node.
        /// </summary>
        /// <param name="parentNodeKey">The Primary key of the parent node which can either be an Application Type or a Process State</param>
        /// <param name="parentNodeType">The type of parent node - Application Type or Process State.</param>
        /// <param name="parentNodeID">The node id of the parent.</param>
        /// <returns></returns>
        private Result AddReviewDetailsNode(int parentNodeKey, DetailsParentNodeType parentNodeType, string parentNodeID)
        {
            Result result = Result.Success;
            try
            {
                if (CurrentUser.HasAccess(4071))
                {
                    string reviewDetailsNodeID = null;

                    if (parentNodeType == DetailsParentNodeType.ProcessStateNode)
                        reviewDetailsNodeID = m_ReviewDetailsNodePrefix + parentNodeKey.ToString() + m_ProcessStateNodeSuffix;
                    else if (parentNodeType == DetailsParentNodeType.AppTypeNode)
                        reviewDetailsNodeID = m_ReviewDetailsNodePrefix + parentNodeKey.ToString() + m_ApplicationTypeNodeSuffix;

                    TreeNodeWeb detailsGroupTreeNode = new TreeNodeWeb(reviewDetailsNodeID, m_ReviewDetailsNodeDisplayText);
                    detailsGroupTreeNode.IconUrl = "none";
                    Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, parentNodeID, detailsGroupTreeNode, false));
                    Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, reviewDetailsNodeID));
                }
            }
            catch (Exception e)
            {
                base.OpenErrorBox(e);
            }
            return result;
        }

        /// <summary>
        /// Creates an Inspection Details node.
        /// </summary>
        /// <param name="parentNodeKey">The Primary key of the parent node which can either be an Application Type or a Process State</param>
        /// <param name="parentNodeType">The type of parent node - Application Type or Process State.</param>
        /// <param name="parentNodeID">The node id of the parent.</param>
        /// <returns></returns>
        private Result AddInspectionDetailsNode(int parentNodeKey, DetailsParentNodeType parentNodeType, string parentNodeID)
        {
            Result result = Result.Success;
            try
            {
                if (CurrentUser.HasAccess(4067))
                {
                    string inspDetailsNodeID = null;
                    if (parentNodeType == DetailsParentNodeType.ProcessStateNode)
                        inspDetailsNodeID = m_InspectionDetailsNodePrefix + parentNodeKey.ToString() + m_ProcessStateNodeSuffix;
                    else if (parentNodeType == DetailsParentNodeType.AppTypeNode)
                        inspDetailsNodeID = m_InspectionDetailsNodePrefix + parentNodeKey.ToString() + m_ApplicationTypeNodeSuffix;

                    TreeNodeWeb detailsGroupTreeNode = new TreeNodeWeb(inspDetailsNodeID, m_InspectionDetailsNodeDisplayText);
                    detailsGroupTreeNode.IconUrl = "none";
                    Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, parentNodeID, detailsGroupTreeNode, false));
                    Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, inspDetailsNodeID));
                }
            }
            catch (Exception e)
            {
                base.OpenErrorBox(e);
            }
            return result;
        }

        /// <summary>
        /// Loads grid with Status Checks that belong to selected Project Workflow (Process State) (Project Workflow tree)
        /// </summary>
        /// <param name="sProcessState"></param>
        /// <param name="bHandled"></param>
        /// <returns></returns>
        private Result LoadStatusChecksForProcessState(string sProcessState, out bool bHandled)
        {
            Result result = Result.Success;
            bHandled = true;

            IApplicationProcessState oPS = (IApplicationProcessState)CompList.GetByID(m_ProjProcessState);
            if (oPS != null)
            {
                oPS.Clear();
            }
            else
            {
                oPS = (IApplicationProcessState)ServerApplication.NewComponent(ProcessStateMoniker, null, CurrentUser);
                CompList.Add(oPS, m_ProjProcessState);
            }
            if (oPS != null)
            {
                int nProcStateKeyFromNode = 1; // default to the default app type
                if (sProcessState.StartsWith("PSSTACHK_"))
                {
                    // "PSSTACHK_" is nine characters. AddStatusChecksNode writes "PSSTACHK_" plus
                    // the process state key, so "PSSTACHK_42" gives 42.
                    nProcStateKeyFromNode = Int32.Parse((sProcessState.Substring(9)));
                }
                // do not load the default app type
                if (nProcStateKeyFromNode != 1)
                {
                    oPS.ProcessStateKey = nProcStateKeyFromNode;
                    result = oPS.LoadByKey();

                    if (result.IsSuccess)
                    {
                        // swaps view to status check grid.
                        CmdSwapView dummy;
                        this.SwapView("uccTypes", PagePath + "/ProjProcessManagerTabStatusCheck.ascx", out dummy);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Called when user clicks on the 'add Process State' button on the nav bar.
        /// </summary>
        /// <returns>result</returns>
        public Result OnCreateProcessState()
        {
            Result result = Result.Success;

            TreeSelectionState state = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
            // Without a tree selection there is no node to read the application type from, so
            // nothing opens and the result is success.
            if (state == null)
            {
                return result;
            }

            string sNode = state.ActionNodeId;

            try
            {
                IApplicationProcessState oPS = (IApplicationProcessState)CompList.GetByID(m_ProjProcessState);
                if (oPS != null)
                {
                    // The component is reused or created and registered under m_ProjProcessState,
                    // so the milestone page works on the same instance.
                    oPS.Clear();
                }
                else
                {
                    oPS = (IApplicationProcessState)ServerApplication.NewComponent(ProcessStateMoniker, null, CurrentUser);
                    CompList.Add(oPS, m_ProjProcessState);
                }
                // Parsed the same way as in PopulateProcessStates: the text from index 4 up to the
                // first '@' is the application type key. The key is set on the shared component,
                // so the milestone page opens already tied to that application type.
                oPS.ApplicationType.ApplicationTypeKey = (Int32.Parse((sNode.Substring(4, sNode.IndexOf("@") - 4))));
                this.SaveStateValue("CurrentPage", "ProjProcessManagerProcessState.aspx");
                this.SaveStateValue("CurrentMode", "Add");
                this.ClearStateValue("PROCESSSTATE");
                result = OpenModalWindow(PagePath + "/ProjProcessManagerProcessState.aspx", 800, 616, "Milestone");
            }
            catch (Exception e)
            {
                base.OpenErrorBox(e);
            }
            return result;
        }


        /// <summary>
        /// This method is called by the contextMenu Item of an processStateNode
        /// EditProcessState/UpdateProcessState
        /// </summary>
        /// <returns>success/failure of changes</returns>
        public Result OnEditProcessState()
        {
            Result result = Result.Success;
            try
            {
                TreeSelectionState state = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (state == null)
                {
                    return result;
                }
                string sSelNode = state.ActionNodeId;
                IApplicationProcessState oPS = (IApplicationProcessState)CompList.GetByID(m_ProjProcessState);

                // Nothing happens when no component is registered under m_ProjProcessState yet.
                // None is created here.
                if (oPS != null)
                {
                    string[] nodeParts = sSelNode.Split('@');
                    oPS.Clear();
                    // The key is the text after '@', so "PS@42" gives 42.
                    oPS.ProcessStateKey = Int32.Parse(nodeParts[1]);
                    result = oPS.LoadByKey();
                    if (result.IsSuccess && result != Result.NoDataFound)
                    {
                        if (result.IsSuccess)
                        {
                            this.SaveStateValue("CurrentPage", "ProjProcessManagerProcessState.aspx");
                            this.SaveStateValue("CurrentMode", "Update");
                            this.ClearStateValue("PROCESSSTATE");
                            result = OpenModalWindow(PagePath + "/ProjProcessManagerProcessState.aspx",
            800, 616, "Milestone");
                        }
                    }
                    else
                        OpenMessageBox("Failed to load the selected milestone");
                }
            }
            catch (Exception e)
            {
                base.OpenErrorBox(e);
            }
            return result;
        }

        /// <summary>
        /// This method is called by contextMenu item of an processStateNode.
        /// DeleteProcessState
        /// </summary>
        /// <returns></returns>
        public Result OnDeleteProcessState()
        {
            Result result = Result.Success;
            try
            {
                TreeSelectionState state = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (state == null)
                {
                    return result;
                }

                string sSelNode = state.ActionNodeId;

                // A fresh component is used here instead of the one registered under
                // m_ProjProcessState. Deleting therefore does not clear or alter the milestone
                // held for the editor.
                IApplicationProcessState oPS =
                    (IApplicationProcessState)ServerApplication.NewComponent(ProcessStateMoniker, null,
                    CurrentUser);

                if (oPS != null)
                {
                    string[] nodeParts = sSelNode.Split('@');
                    oPS.ProcessStateKey = Int32.Parse(nodeParts[1]);
                    result = oPS.LoadByKey();

                    if (result.IsSuccess && result != Result.NoDataFound)
                    {
                        // Delete runs inside a transaction. Every failure rolls back before a
                        // message is shown.
                        oPS.BeginTransaction();
                        result = oPS.Delete();

                        if (result.IsSuccess)
                        {
                            oPS.CommitTransaction();
                            // The tree node is removed only after the delete commits. A
                            // rolled-back delete leaves the tree unchanged.
                            Page.AddCommand(new CmdTreeDeleteNode(m_PROCESSMANAGER_TREE_ID, sSelNode));
                        }
                        else
                        {
                            oPS.RollBackTransaction();
                            // Code 6012 means the milestone is a default milestone. That case
                            // shows its own message and is returned as success, so callers do not
                            // treat it as a failure. Every other failure keeps its failing result.
                            if (result.Code == 6012L)
                            {
                                base.OpenMessageBox("Milestone is being used as a default milestone.");
                                result = Result.Success;
                            }
                            else
                            {
                                base.OpenMessageBox("Failed to delete the selected milestone.");
                            }
                        }
                    }
                    else
                    {
                        base.OpenMessageBox("Milestone not found.");
                    }
                }
            }
            catch (Exception e)
            {
                base.OpenErrorBox(e);
            }
            return result;
        }

        /// <summary>
        /// Called when user clicks on Cancel in the ProcessState editor
        /// </summary>
        /// <returns>result</returns>
        public Result OnProcessStateCancel()
        {
            // This drops every registered component, including the milestone. The next create or
            // load builds a new one.
            CompList.Clear();
            return CloseView();
        }

        #region Private methods

        /// <summary>
        /// Checks if any of the process state flags has already been used.
        /// If so, the user will not be permitted to reuse the flags.
        /// </summary>
        /// <returns></returns>
        private bool CheckProcessStateFlags()
        {
            // Stays true when no milestone is registered, so the flags are then not checked at
            // all.
            bool bSetFlagsAllowed = true;
            IApplicationProcessState oCurProcessState = (IApplicationProcessState)CompList.GetByID(m_ProjProcessState);
            if (oCurProcessState != null)
            {
                // Both checkbox values are cast straight to bool. A null value throws, and nothing
                // in this method catches it.
                bool isInitial = (bool)GetControlValue("cbInitialProcessState");
                bool isComplete = (bool)GetControlValue("cbCompletedProcessState");
                int appTypeKey = oCurProcessState.ApplicationType.ApplicationTypeKey;

                IApplicationType oAppType = ServerApplication.NewComponent(ApplicationTypeMoniker, null, CurrentUser) as IApplicationType;
                if (oAppType != null)
                {
                    Result result = Result.Success;
                    oAppType.ApplicationTypeKey = appTypeKey;
                    // The application type has to be loaded with its collections, or
                    // ApplicationProcessStates would have nothing to check against.
                    oAppType.ProcessCollectionsRecursively = true;
                    result = oAppType.LoadByKey();

                    if (!result.IsNoDataFound)
                    {
                        foreach (IApplicationProcessState pState in oAppType.ApplicationProcessStates)
                        {
                            if (pState.IsCompletedProcessState)
                            {
                                //if the matching complete process state found is not the process state being modified, dont allow choice of CompleteFlag
                                if (isComplete && pState.ProcessStateKey != oCurProcessState.ProcessStateKey)
                                {
                                    base.OpenMessageBox("Application Type already has a Completed Milestone");
                                    bSetFlagsAllowed = false;
                                    // Stops at the first conflict, so at most one message is shown
                                    // even when both flags clash.
                                    break;
                                }
                            }
                            if (pState.IsInitialProcessState)
                            {
                                //if the matching initial process state found is not the process state being modified, dont allow choice of InitialFlag
                                if (isInitial && pState.ProcessStateKey != oCurProcessState.ProcessStateKey)
                                {
                                    base.OpenMessageBox("Application Type already has an Initial Milestone");
                                    bSetFlagsAllowed = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return bSetFlagsAllowed;
        }
        #endregion Private methods
    }
}
