/*
 * Handles the application-type milestone grid, the popups that feed it, and the required
 * contractor license types shown under nodes of the process-manager tree. Popup callbacks take a
 * GridState from their first argument, consume the source control id stored in session, and write
 * the selected key back into that control. Milestone add, update, save and delete work on
 * IApplicationProcessState components held in CompList under m_ApProcessState, with the parent
 * under m_ProjProcessState. Each write runs inside BeginTransaction, then Add, Update or Delete,
 * then CommitTransaction, or RollBackTransaction on failure. For licenses, tree node ids built
 * with a "PSL_" or "LCAT_" prefix are parsed to load a license group collection and swap in a grid
 * view. Add and change events on that grid reject duplicates before AddContractorLicense persists
 * the rows.
 */
using System;
using System.Collections;
using System.Web.UI.WebControls;

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;


using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

using Welririx.CDR.Project;

using Welririx.CDR.CDRCommonApplet;

namespace Welririx.CDR.Project
{
	public partial class ProjProcessManagerApplet : CDRCommonApplet.CDRProcessManagerAppletBase
	{
        /// <summary>
        /// Runs only when the first argument is a GridState and a popup source id is in session.
        /// For each selected row, the cell bound to "ApplicationProcessState.ProcessStateKey" is
        /// parsed, and a key above 1 is written into the fee type's AddOnProcessState. The break
        /// leaves only the cell loop, so with several selected rows the last qualifying row is the
        /// value left set. Keys of 0 or 1 are skipped. int.Parse throws on a non-numeric cell, and
        /// nothing in this method catches it.
        /// </summary>
        public Result FeeAddOnPopupClosed(params object[] info)
        {
            if ((info != null) && info.Length > 0 && info[0] is GridState && VContext.Session[SessionPopupSource] != null)
            {
                string sourceId = (string)VContext.Session[SessionPopupSource];
                // The session entry is removed before any other work, so a later popup callback
                // cannot pick up this source id again.
                VContext.Session.Remove(SessionPopupSource);
                GridState grdState = info[0] as GridState;
                if ((grdState != null) && (grdState.SelectedRows.Count > 0))
                {
                    foreach (GridState.GridRow row in grdState.SelectedRows)
                    {
                        foreach (GridState.GridCell cell in row.Cells)
                        {
                            if ((cell.Column.ID != null) && (cell.Column.Bind.CompareTo("ApplicationProcessState.ProcessStateKey") == 0))
                            {
                                int processKey = int.Parse(cell.Value.ToString());
                                if (processKey > 1)
                                {
                                    // If the fee type is not in CompList, the break only abandons
                                    // the current row. Later selected rows are still scanned.
                                    IFeeType feeType = (IFeeType)CompList.GetByID(m_FeeType);
                                    if (feeType == null)
                                        break;
                                    feeType.AddOnProcessState.ProcessStateKey = processKey;
                                    break;
                                }
                            }
                        }
                    }
                }

                // When the popup has no selected key, the source control is left untouched and
                // Success is returned.
                if (grdState.SelectedKey != null)
                {
                    return SetControlValue(sourceId, Converter.CastToString(grdState.SelectedKey));
                }

            }

            return Welririx.Core.Result.Success;
        }

