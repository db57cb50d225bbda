/*
 * Handles grid-driven upkeep of condition, inspection and review types for a project process
 * manager applet. The create, edit and delete handlers read changed rows or deleted keys from a
 * named GridState. They build a fresh business component per row, fill it from cell values by bind
 * path and save it in its own transaction, then refresh the grid and the cached collection held in
 * CompList. Formula and fee pickers work in two steps: an opener stores the source control ID in
 * session under SessionPopupSource and calls a child applet, and the matching closed callback
 * writes the selection into the grid's editor row. The opener must run before its callback,
 * because the callback reads and then removes that session entry.
 */
namespace Welririx.CDR.Project
{
  #region using

  using System;
  using Welririx.CDR;
  using Welririx.Core;
  using Welririx.Core.Business;
  using Welririx.Core.AccessControl;
  using Welririx.UI.Web;
  using Welririx.UI.Web.Events;
  using Welririx.UI.Web.Controls;
  using CDRCommonApplet;
  
  #endregion

  public partial class ProjProcessManagerApplet : CDRProcessManagerAppletBase
  {
    #region Condition Types

    /// <summary>
    /// Adds each row in gridConditionTypes.AddedRows as a new condition type and returns the
    /// accumulated result. It returns an error result without adding anything when the cached
    /// collection or the added rows are missing. Once a row fails, actionResult stays failed and
    /// the IsSuccess check skips every later row, so rows after the first failure are not added.
    /// </summary>
    public Result OnCreateConditionType()
    {
      Result actionResult = Result.Success;
      try
      {
        // Insert into an empty status type or a loaded status type
        IConditionTypeCollection conditionTypeColl = (IConditionTypeCollection)CompList.GetByID(m_ConditionTypeCollCompId);
        if (conditionTypeColl == null)
        {
          return new Result((long)PersistenceResults.HSPERR_BASE_CHECK_CRITERIA, ResultSeverity.Error, "Could not load Condition Type Collection from component list.");
        }
        // The collection's application type key is read once and put on every new row, so all rows
        // added in one call share that application type.
        int appTypeKey = conditionTypeColl.ApplicationType;
        // This instance only decides whether the row loop runs at all; each row below gets its own
        // fresh component, so values from one row do not carry into the next.
        IConditionType conditionType = (IConditionType)ServerApplication.NewComponent("Welririx.CDR.Project.ConditionType", null, CurrentUser);
        if (conditionType != null)
        {
          // find the controls with the form pop and insert states
          GridState grid = (GridState)GetControlValueContaining("gridConditionTypes");
          // This check runs before any row work, so an empty AddedRows yields an error result
          // rather than success.
          if (grid == null || grid.AddedRows.Count == 0)
          {
            return new Result((long)PersistenceResults.HSPERR_BASE_CHECK_CRITERIA, ResultSeverity.Error, "Could not find grid or grids added rows in control list");
          }

          try
          {
            // walk the added rows and add the rows that are filled properly
            foreach (GridState.GridRow row in grid.AddedRows)
            {
              if (actionResult.IsSuccess)
              {
                conditionType = (IConditionType)ServerApplication.NewComponent("Welririx.CDR.Project.ConditionType", null, CurrentUser);
                if (actionResult.IsSuccess)
                {
                  foreach (GridState.GridCell cell in row.Cells)
                  {
                    // Cells are routed by their column bind path and the suffix tests run in
                    // order, so any column whose bind ends in HandlerDisplayName or HandlerKey
                    // goes to the add-on condition formula, whatever its prefix.
                    string bindString = cell.Column.Bind;
                    if (bindString.EndsWith("HandlerDisplayName"))
                    {
                      conditionType.AddOnConditionFormula.HandlerDisplayName = (string)cell.Value;
                    }
                    else if (bindString.EndsWith("HandlerKey"))
                    {
                      // An empty key cell leaves the handler key unset instead of passing an empty
                      // string to int.Parse.
                      if (cell.Value.ToString().Length > 0)
                      {
                        conditionType.AddOnConditionFormula.HandlerKey = int.Parse(cell.Value.ToString());
                      }
                    }
                    else if (bindString == "AddOnProcessState.Code")
                    {
                      conditionType.AddOnProcessState.Code = (string)cell.Value;
                    }
                    else
                    {
                      // Generic property sets are combined with +=, so one failed SetProperty
                      // marks the whole row as failed.
                      actionResult += conditionType.SetProperty(bindString, cell.Value);
                    }
                  }
                  // The process state key is copied from the collection only when it is greater
                  // than 1; a value of 0, 1 or less leaves the new type's key untouched.
                  if (conditionTypeColl.AddOnProcessState > 1)
                  {
                    conditionType.AddOnProcessState.ProcessStateKey = conditionTypeColl.AddOnProcessState;
                  }

                  // The application type is loaded before LoadByID. The LoadByID result is added
                  // rather than assigned, so an earlier SetProperty failure is kept.
                  conditionType.ApplicationType.ApplicationTypeKey = appTypeKey;
                  conditionType.ApplicationType.LoadByKey();
                  actionResult += conditionType.LoadByID();
                  // With a code, the process state is reloaded under the same application type;
                  // with an empty code it is cleared, so no leftover state is saved with the new
                  // type.
                  if (conditionType.AddOnProcessState.Code.Length > 0)
                  {
                    conditionType.AddOnProcessState.ApplicationType.ApplicationTypeKey = appTypeKey;
                    conditionType.AddOnProcessState.ApplicationType.LoadByKey();
                    conditionType.AddOnProcessState.Load();
                  }
                  else
                  {
                    conditionType.AddOnProcessState.Clear();
                  }

                  // A cell that could not be set fails the row, so it is not added.
                  if (actionResult.IsSuccess)
                  {
                    // BeginTransaction runs only after every cell and load succeeded; a failure in
                    // BeginTransaction or Add falls through to the RollBackTransaction below.
                    actionResult = conditionType.BeginTransaction();
                  }
                  if (actionResult.IsSuccess)
                  {
                    actionResult = conditionType.Add();
                  }

                  if (actionResult.IsSuccess)
                  {
                    // Add to the Collection
                    actionResult = conditionType.CommitTransaction();
                    // The applet is marked clean and the component added to the cached collection
                    // only after the commit succeeds, so a rolled-back insert is not put in the
                    // cached list.
                    if (actionResult.IsSuccess)
                    {
                      this.IsClean = true;
                      conditionTypeColl.Add(conditionType);
                    }
                  }
                  else
                  {
                    conditionType.RollBackTransaction();
                  }
                }
              }
            }
            // The grid is refreshed once, after all rows are processed; an exception in the loop
            // jumps to the catch below and skips this refresh.
            grid.Refresh(true);
          }
          catch (Exception ex)
          {
            // An exception inside the row loop shows an error box and rolls back the component of
            // the row being processed.
            OpenErrorBox(ex);
            conditionType.RollBackTransaction();
          }
        }
      }
      catch (Exception ex)
      {
        // Outer exceptions, such as an InvalidCastException from the CompList cast, are shown in
        // an error box, and actionResult keeps whatever value it had.
        OpenErrorBox(ex);
      }
      return actionResult;
    }
    #endregion

