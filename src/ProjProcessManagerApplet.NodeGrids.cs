/*
 * Turns selections in the process manager tree into grid views and saves edits to the review type
 * and code violation group grid. DisplayNodeGrid reads the tree's action node id and picks a
 * loader by the id's prefix or suffix. Each loader fills a collection component and swaps the
 * "uccTypes" view to the matching grid page. The node helpers build child tree nodes whose ids
 * carry the application type and process state keys, and the loaders parse those keys back out of
 * the id. Components are shared between calls through CompList under fixed ids, and OnValidate
 * empties that list before closing the view.
 */
using System;
using Welririx.Core.Business;
using Welririx.Core;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.CDR.CDRCommonApplet;

namespace Welririx.CDR.Project
{
    public partial class ProjProcessManagerApplet : CDRProcessManagerAppletBase
    {
        #region Web Event Handlers

        /// <summary>
        /// Saves the single updated row of the review type to code violation group grid inside one
        /// transaction, then reloads the shared collection for the current application type and
        /// refreshes the grid. The row is saved only after its review type is found for the
        /// application type, its code violation group code is found, and the pairing does not
        /// already belong to another record. Problems found along the way are shown in message
        /// boxes rather than thrown.
        /// </summary>
        public Welririx.Core.Result ReviewCVGrpUpdate()
        {
            // Stays Success when components are missing or the grid has no single updated row, so
            // the caller sees no failure even though a message box is shown.
            Welririx.Core.Result result = Core.Result.Success;
            // Reuses the component cached in CompList under m_ReviewTypeCVGroupId and creates a
            // new one only when none is cached.
            IReviewTypeCodeViolationGroup reviewTypeCVGrp =
                (IReviewTypeCodeViolationGroup)CompList.GetByID(m_ReviewTypeCVGroupId);
            if (reviewTypeCVGrp == null)
            {
                reviewTypeCVGrp = (IReviewTypeCodeViolationGroup)
                    this.NewComponent(m_ReviewTypeCVGroupMoniker,
                    this.CurrentUser);
            }
            // The collection is never created here; if it is not already in CompList, the whole
            // update stops with "Unable to load all components".
            IReviewTypeCodeViolationGroupCollection reviewTypeCVGroupColl =
                (IReviewTypeCodeViolationGroupCollection)CompList.GetByID(m_ReviewTypeCVGroupCollId);
            // A fresh code violation group whose only job is to confirm that the code typed in the
            // row exists.
            ICodeViolationGroup codeViolationGrp =
                (ICodeViolationGroup)this.NewComponent(m_CodeViolationGroupMoniker,
                this.CurrentUser);
            if (reviewTypeCVGrp != null && reviewTypeCVGroupColl != null && codeViolationGrp != null)
            {
                // The application type key comes from saved state and is cast straight to int, so
                // it must have been stored as an int.
                int appTypeKey = (int)GetStateValue("AppTypeKey");
                int typeKey = reviewTypeCVGrp.ReviewType.ReviewTypeKey;
                try
                {
                    // Only an edit of exactly one row is processed; zero rows, several rows or a
                    // missing grid all lead to the same message and no transaction.
                    GridState gs = (GridState)GetControlValueContaining(m_ReviewCVGrpGridControlName);
                    // Only 1 row per edit is acceptable, other won't work with the table design.
                    if (gs != null && gs.UpdatedRows.Count == 1)
                    {
                        // From here every path ends in CommitTransaction or RollBackTransaction,
                        // including an exception, which the catch block rolls back.
                        reviewTypeCVGrp.BeginTransaction();

                        foreach (GridState.GridRow row in gs.UpdatedRows)
                        {
                            // Cleared first so that Load finds the record by the key set below and
                            // not by values left over from an earlier call.
                            reviewTypeCVGrp.Clear();
                            // The column's Bind names the component property the cell maps to, so
                            // the key is set by that property name rather than by a fixed field.
                            string bind = row.Cells[m_ReviewCVGrpReviewTypeCVGrpKeyGridColumn].Column.Bind;
                            result = reviewTypeCVGrp.SetProperty(bind,
                                row.Cells[m_ReviewCVGrpReviewTypeCVGrpKeyGridColumn].Value);
                            result = reviewTypeCVGrp.Load();
                            // A missing record leaves result as NoDataFound, and a failed load
                            // leaves it failed; either way the check after the loop rolls back.
                            if (result.IsSuccess && !result.IsNoDataFound)
                            {
                                // Update Effective and Expiration dates, then link the code table info
                                bind = row.Cells[m_ReviewCVGrpEffDateGridColumn].Column.Bind;
                                // Each SetProperty result is overwritten by the next step, so only
                                // the later validation and load results decide the commit.
                                result = reviewTypeCVGrp.SetProperty(bind,
                                    row.Cells[m_ReviewCVGrpEffDateGridColumn].Value);
                                bind = row.Cells[m_ReviewCVGrpExpDateGridColumn].Column.Bind;
                                result = reviewTypeCVGrp.SetProperty(bind,
                                    row.Cells[m_ReviewCVGrpExpDateGridColumn].Value);
                                // The cell index is adjusted by GetRGIndex for the grid's
                                // displayed groups before reading the review type code.
                                reviewTypeCVGrp.ReviewType.Code = (string)row.Cells[GetRGIndex(m_ReviewCVGrpReviewTypeGridColumn, gs.DisplayedGroups)].Value; // noticed this is case sensitive
                                // Setting the application type key makes ValidateReviewType look
                                // up the review type code within the current application type.
                                reviewTypeCVGrp.ReviewType.ApplicationType.ApplicationTypeKey = appTypeKey;

                                // Need this to be outside of Check for Success
                                // Need to do it in case it needs to load from database to get valid key
                                IReviewType reviewType = (IReviewType)ServerApplication.NewComponent(m_ReviewTypeMoniker);
                                if (reviewType != null)
                                {
                                    reviewType = reviewTypeCVGrp.ReviewType;
                                }

                                // ValidateReviewType takes reviewType by ref and may replace it;
                                // only a successful result copies it back onto the link record.
                                result = ValidateReviewType(ref reviewType,
                                    reviewTypeCVGrp.ReviewType.ApplicationType, false, "");

                                if (result.IsSuccess)
                                {
                                    reviewTypeCVGrp.ReviewType = reviewType;
                                }
                                // A NoDataFound result skips the code violation group step below
                                // and ends in a rollback.
                                if (result.IsNoDataFound)
                                {
                                    OpenMessageBox("Unable to find " + (string)row.Cells[GetRGIndex(m_ReviewCVGrpReviewTypeGridColumn, gs.DisplayedGroups)].Value +
                                        " Review type in this Application type. Or Review Type is expired.");
                                }

                                // We format the update request as a cross product since it wouldn't make sense to update only 
                                // 1 side of the REVIEWTYPECVGROUP table linkage, there would be no use to generate orphan records.
                                //   * Check primary key for Code Violation Group exists in the database
                                if (result.IsSuccess && !result.IsNoDataFound)
                                {
                                    // Loads the group by the code from the row only to prove that
                                    // it exists; the link record itself only receives the code.
                                    codeViolationGrp.Code = (string)row.Cells[GetRGIndex(m_ReviewCVGrpCVGrpGridColumn, gs.DisplayedGroups)].Value;
                                    result = codeViolationGrp.Load();
                                    // A successful load that found no data keeps NoDataFound in
                                    // result, so the transaction is rolled back.
                                    if (result.IsSuccess && result.IsNoDataFound)
                                    {
                                        OpenMessageBox("Unable to find Code Violation Group " + (string)row.Cells[GetRGIndex(m_ReviewCVGrpCVGrpGridColumn, gs.DisplayedGroups)].Value + ".");
                                    }
                                    else if (result.IsSuccess)
                                    {
                                        reviewTypeCVGrp.CodeViolationGroup.Code = (string)row.Cells[GetRGIndex(m_ReviewCVGrpCVGrpGridColumn, gs.DisplayedGroups)].Value;
                                        // Looks up the key of any link already joining this review
                                        // type and group. With row key 12, a lookup of 12 (this
                                        // same record) or 0 (no link) lets the update go ahead,
                                        // while 15 means another record already holds the pairing.
                                        int keyIndex = doesReviewLinkExist(reviewTypeCVGrp.ReviewType.ReviewTypeKey, reviewTypeCVGrp.CodeViolationGroup.Code);
                                        if (keyIndex == (int)row.Cells[m_ReviewCVGrpReviewTypeCVGrpKeyGridColumn].Value
                                            || keyIndex == 0)
                                        {
                                            // The Update result is what the commit check after the
                                            // loop sees.
                                            result = reviewTypeCVGrp.Update();
                                        }
                                        else
                                        {
                                            // No Update is made here, but result still holds the
                                            // successful group load, so the transaction is
                                            // committed with no change written.
                                            OpenMessageBox("Unable to update Review Type. The Review Type " + (string)row.Cells[GetRGIndex(m_ReviewCVGrpReviewTypeGridColumn, gs.DisplayedGroups)].Value + " already exist in Code Violation Group " + (string)row.Cells[GetRGIndex(m_ReviewCVGrpCVGrpGridColumn, gs.DisplayedGroups)].Value + ".");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                OpenMessageBox("Record not found.");
                            }
                        }
                        // Commits only when the last step succeeded and found data; a NoDataFound
                        // result counts as a failure here.
                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            result = reviewTypeCVGrp.CommitTransaction();
                        }
                        else
                        {
                            result = reviewTypeCVGrp.RollBackTransaction();
                        }
                        // Reload through the collection to refresh all grid Types involved.
                        reviewTypeCVGroupColl.Clear();
                        reviewTypeCVGroupColl.LoadByAppType(appTypeKey);
                        // Refreshes the grid state so the reloaded collection is shown.
                        gs.Refresh(true);
                    }
                    else
                    {
                        OpenMessageBox("Unable to find grid or rows to add to grid.");
                    }
                }
                catch (Exception e)
                {
                    // Rolls back so that an exception thrown after BeginTransaction does not leave
                    // the transaction open.
                    reviewTypeCVGrp.RollBackTransaction();
                    OpenErrorBox(e);
                }
                // Cleared at the end because the same component stays cached in CompList and would
                // otherwise carry this row's values into the next call.
                reviewTypeCVGrp.Clear();
            }
            else
            {
                // Reached when the link component could not be created, the collection is not
                // cached, or the group component could not be created.
                OpenMessageBox("Unable to load all components.");
            }
            return result;
        }

        /// <summary>
        /// Returns the key of the link record loaded for a review type key and a code violation
        /// group code. ReviewCVGrpUpdate accepts 0 from it as meaning that no other record holds
        /// the pairing.
        /// </summary>
        public int doesReviewLinkExist(int typeKey, string cvGroup)
        {
            // Look for the existence of both the record
            IReviewTypeCodeViolationGroup reviewTypeCVGrp =
                (IReviewTypeCodeViolationGroup)NewComponent(m_ReviewTypeCVGroupMoniker,
                CurrentUser);
            // Both child objects are edited and then assigned back through their setters before
            // LoadByID reads the record.
            reviewTypeCVGrp.CodeViolationGroup.Code = cvGroup;
            reviewTypeCVGrp.CodeViolationGroup = reviewTypeCVGrp.CodeViolationGroup;
            reviewTypeCVGrp.ReviewType.ReviewTypeKey = typeKey;
            reviewTypeCVGrp.ReviewType = reviewTypeCVGrp.ReviewType;
            // The result of LoadByID is not checked; the method returns whatever key the component
            // holds after the call.
            reviewTypeCVGrp.LoadByID();
            return reviewTypeCVGrp.ReviewTypeCodeViolationGroupKey;
        }

        /// <summary>
        /// Adds a constraints child node under nodeID when the user has the access right. The new
        /// node's id depends on whether the parent is an application type node or a process state
        /// node, and the method returns Success even when an error was shown.
        /// </summary>
        private Welririx.Core.Result AddConstraintsNode(int dApTypeKey, int dProcStateKey, string nodeID)
        {
            Welririx.Core.Result result = Core.Result.Success;
            try
            {
                if (CurrentUser.HasAccess(29553))
                {
                    // Under an application type node the new id reuses the parent id; under a
                    // process state node it is built from the two keys.
                    if (dProcStateKey == (int)ProcessState.AppTypes)
                    {
                        // Need to create the node for each Status Check Type
                        String strDispNode = "CSCAT_" + nodeID.Substring(4);
                        TreeNodeWeb detailNode = new TreeNodeWeb(strDispNode, m_ConstraintsCollCompId);
                        detailNode.IconUrl = "none";
                        Page.AddCommand(new
                                    CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, detailNode,
                                    true));
                        Page.AddCommand(new
                                     CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID,
                                                      strDispNode));
                    }
                    else
                    {
                        // With application type key 5 and process state key 3 the id is
                        // "PSCS_5@3", which DisplayNodeGrid sends to LoadConstraintsGrid.
                        string strDispNode = "PSCS_" + dApTypeKey.ToString() + "@" + dProcStateKey.ToString();
                        TreeNodeWeb detailNode = new TreeNodeWeb(strDispNode, m_ConstraintsCollCompId);
                        detailNode.IconUrl = "none";
                        Page.AddCommand(new
                                    CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, detailNode,
                                    true));
                        Page.AddCommand(new
                                     CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID,
                                                      strDispNode));
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                // The error is shown, but result is still Success, so callers cannot tell that the
                // node was not added.
                this.OpenErrorBox(e);
                return result;
            }
        }

