/*
 * Builds the process-manager tree's application-type branches and drives the type grids shown
 * beside the tree, working from tree node IDs that carry keys inside their text. Tree expansion
 * enters through GetApplicationTypesChildNodes, which reads the acted-on node from the tree's
 * selection state and routes it to PopulateApplicationType or PopulateApplicationCategory; these
 * queue tree commands on Page rather than building controls directly. The node-selection handlers
 * parse keys out of the node ID, reuse or create a collection component kept in CompList under a
 * fixed ID, load it, and swap the matching grid control into the uccTypes view. Constraint editing
 * is a round trip: LoadConstraintsGrid fills the grid with choices from SetEditOptions, and
 * OnUpdateConstraint reads the edited rows back, saves each one in a transaction, cascades the
 * setting through setCascadingMilestone and then refreshes the grid.
 */
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using System;
using System.Collections.Specialized;
using System.Web.UI;
using System.Data;

namespace Welririx.CDR.Project
{
    /// <summary>
    /// The Project applet used to manage project types and related data.
    /// </summary>
    /// 
    public partial class ProjProcessManagerApplet :  CDRCommonApplet.CDRProcessManagerAppletBase
    {
        #region Private/Protected Methods

        /// <summary>
        /// Add the process states node
        /// </summary>
        /// <param name="key">Key of process state</param>
        /// <param name="nodeID">ID of process states category node</param>
        /// <returns>Result indicating success or failure.</returns>
        private Result AddProcessStatesNode(int key, string nodeID)
        {
            // _Result starts as Success, so a user without EditProcessStateAccessID gets Success
            // back with no nodes added; exceptions are shown through OpenErrorBox and the method
            // still returns _Result.
            Result _Result = Result.Success;
            try
            {
                  if(this.CurrentUser.HasAccess(EditProcessStateAccessID))
                  {
                        // The key text sits between index 5 and the first "@": for "TYPE_42@AT"
                        // the "@" is at index 7, so Substring(5, 2) gives "42" and the child ID is
                        // "IPS_42@PS". An ID with no "@" after index 5 makes Substring throw,
                        // which the catch block reports.
                        string ChildNodeId = "IPS_" + nodeID.Substring(5, nodeID.IndexOf("@") - 5 ) + "@PS";
                        TreeNodeWeb treeNodeWeb = new TreeNodeWeb(ChildNodeId, "Milestones");
                        treeNodeWeb.IconUrl = "none";
                        // The Milestones node is queued as a child of nodeID before any command
                        // that refers to ChildNodeId, so the later commands find it.
                        Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, treeNodeWeb, true));

                        // Add the occurances of the application type in the applicable process states
                        IApplicationProcessStateCollection processStates = (IApplicationProcessStateCollection)NewComponent("Welririx.CDR.Project.ApplicationProcessStateCollection");
                        // The process states are selected by the application type key passed in,
                        // not by anything parsed from nodeID.
                        processStates.ApplicationType = key;
                        _Result = processStates.Load();
                        // A NoDataFound load marks the Milestones node as having no further
                        // children, and that same NoDataFound result is what the method returns.
                        if (_Result.IsNoDataFound)
                        {
                              Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, ChildNodeId));
                        }
                        