    #region Inspection Type Task
    /// <summary>
    /// Deletes the selected Inspection Type
    /// </summary>
    /// <returns>Returns Result object indicating success/failure</returns>
    public Result OnDeleteInspectionType()
    {
      Result actionResult = Result.Success;
      try
      {
        // Only the first deleted key is used, so a grid holding several deleted keys has just
        // DeletedKeys[0] deleted per call.
        GridState grid = (GridState)GetControlValueContaining("gridInspectionTypes");
        if (grid == null || grid.DeletedKeys.Count == 0)
        {
          return new Result((long)PersistenceResults.HSPERR_BASE_CHECK_CRITERIA, ResultSeverity.Error, "Could not find grid or grids deleted keys in control list");
        }
        int inspTypeKey = (int)grid.DeletedKeys[0];

        // If component creation returns null, nothing is deleted and the initial Success is
        // returned.
        IInspectionType inspectionType = (IInspectionType)ServerApplication.NewComponent("Welririx.CDR.Project.InspectionType", null, CurrentUser);
        if (inspectionType != null)
        {
          // The insp key is the primary key
          inspectionType.InspectionTypeKey = inspTypeKey;
          actionResult = inspectionType.LoadByKey();
          // A NoDataFound result is handled as a failed lookup here and leads to the search-fail
          // message, even if it counts as success.
          if (actionResult.IsSuccess && actionResult != Result.NoDataFound)
          {
            // If its in use, dont delete
            string InUse = inspectionType.CheckCollectionConstraints();
            // A reply that is non-empty and not a single space is shown to the user and the delete
            // is skipped; null, "" or " " let the delete go ahead.
            if ((InUse != null && InUse.Length > 0) && (InUse != " "))
            {
              OpenMessageBox(InUse);
              grid.Refresh(true);
            }
            else
            {
              // The transaction name passed here matches the one used by the commit and rollback
              // calls below.
              actionResult = inspectionType.BeginTransaction("OnDeleteInspectionType");
              if (actionResult.IsSuccess)
              {
                try
                {
                  // Store the AppType and Inspection code since we will be deleting the Comp
                  string applicationType = inspectionType.ApplicationType.ApplicationType;
                  string inspectionTypeCode = inspectionType.Code;

                  // delete the InspectionType
                  actionResult = inspectionType.Delete();
                  if (actionResult.IsSuccess)
                  {
                    // Check if this is the last of the Inspection Types with this code.
                    bool bDeleteAccessGrp = true;
                    // After the delete, the application type's inspection types are scanned for
                    // another entry with the same code but a different key; finding one keeps the
                    // shared access group. Example: code ELEC at keys 10 and 11, so deleting 10
                    // finds 11 and bDeleteAccessGrp becomes false.
                    foreach (IInspectionType inspTypeItem in inspectionType.ApplicationType.InspectionTypes)
                    {
                      if ((inspTypeItem.Code.CompareTo(inspectionTypeCode) == 0) && (inspTypeItem.InspectionTypeKey != inspTypeKey))
                      {
                        bDeleteAccessGrp = false;
                      }
                    }
                    // delete access group if required
                    if (bDeleteAccessGrp)
                    {
                      // The group path is built from the saved application type name and code; for
                      // example, application type Building and code ELEC give
                      // CDR/Project/Application Types/Building/Inspection/ELEC.
                      string rawPath = "CDR/Project/Application Types/" + applicationType + "/Inspection/" + inspectionTypeCode;
                      // GetGroupId reports failure through the ref actionResult; a failed lookup
                      // skips the group delete and falls to the rollback branch with the
                      // delete-fail message.
                      int groupId = CurrentUser.GetGroupId(rawPath, ref actionResult);
                      if (actionResult.IsSuccess)
                      {
                        // delete the access group
                        IAccessGroup accessGrp = (IAccessGroup)NewComponent("Welririx.Core.AccessControl.AccessGroup");
                        actionResult = accessGrp.DeleteAccessGrp(groupId);
                      }
                    }
                    // The commit waits for both the type delete and any access group delete to
                    // succeed; otherwise the type delete is rolled back.
                    if (actionResult.IsSuccess)
                    {
                      actionResult = inspectionType.CommitTransaction("OnDeleteInspectionType");

                      // iterate inspection types collection and delete the record from collection
                      IInspectionTypeCollection inspTypeColl = (IInspectionTypeCollection)CompList.GetByID(m_InspTypeCollCompId);
                      // The cached collection entry is removed only after a successful commit, and
                      // only when the collection is still in CompList.
                      if (actionResult.IsSuccess && inspTypeColl != null)
                      {
                        this.IsClean = true;
                        actionResult = inspTypeColl.RemoveByKey(inspTypeKey);
                      }
                    }
                    else
                    {
                      inspectionType.RollBackTransaction("OnDeleteInspectionType");
                      OpenMessageBox(CDRMessage.GetMessageString(CDRMessages.HSP_PROJECT_INSP_TYPE_DELETE_FAIL));
                    }
                  }
                  else
                  {
                    inspectionType.RollBackTransaction("OnDeleteInspectionType");
                    OpenMessageBox(CDRMessage.GetMessageString(CDRMessages.HSP_PROJECT_INSP_TYPE_DELETE_FAIL));
                  }
                }
                catch (Exception ex)
                {
                  // Exceptions raised after BeginTransaction roll back the named transaction
                  // before the error is shown.
                  inspectionType.RollBackTransaction("OnDeleteInspectionType");
                  OpenErrorBox(ex);
                }
              }
            }
          }
          else
          {
            // Reached when the load failed or found no row.
            OpenMessageBox(CDRMessage.GetMessageString(CDRMessages.HSP_PROJECT_INSP_TYPE_SEARCH_FAIL));
          }
        }
      }
      catch (Exception ex)
      {
        OpenErrorBox(ex);
      }
      return actionResult;
    }

