/*
 * Handles the process manager tree's actions for application, inspection and review detail types,
 * and for its fee nodes. The create and edit handlers record 'CurrentMode' and find the target
 * item, either from the tree selection or from a saved 'DtlTypeNode' state value. They put the
 * collection, the item and a mode string into an ArrayList and open a child applet whose callback
 * refreshes the matching grid. The delete handlers read an item's access group key, delete the
 * grid rows, then delete that access group. The fee helpers encode parent keys into tree node IDs
 * with prefixes and suffixes, and the fee grid loaders parse those IDs back to load the
 * application type component shared through CompList.
 */
namespace Welririx.CDR.Project
{
    using System;
    using System.Collections;

    using Welririx.Core;
    using Welririx.Core.AccessControl;
    using Welririx.Core.Business;

    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;
    using Welririx.UI.Web.Events;


    public partial class ProjProcessManagerApplet : CDRCommonApplet.CDRProcessManagerAppletBase
    {
        #region Details Actions

        #region Create Methods

        /// <summary>
        /// Opens the application detail child applet in add mode for a new ApplicationDetailType
        /// placed under the selected tree node. The parent is the action node when it matches the
        /// application details grid, and otherwise a saved 'DtlTypeNode' value. A key parsed from
        /// that parent ID becomes either the new item's process state, whose application type it
        /// then copies, or its application type. Returns the tree-match failure, the node error, or
        /// the child applet's result.
        /// </summary>
        public Result OnCreateApplicationDetailType()
        {
            Result result = Result.Success;

            // Saved before the tree is checked, so the mode reads 'Add' even when the method ends
            // without opening the child applet.
            SaveStateValue("CurrentMode", "Add");

            // When this is null the whole body is skipped and Success is returned.
            TreeSelectionState tree = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;

            if (tree != null)
            {
                String parentID = "";
                bool isMatch = false;

                // result is replaced by the match outcome, and a failed match is returned with no
                // further step. isMatch reports whether the action node itself is an application
                // details node.
                result = NodeTypeMatch(tree, "gridApplicationDetails", "gridColumn5", m_ApplicationDetailsNodePrefix, out isMatch);
                if (result.IsSuccess)
                {
                    if (isMatch)
                    {
                        // The current node is a ApplicationDetails node
                        parentID = tree.ActionNodeId;
                    }
                    else if (GetStateValue("DtlTypeNode") != null)
                    {
                        // The current node is a child node of ApplicationDetails node
                        parentID = GetStateValue("DtlTypeNode").ToString();
                    }

                    // parentID stays empty when the action node does not match and no
                    // 'DtlTypeNode' value was saved. The error is added to result and no component
                    // is created.
                    if (parentID.Length == 0)
                    {
                        result += new Result(21, ResultSeverity.Error, "Invalid Node Selection");
                    }
                    else
                    {
                        // The current collection is fetched by ID so the child applet gets it as
                        // the first payload entry.
                        IApplicationDetailTypeCollection applicationDetailTypes = (IApplicationDetailTypeCollection)CompList.GetByID(m_APPLICATIONDETAILTYPECOLLECTION_ID);

                        // Check if ApplicationDetailType component exists
                        if (CompList.GetByID(m_APPLICATIONDETAILTYPE_ID) != null)
                        {
                            // Remove component from comp list if it exists since the component
                            // will be added again
                            CompList.RemoveByID(m_APPLICATIONDETAILTYPE_ID);
                        }

                        // Create new ApplicationDetailType component and add to comp list
                        IApplicationDetailType applicationDetailType = (IApplicationDetailType)NewComponent(ApplDetailTypeMoniker);

                        // Only a created component is registered, under the same ID cleared just
                        // above, so CompList holds at most one item under that ID.
                        if (applicationDetailType != null)
                        {
                            CompList.Add(applicationDetailType, m_APPLICATIONDETAILTYPE_ID);
                        }

                        // Payload for the child applet: index 0 is the collection, index 1 the
                        // item, index 2 the mode string. The edit handlers send the same shape
                        // with 'Update'.
                        ArrayList collection = new ArrayList();

                        collection.Add(applicationDetailTypes);
                        collection.Add(applicationDetailType);
                        collection.Add("Add");

                        // Determine if it is a child node of ApplicationDetails node or of ProcessState node (event add)
                        if (parentID.EndsWith(m_ProcessStateNodeSuffix))
                        {
                            // The key is the text between the first '_' and the first '@'. For an
                            // ID shaped like 'X_15@...' the span starts after '_' and is 2
                            // characters long, giving 15. int.Parse throws if the span is not an
                            // integer.
                            int parentKey = int.Parse(parentID.Substring(parentID.IndexOf("_") + 1, parentID.IndexOf('@') - parentID.IndexOf("_") - 1));
                            applicationDetailType.AddOnProcessState.ProcessStateKey = parentKey;
                            // The process state must be loaded before the next line, which copies
                            // its application type key onto the new item.
                            applicationDetailType.AddOnProcessState.LoadByKey();

                            applicationDetailType.ApplicationType.ApplicationTypeKey = applicationDetailType.AddOnProcessState.ApplicationType.ApplicationTypeKey;
                            
                            // true marks a process-state parent. OnEditApplicationDetailType sends
                            // true for the same kind of node.
                            result = CallChildApplet(
								ApplicationDetailAppletMoniker,
								new EventDelegate(UpdateApplicationDetailsGrid), 
								new object[] { collection, true });
                        }
                        else
                        {
                            // Node is a child of ApplicationDetails node
                            int parentKey = int.Parse(parentID.Substring(parentID.IndexOf("_") + 1, parentID.IndexOf('@') - parentID.IndexOf("_") - 1));
                            // For this parent the number from the same '_' to '@' span is the
                            // application type key.
                            applicationDetailType.ApplicationType.ApplicationTypeKey = parentKey;

                            // false marks an application-type parent.
                            result = CallChildApplet(
								ApplicationDetailAppletMoniker,
								new EventDelegate(UpdateApplicationDetailsGrid), 
								new object[] { collection, false });
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Add-mode counterpart for inspection detail types. The parent ID is chosen the same way.
        /// The key is the text left after removing the inspection prefix and a node suffix, and it
        /// is set on the new item's InspectionType as either its add-on process state or its
        /// application type. The inspection detail child applet then opens. The returned result
        /// gathers the tree match, the node error and the load outcomes, not the child applet's
        /// result.
        /// </summary>
        public Result OnCreateInspectionDetailType()
        {
            Result result = Result.Success;
            SaveStateValue("CurrentMode", "Add");

            TreeSelectionState tree = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;

            if (tree != null)
            {
                string parentID = "";
                bool isMatch = false;

                // Matches against the inspection details grid and prefix, and a failure is
                // returned without any further step.
                result = NodeTypeMatch(tree, "gridInspectionDetails", "gridColumn5", m_InspectionDetailsNodePrefix, out isMatch);
                if (result.IsSuccess)
                {
                    if (isMatch)
                    {
                        // The current node is a InspectionDetailsGrid node
                        parentID = tree.ActionNodeId;
                    }
                    else if (GetStateValue("DtlTypeNode") != null)
                    {
                        // The current node is a child node of InspectionDetailsGrid node
                        parentID = GetStateValue("DtlTypeNode").ToString();
                    }

                    if (parentID.Length == 0)
                    {
                        result += new Result(21, ResultSeverity.Error, "Invalid Node Selection");
                    }
                    else
                    {
                        // Fetched for the payload's first entry.
                        IInspectionDetailTypeCollection inspectionDetailTypes = (IInspectionDetailTypeCollection)CompList.GetByID( m_INSPECTIONDETAILTYPECOLLECTION_ID );

                        // Check if InspectionType Component Exists
                        if (CompList.GetByID(m_INSPECTIONDETAILTYPE_ID) != null)
                        {
                            // Remove component from comp list if it exists since the component
                            // will be added again
                            CompList.RemoveByID(m_INSPECTIONDETAILTYPE_ID);
                        }

                        // Create new InspectionDetailType component and add to comp list
                        IInspectionDetailType inspectionDetailType = (IInspectionDetailType)NewComponent(InspectionDetailTypeMoniker);
                        // Registered only when created, under the ID cleared above.
                        if (inspectionDetailType != null)
                        {
                            CompList.Add(inspectionDetailType, m_INSPECTIONDETAILTYPE_ID);
                        }

                        ArrayList collection = new ArrayList();

                        collection.Add(inspectionDetailTypes);
                        collection.Add(inspectionDetailType);
                        collection.Add("Add");

                        // Determine if it is a child node of InspectionDetails node or of ProcessState node (event add)
                        if (parentID.EndsWith(m_ProcessStateNodeSuffix))
                        {
                            // Strips the inspection prefix and the process state suffix by length.
                            // For the prefix, then '42', then the suffix, the span starts at the
                            // prefix length and is 2 characters long, giving 42.
                            int parentKey = int.Parse(parentID.Substring(m_InspectionDetailsNodePrefix.Length, parentID.Length - m_InspectionDetailsNodePrefix.Length - m_ProcessStateNodeSuffix.Length));

                            inspectionDetailType.InspectionType.AddOnProcessState.ProcessStateKey = parentKey;
                            // The load outcome is added to result, and the child applet opens
                            // after it either way.
                            result += inspectionDetailType.InspectionType.AddOnProcessState.LoadByKey();
							
							// Only the payload is passed, so the inspection child applet gets no
							// parent-type flag.
							CallChildApplet(InspectionDetailAppletMoniker, new EventDelegate(UpdateInspectionDetailsGrid), new object[] { collection   });
                        }
                        else
                        {
                            // Node is a child of InspectionDetails application node
                            int parentKey = int.Parse(parentID.Substring(m_InspectionDetailsNodePrefix.Length, parentID.Length - m_InspectionDetailsNodePrefix.Length - m_ApplicationTypeNodeSuffix.Length));

                            inspectionDetailType.InspectionType.ApplicationType.ApplicationTypeKey = parentKey;
                            // Loading the application type adds its outcome to result before the
                            // applet opens.
                            result += inspectionDetailType.InspectionType.ApplicationType.LoadByKey();
                            
							CallChildApplet(InspectionDetailAppletMoniker, new EventDelegate(UpdateInspectionDetailsGrid), new object[] { collection   });
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same add flow for review detail types. The parsed key is set on the new item's
        /// ReviewType as its add-on process state or its application type, and the review detail
        /// child applet opens with UpdateReviewDetailsGrid as its callback.
        /// </summary>
        public Result OnCreateReviewDetailType()
        {
            Result result = Result.Success;
            SaveStateValue("CurrentMode", "Add");

            TreeSelectionState tree = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;

            if (tree != null)
            {
                string parentID = "";
                bool isMatch = false;

                // Matches against the review details grid and prefix, and a failure is returned
                // without any further step.
                result = NodeTypeMatch(tree, "gridReviewDetails", "gridColumn5", m_ReviewDetailsNodePrefix, out isMatch);
                if (result.IsSuccess)
                {
                    if (isMatch)
                    {
                        // The current node is a ReviewDetailsGrid node
                        parentID = tree.ActionNodeId;
                    }
                    else if (GetStateValue("DtlTypeNode") != null)
                    {
                        // The current node is a child node of ReviewDetailsGrid node
                        parentID = GetStateValue("DtlTypeNode").ToString();
                    }

                    if (parentID.Length == 0)
                    {
                        result += new Result(21, ResultSeverity.Error, "Invalid Node Selection");
                    }
                    else
                    {
                        IReviewDetailTypeCollection reviewDetailTypes = (IReviewDetailTypeCollection)CompList.GetByID(m_REVIEWDETAILTYPECOLLECTION_ID);

                        // Check if ReviewType component exists
                        if (CompList.GetByID(m_REVIEWDETAILTYPE_ID) != null)
                        {
                            // Remove component from comp list if it exists since the component
                            // will be added again
                            CompList.RemoveByID(m_REVIEWDETAILTYPE_ID);
                        }

                        // Create new ReviewDetailType component and add to comp list
                        IReviewDetailType reviewDetailType = (IReviewDetailType)NewComponent(ReviewDetailTypeMoniker);
                        
                        // Registered only when created, under the ID cleared above.
                        if (reviewDetailType != null)
                        {
                            CompList.Add(reviewDetailType, m_REVIEWDETAILTYPE_ID);
                        }
                        
                        // Same three-entry payload as the other create handlers: the collection,
                        // the item, then 'Add'.
                        ArrayList collection = new ArrayList();
                        collection.Add(reviewDetailTypes);
                        collection.Add(reviewDetailType);
                        collection.Add("Add");

                        // Determine if it is a child node of ReviewDetail node or of ProcessState node (event add)
                        if (parentID.EndsWith(m_ProcessStateNodeSuffix))
                        {
                            // Strips the review prefix and the process state suffix by length, the
                            // same way as the inspection handler.
                            int parentKey = int.Parse(parentID.Substring(m_ReviewDetailsNodePrefix.Length, parentID.Length - m_ReviewDetailsNodePrefix.Length - m_ProcessStateNodeSuffix.Length));

                            reviewDetailType.ReviewType.AddOnProcessState.ProcessStateKey = parentKey;
                            // The load outcome is added to result, and the applet opens either
                            // way.
                            result += reviewDetailType.ReviewType.AddOnProcessState.LoadByKey();
                            
							CallChildApplet(ReviewDetailAppletMoniker, new EventDelegate(UpdateReviewDetailsGrid), new object[] { collection  });
                        }
                        else
                        {
                            // Node is a child of ReviewDetail application node
                            int parentKey = int.Parse(parentID.Substring(m_ReviewDetailsNodePrefix.Length, parentID.Length - m_ReviewDetailsNodePrefix.Length - m_ApplicationTypeNodeSuffix.Length));

                            // This key comes from stripping the application type suffix, which is
                            // assumed for any ID that does not end with the process state suffix.
                            reviewDetailType.ReviewType.ApplicationType.ApplicationTypeKey = parentKey;

                            result += reviewDetailType.ReviewType.ApplicationType.LoadByKey();
                            
							CallChildApplet(ReviewDetailAppletMoniker, new EventDelegate(UpdateReviewDetailsGrid), new object[] { collection  });
                        }
                    }
                }
            }

            return result;
        }

        #endregion

        #region Edit methods

        /// <summary>
        /// Opens the inspection detail child applet in update mode for the item with the given key,
        /// found by a linear scan of the collection held in CompList. When no item has that key
        /// nothing is opened and Success is still returned. 'CurrentMode' is set to 'Update' in
        /// either case.
        /// </summary>
        public Result OnEditInspectionDetailType( int inspectionDetailTypeKey)
        {
            Result result = Result.Success;
            bool found = false;

            SaveStateValue("CurrentMode", "Update");

            IInspectionDetailTypeCollection inspectionDetailTypes = (IInspectionDetailTypeCollection)CompList.GetByID(m_INSPECTIONDETAILTYPECOLLECTION_ID);

            IInspectionDetailType inspectionDetailType = null;

            // Loop through the inspection detail types to retrieve the one that we need to edit
            foreach (IInspectionDetailType currInspDetailType in inspectionDetailTypes)
            {
                // The first item with a matching key is used, and the loop stops there.
                if (currInspDetailType.InspectionDetailTypeKey == inspectionDetailTypeKey)
                {
                    inspectionDetailType = currInspDetailType;
                    found = true;
                    break;
                }
            }

            if (found)
            {
                // Same payload shape as the create path, with 'Update' as the mode.
                ArrayList collection = new ArrayList();
                collection.Add(inspectionDetailTypes);
                collection.Add(inspectionDetailType);
                collection.Add("Update");

                // The inspection child applet gets only the payload, with no parent-type flag.
                CallChildApplet(InspectionDetailAppletMoniker, new EventDelegate(UpdateInspectionDetailsGrid), new object[] { collection });
            }
            return result;
        }

        /// <summary>
        /// Review counterpart of OnEditInspectionDetailType. It has the same lookup, the same
        /// payload and returns Success when no item matches.
        /// </summary>
        public Result OnEditReviewDetailType( int reviewDetailTypeKey)
        {
            Result result = Result.Success;
            bool found = false;

            SaveStateValue("CurrentMode", "Update");

            IReviewDetailTypeCollection reviewDetailTypes = (IReviewDetailTypeCollection)CompList.GetByID(m_REVIEWDETAILTYPECOLLECTION_ID);

            IReviewDetailType reviewDetailType = null;

            // Loop through the review detail types to retrieve the one that we need to edit
            foreach(IReviewDetailType currRevDetailType in reviewDetailTypes)
            {
                // The first item with a matching key is used, and the loop stops there.
                if (currRevDetailType.ReviewDetailTypeKey == reviewDetailTypeKey)
                {
                    reviewDetailType = currRevDetailType;
                    found = true;
                    break;
                }
            }

            if (found)
            {
                ArrayList collection = new ArrayList();
                collection.Add(reviewDetailTypes);
                collection.Add(reviewDetailType);
                collection.Add("Update");

                CallChildApplet(ReviewDetailAppletMoniker, new EventDelegate(UpdateReviewDetailsGrid), new object[] { collection   });
            }
            return result;
        }

        /// <summary>
        /// Update-mode counterpart for application detail types. Unlike the other edit handlers it
        /// also reads the tree, so the child applet gets the same parent-type flag that the create
        /// path sends.
        /// </summary>
        public Result OnEditApplicationDetailType( int applicationDetailTypeKey)
        {
            Result result = Result.Success;
            bool found = false;

            SaveStateValue("CurrentMode", "Update");

            IApplicationDetailTypeCollection applicationDetailTypes = (IApplicationDetailTypeCollection)CompList.GetByID(m_APPLICATIONDETAILTYPECOLLECTION_ID);

            IApplicationDetailType applicationDetailType = null;

            // Loop through the application detail types to retrieve the one that we need to edit
            foreach (IApplicationDetailType currAppDetailType in applicationDetailTypes)
            {
                // The first item with a matching key is used, and the loop stops there.
                if (currAppDetailType.ApplicationDetailTypeKey == applicationDetailTypeKey)
                {
                    applicationDetailType = currAppDetailType;
                    found = true;
                    break;
                }
            }

            if (found)
            {
                ArrayList collection = new ArrayList();
                bool isAdd = false;

                collection.Add(applicationDetailTypes);
                collection.Add(applicationDetailType);
                collection.Add("Update");

                TreeSelectionState tree = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;

                // Without a tree value the method returns Success without opening the child
                // applet, even though the item was found.
                if (tree == null)
                {
                    return result;
                }

                // The flag depends only on the action node. It is true when that node's ID ends
                // with the process state suffix, which matches the true that
                // OnCreateApplicationDetailType passes for process-state parents.
                string parentID = tree.ActionNodeId;

                if (parentID.EndsWith(m_ProcessStateNodeSuffix))
                {
                    isAdd = true;
                }

                CallChildApplet(ApplicationDetailAppletMoniker, new EventDelegate(UpdateApplicationDetailsGrid), new object[] { collection, isAdd  });
            }
            return result;
        }

        #endregion

        #region Update methods

        /// <summary>
        /// Callback given to the application detail child applet. It ignores its arguments,
        /// refreshes 'gridApplicationDetails' when that grid state is found, and returns Success in
        /// every case.
        /// </summary>
        public Result UpdateApplicationDetailsGrid(params object[] val)
        {
            Result result = Result.Success;

            GridState state = FindGridState("gridApplicationDetails");

            if (state != null)
            {
                state.Refresh(true);
            }
            return result;
        }

        /// <summary>
        /// Callback for the review detail child applet, with the same behaviour applied to
        /// 'gridReviewDetails'.
        /// </summary>
        public Result UpdateReviewDetailsGrid(params object[] val)
        {
            Result result = Result.Success;

            GridState state = FindGridState("gridReviewDetails");

            if (state != null)
            {
                state.Refresh(true);
            }
            return result;
        }

        /// <summary>
        /// Callback for the inspection detail child applet, with the same behaviour applied to
        /// 'gridInspectionDetails'.
        /// </summary>
        public Result UpdateInspectionDetailsGrid(params object[] val)
        {
            Result result = Result.Success;

            GridState state = FindGridState("gridInspectionDetails");

            if (state != null)
            {
                state.Refresh(true); 
            }
            return result;
        }

        #endregion

        #region Delete methods

        /// <summary>
        /// Deletes the rows marked in the inspection details grid, then the access group of the
        /// first deleted item. The access group key is read before the rows are deleted, and the
        /// group is deleted only if the row deletion succeeded. Returns the outcome of the last
        /// step run, or Success when the grid state or either new component is missing.
        /// </summary>
        public Result OnDeleteInspectionDetailType(params object[] obj)
        {
            Result result = Result.Success;

            GridState state = (GridState)GetControlValueContaining("gridInspectionDetails");

            if (state != null)
            {
                // A fresh component is used only to load the first deleted record.
                IInspectionDetailType inspectionDetailType = (IInspectionDetailType)NewComponent(InspectionDetailTypeMoniker);

                IAccessGroup accessGroup = (IAccessGroup)NewComponent("Welririx.Core.AccessControl.AccessGroup");

                if (inspectionDetailType != null && accessGroup != null)
                {
                    // Get the access group key to delete (in this case, the global access group)
                    inspectionDetailType.PrimaryKey = state.DeletedKeys[0];
                    // Only the first entry of DeletedKeys is used to find an access group. The
                    // load runs before DeleteGridRows so the record and its access item are read
                    // while the record still exists.
                    inspectionDetailType.LoadByKey();
                    int accessGroupKey = inspectionDetailType.AccessItem.AccessGroup.AccessGroupKey;
                    // result is replaced by the row deletion outcome.
                    result = DeleteGridRows(state);
                    
                    if (result.IsSuccess)
                    {
                        // A failed row deletion leaves the access group in place and returns that
                        // failure.
                        result = accessGroup.DeleteAccessGrp(accessGroupKey);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Review counterpart of OnDeleteInspectionDetailType. It reads the access group key from
        /// the first deleted key first, then deletes the rows, then deletes the group only on
        /// success.
        /// </summary>
        public Result OnDeleteReviewDetailType(params object[] obj)
        {
            Result result = Result.Success;

            GridState state = (GridState)GetControlValueContaining("gridReviewDetails");

            if (state != null)
            {
                IReviewDetailType reviewDetailType = (IReviewDetailType)NewComponent(ReviewDetailTypeMoniker);

                IAccessGroup accessGroup = (IAccessGroup)NewComponent("Welririx.Core.AccessControl.AccessGroup");

                if (reviewDetailType != null && accessGroup != null)
                {
                    // Get the access group key to delete (in this case, the global access group)
                    reviewDetailType.PrimaryKey = state.DeletedKeys[0];
                    // Loaded before the rows are deleted, while the record can still be read.
                    reviewDetailType.LoadByKey();
                    int accessGroupKey = reviewDetailType.AccessItem.AccessGroup.AccessGroupKey;

                    result = DeleteGridRows(state);
                    
                    if (result.IsSuccess)
                    {
                        // Reached only when the row deletion succeeded. Its outcome becomes the
                        // returned result.
                        result = accessGroup.DeleteAccessGrp(accessGroupKey);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Application counterpart of the other delete handlers, with the same order: read the
        /// access group key, delete the grid rows, then delete the group if that succeeded.
        /// </summary>
        public Result OnDeleteApplicationDetailType(params object[] obj)
        {
            Result result = Result.Success;
            GridState state = (GridState)GetControlValueContaining("gridApplicationDetails");

            if (state != null)
            {
                IApplicationDetailType applicationDetailType = (IApplicationDetailType)NewComponent(ApplDetailTypeMoniker);

                IAccessGroup accessGroup = (IAccessGroup)NewComponent("Welririx.Core.AccessControl.AccessGroup");

                if (applicationDetailType != null && accessGroup != null)
                {
                    // Get the access group key to delete (in this case, the global access group)
                    applicationDetailType.PrimaryKey = state.DeletedKeys[0];
                    // Loaded before the rows are deleted, while the record can still be read.
                    applicationDetailType.LoadByKey();
                    int accessGroupKey = applicationDetailType.AccessItem.AccessGroup.AccessGroupKey;
                    result = DeleteGridRows(state);

                    if (result.IsSuccess)
                    {
                        result = accessGroup.DeleteAccessGrp(accessGroupKey);
                    }
                }
            }
            return result;
        }

        #endregion

        #endregion

        #region Fee Actions

        /// <summary>
        /// Adds an initial deposit fee node under the given tree node when the current user passes
        /// the access check with the shown number. For a process state parent, both keys are parsed
        /// from parentNodeID and written into the new ID. For an application type parent, the
        /// passed parentNodeKey is used with the application type suffix. Exceptions are shown
        /// through OpenErrorBox, and Success is returned in every case.
        /// </summary>
        private Result AddInitialDepositNode(int parentNodeKey, DetailsParentNodeType parentNodeType, string parentNodeID)
        {
            Result result = Result.Success;

            try
            {
                // Without access nothing is added and Success is returned.
                if (CurrentUser.HasAccess(2657))
                {
                    string nodeID = null;

                    if (parentNodeType == DetailsParentNodeType.ProcessStateNode)
                    {
                        int parentProcessStateKey = 0;
                        int parentAppTypeKey = 0;

                        // The process state key sits between index 3 and the first '*', and the
                        // application type key between that '*' and the first '@'; for "PF_12*34@..."
                        // this gives 12 and 34.
                        parentProcessStateKey = int.Parse(parentNodeID.Substring(3, parentNodeID.IndexOf("*") - 3));
                        int appTypeKeyStart = parentNodeID.IndexOf("*") + 1;
                        parentAppTypeKey = int.Parse(parentNodeID.Substring(appTypeKeyStart, parentNodeID.IndexOf("@") - appTypeKeyStart));

                        // The new node ID keeps both parent keys, process state first, so the
                        // same "12*34" pair reappears between the deposit prefix and the process
                        // state suffix.
                        nodeID = m_INITIALDEPOSITPREFIX + parentProcessStateKey.ToString() + "*" + parentAppTypeKey.ToString() + m_ProcessStateNodeSuffix;
                    }
					else if (parentNodeType == DetailsParentNodeType.ApplicationTypeNode)
                    {
                        // parentNodeKey is used as given, and parentNodeID only says where to
                        // attach the node. Key 34 gives the prefix, then '34', then the
                        // application type suffix, which LoadInitialDepositFeeGrid parses back to
                        // 34.
                        nodeID = m_INITIALDEPOSITPREFIX + parentNodeKey.ToString() + m_ApplicationTypeNodeSuffix;
                    }

                    // The node's text is the m_InitialDeposit label.
                    TreeNodeWeb node = new TreeNodeWeb(nodeID, m_InitialDeposit);
                    node.IconUrl = "none";
                    
                    // Both commands are queued on the page in order. The node is added under
                    // parentNodeID, and the second command names the new ID, so it comes after the
                    // add.
                    Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, parentNodeID, node, false));
                    Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, nodeID));
                }
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }

            return result;
        }

        /// <summary>
        /// Same as AddInitialDepositNode but with the additional deposit prefix and label. Its IDs
        /// are the ones LoadAdditionalDepositFeeGrid parses.
        /// </summary>
        private Result AddAdditionalDepositNode(int parentNodeKey, DetailsParentNodeType parentNodeType, string parentNodeID)
        {
            Result result = Result.Success;

            try
            {
                if (CurrentUser.HasAccess(2657))
                {
                    string nodeID = null;

                    if (parentNodeType == DetailsParentNodeType.ProcessStateNode)
                    {
                        int parentProcessStateKey = 0;
                        int parentAppTypeKey = 0;

                        // Reads the process state key from index 3 up to the first '*' and the
                        // application type key from there up to the first '@', as in
                        // AddInitialDepositNode.
                        parentProcessStateKey = int.Parse(parentNodeID.Substring(3, parentNodeID.IndexOf("*") - 3));
                        int appTypeKeyStart = parentNodeID.IndexOf("*") + 1;
                        parentAppTypeKey = int.Parse(parentNodeID.Substring(appTypeKeyStart, parentNodeID.IndexOf("@") - appTypeKeyStart));

                        nodeID = m_ADDITIONALDEPOSITPREFIX + parentProcessStateKey.ToString() + "*" + parentAppTypeKey.ToString() + m_ProcessStateNodeSuffix;
                    }
                    else if (parentNodeType == DetailsParentNodeType.ApplicationTypeNode)
                    {
                        // parentNodeKey is used as given, and the application type suffix marks
                        // the kind of parent.
                        nodeID = m_ADDITIONALDEPOSITPREFIX + parentNodeKey.ToString() + m_ApplicationTypeNodeSuffix;
                    }

                    TreeNodeWeb node = new TreeNodeWeb(nodeID, m_AdditionalDeposit);
                    node.IconUrl = "none";
                    
                    // The add command is queued first so the second command can name the new node.
                    Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, parentNodeID, node, false));
                    Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, nodeID));
                }
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }

            return result;
        }

        /// <summary>
        /// Same shape as AddInitialDepositNode, with the m_ATCOSTPREFIX prefix and the m_AtCost
        /// label.
        /// </summary>
        private Result AddAtCostNode(int parentNodeKey, DetailsParentNodeType parentNodeType, string parentNodeID)
        {
            Result result = Result.Success;

            try
            {
                if (CurrentUser.HasAccess(2657))
                {
                    string nodeID = null;

                    if (parentNodeType == DetailsParentNodeType.ProcessStateNode)
                    {
                        int parentProcessStateKey = 0;
                        int parentAppTypeKey = 0;

                        // Same fixed index 3 start and '*' and '@' delimiters as the other fee
                        // node helpers.
                        parentProcessStateKey = int.Parse(parentNodeID.Substring(3, parentNodeID.IndexOf("*") - 3));
                        int appTypeKeyStart = parentNodeID.IndexOf("*") + 1;
                        parentAppTypeKey = int.Parse(parentNodeID.Substring(appTypeKeyStart, parentNodeID.IndexOf("@") - appTypeKeyStart));

                        nodeID = m_ATCOSTPREFIX + parentProcessStateKey.ToString() + "*" + parentAppTypeKey.ToString() + m_ProcessStateNodeSuffix;
                    }
                    else if (parentNodeType == DetailsParentNodeType.ApplicationTypeNode)
                    {
                        nodeID = m_ATCOSTPREFIX + parentNodeKey.ToString() + m_ApplicationTypeNodeSuffix;
                    }

                    TreeNodeWeb node = new TreeNodeWeb(nodeID, m_AtCost);
                    node.IconUrl = "none";
                    
                    // The add command is queued before the command that names the new node.
                    Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, parentNodeID, node, false));
                    Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, nodeID));
                }
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }

            return result;
        }

        /// <summary>
        /// Same shape as AddInitialDepositNode, with the m_REGULARPREFIX prefix and the m_Regular
        /// label.
        /// </summary>
        private Result AddRegularNode(int parentNodeKey, DetailsParentNodeType parentNodeType, string parentNodeID)
        {
            Result result = Result.Success;

            try
            {
                if (CurrentUser.HasAccess(2657))
                {
                    string nodeID = null;

                    if (parentNodeType == DetailsParentNodeType.ProcessStateNode)
                    {
                        int parentProcessStateKey = 0;
                        int parentAppTypeKey = 0;

                        // Same fixed index 3 start and '*' and '@' delimiters as the other fee
                        // node helpers.
                        parentProcessStateKey = int.Parse(parentNodeID.Substring(3, parentNodeID.IndexOf("*") - 3));
                        int appTypeKeyStart = parentNodeID.IndexOf("*") + 1;
                        parentAppTypeKey = int.Parse(parentNodeID.Substring(appTypeKeyStart, parentNodeID.IndexOf("@") - appTypeKeyStart));

                        nodeID = m_REGULARPREFIX + parentProcessStateKey.ToString() + "*" + parentAppTypeKey.ToString() + m_ProcessStateNodeSuffix;
                    }
                    else if (parentNodeType == DetailsParentNodeType.ApplicationTypeNode)
                    {
                        nodeID = m_REGULARPREFIX + parentNodeKey.ToString() + m_ApplicationTypeNodeSuffix;
                    }

                    TreeNodeWeb node = new TreeNodeWeb(nodeID, m_Regular);
                    node.IconUrl = "none";
                    
                    // The add command is queued before the command that names the new node.
                    Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, parentNodeID, node, false));
                    Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, nodeID));
                }
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }

            return result;
        }

        /// <summary>
        /// Loads the shared application type component for an initial deposit fee node and swaps
        /// the 'uccTypes' view to the matching grid. An application-type node loads the type by
        /// key, then its fee types. A process-state node loads the type, sets the fee types' add-on
        /// process state, loads them, and shows the milestone grid. bHandled is true on return
        /// whatever happened, and exceptions go to OpenErrorBox.
        /// </summary>
        private void LoadInitialDepositFeeGrid(string nodeID, out bool bHandled)
        {
            try
            {
                IApplicationType appType = null;

                // We'll be using a component to hold the applicationtype component
                // information and have that accessible by the initial deposit fee grid.
                appType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);

                // If nothing is registered under m_AppTypeCompId, nothing is loaded or swapped.
                if (appType != null)
                {
                    // We'll reset the component here so that it will load new information
                    // if it is a new applicationType.  If it is the same applicationType,
                    // we will keep the fee types and reload the grid.
                    appType.Clear();
                    
                    // If this is a ApplicationType node
                    if (nodeID.EndsWith(m_ApplicationTypeNodeSuffix))
                    {
                        // Inverts the application-type ID built by AddInitialDepositNode. For the
                        // prefix, then '34', then the suffix, the span starts at the prefix length
                        // and covers the 2 digits, giving 34.
                        int appTypeKey = int.Parse(nodeID.Substring(m_INITIALDEPOSITPREFIX.Length, nodeID.Length - m_INITIALDEPOSITPREFIX.Length - m_ApplicationTypeNodeSuffix.Length));
                        appType.ApplicationTypeKey = appTypeKey;
                        // The type is filled by key before its fee types are loaded.
                        appType.LoadByKey();
                        appType.FeeTypes.Load();
                        
                        CmdSwapView swapFeeTypesView;
                        // The swap command returned by SwapView is not used further here.
                        SwapView("uccTypes", PagePath + "/ProjInitialDepositTypesGrid.ascx", out swapFeeTypesView);

                        bHandled = true;
                    }
                    // If this is a ProcessState node
                    else if (nodeID.EndsWith(m_ProcessStateNodeSuffix))
                    {
                        // The text from the prefix up to the first '*' is read as the process state
                        // key and the text between '*' and '@' as the application type key, so
                        // both keys must be plain digits for int.Parse.
                        int processStateKey = int.Parse(nodeID.Substring(m_INITIALDEPOSITPREFIX.Length, nodeID.IndexOf("*") - m_INITIALDEPOSITPREFIX.Length));
                        // Reading stops at the first '@'. For an ID built by
                        // AddInitialDepositNode, the prefix followed by '12*34' and the process
                        // state suffix, this gives 34 only when that suffix begins with '@'.
                        int appTypeKey = int.Parse(nodeID.Substring(nodeID.IndexOf("*") + 1, nodeID.IndexOf("@") - (nodeID.IndexOf("*") + 1)));
                        appType.ApplicationTypeKey = appTypeKey;
                        // This branch calls Load, not LoadByKey, after setting the key.
                        appType.Load();

                        // Set before FeeTypes.Load so the load runs with the process state key, 12
                        // in the example above.
                        appType.FeeTypes.AddOnProcessState = processStateKey;
                        appType.FeeTypes.Load();

                        CmdSwapView swapFeeTypesView;
                        // Process-state nodes get the milestone variant of the grid.
                        SwapView("uccTypes", PagePath + "/ProjInitialDepositTypesGridMileStone.ascx", out swapFeeTypesView);

                        bHandled = true;
                    }
                }
            }

            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }

            // Assigned after the try block so the out parameter is set on every path, including a
            // missing component, an unmatched suffix or a caught exception.
            bHandled = true;
        }