        /// <summary>
        /// Follows the same entry checks as FeeAddOnPopupClosed: it consumes the session source id
        /// and copies the grid's selected key, converted to a string, into the control named by
        /// that id. Without a popup source id in session, or without a GridState argument, it
        /// returns Success and changes nothing.
        /// </summary>
        public Result ApTypePopupClosed(params object[] info)
        {
            if ((info != null) && info.Length > 0 && info[0] is GridState && VContext.Session[SessionPopupSource] != null)
            {
                string sourceId = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
                GridState grdState = info[0] as GridState;
                if ((grdState != null) && (grdState.SelectedRows.Count > 0))
                {
                    foreach (GridState.GridRow row in grdState.SelectedRows)
                    {
                        foreach (GridState.GridCell cell in row.Cells)
                        {
                            if ((cell.Column.ID != null) && (cell.Column.Bind.CompareTo("ApplicationProcessState.ProcessStateKey") == 0))
                            {
                                int processKey = int.Parse(cell.Value.ToString());
                                if (processKey > 1)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                if (grdState.SelectedKey != null)
                {
                    return SetControlValue(sourceId, Converter.CastToString(grdState.SelectedKey));
                }

            }

            return Welririx.Core.Result.Success;
        }

        //Add or Update a record
        private Result OnProjApTypeProcessStateAddUpdate(bool bAdd)
        {
            Result result = Result.Success;
            bool bValid = true;
            GridState grid = FindGridState("gApplicationTypes");
            IApplicationProcessState parentState = (IApplicationProcessState)CompList.GetByID(m_ProjProcessState);

            // A parent whose Code is empty or a single space counts as not yet chosen, and the
            // method returns Success without saving anything.
            if (parentState == null || parentState.Code.Length == 0 || parentState.Code.CompareTo(" ") == 0)
                return result;

            try
            {                
                IEnumerator enumerator;

                if (bAdd)
                    enumerator = grid.AddedRows.GetEnumerator();
                else
                    enumerator = grid.UpdatedRows.GetEnumerator();

                // Because result is checked in the loop condition, the first failing row stops all
                // remaining rows. Rows saved before it stay committed.
                while (result.IsSuccess && enumerator.MoveNext())
                {
                    GridState.GridRow rw = (GridState.GridRow)enumerator.Current;

                    // Each row gets a new component under the same id, since an added one stays in
                    // the parent's collection. Code is copied from the parent on each pass.
                    IApplicationProcessState apProcState = (IApplicationProcessState)NewComponent(ProcessStateMoniker, CurrentUser);
                    CompList.RemoveByID(m_ApProcessState);
                    CompList.Add(apProcState, m_ApProcessState);
                    if (apProcState != null)
                    {
                        apProcState.Clear();
                        apProcState.Code = parentState.Code;

                        // In the update path the stored record is loaded first, so properties with
                        // no matching grid column keep their database values. A key of 1 or less
                        // skips the load, and the row is then written from grid values alone.
                        if (!bAdd)
                        {
                            int processKey = 0;
                            GridState.GridCell cell = rw.Cells["gcKey"];
                            processKey = int.Parse(cell.Value.ToString());
                            if (processKey > 1)
                            {
                                apProcState.ProcessStateKey = processKey;
                                result = apProcState.LoadByKey();
                            }
                        }

                        // Each cell's Column.Bind is used as the property path on the component.
                        // Copying stops at the first property that fails to set.
                        IEnumerator enumCells = rw.Cells.GetEnumerator();
                        while (result.IsSuccess && enumCells.MoveNext())
                        {
                            result = apProcState.SetProperty(((GridState.GridCell)enumCells.Current).Column.Bind, ((GridState.GridCell)enumCells.Current).Value);
                        }

                        if (result.IsSuccess)
                        {
                            // The second argument is true for updates. When the check returns
                            // false, the row is skipped without an error, and result stays Success
                            // so the loop moves on.
                            bValid = this.CheckBeforeAddOrUpdate(apProcState, (bAdd == false));
                            if (result.IsSuccess)
                            {
                                if (bValid)
                                {
                                    if (bAdd)
                                    {
                                        result = apProcState.BeginTransaction();
                                        if (result.IsSuccess)
                                        {
                                            result = apProcState.Add();
                                            if (result.IsSuccess)
                                            {
                                                result = apProcState.CommitTransaction();

                                                if (result.IsSuccess)
                                                {
                                                    // The grid's edits are accepted and it is refreshed
                                                    // after every successful row, not once at the end.
                                                    parentState.ApplicationType.ApplicationProcessStates.Add(apProcState);
                                                    grid.AcceptEdits();
                                                    grid.Refresh(true);
                                                }
                                            }
                                            else
                                            {
                                                // The rollback result is combined with the Add
                                                // failure, so the caller sees both.
                                                result += apProcState.RollBackTransaction();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        result = apProcState.BeginTransaction();
                                        if (result.IsSuccess)
                                        {
                                            result = apProcState.Update();
                                            if (result.IsSuccess)
                                            {
                                                result = apProcState.CommitTransaction();

                                                if (result.IsSuccess)
                                                {
                                                    // For updates the parent is reloaded rather than
                                                    // patched in place. A failing reload becomes the
                                                    // result and stops the loop.
                                                    result = parentState.LoadByKey();
                                                    grid.AcceptEdits();
                                                    grid.Refresh(true);
                                                }
                                            }
                                            else
                                            {
                                                result += apProcState.RollBackTransaction();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                result = new Result(30138, ResultSeverity.Critical, "Exception adding grid data" + ex.Message, ex);
            }

            return result;
        }

        public Result OnProjApTypeProcessStateCancel()
        {
            return CloseView();
        }

        /// <summary>
        /// Only the first entry in DeletedKeys is deleted, and it must be a boxed int for the cast
        /// to succeed. Failures inside the transaction roll back and show an error box. In that
        /// case the returned result is whatever was last assigned, not the rollback outcome.
        /// </summary>
        public Result OnProjApTypeProcessStateDelete()
        {
            Result result = Result.Success;

            try
            {
                GridState grid = (GridState)GetControlValueContaining("gApplicationTypes");
                if ((grid == null) || (grid.DeletedKeys.Count == 0))
                {
                    return new Result(100, ResultSeverity.Error, "Could not find grid deleted keys in control list");
                }

                int processKey = (int)grid.DeletedKeys[0];
                IApplicationProcessState apProcState = (IApplicationProcessState)NewComponent(ProcessStateMoniker, CurrentUser);
                if (apProcState != null)
                {
                    apProcState.ProcessStateKey = processKey;
                    result = apProcState.LoadByKey();
                    // NoDataFound is tested separately from IsSuccess, so a key with no stored row
                    // goes to the message branch instead of being deleted.
                    if (result.IsSuccess && result != Result.NoDataFound)
                    {
                        result = apProcState.BeginTransaction();
                        if (result.IsSuccess)
                        {
                            try
                            {
                                result = apProcState.Delete();
                                if (result.IsSuccess)
                                {
                                    result = apProcState.CommitTransaction();
                                    // The parent's in-memory collection is trimmed by key only
                                    // after the commit succeeds, so a failed commit leaves the
                                    // collection unchanged.
                                    IApplicationProcessState parentState = (IApplicationProcessState)CompList.GetByID(m_ProjProcessState);
                                    if (parentState != null && result.IsSuccess)
                                        parentState.ApplicationType.ApplicationProcessStates.RemoveByKey(processKey);
                                }
                                else
                                {
                                    apProcState.RollBackTransaction();
                                }
                            }
                            catch (Exception ex)
                            {
                                apProcState.RollBackTransaction();
                                OpenErrorBox(ex);
                            }
                        }
                    }
                    else
                    {
                        OpenMessageBox("Couldn't find the selected application type milestone in the system.");
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }

            return result;
        }

        /// <summary>
        /// Saves the milestone held under m_ApProcessState from the modal edit view. Nothing is
        /// saved unless ValidatePageControls passes. The "CurrentMode" state value decides the
        /// operation: "Update" updates, and any other value adds with AddedBy and AddedDateTime
        /// stamped.
        /// </summary>
        public Result OnProjApTypeProcessStateSave()
        {
            Result result = Result.Success;

            try
            {
                if (ValidatePageControls())
                {
                    string state = (string)GetStateValue("CurrentMode");

                    IApplicationProcessState apProcState = (IApplicationProcessState)CompList.GetByID(m_ApProcessState);
                    if (apProcState != null)
                    {
                        // When only the application type name is set and its key is 1 or less, the
                        // key is looked up through LoadByID by name. A failed lookup leaves result
                        // failed and blocks the save.
                        if (apProcState.ApplicationType.ApplicationType.Length > 0 && apProcState.ApplicationType.ApplicationTypeKey <= 1)
                        {
                            IApplicationType applType = (IApplicationType)ServerApplication.NewComponent(ApplicationTypeMoniker, null, CurrentUser);
                            if (applType != null)
                            {
                                applType.ApplicationType = apProcState.ApplicationType.ApplicationType;
                                result = applType.LoadByID();

                                if (result.IsSuccess && applType.ApplicationTypeKey > 1)
                                    apProcState.ApplicationType.ApplicationTypeKey = applType.ApplicationTypeKey;
                            }
                        }

                        if (result.IsSuccess)
                        {
                            IApplicationProcessState parentState = (IApplicationProcessState)CompList.GetByID(m_ProjProcessState);
                            if (parentState != null)
                            {
                                // Rejects a second milestone for the same application type under
                                // this parent. In "Add" mode any match blocks the save. Otherwise
                                // a match passes only if it is the same process state. For
                                // example, editing state 12 of type 5 passes against existing
                                // state 12 of type 5, but is blocked if the existing entry is
                                // state 14.
                                foreach (IApplicationProcessState procState in parentState.ApplicationType.ApplicationProcessStates)
                                {
                                    if (procState.ApplicationType.ApplicationTypeKey == apProcState.ApplicationType.ApplicationTypeKey)
                                    {
                                        if (state == "Add")
                                        {
                                            // NoDataFound is used as the block marker here, which
                                            // is why the next check tests it alongside IsSuccess.
                                            result = Result.NoDataFound;
                                            OpenMessageBox("Found existing Application Type");
                                            break;
                                        }
                                        else if (procState.ProcessStateKey == apProcState.ProcessStateKey)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            result = Result.NoDataFound;
                                            OpenMessageBox("Found existing Application Type");
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        if (result.IsSuccess && result != Result.NoDataFound)
                        {
                            result = apProcState.BeginTransaction();
                            if (result.IsSuccess)
                            {
                                if (state.CompareTo("Update") == 0)
                                {
                                    result = apProcState.Update();
                                }
                                else
                                {
                                    apProcState.AddedBy = CurrentUser.UserName;
                                    apProcState.AddedDateTime = ServerApplication.GetDateNow();
                                    result = apProcState.Add();
                                }
                                if (result.IsSuccess)
                                {
                                    // After a successful commit, the modal view is closed with
                                    // OnProjApTypeRefreshGrid named, which is the handler defined
                                    // below.
                                    result = apProcState.CommitTransaction();
                                    if (result.IsSuccess)
                                        CloseModalView("OnProjApTypeRefreshGrid");
                                }
                                else
                                {
                                    result += apProcState.RollBackTransaction();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }

            return result;
        }

        /// <summary>
        /// Works only when the parent has a real code, meaning neither empty nor a single space.
        /// The grid is found through its decorated name and refreshed before the parent is
        /// reloaded, and the reload result is returned.
        /// </summary>
        public Result OnProjApTypeRefreshGrid()
        {
            Result result = Result.Success;

            IApplicationProcessState parentState = (IApplicationProcessState)CompList.GetByID(m_ProjProcessState);
            if (parentState != null && parentState.Code.Length > 0 && parentState.Code.CompareTo(" ") != 0)
            {
                string modalGridName = GetGridName("gApplicationTypes");
                GridState grid = (GridState)GetControlValueContaining(modalGridName);
                if (grid != null)
                {
                    grid.Refresh(true);
                }

                result = parentState.LoadByKey();
            }
            return result;
        }

        /// <summary>
        /// In "Update" mode, sets the ViewAccessId of the first item on the license navigation bar.
        /// The plain bar id is tried first and the AddOn variant second. A bar with no items
        /// throws, and the error box catches it.
        /// </summary>
        private Result InitialLoadLicenseGroup()
        {
            Result result = Result.Success;
            try
            {
                string state = (string)GetStateValue("CurrentMode");
                if (state == "Update")
                {
                    NavigationBar nbLicense = (NavigationBar)(FindControl("NBProjContractorLicenseGroup") ?? FindControl("NBProjContractorLicenseGroupAddOn"));
                    if (nbLicense != null)
                    {
                        nbLicense.Items[0].ViewAccessId = 4075;
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }

            return result;
        }

        /// <summary>
        /// Checks the license type only when a code is entered, so an empty code returns Success. A
        /// failed or NoDataFound check puts a message on the license-type column. The control name
        /// is built as grid name + "!" + column id, and the check result is returned so the caller
        /// can skip the row.
        /// </summary>
        private Result ValidateContractorLicenseType(ILicenseGroupType lgt)
        {
            Result result = Result.Success;
            if ((lgt.ContractorLicenseType.Code != null) && (lgt.ContractorLicenseType.Code.Length > 0))
            {
                result = lgt.ContractorLicenseType.CheckInDatabase();
                if ((result.HasFailed) || (result.IsNoDataFound))
                {
                    string grdName = GetGridName("gLicenseGroupTypes");
                    string ctrlName = grdName + "!" + "GDColContractorLicenseType";
                    SetValidationMessage(ctrlName, "Invalid value for Required License Type");
                }
            }
            return result;
        }

        /// <summary>
        /// Persists the added or updated rows of the license-type grid against the license group in
        /// CompList under m_LicGroup. If that group is not loaded yet, the whole grid goes through
        /// SaveGridData instead and the method returns at once. Exceptions, including a missing
        /// group, only show an error box, and the last result is returned.
        /// </summary>
        private Result AddContractorLicense(bool bAdd, GridState grid)
        {
            Result result = Result.Success;
            try
            {
                Result localResult = Result.Success;
                ILicenseGroup lg = (ILicenseGroup)CompList.GetByID(m_LicGroup);
                if (!lg.IsLoaded)
                {
                    result = SaveGridData();
                    return result;
                }

                IEnumerator enumerator;

                if (bAdd)
                    enumerator = grid.AddedRows.GetEnumerator();
                else
                    enumerator = grid.UpdatedRows.GetEnumerator();

                while (result.IsSuccess && enumerator.MoveNext())
                {
                    GridState.GridRow rw = (GridState.GridRow)enumerator.Current;

                    // A new component is created for each row, as in the milestone path.
                    ILicenseGroupType lgt = (ILicenseGroupType)ServerApplication.NewComponent("Welririx.CDR.Project.LicenseGroupType", null, CurrentUser);
                    if ((result.IsSuccess) && (lgt != null))
                    {
                        if (bAdd == false)
                        {
                            int licenseGroupTypeKey = 0;
                            GridState.GridCell cell = rw.Cells["gcKey"];
                            // As in the milestone path, a key of 1 or less skips loading, and the
                            // row is built from grid values alone.
                            licenseGroupTypeKey = int.Parse(cell.Value.ToString());
                            if (licenseGroupTypeKey > 1)
                            {
                                lgt.LicenseGroupTypeKey = licenseGroupTypeKey;
                                result = lgt.LoadByKey();
                            }
                        }

                        IEnumerator enumCells = rw.Cells.GetEnumerator();
                        while (result.IsSuccess && enumCells.MoveNext())
                        {
                            result = lgt.SetProperty(((GridState.GridCell)enumCells.Current).Column.Bind, ((GridState.GridCell)enumCells.Current).Value);
                        }
                        // Validation goes into localResult, not result, so an invalid license type
                        // skips only this row. The loop condition still sees success and moves on
                        // to the next row.
                        localResult = ValidateContractorLicenseType(lgt);

                        if ((result.IsSuccess) && (localResult.IsSuccess) && (!localResult.IsNoDataFound))
                        {
                            // The row is tied to the loaded group's key before the transaction,
                            // whatever the grid supplied.
                            lgt.LicenseGroup.LicenseGroupKey = lg.LicenseGroupKey;
                            result = lgt.BeginTransaction();

                            if (result.IsSuccess)
                            {
                                if (bAdd == true)
                                {
                                    result = lgt.Add();
                                }
                                else
                                {
                                    result = lgt.Update();
                                }

                                if (result.IsSuccess)
                                {
                                    result = lgt.CommitTransaction();
                                    if (result.IsSuccess == true)
                                    {
                                        if (bAdd == true)
                                        {
                                            // For adds, the result of appending to the in-memory
                                            // collection becomes the row result. For updates, the
                                            // whole group is reloaded instead.
                                            result = lg.LicenseGroupTypes.Add(lgt);
                                        }
                                        else
                                        {
                                            result = lg.LoadByKey();
                                        }
                                        grid.AcceptEdits();
                                        grid.Refresh(true);
                                    }
                                }
                                else
                                {
                                    result += lgt.RollBackTransaction();
                                }
                            }

                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                OpenErrorBox(ex);
            }

            return result;
        }

        /// <summary>
        /// Adds a "Required Licenses" child under nodeID, but only when the user has access 4076.
        /// For a blank process state the key is "LCAT_" plus nodeID from index 4 onward. Otherwise
        /// it is "PSL_&lt;apType&gt;@&lt;procState&gt;", so type 7 and state 23 give "PSL_7@23".
        /// nodeID must be at least four characters, or Substring throws into the error box.
        /// </summary>
        private Result AddContractorLicenseNode(int nApTypeKey, int nProcStateKey, string nodeID)
        {
            Result result = Result.Success;
            try
            {
                if (CurrentUser.HasAccess(4076))
                {
                    if (nProcStateKey == Lookup.PROCESSSTATE_Blank_Key)
                    {
                        string strKey = "LCAT_" + nodeID.Substring(4);
                        const string strName = "Required Licenses";
                        TreeNodeWeb trLicense = new TreeNodeWeb(strKey, strName);
                        trLicense.IconUrl = "none";
                        Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, trLicense, true));
                        // CmdNoMoreTreeNodes is queued for the new key right after it is added.
                        Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, strKey));
                    }
                    else
                    {
                        string strKey = "PSL_" + nApTypeKey.ToString() + "@" + nProcStateKey.ToString();
                        const string strName = "Required Licenses";
                        TreeNodeWeb trLicense = new TreeNodeWeb(strKey, strName);
                        trLicense.IconUrl = "none";
                        Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, trLicense, true));
                        Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, strKey));
                    }
                }
                return result;
            }
            catch (System.Exception ex)
            {
                OpenErrorBox(ex);
                return result;
            }
        }

        /// <summary>
        /// bHandled is set to true on every path. The node id prefix picks the view: "PSL_" and
        /// "LCAT_" load license groups, and anything else shows the application-types grid.
        /// </summary>
        private void LoadContractorLicensesGrid(string nodeID, bool bSwapView, out bool bHandled)
        {
            bHandled = true;

            try
            {
                if (nodeID.StartsWith("PSL_"))
                {
                    IApplicationType applType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);


                    // The collection is reused from CompList when present and cleared, or else
                    // created and registered under m_LicGroupColl, so later handlers find the same
                    // instance.
                    ILicenseGroupCollection licGroupColl = (ILicenseGroupCollection)CompList.GetByID(m_LicGroupColl);
                    if (licGroupColl != null)
                    {
                        licGroupColl.Clear();
                    }
                    else
                    {
                        licGroupColl = (ILicenseGroupCollection)ServerApplication.NewComponent("Welririx.CDR.Project.LicenseGroupCollection", null, CurrentUser);
                        CompList.Add(licGroupColl, m_LicGroupColl);
                    }

                    if (licGroupColl != null)
                    {
                        SaveStateValue("PROCESSSTATE", "Licenses");

                        // For "PSL_7@23", Substring(4, 6 - 4) gives "7" as the application type,
                        // and the text after the last "@" gives 23.
                        licGroupColl.ApplicationType = int.Parse(nodeID.Substring(4, nodeID.LastIndexOf("@") - 4));
                        // The add-on key after "@" is parsed whenever something follows it; a bare
                        // "@" falls back to 1.
                        if (nodeID.LastIndexOf("@") < (nodeID.Length - 1))
                        {
                            licGroupColl.AddOnProcessState = int.Parse(nodeID.Substring(nodeID.LastIndexOf("@") + 1));
                        }
                        else
                        {
                            licGroupColl.AddOnProcessState = 1;
                        }

                        // When the view is not swapped, the existing grid is refreshed before the
                        // collection is loaded. When it is swapped, the new view is loaded after
                        // the collection.
                        if (bSwapView == false)
                        {
                            GridState grid = (GridState)GetControlValueContaining("gContractorLicenseGrid");
                            if (grid != null)
                            {
                                grid.Refresh(true);
                            }
                        }

                        licGroupColl.Load();

                        if (bSwapView == true)
                        {
                            CmdSwapView swapCmd;
                            SwapView("uccTypes", PagePath + "/ProjContractorLicensesGrid.ascx", out swapCmd);
                        }
                    }
                    else
                    {
                        OpenMessageBox("Failed to create LicenseGroupCollection component.");
                    }
                }
                else if (nodeID.StartsWith("LCAT_"))
                {
                    ILicenseGroupCollection licGroupColl = (ILicenseGroupCollection)CompList.GetByID(m_LicGroupColl);
                    if (licGroupColl != null)
                    {
                        licGroupColl.Clear();
                    }
                    else
                    {
                        licGroupColl = (ILicenseGroupCollection)ServerApplication.NewComponent("Welririx.CDR.Project.LicenseGroupCollection", null, CurrentUser);
                        CompList.Add(licGroupColl, m_LicGroupColl);
                    }

                    if (licGroupColl != null)
                    {
                        SaveStateValue("PROCESSSTATE", "Licenses");

                        // Reads the application type between "LCAT_" and the last "@AT". For
                        // "LCAT_7@AT", Substring(5, 6 - 5) gives "7". An id with no "@AT" gives a
                        // negative length, and the exception lands in the error box.
                        licGroupColl.ApplicationType = int.Parse(nodeID.Substring(5, nodeID.LastIndexOf("@AT") - 5));

                        if (bSwapView == false)
                        {
                            GridState grid = (GridState)GetControlValueContaining("gContractorLicenseGrid");
                            if (grid != null)
                            {
                                grid.Refresh(true);
                            }
                        }

                        licGroupColl.Load();

                        if (bSwapView == true)
                        {
                            CmdSwapView swapCmd;
                            SwapView("uccTypes", PagePath + "/ProjContractorLicensesGridAddOn.ascx", out swapCmd);
                        }

                    }
                    else
                    {
                        OpenMessageBox("Failed to create LicenseGroupCollection component.");
                    }
                }
                else
                {
                    CmdSwapView swapCmd;
                    SwapView("uccTypes", PagePath + "/ProjApplicationTypesGrid.ascx", out swapCmd);
                }
            }
            catch (System.Exception ex)
            {
                OpenErrorBox(ex);
            }
        }

        /// <summary>
        /// Only the first added or updated row is examined. Its group-number cell must hold a boxed
        /// short, or the unboxing cast throws InvalidCastException, which this method does not
        /// catch. A missing group or grid returns Success with nothing saved.
        /// </summary>
        public Result ValidateContractorLicenseTypes(GridState grid, bool bAddLicense)
        {
            Result result = Result.Success;
            ILicenseGroup lg = (ILicenseGroup)CompList.GetByID(m_LicGroup);
            if ((lg != null) && (grid != null))
            {
                string strMessage = "";
                bool bDuplicate = false;
                string licenseType = "";
                short groupNumber = 0;
                if (bAddLicense)
                {
                    licenseType = grid.AddedRows[0].Cells["GDColContractorLicenseType"].Value.ToString();
                    groupNumber = (short)grid.AddedRows[0].Cells["GDColGroupNumber"].Value;
                }
                else
                {
                    licenseType = grid.UpdatedRows[0].Cells["GDColContractorLicenseType"].Value.ToString();
                    groupNumber = (short)grid.UpdatedRows[0].Cells["GDColGroupNumber"].Value;
                }
                foreach (ILicenseGroupType lgt in lg.LicenseGroupTypes)
                {
                    // A duplicate means the same license type code in the same group number. For
                    // example, type "A" already in group 2 yields the message "A already present
                    // for group 2.", and Success is still returned.
                    if ((licenseType == lgt.ContractorLicenseType.Code) && (groupNumber == lgt.GroupNumber))
                    {
                        // bDuplicate is set when a matching entry already exists. In that case
                        // nothing is saved and the message is attached to the grid.
                        bDuplicate = true;
                        lg.LicenseGroupTypes.SetDirty();
                        strMessage = strMessage + licenseType + " already present for group " + groupNumber.ToString() + ".";
                        break;
                    }
                }
                if (bDuplicate)
                {
                    grid.Refresh(true);
                    SetValidationMessage(GetDecoratedName("gLicenseGroupTypes"), strMessage);
                }

                else
                {
                    // Only a non-duplicate reaches the save, which then covers every added or
                    // updated row, not just the first.
                    result = AddContractorLicense(bAddLicense, grid);
                }

            }

            return result;
        }

        /// <summary>
        /// Called for new rows in the license-type grid. Duplicate checking and saving are done by
        /// ValidateContractorLicenseTypes with bAddLicense true.
        /// </summary>
        public Result OnContractorLicenseTypeAdd()
        {
            GridState grdLicense = (GridState)GetControlValueContaining("gLicenseGroupTypes");
            return ValidateContractorLicenseTypes(grdLicense, true);
        }

        /// <summary>
        /// Same as the add handler, but for edited rows, passing false.
        /// </summary>
        public Result OnContractorLicenseTypeChange()
        {
            GridState grdLicense = (GridState)GetControlValueContaining("gLicenseGroupTypes");
            return ValidateContractorLicenseTypes(grdLicense, false);
        }

        /// <summary>
        /// Requires at least one deleted key in the grid and returns an error Result otherwise. A
        /// loaded group deletes the rows directly, an unloaded one goes through SaveGridData, and a
        /// missing group returns Success.
        /// </summary>
        public Result OnContractorLicenseTypeDelete()
        {
            Result result = Result.Success;

            try
            {
                GridState grid = (GridState)GetControlValueContaining("gLicenseGroupTypes");
                if ((grid == null) || (grid.DeletedKeys.Count == 0))
                {
                    return new Result(100, ResultSeverity.Error, "Could not find grid or grids deleted keys in control list");
                }
                int licenseTypeKey = (int)grid.DeletedKeys[0];
                ILicenseGroup lg = (ILicenseGroup)CompList.GetByID(m_LicGroup);
                if (lg != null)
                {
                    if (lg.IsLoaded)
                        result = DeleteGridRows(grid);
                    else
                        result = SaveGridData();
                }
            }
            catch (System.Exception ex)
            {
                OpenErrorBox(ex);
            }

            return result;
        }
    }
}