    #region Inspection Condition Formula
    /// <summary>
    /// Called when the add-on condition formula picker closes, with val[0] expected to be the
    /// picker's GridState. It returns Result.Success whenever it returns, so a missing selection or
    /// a key of 1 or less simply leaves the grid unchanged.
    /// </summary>
    public Result InspectionConditionFormulaPopupClosed(params object[] val)
    {
      string targetId = "";
      IInspectionTypeCollection inspTypeColl = (IInspectionTypeCollection)CompList.GetByID(m_InspTypeCollCompId);

      Result actionResult = Result.Success;

      // The source control ID stored by OnInspectionConditionRule is read and then removed, so a
      // second callback without a new opener finds no entry and targetId stays empty.
      if (VContext.Session[SessionPopupSource] != null)
      {
        targetId = (string)VContext.Session[SessionPopupSource];
        VContext.Session.Remove(SessionPopupSource);
      }
      if (val != null && val.Length > 0 && val[0] is GridState)
      {
        GridState grid = val[0] as GridState;
        if (grid != null && grid.SelectedKey != null)
        {
          // get the formula key from the UDS - OverrideConditionFormula
          int formulaKey = int.Parse(grid.SelectedKey.ToString());
          // SelectedKey must be numeric text for int.Parse. Keys of 1 or less are ignored here.
          // Example: key 42 sets the display name and writes 42 to gcConditionKey, while key 1
          // changes nothing.
          if (targetId != null && formulaKey > 1)
          {
            // set the display name for the control
            SetControlValue(targetId, grid.SelectedRows[0].Cells["dispName"].Value);
            // The display name comes from the dispName cell of the first selected picker row.
            GridState conditionsGrid = FindGridState("gridInspectionTypes");
            if (conditionsGrid != null)
            {
              // The key goes into the gcConditionKey column of the row currently in the editor,
              // identified by GridState.EditorRecordKey, not into the picker's selected row.
              conditionsGrid.SetCellValue(GridState.EditorRecordKey, conditionsGrid.Columns["gcConditionKey"], formulaKey);
            }
          }
        }
      }
      return Result.Success;
    }