        /// <summary>
        /// Adds a "Status Codes" child node under nodeID when the user has the access right, using
        /// the parent id minus its first four characters after "SCAT_". The dApTypeKey argument is
        /// not read.
        /// </summary>
        private Welririx.Core.Result AddStatusCodeNode(int dApTypeKey, string nodeID)
        {
            Welririx.Core.Result result = Core.Result.Success;
            try
            {
                if (CurrentUser.HasAccess(40444))
                {
                    String strDispNode = "SCAT_" + nodeID.Substring(4);
                    TreeNodeWeb detailNode = new TreeNodeWeb(strDispNode, "Status Codes");
                    detailNode.IconUrl = "none";
                    Page.AddCommand(new
                                CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, detailNode,
                                true));
                    Page.AddCommand(new
                                 CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID,
                                                  strDispNode));
                }
                return result;
            }
            catch (Exception e)
            {
                this.OpenErrorBox(e);
                return result;
            }
        }

        /// <summary>
        /// Adds a "Code Violation Groups" child node when the user has either of two access rights.
        /// The id is built from the parent id under an application type node, or from both keys
        /// under a process state node.
        /// </summary>
        private Welririx.Core.Result AddCodeViolationNode(int dApTypeKey, int dProcStateKey, string nodeID)
        {
            Welririx.Core.Result result = Core.Result.Success;
            try
            {
                if (CurrentUser.HasAccess(2707) ||
                    CurrentUser.HasAccess(2711))
                {
                    if (dProcStateKey == (int)ProcessState.AppTypes)
                    {
                        string strDispNode = "GRP_" + nodeID.Substring(4);
                        TreeNodeWeb detailNode = new TreeNodeWeb(strDispNode, "Code Violation Groups");
                        detailNode.IconUrl = "none";
                        // Unlike the process state branch, this branch sends no CmdNoMoreTreeNodes
                        // after adding the node.
                        Page.AddCommand(new
                                    CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, detailNode,
                                    true));
                    }
                    else
                    {
                        // With application type key 7 and process state key 2 the id is
                        // "PSI_7@PS2"; DisplayNodeGrid's "PSI_" branch sends it to
                        // LoadInspectionsGrid.
                        string strDispNode = "PSI_" + dApTypeKey.ToString() + "@" + "PS" + dProcStateKey.ToString();
                        TreeNodeWeb detailNode = new TreeNodeWeb(strDispNode, "Code Violation Groups");
                        detailNode.IconUrl = "none";
                        Page.AddCommand(new
                                    CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, detailNode,
                                    true));
                        Page.AddCommand(new
                                     CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID,
                                                      strDispNode));
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                this.OpenErrorBox(e);
                return result;
            }
        }

        /// <summary>
        /// Adds an "Inspections" child node, "VCAT_" followed by the parent id minus its first four
        /// characters, when the user has the access right. The method always returns Success.
        /// </summary>
        private Welririx.Core.Result AddInspCodeViolationCategoryNode(string nodeID)
        {
            Welririx.Core.Result result = Core.Result.Success;
            try
            {
                if (CurrentUser.HasAccess(2707))
                {
                    String strDispNode = "VCAT_" + nodeID.Substring(4);
                    TreeNodeWeb detailNode = new TreeNodeWeb(strDispNode, "Inspections");
                    detailNode.IconUrl = "none";
                    Page.AddCommand(new
                                CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, detailNode,
                                true));
                    Page.AddCommand(new
                                 CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID,
                                                  strDispNode));
                }
                return result;
            }
            catch (Exception e)
            {
                this.OpenErrorBox(e);
                return result;
            }
        }

        /// <summary>
        /// Adds a "Reviews" child node, "RCAT_" followed by the parent id minus its first four
        /// characters, when the user has the access right. The method always returns Success.
        /// </summary>
        private Welririx.Core.Result AddReviewCodeViolationCategoryNode(string nodeID)
        {
            Welririx.Core.Result result = Core.Result.Success;
            try
            {
                if (CurrentUser.HasAccess(2711))
                {
                    String strDispNode = "RCAT_" + nodeID.Substring(4);
                    TreeNodeWeb detailNode = new TreeNodeWeb(strDispNode, "Reviews");
                    detailNode.IconUrl = "none";
                    Page.AddCommand(new
                                CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, detailNode,
                                true));
                    Page.AddCommand(new
                                 CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID,
                                                  strDispNode));
                }
                return result;
            }
            catch (Exception e)
            {
                this.OpenErrorBox(e);
                return result;
            }
        }

        /// <summary>
        /// Loads the application detail types for an application type node or a process state node
        /// into the cached collection and swaps in the matching grid page. The key sits between
        /// m_ApplicationDetailsNodePrefix and the node's suffix.
        /// </summary>
        private void LoadApplicationDetailsGrid(string nodeID, out bool bHandled)
        {
            // Set before anything else, so DisplayNodeGrid does not fall back to its default grid
            // even when neither suffix matches or an exception is caught.
            bHandled = true;
            try
            {
                IApplicationDetailTypeCollection applDetailTypeColl = null;

                //Load the Application Types Tree Grid
                if (nodeID.EndsWith(m_ApplicationTypeNodeSuffix))
                {
                    // The collection is reused from CompList when present and registered there
                    // when first created.
                    applDetailTypeColl =
                        (IApplicationDetailTypeCollection)
                        CompList.GetByID(m_APPLICATIONDETAILTYPECOLLECTION_ID);

                    if (applDetailTypeColl == null)
                    {
                        applDetailTypeColl =
                            (IApplicationDetailTypeCollection)this.NewComponent(ApplDetailTypeCollectionMoniker);

                        if (applDetailTypeColl != null)
                            CompList.Add(applDetailTypeColl, m_APPLICATIONDETAILTYPECOLLECTION_ID);
                    }

                    // Cleared before the filter is set so Load does not mix rows from the
                    // previously selected node.
                    applDetailTypeColl.Clear();
                    // Takes the text between prefix and suffix. With a 4-character prefix, a
                    // 3-character suffix and a 10-character id, it reads the 3 characters starting
                    // at index 4. Text that is not a number makes Int32.Parse throw, and the catch
                    // shows the error.
                    applDetailTypeColl.ApplicationType =
                        Int32.Parse(nodeID.Substring(m_ApplicationDetailsNodePrefix.Length,
                        nodeID.Length - m_ApplicationDetailsNodePrefix.Length - m_ApplicationTypeNodeSuffix.Length));

                    applDetailTypeColl.Load();

                    CmdSwapView cmdSwapView;
                    // Swaps to the application type page after the collection is loaded, so the
                    // grid reads the filled collection.
                    SwapView("uccTypes", this.PagePath + ApplicationDetailsATPage, out cmdSwapView);
                }

                    //Load the Process States grid
                else if (nodeID.EndsWith(m_ProcessStateNodeSuffix))
                {
                    // Saves the details group display text under "PROCESSSTATE" before the process
                    // state grid is loaded.
                    SaveStateValue("PROCESSSTATE", m_DetailsGroupNodeDisplayText);

                    applDetailTypeColl =
                        (IApplicationDetailTypeCollection)
                        CompList.GetByID(m_APPLICATIONDETAILTYPECOLLECTION_ID);

                    if (applDetailTypeColl == null)
                    {
                        applDetailTypeColl =
                            (IApplicationDetailTypeCollection)this.NewComponent(
                            ApplDetailTypeCollectionMoniker);

                        if (applDetailTypeColl != null)
                            CompList.Add(applDetailTypeColl, m_APPLICATIONDETAILTYPECOLLECTION_ID);
                    }

                    applDetailTypeColl.Clear();
                    // The same prefix-and-suffix parse as above, but the key filters by process
                    // state through AddOnProcessState.
                    applDetailTypeColl.AddOnProcessState =
                        Int32.Parse(nodeID.Substring(m_ApplicationDetailsNodePrefix.Length,
                        nodeID.Length - m_ApplicationDetailsNodePrefix.Length - m_ProcessStateNodeSuffix.Length));

                    applDetailTypeColl.Load();

                    CmdSwapView cmdSwapView;
                    SwapView("uccTypes", this.PagePath + ApplicationDetailsPSPage, out cmdSwapView);
                }

            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
        }

        /// <summary>
        /// Fills a review detail type collection from every review type of the selected application
        /// type or process state and swaps in the matching grid page. The key is parsed from
        /// between m_ReviewDetailsNodePrefix and the node's suffix, and bHandled is always true.
        /// </summary>
        private void LoadReviewDetailsGrid(string nodeID, out bool bHandled)
        {
            bHandled = true;
            try
            {
                IReviewDetailTypeCollection reviewDetailTypesColl = null;

                //Load the Application Types Tree Grid
                if (nodeID.EndsWith(m_ApplicationTypeNodeSuffix))
                {
                    // The local variable is still null here, so a new collection is created and
                    // added to CompList on every call.
                    if (reviewDetailTypesColl == null)
                    {
                        reviewDetailTypesColl = (IReviewDetailTypeCollection)NewComponent(ReviewDetailTypeCollectionMoniker);
                        if (reviewDetailTypesColl != null)
                            CompList.Add(reviewDetailTypesColl, m_REVIEWDETAILTYPECOLLECTION_ID);
                    }
                    reviewDetailTypesColl.Clear();

                    int appTypeKey =
                            Int32.Parse(nodeID.Substring(m_ReviewDetailsNodePrefix.Length,
                            nodeID.Length - m_ReviewDetailsNodePrefix.Length - m_ApplicationTypeNodeSuffix.Length));

                    // A new application type component is loaded by the parsed key so its review
                    // types can be walked.
                    IApplicationType appTypeObj = (IApplicationType)NewComponent(ApplicationTypeMoniker);

                    appTypeObj.PrimaryKey = appTypeKey;
                    appTypeObj.LoadByKey();

                    // Flattens two levels: an application type with two review types that have 3
                    // and 1 detail types yields 4 entries.
                    foreach (IReviewType reviewType in appTypeObj.ReviewTypes)
                    {
                        foreach (IReviewDetailType rtdType in reviewType.ReviewDetailTypes)
                        {
                            reviewDetailTypesColl.Add(rtdType);
                        }
                    }

                    CmdSwapView cmdSwapView;
                    SwapView("uccTypes", this.PagePath + ReviewDetailsATPage, out cmdSwapView);
                }

                    //Load the Process States grid
                else if (nodeID.EndsWith(m_ProcessStateNodeSuffix))
                {
                    // Saves the details group display text under "PROCESSSTATE" before the process
                    // state grid is loaded.
                    SaveStateValue("PROCESSSTATE", m_DetailsGroupNodeDisplayText);

                    if (reviewDetailTypesColl == null)
                    {
                        reviewDetailTypesColl = (IReviewDetailTypeCollection)NewComponent(ReviewDetailTypeCollectionMoniker);
                        if (reviewDetailTypesColl != null)
                            CompList.Add(reviewDetailTypesColl, m_REVIEWDETAILTYPECOLLECTION_ID);
                    }
                    reviewDetailTypesColl.Clear();

                    int appPSKey =
                        Int32.Parse(nodeID.Substring(m_ReviewDetailsNodePrefix.Length,
                        nodeID.Length - m_ReviewDetailsNodePrefix.Length - m_ProcessStateNodeSuffix.Length));


                    // The parsed key loads an application process state, whose review types supply
                    // the detail types.
                    IApplicationProcessState appPSObj = (IApplicationProcessState)NewComponent(ProcessStateMoniker);

                    appPSObj.PrimaryKey = appPSKey;
                    appPSObj.LoadByKey();

                    foreach (IReviewType reviewType in appPSObj.ReviewTypes)
                    {
                        foreach (IReviewDetailType rtdType in reviewType.ReviewDetailTypes)
                        {
                            reviewDetailTypesColl.Add(rtdType);
                        }
                    }

                    CmdSwapView cmdSwapView;
                    SwapView("uccTypes", this.PagePath + ReviewDetailsPSPage, out cmdSwapView);
                }

            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
        }

        /// <summary>
        /// Fills an inspection detail type collection from every inspection type of the selected
        /// application type or process state and swaps in the matching grid page. It uses the same
        /// parse and flattening as the review version, with m_InspectionDetailsNodePrefix.
        /// </summary>
        private void LoadInspectionDetailsGrid(string nodeID, out bool bHandled)
        {
            bHandled = true;
            try
            {
                IInspectionDetailTypeCollection inspDetailTypesColl = null;

                //Load the Application Types Tree Grid
                if (nodeID.EndsWith(m_ApplicationTypeNodeSuffix))
                {
                    if (inspDetailTypesColl == null)
                    {
                        inspDetailTypesColl = (IInspectionDetailTypeCollection)NewComponent(InspectionDetailTypeCollectionMoniker);
                        if (inspDetailTypesColl != null)
                            CompList.Add(inspDetailTypesColl, m_INSPECTIONDETAILTYPECOLLECTION_ID);
                    }
                    inspDetailTypesColl.Clear();
                    int appTypeKey =
                            Int32.Parse(nodeID.Substring(m_InspectionDetailsNodePrefix.Length,
                            nodeID.Length - m_InspectionDetailsNodePrefix.Length - m_ApplicationTypeNodeSuffix.Length));

                    IApplicationType appTypeObj = (IApplicationType)NewComponent(ApplicationTypeMoniker);

                    appTypeObj.PrimaryKey = appTypeKey;
                    appTypeObj.LoadByKey();


                    foreach (IInspectionType inspType in appTypeObj.InspectionTypes)
                    {
                        foreach (IInspectionDetailType idType in inspType.InspectionDetailTypes)
                        {
                            inspDetailTypesColl.Add(idType);
                        }
                    }

                    CmdSwapView cmdSwapView;
                    SwapView("uccTypes", this.PagePath + InspectionDetailsATPage, out cmdSwapView);
                }

                    //Load the Process States grid
                else if (nodeID.EndsWith(m_ProcessStateNodeSuffix))
                {
                    // Saves the details group display text under "PROCESSSTATE" before the process
                    // state grid is loaded.
                    SaveStateValue("PROCESSSTATE", m_DetailsGroupNodeDisplayText);

                    if (inspDetailTypesColl == null)
                    {
                        inspDetailTypesColl = (IInspectionDetailTypeCollection)NewComponent(InspectionDetailTypeCollectionMoniker);
                        if (inspDetailTypesColl != null)
                            CompList.Add(inspDetailTypesColl, m_INSPECTIONDETAILTYPECOLLECTION_ID);
                    }
                    inspDetailTypesColl.Clear();
                    int processStateKey =
                        Int32.Parse(nodeID.Substring(m_InspectionDetailsNodePrefix.Length,
                        nodeID.Length - m_InspectionDetailsNodePrefix.Length - m_ProcessStateNodeSuffix.Length));


                    IApplicationProcessState processStateObj = (IApplicationProcessState)NewComponent(ProcessStateMoniker);

                    processStateObj.PrimaryKey = processStateKey;
                    processStateObj.LoadByKey();


                    foreach (IInspectionType inspType in processStateObj.InspectionTypes)
                    {
                        foreach (IInspectionDetailType idType in inspType.InspectionDetailTypes)
                        {
                            inspDetailTypesColl.Add(idType);
                        }
                    }

                    CmdSwapView cmdSwapView;
                    SwapView("uccTypes", this.PagePath + InspectionDetailsPSPage, out cmdSwapView);
                }

            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
        }

        /// <summary>
        /// Adds the inspection and review category nodes under nodeID. Both helpers return Success
        /// even after an error, so the second call is always reached.
        /// </summary>
        private Welririx.Core.Result PopulateCodeViolationGroup(string nodeID)
        {
            Welririx.Core.Result result = Core.Result.Success;
            result = AddInspCodeViolationCategoryNode(nodeID);
            if (result.IsSuccess)
            {
                result = AddReviewCodeViolationCategoryNode(nodeID);
            }

            return result;
        }

        /// <summary>
        /// Callback for the status code search popup. It writes the selected key into the control
        /// whose id OnCaseStatusCodePopup saved in session, and does nothing when no argument or an
        /// empty key arrives.
        /// </summary>
        public Welririx.Core.Result CaseStatusCodePopupClosed(params object[] val)
        {
            Welririx.Core.Result result = Welririx.Core.Result.Success;
            if (val.Length > 0)
            {
                GridState gs = (GridState)val[0];
                if (gs != null && gs.SelectedKey.ToString().Length > 0)
                {
                    SetControlValue((string)VContext.Session[SessionPopupSource], gs.SelectedKey);
                }
            }

            return result;
        }
        /// <summary>
        /// Must run before the popup closes: it saves the id of the control that raised the event
        /// in session so the callback knows which control to fill.
        /// </summary>
        public Welririx.Core.Result OnCaseStatusCodePopup()
        {
            Welririx.Core.Result result = Core.Result.Success;
            VContext.Session[SessionPopupSource] = VContext.SourceID;
            // Opens a search on the status code component by its "StatusCode.Code" field, with
            // CaseStatusCodePopupClosed as the close handler.
            result = SystemPopupSearch("Welririx.CDR.CodeEnforcement.StatusCode",
                "StatusCode.Code", new EventDelegate(CaseStatusCodePopupClosed));
            return result;
        }


        /// <summary>
        /// Determines if the node type is the same as represented by the columnID and displays hides accordingly
        /// </summary>
        /// <param name="tss">TreeSelectionState</param>
        /// <param name="sGridName">Name of the grid</param>
        /// <param name="sColID">Column identifier to check for visibility</param>
        /// <param name="sPrefix">The Node Prefix</param>
        /// <param name="bMatch">A boolean for if the column is displayed is the same as the node, if true then grid is displayed</param>
        /// <returns></returns>
        public Welririx.Core.Result NodeTypeMatch(TreeSelectionState tss, string sGridName, string sColID, string sPrefix, out bool bMatch)
        {
            // Starts as Success with no match; only a null selection or grid name, or a missing
            // grid, turns the result into an error.
            Welririx.Core.Result res = Welririx.Core.Result.Success;
            bMatch = false;
            if (tss != null && sGridName != null)
            {
                string sAction = tss.ActionNodeId;
                // An action node without the prefix leaves bMatch false and the result Success.
                if (sAction.StartsWith(sPrefix))
                {
                    //Populate the  Grid based on Node Type.
                    GridState gridstate = (GridState)GetControlValueContaining(sGridName);
                    if (gridstate != null)
                    {
                        // Scans for the column with the given id; if none has it, bMatch stays
                        // false.
                        for (int i = 0; i < gridstate.Columns.Count; i++)
                        {
                            if (gridstate.Columns[i].ID == sColID)
                            {
                                bool bVisible = gridstate.Columns[i].Visible;
                                // Breaks without a match unless visibility and the process state
                                // suffix differ. A visible column on a node without the suffix
                                // matches, and so does a hidden column on a node with the suffix,
                                // while a visible column on a suffixed node does not.
                                if ((bVisible == false || (sAction.EndsWith(m_ProcessStateNodeSuffix)))
                                    && (bVisible == true || (!(sAction.EndsWith(m_ProcessStateNodeSuffix)))))
                                {
                                    break;
                                }
                                bMatch = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        res = new Core.Result(21L, ResultSeverity.Error, "Node selection failed");
                    }
                }
            }
            else
            {
                // Error - don't know what to do next but at least give the user feedback
                res = new Core.Result(21L, ResultSeverity.Error, "Node selection failed");
            }
            return (res);
        }

        /// <summary>
        /// Displayes the appropriate grid based on the selected node
        /// </summary>
        public void DisplayNodeGrid()
        {
            // Picks the grid for the current tree action node by testing its id in a fixed order
            // and swaps the "uccTypes" view. If no branch marks the node handled, the default
            // application types grid is shown.
            Welririx.Core.Result result = Core.Result.Success;
            // Loaders set this through their out argument; only a branch that sets it true stops
            // the fallback below.
            bool bHandled = false;  // Unless we determine otherwise

            try
            {
                TreeSelectionState tss = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                // No tree selection means nothing to show, and the view is left as it is.
                if (tss == null)
                    return;

                string nodeID = tss.ActionNodeId;
                if (nodeID != null)
                {
                    // This is a separate if, not part of the chain below, so an "@AT" id still
                    // runs through the chain and a later branch can overwrite bHandled.
                    if (nodeID.EndsWith("@AT"))
                    {
                        // This section of the code loads the Project Subtypes (Applciation types) in the grid.
                        bHandled = LoadApplicationTypes(nodeID);
                    }

                    // Branches are tested in order and the first match wins, so an id matching two
                    // prefixes goes to the earlier one.
                    if (nodeID.StartsWith("PSAPTYPE_"))
                    {
                        // This section of the code loads the details of the Application Types 
                        // in the grid with Process State clicked.
                        LoadApplicationTypesForProcessState(nodeID, out bHandled);
                    }
                    else if (nodeID.StartsWith("PSSTACHK_"))
                    {
                        LoadStatusChecksForProcessState(nodeID, out bHandled);
                    }
                    else if (nodeID.EndsWith("@PS"))
                    {
                        // Process state nodes ending in "@PS" and the process state root node both
                        // get the empty check type grid.
                        SwapView("uccTypes", this.PagePath + "/ProjProcessManagerCheckTypeGridEmpty.ascx");
                        bHandled = true;
                    }
                    else if (nodeID.CompareTo(m_ProcessState_ID) == 0)
                    {
                        SwapView("uccTypes", this.PagePath + "/ProjProcessManagerCheckTypeGridEmpty.ascx");
                        bHandled = true;
                    }
                    else if (nodeID.StartsWith("PSL_"))
                    {
                        LoadContractorLicensesGrid(nodeID, true, out bHandled);
                    }
                    else if (nodeID.StartsWith("PSI_"))
                    {
                        LoadInspectionsGrid(nodeID, out bHandled);
                    }
                    else if (nodeID.StartsWith("PSR_"))
                    {
                        LoadReviewsGrid(nodeID, out bHandled);
                    }
                    else if (nodeID.StartsWith(m_REGULARPREFIX))
                    {
                        // The fee node id is saved in state before its grid loads, for each of the
                        // four fee kinds.
                        SaveStateValue("FeeTypeNode", nodeID);
                        LoadRegularFeeGrid(nodeID, out bHandled);
                    }
                    else if (nodeID.StartsWith(m_ATCOSTPREFIX))
                    {
                        SaveStateValue("FeeTypeNode", nodeID);
                        LoadAtCostFeeGrid(nodeID, out bHandled);
                    }
                    else if (nodeID.StartsWith(m_ADDITIONALDEPOSITPREFIX))
                    {
                        SaveStateValue("FeeTypeNode", nodeID);
                        LoadAdditionalDepositFeeGrid(nodeID, out bHandled);
                    }
                    else if (nodeID.StartsWith(m_INITIALDEPOSITPREFIX))
                    {
                        SaveStateValue("FeeTypeNode", nodeID);
                        LoadInitialDepositFeeGrid(nodeID, out bHandled);
                    }
                    else if (nodeID.StartsWith("PSC_"))
                    {
                        LoadConditionsGrid(nodeID, out bHandled);
                    }
                    else if (nodeID.StartsWith(m_ApplicationDetailsNodePrefix))
                    {
                        // The detail node id is saved under "DtlTypeNode" before its loader runs.
                        SaveStateValue("DtlTypeNode", nodeID);
                        LoadApplicationDetailsGrid(nodeID, out bHandled);
                    }
                    else if (nodeID.StartsWith(m_ReviewDetailsNodePrefix))
                    {
                        SaveStateValue("DtlTypeNode", nodeID);
                        LoadReviewDetailsGrid(nodeID, out bHandled);
                    }
                    else if (nodeID.StartsWith(m_InspectionDetailsNodePrefix))
                    {
                        SaveStateValue("DtlTypeNode", nodeID);
                        LoadInspectionDetailsGrid(nodeID, out bHandled);
                    }
                    else if (nodeID.StartsWith("PSCS_"))
                    {
                        LoadConstraintsGrid(nodeID, true, out bHandled);
                    }
                    // Shows the application types grid when no branch handled the node, including
                    // an unknown prefix.
                    if (!bHandled)
                        SwapView("uccTypes", this.PagePath + "/ProjApplicationTypesGrid.ascx");
                }
            }
            catch (Exception e)
            {
                // An exception in any loader is shown here, and no fallback grid is swapped in.
                OpenErrorBox(e);
            }
        }

        /// <summary>
        /// Builds the children of the current tree action node through PopulateChildNodes. Without
        /// a selection, or after an exception that is shown to the user, the result is still
        /// Success.
        /// </summary>
        public Welririx.Core.Result LoadChildNodes()
        {
            Welririx.Core.Result result = Core.Result.Success;

            try
            {
                TreeSelectionState tss = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (tss != null)
                {
                    string nodeID = tss.ActionNodeId;
                    // Populate the Child Nodes depending on node type
                    result = PopulateChildNodes(nodeID);
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return result;
        }


        #endregion Web Event Handlers

        /// <summary>
        /// Drops every component cached in CompList, including the shared collections, before
        /// closing the view.
        /// </summary>
        public Welririx.Core.Result OnValidate()
        {
            CompList.Clear();
            return CloseView();
        }
    }
}
