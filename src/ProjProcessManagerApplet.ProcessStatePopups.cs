/*
 * Validates inspection and review status-check rows and application-type milestone rows, and opens
 * child applets and search windows whose close callbacks write the user's pick back into the page.
 * Each opener stores the calling control's ID in VContext.Session under SessionPopupSource before
 * the popup opens. The matching *Closed callback reads that entry, removes it, and passes the
 * selection to SetControlValue, so an opener must run before its callback. Business components are
 * fetched from CompList by stored IDs such as m_ProjProcessState and m_AppTypeCompId. Validation
 * messages are attached to names of the form "gridKey!columnId", where GetGridName resolves
 * gridKey from VContext.ControlValues.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Welririx.CDR.CDRCommonApplet;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.Core.Business;
using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Project
{
  public partial class ProjProcessManagerApplet : CDRProcessManagerAppletBase
	{
    /// <summary>
    /// Checks an inspection status check in three gated steps: the inspection type, then the
    /// inspection result code, then duplicates among oStatusCheck's existing inspection checks. A
    /// later step runs only while the result is a success and not NoDataFound, so the first failure
    /// decides the returned Result. bAdd is true for a new row and false when an existing row is
    /// being edited.
    /// </summary>
    private Result ValidateInspections(IProcessStateInspectionStatusCheck oInsp, IProcessStateStatusCheck oStatusCheck, bool bAdd)
    {
      Result result = Result.Success;

      if (oInsp.InspectionType != null && oInsp.InspectionType.Code.Length > 0)
      {
        // The block continues only if the server can create an InspectionType component; the
        // variable is then pointed at the check's own inspection type before validation.
        IInspectionType pInspType = (IInspectionType) ServerApplication.NewComponent("Welririx.CDR.Project.InspectionType", null, CurrentUser);

        if (pInspType != null)
        {
          pInspType = oInsp.InspectionType;
          string pGridName = this.GetGridName ("gCheckTypeInspection");
          string pValidationControl = pGridName + "!" + "gcInspectionType";
          // The type is passed by ref, and the instance ValidateInspectionType hands back replaces
          // the check's type only on success. Messages go to the gcInspectionType cell of the
          // gCheckTypeInspection grid.
          result = this.ValidateInspectionType(ref pInspType, oInsp.InspectionType.ApplicationType, true, pValidationControl);

          if (result.IsSuccess)
            oInsp.InspectionType = pInspType;
        }
      }
      if (result.IsSuccess && !result.IsNoDataFound)
      {
        // An empty or null result code is allowed and skips the database lookup.
        if (oInsp.InspectionResult.Code != null && oInsp.InspectionResult.Code.Length > 0)
        {
          result = oInsp.InspectionResult.CheckInDatabase();

          // The failed or NoDataFound result stays in result, so the duplicate scan below is
          // skipped.
          if (result.HasFailed || result.IsNoDataFound)
          {
            string pGridName        = this.GetGridName ("gCheckTypeInspection");
            string pValidationControl = pGridName + "!" + "gcInspectionResult";
            this.SetValidationMessage (pValidationControl, "Invalid value for Inspection Result");
          }
        }
      }

      if (result.IsSuccess && !result.IsNoDataFound)
      {
        foreach (IProcessStateInspectionStatusCheck oInspection in oStatusCheck.ProcessStateInspStatusChecks)
        {
          // When adding, every existing check is compared; when editing, the row whose key equals
          // oInsp's key is the row itself and is skipped.
          if (bAdd || (!bAdd && oInspection.ProcessStateInspectionStatusCheckKey != oInsp.ProcessStateInspectionStatusCheckKey))
          {
            if (oInspection.InspectionType.InspectionTypeKey == oInsp.InspectionType.InspectionTypeKey)
            {
              // Two checks with the same type key match when both result codes are blank, or when
              // the codes are equal ignoring case. For example, a new check with result "pass"
              // matches an existing check with "PASS", and a blank new result matches an existing
              // "" or " ".
              if ((oInsp.InspectionResult.Code.Length == 0 && (oInspection.InspectionResult.Code.Length == 0 || oInspection.InspectionResult.Code.CompareTo(" ") == 0)) ||
                (oInsp.InspectionResult.Code.Length > 0 && oInspection.InspectionResult.Code.ToUpper() == oInsp.InspectionResult.Code.ToUpper()))
              {
                // The first match stops the scan and returns error code 21, with the message
                // placed on the type column.
                result = new Result (21, ResultSeverity.Error, "Found existing Inspection Type and Inspection Result check");
                string sGridName = GetGridName ("gCheckTypeInspection");
                string sValidationControl = sGridName + "!" + "gcInspectionType";
                SetValidationMessage (sValidationControl, "Found existing Inspection Type and Inspection Result check");
                break;
              }
            }
          }
        }
      }

      return (result);
    }

    /// <summary>
    /// Runs the same three gated steps as ValidateInspections for a review status check, using the
    /// gCheckTypeReview grid and its gcReviewType and gcReviewResult columns.
    /// </summary>
    private Result ValidateReviews(IProcessStateReviewStatusCheck oReview, IProcessStateStatusCheck oStatusCheck, bool bAdd)
    {
      Result result = Result.Success;

      if (oReview.ReviewType != null && oReview.ReviewType.Code.Length > 0)
      {
        IReviewType pRevType = (IReviewType) ServerApplication.NewComponent("Welririx.CDR.Project.ReviewType", null, CurrentUser);

        if (pRevType != null)
        {
          pRevType = oReview.ReviewType;
          string pGridName = this.GetGridName ("gCheckTypeReview");
          string pValidationControl = pGridName + "!" + "gcReviewType";
          // The validated review type replaces the check's own type only when validation succeeds.
          result = this.ValidateReviewType(ref pRevType, oReview.ReviewType.ApplicationType, true, pValidationControl);

          if (result.IsSuccess)
            oReview.ReviewType = pRevType;
        }
      }
      if (result.IsSuccess && !result.IsNoDataFound)
      {
        if (oReview.ReviewResult.Code != null && oReview.ReviewResult.Code.Length > 0)
        {
          result = oReview.ReviewResult.CheckInDatabase();

          // A failing or NoDataFound lookup is kept in result, so the duplicate scan is skipped.
          if (result.HasFailed || result.IsNoDataFound)
          {
            string pGridName        = this.GetGridName ("gCheckTypeReview");
            string pValidationControl = pGridName + "!" + "gcReviewResult";
            this.SetValidationMessage (pValidationControl, "Invalid value for Review Result");
          }
        }
      }

      if (result.IsSuccess && !result.IsNoDataFound)
      {
        foreach (IProcessStateReviewStatusCheck oReviewStatusCheck in oStatusCheck.ProcessStateReviewStatusChecks)
        {
          // When editing, the row whose key equals oReview's key is skipped so it does not count
          // as its own duplicate.
          if (bAdd || (!bAdd && oReviewStatusCheck.ProcessStateReviewStatusCheckKey != oReview.ProcessStateReviewStatusCheckKey))
          {
            if (oReviewStatusCheck.ReviewType.ReviewTypeKey == oReview.ReviewType.ReviewTypeKey)
            {
              // Same type key plus both result codes blank (or the existing one " "), or codes
              // equal ignoring case, counts as a duplicate. For example, "ok" and "OK" under one
              // type match.
              if ((oReview.ReviewResult.Code.Length == 0 && (oReviewStatusCheck.ReviewResult.Code.Length == 0 || oReviewStatusCheck.ReviewResult.Code.CompareTo(" ") == 0)) ||
                (oReview.ReviewResult.Code.Length > 0 && oReviewStatusCheck.ReviewResult.Code.ToUpper() == oReview.ReviewResult.Code.ToUpper()))
              {
                result = new Result (21, ResultSeverity.Error, "Found existing Review Type and Review Result check");
                string sGridName = GetGridName ("gCheckTypeReview");
                string sValidationControl = sGridName + "!" + "gcReviewType";
                SetValidationMessage (sValidationControl, "Found existing Review Type and Review Result check");
                break;
              }
            }
          }
        }
      }

      return (result);
    }

    /// <summary>
    /// Switches the check-type view to the selected status check's CheckType, or reports that the
    /// component is missing from CompList.
    /// </summary>
    public void OnStatusCheckOptionSelect()
    {
      IProcessStateStatusCheck pProjProcessStateStatusCheck = (IProcessStateStatusCheck)  CompList.GetByID(m_ProjProcessStateStatusCheck);

      if (pProjProcessStateStatusCheck != null)
        this.CheckTypeSwap (pProjProcessStateStatusCheck.CheckType);
      else
        this.OpenMessageBox ("Unable to retreive ProcessStateStatusCheck from CompList.");
      // The flag is set whether or not the lookup succeeded.
      PerformToWindow = true;  
    }

    /// <summary>
    /// Opens the fee-description popup with a fresh FeeType component as its argument. Returns the
    /// creation default of Success without opening anything when the component cannot be created.
    /// </summary>
    public Result OnFeeTypePopup()
    {
      Result        result     = Result.Success;
      IFeeType      pFeeType = (IFeeType) ServerApplication.NewComponent("Welririx.CDR.Project.FeeType", null, CurrentUser);

      if (pFeeType != null)
      {
        IProcessStateStatusCheck pProjProcessStateStatusCheck = (IProcessStateStatusCheck)  CompList.GetByID(m_ProjProcessStateStatusCheck);

        if (pProjProcessStateStatusCheck != null)
        {
          // When the edited status check is found, the fee type is given the application type key
          // of that check's process state before it is handed to the popup.
          pFeeType.ApplicationType.ApplicationTypeKey = pProjProcessStateStatusCheck.ProcessState.ApplicationType.ApplicationTypeKey;
        }
        // Records the calling control so popup callbacks can find it.
        VContext.Session[SessionPopupSource] = VContext.SourceID;
        result = CallChildApplet ("Welririx.CDR.Project.ProjFeeDescPopupApplet", new EventDelegate (FeeTypePopupClosed), pFeeType);
      }
      return (result);
    }

    /// <summary>
    /// Copies the fee key, description and code from each selected popup row into the editor row of
    /// the gCheckTypeFee grid. Cells are matched by their Bind path, and if several rows are
    /// selected, later rows overwrite earlier ones. Always returns Success.
    /// </summary>
    public Result   FeeTypePopupClosed(params object[] val)
    {
      GridState pGridState = FindGridState("gCheckTypeFee"); 

      if (val != null && val.Length > 0)
      {
        if (val[0] is GridState)
        {
          GridState pTagGrid = val[0] as GridState;

          if(pTagGrid != null && pTagGrid.SelectedRows.Count > 0)
          {
            foreach(GridState.GridRow tagRow in pTagGrid.SelectedRows)
            {
              foreach(GridState.GridCell tagCell in tagRow.Cells)
              {   
                if (tagCell.Column.ID != null)
                {
                            if(tagCell.Column.Bind.CompareTo("FeeType.FeeTypeKey")==0)
                            {
                                // int.Parse throws if the cell does not hold an integer; keys of 1
                                // or less are not copied.
                                int tagCellValue = int.Parse(tagCell.Value.ToString());
                                if(tagCellValue>1)
                                    {
                                        if(pGridState!=null)
                                        {
                                            // "_EDITOR_RECORD_" names the grid row being edited,
                                            // so only that row is written.
                                            pGridState.SetCellValue("_EDITOR_RECORD_", pGridState.Columns["gcFeeTypeKey"], tagCellValue);
                                        }
                                    }
                            }
                            else if(tagCell.Column.Bind.CompareTo("FeeType.FeeLibraryType.FeeDescription") == 0)
                            {
                                string tagCellValue = tagCell.Value.ToString();
                                if(tagCellValue!=null)
                                    {
                                        if(pGridState!=null)
                                            pGridState.SetCellValue("_EDITOR_RECORD_", pGridState.Columns["gcFeeType"], tagCellValue);
                                    }
                            }
                            else if(tagCell.Column.Bind.CompareTo("FeeType.FeeLibraryType.FeeCode") == 0)
                            {
                                string tagCellValue = tagCell.Value.ToString();
                                if(tagCellValue!=null)
                                {
                                    if(pGridState!=null)
                                        pGridState.SetCellValue("_EDITOR_RECORD_", pGridState.Columns["gcFeeCode"], tagCellValue);
                                }
                            }
                }
              }
            }
          }
        }
      }

      return Result.Success;
    }

    /// <summary>
    /// Returns the first ControlValues entry, in enumeration order, whose key equals sGridID or
    /// contains "_" + sGridID and whose value's runtime type name is exactly GridState; returns
    /// null when none match.
    /// </summary>
    private GridState FindGridState(string sGridID)
    {
      string sGridID2 = "_" + sGridID;
      foreach (DictionaryEntry de in VContext.ControlValues)
      {
        // For example, with sGridID "gCheckTypeFee", a key such as "ctl_gCheckTypeFee" matches
        // through the "_gCheckTypeFee" substring.
        if (de.Key.ToString() == sGridID || 
          de.Key.ToString().IndexOf(sGridID2) != -1)
          if (de.Value.GetType().FullName == "Welririx.UI.Web.Controls.GridState")
            return (GridState) de.Value;
      }
      return null;
    }

    /// <summary>
    /// Opens a generic search over FeeGroup, keyed on FeeGroup.Code, with FeeGroupPopupClosed as
    /// the callback.
    /// </summary>
    public void OnFeeGroupPopup()
    {
      VContext.Session[SessionPopupSource] = VContext.SourceID;
      OpenGenericSearchWindow (new EventDelegate (FeeGroupPopupClosed), true, true, "Welririx.CDR.FeeGroup", "FeeGroup.Code");
    }

    /// <summary>
    /// Writes the selected fee group key into the control recorded by OnFeeGroupPopup. When nothing
    /// was selected the session entry is left in place, and Success is returned either way.
    /// </summary>
    public Result FeeGroupPopupClosed(params object[] val)
    { 
      if (val != null && val.Length > 0)
      {
        if (val[0] is GridState)
        {
          GridState pTagGrid = val[0] as GridState;
          if (pTagGrid != null)          
          {
            string pConId = "";
            pConId = (pTagGrid.SelectedKey == null) ? null : pTagGrid.SelectedKey.ToString();
            if (pConId !=null )   
            {
              // The entry is removed before the value is set, so one selection is delivered to one
              // control.
              string sSourceID = (string) VContext.Session [SessionPopupSource];
              VContext.Session.Remove (SessionPopupSource);
              SetControlValue (sSourceID, pConId);
            }
          }
        }
      }
      return Result.Success;
    }


    /// <summary>
    /// Returns the first key in VContext.ControlValues that ends with sName, or "" when none does.
    /// In that case callers build control names such as "!gcType".
    /// </summary>
    private string GetGridName(string sName)
    {
      string pGridName = "";
      string pKey = "";

      //if ControlValues(containing the 
      //key and control value pairs ) is not null continue
      IDictionaryEnumerator enumerator = VContext.ControlValues.GetEnumerator();
      if (enumerator != null)
      {
        while (enumerator.MoveNext()) //loop through controlvalues
        {
          //Get the key from the control value pairs
          pKey = enumerator.Key.ToString();

          if (pKey.EndsWith(sName))
          {
            pGridName = pKey;
            break;
          }
        }
      }
      return pGridName;
    }

    #region AP Type Initial check

    /// <summary>
    /// Returns true when the application-type row from m_ApProcessState is flagged as initial, but
    /// its application type already has a different initial milestone. In that case it also posts a
    /// message and clears the row's initial flag.
    /// </summary>
    private bool OnProjApTypeIsInitialCheck()
    {
      Result result = Result.Success;
      bool bIsDuplicate = false;

      //Validation name
      string pGridName = GetGridName ("gApplicationTypes");
      string pValidationControl = pGridName + "!" + "gcType";

      // oApplProc is the milestone being edited and oAppltypeProc is the application-type row
      // under it; both come from CompList.
      IApplicationProcessState oApplProc		= (IApplicationProcessState)	CompList.GetByID (m_ProjProcessState);
      IApplicationProcessState oAppltypeProc  = (IApplicationProcessState)	CompList.GetByID (m_ApProcessState);

      // The check runs only when the edited milestone has a code that is neither empty nor a
      // single space.
      if (oApplProc != null && oApplProc.Code.Length > 0 && oApplProc.Code.CompareTo(" ") != 0)
      {
        if (oAppltypeProc != null)
        {
          IApplicationType pApplType = (IApplicationType) NewComponent (ApplicationTypeMoniker, CurrentUser);
          if (pApplType != null)
          {
            pApplType.ApplicationTypeKey = oAppltypeProc.ApplicationType.ApplicationTypeKey;
            // Keys of 1 or less are treated as no application type, and the check is skipped.
            if (pApplType.ApplicationTypeKey > 1)
            {

              if (oAppltypeProc.IsInitialProcessState)
              {
                result = pApplType.LoadByKey();
                if (result.IsSuccess)
                {
                  string pInitPSCode = "";
                  // CheckInitialState reports whether an initial state exists and fills
                  // pInitPSCode with its code. When that code equals the row's own code, the row
                  // is the existing initial state and is not a duplicate.
                  bool pStatus = pApplType.CheckInitialState(ref pInitPSCode);
                  if (pStatus && pInitPSCode.CompareTo(oAppltypeProc.Code) != 0)
                  {
                    SetValidationMessage (pValidationControl, "Another milestone is already an initial state for this Application Type");
                    // The flag is cleared on the CompList component itself, so the change remains
                    // visible after this method returns.
                    oAppltypeProc.IsInitialProcessState = false;
                    bIsDuplicate = true;
                  }
                }
              }
            }
          }
        }
      }
      return bIsDuplicate;
    }

    /// <summary>
    /// Returns true when oApProcState may be saved. The checks run in order: the application type exists, it
    /// is not already listed, and it does not create a second initial milestone. Each check runs
    /// only if the earlier ones passed.
    /// </summary>
    private bool CheckBeforeAddOrUpdate(IApplicationProcessState oApProcState, bool bUpdate)
    {
      //Validation name
      string pGridName = GetGridName ("gApplicationTypes");
      string pValidationControl = pGridName + "!" + "gcType";
      bool bValid = true;
      Result	result = Result.Success;

      if (oApProcState != null)
      {
        // The type is looked up only when its code is non-empty. Only NoDataFound marks the row
        // invalid; other load results let it pass.
        if (oApProcState.ApplicationType.ApplicationType.Length > 0)
        {
          result = oApProcState.ApplicationType.LoadByID();
          if (result.IsNoDataFound) 
          {
            SetValidationMessage (pValidationControl, "Invalid value for Application Type");
            bValid = false;
          }
        }
      }

      if (bValid)
      {
        IApplicationProcessState oApplProc = (IApplicationProcessState) CompList.GetByID (m_ProjProcessState);

        if (oApplProc != null)
        {
          // Scans the application-type rows of the edited milestone. The scan stops at the first
          // row with the same application type key; on update, if that row has the same process
          // state key, it is the record itself and is accepted.
          foreach (IApplicationProcessState oAP in oApplProc.ApplicationType.ApplicationProcessStates)
          {
            if (oAP.ApplicationType.ApplicationTypeKey == oApProcState.ApplicationType.ApplicationTypeKey)
            {
              if (bUpdate)
              {
                if (oAP.ProcessStateKey == oApProcState.ProcessStateKey)
                {
                  break;
                }
                else
                {
                  SetValidationMessage (pValidationControl, "Found existing Application Type");
                  bValid = false;
                  break;
                }
              }
              else
              {
                SetValidationMessage (pValidationControl, "Found existing Application Type");
                bValid = false;
                break;
              }
            }
          }
        }
      }

      if (bValid)
      {
        // This last step reads the row from CompList by m_ApProcessState rather than from
        // oApProcState, and it may clear that row's initial flag.
        bValid = !OnProjApTypeIsInitialCheck();
      }

      return bValid;

    }
    #endregion

	/// <summary>
	/// Delegates to ProcessStatePopup.
	/// </summary>
	public void OnApTypePopup()
	{
		this.ProcessStatePopup();
	}

		/// <summary>
		/// Called when the user clicks the process state popup. Calls the process state popup applet for selecting 
		/// milestones.
		/// </summary>
		public Result OnProcessDefultMileStone()
		{
			Result result = Result.Success;
			// args[0] is always true; args[1] holds the application type key and stays null when
			// the components are not found.
			object[] args = new object[2];

			args[0] = true;

			IApplicationType pNewApplType = (IApplicationType) CompList.GetByID (m_AppTypeCompId);
			IApplicationProcessState pNewAC = (IApplicationProcessState) CompList.GetByID (m_ProjProcessState);

			// When both components exist, the application type takes the edited milestone's key
			// and is reloaded; the LoadByKey result is not checked.
			if (pNewAC != null)
				if (pNewApplType != null)
				{
					pNewApplType.ApplicationTypeKey = pNewAC.ApplicationType.ApplicationTypeKey;
					args[1] = pNewApplType.ApplicationTypeKey;

					pNewApplType.LoadByKey();

					pNewApplType.ApplicationProcessStates.ApplicationType = pNewAC.ApplicationType.ApplicationTypeKey;
				}

			// The source is recorded even when no case below opens a popup.
			VContext.Session[SessionPopupSource] = VContext.SourceID;

			string pStateValue = (string)GetStateValue("PROCESSSTATE");

			// Every case opens the same popup applet and differs only in the callback that
			// receives the selection. Any other non-null state value opens nothing and returns
			// Success.
			switch(pStateValue)
			{
				case "Inspections":
					result = CallChildApplet ("Welririx.CDR.Project.ProjProcessStatePopupApplet", new EventDelegate(InspectionAddOnPopupClosed), args);
					break;
				case "Reviews":
					result = CallChildApplet ("Welririx.CDR.Project.ProjProcessStatePopupApplet", new EventDelegate(ReviewAddOnPopupClosed), args);
					break;
				case "Conditions":
					result = CallChildApplet ("Welririx.CDR.Project.ProjProcessStatePopupApplet", new EventDelegate(ConditionAddOnPopupClosed), args);
					break;
				case "Fees":
					result = CallChildApplet ("Welririx.CDR.Project.ProjProcessStatePopupApplet", new EventDelegate(FeeAddOnPopupClosed), args);
					break;
				case "Licenses":
					result = CallChildApplet ("Welririx.CDR.Project.ProjProcessStatePopupApplet", new EventDelegate(ContractorLicenseAddOnPopupClosed), args);
					break;
				// A case label must be a constant, so m_DetailsGroupNodeDisplayText is a const
				// string.
				case m_DetailsGroupNodeDisplayText:
					result = CallChildApplet ("Welririx.CDR.Project.ProjProcessStatePopupApplet", new EventDelegate(DetailsAddOnPopupClosed), args);
					break;

				// This case checks only pNewAC, so a missing application type component would be
				// dereferenced here.
				case null:
					if (pNewAC != null)
					{
						pNewApplType.ApplicationTypeKey = pNewAC.ApplicationType.ApplicationTypeKey;
						args[1] = pNewApplType.ApplicationTypeKey;

						pNewApplType.LoadByKey();

						pNewApplType.ApplicationProcessStates.ApplicationType = pNewAC.ApplicationType.ApplicationTypeKey;
					}
					result = CallChildApplet ("Welririx.CDR.Project.ProjProcessStatePopupApplet", new EventDelegate(ProcessStatePopupClosed), args);
					break;
			}  

			return result;
		}

		/// <summary>
		/// This method opens the popup applet for process state when the user clicks the ProcessState option button. 
		/// ProcessState or AP State (e.g. inspections, reviews).
		/// </summary>
		/// <returns> Returns a message code specifying the result of the applet execution. This message informs about
		/// the successful return of the applet or otherwise. </returns>
		public Result	ProcessStatePopup()
		{
			Result result = Result.Success;
			object[] args = new object[2];

			args[0] = true;

			IApplicationType pNewApplType = (IApplicationType) CompList.GetByID (m_AppTypeCompId);

			if (pNewApplType != null)
			{
				// The application type is loaded only when not already loaded, and args[1] takes
				// its key.
				if (pNewApplType.IsLoaded == false)
					pNewApplType.LoadByKey();

				args[1] = pNewApplType.ApplicationTypeKey;
			}

			VContext.Session[SessionPopupSource] = VContext.SourceID;

			string pStateValue = (string)GetStateValue("PROCESSSTATE");

			// State values other than the listed ones open no popup and return Success, although
			// the session source has already been set.
			switch(pStateValue)
			{
				case "Inspections":
					result = CallChildApplet ("Welririx.CDR.Project.ProjProcessStatePopupApplet", new EventDelegate(InspectionAddOnPopupClosed), args);
					break;
				case "Reviews":
					result = CallChildApplet ("Welririx.CDR.Project.ProjProcessStatePopupApplet", new EventDelegate(ReviewAddOnPopupClosed), args);
					break;
				case "Conditions":
					result = CallChildApplet ("Welririx.CDR.Project.ProjProcessStatePopupApplet", new EventDelegate(ConditionAddOnPopupClosed), args);
					break;
				case "Fees":
					result = CallChildApplet ("Welririx.CDR.Project.ProjProcessStatePopupApplet", new EventDelegate(FeeAddOnPopupClosed), args);
					break;
				case "Licenses":
					result = CallChildApplet ("Welririx.CDR.Project.ProjProcessStatePopupApplet", new EventDelegate(ContractorLicenseAddOnPopupClosed), args);
					break;
                        case m_DetailsGroupNodeDisplayText:
                            result = CallChildApplet ("Welririx.CDR.Project.ProjProcessStatePopupApplet", new EventDelegate(DetailsAddOnPopupClosed), args);
                            break;
				case null:

					// With no state value, the key in args[1] is taken from the edited milestone's
					// application type, not the loaded one.
					IApplicationProcessState pNewAC = (IApplicationProcessState) CompList.GetByID (m_ProjProcessState);
					if (pNewAC != null)
					{
						pNewApplType.ApplicationTypeKey = pNewAC.ApplicationType.ApplicationTypeKey;
						args[1] = pNewApplType.ApplicationTypeKey;

						pNewApplType.LoadByKey();

						pNewApplType.ApplicationProcessStates.ApplicationType = pNewAC.ApplicationType.ApplicationTypeKey;
					}
					result = CallChildApplet ("Welririx.CDR.Project.ProjProcessStatePopupApplet", new EventDelegate(ProcessStatePopupClosed), args);
					break;
			}
			return (result);
		}

    /// <summary>
    /// This function gets called when the details AddOnPopupMenu gets closed
    /// 
    /// It will pass the selected process state key to the review type collection, then set the selected key back in the calling control
    /// </summary>
        public Result DetailsAddOnPopupClosed(params object[] info)
        {

          // Runs only when the popup returned a GridState and a calling control was recorded; the
          // session entry is consumed immediately.
          if (info != null && info.Length > 0 && info[0] is GridState
                          && VContext.Session[SessionPopupSource] != null)
          {       
            string sSourceID = (string) VContext.Session [SessionPopupSource];
                    VContext.Session.Remove (SessionPopupSource);
                    GridState pTagGrid = info [0] as GridState;

                    if (pTagGrid != null && pTagGrid.SelectedRows.Count > 0)
          {
                        // The break below leaves only the cell loop, so each selected row is
                        // examined, and the last row with a key above 1 sets AddOnProcessState.
                        foreach(GridState.GridRow tagRow in pTagGrid.SelectedRows)
            {
                            foreach(GridState.GridCell tagCell in tagRow.Cells)
              {   
                if (tagCell.Column.ID != null )
                {
                  if (tagCell.Column.Bind.CompareTo("ApplicationProcessState.ProcessStateKey") == 0)
                  {
                                        // int.Parse throws on a non-integer cell; keys of 1 or
                                        // less are ignored.
                                        int pPSKey = int.Parse(tagCell.Value.ToString());
                                        if (pPSKey > 1)
                    {
                                            IReviewTypeCollection pRTCodeColl = (IReviewTypeCollection) CompList.GetByID (m_ReviewTypeCollCompId);
                                            if (pRTCodeColl == null)
                                                break;

                                            pRTCodeColl.AddOnProcessState = pPSKey;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The selected key is written to the calling control as a string even when no
                    // row updated the collection.
                    if (pTagGrid.SelectedKey != null)
                    {
                        return SetControlValue(sSourceID, Converter.CastToString(pTagGrid.SelectedKey));
                    }
                }
                return Result.Success;
        }

		/// <summary>
		/// This function gets called when inspection AddOnPopupMenu gets closed
		/// 
		/// It will retrieve the inspection code from the grid, then set it back in the calling grid
		/// </summary>
		public Result InspectionAddOnPopupClosed(params object[] info)
		{
			string pInspCode = "";
			// Same guard as the other callbacks; the session source is removed even when no code
			// is found.
			if (info != null && info.Length > 0 && info[0] is GridState
				&& VContext.Session[SessionPopupSource] != null)
			{       
				string sSourceID = (string) VContext.Session [SessionPopupSource];
				VContext.Session.Remove (SessionPopupSource);
				GridState pTagGrid = info [0] as GridState;

				if (pTagGrid != null && pTagGrid.SelectedRows.Count > 0)
				{
					foreach(GridState.GridRow tagRow in pTagGrid.SelectedRows)
					{
						foreach(GridState.GridCell tagCell in tagRow.Cells)
						{   
							if (tagCell.Column.ID != null )
							{
								if (tagCell.Column.Bind.CompareTo("ApplicationProcessState.Code") == 0)
								{
									// Takes the first ApplicationProcessState.Code cell of a row;
									// with several rows selected, the last row's code wins.
									pInspCode = tagCell.Value.ToString();
									break;
								}
							}
						}
					}
				}

				// An empty code leaves the calling control unchanged.
				if (pInspCode != "")
				{
					return SetControlValue(sSourceID, pInspCode);
				}
			}
			return Result.Success;
		}
    
		/// <summary>
		/// This method gets called when we get back from the popup window on Add button Click for ReviewComponent
		/// </summary>
		/// <param name="info"> An object representation of GridState that contains the content of the 
		/// Gridstate. This is used to update the grid. </param>
		public Result ReviewAddOnPopupClosed(params object[] info)
		{
			// Writes the popup's selected key, as a string, into the control that opened the
			// review popup; returns Success when nothing was selected.
			if (info != null && info.Length > 0 && info[0] is GridState
				&& VContext.Session[SessionPopupSource] != null)
			{       
				string sSourceID = (string) VContext.Session [SessionPopupSource];
				VContext.Session.Remove (SessionPopupSource);
				GridState pTagGrid = info[0] as GridState;

				if (pTagGrid != null)
				{
					if (pTagGrid.SelectedKey != null)
						return SetControlValue(sSourceID, Converter.CastToString(pTagGrid.SelectedKey));
				}
			}
			return Result.Success;
		}
    
		/// <summary>
    /// This function gets called when AddOnPopupMenu gets closed
    /// 
    /// It will retrieve the AP state code from the grid, then set it back in the calling grid
    /// </summary>
    public Result ProcessStatePopupClosed(params object[] info)
    {
			if (info != null && info.Length > 0 && info[0] is GridState
				&& VContext.Session[SessionPopupSource] != null)
      {       
        string sSourceID = (string) VContext.Session [SessionPopupSource];
        VContext.Session.Remove (SessionPopupSource);
        GridState pTagGrid = info[0] as GridState;

        // pTagGrid cannot be null here because the guard required info[0] to be a GridState.
        if (pTagGrid.SelectedKey != null)
        {
			return SetControlValue(sSourceID, Converter.CastToString(pTagGrid.SelectedKey));

        }
      }
      return Result.Success;
    }

		/// <summary>
		/// This method gets called when we get back from the popup window on Add button Click for ConditionComponent
		/// </summary>
		/// <param name="info"> An object representation of GridState that contains the content of the 
		/// Gridstate. This is used to update the grid. </param>
		public Result ConditionAddOnPopupClosed(params object[] info)
		{
			// Writes the selected condition key, as a string, into the recorded calling control;
			// returns Success when the guard fails or nothing was selected.
			if (info != null && info.Length > 0 && info[0] is GridState
				&& VContext.Session[SessionPopupSource] != null)
			{       
				string sSourceID = (string) VContext.Session [SessionPopupSource];
				VContext.Session.Remove (SessionPopupSource);
				GridState pTagGrid = info[0] as GridState;

				if (pTagGrid != null )
				{
					if (pTagGrid.SelectedKey != null)
						return SetControlValue(sSourceID, Converter.CastToString(pTagGrid.SelectedKey));
				}
			}
			return Result.Success;
		}

  }
}