    public Result OnInspectionConditionRule()
    {
      // Session flag to tell us which field to write back to when the popup closes.
      Result actionResult = Result.Success;
      VContext.Session[SessionPopupSource] = VContext.SourceID;

      // Opens the formula picker for add-on condition events with
      // InspectionConditionFormulaPopupClosed as the callback; the trailing message IDs are handed
      // to the picker.
      actionResult = CallChildApplet("Welririx.CDR.Project.ProjFeeSetupCalcIDPopupApplet", new EventDelegate(InspectionConditionFormulaPopupClosed), true, ProjCommon.cApplicationComponent, ConditionType.Event_AddOn, -1, CDRMessage.GetMessageString(CDRMessages.HSP_FORMULAID_POPUP_MESSAGE), CDRMessages.HSP_PROJECT_SELECT_ADDON_CONDITION, CDRMessages.HSP_PROJECT_SELECT_ADDON_FAIL_EVENT, CDRMessages.HSP_PROJECT_COUNT_SELECT_ADDON_EVENT);
      return actionResult;
    }

    #endregion

    #region MaxInsp Condition Formula

    /// <summary>
    /// Same flow as InspectionConditionFormulaPopupClosed, but the chosen formula key lands in
    /// gcMaxInspFormulaKey, so this callback pairs with OnMaxInspConditionPopup.
    /// </summary>
    public Result MaxInspectionConditionFormulaPopupClosed(params object[] val)
    {
      string targetId = "";
      IInspectionTypeCollection inspTypeColl = (IInspectionTypeCollection)CompList.GetByID(m_InspTypeCollCompId);

      Result actionResult = Result.Success;

      if (VContext.Session[SessionPopupSource] != null)
      {
        targetId = (string)VContext.Session[SessionPopupSource];
        VContext.Session.Remove(SessionPopupSource);
      }
      if (val != null && val.Length > 0 && val[0] is GridState)
      {
        GridState grid = val[0] as GridState;
        if (grid != null && grid.SelectedKey != null)
        {
          // get the formula key from the UDS - OverrideConditionFormula
          int formulaKey = int.Parse(grid.SelectedKey.ToString());
          if (targetId != null && formulaKey > 1)
          {
            // set the display name for the control
            SetControlValue(targetId, grid.SelectedRows[0].Cells["dispName"].Value);
            GridState conditionsGrid = FindGridState("gridInspectionTypes");
            if (conditionsGrid != null)
            {
              conditionsGrid.SetCellValue(GridState.EditorRecordKey, conditionsGrid.Columns["gcMaxInspFormulaKey"], formulaKey);
            }
          }
        }
      }
      return Result.Success;
    }

    /// <summary>
    /// Must run before the picker closes: it stores VContext.SourceID so that
    /// MaxInspectionConditionFormulaPopupClosed knows which control gets the display name.
    /// </summary>
    public Result OnMaxInspConditionPopup()
    {
      // Session flag to tell us which field to write back to when the popup closes.
      Result actionResult = Result.Success;
      VContext.Session[SessionPopupSource] = VContext.SourceID;
      // Opens the same picker for maximum-inspection events; here the three trailing message
      // arguments are 0, where the add-on opener passes message IDs.
      actionResult = CallChildApplet("Welririx.CDR.Project.ProjFeeSetupCalcIDPopupApplet", new EventDelegate(MaxInspectionConditionFormulaPopupClosed), true, ProjCommon.cApplicationComponent, ConditionType.Event_MaximumInspection, -1, CDRMessage.GetMessageString(CDRMessages.HSP_FORMULAID_POPUP_MESSAGE), 0, 0, 0);
      return actionResult;
    }

    #endregion

    #region MaxInsp Fee Popup
    /// <summary>
    /// Opens the fee description picker with a new FeeType whose application type key comes from
    /// the cached inspection type collection. If the collection is missing, the key keeps its
    /// default. If component creation returns null, no popup opens and Success is returned.
    /// </summary>
    public Result OnMaxInspFeePopup()
    {
      Result actionResult = Result.Success;
      //call FeeDescPopupApplet that will search for the desired FeeType
      IFeeType feeType = (IFeeType)ServerApplication.NewComponent("Welririx.CDR.Project.FeeType", null, CurrentUser);
      if (feeType != null)
      {
        IInspectionTypeCollection inspTypeColl = (IInspectionTypeCollection)CompList.GetByID(m_InspTypeCollCompId);
        if (inspTypeColl != null)
        {
          feeType.ApplicationType.ApplicationTypeKey = inspTypeColl.ApplicationType;
        }
        VContext.Session[SessionPopupSource] = VContext.SourceID;
        actionResult = CallChildApplet("Welririx.CDR.Project.ProjFeeDescPopupApplet", new EventDelegate(MaxInspFeePopupClosed), feeType);
      }
      return actionResult;
    }

