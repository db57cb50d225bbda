/*
 * Handles the review type grid of the project process manager applet. It adds, edits and deletes
 * review type records from grid rows, and it opens and closes the formula popups that fill formula
 * columns of the review and inspection type grids. The create, edit and delete handlers read
 * pending changes from the GridState of the gridReviewTypes control. They do the database work
 * inside a transaction on the review type component and keep the per-code access groups under
 * CDR/Project/Application Types/{app type}/Review in step with the record's code. The collection
 * kept in CompList under m_ReviewTypeCollCompId supplies the application type key and is brought
 * up to date after commits. Each popup opener saves the calling control's ID in session, and its
 * matching closed handler reads and removes it to know which control and grid cell to fill.
 */
using System;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.CDR.CDRCommonApplet;

namespace Welririx.CDR.Project
{
	public partial class ProjProcessManagerApplet : CDRProcessManagerAppletBase
    {
        /// <summary>
        /// Deletes the review type whose key is first in the grid's DeletedKeys; no further deleted
        /// keys are read. The record is loaded, checked against collection constraints, then
        /// deleted together with its code's access group inside one transaction, and on commit
        /// removed from the cached collection. Returns the last Result produced, which stays
        /// Success when the component cannot be created.
        /// </summary>
        public Result OnDeleteReviewType()
        {
            Result result = Result.Success;
            try
            {
                GridState gridstate
                    = (GridState)this.GetControlValueContaining("gridReviewTypes");
                // A missing grid state or an empty DeletedKeys list ends the call with error code
                // 100 before anything is loaded.
                if (gridstate == null || gridstate.DeletedKeys.Count == 0)
                    return new Result
                        (100, Result.SEVERITY_ERROR,
                        "Could not find grid or deleted keys in control list");

                // The cast assumes the grid's keys are boxed ints; a key of another type throws
                // and is caught by the outer catch.
                int iValue = (int)gridstate.DeletedKeys[0];

                IReviewType oReviewType
                    = (IReviewType)ServerApplication.NewComponent
                    ("Welririx.CDR.Project.ReviewType", null, this.CurrentUser);

                // A null component skips all work, and Success is returned without a message.
                if (oReviewType != null)
                {
                    oReviewType.ReviewTypeKey = iValue;
                    result = oReviewType.LoadByKey();

                    // NoDataFound is excluded in addition to the IsSuccess test, so a missing
                    // record is not treated as loaded and falls through to the not-found message.
                    if (result.IsSuccess &&
                        (result != Result.NoDataFound))
                    {
                        // CR B1294 - make sure we are allowed to delete this record
                        string oCheckCollResult = oReviewType.CheckCollectionConstraints();

                        // Any returned text other than null, empty or a single space counts as a
                        // refusal. The text is shown, the grid state is refreshed, and the load
                        // Result is returned without deleting anything or starting a transaction.
                        if ((oCheckCollResult != null) &&
                            (oCheckCollResult.Length > 0) &&
                            (oCheckCollResult != " "))
                        {
                            this.OpenMessageBox(oCheckCollResult);
                            gridstate.Refresh(true);
                            return result;
                        }

                        // CR B1294
                        result = oReviewType.BeginTransaction("OnDeleteReviewType");

                        // The record delete and the access group removal share this transaction,
                        // so a failure in either rolls both back.
                        if (result.IsSuccess)
                        {
                            try
                            {
                                // The application type name and code are read before Delete
                                // because both are needed afterwards, to build the access path and
                                // to look for other review types that share the code.
                                string oAppType =
                                    oReviewType.ApplicationType.ApplicationType;
                                string oReviewCode = oReviewType.Code;

                                result = oReviewType.Delete();

                                if (result.IsSuccess)
                                {
                                    // bFoundType starts true and ends false only when another
                                    // review type of the same application type has the same code
                                    // under a different key; access groups are kept per code, so a
                                    // shared code keeps its group.
                                    bool bFoundType = true;

                                    // CDRG00002447
                                    foreach (IReviewType oType in
                                                 oReviewType.ApplicationType.ReviewTypes)
                                    {
                                        // String.CompareTo is culture-sensitive and
                                        // case-sensitive, so codes that differ only in letter case
                                        // count as different; the key test excludes the deleted
                                        // record itself if ReviewTypes still lists it.
                                        if ((oType.Code.CompareTo(oReviewCode) == 0) &&
                                            oType.ReviewTypeKey != iValue)
                                        {
                                            bFoundType = false;
                                        }
                                    }

                                    if (bFoundType)
                                    {
                                        // Example: application type Residential and code R1 give
                                        // CDR/Project/Application Types/Residential/Review/R1.
                                        string oAccessPath = "CDR/Project/Application Types/" +
                                            oAppType + "/Review/" +
                                            oReviewCode;

                                        // GetGroupId reports its outcome through the ref result; a
                                        // failed lookup skips the group delete, and the failed
                                        // result then leads to the rollback branch, undoing the
                                        // record delete as well.
                                        int iAccessId = this.CurrentUser.GetGroupId
                                                             (oAccessPath, ref result);

                                        if (result.IsSuccess)
                                        {
                                            IAccessGroup oGroup
                                                = (IAccessGroup)this.NewComponent
                                                                   ("Welririx.Core.AccessControl.AccessGroup");

                                            // The outcome of DeleteAccessGrp decides between
                                            // commit and rollback just below.
                                            result = oGroup.DeleteAccessGrp(iAccessId);
                                        }
                                    }

                                    // When another record shares the code, result still holds
                                    // Delete's success here, so the delete commits and the access
                                    // group stays.
                                    if (result.IsSuccess)
                                    {
                                        // The cached collection is touched only after a successful
                                        // commit, so a failed commit leaves the collection as it
                                        // was loaded.
                                        result = oReviewType.CommitTransaction("OnDeleteReviewType");

                                        IReviewTypeCollection oColl
                                            = (IReviewTypeCollection)this.CompList.GetByID
                                                                      (m_ReviewTypeCollCompId);

                                        if (result.IsSuccess && oColl != null)
                                        {
                                            // The row is removed by key from the cached collection
                                            // so it no longer lists the deleted record; the Result
                                            // of RemoveByKey becomes the method's return value.
                                            this.IsClean = true;
                                            result = oColl.RemoveByKey(iValue);
                                        }
                                    }
                                    else
                                    {
                                        // Rolls back both the record delete and any access group
                                        // removal already done in this transaction.
                                        oReviewType.RollBackTransaction("OnDeleteReviewType");
                                        this.OpenMessageBox("Failed to delete the selected Review type.");
                                    }
                                }
                                else
                                {
                                    // Delete failed, so the transaction is rolled back before any
                                    // access group work was attempted.
                                    oReviewType.RollBackTransaction("OnDeleteReviewType");
                                    this.OpenMessageBox("Failed to delete the selected Review type.");
                                }
                            }
                            catch (Exception e)
                            {
                                // Any exception after BeginTransaction rolls back so no partial
                                // delete is committed; result keeps whatever value it held before
                                // the throw.
                                oReviewType.RollBackTransaction("OnDeleteReviewType");
                                this.OpenErrorBox(e);
                            }
                        }
                    }
                    else
                    {
                        // Shown both when the load fails and when it finds no data; result keeps
                        // the load outcome and is returned.
                        this.OpenMessageBox("Couldn\'t find the selected review type in the system.");
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions raised before the transaction began, such as a failed key cast, are
                // only reported; there is nothing to roll back.
                this.OpenErrorBox(e);
            }
            return result;
        }


        /// <summary>
        /// Inserts each row of the grid's AddedRows as a new review type of the collection's
        /// application type. For each row a fresh component is filled from the cells, defaults are
        /// applied, a LoadByID lookup rejects existing records, and the record is added with its
        /// access groups in its own transaction. Rows after the first failing result are skipped.
        /// Committed records are appended to the cached collection.
        /// </summary>
        public Result OnCreateReviewType()
        {
            Result result = Result.Success;
            try
            {
                // load the review type component collection from the component list.
                // this is where where the app type key is stored.
                IReviewTypeCollection oColl
                    = (IReviewTypeCollection)this.CompList.GetByID(m_ReviewTypeCollCompId);

                if (oColl == null)
                    return new Result
                        (100, Result.SEVERITY_ERROR,
                        "Could not load Review Type Collection from component list.");

                // oColl.ApplicationType is an int key; each added row is tied to this application
                // type, because it is assigned after the row's cells are applied.
                int iAppTypeKey = oColl.ApplicationType;

                // This first instance only serves the null check on component creation; each row
                // builds its own instance below, and the catch rolls back whichever instance was
                // current when the exception was thrown.
                IReviewType oReviewType
                    = (IReviewType)ServerApplication.NewComponent
                    ("Welririx.CDR.Project.ReviewType", null, this.CurrentUser);

                if (oReviewType != null)
                {
                    GridState state
                        = (GridState)this.GetControlValueContaining("gridReviewTypes");

                    // Nothing is created when there is no grid state or no added rows; error code
                    // 100 is returned.
                    if (state == null || state.AddedRows.Count == 0)
                        return new Result
                            (100, Result.SEVERITY_ERROR,
                            "Could not find grid or grids added rows in control list");

                    try
                    {
                        // Each row gets its own component and transaction, so rows committed
                        // before a later failure stay committed.
                        foreach (GridState.GridRow row in state.AddedRows)
                        {
                            if (result.IsSuccess)
                            {
                                // create a new record
                                oReviewType
                                    = (IReviewType)ServerApplication.NewComponent
                                    ("Welririx.CDR.Project.ReviewType", null, this.CurrentUser);

                                if (result.IsSuccess)
                                {
                                    // Assign values to the properties of the
                                    // new record

                                    foreach (GridState.GridCell cell in row.Cells)
                                    {
                                        // Bind is the column's binding path; the formula and
                                        // process state columns are written straight to the nested
                                        // objects, and each other bind goes through SetProperty.
                                        string bind = cell.Column.Bind;

                                        // CR 10504
                                        // if empty, set default value to 'doesn't exist' else use selected values

                                        if (bind.EndsWith("AddOnConditionFormula.HandlerDisplayName"))
                                        {
                                            oReviewType.AddOnConditionFormula.HandlerDisplayName
                                                = (string)cell.Value;
                                        }
                                        else if (bind.EndsWith("AddOnConditionFormula.HandlerKey"))
                                        {
                                            // An empty key cell leaves HandlerKey as it is;
                                            // int.Parse throws on non-numeric text, which ends the
                                            // loop in the catch below.
                                            if (cell.Value.ToString().Length > 0)
                                                oReviewType.AddOnConditionFormula.HandlerKey
                                                    = int.Parse(cell.Value.ToString());
                                        }
                                        else if (bind == "AddOnProcessState.Code")
                                        {
                                            // Matched exactly rather than with EndsWith, so only a
                                            // column bound to precisely this path sets the code;
                                            // the string cast throws if the cell holds another
                                            // type.
                                            oReviewType.AddOnProcessState.Code
                                                = (string)cell.Value;
                                        }
                                        else if (bind.EndsWith("AssignmentGroupFormula.HandlerDisplayName"))
                                        {
                                            oReviewType.AssignmentGroupFormula.HandlerDisplayName
                                                = (string)cell.Value;
                                        }
                                        else if (bind.EndsWith("AssignmentGroupFormula.HandlerKey"))
                                        {
                                            if (cell.Value.ToString().Length > 0)
                                            {
                                                oReviewType.AssignmentGroupFormula.HandlerKey
                                                   = int.Parse(cell.Value.ToString());
                                            }
                                        }
                                        else
                                        {
                                            //CDRG00016758
                                            result = oReviewType.SetProperty(bind, cell.Value);
                                        }
                                    }

                                    // A blank or whitespace-only display name means no condition
                                    // formula was chosen, so the key is forced to
                                    // Lookup.RULE_Blank_Key even if a key cell supplied one.
                                    if (oReviewType.AddOnConditionFormula.HandlerDisplayName.Trim() == "")
                                        oReviewType.AddOnConditionFormula.HandlerKey = Lookup.RULE_Blank_Key;

                                    // Same defaulting for the assignment group formula: a blank
                                    // display name replaces any chosen key with
                                    // Lookup.RULE_Blank_Key.
                                    if (oReviewType.AssignmentGroupFormula.HandlerDisplayName.Trim() == "")
                                        oReviewType.AssignmentGroupFormula.HandlerKey = Lookup.RULE_Blank_Key;

                                    // CR 3882
                                    // if the app type key has been passed in, load the app type key I'm working with
                                    // so it will be saved.
                                    // CDRG00005495 overwrite the review's app type key with the appTypeKey of the collection
                                    // we are actually working with.

                                    if (oColl.AddOnProcessState > 1)
                                        oReviewType.AddOnProcessState.ProcessStateKey
                                            = oColl.AddOnProcessState;

                                    // The collection's application type key overrides whatever the
                                    // cells set, and LoadByKey fills in the application type name
                                    // used in messages and access paths. When the collection's
                                    // AddOnProcessState is above 1, it has just replaced the row's
                                    // process state key in the same way.
                                    oReviewType.ApplicationType.ApplicationTypeKey
                                        = iAppTypeKey;
                                    oReviewType.ApplicationType.LoadByKey();

                                    // CDRG00004265
                                    result = oReviewType.LoadByID();

                                    // LoadByID looks for an existing record matching the values
                                    // just set, as the message naming code and application type
                                    // shows. Any outcome other than no data, a load error
                                    // included, is reported as already existing, and the row is
                                    // not added.
                                    if (!result.IsNoDataFound)
                                    {
                                        this.OpenMessageBox("Review type "
                                                            + oReviewType.Code + " with Application type "
                                                            + oReviewType.ApplicationType.ApplicationType
                                                            + " already exists.");
                                    }
                                    else
                                    {
                                        // A named process state is loaded under the same
                                        // application type; with no code the process state is
                                        // cleared, so the new record carries a process state only
                                        // when the row named one.
                                        if (oReviewType.AddOnProcessState.Code.Length > 0)
                                        {
                                            oReviewType.AddOnProcessState.ApplicationType.ApplicationTypeKey
                                                = iAppTypeKey;
                                            oReviewType.AddOnProcessState.ApplicationType.LoadByKey();
                                            oReviewType.AddOnProcessState.Load();
                                        }
                                        else
                                        {
                                            oReviewType.AddOnProcessState.Clear();
                                        }

                                        // result still holds the no-data outcome of LoadByID here,
                                        // so the add only goes ahead if that outcome also reports
                                        // success.
                                        if (result.IsSuccess)
                                        {
                                            // Add and the access group creation run in one
                                            // transaction, so a failure in either rolls both back.
                                            result = oReviewType.BeginTransaction("OnCreateReviewType");

                                            if (result.IsSuccess)
                                                result = oReviewType.Add();
                                            if (result.IsSuccess)
                                            {
                                                // += merges Add's success with the outcome of the
                                                // access group creation, and the merged result
                                                // decides between commit and rollback.
                                                result += CreateReviewTypeAccessGroup(ref oReviewType);

                                                // CR B1294
                                                if (result.IsSuccess)
                                                {
                                                    result
                                                        = oReviewType.CommitTransaction("OnCreateReviewType");
                                                    if (result.IsSuccess)
                                                    {
                                                        // refresh the app type grid

                                                        this.IsClean = true;
                                                        // Only a committed record is appended to the cached
                                                        // collection, ready for the grid refresh after the
                                                        // loop.
                                                        oColl.Add(oReviewType);
                                                    }
                                                }
                                                else
                                                {
                                                    // Access group creation failed, so the added record
                                                    // is rolled back with it.
                                                    oReviewType
                                                        .RollBackTransaction("OnCreateReviewType");
                                                }
                                            }
                                            else
                                            {
                                                // Add failed; no access group work was done, and the
                                                // transaction is rolled back.
                                                oReviewType
                                                    .RollBackTransaction("OnCreateReviewType");
                                            }
                                        }
                                    } // result.NoDataFound
                                }
                            } // result.success
                        } // foreach row

                        // The grid state is refreshed once, after the loop has processed every
                        // row.
                        state.Refresh(true);
                    }
                    catch (Exception e)
                    {
                        this.OpenErrorBox(e);
                        // The error is shown first, then the transaction of the row being
                        // processed is rolled back; rows committed earlier stay.
                        oReviewType.RollBackTransaction("OnCreateReviewType");
                    }
                }
            }
            catch (Exception e)
            {
                this.OpenErrorBox(e);
            }
            return result;
        }

        /*M3* CreateReviewTypeAccessGroup
        */
        /*D3*
            Create 2 new Access Groups/Access Items:
                CDR/Project/Application Types/{AppType}/Review/{ReviewType}
                CDR/Project/Application Types/{AppType}/Review/{ReviewType}/{ReviewType}
        */
        /*P3*
            InputParameters:
                ref IReviewType ReviewType - the Review Type being created.

            OutputParameters:
                Result - standard return status object

            Returns: 
                Nothing
        */
        private Result CreateReviewTypeAccessGroup(ref IReviewType ReviewType)
        {
            // Makes access groups for the record's code from the application type's Review/Review
            // template, but only when no item exists yet for the path ending in /{code}/{code}. A
            // failed lookup or a missing template returns Success without creating anything.
            Result result = Result.Success;
            try
            {
                if (ReviewType != null)
                {
                    // AccessResult receives each lookup's status through ref and is overwritten by
                    // every lookup; it is never merged into the returned result.
                    Result AccessResult = Result.Success;

                    int iActParentId = 0;
                    // Reloads the application type so its name is available for the access paths.
                    ReviewType.ApplicationType.LoadByKey();
                    // Example: application type Residential and code R1 look up
                    // CDR/Project/Application Types/Residential/Review/R1/R1. A return of 0 means
                    // no such item, and only then are groups created; a code that already has its
                    // item reuses the existing groups.
                    iActParentId = this.CurrentUser.GetAccessId
                                       ("CDR/Project/Application Types/"
                                        + ReviewType.ApplicationType.ApplicationType
                                        + "/Review/" + ReviewType.Code
                                        + "/" + ReviewType.Code, ref AccessResult);

                    // Only create/copy these access groups if they don't already exist.
                    if (iActParentId == 0)
                    {
                        // The Review/Review item under the same application type is the template
                        // whose access group is copied for the new code.
                        int iSourceActParentId
                            = this.CurrentUser.GetAccessId
                                             ("CDR/Project/Application Types/"
                                              + ReviewType.ApplicationType.ApplicationType
                                              + "/Review/Review", ref AccessResult);

                        // Creation needs both a successful lookup and a template id above 0;
                        // otherwise result stays Success.
                        if (AccessResult.IsSuccess
                            && iSourceActParentId > 0)
                        {
                            IAccessItem oSourceActAcces
                                = (IAccessItem)
                                  this.NewComponent
                                      ("Welririx.Core.AccessControl.AccessItem");

                            if (oSourceActAcces != null)
                            {
                                // The template item is loaded first and then its access group, to
                                // get the group key that AddTypeAccessGroup copies from.
                                oSourceActAcces.AccessId = iSourceActParentId;
                                oSourceActAcces.LoadByKey();
                                oSourceActAcces.AccessGroup.LoadByKey();

                                // AddTypeAccessGroup receives the template group key, the
                                // class-wide m_ReviewTypeSourceAccessGroupKey and the new code;
                                // its Result becomes the return value.
                                result = this.AddTypeAccessGroup
                                              (oSourceActAcces.AccessGroup.AccessGroupKey,
                                               ProjProcessManagerApplet.m_ReviewTypeSourceAccessGroupKey,
                                               ReviewType.Code);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.OpenErrorBox(e);
                // The exception is both shown and turned into an UnexpectedError Result merged
                // into result, so OnCreateReviewType sees a failure and rolls back.
                result += new Result((long)ErrorNumberEnum.UnexpectedError, ResultSeverity.Error, e.Message, e);
            }
            return result;
        }

        /*M3* UpdateReviewTypeAccessGroup
        */
        /*D3*
            Update/Delete the 2 Access Groups/Access Items:
                CDR/Project/Application Types/{AppType}/Review/{ReviewType}
                CDR/Project/Application Types/{AppType}/Review/{ReviewType}/{ReviewType}
        */
        /*P3*
            InputParameters:
                ref IReviewType ReviewType - the Review Type being updated.

            OutputParameters:
                Result - standard return status object

            Returns: 
                Nothing
        */
        private Result UpdateReviewTypeAccessGroup(ref IReviewType ReviewType)
        {
            // Brings the access groups in line with an edited record. The stored record, reloaded
            // by key, gives the old code, and ReviewType gives the new one. On a code change the
            // old group is deleted, renamed or left alone, or a new one is copied from the
            // Review/Review template. With an unchanged code, a missing group is recreated from
            // the template. The results of group calls are merged with +=.
            Result result = Result.Success;
            Result AccessResult = Result.Success;
            try
            {
                if (ReviewType != null)
                {
                    int iActivityParentId = 0;
                    int iActivityId = 0;
                    int iCodeCount = 0;

                    // A separate instance is used for the reload so that the edited values in
                    // ReviewType are not overwritten.
                    IReviewType loadReviewType
                            = (IReviewType)this.NewComponent ("Welririx.CDR.Project.ReviewType");

                    if (loadReviewType != null)
                    {
                        loadReviewType.ReviewTypeKey = ReviewType.ReviewTypeKey;
                        // The stored record still holds the code from before the edit, since
                        // OnEditReviewType calls this before Update.
                        loadReviewType.LoadByKey();

                        // iActivityParentId is the item id for the old code and iActivityId the id
                        // for the new one, with 0 meaning not found. Example: renaming R1 to R2
                        // under Residential looks up .../Residential/Review/R1/R1 and
                        // .../Residential/Review/R2/R2.
                        iActivityParentId = this.CurrentUser.GetAccessId
                                                ("CDR/Project/Application Types/"
                                                 + loadReviewType.ApplicationType.ApplicationType
                                                 + "/Review/" + loadReviewType.Code
                                                 + "/" + loadReviewType.Code, ref AccessResult);

                        // This lookup overwrites AccessResult, so the not-found test further down
                        // reads the outcome for the new code's path.
                        iActivityId =  this.CurrentUser.GetAccessId
                                                      ("CDR/Project/Application Types/"
                                                       + ReviewType.ApplicationType.ApplicationType
                                                       + "/Review/" + ReviewType.Code
                                                       + "/" + ReviewType.Code, ref AccessResult);

                        // Counts review types of the stored application type whose code equals the
                        // old code; a count of 1 is taken to mean no other record uses that code.
                        foreach (IReviewType oType in loadReviewType.ApplicationType.ReviewTypes)
                        {
                            if (oType.Code.CompareTo(loadReviewType.Code) == 0)
                            {
                                iCodeCount += 1;
                            }
                        }

                        // Code updated
                        // Control the access group scenario
                        if (loadReviewType.Code.CompareTo(ReviewType.Code) != 0)
                        {
                            // update the access group
                            if (iActivityId > 0)
                            {
                                // Delete the old access group if no other records share the code
                                if (iCodeCount == 1)
                                {
                                    // When iCodeCount is above 1 no group call is made and both
                                    // groups remain; in either case the new code's existing group
                                    // is reused.
                                    result += this.DeleteTypeAccessGroup(iActivityParentId);
                                }
                            }
                            else
                            {
                                // The new code has no item yet. If the old item exists and only
                                // one record used it, its group is renamed; example: R1 used once
                                // and edited to R2 calls UpdateTypeAccessGroup with the R1 item id
                                // and R2.
                                if (iActivityParentId > 0 && iCodeCount == 1)
                                {
                                    result += this.UpdateTypeAccessGroup(iActivityParentId, ReviewType.Code);
                                }
                                else
                                {
                                    // The old item is missing or its code is shared, so a fresh
                                    // group for the new code is copied from the application type's
                                    // Review/Review template and any old group is left for the
                                    // other records.
                                    int iSourceActivityParentId
                                        = this.CurrentUser.GetAccessId
                                                         ("CDR/Project/Application Types/"
                                                          + ReviewType.ApplicationType.ApplicationType
                                                          + "/Review/Review", ref AccessResult);

                                    IAccessItem oSourceActivityAccess
                                        = (IAccessItem)
                                          this.NewComponent
                                              ("Welririx.Core.AccessControl.AccessItem");

                                    if (oSourceActivityAccess != null)
                                    {
                                        oSourceActivityAccess.AccessId = iSourceActivityParentId;
                                        oSourceActivityAccess.LoadByKey();
                                        oSourceActivityAccess.AccessGroup.LoadByKey();

                                        result += this.AddTypeAccessGroup
                                                       (oSourceActivityAccess.AccessGroup.AccessGroupKey,
                                                        ProjProcessManagerApplet.m_ReviewTypeSourceAccessGroupKey,
                                                        ReviewType.Code);
                                    }
                                }
                            }
                        }
                        // Code not updated but access group does not exist
                        else if (AccessResult.Code == CDRMessages.InspectionTypeAccessDescriptionNotFound
                            && iActivityParentId == 0)
                        {
                            // Code unchanged: a group is recreated from the template only when the
                            // latest lookup reported InspectionTypeAccessDescriptionNotFound and
                            // the old-code id was 0; with equal codes both lookups name the same
                            // path unless the application type names differ.
                            int iSourceActivityParentId
                                    = this.CurrentUser.GetAccessId
                                                     ("CDR/Project/Application Types/"
                                                      + ReviewType.ApplicationType.ApplicationType
                                                      + "/Review/Review", ref AccessResult);

                            IAccessItem oSourceActivityAccess
                                = (IAccessItem)
                                  this.NewComponent
                                      ("Welririx.Core.AccessControl.AccessItem");

                            if (oSourceActivityAccess != null)
                            {
                                oSourceActivityAccess.AccessId = iSourceActivityParentId;
                                oSourceActivityAccess.LoadByKey();
                                oSourceActivityAccess.AccessGroup.LoadByKey();

                                result += this.AddTypeAccessGroup
                                               (oSourceActivityAccess.AccessGroup.AccessGroupKey,
                                                ProjProcessManagerApplet.m_ReviewTypeSourceAccessGroupKey,
                                                ReviewType.Code);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.OpenErrorBox(e);
                // The exception is shown and also merged into result as an UnexpectedError, so
                // OnEditReviewType rolls the transaction back.
                result += new Result((long)ErrorNumberEnum.UnexpectedError, ResultSeverity.Error, e.Message, e);
            }
            return result;
        }

        /// <summary>
        /// Saves each row of the grid's UpdatedRows back to its review type. For each row it runs a
        /// duplicate check with LoadByID and reloads the record by the row's key. It then applies
        /// the cell values over the stored ones, resolves the process state, and updates the access
        /// groups and the record in one transaction. Unlike create and delete, the cached
        /// collection is reloaded in full after all rows.
        /// </summary>
        public Result OnEditReviewType()
        {
            Result result = Result.Success;
            try
            {
                // load the review type component collection from the component list.
                // this is where where the app type key is stored.
                IReviewTypeCollection oColl
                    = (IReviewTypeCollection)this.CompList.GetByID(m_ReviewTypeCollCompId);

                if (oColl == null)
                    return new Result
                        (100, Result.SEVERITY_ERROR,
                        "Could not load Review Type Collection from component list.");

                int iAppTypeKey = oColl.ApplicationType;

                IReviewType oReviewType
                    = (IReviewType)ServerApplication.NewComponent
                    ("Welririx.CDR.Project.ReviewType", null, this.CurrentUser);

                if (oReviewType != null)
                {
                    GridState state
                        = (GridState)this.GetControlValueContaining("gridReviewTypes");

                    if (state == null || state.UpdatedRows.Count == 0)
                        return new Result
                            (100, Result.SEVERITY_ERROR,
                            "Could not find grid or updated rows in control list");

                    try
                    {
                        // These flags defer clearing a formula until all of a row's cells are
                        // applied, and bSave set to false skips the row after a duplicate is
                        // found.
                        bool bClearFormula = false
                            , bClearAssignGroupFormula = false
                            , bSave = true;

                        foreach (GridState.GridRow row in state.UpdatedRows)
                        {
                            // Reset for each row so that one row's choices do not carry into the
                            // next.
                            bClearFormula = false;
                            bClearAssignGroupFormula = false;
                            bSave = true;

                            if (result.IsSuccess)
                            {
                                oReviewType
                                    = (IReviewType)ServerApplication.NewComponent
                                    ("Welririx.CDR.Project.ReviewType", null, this.CurrentUser);

                                if (result.IsSuccess)
                                {
                                    // gcKey holds the row's record key; int.Parse throws on an
                                    // empty or non-numeric cell, which ends all processing in the
                                    // catch.
                                    int iCurrReviewTypeKey = int.Parse(row.Cells["gcKey"].Value.ToString());

                                    // Code and description from the row, plus the process state
                                    // key when given, are set before LoadByID so the duplicate
                                    // lookup uses the edited values.
                                    oReviewType.Code
                                        = row.Cells["gcType"].Value.ToString();

                                    oReviewType.Description
                                        = row.Cells["gcDescription"].Value.ToString();

                                    if (row.Cells["gcProcessStateKey"].Value.ToString().Length > 0)
                                        oReviewType.AddOnProcessState.ProcessStateKey
                                            = int.Parse(row.Cells["gcProcessStateKey"].Value.ToString());

                                    oReviewType.ApplicationType.ApplicationTypeKey
                                        = iAppTypeKey;
                                    oReviewType.ApplicationType.LoadByKey();

                                    // LoadByID fills the component with a matching stored record
                                    // if one exists.
                                    result = oReviewType.LoadByID();

                                    // A match with a different key means the edited values would
                                    // duplicate another review type; a match on the row's own key
                                    // is allowed. Example: editing key 12 to code R2 when key 15
                                    // already has R2 shows the message, but a returned key of 12
                                    // lets the save proceed.
                                    if (!result.IsNoDataFound && iCurrReviewTypeKey != oReviewType.ReviewTypeKey)
                                    {
                                        this.OpenMessageBox("Review Type already exists");
                                        bSave = false;
                                    }

                                    if (bSave)
                                    {
                                        // The key is reset and the stored record reloaded so that
                                        // the cells below are applied over the record as stored,
                                        // not over what LoadByID put into the component.
                                        oReviewType.ReviewTypeKey
                                            = iCurrReviewTypeKey;

                                        result = oReviewType.LoadByKey();

                                        // A failed load leaves result failed, which skips every
                                        // later row without a message.
                                        if (result.IsSuccess)
                                        {
                                            foreach (GridState.GridCell cell in row.Cells)
                                            {
                                                string bind = cell.Column.Bind;
                                                // EndsWith lets a bind with any prefix before
                                                // AddOnConditionFormula.HandlerDisplayName match
                                                // this column.
                                                if (bind.EndsWith("AddOnConditionFormula.HandlerDisplayName"))
                                                {
                                                    // CR 10504
                                                    // if the value isn't blank set it to the new field
                                                    // otherwise the field is being cleared
                                                    if (cell.Value.ToString().Trim() != "")
                                                    {
                                                        oReviewType.AddOnConditionFormula.HandlerDisplayName
                                                            = (string)cell.Value;
                                                    }
                                                    else
                                                    {
                                                        bClearFormula = true;
                                                    }
                                                }
                                                else if (bind.EndsWith("AddOnConditionFormula.HandlerKey"))
                                                {
                                                    // An empty key cell keeps the stored key.
                                                    if (cell.Value.ToString().Length > 0)
                                                        oReviewType.AddOnConditionFormula.HandlerKey
                                                            = int.Parse(cell.Value.ToString());
                                                }
                                                else if (bind == "AddOnProcessState.Code")
                                                {
                                                    // A blank process state code sets the key to 1 and
                                                    // drops the loaded code. The ProcessStateKey branch
                                                    // below then leaves a key of 1 alone.
                                                    if ((string)cell.Value == "")
                                                    {
                                                        oReviewType.AddOnProcessState.ProcessStateKey = Lookup.PROCESSSTATE_Blank_Key;
                                                        oReviewType.AddOnProcessState.Code = "";
                                                    }
                                                    else
                                                    {
                                                        oReviewType.AddOnProcessState.Code
                                                            = (string)cell.Value;
                                                    }
                                                }
                                                else if (bind.EndsWith("AssignmentGroupFormula.HandlerDisplayName"))
                                                {
                                                    // CR 10504
                                                    // if the value isn't blank set it to the new field
                                                    // otherwise the field is being cleared
                                                    if (cell.Value.ToString().Trim() != "")
                                                    {
                                                        oReviewType.AssignmentGroupFormula.HandlerDisplayName
                                                            = (string)cell.Value;
                                                    }
                                                    else
                                                    {
                                                        bClearAssignGroupFormula = true;
                                                    }
                                                }
                                                else if (bind.EndsWith("AssignmentGroupFormula.HandlerKey"))
                                                {
                                                    if (cell.Value.ToString().Length > 0)
                                                        oReviewType.AssignmentGroupFormula.HandlerKey
                                                            = int.Parse(cell.Value.ToString());
                                                }
                                                else if (bind.EndsWith("AddOnProcessState.ProcessStateKey"))
                                                {
                                                    if ((oReviewType.AddOnProcessState.ProcessStateKey != Lookup.PROCESSSTATE_Blank_Key)
                                                         && (cell.Value.ToString().Length > 0))
                                                    {
                                                        oReviewType.AddOnProcessState.ProcessStateKey
                                                            = int.Parse(cell.Value.ToString());
                                                    }
                                                }
                                                else
                                                {
                                                    // Any other column is applied by its bind path
                                                    // through SetProperty.
                                                    oReviewType.SetProperty(bind, cell.Value);
                                                }
                                            }

                                            // Clearing runs after every cell has been applied, so
                                            // it wins over a HandlerKey set from a key cell of the
                                            // same row, whatever the column order.
                                            if (bClearFormula)
                                            {
                                                oReviewType.AddOnConditionFormula.Clear();
                                            }

                                            if (bClearAssignGroupFormula)
                                            {
                                                oReviewType.AssignmentGroupFormula.Clear();
                                            }

                                            // CR 3882
                                            // if the app process state has been passed in, load the app process state key I'm working with
                                            // so it will be saved.
                                            if (oReviewType.AddOnProcessState.Code.Length > 0)
                                            {
                                                // A named process state is loaded under the
                                                // collection's application type; with no code, the
                                                // process state is cleared.
                                                oReviewType.AddOnProcessState.ApplicationType.ApplicationTypeKey
                                                    = iAppTypeKey;
                                                oReviewType.AddOnProcessState.ApplicationType.LoadByKey();
                                                result = oReviewType.AddOnProcessState.Load();
                                            }
                                            else
                                            {
                                                oReviewType.AddOnProcessState.Clear();
                                            }

                                            // The access group update and the record update share
                                            // this transaction.
                                            result = oReviewType.BeginTransaction("OnEditReviewType");

                                            if (result.IsSuccess)
                                            {
                                                // UpdateReviewTypeAccessGroup reloads the stored
                                                // record to learn the old code, so it has to run
                                                // before Update writes the new code; after Update it
                                                // would see no code change.
                                                result = this.UpdateReviewTypeAccessGroup(ref oReviewType);

                                                if (result.IsSuccess)
                                                {
                                                    result = oReviewType.Update();

                                                    if (result.IsSuccess)
                                                    {
                                                        this.IsClean = true;
                                                        result
                                                            = oReviewType.CommitTransaction("OnEditReviewType");
                                                    }
                                                    else
                                                    {
                                                        oReviewType.RollBackTransaction("OnEditReviewType");
                                                        // An Update failure rolls back and shows the
                                                        // Result's description, while an access group
                                                        // failure rolls back without a message.
                                                        this.OpenMessageBox(result.Description);
                                                    }
                                                }
                                                else
                                                {
                                                    oReviewType.RollBackTransaction("OnEditReviewType");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The collection is reloaded from storage instead of being patched row by
                        // row, and its Load result replaces the last row's result as the return
                        // value.
                        result = oColl.Load();
                        state.Refresh(true);
                    }
                    catch (Exception e)
                    {
                        this.OpenErrorBox(e);
                        // Rolls back the transaction of the row being processed; rows already
                        // committed stay.
                        oReviewType.RollBackTransaction("OnEditReviewType");
                    }
                }
            }
            catch (Exception e)
            {
                this.OpenErrorBox(e);
            }
            return result;
        }


        /// <summary>
        /// Handler passed to CallChildApplet by OnAssignmentGroupFormulaPopup. It takes the calling
        /// control's ID out of session, copies the chosen formula's display name into that control,
        /// and writes its key into the gcAssignGroupFormulaKey cell of the grid's _EDITOR_RECORD_
        /// row. Returns Success in every case.
        /// </summary>
        public Result AssignmentGroupFormulaPopupClosed(params object[] val)
        {
            Result result = Result.Success;

            // The session entry is removed as soon as it is read, so a second close without a new
            // open finds no destination and changes nothing.
            string sDestination = "";

            // Look up "wizard popup's source"
            if (VContext.Session[SessionPopupSource] != null)
            {
                //retrieve key out of the popup service exit service
                sDestination = (string)VContext.Session[SessionPopupSource];
                //datasource is no longer usefull
                VContext.Session.Remove(SessionPopupSource);
            }


            // Check if popup applet has a GridState as its first tile parameter
            if (val != null &&
                val.Length > 0 &&
                val[0] is GridState &&
                sDestination != null && sDestination != "")
            {
                // Reached only when the popup returned a GridState first and a source control ID
                // was saved.
                string oGridName = "";

                // Update the destination object
                string oControlId = "";

                // The destination ID picks which grid gets the key, and both grids use the same
                // column ID; an ID naming neither grid leaves oGridName empty.
                if (sDestination.IndexOf("gridInspectionTypes") > -1)
                {
                    oGridName = "gridInspectionTypes";
                    oControlId = "gcAssignGroupFormulaKey";
                }
                else if (sDestination.IndexOf("gridReviewTypes") > -1)
                {
                    oGridName = "gridReviewTypes";
                    oControlId = "gcAssignGroupFormulaKey";
                }

                GridState gridstatepopup = val[0] as GridState;

                // No selected key means nothing is changed.
                if (gridstatepopup != null && gridstatepopup.SelectedKey != null)
                {
                    // SelectedKey is parsed through its string form; keys of 1 or less are
                    // ignored.
                    int iSelectedKey = int.Parse(gridstatepopup.SelectedKey.ToString());

                    if (iSelectedKey > 1)
                    {
                        // The display text comes from the dispName cell of the first selected row
                        // and goes into the control that opened the popup.
                        this.SetControlValue
                            (sDestination,
                             gridstatepopup.SelectedRows[0].Cells["dispName"].Value);

                        GridState state = FindGridState(oGridName);

                        if (state != null)
                        {
                            // The numeric key is written to the _EDITOR_RECORD_ row under the
                            // chosen column, while the display text went to the source control
                            // above.
                            state.SetCellValue
                                ("_EDITOR_RECORD_",
                                 state.Columns[oControlId],
                                 iSelectedKey);
                        }
                    }
                }
            }

            return Result.Success;
        }

        /*F3*
            OnAssignmentGroupFormulaPopup()
         *P3*
             Input parameters:
                none

             Output parameters:
                1) result code

             Returns:
                standard result object.

         *D3*
             Open the formula popup applet from the single record applets.
         */
        public Result OnAssignmentGroupFormulaPopup()
        {
            // The session entry written here is what AssignmentGroupFormulaPopupClosed reads and
            // removes; opening either formula popup overwrites the entry the other would read.
            Result result = Result.Success;

            // Save away this Grid state's controlId.  We'll come back to it afterwards.
            VContext.Session[SessionPopupSource] = VContext.SourceID;

            // Popup the Applet to load my key.
            string sEventName = "";
            int iColumnMessage = 0, iEditorMessage = 0, iTitleMessage = 0;

            // The source grid picks the event name and three message numbers passed to the popup;
            // a source in neither grid passes an empty event name and zeros.
            if (VContext.SourceID.IndexOf("gridInspectionTypes") > -1)
            {
                sEventName = "InspectionAssignmentGroup";
                iColumnMessage = 3217;
                iEditorMessage = 3218;
                iTitleMessage = 3219;
            }
            else if (VContext.SourceID.IndexOf("gridReviewTypes") > -1)
            {
                sEventName = "ReviewAssignmentGroup";
                iColumnMessage = 3221;
                iEditorMessage = 3222;
                iTitleMessage = 3223;
            }

            // CallChildApplet opens the popup with AssignmentGroupFormulaPopupClosed as the
            // handler for its close; its Result is returned unchanged.
            result
                = CallChildApplet("Welririx.CDR.Project.ProjFeeSetupCalcIDPopupApplet",
                                  new EventDelegate(this.AssignmentGroupFormulaPopupClosed),
                                  new object[] { "Welririx.CDR.Project.ProjectApplication", sEventName, "Formula Popup", iColumnMessage, iEditorMessage, iTitleMessage });

            return result;
        }

        /*F3*
            ScheduleConditionFormulaPopupClosed()
         *P3*
             Input parameters:
                1) A Grid State object with the Selected System Formula key

             Output parameters:
                1) result code

             Returns:
                standard result object.

         *D3*
             Handles Closing of the ConditionFormula popup.
         */
        public Result ScheduleConditionFormulaPopupClosed(params object[] val)
        {
            // Unlike the assignment handler, the target grid is gridInspectionTypes whatever the
            // source ID, and the key column is found by its bind instead of a fixed column ID.
            Result result = Result.Success;

            string sDestination = "";

            // Look up "wizard popup's source"
            if (VContext.Session[SessionPopupSource] != null)
            {
                //retrieve key out of the popup service exit service
                sDestination = (string)VContext.Session[SessionPopupSource];
                //datasource is no longer usefull
                VContext.Session.Remove(SessionPopupSource);
            }


            // Check if popup applet has a GridState as its first tile parameter
            if (val != null && 
                val.Length > 0 && val[0] is GridState && 
                sDestination != null 
                && sDestination != ""
                )
            {
                string oGridName;

                // Update the destination object
                oGridName = "gridInspectionTypes";

                GridState gridstatepopup = val[0] as GridState;

                if (gridstatepopup != null && gridstatepopup.SelectedKey != null)
                {
                    // As in the assignment handler, only keys above 1 are applied.
                    int iSelectedKey = int.Parse(gridstatepopup.SelectedKey.ToString());

                    if (iSelectedKey > 1)
                    {
                        this.SetControlValue(sDestination, gridstatepopup.SelectedRows[0].Cells["dispName"].Value);
                        GridState state = FindGridState(oGridName);
                        // CR 4011
                        // find the condition key column - and set it as a setCell- not the appkey
                        if (state != null)
                        {
                            // The first column whose bind contains
                            // ScheduleConditionFormula.HandlerKey receives the key, and break
                            // stops the search there; with no such column only the display control
                            // is updated.
                            foreach(GridColumn col in state.Columns)
                            {
                                if (col.Bind.IndexOf("ScheduleConditionFormula.HandlerKey") != -1)
                                {
                                    state.SetCellValue("_EDITOR_RECORD_", state.Columns[col.ID], iSelectedKey);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return Result.Success;
        }

        /*F3*
            OnScheduleConditionFormulaPopup()
         *P3*
             Input parameters:
                none

             Output parameters:
                1) result code

             Returns:
                standard result object.

         *D3*
             Open the formula popup applet from the review screen.
         */
        public Result OnScheduleConditionFormulaPopup()
        {
            // Uses the same session entry as the assignment popup, so
            // ScheduleConditionFormulaPopupClosed fills the control stored here. The same child
            // applet gets a differently laid out argument array here, with a leading true and a -1
            // after the event name, so the positions must stay as they are.
            Result result = Result.Success;

            // Save away this Grid state's controlId.  We'll come back to it afterwards.
            VContext.Session[SessionPopupSource] = VContext.SourceID;

            // Popup the Applet to load the appt key
            result
                = CallChildApplet("Welririx.CDR.Project.ProjFeeSetupCalcIDPopupApplet",
                                  new EventDelegate(this.ScheduleConditionFormulaPopupClosed),
                                  new object[] {
                                        true,
                                        "Welririx.CDR.Project.ProjectApplication", 
                                        "InspectionScheduleCondition", 
                                        -1, 
                                        "Formula Popup", 
                                        10035, 
                                        10036, 
                                        10037});

            return result;
        }
    }
}