                        // The "Create a Milestone" menu item, which invokes the
                        // OnCreateProcessState handler by name, is attached to the Milestones node
                        // whether or not any process states were found.
                        MenuCommandCollection commands = new MenuCommandCollection();
                        commands.Add(new MenuCommand("Create a Milestone", "OnCreateProcessState"));                        
                        CmdAddTreeContextMenuCommands getChildNodesCommand = new CmdAddTreeContextMenuCommands(m_PROCESSMANAGER_TREE_ID,  ChildNodeId, true, commands);
                        Page.AddCommand(getChildNodesCommand);
                  }
            } 
            catch(Exception error) 
            { 
                OpenErrorBox(error);
            }

            return _Result;            
        }

        /// <summary>
        /// Add the fees node
        /// </summary>
        /// <param name="key">Key of application type</param>
        /// <param name="nodeID">ID of fee category node</param>
        /// <param name="FeeNodeType"> type of Node where fee comes from</param>
        /// <returns>Result indicating success or failure.</returns>
        private Result AddFeesNode(int key, string nodeID,  DetailsParentNodeType FeeNodeType)
        {
            // ChildNodeId stays empty only when the access check fails, and then no tree command
            // is queued.
            Result _Result = Result.Success;
            string ChildNodeId = "";
        
            try
            {
                  // Only users passing this access check get a Fees node; others get Success and
                  // nothing is added.
                  if(this.CurrentUser.HasAccess(2657))
                  {
                        // A "CAF" node keeps everything after its fourth character: "CAF_17@AT"
                        // becomes "AF_17@AT". Any other node drops its first three characters and
                        // appends the key: nodeID "XYZ123" with key 5 becomes "PF_123*5@AT".
                        if (nodeID.StartsWith("CAF"))
                        {
                              ChildNodeId = "AF_" + nodeID.Substring(4);     
                        }
                    
                        else
                        {
                              ChildNodeId = "PF_" + nodeID.Substring(3) + "*" + key.ToString() + "@AT";
                        }

                        TreeNodeWeb treeNodeWeb = new TreeNodeWeb(ChildNodeId, "Fees");
                        treeNodeWeb.IconUrl = "none";
                        Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, treeNodeWeb, true));
                  
                        // The Fees node is marked as having no further children to fetch, because
                        // its four child nodes are added in this same call by the helpers below.
                        Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID,ChildNodeId));
                  
                        // Each helper gets the Fees node ID as its parent and FeeNodeType; results
                        // are combined with +=, and every helper runs even after an earlier one
                        // fails, since nothing checks _Result between them.
                        _Result += AddInitialDepositNode(key,FeeNodeType, ChildNodeId);
                        _Result += AddAdditionalDepositNode(key,FeeNodeType,ChildNodeId);
                        _Result += AddAtCostNode(key,FeeNodeType,ChildNodeId);
                        _Result += AddRegularNode(key,FeeNodeType,ChildNodeId);
                  }
            } 
            catch(Exception error) 
            { 
                  OpenErrorBox(error);
            }
            
            return _Result;
        }


        /// <summary>
        /// Populate the application type.
        /// </summary>
        /// <param name="nodeID">The node id of the application type.</param>
        /// <returns>Result indicating success or failure.</returns>
        private Result PopulateApplicationType(string nodeID)
        {            
            Result _Result = Result.Success;

            try
            {
                int key = -1;                              // Key of application type, -1 means invalid
                // The key is the text from index 5 up to the last "@AT": "TYPE_42@AT" gives 42.
                // Non-numeric text makes int.Parse throw, which the catch block reports.
                key = int.Parse(nodeID.Substring(5, nodeID.LastIndexOf("@AT") - 5));
     
                // A null component is turned into an exception here so that it reaches
                // OpenErrorBox instead of failing later at the key assignment.
                IApplicationType applType = (IApplicationType)NewComponent(ApplicationTypeMoniker, CurrentUser);
                if (applType == null)
                {
                    throw new Exception("Failed to create ApplicationType component.");
                }
                applType.ApplicationTypeKey = key;
                _Result = applType.Load();
                // The load has to succeed and return data; otherwise a ResultException carrying
                // the load result is thrown, and the catch returns that same failed result.
                if (!_Result.IsSuccess  || _Result == Result.NoDataFound)
                {
                    throw new ResultException("Unable to load application type for node", _Result);
                }
                // The activities/fees node is added before the milestones node under the same
                // nodeID; the returned result comes from AddProcessStatesNode, because it replaces
                // the earlier one.
                _Result = AddActivitiesFeesNode(key, nodeID);
                _Result = AddProcessStatesNode(key, nodeID);
                return _Result;
            }

            catch (Exception error) 
            {                   
                OpenErrorBox(error);
                // Returns whatever _Result held when the exception was thrown, for example the
                // failed load result.
                return _Result;
            }
        }
     

        /// <summary>
        /// Populate the applcation types children nodes.
        /// </summary>
        /// <param name="nodeID">The node id.</param>
        /// <returns>Result indicating success or failure.</returns>
        private Result PopulateApplicationTypesChildNodes(string nodeID)
        {            
            Result _Result = Result.Success;

            try
            {
                // The reset is queued before any child nodes, so the children added below follow
                // it in the page's command queue.
                Page.AddCommand(new CmdResetNode(m_PROCESSMANAGER_TREE_ID, nodeID));

                // Nodes starting with "TYPE" must be application types
                if (nodeID.StartsWith("TYPE_"))
                {
                    return PopulateApplicationType(nodeID);
                }

                // Get the application type that was expanded
                int key;
                // The root application-types node carries no key in its ID, so m_RootKey is used
                // for it.
                if (nodeID == m_APPLICATIONTYPES_ID)
                {
                    key = m_RootKey; 
                }
                else
                {
                    // Other category node IDs begin with the key: "12@AT" gives 12; an ID without
                    // "@AT" makes Substring throw and the catch reports it.
                    key = int.Parse(nodeID.Substring(0, nodeID.LastIndexOf("@AT")));
                }
                return PopulateApplicationCategory(key, nodeID);
            }

            catch (Exception error) 
            {                  
                OpenErrorBox(error);
                // _Result is never reassigned inside the try, so after an error box this returns
                // Success.
                return _Result;
            }
        }


        #endregion Private/Protected Methods

        #region Events

        /// <summary>
        /// Call to get child nodes of application types.
        /// </summary>
        /// <param name="NodeId">Parent Node Id.</param>
        /// <returns>Result indicating success or failure.</returns>
        public Result GetApplicationTypesChildNodes(string NodeId)
        {
            Result r = Result.Success;

            try
            {
               // The as-cast gives null when the tree's control value is not a TreeSelectionState;
               // r then stays Success and nothing is populated.
               TreeSelectionState treeSelState = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
               
               if (treeSelState != null)
               {
                  // The node to populate comes from the selection state's ActionNodeId, not from
                  // the NodeId argument.
                  r = PopulateApplicationTypesChildNodes(treeSelState.ActionNodeId);
               }
            } 
            catch(Exception error) 
            {  
               OpenErrorBox(error);
            }

            return r;
        }
        #endregion Events
        #region UI Event Handlers

        /// <summary>
        /// Called when user has selected a node so that the Inspection Type collection grid can be loaded.
        /// </summary>
        /// <param name="nodeID">The selected node in the process tree.</param>
        /// <param name="bHandled">indicating whether the node selecte has been handled</param>
        public void LoadInspectionsGrid(string nodeID, out bool bHandled)
        {
            // bHandled is set before the try block, so it is true on every path, including a
            // caught exception.
            bHandled = true;
            try
            {
                if (nodeID.StartsWith("PSI_"))
                {
                    ComponentList compList = CompList;
                    // applType is used without a null check, so a missing component under
                    // m_AppTypeCompId surfaces as an exception at the ApplicationTypeKey
                    // assignment below, and the catch block reports it.
                    IApplicationType applType = (IApplicationType)compList.GetByID(m_AppTypeCompId);
                    IInspectionTypeCollection inspTypeColl = (IInspectionTypeCollection)compList.GetByID(m_InspTypeCollCompId);
                    // An existing collection in CompList is cleared and reused; otherwise a new
                    // one is created and registered under m_InspTypeCollCompId so that later
                    // requests find it.
                    if (inspTypeColl != null)
                    {
                        inspTypeColl.Clear();
                    }
                    else
                    {
                        inspTypeColl = (IInspectionTypeCollection)ServerApplication.NewComponent("Welririx.CDR.Project.InspectionTypeCollection", null, CurrentUser);
                        compList.Add(inspTypeColl, m_InspTypeCollCompId);
                    }
                    // This second check covers the case where NewComponent returned null, which
                    // has already been added to CompList at that point.
                    if (inspTypeColl != null)
                    {
                        // Records which kind of grid is showing under the PROCESSSTATE state key.
                        SaveStateValue( "PROCESSSTATE", "Inspections");
                        // The application type is the text from index 4 up to the last "@":
                        // "PSI_42@PS7" gives 42.
                        inspTypeColl.ApplicationType = int.Parse(nodeID.Substring(4, nodeID.LastIndexOf("@")-4));
                        // Two characters after the "@" are skipped before the process-state
                        // number. In "PSI_42@PS7" the "@" is at 6 and the length is 10, and 6 < 7,
                        // so Substring(9) gives 7. "PSI_42@PS" fails the test and falls back to 1.
                        if (nodeID.LastIndexOf("@") < (nodeID.Length - 3))
                        {
                            inspTypeColl.AddOnProcessState = int.Parse(nodeID.Substring(nodeID.LastIndexOf("@")+3));
                        }
                        else
                        {
                            inspTypeColl.AddOnProcessState = 1;
                        }
                        // The shared application type component is pointed at the same key, so it
                        // matches the collection that is being loaded.
                        applType.ApplicationTypeKey = inspTypeColl.ApplicationType;
                        inspTypeColl.Load();
                        CmdSwapView command;
                        // The grid control is swapped in after the collection is loaded.
                        SwapView("uccTypes", PagePath + "/ProjInspectionTypesGrid.ascx", out command);
                    }
                    else
                    {
                        OpenMessageBox("Failed to create InspectionTypeCollection component.");
                    }
                }
                else
                {
                    // Any other node ID shows the application types grid instead.
                    CmdSwapView command;
                    SwapView("uccTypes", PagePath + "/ProjApplicationTypesGrid.ascx", out command);
                }
            }
            catch (Exception error)
            {
                OpenErrorBox(error);
            }
        }

        /// <summary>
        /// Called when user has selected a node so that the Review Type collection grid can be loaded.
        /// </summary>
        /// <param name="nodeID">The selected node in the process tree.</param>
        /// <param name="bHandled">indicating whether the node selecte has been handled</param>
        public void LoadReviewsGrid(string nodeID, out bool bHandled)
        {
            // bHandled is true on every path here too, including a caught exception.
            bHandled = true;
            try
            {
                if (nodeID.StartsWith("PSR_"))
                {
                    ComponentList compList = CompList;
                    // As with inspections, a missing application type component only surfaces as
                    // an exception at the key assignment below.
                    IApplicationType applType = (IApplicationType)compList.GetByID(m_AppTypeCompId);
                    IReviewTypeCollection reviewTypeColl = (IReviewTypeCollection)compList.GetByID(m_ReviewTypeCollCompId);
                    if (reviewTypeColl != null)
                    {
                        reviewTypeColl.Clear();
                    }
                    else
                    {
                        // A newly created collection is registered under m_ReviewTypeCollCompId
                        // before the null check that follows.
                        reviewTypeColl = (IReviewTypeCollection)ServerApplication.NewComponent("Welririx.CDR.Project.ReviewTypeCollection", null, CurrentUser);
                        compList.Add(reviewTypeColl, m_ReviewTypeCollCompId);
                    }
                    if (reviewTypeColl != null)
                    {
                        SaveStateValue( "PROCESSSTATE", "Reviews");
                        reviewTypeColl.ApplicationType = int.Parse(nodeID.Substring(4, nodeID.LastIndexOf("@") - 4));
                        // Unlike inspections and conditions, the process-state number is expected
                        // immediately after the "@". For "PSR_42@7" the "@" is at 6 and the length
                        // is 8, and 6 < 7, so Substring(7) gives 7. "PSR_42@" falls back to 1.
                        if (nodeID.LastIndexOf("@") < (nodeID.Length - 1))
                        {
                            reviewTypeColl.AddOnProcessState = int.Parse(nodeID.Substring(nodeID.LastIndexOf("@") +1));
                        }
                        else
                        {
                            reviewTypeColl.AddOnProcessState = 1;
                        }
                        applType.ApplicationTypeKey = reviewTypeColl.ApplicationType;
                        reviewTypeColl.Load();
                        CmdSwapView command;
                        SwapView("uccTypes", PagePath + "/ProjReviewTypesGrid.ascx", out command);
                    }
                    else
                    {
                        OpenMessageBox("Failed to create ReviewTypeCollection component.");
                    }
                }
                else
                {
                    CmdSwapView command;
                    SwapView("uccTypes", PagePath + "/ProjApplicationTypesGrid.ascx", out command);
                }
            }
            catch (Exception error)
            {
                OpenErrorBox(error);
            }
        }

        /// <summary>
        /// Called when user has selected a node so that the Condition Type collection grid can be loaded.
        /// </summary>
        /// <param name="nodeID">The selected node in the process tree.</param>
        /// <param name="bHandled">indicating whether the node selecte has been handled</param>
        public void LoadConditionsGrid(string nodeID, out bool bHandled)
        {
            // bHandled is true on every path, including a caught exception.
            bHandled = true;
            try
            {
                if (nodeID.StartsWith("PSC_"))
                {
                    ComponentList compList = CompList;
                    IApplicationType applType = (IApplicationType)compList.GetByID(m_AppTypeCompId);
                    // The same reuse-or-create pattern as the other grids, stored under
                    // m_ConditionTypeCollCompId.
                    IConditionTypeCollection conditionTypeColl = (IConditionTypeCollection)compList.GetByID(m_ConditionTypeCollCompId);
                    if (conditionTypeColl != null)
                    {
                        conditionTypeColl.Clear();
                    }
                    else
                    {
                        conditionTypeColl = (IConditionTypeCollection)ServerApplication.NewComponent("Welririx.CDR.Project.ConditionTypeCollection", null, CurrentUser);
                        compList.Add(conditionTypeColl, m_ConditionTypeCollCompId);
                    }
                    if (conditionTypeColl != null)
                    {
                        SaveStateValue("PROCESSSTATE", "Conditions");
                        // Parsed the same way as inspections: "PSC_42@PS7" gives application type
                        // 42, and process state 7 once the two characters after "@" are skipped;
                        // without trailing digits it falls back to 1.
                        conditionTypeColl.ApplicationType = int.Parse(nodeID.Substring(4, nodeID.LastIndexOf("@")-4));
                        if (nodeID.LastIndexOf("@") < (nodeID.Length - 3))
                        {
                            conditionTypeColl.AddOnProcessState = int.Parse(nodeID.Substring(nodeID.LastIndexOf("@")+3));
                        }
                        else
                        {
                            conditionTypeColl.AddOnProcessState = 1;
                        }
                        // Keeps the shared application type component on the same key as the
                        // conditions that are being loaded.
                        applType.ApplicationTypeKey = conditionTypeColl.ApplicationType;
                        conditionTypeColl.Load();
                        CmdSwapView command;
                        SwapView("uccTypes", PagePath + "/ProjConditionTypesGrid.ascx", out command);
                    }
                    else
                    {
                        OpenMessageBox("Failed to create ConditionTypeCollection component.");
                    }
                }
                else
                {
                    CmdSwapView command;
                    SwapView("uccTypes", PagePath + "/ProjApplicationTypesGrid.ascx", out command);
                }
            }
            catch (Exception error)
            {
                OpenErrorBox(error);
            }
        }


        /// <summary>
        /// Called to load the constraint collection in the correct grid
        /// </summary>
        /// <param name="gConstraints">Grid to fill.</param>
        /// <param name="constriantsToLoad">Constraints to show in the grid.</param>
        private void LoadConstraintsGridData(Grid gConstraints, IConstraintCollection constriantsToLoad)
        {
            // A null collection or a null grid leaves the grid untouched and raises no error.
            if(constriantsToLoad != null)
            {
                if(gConstraints != null)
                {
                    ListDictionary editOptions;
                    string rowId;
                    foreach(IConstraint con in constriantsToLoad)
                    {
                        // A fresh option list is built for each row, because the choices depend on
                        // each constraint's control type.
                        editOptions = new ListDictionary(); 

                        // Each constraint gets its own row; the hidden key columns are filled so
                        // that OnUpdateConstraint can reload the constraint from the row.
                        rowId = gConstraints.AddRow();

                        gConstraints.SetCellData(rowId, "gcConstraint", con.ConstraintName);
                        gConstraints.SetCellData(rowId, "gcConstraintKey", con.ConstraintKey);
                        gConstraints.SetCellData(rowId, "gcApplTypeKey", con.ApplicationTypeKey.ApplicationTypeKey);
                        gConstraints.SetCellData(rowId, "gcMilestoneKey", con.Milestone.ProcessStateKey);
                        SetEditOptions(ref editOptions, con, false);
                        // The drop-down's selected value is the setting's enum name, which matches
                        // the option values that SetEditOptions adds and that OnUpdateConstraint
                        // switches on.
                        gConstraints.SetCellValueList(rowId, "gcSetting", editOptions, con.Setting.ToString());
                    }
                }
            }

        }

        /// <summary>
        /// Called to load the constraint collection in the correct grid
        /// </summary>
        /// <param name="gsConstraints">Grid state to fill.</param>
        /// <param name="constriantsToLoad">Constraints to show in the grid.</param>
        private void LoadConstraintsGridData(GridState gsConstraints, IConstraintCollection constriantsToLoad)
        {
            // This overload fills the posted grid state instead of a live Grid control and writes
            // the same columns, so the two stay interchangeable.
            if(constriantsToLoad != null)
            {
                if(gsConstraints != null)
                {
                    ListDictionary editOptions;
                    string rowId;
                    foreach(IConstraint con in constriantsToLoad)
                    {
                        editOptions = new ListDictionary(); 

                        // Rows are only appended here; callers clear the grid state first to avoid
                        // duplicates.
                        rowId = gsConstraints.AddRow();

                        gsConstraints.SetCellData(rowId, "gcConstraint", con.ConstraintName);
                        gsConstraints.SetCellData(rowId, "gcConstraintKey", con.ConstraintKey);
                        gsConstraints.SetCellData(rowId, "gcApplTypeKey", con.ApplicationTypeKey.ApplicationTypeKey);
                        gsConstraints.SetCellData(rowId, "gcMilestoneKey", con.Milestone.ProcessStateKey);
                        SetEditOptions(ref editOptions, con, false);
                        gsConstraints.SetCellValueList(rowId, "gcSetting", editOptions, con.Setting.ToString());
                    }
                }
            }

        }

        /// <summary>
        /// Called when user has selected a node so that the Constraint collection grid can be loaded.
        /// </summary>
        /// <param name="nodeID">The selected node in the process tree.</param>
        /// <param name="swapView">Whether the constraints grid view is swapped in.</param>
        /// <param name="bHandled">indicating whether the node selecte has been handled</param>
        public void LoadConstraintsGrid(string nodeID, bool swapView, out bool bHandled)
        {
            Result result = Result.Success;
            // bHandled is true on every path, including a caught exception.
            bHandled = true;
            try
            {
                ComponentList compList = CompList;
                // The constraint collection is reused from CompList, cleared first, or created and
                // registered under m_ConstraintsCollCompId, where OnUpdateConstraint later looks
                // for it.
                IConstraintCollection constriantsColl = (IConstraintCollection)compList.GetByID(m_ConstraintsCollCompId);
                if (constriantsColl != null)
                {
                    constriantsColl.Clear();
                }
                else
                {
                    constriantsColl = (IConstraintCollection)ServerApplication.NewComponent("Welririx.CDR.Project.ConstraintCollection", null, CurrentUser);
                    compList.Add(constriantsColl, m_ConstraintsCollCompId);
                }

                // "PSCS_" IDs select by milestone; every other ID is treated as carrying an
                // application type key.
                if (nodeID.StartsWith("PSCS_"))
                {
                    if (constriantsColl != null)
                    {
                        // Set the view on the component - select the constraints for the milestone in the node id
                        constriantsColl.ApplicationTypeKey = 1;
                        // The milestone is everything after the last "@": "PSCS_XXXX@3" gives 3,
                        // and the text between prefix and "@" is not read. The application type
                        // key is set to the fixed value 1.
                        constriantsColl.Milestone = int.Parse(nodeID.Substring( nodeID.LastIndexOf("@")+1 ) );
                        constriantsColl.Load();
                        // swapView chooses between loading a newly swapped-in Grid control and
                        // refilling the grid state already on the page.
                        if (swapView)
                        {
                            CmdSwapView command;
                            SwapView("uccTypes", PagePath + "/ProjConstraintsGrid.ascx", out command);
                            // The grid is looked up only after SwapView, so it is searched for in
                            // the newly loaded grid control.
                            Grid gConstraints = (Grid)FindControl("gConstraintsGrid");
                            if (gConstraints != null)
                            {
                                LoadConstraintsGridData(gConstraints, constriantsColl);
                                // Rows are sorted by constraint name, in ascending order.
                                gConstraints.SortColumn = "gcConstraint";                            
                                gConstraints.SortAscending = true;
                            }
                            else
                            {
                                OpenMessageBox("Failed to find Constraints grid.");
                            }
                        }//end swapView
                        else
                        {
                            GridState gConstraints = (GridState)GetControlValueContaining("gConstraintsGrid");
                            if (gConstraints != null)
                            {
                                // The posted grid state still holds the old rows, so it is cleared
                                // before refilling.
                                gConstraints.ClearData();
                                LoadConstraintsGridData(gConstraints, constriantsColl);
                            }
                            else
                            {
                                OpenMessageBox("Failed to find Constraints grid.");
                            }
                        }//end no swapView
                    }
                    else
                    {
                        OpenMessageBox("Failed to create ConstraintsCollection component.");
                    }
                }
                else
                {
                    // The application type key runs from index 6 up to the last "@": "CSCAT_12@AT"
                    // gives 12, which is the form OnUpdateConstraint builds; the milestone is set
                    // to the fixed value 1.
                    if (constriantsColl != null)
                    {
                        // Set the view on the component
                        constriantsColl.ApplicationTypeKey = int.Parse(nodeID.Substring(6, nodeID.LastIndexOf("@") - 6 ));
                        constriantsColl.Milestone = 1;
                        constriantsColl.Load();
                        if (swapView)
                        {
                            CmdSwapView command;
                            SwapView("uccTypes", PagePath + "/ProjConstraintsGrid.ascx", out command);
                            Grid gConstraints = (Grid)FindControl("gConstraintsGrid");
                            if (gConstraints != null)
                            {
                                LoadConstraintsGridData(gConstraints, constriantsColl);
                                gConstraints.SortColumn = "gcConstraint";                            
                                gConstraints.SortAscending = true;
                            }
                            else
                            {
                                OpenMessageBox("Failed to find Constraints grid.");
                            }
                        }
                        else
                        {
                            // In this branch a missing grid state is passed over without a message
                            // box.
                            GridState gConstraints = (GridState)GetControlValueContaining("gConstraintsGrid");
                            if (gConstraints != null)
                            {
                                gConstraints.ClearData();
                                LoadConstraintsGridData(gConstraints, constriantsColl);
                            }
                        }
                    }
                    else
                    {
                        OpenMessageBox("Failed to create ConstraintsCollection component.");
                    }
                }
               
            }
            catch (Exception error)
            {
                OpenErrorBox(error);
            }
           
        }

        /// <summary>
        /// Sets the values of the grid drop-down for configurable constraints
        /// </summary>
        /// <param name="_EditOptions">Edit Options in the drop-down</param>
        /// <param name="oCon">constraint being configured</param>
        /// <param name="bInStart">Whether the constraint belongs to the start milestone</param>
        private void SetEditOptions(ref ListDictionary _EditOptions, IConstraint oCon, bool bInStart) 
        {
            // Each option is stored with display text as its key and the setting name as its
            // value; the values are the strings OnUpdateConstraint turns back into
            // CDRConstraintsEnum.
            switch (oCon.ConstraintControlType)
            {
                case CDRConstraintControlEnum.TextBox:
                    // Under the VBFB account type configuration a text box offers only "Required".
                    // Otherwise, for example with bInStart false, it offers Default Available,
                    // Display Only, Not Present and Required.
                    if (oCon.ApplicationTypeKey.AccountTypeConfiguration != CDRAccountTypeConfiguration.VBFB)
                    {
                        _EditOptions.Add("Default Available", "Default");
                        if (!bInStart)
                        {
                            _EditOptions.Add("Display Only", "DisplayOnly");
                        }
                        _EditOptions.Add("Not Present", "NotPresent");
                    }
                    _EditOptions.Add("Required", "Required");
                    break;
                // For drop-downs and date-times, bInStart removes only "Not Present", whereas for
                // text boxes it removes "Display Only".
                case CDRConstraintControlEnum.DropDown:
                    _EditOptions.Add("Default Available", "Default");
                    _EditOptions.Add("Required", "Required");
                    _EditOptions.Add("Display Only", "DisplayOnly");
                    if (!bInStart)
                    {
                        _EditOptions.Add("Not Present", "NotPresent");
                    }
                    break;
                case CDRConstraintControlEnum.DateTime:
                    _EditOptions.Add("Default Available", "Default");
                    _EditOptions.Add("Required", "Required");
                    _EditOptions.Add("Display Only", "DisplayOnly");
                    if (!bInStart)
                    {
                        _EditOptions.Add("Not Present", "NotPresent");
                    }
                    break;
                // Panels and tabs are the only control types given the "Available" option.
                case CDRConstraintControlEnum.Panel:
                    _EditOptions.Add("Default", "Default");
                    _EditOptions.Add("Required", "Required");
                    _EditOptions.Add("Display Only", "DisplayOnly");
                    _EditOptions.Add("Not Present", "NotPresent");
                    _EditOptions.Add("Available", "Available");
                    break;
                case CDRConstraintControlEnum.Tab:
                    _EditOptions.Add("Default", "Default");
                    _EditOptions.Add("Required", "Required");
                    _EditOptions.Add("Display Only", "DisplayOnly");
                    _EditOptions.Add("Not Present", "NotPresent");
                    _EditOptions.Add("Available", "Available");
                    break;
                // Labels offer only the default (shown as display only) and "Not Present".
                case CDRConstraintControlEnum.Label:
                    _EditOptions.Add("Default Display Only", "Default");
                    _EditOptions.Add("Not Present", "NotPresent");
                    break;

                // Any other control type gets the four common options, whatever bInStart is.
                default:
                    _EditOptions.Add("Default Available", "Default");
                    _EditOptions.Add("Required", "Required");
                    _EditOptions.Add("Display Only", "DisplayOnly");
                    _EditOptions.Add("Not Present", "NotPresent");
                    break;
            }
        }

        /// <summary>
        /// Called to save updated constraints to the database.
        /// </summary>
        /// <returns>Result indicating success or failure.</returns>
        public Welririx.Core.Result OnUpdateConstraint()
        {
            Result result = Result.Success;
            try
            {
                ComponentList compList = CompList;
                IConstraintCollection constriantsColl = null;
                // The collection is the one LoadConstraintsGrid registered; without it the method
                // returns an error result before touching any row.
                constriantsColl = (IConstraintCollection)compList.GetByID(m_ConstraintsCollCompId);
                if (constriantsColl == null)
                {
                    return new Result(100L, ResultSeverity.Error, "Could not load Constraint Collection from component list.");
                }
                int appTypeKey = constriantsColl.ApplicationTypeKey;

                // One constraint component is reused for every updated row, and each row
                // overwrites its keys before reloading it.
                IConstraint constraint = (IConstraint)ServerApplication.NewComponent("Welririx.CDR.Project.Constraint", null, CurrentUser);
                if (constraint != null)
                {
                    GridState gConstraints = (GridState)GetControlValueContaining("gConstraintsGrid");   
                    // A missing grid state, or one with no updated rows, returns an error result
                    // without saving anything.
                    if (gConstraints == null || gConstraints.UpdatedRows.Count == 0)
                    {
                        return new Result(100L, ResultSeverity.Error, "Could not find grid or updated rows in control list");
                    }

                    foreach (GridState.GridRow row in gConstraints.UpdatedRows)
                    {
                        // After the first failure result stays unsuccessful, so the remaining rows
                        // are skipped.
                        if (result.IsSuccess)
                        {
                            // The row's hidden key cells rebuild the constraint, its application
                            // type and its milestone; each is reloaded by key so that the database
                            // values are current.
                            constraint.ConstraintName = row.Cells["gcConstraint"].Value.ToString();
                            constraint.ConstraintKey = int.Parse(row.Cells["gcConstraintKey"].Value.ToString());
                            constraint.ApplicationTypeKey.ApplicationTypeKey = int.Parse(row.Cells["gcApplTypeKey"].Value.ToString());
                            constraint.ApplicationTypeKey.LoadByKey();
                            constraint.Milestone.ProcessStateKey = int.Parse(row.Cells["gcMilestoneKey"].Value.ToString());
                            constraint.Milestone.LoadByKey();
                            // The constraint's own load result decides whether the row is saved.
                            result = constraint.LoadByKey();

                            if (result.IsSuccess)
                            {
                                if(!result.IsNoDataFound)
                                {
                                    
                                    // Setting strings not listed here leave the loaded setting
                                    // unchanged, but the constraint is still updated.
                                    switch (row.Cells["gcSetting"].Value.ToString())
                                    {
                                        case "Default" :
                                            constraint.Setting = CDRConstraintsEnum.Default;
                                            break;
                                        case "Available" :
                                            constraint.Setting = CDRConstraintsEnum.Available;
                                            break;
                                        case "Required" :
                                            constraint.Setting = CDRConstraintsEnum.Required;
                                            break;
                                        case "DisplayOnly" :
                                            constraint.Setting = CDRConstraintsEnum.DisplayOnly;
                                            break;
                                        case "NotPresent" :
                                            constraint.Setting = CDRConstraintsEnum.NotPresent;
                                            break;
                                    }

                                    // The update and any cascade share the OnEditConstraint
                                    // transaction, so a failed cascade rolls back this
                                    // constraint's own update as well.
                                    result = constraint.BeginTransaction("OnEditConstraint");
                                    if (result.IsSuccess)
                                    {
                                        result = constraint.Update();
                                        if (result.IsSuccess)
                                        {
                                            // Cascading runs only when the milestone key is above
                                            // 1 and its DisplayOrder is above 0.
                                            if (constraint.Milestone.ProcessStateKey > 1 && constraint.Milestone.DisplayOrder > 0)
                                            {
                                                result = setCascadingMilestone(constraint);
                                            }

                                            if (result.IsSuccess)
                                            {
                                                result = constraint.CommitTransaction("OnEditConstraint");
                                            }
                                            else
                                            {
                                                // After a rollback result stays unsuccessful, so
                                                // later rows are skipped.
                                                constraint.RollBackTransaction("OnEditConstraint");
                                                OpenMessageBox("Update failed on cascading milestones. Constraint cannot be updated.");
                                            }
                                        }
                                        else
                                        {
                                            constraint.RollBackTransaction("OnEditConstraint");
                                            OpenMessageBox("Update failed. Constraint cannot be updated.");
                                        }
                                    }

                                }
                            }
                        }
                    }
                    // result is replaced by this reload's result, which becomes the return value.
                    result = constriantsColl.Load();
                    
                    // The refresh uses the last row's constraint. A key above 1 rebuilds a
                    // "CSCAT_<key>@AT" ID that LoadConstraintsGrid parses by application type;
                    // otherwise "PSCS_XXXX@<milestone>" is built and parsed by milestone. Neither
                    // refresh swaps the view.
                    if(constraint.ApplicationTypeKey.ApplicationTypeKey > 1)
                    {
                        bool bHandled;
                        //the types grid with application types
                        LoadConstraintsGrid("CSCAT_" + constraint.ApplicationTypeKey.ApplicationTypeKey + "@AT", false, out bHandled);    
                    }
                    else
                    {
                        bool bHandled;
                        //the types grid with begin/end 
                        LoadConstraintsGrid("PSCS_XXXX@" + constraint.Milestone.ProcessStateKey, false, out bHandled);  
                    }
                }
            }
            catch(Exception error)
            {
                OpenErrorBox(error);
            }

            return result;
        }

        /// <summary>
        /// Carries an edited constraint's setting forward to later milestones of the same
        /// application type. A constraint is picked if its milestone belongs to that application
        /// type, its milestone's DisplayOrder is greater than the edited one's, and its
        /// ConstraintControlType matches, as does its ConstraintName: the match is by constraint
        /// name. Example: an edit on a milestone with DisplayOrder 2 updates matching constraints
        /// on milestones with DisplayOrder 3, 4 and so on, never on 2 or lower.
        /// </summary>
        public Result setCascadingMilestone(IConstraint oConstraintComp)
        {
            Result result = Result.Success;
            // A failed component creation skips the cascade and returns Success.
            IConstraintCollection constriantsToUpdate = (IConstraintCollection)ServerApplication.NewComponent("Welririx.CDR.Project.ConstraintCollection", CurrentUser);
            
            if(constriantsToUpdate != null)
            {
                DBOperativeCollection operatives = new DBOperativeCollection();
                // The four filters are combined into one load: the same application type, a later
                // DisplayOrder, the same control type and the same constraint name.
                operatives.Add(new IDOperativeByCommonID("CDR.Project", "Constraint.Milestone.ApplicationType.ApplicationTypeKey", ComparisonOperator.Equals, oConstraintComp.Milestone.ApplicationType.ApplicationTypeKey));
                operatives.Add(new IDOperativeByCommonID("CDR.Project", "Constraint.Milestone.DisplayOrder", ComparisonOperator.GreaterThan, oConstraintComp.Milestone.DisplayOrder));
                operatives.Add(new IDOperativeByCommonID("CDR.Project", "Constraint.ConstraintControlType", ComparisonOperator.Equals, oConstraintComp.ConstraintControlType));
                operatives.Add(new IDOperativeByCommonID("CDR.Project", "Constraint.ConstraintName", ComparisonOperator.Equals, oConstraintComp.ConstraintName));
                result = constriantsToUpdate.Load(operatives);
                // A load that finds nothing returns its result unchanged, with no updates made.
                if (result.IsSuccess && !result.IsNoDataFound)
                {
                    foreach (IConstraint constraint in constriantsToUpdate)
                    {
                        constraint.Setting = oConstraintComp.Setting;
                        // Update results are accumulated with +=, so every matched constraint is
                        // updated even after one of them fails, and the combined result goes back
                        // to the caller.
                        result += constraint.Update();
                    }
                }
            }
            return result;
        }
        #endregion UI Event Handlers

    }
}