    /// <summary>
    /// Copies the picked fee into the editor row of gridInspectionTypes by matching each selected
    /// cell's bind path. The fee key goes to gcFeeTypeKey, the description to gcMaxInspFee and the
    /// code to gcFeeCode. Each selected row is applied in turn, so with several rows selected the
    /// last one's values remain.
    /// </summary>
    public Result MaxInspFeePopupClosed(params object[] val)
    {
      Result actionResult = Result.Success;
      GridState conditionsGrid = FindGridState("gridInspectionTypes");
      IInspectionTypeCollection inspTypeColl = (IInspectionTypeCollection)CompList.GetByID(m_InspTypeCollCompId);

      if (val != null && val.Length > 0 && val[0] is GridState)
      {
        GridState grid = val[0] as GridState;
        if (grid != null && grid.SelectedRows.Count > 0)
        {
          foreach (GridState.GridRow row in grid.SelectedRows)
          {
            foreach (GridState.GridCell cell in row.Cells)
            {
              // Cells whose column has no ID are skipped before the bind path is compared.
              if (cell.Column.ID != null)
              {
                if (cell.Column.Bind.CompareTo("FeeType.FeeTypeKey") == 0)
                {
                  // The key cell must be numeric text for int.Parse; a key of 1 or less, or a
                  // missing conditions grid, leaves gcFeeTypeKey unchanged.
                  int feeKey = int.Parse(cell.Value.ToString());
                  if (feeKey > 1 && conditionsGrid != null)
                  {
                    conditionsGrid.SetCellValue(GridState.EditorRecordKey, conditionsGrid.Columns["gcFeeTypeKey"], feeKey);
                  }
                }
                else if (cell.Column.Bind.CompareTo("FeeType.FeeLibraryType.FeeDescription") == 0)
                {
                  string feeName = cell.Value.ToString();
                  if (feeName != null && conditionsGrid != null)
                  {
                    conditionsGrid.SetCellValue(GridState.EditorRecordKey, conditionsGrid.Columns["gcMaxInspFee"], feeName);
                  }
                }
                else if (cell.Column.Bind.CompareTo("FeeType.FeeLibraryType.FeeCode") == 0)
                {
                  string feeCode = cell.Value.ToString();
                  if (feeCode != null && conditionsGrid != null)
                  {
                    conditionsGrid.SetCellValue(GridState.EditorRecordKey, conditionsGrid.Columns["gcFeeCode"], feeCode);
                  }
                }
              }
            }
          }
        }
      }
      return Result.Success;
    }
    #endregion

