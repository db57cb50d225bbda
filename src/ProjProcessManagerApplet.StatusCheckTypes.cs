/*
 * Applies grid edits and deletions to the status checks of a project process state held in the
 * applet's component list. UpdateGridRows reads the check type of the status check registered
 * under m_ProjProcessStateStatusCheck and sends updated rows to a per-type handler. It then
 * handles the process-state grid, and a license-group grid after a duplicate check.
 * OnCheckTypeGridDelete picks the grid for the same check type and passes its first deleted key to
 * a per-type delete method. Each shown handler looks the parent status check up again in CompList
 * and branches on its IsLoaded flag: when loaded, each child change is written through its own
 * component transaction before the in-memory collection and grid are updated; otherwise only the
 * in-memory collection changes.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using Welririx.CDR.CDRCommonApplet;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Utilities;
using Component = Welririx.Core.Business.IComponent;
using ComponentCollection = Welririx.Core.Business.IComponentCollection;
using Result = Welririx.Core.Result;

namespace Welririx.CDR.Project
{
    public partial class ProjProcessManagerApplet : CDRCommonApplet.CDRProcessManagerAppletBase
    {
        /// <summary>
        /// Handles rows edited in a grid. The check-type dispatch runs whenever a status check is
        /// found, whatever grid was passed. The two Bind checks that follow can each assign result,
        /// so the returned value comes from the last branch that assigned it.
        /// </summary>
        protected override Result UpdateGridRows(GridState grid)
        {
            // Starts as success, so a grid matching no branch, or a check type with no handler
            // here, reports success.
            Result result = Result.Success;

            // Get the Process State Check Type
            IProcessStateStatusCheck pStateStatCheck =
                        (IProcessStateStatusCheck)CompList.GetByID(
                                m_ProjProcessStateStatusCheck);

            // A status check that is not found skips the check-type dispatch, but the Bind checks
            // below still run.
            if (pStateStatCheck != null)
            {
                // Conditional and NotApproved share the condition grid and handler; a CheckType
                // value not named in this chain leaves result unchanged.
                if (pStateStatCheck.CheckType ==
                            ProjectProcessStateCheckType.CheckConditionConditional ||
                        pStateStatCheck.CheckType ==
                            ProjectProcessStateCheckType.CheckConditionNotApproved)
                {
                    // Passing false makes AddConditionCheckType read the grid's UpdatedRows
                    // instead of AddedRows.
                    result = AddConditionCheckType(false);
                }
                else if (pStateStatCheck.CheckType ==
                            ProjectProcessStateCheckType.CheckFee)
                {
                    result = AddFeeCheckType(false);
                }
                else if (pStateStatCheck.CheckType ==
                            ProjectProcessStateCheckType.CheckInspection)
                {
                    result = AddInspectionCheckType(false);
                }
                else if (pStateStatCheck.CheckType ==
                            ProjectProcessStateCheckType.CheckReview)
                {
                    result = AddReviewCheckType(false);
                }
                else if (pStateStatCheck.CheckType ==
                            ProjectProcessStateCheckType.CheckConditionOpenCase)
                {
                    result = AddOpenCaseCheckType(false);
                }
            }

            // EndsWith is a suffix match on the bind path, so any bind ending with the
            // m_ApProcessStateColl value qualifies; this assignment replaces whatever the
            // check-type branch returned.
            if (grid.Bind.EndsWith(m_ApProcessStateColl))
            {
                result = OnProjApTypeProcessStateAddUpdate(false);
            }

            // For the license group types grid, the edited row is tested against the group's
            // existing entries before anything is saved.
            if (grid.Bind.EndsWith("LicenseGroupTypes"))
            {

                ILicenseGroup licenseGroup =
                            (ILicenseGroup)CompList.GetByID(
                                    m_LicGroup);

                // With no license group under m_LicGroup nothing is validated or saved, and result
                // keeps its earlier value.
                if (licenseGroup != null)
                {
                    string gridName = GetGridName("gLicenseGroupTypes");
                    // The validation key joins the grid name and the column name with '!'; if
                    // GetGridName returned G, the key would be G!GDColContractorLicenseType.
                    string key = gridName + "!" + "GDColContractorLicenseType";

                    String err = "";
                    bool IsDuplicate = false;

                    // Only the first updated row is checked, so this relies on the grid holding at
                    // least one updated row and compares just that row against the group.
                    String licenseType = grid.UpdatedRows[0].Cells["GDColContractorLicenseType"].Value.ToString();
                    // This is an unboxing cast: the cell must hold a boxed short, and a boxed int
                    // or a string there throws InvalidCastException, which this method does not
                    // catch.
                    short groupNumber = (short)grid.UpdatedRows[0].Cells["GDColGroupNumber"].Value; 

                    
                    // A duplicate needs both the same license type code, compared with C#'s
                    // ordinal, case-sensitive string equality, and the same group number; code A
                    // in group 2 against an existing A in group 3 is not a duplicate.
                    foreach (ILicenseGroupType licGType in licenseGroup.LicenseGroupTypes)
                    {
                        if (licenseType == licGType.ContractorLicenseType.Code && groupNumber == licGType.GroupNumber)
                        {
                            IsDuplicate = true;
                            // For code A in group 2 the message reads "A already present for group
                            // 2."; the break stops at the first match, so err holds a single
                            // message.
                            err = err + licenseType + " already present for group " + groupNumber.ToString () + ".";
                            break;
                        }
                    }


                    // A duplicate only posts the message against the grid column;
                    // AddContractorLicense is skipped, and this branch does not set result to a
                    // failure.
                    if (IsDuplicate == true) //then error
                    {
                        SetValidationMessage(key, err);
                    }
                    else
                    {
                        result = AddContractorLicense(false, grid);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Removes one status-check row chosen in the grid for the current check type. Each branch
        /// finds its grid by a name fragment. It returns an UnexpectedError result when the grid is
        /// absent or has no deleted keys, and otherwise hands DeletedKeys[0] to the matching delete
        /// method; further deleted keys are not processed. With no status check, or a check type
        /// not listed, it returns success.
        /// </summary>
        public Result OnCheckTypeGridDelete()
        {
            Result result = Result.Success;

            IProcessStateStatusCheck pStateStatCheck =
                        (IProcessStateStatusCheck)CompList.GetByID(
                                m_ProjProcessStateStatusCheck);

            if (pStateStatCheck != null)
            {
                if (pStateStatCheck.CheckType ==
                            ProjectProcessStateCheckType.CheckConditionConditional ||
                        pStateStatCheck.CheckType ==
                            ProjectProcessStateCheckType.CheckConditionNotApproved)
                {
                    // The explicit cast gives null when no control value is found, which the guard
                    // below catches, but a control value of another type throws
                    // InvalidCastException.
                    GridState grid = (GridState)GetControlValueContaining("gCheckTypeCond");
                    if (grid == null || grid.DeletedKeys.Count == 0)
                        return new Result((long)ErrorNumberEnum.UnexpectedError, ResultSeverity.Error,
                            "Could not find grid deleted keys in control list");

                    // Unboxing cast: the stored key must be a boxed int.
                    int nDeletedKey = (int)grid.DeletedKeys[0];

                    result = DeleteConditionStatusCheck(nDeletedKey);
                }
                else if (pStateStatCheck.CheckType ==
                            ProjectProcessStateCheckType.CheckFee)
                {
                    GridState grid = (GridState)GetControlValueContaining("gCheckTypeFee");
                    if (grid == null || grid.DeletedKeys.Count == 0)
                        return new Result((long)ErrorNumberEnum.UnexpectedError, ResultSeverity.Error,
                            "Could not find grid deleted keys in control list");

                    int nDeletedKey = (int)grid.DeletedKeys[0];

                    result = DeleteFeeStatusCheck(nDeletedKey);
                }
                else if (pStateStatCheck.CheckType ==
                            ProjectProcessStateCheckType.CheckInspection)
                {
                    GridState grid = (GridState)GetControlValueContaining("gCheckTypeInspection");
                    if (grid == null || grid.DeletedKeys.Count == 0)
                        return new Result((long)ErrorNumberEnum.UnexpectedError, ResultSeverity.Error,
                            "Could not find grid deleted keys in control list");

                    int nDeletedKey = (int)grid.DeletedKeys[0];

                    result = DeleteInspectionStatusCheck(nDeletedKey);
                }
                else if (pStateStatCheck.CheckType ==
                            ProjectProcessStateCheckType.CheckReview)
                {
                    GridState grid = (GridState)GetControlValueContaining("gCheckTypeReview");
                    if (grid == null || grid.DeletedKeys.Count == 0)
                        return new Result((long)ErrorNumberEnum.UnexpectedError, ResultSeverity.Error,
                            "Could not find grid deleted keys in control list");

                    int nDeletedKey = (int)grid.DeletedKeys[0];

                    result = DeleteReviewStatusCheck(nDeletedKey);
                }
                else if (pStateStatCheck.CheckType ==
                            ProjectProcessStateCheckType.CheckConditionOpenCase)
                {
                    // Open-case checks use the gOpenCheckTypeStatus grid rather than a gCheckType
                    // name.
                    GridState grid = (GridState)GetControlValueContaining("gOpenCheckTypeStatus");
                    if (grid == null || grid.DeletedKeys.Count == 0)
                        return new Result((long)ErrorNumberEnum.UnexpectedError, ResultSeverity.Error,
                            "Could not find grid deleted keys in control list");

                    int nDeletedKey = (int)grid.DeletedKeys[0];

                    result = DeleteOpenCaseStatusCheck(nDeletedKey);
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes one open-case status check by key. When the parent status check IsLoaded, a
        /// fresh component is loaded by that key, then deleted and removed from the parent's
        /// collection inside one transaction, after which the grid is refreshed. When the parent is
        /// not loaded, only the in-memory collection entry is removed. The condition, fee,
        /// inspection and review delete methods below follow the same steps with their own
        /// component type and collection.
        /// </summary>
        private Result DeleteOpenCaseStatusCheck(int nDeletedKey)
        {
            Result result = Result.Success;

            IProcessStateStatusCheck pStateStatCheck =
                        (IProcessStateStatusCheck)CompList.GetByID(
                                m_ProjProcessStateStatusCheck);
            if (pStateStatCheck != null)
            {
                if (pStateStatCheck.IsLoaded)
                {
                    IProcessStateCaseStatusCheck pCheck =
                            (IProcessStateCaseStatusCheck)
                                    ServerApplication.NewComponent(
                                            "Welririx.CDR.Project.ProcessStateCaseStatusCheck",
                                                null, CurrentUser);
                    // If the component factory returns null, nothing is deleted and success is
                    // returned.
                    if (pCheck != null)
                    {
                        pCheck.ProcessStateCaseStatusCheckKey = nDeletedKey;
                        // The key must load from the store; a failed load returns before any
                        // transaction is opened.
                        result = pCheck.LoadByKey();
                        if (result.IsSuccess)
                        {
                            result = pCheck.BeginTransaction();
                            if (result.IsSuccess)
                            {
                                result = pCheck.Delete();
                                if (result.IsSuccess)
                                {
                                    // Removal from the parent's collection sits inside the
                                    // transaction, so a failed removal leads to a rollback even
                                    // after the delete itself succeeded.
                                    result = pStateStatCheck.ProcessStateCaseStatusCheck.
                                                RemoveByKey(nDeletedKey);
                                }
                            }
                            // Commit is reached only when begin, delete and collection removal all
                            // succeeded.
                            if (result.IsSuccess)
                            {
                                result = pCheck.CommitTransaction();

                                // The grid refresh runs after the commit call whether or not the
                                // commit succeeded.
                                OnProjProcessStateRefreshGrid();
                            }
                            else
                            {
                                // += combines the existing failure with the rollback outcome, so
                                // the original error stays in the returned result.
                                result += pCheck.RollBackTransaction();
                            }
                        }
                    }
                }
                else
                {
                    // For an unloaded parent no component is created and no transaction is opened;
                    // the result of RemoveByKey is returned directly.
                    result = pStateStatCheck.ProcessStateCaseStatusCheck.
                                RemoveByKey(nDeletedKey);
                }
            }

            return result;
        }


        /// <summary>
        /// Same flow as DeleteOpenCaseStatusCheck, applied to ProcessStateConditionStatusCheck
        /// components and the ProcessStateConditionStatusChecks collection.
        /// </summary>
        private Result DeleteConditionStatusCheck(int nDeletedKey)
        {
            Result result = Result.Success;

            IProcessStateStatusCheck pStateStatCheck =
                        (IProcessStateStatusCheck)CompList.GetByID(
                                m_ProjProcessStateStatusCheck);
            if (pStateStatCheck != null)
            {
                if (pStateStatCheck.IsLoaded)
                {
                    IProcessStateConditionStatusCheck pCheck =
                            (IProcessStateConditionStatusCheck)
                                    ServerApplication.NewComponent(
                                            "Welririx.CDR.Project.ProcessStateConditionStatusCheck",
                                                null, CurrentUser);
                    if (pCheck != null)
                    {
                        pCheck.ProcessStateConditionStatusCheckKey = nDeletedKey;
                        result = pCheck.LoadByKey();
                        if (result.IsSuccess)
                        {
                            result = pCheck.BeginTransaction();
                            if (result.IsSuccess)
                            {
                                result = pCheck.Delete();
                                if (result.IsSuccess)
                                {
                                    result = pStateStatCheck.
                                             ProcessStateConditionStatusChecks.
                                                RemoveByKey(nDeletedKey);
                                }
                            }
                            if (result.IsSuccess)
                            {
                                result = pCheck.CommitTransaction();

                                OnProjProcessStateRefreshGrid();
                            }
                            else
                            {
                                result += pCheck.RollBackTransaction();
                            }
                        }
                    }
                }
                else
                {
                    result = pStateStatCheck.ProcessStateConditionStatusChecks.
                                RemoveByKey(nDeletedKey);
                }
            }

            return result;
        }
        /// <summary>
        /// Same flow for fee checks, using ProcessStateFeeStatusCheck components and the
        /// ProcessStateFeeStatusChecks collection.
        /// </summary>
        private Result DeleteFeeStatusCheck(int nDeletedKey)
        {
            Result result = Result.Success;

            IProcessStateStatusCheck pStateStatCheck =
                        (IProcessStateStatusCheck)CompList.GetByID(
                                m_ProjProcessStateStatusCheck);
            if (pStateStatCheck != null)
            {
                if (pStateStatCheck.IsLoaded)
                {
                    IProcessStateFeeStatusCheck pCheck =
                            (IProcessStateFeeStatusCheck)
                                    ServerApplication.NewComponent(
                                            "Welririx.CDR.Project.ProcessStateFeeStatusCheck",
                                                null, CurrentUser);
                    if (pCheck != null)
                    {
                        pCheck.ProcessStateFeeStatusCheckKey = nDeletedKey;
                        result = pCheck.LoadByKey();
                        if (result.IsSuccess)
                        {
                            result = pCheck.BeginTransaction();
                            if (result.IsSuccess)
                            {
                                result = pCheck.Delete();
                                if (result.IsSuccess)
                                {
                                    result = pStateStatCheck.
                                             ProcessStateFeeStatusChecks.
                                                RemoveByKey(nDeletedKey);
                                }
                            }
                            if (result.IsSuccess)
                            {
                                result = pCheck.CommitTransaction();

                                OnProjProcessStateRefreshGrid();
                            }
                            else
                            {
                                result += pCheck.RollBackTransaction();
                            }
                        }
                    }
                }
                else
                {
                    result = pStateStatCheck.ProcessStateFeeStatusChecks.
                                RemoveByKey(nDeletedKey);
                }
            }

            return result;
        }
        /// <summary>
        /// Same flow for inspection checks; the parent's collection here is
        /// ProcessStateInspStatusChecks.
        /// </summary>
        private Result DeleteInspectionStatusCheck(int nDeletedKey)
        {
            Result result = Result.Success;

            IProcessStateStatusCheck pStateStatCheck =
                        (IProcessStateStatusCheck)CompList.GetByID(
                                m_ProjProcessStateStatusCheck);
            if (pStateStatCheck != null)
            {
                if (pStateStatCheck.IsLoaded)
                {
                    IProcessStateInspectionStatusCheck pCheck =
                            (IProcessStateInspectionStatusCheck)
                                    ServerApplication.NewComponent(
                                            "Welririx.CDR.Project.ProcessStateInspectionStatusCheck",
                                                null, CurrentUser);
                    if (pCheck != null)
                    {
                        pCheck.ProcessStateInspectionStatusCheckKey = nDeletedKey;
                        result = pCheck.LoadByKey();
                        if (result.IsSuccess)
                        {
                            result = pCheck.BeginTransaction();
                            if (result.IsSuccess)
                            {
                                result = pCheck.Delete();
                                if (result.IsSuccess)
                                {
                                    result = pStateStatCheck.
                                             ProcessStateInspStatusChecks.
                                                RemoveByKey(nDeletedKey);
                                }
                            }
                            if (result.IsSuccess)
                            {
                                result = pCheck.CommitTransaction();

                                OnProjProcessStateRefreshGrid();
                            }
                            else
                            {
                                result += pCheck.RollBackTransaction();
                            }
                        }
                    }
                }
                else
                {
                    result = pStateStatCheck.ProcessStateInspStatusChecks.
                                RemoveByKey(nDeletedKey);
                }
            }

            return result;
        }

        /// <summary>
        /// Same flow for review checks, using the ProcessStateReviewStatusChecks collection.
        /// </summary>
        private Result DeleteReviewStatusCheck(int nDeletedKey)
        {
            Result result = Result.Success;

            IProcessStateStatusCheck pStateStatCheck =
                        (IProcessStateStatusCheck)CompList.GetByID(
                                m_ProjProcessStateStatusCheck);
            if (pStateStatCheck != null)
            {
                if (pStateStatCheck.IsLoaded)
                {
                    IProcessStateReviewStatusCheck pCheck =
                            (IProcessStateReviewStatusCheck)
                                    ServerApplication.NewComponent(
                                            "Welririx.CDR.Project.ProcessStateReviewStatusCheck",
                                                null, CurrentUser);
                    if (pCheck != null)
                    {
                        pCheck.ProcessStateReviewStatusCheckKey = nDeletedKey;
                        result = pCheck.LoadByKey();
                        if (result.IsSuccess)
                        {
                            result = pCheck.BeginTransaction();
                            if (result.IsSuccess)
                            {
                                result = pCheck.Delete();
                                if (result.IsSuccess)
                                {
                                    result = pStateStatCheck.
                                             ProcessStateReviewStatusChecks.
                                                RemoveByKey(nDeletedKey);
                                }
                            }
                            if (result.IsSuccess)
                            {
                                result = pCheck.CommitTransaction();

                                OnProjProcessStateRefreshGrid();
                            }
                            else
                            {
                                result += pCheck.RollBackTransaction();
                            }
                        }
                    }
                }
                else
                {
                    result = pStateStatCheck.ProcessStateReviewStatusChecks.
                                RemoveByKey(nDeletedKey);
                }
            }

            return result;
        }

        /// <summary>
        /// Saves condition status-check rows from the gCheckTypeCond grid: bAdd true walks
        /// AddedRows, false walks UpdatedRows. A new component is created for each row. In update
        /// mode it is replaced by the existing one, loaded from the store when the parent IsLoaded
        /// or taken from the parent's in-memory collection otherwise. Cell values are then copied
        /// onto it by column Bind and the condition type is normalised. After validation the row is
        /// either kept in memory or written in its own transaction.
        /// </summary>
        private Result AddConditionCheckType(bool bAdd)
        {
            Result result = Result.Success;
            // The validation outcome is kept apart from result: a failed or no-data validation
            // skips saving that row, but it neither stops the loop nor changes the returned
            // result.
            Result vrResult = Result.Success;

            IProcessStateStatusCheck pStateStatCheck =
                        (IProcessStateStatusCheck)CompList.GetByID(
                                m_ProjProcessStateStatusCheck);
            GridState grid =
                    FindGridState("gCheckTypeCond");

            // If the status check or the grid is not found, the method returns success without
            // doing anything.
            if (pStateStatCheck != null && grid != null && result.IsSuccess)
            {
                try
                {
                    IEnumerator rows;
                    if (bAdd)
                    {
                        rows = grid.AddedRows.GetEnumerator();
                    }
                    else
                    {
                        rows = grid.UpdatedRows.GetEnumerator();
                    }
                    // The loop ends at the first row whose processing leaves result failed; the
                    // rows after it are not saved.
                    while (result.IsSuccess && rows.MoveNext())
                    {
                        GridState.GridRow row = (GridState.GridRow)rows.Current;
                        IProcessStateConditionStatusCheck pCheck =
                            (IProcessStateConditionStatusCheck)
                                    ServerApplication.NewComponent(
                                            "Welririx.CDR.Project.ProcessStateConditionStatusCheck"
                                                , null,
                                                CurrentUser);
                        // A null component skips the row without reporting anything.
                        if (result.IsSuccess && pCheck != null)
                        {
                            if (!bAdd)
                            {
                                int nKey = 0;

                                GridState.GridCell cell =
                                         row.Cells["gcKey"];

                                // int.Parse throws on an empty or non-numeric key, and the catch
                                // below turns that into a Fatal result.
                                nKey = int.Parse(cell.Value.ToString());
                                // Keys below 1, such as 0, skip loading, so the cells are applied
                                // to the fresh blank component instead.
                                if (nKey >= 1)
                                {
                                    if (pStateStatCheck.IsLoaded)
                                    {
                                        pCheck.ProcessStateConditionStatusCheckKey = nKey;
                                        result = pCheck.LoadByKey();
                                    }
                                    else
                                    {
                                        Component pComp = null;

                                        // FindSelectedComponent searches the in-memory collection;
                                        // its Result replaces result, so a failure here stops the
                                        // cell copying below.
                                        result = grid.FindSelectedComponent(nKey,
                                                pStateStatCheck.
                                                ProcessStateConditionStatusChecks,
                                                out pComp);
                                        if (pComp != null)
                                        {
                                            // pCheck now refers to the object held in the parent's
                                            // collection, so the SetProperty calls below edit that
                                            // entry directly; this is why the unloaded update path
                                            // needs no Add.
                                            pCheck =
                                            (IProcessStateConditionStatusCheck)pComp;
                                        }
                                    }
                                }
                            }

                            // Each cell's column Bind names the property to set; once one
                            // SetProperty fails, the remaining cells are skipped.
                            foreach (GridState.GridCell cell in row.Cells)
                            {
                                if (result.IsSuccess)
                                {
                                    result = pCheck.SetProperty(
                                            cell.Column.Bind,
                                                cell.Value);
                                }
                            }

                            if (result.IsSuccess)
                            {
                                //Determines whether an existing Condition Type has been or going to be created
                                if (pCheck.ConditionType.Code.Length > 0 && pCheck.ConditionType.Code.CompareTo(" ") != 0)
                                {
                                    // A condition code counts as present when it is non-empty and
                                    // not exactly one space, so " " is treated as no code. A
                                    // present type takes the application type of the parent's
                                    // process state.
                                    pCheck.ConditionType.ApplicationType = pStateStatCheck.ProcessState.ApplicationType;
                                }
                                else
                                {
                                    // With no code the condition type is emptied and its key set
                                    // to 1, the same value the fee handler uses when no fee type
                                    // is resolved.
                                    pCheck.ConditionType.Clear();
                                    pCheck.ConditionType.ConditionTypeKey = 1;
                                }

                                // The row is saved only when this validation succeeds and does not
                                // report IsNoDataFound.
                                vrResult = ValidateConditions(pCheck, 
                                            pStateStatCheck, bAdd);

                                if (result.IsSuccess && vrResult.IsSuccess &&
                                                    !vrResult.IsNoDataFound)
                                {
                                    // Unloaded parent: nothing goes to the store. New rows get a
                                    // key from NextProcessStateStatusCheckKey and join the
                                    // collection, while updated rows were already edited in place
                                    // above.
                                    if (!pStateStatCheck.IsLoaded)
                                    {
                                        if (bAdd)
                                        {
                                            pCheck.ProcessStateConditionStatusCheckKey = 
                                                        NextProcessStateStatusCheckKey;
                                            result = pStateStatCheck.
                                                    ProcessStateConditionStatusChecks.
                                                                    Add(pCheck);
                                        }

                                        // AcceptEdits and Refresh run for each saved row inside
                                        // the loop, not once after it.
                                        grid.AcceptEdits();
                                        grid.Refresh(true); // force the reload
                                    }
                                    else
                                    {
                                        // The child is tied to its parent by key before it is
                                        // added or updated in the store.
                                        pCheck.ProcessStateStatusCheck.
                                            ProcessStateStatusCheckKey =
                                                pStateStatCheck.ProcessStateStatusCheckKey;

                                        if (bAdd)
                                        {
                                            // Adding follows begin, Add, commit; the new check
                                            // joins the in-memory collection, and the grid is
                                            // refreshed, only after the commit succeeds.
                                            result = pCheck.BeginTransaction();
                                            if (result.IsSuccess)
                                            {
                                                result = pCheck.Add();
                                                if (result.IsSuccess)
                                                {
                                                    result = pCheck.CommitTransaction();
                                                    if (result.IsSuccess)
                                                    {
                                                        result = pStateStatCheck.
                                                                ProcessStateConditionStatusChecks.
                                                                    Add(pCheck);
                                                        grid.AcceptEdits();
                                                        grid.Refresh(true); // force the reload
                                                    }
                                                }
                                                else
                                                {
                                                    // Rollback is issued here only when Add fails; its
                                                    // result is appended so the Add error is kept.
                                                    result += pCheck.RollBackTransaction();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Updates are written in the same way, but after the
                                            // commit the whole parent status check is reloaded
                                            // with LoadByKey instead of patching its collection,
                                            // and that reload's result becomes the returned one.
                                            result = pCheck.BeginTransaction();
                                            if (result.IsSuccess)
                                            {
                                                result = pCheck.Update();
                                                if (result.IsSuccess)
                                                {
                                                    result = pCheck.CommitTransaction();
                                                    if (result.IsSuccess)
                                                    {
                                                        result =
                                                            pStateStatCheck.LoadByKey();

                                                        grid.AcceptEdits();
                                                        grid.Refresh(true); // force the reload
                                                    }
                                                }
                                                else
                                                {
                                                    result += pCheck.RollBackTransaction();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Exceptions, including int.Parse failures and bad casts, become a Fatal
                    // AddGridData result that carries the exception; the text is the fixed message
                    // followed directly by e.Message.
                    result = new Result((long)ErrorNumberEnum.AddGridData,
                                ResultSeverity.Fatal,
                                "Exception adding grid data" + e.Message, e);
                }
            }

            return result;
        }


        /// <summary>
        /// Saves fee status-check rows from the gCheckTypeFee grid with the same row loop, lookup,
        /// transaction and refresh flow as AddConditionCheckType. The difference is the fee type.
        /// After the cells are copied, it is rebuilt from the gcFeeCode and gcFeeType cells for the
        /// Project product family and the parent's application type, validated with
        /// ValidateFeeType, and reset to key 1 when no key above 1 results.
        /// </summary>
        private Result AddFeeCheckType(bool bAdd)
        {
            Result result = Result.Success;
            // As in the condition handler, a validation failure only skips the row and is not
            // returned.
            Result vrResult = Result.Success;

            IProcessStateStatusCheck pStateStatCheck =
                        (IProcessStateStatusCheck)CompList.GetByID(
                                m_ProjProcessStateStatusCheck);
            GridState grid =
                    FindGridState("gCheckTypeFee");

            if (pStateStatCheck != null && grid != null && result.IsSuccess)
            {
                try
                {
                    IEnumerator rows;
                    if (bAdd)
                    {
                        rows = grid.AddedRows.GetEnumerator();
                    }
                    else
                    {
                        rows = grid.UpdatedRows.GetEnumerator();
                    }
                    while (result.IsSuccess && rows.MoveNext())
                    {
                        GridState.GridRow row = (GridState.GridRow)rows.Current;

                        IProcessStateFeeStatusCheck pCheck =(IProcessStateFeeStatusCheck)
                          ServerApplication.NewComponent("Welririx.CDR.Project.ProcessStateFeeStatusCheck", null, CurrentUser);
                        if (result.IsSuccess && pCheck != null)
                        {
                            if (!bAdd)
                            {
                                int nKey = 0;

                                GridState.GridCell cell =
                                         row.Cells["gcKey"];

                                // A non-numeric key throws here and ends the whole method through
                                // the catch.
                                nKey = int.Parse(cell.Value.ToString());
                                if (nKey >= 1)
                                {
                                    if (pStateStatCheck.IsLoaded)
                                    {
                                        pCheck.ProcessStateFeeStatusCheckKey = nKey;
                                        result = pCheck.LoadByKey();
                                    }
                                    else
                                    {
                                        Component pComp = null;

                                        result = grid.FindSelectedComponent(nKey,
                                                pStateStatCheck.ProcessStateFeeStatusChecks,
                                                out pComp);
                                        if (pComp != null)
                                        {
                                            // Points pCheck at the collection's own entry, so the
                                            // cell values below land on it directly.
                                            pCheck =
                                            (IProcessStateFeeStatusCheck)pComp;
                                        }
                                    }
                                }
                            }

                            foreach (GridState.GridCell cell in row.Cells)
                            {
                                if (result.IsSuccess)
                                {
                                    result = pCheck.SetProperty(
                                            cell.Column.Bind,
                                                cell.Value);
                                }
                            }

                            //Determines whether an existing Fee Type has been or going to be created
                            pCheck.FeeType.FeeLibraryType.Clear();
                            // These steps run even when a SetProperty call above failed. They
                            // replace any fee type values supplied by the cells or the load,
                            // because the fee type and its library type are cleared before being
                            // filled from the row.
                            pCheck.FeeType.Clear();
                            pCheck.FeeType.FeeLibraryType.CDRProductFamily = CDRProductFamily.Project;
                            // Both the gcFeeCode and gcFeeType cells must exist with non-null
                            // values; a null Value makes ToString throw, which the catch reports
                            // as a Fatal result.
                            pCheck.FeeType.FeeLibraryType.FeeCode = row.Cells["gcFeeCode"].Value.ToString ();
                            pCheck.FeeType.FeeLibraryType.FeeDescription = row.Cells["gcFeeType"].Value.ToString ();
                            pCheck.FeeType.ApplicationType = pStateStatCheck.ProcessState.ApplicationType;

                            if (result.IsSuccess)
                            {
                               // FeeTypeKey is read after validation; a key of 1 or less, for
                               // example 0, clears the fee type and sets its key to 1.
                               vrResult = ValidateFeeType(pCheck);

                                if (pCheck.FeeType.FeeTypeKey <= 1)
                                {
                                    pCheck.FeeType.Clear();
                                    pCheck.FeeType.FeeTypeKey = 1;
                                }

                                // Saving requires a successful validation that does not report
                                // IsNoDataFound, just as for conditions.
                                if (result.IsSuccess && vrResult.IsSuccess &&
                                                    !vrResult.IsNoDataFound)
                                {
                                    if (!pStateStatCheck.IsLoaded)
                                    {
                                        if (bAdd)
                                        {
                                            // Unloaded parent: a new row takes the next key and
                                            // joins the in-memory collection; nothing is written
                                            // to the store.
                                            pCheck.ProcessStateFeeStatusCheckKey = NextProcessStateStatusCheckKey;
                                            result = pStateStatCheck.ProcessStateFeeStatusChecks.Add(pCheck);
                                        }

                                        grid.AcceptEdits();
                                        grid.Refresh(true); // force the reload
                                    }
                                    else
                                    {
                                        // Links the fee check to its parent status check before it
                                        // is written.
                                        pCheck.ProcessStateStatusCheck.ProcessStateStatusCheckKey = pStateStatCheck.ProcessStateStatusCheckKey;
                                       
                                        if (bAdd)
                                        {
                                            result = pCheck.BeginTransaction();
                                            if (result.IsSuccess)
                                            {
                                                // A new fee check is added in its own transaction
                                                // and enters the collection only after a successful
                                                // commit.
                                                result = pCheck.Add();
                                                if (result.IsSuccess)
                                                {
                                                    result = pCheck.CommitTransaction();
                                                    if (result.IsSuccess)
                                                    {
                                                        result = pStateStatCheck.ProcessStateFeeStatusChecks.Add(pCheck);
                                                        grid.AcceptEdits();
                                                        grid.Refresh(true); // force the reload
                                                    }
                                                }
                                                else
                                                {
                                                    // Only a failed Add reaches this rollback; appending
                                                    // keeps the Add error in the result.
                                                    result += pCheck.RollBackTransaction();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            result = pCheck.BeginTransaction();
                                            if (result.IsSuccess)
                                            {
                                                result = pCheck.Update();
                                                if (result.IsSuccess)
                                                {
                                                    result = pCheck.CommitTransaction();
                                                    if (result.IsSuccess)
                                                    {
                                                        // After an update the parent status check is
                                                        // reloaded from the store, and that reload's result
                                                        // is returned.
                                                        result = pStateStatCheck.LoadByKey();

                                                        grid.AcceptEdits();
                                                        grid.Refresh(true); // force the reload
                                                    }
                                                }
                                                else
                                                {
                                                    result += pCheck.RollBackTransaction();
                                                }
                                            }
                                         
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception, such as a missing gcFeeCode cell or a failed key parse, is
                    // reported as a Fatal AddGridData result.
                    result = new Result((long)ErrorNumberEnum.AddGridData,
                                ResultSeverity.Fatal,
                                "Exception adding grid data" + e.Message, e);
                }
            }

            return result;
        } 
    }
}
