/*
 * Maintains inspection types and condition types for a project application type from grid edits in
 * this applet, together with the security access group tied to each inspection type. New
 * inspection types come from a grid's added rows. Each is saved in its own transaction along with
 * an access group copied from the application type's inspection prototype group, and is rolled
 * back if that group cannot be made. A companion method reconciles access groups when an
 * inspection type's code changes, deleting, renaming or creating groups by comparing the stored
 * code with the edited one. Condition types are edited row by row and deleted only when no
 * condition or process state status check uses them. A formula popup is opened with the source
 * control ID kept in session, and its close handler reads that ID back to write the chosen
 * formula.
 */
using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;
using Welririx.CDR;
using Welririx.CDR.Project;
using Welririx.CDR.CDRCommonApplet;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CDR.Project
{
	public partial class ProjProcessManagerApplet : CDRCommonApplet.CDRProcessManagerAppletBase
	{
    /// <summary>
    /// Gives the inspection type its own access group at the path built from its application type
    /// name and its code written twice; for application type A and code B that path is
    /// CDR/Project/Application Types/A/Inspection/B/B. When no access ID exists there, the group
    /// behind the A/Inspection/Inspection prototype entry is loaded and copied through
    /// AddTypeAccessGroup. The method returns success when the type is null or already has a group,
    /// and it never reassigns the ref argument.
    /// </summary>
    private Result CreateInspectionTypeAccessGroup(ref IInspectionType InspectionType)
    {
      Result _Result = Result.Success;

      try
      {
        if (InspectionType != null)
        {
          Result lGetAccessIdRslt = Result.Success;
          int iParentAccessId = 0;

          // Load the application type to get needed property values.
          ((IComponent)InspectionType.ApplicationType).LoadByKey();

          //Get the Access Id for the Inspection Type.
          iParentAccessId = CurrentUser.GetAccessId("CDR/Project/Application Types/" + InspectionType.ApplicationType.ApplicationType + "/Inspection/" + InspectionType.Code + "/" + InspectionType.Code,
            ref lGetAccessIdRslt);

          // Zero means no access entry is registered at that path yet, so a group is created only
          // in that case. An existing ID leaves the result as success.
          if (iParentAccessId == 0)
          {
            // Determine the source parent access Id
            int iSourceParentAccessId = CurrentUser.GetAccessId("CDR/Project/Application Types/" + InspectionType.ApplicationType.ApplicationType + "/Inspection/Inspection",
              ref lGetAccessIdRslt);
            // The prototype lookup must succeed and give a positive ID; otherwise nothing is
            // created and the method still returns success.
            if (lGetAccessIdRslt.IsSuccess && iSourceParentAccessId > 0)
            {
              // Get the Access Item
              IAccessItem lAccessItem = (IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
              if (lAccessItem != null)
              {
                // Get the prototype Access Group for Inspection Types
                lAccessItem.AccessId = iSourceParentAccessId;
                ((IComponent)lAccessItem).LoadByKey();
                ((IComponent)lAccessItem.AccessGroup).LoadByKey();

                // Copy from prototype Access Group to new Access Group.
                _Result = AddTypeAccessGroup(lAccessItem.AccessGroup.AccessGroupKey, m_InspTypeSourceAccessGroupKey, InspectionType.Code);
              }
            }
          }
        } // if InspectionType
      }
      catch (Exception exception)
      {
        // The exception is shown and returned as a failure, so the caller rolls the type back.
        OpenErrorBox(exception);
        _Result += new Result((long)ErrorNumberEnum.UnexpectedError, ResultSeverity.Error, exception.Message, exception);
      }
      return _Result;
    }

    /// <summary>
    /// Reconciles an inspection type's access group after an edit by comparing the stored record,
    /// reloaded under the same key, with the edited object. Both the old and the new code paths are
    /// looked up. The number of types in the stored application type that share the old code
    /// decides whether the old group can be renamed or deleted, or must stay. Each step's result is
    /// added onto the return value, and exceptions are shown and added as an unexpected error.
    /// </summary>
    private Result UpdateInspectionTypeAccessGroup(ref IInspectionType InspectionType)
    {
      Result _Result = Result.Success;
      Result lGetAccessIdRslt = Result.Success;

      try
      {
        if (InspectionType != null)
        {
          int iCurrentAccessId = 0;
          int iNewAccessId = 0;
          int iTypeCount = 0;

        // A separate component is loaded from storage so the edited object's new values do not
        // hide the code and application type that are still saved.
        IInspectionType lCurrentInspectionType = (IInspectionType)NewComponent("Welririx.CDR.Project.InspectionType");
          if (lCurrentInspectionType != null)
          {
            lCurrentInspectionType.InspectionTypeKey = InspectionType.InspectionTypeKey;
            ((IComponent)lCurrentInspectionType).LoadByKey();

            // Both lookups share lGetAccessIdRslt by reference, so the result code tested in the
            // unchanged-code branch is whatever these calls left in it.
            iCurrentAccessId = CurrentUser.GetAccessId("CDR/Project/Application Types/" + lCurrentInspectionType.ApplicationType.ApplicationType + "/Inspection/" + lCurrentInspectionType.Code + "/" + lCurrentInspectionType.Code,
              ref lGetAccessIdRslt);
            iNewAccessId = CurrentUser.GetAccessId("CDR/Project/Application Types/" + InspectionType.ApplicationType.ApplicationType + "/Inspection/" + InspectionType.Code + "/" + InspectionType.Code,
              ref lGetAccessIdRslt);

            // Counts the types under the stored application type that have the stored code. A
            // count above one means another type still uses the old group path, so that group is
            // left in place.
            foreach (IInspectionType iInspectionType in lCurrentInspectionType.ApplicationType.InspectionTypes)
            {
              if (iInspectionType.Code.CompareTo(lCurrentInspectionType.Code) == 0)
              {
                iTypeCount += 1;
              }
            }

            // The code was NOT changed.
            if (lCurrentInspectionType.Code.CompareTo(InspectionType.Code) == 0)
            {
              // With the code unchanged, a group is created only when the lookup reported a
              // missing access description and the old path has no ID.
              if (lGetAccessIdRslt.Code == CDRMessages.InspectionTypeAccessDescriptionNotFound)
              {
                if (iCurrentAccessId == 0)
                {
                  int iSourceParentAccessId = CurrentUser.GetAccessId("CDR/Project/Application Types/" + InspectionType.ApplicationType.ApplicationType + "/Inspection/Inspection",
                    ref lGetAccessIdRslt);

                  IAccessItem lAccessItem = (IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
                  if (lAccessItem != null && iSourceParentAccessId > 0)
                  {
                    // Get the prototype Access Group for Inspection Types
                    lAccessItem.AccessId = iSourceParentAccessId;
                    ((IComponent)lAccessItem).LoadByKey();
                    ((IComponent)lAccessItem.AccessGroup).LoadByKey();

                    // Copy from prototype Access Group to new Access Group.
                    _Result += AddTypeAccessGroup(lAccessItem.AccessGroup.AccessGroupKey, m_InspTypeSourceAccessGroupKey, InspectionType.Code);
                  }
                }
              }
            }
            // The code was changed and is the ONLY one with its old code.
            else if (iCurrentAccessId > 0 && iTypeCount == 1)
            {
              // If a group already exists at the new code's path, the old group is removed instead
              // of being renamed onto a path that already has one.
              if (iNewAccessId > 0)
              {
                // Delete the old security access group.
                _Result += DeleteTypeAccessGroup(iCurrentAccessId);
              }
              else
              {
                // Update the security access group with the new Inspection Type code.
                _Result += UpdateTypeAccessGroup(iCurrentAccessId, InspectionType.Code);
              }
            }
            // The code was changed and is NOT the ONLY one with its old code.
            // Or was changed and does not have a security access group set up.
            else if ((iTypeCount > 1) || (iCurrentAccessId <= 0))
            {
              // Nothing is done when the new path already has a group; otherwise one is copied
              // from the prototype, so a shared old group stays with the remaining types.
              if (iNewAccessId <= 0)
              {
                // Create a new access group.
                int iSourceParentAccessId = CurrentUser.GetAccessId("CDR/Project/Application Types/" + InspectionType.ApplicationType.ApplicationType + "/Inspection/Inspection",
                  ref lGetAccessIdRslt);

                // Get the Access Item
                IAccessItem lAccessItem = (IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
                if (lAccessItem != null && iSourceParentAccessId > 0)
                {
                  // Get the prototype Access Group for Inspection Types
                  lAccessItem.AccessId = iSourceParentAccessId;
                  ((IComponent)lAccessItem).LoadByKey();
                  ((IComponent)lAccessItem.AccessGroup).LoadByKey();

                  // Copy from prototype Access Group to new Access Group.
                  _Result += AddTypeAccessGroup(lAccessItem.AccessGroup.AccessGroupKey, m_InspTypeSourceAccessGroupKey, InspectionType.Code);
                }
              }
            }
          } // if lCurrentInspectionType
        } // if InspectionType
      }
      catch (Exception exception)
      {
        OpenErrorBox(exception);
        _Result += new Result((long)ErrorNumberEnum.UnexpectedError, ResultSeverity.Error, exception.Message, exception);
      }
      return _Result;
    }

    /// <summary>
    /// Saves every row added to the inspection types grid as a new inspection type of the
    /// collection's application type. Each row gets a fresh component filled cell by cell from the
    /// column binds, has defaults applied and is checked for duplicates. It is then added with its
    /// access group in one transaction that commits only if both succeed. Once a row fails, later
    /// rows are skipped, and the grid is refreshed after the loop.
    /// </summary>
    public Result OnCreateInspectionType()
    {
      Result oResult = Result.Success;
      // Fee code and description collected from the fee cells; they are declared for the whole
      // call, so they keep their values from one row to the next.
      string txtFeeCode = "";
      string txtFeeDescription = "";
      try 
      { 
        // The collection held in the component list under m_InspTypeCollCompId supplies the
        // application type key and receives each committed type.
        IInspectionTypeCollection oInspTypeColl = (IInspectionTypeCollection)CompList.GetByID(m_InspTypeCollCompId);
        if (oInspTypeColl == null)
        {
          return new Result(CDRMessages.INVALID_COMP_COLL, ResultSeverity.Error, "Could not load Inspection Type Collection from component list.");
        }

        int iAppTypeKey = oInspTypeColl.ApplicationType;
        IInspectionType oInspType = (IInspectionType)ServerApplication.NewComponent("Welririx.CDR.Project.InspectionType", null, CurrentUser);
        if (oInspType != null)
        {
          // Get the Control GRID
          GridState lGridState = (GridState)GetControlValueContaining("gridInspectionTypes");
          // A missing grid, or a grid with no added rows, ends the call with an error result
          // before anything is saved.
          if (lGridState == null || lGridState.AddedRows.Count == 0)
          {
            return new Result(CDRMessages.Get(CDRMessages.EXC_ARGUMENT_EXCEPTION,"Could not find grid or grids added rows in control list"));
          }

          try
          {
            foreach (GridState.GridRow lGridRow in lGridState.AddedRows)
            {
              // Once oResult fails, the remaining rows are still iterated but not processed, and
              // that failure is returned.
              if (oResult.IsSuccess)
              {
                // A new component is created per row, so each row's properties start from a fresh
                // object.
                oInspType = (IInspectionType)ServerApplication.NewComponent("Welririx.CDR.Project.InspectionType", null, CurrentUser);
                if (oResult.IsSuccess)
                {
                  string sBind;
                  foreach (GridState.GridCell lGridCell in lGridRow.Cells)
                  {
                    // Cells are routed by how their column bind ends. Formula, fee and process
                    // state fields go to sub-components, and any other bind is set by name through
                    // SetProperty.
                    sBind = lGridCell.Column.Bind;
                    if (sBind.EndsWith("AddOnConditionFormula.HandlerDisplayName"))
                    {
                      oInspType.AddOnConditionFormula.HandlerDisplayName = (string)lGridCell.Value;
                    }
                    else if (sBind.EndsWith("AddOnConditionFormula.HandlerKey"))
                    {
                      // Key cells are parsed only when non-empty, so a blank key leaves the
                      // component's default. Non-numeric text makes int.Parse throw into the catch
                      // below, which rolls back.
                      if (lGridCell.Value.ToString().Length > 0)
                      {
                        oInspType.AddOnConditionFormula.HandlerKey = int.Parse(lGridCell.Value.ToString());
                      }
                    }
                    else if (sBind == "AddOnProcessState.Code")
                    {
                      oInspType.AddOnProcessState.Code = (string)lGridCell.Value;
                    }
                    else if (sBind.EndsWith("MaximumInspectionFormula.HandlerKey"))
                    {
                      if (lGridCell.Value.ToString().Length > 0)
                      {
                        oInspType.MaximumInspectionFormula.HandlerKey = int.Parse(lGridCell.Value.ToString());
                      }
                    }
                    else if (sBind.EndsWith("MaximumInspectionFormula.HandlerDisplayName"))
                    {
                      oInspType.MaximumInspectionFormula.HandlerDisplayName = (string)lGridCell.Value;
                    }
                    else if (sBind.EndsWith("MaximumInspectionFee.FeeTypeKey"))
                    {
                      if (lGridCell.Value.ToString().Length > 0)
                      {
                        oInspType.MaximumInspectionFee.FeeTypeKey = int.Parse(lGridCell.Value.ToString());
                      }
                    }
                    else if (sBind.EndsWith("MaximumInspectionFee.FeeDescription"))
                    {
                      ((CDRLibrary.FeeType)oInspType.MaximumInspectionFee.FeeLibraryType).FeeDescription = (string)lGridCell.Value;
                      // Kept aside because the fee is looked up later only when both a code and a
                      // description are present.
                      txtFeeDescription = (string)lGridCell.Value;
                    }
                    else if (sBind.EndsWith("MaximumInspectionFee.FeeCode"))
                    {
                      ((CDRLibrary.FeeType)oInspType.MaximumInspectionFee.FeeLibraryType).FeeCode = (string)lGridCell.Value;
                      txtFeeCode = (string)lGridCell.Value;
                    }
                    else if (sBind.EndsWith("AssignmentGroupFormula.HandlerDisplayName"))
                    {
                      oInspType.AssignmentGroupFormula.HandlerDisplayName = (string)lGridCell.Value;
                    }
                    else if (sBind.EndsWith("AssignmentGroupFormula.HandlerKey"))
                    {
                      if (lGridCell.Value.ToString().Length > 0)
                      {
                        oInspType.AssignmentGroupFormula.HandlerKey = int.Parse(lGridCell.Value.ToString());
                      }
                    }
                    else if (sBind.EndsWith("ScheduleConditionFormula.HandlerDisplayName"))
                    {
                      oInspType.ScheduleConditionFormula.HandlerDisplayName = (string)lGridCell.Value;
                    }
                    else if (sBind.EndsWith("ScheduleConditionFormula.HandlerKey"))
                    {
                      if (lGridCell.Value.ToString().Length > 0)
                      {
                        oInspType.ScheduleConditionFormula.HandlerKey = int.Parse(lGridCell.Value.ToString());
                      }
                    }
                    else
                    {
                      oInspType.SetProperty(sBind, lGridCell.Value);
                    }
                  }

                  // A blank display name stores the blank rule key instead of whatever key cell
                  // came in.
                  if (oInspType.AssignmentGroupFormula.HandlerDisplayName.Trim() == "")
                  {
                    oInspType.AssignmentGroupFormula.HandlerKey = Lookup.RULE_Blank_Key;
                  }

                  if (oInspType.ScheduleConditionFormula.HandlerDisplayName.Trim() == "")
                  {
                    oInspType.ScheduleConditionFormula.HandlerKey = Lookup.RULE_Blank_Key;
                  }
                  
                  // The collection's process state key overrides the row's value only when it is
                  // above 1.
                  if (oInspTypeColl.AddOnProcessState > 1)
                  {
                    oInspType.AddOnProcessState.ProcessStateKey = oInspTypeColl.AddOnProcessState;
                  }
                  oInspType.ApplicationType.ApplicationTypeKey = iAppTypeKey;
                  ((IComponent)oInspType.ApplicationType).LoadByKey();

                  // Check for duplicates.
                  oResult = ((IComponent)oInspType).LoadByID();
                  // Any result other than no data found, including an error, is reported as an
                  // existing type and the row is not saved. oResult then holds that LoadByID
                  // result, which decides whether later rows run.
                  if (!oResult.IsNoDataFound)
                  {
                    OpenMessageBox("Inspection type " + oInspType.Code + " with Application type " + oInspType.ApplicationType.ApplicationType + " already exists.");
                  }
                  else
                  { 
                    // A state code is resolved as a state of the same application type; an empty
                    // code clears the state sub-component.
                    if (oInspType.AddOnProcessState.Code.Length > 0)
                    {
                      oInspType.AddOnProcessState.ApplicationType.ApplicationTypeKey = iAppTypeKey;
                      ((IComponent)oInspType.AddOnProcessState.ApplicationType).LoadByKey();
                      ((IReadOnlyComponent)oInspType.AddOnProcessState).Load();
                    }
                    else
                    {
                      ((IReadOnlyComponent)oInspType.AddOnProcessState).Clear();
                    }

                    // The fee library type is set from product family, code and description, with
                    // its key reset to 0 before LoadByID. The fee itself is then loaded by ID.
                    if (txtFeeCode.Length > 0 && txtFeeDescription.Length > 0)
                    {
                      oInspType.MaximumInspectionFee.ApplicationType.ApplicationTypeKey = iAppTypeKey;
                      ((IComponent)oInspType.MaximumInspectionFee.ApplicationType).LoadByKey();
                      oInspType.MaximumInspectionFee.FeeLibraryType.CDRProductFamily = CDRProductFamily.Project;
                      oInspType.MaximumInspectionFee.FeeLibraryType.FeeCode = txtFeeCode;
                      oInspType.MaximumInspectionFee.FeeLibraryType.FeeDescription = txtFeeDescription;
                      oInspType.MaximumInspectionFee.FeeLibraryType.FeeTypeKey = 0;
                      ((IComponent)oInspType.MaximumInspectionFee.FeeLibraryType).LoadByID();
                      ((IComponent)oInspType.MaximumInspectionFee).LoadByID();
                    }

                    // Formulas with no display name are cleared before saving, as is the fee when
                    // either of its text values is missing.
                    if (oInspType.AddOnConditionFormula.HandlerDisplayName.Length == 0)
                    {
                      ((IReadOnlyComponent)oInspType.AddOnConditionFormula).Clear();
                    }

                    if (oInspType.MaximumInspectionFormula.HandlerDisplayName.Length == 0)
                    {
                      ((IReadOnlyComponent)oInspType.MaximumInspectionFormula).Clear();
                    }
                    
                    if (txtFeeCode.Length == 0 || txtFeeDescription.Length == 0)
                    {
                      ((IReadOnlyComponent)oInspType.MaximumInspectionFee).Clear();
                    }

                    // The add and the access group creation run inside one transaction named after
                    // this method, so a failed group rolls back the new type.
                    oResult = ((IComponent)oInspType).BeginTransaction("OnCreateInspectionType");

                    if (oResult.IsSuccess)
                    {
                      oResult = ((IComponent)oInspType).Add();
                    }
                    if (oResult.IsSuccess)
                    {
                      //Add a corresponding Insp types access group based on the Application app level access
                      oResult += CreateInspectionTypeAccessGroup(ref oInspType);
                      if (oResult.IsSuccess)
                      {
                        oResult = ((IComponent)oInspType).CommitTransaction("OnCreateInspectionType");
                        // The type is added to the collection and the applet marked clean only
                        // after the commit succeeds.
                        if (oResult.IsSuccess)
                        {
                          IsClean = true;
                          oInspTypeColl.Add(oInspType);                          
                        }
                      }
                      else
                      {
                        // Rollback the comp if we couldn't create our security group.
                        ((IComponent)oInspType).RollBackTransaction("OnCreateInspectionType");
                      }
                    }
                    else
                    {
                      ((IComponent)oInspType).RollBackTransaction("OnCreateInspectionType");
                    }
                  }
                }
              }
            }

            // Refreshed once after all rows, including when a duplicate or a failure stopped
            // saving.
            lGridState.Refresh(true);
          }
          catch (Exception exc)
          {
            // An exception from any row is shown and rolls back the transaction of the component
            // currently held in oInspType, but oResult keeps its last value.
            OpenErrorBox(exc);
            ((IComponent)oInspType).RollBackTransaction("OnCreateInspectionType");
          }
        }
      }
      catch (Exception exc)
      {
        OpenErrorBox(exc);
      }
      return oResult;
    }

    /// <summary>
    /// Deletes the condition type named by the first deleted key of the condition types grid, but
    /// only when no condition and no process state condition status check refers to it. The usage
    /// checks run in order and stop at the first match or failure. Deletion and commit happen in
    /// one transaction, after which the key is also removed from the cached condition type
    /// collection. An in-use type shows a message and refreshes the grid.
    /// </summary>
    public Result OnDeleteConditionType()
    {
      Result oResult = Result.Success;
      try
      {
        // Get the Control GRID
        GridState lGridState = (GridState)GetControlValueContaining("gridConditionTypes");
        if (lGridState == null || lGridState.DeletedKeys.Count == 0)
        {
          return new Result(CDRMessages.INVALID_COMP_COLL, ResultSeverity.Error, "Could not find grid or grids deleted keys in control list");
        }

        // Only the first deleted key is handled; any further deleted keys in the same request are
        // not processed here.
        int iKey = (int)lGridState.DeletedKeys[0];

        IConditionType oConditionType = (IConditionType)ServerApplication.NewComponent("Welririx.CDR.Project.ConditionType", null, CurrentUser);
        IConditionCollection oConditionCol = (IConditionCollection)ServerApplication.NewComponent("Welririx.CDR.Project.ConditionCollection", null, CurrentUser);
        IProcessStateConditionStatusCheckCollection oProcessStateConditionStatusColl = (IProcessStateConditionStatusCheckCollection)ServerApplication.NewComponent("Welririx.CDR.Project.ProcessStateConditionStatusCheckCollection", null, CurrentUser);

        bool bInUse = false;
        if (oConditionType != null && oConditionCol != null && oProcessStateConditionStatusColl != null)
        {
          oConditionType.ConditionTypeKey = iKey;

          // Loading by key confirms the type exists before its usage is checked; otherwise the
          // not-found message is shown.
          oResult = ((IComponent)oConditionType).LoadByKey();
          if (oResult.IsSuccess && oResult != Result.NoDataFound)
          {
            oConditionCol.ConditionType = oConditionType.ConditionTypeKey;

            oResult = ((IReadOnlyComponent)oConditionCol).Load();
            // Any loaded condition of this type marks it in use. The status check collection is
            // tried only when none exist and the load succeeded.
            if (oResult.IsSuccess && !oResult.IsNoDataFound)
            {
              bInUse = true;
            }
            else
            {
              if (oResult.IsSuccess)
              {
                oProcessStateConditionStatusColl.ConditionType = oConditionType.ConditionTypeKey;

                oResult = ((IReadOnlyComponent)oProcessStateConditionStatusColl).Load();
                if (oResult.IsSuccess && !oResult.IsNoDataFound)
                {
                  bInUse = true;
                }
              }
            }

            // A failed usage load also blocks deletion, and its result is returned without a
            // message.
            if (!bInUse && oResult.IsSuccess)
            {
              oResult = ((IComponent)oConditionType).BeginTransaction();
              if (oResult.IsSuccess)
              {
                try
                {
                  // Delete the comp.
                  oResult = ((IComponent)oConditionType).Delete();
                  if (oResult.IsSuccess)
                  {
                    // The cached collection loses the key only after the commit succeeds, and
                    // RemoveByKey's result becomes the return value.
                    oResult = ((IComponent)oConditionType).CommitTransaction();

                    IConditionTypeCollection oCondTypeColl = (IConditionTypeCollection)CompList.GetByID(m_ConditionTypeCollCompId);
                    if (oResult.IsSuccess && oCondTypeColl != null)
                    {
                      IsClean = true;
                      oResult = oCondTypeColl.RemoveByKey(iKey);
                    }
                  }
                  else
                  {
                    ((IComponent)oConditionType).RollBackTransaction();
                  }
                }
                catch (Exception exc)
                {
                  ((IComponent)oConditionType).RollBackTransaction();
                  OpenErrorBox(exc);
                }
              }
            }
            else if (bInUse)
            {
              OpenMessageBox(oConditionType.Code + " is In Use.");
              lGridState.Refresh(true);
            }
          }
          else
          {
            OpenMessageBox("Couldn't find the selected condition type or condition in the system.");
          }
        }
      }
      catch (Exception exc)
      {
        OpenErrorBox(exc);
      }
      return oResult;
    }

		/// <summary>
		/// Callback run when the popup opened by OnConditionFormulaRule closes. It takes the source
		/// control ID saved in session and removes it so a later popup does not reuse it. When the
		/// popup passes back a grid whose selected key is above 1, it writes the selected row's
		/// dispName into that control and the key into the gcConditionKey cell of the condition
		/// grid's editor record. It always returns success.
		/// </summary>
		public Result ConditionFormulaPopupClosed(params object[] val)
		{
        Result lResult = Result.Success;
        string lControlRealID = "";
        IConditionTypeCollection lCondCol = (IConditionTypeCollection)CompList.GetByID(m_ConditionTypeCollCompId);

        if (VContext.Session[SessionPopupSource] != null)
        {
          lControlRealID = (string)VContext.Session[SessionPopupSource];
          VContext.Session.Remove(SessionPopupSource);
        }

			if ((val != null) && (val.Length > 0) && (val[0] is GridState))
			{
				GridState tempGrid = val[0] as GridState;

				if ((tempGrid != null) && (tempGrid.SelectedKey != null))
				{
					// Keys of 1 or less, for example 1 or 0, change nothing, and a non-numeric key
					// makes int.Parse throw.
					int Key = int.Parse(tempGrid.SelectedKey.ToString());

					if (lControlRealID != null && Key > 1)
					{
						SetControlValue(lControlRealID, tempGrid.SelectedRows[0].Cells["dispName"].Value);

						GridState lConditionGrid = FindGridState("gridConditionTypes");
						if (lConditionGrid != null)
						{
							lConditionGrid.SetCellValue("_EDITOR_RECORD_", lConditionGrid.Columns["gcConditionKey"], Key);
						}
					} // if lControlRealID != null
				} // if tempGrid != null
			} // if val.Length>0

			return Result.Success;
		} // ConditionFormulaPopupClosed

		/// <summary>
		/// Records the triggering control's ID in session under SessionPopupSource, then opens
		/// ProjFeeSetupCalcIDPopupApplet as a child applet with ConditionFormulaPopupClosed as its
		/// callback. The positional arguments are passed through as they stand, and the child
		/// call's result is returned.
		/// </summary>
		public Result OnConditionFormulaRule()
		{
			Result _Result = Result.Success;

          // Must be set before the child applet is called, because the callback reads this entry
          // to know where to write the chosen formula, then removes it.
          VContext.Session[SessionPopupSource] = VContext.SourceID;

          _Result = CallChildApplet("Welririx.CDR.Project.ProjFeeSetupCalcIDPopupApplet", new EventDelegate(ConditionFormulaPopupClosed), new object[] {
          true,
          "Welririx.CDR.Project.ProjectApplication",
          "AddOnCondition",
          -1,
          "Formula Popup",
          CDRMessages.COLUMN_ADD_ON_CONDITION_FORMULA_RULE,
          CDRMessages.EDITOR_ADD_ON_CONDITION_FORMULA_RULE,
          CDRMessages.EDITOR_ADD_ON_CONDITION_FORMULA_RULE_TITLE_ADD
          });

			return _Result;
		} // OnConditionFormulaRule

		/// <summary>
		/// Saves every updated row of the condition types grid. For each row a fresh condition type
		/// is keyed by the row's gcKey and loaded. It is then overwritten with the row's
		/// description and cell values, has its add-on formula and process state resolved or
		/// cleared, and is updated in its own transaction. After the loop, the cached condition
		/// type collection is reloaded and the grid refreshed.
		/// </summary>
		public Result OnEditConditionType()
		{
			Result _Result = Result.Success;

			try 
			{	
				IConditionTypeCollection oCondTypeCol = (IConditionTypeCollection)CompList.GetByID(m_ConditionTypeCollCompId);
				if (oCondTypeCol==null) 
				{
					return new Result(CDRMessages.INVALID_COMP_COLL, ResultSeverity.Error, "Could not load Condition Type Collection from component list.");  
				}
				
				int iAppTypeKey = oCondTypeCol.ApplicationType;
				IConditionType oConditionType = (IConditionType)ServerApplication.NewComponent("Welririx.CDR.Project.ConditionType", null, CurrentUser);

				if (oConditionType != null) 
				{
					// Get the Control GRID
					GridState lGridState = (GridState)GetControlValueContaining("gridConditionTypes");
					if (lGridState == null || lGridState.UpdatedRows.Count == 0)
					{
						return new Result(CDRMessages.INVALID_COMP_COLL, ResultSeverity.Error, "Could not find grid or updated rows in control list");
					}

					try
					{
					  bool Clearhandler = false;
						foreach (GridState.GridRow lGridRow in lGridState.UpdatedRows)
						{
							// Reset per row so one row's blank formula does not clear the next row's.
							Clearhandler = false;
							if (_Result.IsSuccess)
							{
								oConditionType = (IConditionType) ServerApplication.NewComponent("Welririx.CDR.Project.ConditionType", null, CurrentUser);
								if (_Result.IsSuccess)
								{
									// gcKey holds the stored key; int.Parse throws on an empty or
									// non-numeric cell.
									int oldConditionTypeKey =  int.Parse(lGridRow.Cells["gcKey"].Value.ToString());
									
									oConditionType.Code = lGridRow.Cells["gcType"].Value.ToString();
									if (lGridRow.Cells["gcProcessStateKey"].Value.ToString().Length > 0)
									{
										oConditionType.AddOnProcessState.ProcessStateKey = int.Parse(lGridRow.Cells["gcProcessStateKey"].Value.ToString());
									}
									oConditionType.ApplicationType.ApplicationTypeKey = iAppTypeKey;
									((IComponent)oConditionType.ApplicationType).LoadByKey();
									
									// Load the condition on the key prior to losing it.
									_Result = ((IComponent)oConditionType).LoadByID();
									// The row's key then replaces whatever LoadByID found, and
									// LoadByKey reloads the stored record; the LoadByID result is
									// overwritten and does not stop the row.
									oConditionType.ConditionTypeKey = oldConditionTypeKey;
									
									_Result = ((IComponent)oConditionType).LoadByKey();
									// A failed key load skips the row without a message, but that
									// failure stops processing of every later row.
									if (_Result.IsSuccess)
									{
										oConditionType.Description = lGridRow.Cells["gcDescription"].Value.ToString();
   
										foreach (GridState.GridCell lGridCell in lGridRow.Cells)
										{
											string sBind = lGridCell.Column.Bind;
											// Any bind ending in HandlerDisplayName sets the
											// add-on condition formula; a blank value instead
											// flags the handler to be cleared after all cells are
											// read.
											if (sBind.EndsWith("HandlerDisplayName"))  // Only 1 has a comp (handler).
											{
											  if(lGridCell.Value.ToString().Trim()!="")
											  oConditionType.AddOnConditionFormula.HandlerDisplayName = (string)lGridCell.Value;
											  else{Clearhandler = true;}
											}
											else if (sBind.EndsWith("HandlerKey"))
											{
												// Handler keys are parsed only from non-empty cells,
												// so a blank key keeps the loaded one.
												if (lGridCell.Value.ToString().Length > 0)
												{
													oConditionType.AddOnConditionFormula.HandlerKey = int.Parse(lGridCell.Value.ToString());
												}
											}
											else if (sBind == "AddOnProcessState.Code")
											{
												// An empty state code sets the blank state key and drops the loaded code,
												// which the ProcessStateKey cell below then leaves
												// alone.
												if (string.IsNullOrEmpty(lGridCell.Value.ToString().Trim()))
												{
													oConditionType.AddOnProcessState.ProcessStateKey = Lookup.PROCESSSTATE_Blank_Key;
													oConditionType.AddOnProcessState.Code = "";
												}
												else
												{
													oConditionType.AddOnProcessState.Code = (string)lGridCell.Value;
												}
											}
											else if (sBind.EndsWith("AddOnProcessState.ProcessStateKey"))  // Only 1 has a comp (state).
											{
												if (oConditionType.AddOnProcessState.ProcessStateKey != Lookup.PROCESSSTATE_Blank_Key && lGridCell.Value.ToString().Length > 0)
												{
													oConditionType.AddOnProcessState.ProcessStateKey = int.Parse(lGridCell.Value.ToString());
												}
											}
											else
											{
												oConditionType.SetProperty(sBind, lGridCell.Value);
											}
										}

										// Clearing after the loop also discards any handler key
										// set by a later cell.
										if (Clearhandler) { ((IReadOnlyComponent)oConditionType.AddOnConditionFormula).Clear(); }

										//Handle Blank Process State.
										if (oConditionType.AddOnProcessState.Code.Length > 0)
										{
											// A non-empty code is resolved as a state of the same
											// application type. An empty code, such as one blanked
											// by the AddOnProcessState.Code cell, clears the
											// state.
											oConditionType.AddOnProcessState.ApplicationType.ApplicationTypeKey = iAppTypeKey;
											((IComponent)oConditionType.AddOnProcessState.ApplicationType).LoadByKey();
											((IReadOnlyComponent)oConditionType.AddOnProcessState).Load();
										}
										else
										{
											((IReadOnlyComponent)oConditionType.AddOnProcessState).Clear();
										}
										
										// Each row commits on its own, so rows saved before a
										// failure stay saved. A failing row is rolled back and its
										// result description shown.
										_Result = ((IComponent)oConditionType).BeginTransaction();
										if (_Result.IsSuccess)
										{
											_Result = ((IComponent)oConditionType).Update();
										}
										if (_Result.IsSuccess)
										{
											IsClean = true;
											_Result = ((IComponent)oConditionType).CommitTransaction();
										}
										else
										{
											((IComponent)oConditionType).RollBackTransaction();
											OpenMessageBox(_Result.Description);
										}
									} // if loadbykey
								} // if oConditionType
							} // if _Result
						} // foreach updated row

						// Reloading the cached collection picks up the saved rows, and this result
						// replaces any row's result as the return value.
						_Result = ((IReadOnlyComponent)oCondTypeCol).Load();

						lGridState.Refresh(true);
					} // try
					catch(Exception exc)
					{
						// Exceptions roll back the last component assigned to oConditionType; rows
						// committed earlier are not undone.
						OpenErrorBox(exc);
						((IComponent)oConditionType).RollBackTransaction();
					} // catch
				} // if oConditionType != null
			} // try
			catch(Exception exc)
			{
				OpenErrorBox(exc);
			} // catch

			return _Result;
		} // OnEditConditionType
	} // Class ProjProcessManagerApplet
} // Namespace Welririx.CDR.Project