        /// <summary>
        /// Additional deposit counterpart of LoadInitialDepositFeeGrid. It parses IDs built by
        /// AddAdditionalDepositNode, loads the shared application type and its fee types the same
        /// way, and swaps in the additional deposit grid or its milestone variant.
        /// </summary>
        private void LoadAdditionalDepositFeeGrid(string nodeID, out bool bHandled)
        {
            try
            {
                IApplicationType appType = null;

                // We'll be using a component to hold the applicationtype component
                // information and have that accessible by the additional deposit fee grid.
                appType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);

                if (appType != null)
                {
                    // We'll reset the component here so that it will load new information
                    // if it is a new applicationType.  If it is the same applicationType,
                    // we will keep the fee types and reload the grid.
                    appType.Clear();

                    // If this is a ApplicationType node
                    if (nodeID.EndsWith( m_ApplicationTypeNodeSuffix))
                    {
                        // For the additional deposit prefix, then '34', then the application type
                        // suffix, this gives 34.
                        int appTypeKey = int.Parse(nodeID.Substring(m_ADDITIONALDEPOSITPREFIX.Length, nodeID.Length - m_ADDITIONALDEPOSITPREFIX.Length - m_ApplicationTypeNodeSuffix.Length));
                        appType.ApplicationTypeKey = appTypeKey;
                        // The type is filled by key before its fee types are loaded.
                        appType.LoadByKey();
                        appType.FeeTypes.Load();

                        CmdSwapView swapFeeTypesView;
                        SwapView("uccTypes", PagePath + "/ProjAdditionalDepositFeeTypeGrid.ascx", out swapFeeTypesView);

                        bHandled = true;
                    }
                    // If this is a ProcessState node
                    else if (nodeID.EndsWith(m_ProcessStateNodeSuffix))
                    {
                        // The text from the prefix up to the first '*' is read as the process state
                        // key and the text between '*' and '@' as the application type key;
                        // int.Parse throws if either part holds anything but digits.
                        int processStateKey = int.Parse(nodeID.Substring(m_ADDITIONALDEPOSITPREFIX.Length, nodeID.IndexOf("*") - m_ADDITIONALDEPOSITPREFIX.Length));
						// As in the initial deposit loader, the span ends at the first '@', so the
						// process state suffix must start there for the key to parse.
						int appTypeKey = int.Parse(nodeID.Substring(nodeID.IndexOf("*") + 1, nodeID.IndexOf("@") - (nodeID.IndexOf("*") + 1)));
                        appType.ApplicationTypeKey = appTypeKey;
                        appType.Load();

                        // Set before the fee type load so the load runs with this process state
                        // key.
                        appType.FeeTypes.AddOnProcessState = processStateKey;
                        appType.FeeTypes.Load();

                        CmdSwapView swapFeeTypesView;
                        // Process-state nodes get the milestone variant of the additional deposit
                        // grid.
                        SwapView("uccTypes", PagePath + "/ProjAdditionalDepositFeeTypeGridMileStone.ascx", out swapFeeTypesView);

                        bHandled = true;
                    }
                }
            }

            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }

            // Set after the try block so bHandled is true on every path.
            bHandled = true;
        }

        #endregion
    }
}