    #region On Edit Inspection
    /// <summary>
    /// Saves each row in gridInspectionTypes.UpdatedRows back to its inspection type, each in its
    /// own transaction, then reloads the cached collection and refreshes the grid. Each row's
    /// stored record is loaded by key and the row's cells are laid over it. A failed row leaves
    /// actionResult failed, and the IsSuccess check then skips later rows.
    /// </summary>
    public Result OnEditInspectionType()
    {
      Result actionResult = Result.Success;
      // These hold the maximum inspection fee code and description seen in the current row; both
      // must be non-empty for the fee to be looked up after the cell loop.
      string feeCode = "";
      string feeDescription = "";
      try
      {
        IInspectionTypeCollection inspTypeColl = (IInspectionTypeCollection)CompList.GetByID(m_InspTypeCollCompId);
        if (inspTypeColl == null)
        {
          return new Result((long)PersistenceResults.HSPERR_BASE_CHECK_CRITERIA, ResultSeverity.Error, "Could not load Inspection Type Collection from component list.");
        }
        // Read once; each row's application type, process state and fee lookups use this key.
        int appTypeKey = inspTypeColl.ApplicationType;
        IInspectionType inspectionType = (IInspectionType)ServerApplication.NewComponent("Welririx.CDR.Project.InspectionType", null, CurrentUser);
        if (inspectionType != null)
        {
          // find the controls with the form pop and insert states
          GridState grid = (GridState)GetControlValueContaining("gridInspectionTypes");
          if (grid == null || grid.UpdatedRows.Count == 0)
          {
            return new Result((long)PersistenceResults.HSPERR_BASE_CHECK_CRITERIA, ResultSeverity.Error, "Could not find grid or updated rows in control list");
          }

          try
          {
            // Each flag marks a blank cell whose part is cleared after the cell loop instead of
            // being set: add-on formula, maximum inspection formula, maximum inspection fee,
            // assignment group formula and schedule condition formula.
            bool addOnCondName = false;
            bool maxInspFormulaName = false;
            bool maxInspFeeNull = false;
            bool assignGroupName = false;
            bool schedConditionName = false;
            bool bProceed = true;

            // walk the editor rows and update the ones that are modified
            foreach (GridState.GridRow row in grid.UpdatedRows)
            {
              // The flags and fee cells are reset per row so one row's blank cell or duplicate never carries into the next.
              addOnCondName = maxInspFormulaName = maxInspFeeNull = assignGroupName = schedConditionName = false;
              bProceed = true;
              feeCode = feeDescription = "";
              if (actionResult.IsSuccess)
              {
                // A fresh component per row keeps state loaded for an earlier row out of this one.
                inspectionType = (IInspectionType)ServerApplication.NewComponent("Welririx.CDR.Project.InspectionType", null, CurrentUser);
                if (actionResult.IsSuccess)
                {
                  // gcKey holds the row's stored primary key and must parse as int; gcType and
                  // gcDescription fill the fields used by the duplicate check below.
                  int inspecKey = int.Parse(row.Cells["gcKey"].Value.ToString());
                  inspectionType.Code = row.Cells["gcType"].Value.ToString();
                  inspectionType.Description = row.Cells["gcDescription"].Value.ToString();
                  if (row.Cells["gcProcessStateKey"].Value.ToString().Length > 0)
                  {
                    inspectionType.AddOnProcessState.ProcessStateKey = int.Parse(row.Cells["gcProcessStateKey"].Value.ToString());
                  }
                  inspectionType.ApplicationType.ApplicationTypeKey = appTypeKey;
                  inspectionType.ApplicationType.LoadByKey();
                  actionResult = inspectionType.LoadByID();
                  // LoadByID looks up an existing type from the fields just set. If it finds one
                  // under a different key, the row would duplicate it, so the row is reported and
                  // skipped. Example: editing key 12 to match the type at key 15 loads key 15, and
                  // since 15 is not 12 the row stops.
                  if (actionResult.IsNoDataFound == false && inspecKey != inspectionType.InspectionTypeKey)
                  {
                    OpenMessageBox("Inspection Type already exists");
                    bProceed = false;
                  }
                  if (bProceed)
                  {
                    // After the check, the component is reloaded by the row's own key, so fields
                    // without a cell keep their stored values instead of those loaded by LoadByID.
                    inspectionType.InspectionTypeKey = inspecKey;
                    actionResult = inspectionType.LoadByKey();
                    if (actionResult.IsSuccess)
                    {
                      foreach (GridState.GridCell cell in row.Cells)
                      {
                        string bindString = cell.Column.Bind;
                        // Full bind suffixes are matched here, so each formula's
                        // HandlerDisplayName and HandlerKey cells reach the right formula; a blank
                        // display name sets a flag instead of writing an empty name.
                        if (bindString.EndsWith("AddOnConditionFormula.HandlerDisplayName"))
                        {
                          if (cell.Value.ToString().Trim() != "")
                          {
                            inspectionType.AddOnConditionFormula.HandlerDisplayName = (string)cell.Value;
                          }
                          else
                          {
                            addOnCondName = true;
                          }
                        }
                        else if (bindString.EndsWith("AddOnConditionFormula.HandlerKey"))
                        {
                          if (cell.Value.ToString().Length > 0)
                          {
                            inspectionType.AddOnConditionFormula.HandlerKey = int.Parse(cell.Value.ToString());
                          }
                        }
                        else if (bindString == "AddOnProcessState.Code")
                        {
                          if ((string)cell.Value == "")
                          {
                            // A key of 1 and no code mark an emptied process state code; the ProcessStateKey
                            // cell below leaves it alone only if that column comes after this one.
                            inspectionType.AddOnProcessState.ProcessStateKey = Lookup.PROCESSSTATE_Blank_Key;
                            inspectionType.AddOnProcessState.Code = "";
                          }
                          else
                          {
                            inspectionType.AddOnProcessState.Code = (string)cell.Value;
                          }
                        }
                        else if (bindString.EndsWith("MaximumInspectionFormula.HandlerKey"))
                        {
                          if (cell.Value.ToString().Length > 0)
                          {
                            inspectionType.MaximumInspectionFormula.HandlerKey = int.Parse(cell.Value.ToString());
                          }
                        }
                        else if (bindString.EndsWith("MaximumInspectionFormula.HandlerDisplayName"))
                        {
                          if (cell.Value.ToString().Trim() != "")
                          {
                            inspectionType.MaximumInspectionFormula.HandlerDisplayName = (string)cell.Value;
                          }
                          else
                          {
                            maxInspFormulaName = true;
                          }
                        }
                        else if (bindString.EndsWith("MaximumInspectionFee.FeeTypeKey"))
                        {
                          if (cell.Value.ToString().Length > 0)
                          {
                            inspectionType.MaximumInspectionFee.FeeTypeKey = int.Parse(cell.Value.ToString());
                          }
                        }
                        else if (bindString.EndsWith("MaximumInspectionFee.FeeCode"))
                        {
                          // Fee code and description are also copied into locals; a blank one sets
                          // maxInspFeeNull, which later clears the whole fee.
                          if (cell.Value.ToString().Length > 0)
                          {
                            inspectionType.MaximumInspectionFee.FeeLibraryType.FeeCode = (string)cell.Value;
                            feeCode = (string)cell.Value;
                          }
                          else
                          {
                            maxInspFeeNull = true;
                          }
                        }
                        else if (bindString.EndsWith("MaximumInspectionFee.FeeDescription"))
                        {
                          if (cell.Value.ToString().Length > 0)
                          {
                            inspectionType.MaximumInspectionFee.FeeLibraryType.FeeDescription = (string)cell.Value;
                            feeDescription = (string)cell.Value;
                          }
                          else
                          {
                            maxInspFeeNull = true;
                          }
                        }
                        else if (bindString.EndsWith("AssignmentGroupFormula.HandlerDisplayName"))
                        {
                          if (cell.Value.ToString().Trim() != "")
                          {
                            inspectionType.AssignmentGroupFormula.HandlerDisplayName = (string)cell.Value;
                          }
                          else
                          {
                            assignGroupName = true;
                          }
                        }
                        else if (bindString.EndsWith("AssignmentGroupFormula.HandlerKey"))
                        {
                          if (cell.Value.ToString().Length > 0)
                          {
                            inspectionType.AssignmentGroupFormula.HandlerKey = int.Parse(cell.Value.ToString());
                          }
                        }
                        else if (bindString.EndsWith("ScheduleConditionFormula.HandlerDisplayName"))
                        {
                          if (cell.Value.ToString().Trim() != "")
                          {
                            inspectionType.ScheduleConditionFormula.HandlerDisplayName = (string)cell.Value;
                          }
                          else
                          {
                            schedConditionName = true;
                          }
                        }
                        else if (bindString.EndsWith("ScheduleConditionFormula.HandlerKey"))
                        {
                          if (cell.Value.ToString().Length > 0)
                          {
                            inspectionType.ScheduleConditionFormula.HandlerKey = int.Parse(cell.Value.ToString());
                          }
                        }
                        else if (bindString.EndsWith("AddOnProcessState.ProcessStateKey"))
                        {
                          // An empty ProcessStateKey cell keeps the key loaded by LoadByKey.
                          if (inspectionType.AddOnProcessState.ProcessStateKey != Lookup.PROCESSSTATE_Blank_Key && cell.Value.ToString().Length > 0)
                          {
                            inspectionType.AddOnProcessState.ProcessStateKey = int.Parse(cell.Value.ToString());
                          }
                        }
                        else
                        {
                          inspectionType.SetProperty(bindString, cell.Value);
                        }
                      }
                      // Delete items that were marked for deletion
                      if (assignGroupName)
                      {
                        inspectionType.AssignmentGroupFormula.Clear();
                      }
                      if (schedConditionName)
                      {
                        inspectionType.ScheduleConditionFormula.Clear();
                      }
                      // A non-empty code reloads the process state under this application type,
                      // and if the combined result of both loads equals NoDataFound the key
                      // becomes -1. An empty code clears the process state.
                      if (inspectionType.AddOnProcessState.Code.Length > 0)
                      {
                        inspectionType.AddOnProcessState.ApplicationType.ApplicationTypeKey = appTypeKey;
                        actionResult = inspectionType.AddOnProcessState.ApplicationType.LoadByKey();
                        actionResult += inspectionType.AddOnProcessState.Load();
                        if (actionResult == Result.NoDataFound)
                        {
                          inspectionType.AddOnProcessState.ProcessStateKey = -1;
                        }
                      }
                      else
                      {
                        inspectionType.AddOnProcessState.Clear();
                      }
                      // The fee is looked up again only when both code and description were given.
                      // Both keys are zeroed before each LoadByID, so the FeeTypeKey from the key
                      // cell is not what the load starts from, and the library entry is searched
                      // within the Projects product family.
                      if (feeCode.Length > 0 && feeDescription.Length > 0)
                      {
                        inspectionType.MaximumInspectionFee.ApplicationType.ApplicationTypeKey = appTypeKey;
                        inspectionType.MaximumInspectionFee.ApplicationType.LoadByKey();

                        inspectionType.MaximumInspectionFee.FeeLibraryType.CDRProductFamily = CDRProductFamily.Projects;
                        inspectionType.MaximumInspectionFee.FeeLibraryType.FeeCode = feeCode;
                        inspectionType.MaximumInspectionFee.FeeLibraryType.FeeDescription = feeDescription;
                        inspectionType.MaximumInspectionFee.FeeLibraryType.FeeTypeKey = 0;
                        inspectionType.MaximumInspectionFee.FeeLibraryType.LoadByID();
                        inspectionType.MaximumInspectionFee.FeeTypeKey = 0;
                        inspectionType.MaximumInspectionFee.LoadByID();
                      }
                      // Flagged clears run after the fee lookup, so a blank fee code or
                      // description clears the fee even when the other is filled. Example: code F1
                      // with a blank description skips the lookup above, and maxInspFeeNull clears
                      // the fee here.
                      if (addOnCondName)
                      {
                        inspectionType.AddOnConditionFormula.Clear();
                      }
                      if (maxInspFormulaName)
                      {
                        inspectionType.MaximumInspectionFormula.Clear();
                      }
                      if (maxInspFeeNull)
                      {
                        inspectionType.MaximumInspectionFee.Clear();
                      }

                      // Each row has its own transaction, with the access group update running
                      // before Update inside it; any failure rolls back and adds the rollback
                      // result to actionResult. UpdateInspectionTypeAccessGroup takes the
                      // component by ref and so may replace it.
                      actionResult = inspectionType.BeginTransaction("OnEditInspectionType");
                      if (actionResult.IsSuccess)
                      {
                        actionResult = UpdateInspectionTypeAccessGroup(ref inspectionType);
                        if (actionResult.IsSuccess)
                        {
                          actionResult = inspectionType.Update();
                          if (actionResult.IsSuccess)
                          {
                            this.IsClean = true;
                            actionResult = inspectionType.CommitTransaction("OnEditInspectionType");
                          }
                          else
                          {
                            actionResult += inspectionType.RollBackTransaction("OnEditInspectionType");
                          }
                        }
                        else
                        {
                          actionResult += inspectionType.RollBackTransaction("OnEditInspectionType");
                        }
                      }
                    }
                  }
                }
              }
            }
            // refresh the inspection type collection
            actionResult += inspTypeColl.Load();
            // The grid refresh follows the collection reload just above, whose result was added to
            // actionResult, so a failed reload shows in the returned result even when every row
            // saved.
            grid.Refresh(true);
          }
          catch (Exception ex)
          {
            // An exception in any row shows the error and rolls back the current component's named
            // transaction; the collection reload and the grid refresh are skipped.
            OpenErrorBox(ex);
            inspectionType.RollBackTransaction("OnEditInspectionType");
          }
        }
      }
      catch (Exception ex)
      {
        OpenErrorBox(ex);
      }
      return actionResult;
    }
    #endregion
    #endregion

    #region Review Type
    #region Review Condition Formula
    /// <summary>
    /// Review-type counterpart of InspectionConditionFormulaPopupClosed, with the same session and
    /// selection handling, but the formula key goes into gcConditionKey of gridReviewTypes.
    /// </summary>
    public Result ReviewConditionFormulaPopupClosed(params object[] val)
    {
      IReviewTypeCollection reviewTypeCollection = (IReviewTypeCollection)CompList.GetByID(m_ReviewTypeCollCompId);

      Result actionResult = Result.Success;
      string targetId = "";

      if (VContext.Session[SessionPopupSource] != null)
      {
        targetId = (string)VContext.Session[SessionPopupSource];
        VContext.Session.Remove(SessionPopupSource);
      }
      if (val != null && val.Length > 0 && val[0] is GridState)
      {
        GridState grid = val[0] as GridState;
        if (grid != null && grid.SelectedKey != null)
        {
          // get the formula key from the UDS - OverrideConditionFormula
          int formulaKey = int.Parse(grid.SelectedKey.ToString());
          if (targetId != null && formulaKey > 1)
          {
            // set the display name for the control
            SetControlValue(targetId, grid.SelectedRows[0].Cells["dispName"].Value);
            GridState conditionsGrid = FindGridState("gridReviewTypes");
            if (conditionsGrid != null)
            {
              conditionsGrid.SetCellValue(GridState.EditorRecordKey, conditionsGrid.Columns["gcConditionKey"], formulaKey);
            }
          }
        }
      }
      return Result.Success;
    }

    public Result OnReviewConditionRule()
    {
      // Session flag to tell us which field to write back to when the popup closes.
      Result actionResult = Result.Success;
      VContext.Session[SessionPopupSource] = VContext.SourceID;

      // Uses the same picker, add-on event and message IDs as OnInspectionConditionRule; only the
      // callback differs, and the callback decides which grid receives the key.
      actionResult = CallChildApplet("Welririx.CDR.Project.ProjFeeSetupCalcIDPopupApplet", new EventDelegate(ReviewConditionFormulaPopupClosed), true, ProjCommon.cApplicationComponent, ConditionType.Event_AddOn, -1, CDRMessage.GetMessageString(CDRMessages.HSP_FORMULAID_POPUP_MESSAGE), CDRMessages.HSP_PROJECT_SELECT_ADDON_CONDITION, CDRMessages.HSP_PROJECT_SELECT_ADDON_FAIL_EVENT, CDRMessages.HSP_PROJECT_COUNT_SELECT_ADDON_EVENT);
      return actionResult;
    }

    #endregion
    #endregion
  }
}
