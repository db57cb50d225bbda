/*
 * Drives the fee setup screens of the process manager applet. It decodes tree node IDs into
 * application type and process state keys, loads fee type lists into the shared application type
 * component, and swaps user controls or opens modal windows to show the matching grid or editor.
 * Components are shared between calls through the component list under m_AppTypeCompId, m_FeeType
 * and m_FeeTypeLib, and through state values such as "PROCESSSTATE", "CurrentPage" and
 * "CurrentMode". Popup openers store the current source ID in the session under SessionPopupSource
 * before calling a child applet, and the close handlers read it back to decide which grid or
 * control receives the result. Node IDs ending in the application type suffix lead to the plain
 * grids and editors, and those ending in the process state suffix lead to the milestone variants.
 */
namespace Welririx.CDR.Project {
	using System;
	using System.Collections;
	using System.Web;
	using System.Web.UI;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Events;
	using CDRCommonApplet;

	public partial class ProjProcessManagerApplet : CDRProcessManagerAppletBase {

    /// <summary>
    /// Loads at-cost fee types for the selected tree node into the shared application type
    /// component and swaps the matching grid into "uccTypes". The node ID suffix picks the layout:
    /// an application type node holds only the application type key, and a process state node holds
    /// a process state key and an application type key. If the component is not in the list, or
    /// neither suffix matches, nothing is loaded or swapped.
    /// </summary>
    private void LoadAtCostFeeGrid(string nodeID, out bool bHandled) 
		{
			try 
			{ 
				IApplicationType applicationType = null;
				// The application type component must already be registered under m_AppTypeCompId;
				// this method never creates it.
				applicationType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);
				if (applicationType != null) 
				{
					// Resets the shared component before new keys are set on it, so the load
					// starts from the cleared state and not from the previous node's values.
					applicationType.Clear();
					if (nodeID.EndsWith(m_ApplicationTypeNodeSuffix)) 
					{
						// The key is the text between the prefix and the suffix. For example, with
						// a 7-character prefix and a 4-character suffix, a 12-character node ID
						// gives Substring(7, 1), a one-digit key.
						int applicationTypeKey = int.Parse(nodeID.Substring(m_ATCOSTPREFIX.Length, nodeID.Length - m_ATCOSTPREFIX.Length - m_ApplicationTypeNodeSuffix.Length));
						applicationType.ApplicationTypeKey = applicationTypeKey;
						applicationType.LoadByKey();
						// Fee types are loaded only after the application type has been loaded by
						// its key; this branch never sets AddOnProcessState.
						applicationType.FeeTypes.Load();
						CmdSwapView swapView;
						SwapView("uccTypes", this.PagePath + "/ProjAtCostFeeTypeGrid.ascx", out swapView);
						bHandled = true;
					} 
					else if (nodeID.EndsWith(m_ProcessStateNodeSuffix)) 
					{						
						// Process state node IDs put the process state key between the prefix and
						// the first "*", and the application type key between that "*" and the
						// first "@". For example, "ATCOST_12*345@..." gives process state 12 and
						// application type 345.
						int processStateKey = int.Parse(nodeID.Substring(m_ATCOSTPREFIX.Length, nodeID.IndexOf("*") - m_ATCOSTPREFIX.Length));
						// Continuing the example "ATCOST_12*345@...": the first "*" is at index 9,
						// so the key starts at 10; the first "@" is at 13, so the length is 3 and
						// the text is "345".
						int appTypeKeyStart = nodeID.IndexOf("*") + 1;
						int applicationTypeKeyMS = int.Parse(nodeID.Substring(appTypeKeyStart, nodeID.IndexOf("@")-appTypeKeyStart));
						applicationType.ApplicationTypeKey = applicationTypeKeyMS;
						applicationType.Load();
						// The process state key is placed on the fee type list before it loads;
						// the milestone grid is swapped in only on this branch.
						applicationType.FeeTypes.AddOnProcessState = processStateKey;
						applicationType.FeeTypes.Load();

						CmdSwapView swapView;
						SwapView("uccTypes", this.PagePath + "/ProjAtCostFeeTypeGridMileStone.ascx", out swapView);

						bHandled = true;
					}
				}
			} 
			catch (Exception ex) 
			{
				// Parse and substring errors, such as a missing "*" or "@" (IndexOf gives -1 and
				// the length turns negative) or non-numeric key text, are shown in an error box
				// instead of being thrown to the caller.
				this.OpenErrorBox(ex);
			}
			
			// Reached on every path, so callers always see bHandled as true, including when an
			// error box was shown or no suffix matched.
			bHandled = true;
		}

		/// <summary>
		/// Same flow as the at-cost loader, but key offsets use the regular prefix, and the regular
		/// grid controls are swapped into "uccTypes".
		/// </summary>
		private void LoadRegularFeeGrid(string nodeID, out bool bHandled) {
			
			try 
			{ 
				IApplicationType applicationType = null;
				applicationType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);
				if (applicationType != null) 
				{
					applicationType.Clear();
					if (nodeID.EndsWith(m_ApplicationTypeNodeSuffix)) 
					{
						// The application type key lies between the regular prefix and the
						// application type suffix.
						int applicationTypeKey = int.Parse(nodeID.Substring(m_REGULARPREFIX.Length, nodeID.Length - m_REGULARPREFIX.Length - m_ApplicationTypeNodeSuffix.Length));
						applicationType.ApplicationTypeKey = applicationTypeKey;
						applicationType.LoadByKey();
						applicationType.FeeTypes.Load();
						CmdSwapView swapView;
						SwapView("uccTypes", this.PagePath + "/ProjRegularFeeTypeGrid.ascx", out swapView);
						bHandled = true;
					} 
					else if (nodeID.EndsWith(m_ProcessStateNodeSuffix)) 
					{				
							// Same layout as the at-cost process state node, but the process state
							// key starts after the regular prefix.
							int processStateKey = int.Parse(nodeID.Substring(m_REGULARPREFIX.Length, nodeID.IndexOf("*") - m_REGULARPREFIX.Length));
							// The application type key starts one character after the first "*"
							// and ends at the first "@".
							int appTypeKeyStart = nodeID.IndexOf("*") + 1;
							int applicationTypeKeyMS = int.Parse(nodeID.Substring(appTypeKeyStart, nodeID.IndexOf("@")-appTypeKeyStart));
							applicationType.ApplicationTypeKey = applicationTypeKeyMS;
							applicationType.Load();
							// The process state key is set on the fee type list before Load, as in
							// the at-cost milestone branch.
							applicationType.FeeTypes.AddOnProcessState = processStateKey;
							applicationType.FeeTypes.Load();
							CmdSwapView swapView;
							// The milestone variant of the regular grid is used only for process
							// state nodes.
							SwapView("uccTypes", this.PagePath + "/ProjRegularFeeTypeGridMileStone.ascx", out swapView);
						bHandled = true;
					}
				}
			} 
			catch (Exception ex) 
			{
				// Errors from parsing the node ID or from the loads end up here, and bHandled is
				// still set to true below.
				this.OpenErrorBox(ex);
			}
			
			bHandled = true;
		}

		/// <summary>
		/// Reacts to the minimum balance dropdown by scanning the posted control values for the
		/// first key that ends in "ddMinBalance" and swapping the matching editor into "uccMinBal".
		/// The loop stops at that first match. Values other than the two handled leave the current
		/// view in place.
		/// </summary>
		public void OnFeeMinBalanceSelect() 
		{	
			String objId = null;
			String selectedValue = null;
		

			//Find out what in the dropdown was selcted
			IDictionaryEnumerator enumerator = VContext.ControlValues.GetEnumerator();
			if (enumerator != null) 
			{
				while (enumerator.MoveNext()) 
				{
					objId = enumerator.Key.ToString();
					if (objId.EndsWith("ddMinBalance")) 
					{
						selectedValue = enumerator.Value.ToString();
						// A CompareTo result of 0 means the text is equal; "QtyDecimalValue"
						// selects the quantity editor and "QtyCalculationID" selects the formula
						// editor.
						if (selectedValue.CompareTo("QtyDecimalValue") == 0)
						{
							SwapView("uccMinBal",this.PagePath + "/ProjFeeInitialValueMinBalanceQty.ascx");
						} 
						else if (selectedValue.CompareTo("QtyCalculationID") == 0)
						{
							SwapView("uccMinBal",this.PagePath + "/ProjFeeInitialValueMinBalanceFormula.ascx");
						}
						break;

					}
				}
			}
		}
		
		/// <summary>
		/// Combines the DisableAddOn result into res with +=. The delinquency exempt checkbox is
		/// made visible only when the billing license is present.
		/// </summary>
		private Result InitialLoadInitialDepositFeeSetup(bool bAddOn) {
			Result res = Result.Success;
			res += DisableAddOn();
      if (this.HasCDRBillingLicense)
      {
        // Expects the hosting page to be a ProjFeeInitialDeposit; the checkbox is changed only if
        // a control with that ID is found on it.
        ProjFeeInitialDeposit page = this.Page as ProjFeeInitialDeposit;
        CheckBox cbDelinquencyExempt = (CheckBox)page.FindControl("cbDelinquencyExempt");
        if (cbDelinquencyExempt != null)
          cbDelinquencyExempt.Visible = true;
      }
      return res;
		}

    /// <summary>
    /// Same as the initial deposit setup, but for the additional deposit page type.
    /// </summary>
    private Result InitialLoadAdditionalFeeSetup(bool bAddOn)
    {
      Result res = Result.Success;
      res += DisableAddOn();
      if (this.HasCDRBillingLicense)
      {
        // Expects the hosting page to be a ProjFeeAdditionalDeposit.
        ProjFeeAdditionalDeposit page = this.Page as ProjFeeAdditionalDeposit;
        CheckBox cbDelinquencyExempt = (CheckBox)page.FindControl("cbDelinquencyExempt");
        if (cbDelinquencyExempt != null)
          cbDelinquencyExempt.Visible = true;
      }
      return res;
    }

		/// <summary>
		/// Runs DisableAddOn and then SwapAtCostSetup, and adds both results into the returned
		/// Result.
		/// </summary>
		private Result InitialLoadAtCostFeeSetup(bool bAddOn) {
			Result res = Result.Success;
			res += DisableAddOn();
			res += SwapAtCostSetup();
			return res;
		}

		/// <summary>
		/// Copies the stored fee type's UsedFor value into "ebUsedFor" and swaps in the inspection
		/// or review grid to match. Any other UsedFor value leaves "uccSwapInspectionReview"
		/// unchanged. If no fee type is stored, the method returns Success without doing anything.
		/// </summary>
		public Result SwapAtCostSetup() {
			Result res = Result.Success;
			IFeeType feeType = (IFeeType)CompList.GetByID(m_FeeType);
			if (feeType != null)
			{
				res += SetControlValue("ebUsedFor", feeType.UsedFor);
				if (feeType.UsedFor == FeeTypeUsedFor.Inspection)
				{
					SwapView("uccSwapInspectionReview",this.PagePath + "/ProjFeeAtCostInspectionGrid.ascx");				
				} 
				else if (feeType.UsedFor == FeeTypeUsedFor.Review)
				{
					SwapView("uccSwapInspectionReview",this.PagePath + "/ProjFeeAtCostReviewGrid.ascx");				
				}
			}
			return res;
		}

		#region Popups

		/// <summary>
		/// Opens the inspection type popup for the current application type. The first parameter is
		/// passed as true, and the second is filled with the key after Load. The source ID is saved
		/// in the session so OnFeeInspectionReviewPopupClose can tell which grid opened the popup.
		/// If no application type component is stored, no popup opens and Success is returned.
		/// </summary>
		public Result OnFeeInspectionTypePopup() 
		{
			Result res = Result.Success;
			object[] paramList = {true, null};
			
			IApplicationType applicationType = null;
			applicationType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);
			
			if (applicationType != null) {
				applicationType.Load();
				paramList[1] = applicationType.ApplicationTypeKey;
				VContext.Session[this.SessionPopupSource] = VContext.SourceID; 
				res = CallChildApplet("Welririx.CDR.Project.ProjInspectionTypePopupApplet", new EventDelegate(this.OnFeeInspectionReviewPopupClose), paramList);
			}
			return res;
		}
		
		/// <summary>
		/// Same as the inspection popup, but calls the review type popup applet. Both popups report
		/// back to the same close handler.
		/// </summary>
		public Result OnFeeReviewTypePopup() 
		{
			Result res = Result.Success;
			object[] paramList = {true, null};
			
			IApplicationType applicationType = null;
			applicationType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);

			if (applicationType != null) {
				applicationType.Load();
				paramList[1] = applicationType.ApplicationTypeKey;
				VContext.Session[this.SessionPopupSource] = VContext.SourceID; 
				res = CallChildApplet("Welririx.CDR.Project.ProjReviewTypePopupApplet", new EventDelegate(this.OnFeeInspectionReviewPopupClose), paramList);
			}
			return res;
		}

		/// <summary>
		/// Adds the type picked in the popup to the stored fee type, unless it is already linked.
		/// The session source saved by the opener decides the branch: a parent grid name ending in
		/// "gridFeeTypeInspection" adds an inspection link, and one ending in "gridFeeTypeReview"
		/// adds a review link. A missing GridState, an empty selection or an unmatched grid name
		/// ends with Success and no change.
		/// </summary>
		public Result OnFeeInspectionReviewPopupClose(params object[] val) {
			Result res = Result.Success;
			bool ExistingEntry = false;

			if (val != null && val.Length > 0 && val[0] is GridState) {
				GridState gridStatePopup = val[0] as GridState;

				if (gridStatePopup != null && gridStatePopup.SelectedRows.Count > 0) {
					string parentGridName = (string)VContext.Session[this.SessionPopupSource];

          // SelectedKey is parsed from its text, and keys of 1 or less are ignored. For example, a
          // key of 1 returns Success with no change, while 5 goes on to the duplicate check.
          if (int.Parse(gridStatePopup.SelectedKey.ToString()) > 1)
          {
            if (parentGridName.EndsWith("gridFeeTypeInspection")) { // get the original grid, whether it be a detail or tab
              IFeeType feeType = (IFeeType)CompList.GetByID(m_FeeType);
              if (feeType != null) {
                // check primary key if already exists
                int InspectionTypeKey = (int)gridStatePopup.SelectedKey;

                // Linear scan of the existing links. A match sets ExistingEntry, and the user is
                // told instead of getting a second link with the same key.
                foreach (IFeeInspectionTypeLink inspectionTypeTemp in feeType.InspectionTypes)
                {
                  if (inspectionTypeTemp.InspectionType.InspectionTypeKey == InspectionTypeKey)
                  {
                    ExistingEntry = true;
                    break;
                  }
                }

                if (!ExistingEntry)
                {
                  // The new link is added to the fee type's collection before its key is set; the
                  // grid state is then found by partial ID and refreshed.
                  IFeeInspectionTypeLink feeInspectionTypeLink = (IFeeInspectionTypeLink)NewComponent("Welririx.CDR.Project.FeeInspectionTypeLink");
                  if (feeInspectionTypeLink != null)
                  {
                    feeType.InspectionTypes.Add(feeInspectionTypeLink);
                    feeInspectionTypeLink.InspectionType.InspectionTypeKey = (int)gridStatePopup.SelectedKey;

                    GridState gridState = (GridState)GetControlValueContaining("gridFeeTypeInspection");
                    if (gridState != null)
                      gridState.Refresh(true);
                  }
                }
                else
                {
                  OpenMessageBox("Inspection Type already exists within this Fee Type.");
                }
              }
            }
            else if (parentGridName.EndsWith("gridFeeTypeReview")) { // get the original grid, whether it be a detail or tab
              IFeeType feeType = (IFeeType)CompList.GetByID(m_FeeType);
              if (feeType != null) {

                // check primary key if already exists
                int ReviewTypeKey = (int)gridStatePopup.SelectedKey;

                foreach (IFeeReviewTypeLink reviewTypeTemp in feeType.ReviewTypes)
                {
                  if (reviewTypeTemp.ReviewType.ReviewTypeKey == ReviewTypeKey)
                  {
                    ExistingEntry = true;
                    break;
                  }
                }

                if (!ExistingEntry)
                {
                  // A review link is created, added and keyed in the same order as the inspection
                  // link, and then "gridFeeTypeReview" is refreshed.
                  IFeeReviewTypeLink feeReviewTypeLink = (IFeeReviewTypeLink)NewComponent("Welririx.CDR.Project.FeeReviewTypeLink");
                  if (feeReviewTypeLink != null)
                  {
                    feeType.ReviewTypes.Add(feeReviewTypeLink);
                    feeReviewTypeLink.ReviewType.ReviewTypeKey = (int)gridStatePopup.SelectedKey;

                    GridState gridState = (GridState)GetControlValueContaining("gridFeeTypeReview");
                    if (gridState != null)
                      gridState.Refresh(true);
                  }
                }
                else
                {
                  OpenMessageBox("Review Type already exists within this Fee Type.");
                }
              }
            }
          }
				}
			}

			return res;
		}

		#endregion

		/// <summary>
		/// Swaps the value and quantity editors of the additional deposit form to match the two
		/// dropdowns. Each region is decided on its own: for example, "ValCalculationID" with
		/// "QtyDecimalValue" puts the value formula control and the plain quantity control in
		/// place. Nothing is swapped unless both dropdowns have values, and unrecognised values
		/// leave their region as it is.
		/// </summary>
		public Result OnAdditionalDepositQtyValueSwap() 
		{
			Result res = Result.Success;
			
			String val = (String)GetControlValueContaining("ddbFeeValue");
			String qty = (String)GetControlValueContaining("ddbFeeQty");		

			if (val != null && qty != null )
			{				
				if (val == "ValCalculationID") 
				{
					SwapView("uccValueSwap",this.PagePath + "/ProjFeeSetupValueCalcID.ascx");
				}
				if (val == "ValDecimalValue") 
				{
					SwapView("uccValueSwap",this.PagePath + "/ProjFeeSetupValue.ascx");
				}
				if (qty == "QtyCalculationID") 
				{
					SwapView("uccQtySwap",this.PagePath + "/ProjFeeSetupQtyCalcID.ascx");
				}
				if (qty == "QtyDecimalValue") 
				{
					SwapView("uccQtySwap",this.PagePath + "/ProjFeeSetupQty.ascx");	
				}
			}
			return res;
		}

		/// <summary>
		/// Swaps the at-cost value and quantity editors. The formula controls depend on whether
		/// "ddbTestUsedFor" matches the inspection or the review display text, while the decimal
		/// controls are shared by both. For example, inspection with "ValCalculationID" and
		/// "QtyDecimalValue" loads the inspection value formula and the shared quantity decimal
		/// control. If the used-for text matches neither, formula choices swap nothing. All three
		/// dropdowns must have values.
		/// </summary>
		public Result OnAtCostFeeQtyValueSwap() 
		{
			Result res = Result.Success;
			
			String use = (String)GetControlValueContaining("ddbTestUsedFor");
			String val = (String)GetControlValueContaining("ddbFeeValue");
			String qty = (String)GetControlValueContaining("ddbFeeQty");		

			if (use != null && val != null && qty != null )
			{
				if (use == m_InspectionDetailsNodeDisplayText) 
				{		
					if (val == "ValCalculationID") 
					{
						SwapView("uccValueSwap",this.PagePath + "/ProjFeeAtCostInspectionValueFormula.ascx");
					}
					if (qty == "QtyCalculationID") 
					{
						SwapView("uccQtySwap",this.PagePath + "/ProjFeeAtCostInspectionQtyFormula.ascx");
					}
				}
				else if (use == m_ReviewDetailsNodeDisplayText)
				{
					if (val == "ValCalculationID") 
					{
						SwapView("uccValueSwap",this.PagePath + "/ProjFeeAtCostReviewValueFormula.ascx");
					}
					if (qty == "QtyCalculationID") 
					{
						SwapView("uccQtySwap",this.PagePath + "/ProjFeeAtCostReviewQtyFormula.ascx");
					}
				}				
				if (qty == "QtyDecimalValue") 
				{
					SwapView("uccQtySwap",this.PagePath + "/ProjFeeAtCostQtyDecimal.ascx");
				}
				if (val == "ValDecimalValue") 
				{
					SwapView("uccValueSwap",this.PagePath + "/ProjFeeAtCostValueDecimal.ascx");
				}
			}
			return res;
		}

		#region Fee Calc ID Popups

		/// <summary>
		/// Opens the formula popup for the minimum balance calculation. All five calc ID openers
		/// call the same child applet with the same close handler and the same argument order:
		/// moniker, calculation type, title and three menu IDs. Only the calculation type and the
		/// menu IDs differ between them.
		/// </summary>
		public Result OnFeeMinBalanceValueCalcIDPopup() 
		{
			Result res = Result.Success;

			// Make sure the popup closed event is properly counted for this Applet.
			VContext.Session[this.SessionPopupSource] = VContext.SourceID;

			res = CallChildApplet("Welririx.CDR.Project.ProjFeeSetupCalcIDPopupApplet", new EventDelegate(FeeSetupCalcIDPopupClosed), new object[] {
																																					"Welririx.CDR.Project.ProjectApplication",
																																					"MinimumBalance",  // CalculationType
																																					"Formula Popup", // Title
																																					9869, // Variable menu ID
																																					9871, // Expression menu ID
																																					9870  // Fee specific menu ID
																																				   });
			return res;

		}
		
		/// <summary>
		/// Formula popup for the inspection at-cost fee value.
		/// </summary>
		public Result OnFeeInspectionValueCalcIDPopup() 
		{
			Result res = Result.Success;

			// Make sure the popup closed event is properly counted for this Applet.
			VContext.Session[this.SessionPopupSource] = VContext.SourceID;

			res = CallChildApplet("Welririx.CDR.Project.ProjFeeSetupCalcIDPopupApplet", new EventDelegate(FeeSetupCalcIDPopupClosed), new object[] {
																																					"Welririx.CDR.Project.ProjectApplication",
																																					"InspectionAtCostFeeValue",  // CalculationType
																																					"Formula Popup", // Title
																																					9873, // Variable menu ID
																																					9875, // Expression menu ID
																																					9874  // Fee specific menu ID
																																				});
			return res;
		 }

		/// <summary>
		/// Formula popup for the review at-cost fee value.
		/// </summary>
		public Result OnFeeReviewValueCalcIDPopup() 
		{
			Result res = Result.Success;

			// Make sure the popup closed event is properly counted for this Applet.
			VContext.Session[this.SessionPopupSource] = VContext.SourceID;

			res = CallChildApplet("Welririx.CDR.Project.ProjFeeSetupCalcIDPopupApplet", new EventDelegate(FeeSetupCalcIDPopupClosed), new object[] {
																																					"Welririx.CDR.Project.ProjectApplication",
																																					"ReviewAtCostFeeValue",  // CalculationType
																																					"Formula Popup", // Title
																																					9881, // Variable menu ID
																																					9883, // Expression menu ID
																																					9882  // Fee specific menu ID
																																				});
			return res;
		}

		/// <summary>
		/// Formula popup for the inspection at-cost fee quantity.
		/// </summary>
		public Result OnFeeInspectionQtyCalcIDPopup() 
		{
			Result res = Result.Success;

			// Make sure the popup closed event is properly counted for this Applet.
			VContext.Session[this.SessionPopupSource] = VContext.SourceID;

			res = CallChildApplet("Welririx.CDR.Project.ProjFeeSetupCalcIDPopupApplet", new EventDelegate(FeeSetupCalcIDPopupClosed), new object[] {
																																					"Welririx.CDR.Project.ProjectApplication",
																																					"InspectionAtCostFeeQty",  // CalculationType
																																					"Formula Popup", // Title
																																					9877, // Variable menu ID
																																					9879, // Expression menu ID
																																					9878  // Fee specific menu ID
																																				});
			return res;
		}

		/// <summary>
		/// Formula popup for the review at-cost fee quantity.
		/// </summary>
		public Result OnFeeReviewQtyCalcIDPopup() 
		{
			Result res = Result.Success;

			// Make sure the popup closed event is properly counted for this Applet.
			VContext.Session[this.SessionPopupSource] = VContext.SourceID;

			res = CallChildApplet("Welririx.CDR.Project.ProjFeeSetupCalcIDPopupApplet", new EventDelegate(FeeSetupCalcIDPopupClosed), new object[] {
																																					 "Welririx.CDR.Project.ProjectApplication",  // VariableAppletMoniker
																																					 "ReviewAtCostFeeQty",  // CalculationType
																																					 "Formula Popup", // Title
																																					 9885, // Variable menu ID
																																					 9887, // Expression menu ID
																																					 9886  // Fee specific menu ID
																																				 });
			return res;
		}

		#endregion

		/// <summary>
		/// Builds a new fee type component for the description popup. It copies in the shared
		/// application type key and the initial deposit library description from the stored fee
		/// type, and passes it to the fee description popup applet. The session source is written
		/// before the checks, so it is updated even when a component is missing and no popup opens.
		/// </summary>
		public Result OnInitialDepositFeeTypePopup() {
			
			Result res = Result.Success;

			// Make sure the popup closed event is properly counted for this Applet.
			VContext.Session[this.SessionPopupSource] = VContext.SourceID;


			IFeeType feeType = (IFeeType)NewComponent("Welririx.CDR.Project.FeeType");
			IApplicationType applicationType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);
			IFeeType currentFeeType = (IFeeType)CompList.GetByID(m_FeeType);



			if (feeType != null && applicationType != null && currentFeeType != null) {
				feeType.ApplicationType.ApplicationTypeKey = applicationType.ApplicationTypeKey;
				feeType.FeeDescription = currentFeeType.InitialDepositFeeLibraryType.FeeDescription;

				// The new component's application type is loaded only after its key has been
				// copied from the shared application type.
				feeType.ApplicationType.LoadByKey();
				res = CallChildApplet("Welririx.CDR.Project.ProjFeeDescPopupApplet", new EventDelegate(this.ReturnInitialDepsoit), new object[] {feeType});
			}
			
			return res;		
		}

		/// <summary>
		/// Passes the stored fee type itself, freshly loaded, to the same description popup, which
		/// reports back through the same close handler as the initial deposit popup.
		/// </summary>
		public Result OnAtCostFeeTypePopup() {
			
			Result res = Result.Success;

			// Make sure the popup closed event is properly counted for this Applet.
			VContext.Session[this.SessionPopupSource] = VContext.SourceID;

			IFeeType feeType = (IFeeType)CompList.GetByID(m_FeeType);

			if (feeType != null) {
				feeType.Load();
				res = CallChildApplet("Welririx.CDR.Project.ProjFeeDescPopupApplet", new EventDelegate(this.ReturnInitialDepsoit), new object[] {feeType});
			}
			
			return res;		
		}

		/// <summary>
		/// Writes the fee description of the first selected row into the control whose ID was saved as the
		/// popup source. If nothing was selected, or no source was saved, it returns Success
		/// without changing anything.
		/// </summary>
		public Result ReturnInitialDepsoit(params object[] info) {

			if (info != null && info.Length > 0 && info[0] is GridState && VContext.Session[this.SessionPopupSource] != null) {

				GridState gridState = info[0] as GridState;
				String sourceId = (string)VContext.Session[this.SessionPopupSource];

				if (gridState.SelectedKey != null) {
					// Relies on SelectedRows holding at least one row whenever SelectedKey is set;
					// the text written is the "gcFeeDescription" cell of that first row.
					return SetControlValue(sourceId, gridState.SelectedRows[0].Cells["gcFeeDescription"].Value.ToString());
				}
			}
			
			return Result.Success;
			
		}
		
		

		///Node Selection
		public Result OnAddAtCostFeeType() {

			// Opens the at-cost fee type editor in add mode for the selected node. The node ID
			// comes from the tree's action node when NodeTypeMatch reports a grid origin, and
			// otherwise from the saved "FeeTypeNode" state. An empty node ID adds error 21 to the
			// result. Parse failures are shown in an error box, and the method returns the result
			// as it stood at that point.
			Result res = Result.Success;

      try
			{

				TreeSelectionState tree = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;

				if (tree != null)
				{
					IApplicationType applicationType = null;
					String activeNodeId = "";
					bool fromGrid = false;
					
					// Checks the selection against the at-cost prefix and reports through fromGrid
					// whether the action came from the fee types grid.
					res = NodeTypeMatch(tree, "gridFeeTypes", "gcProcess1", m_ATCOSTPREFIX, out fromGrid);

					if (res.IsSuccess)
					{						
						if (fromGrid)
							activeNodeId = tree.ActionNodeId;	
						else
						{
							if (GetStateValue("FeeTypeNode") != null)
								activeNodeId = GetStateValue("FeeTypeNode").ToString();
						}

						if (activeNodeId.Length == 0) 
							res += new Result(21,ResultSeverity.Error,"Invalid Node Selection");
						else {
							// Creates and registers the shared application type component if it is
							// not already in the list, so the process state branch below always
							// has one to fill.
							applicationType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);
							if (applicationType == null) {
							applicationType = (IApplicationType)NewComponent(ApplicationTypeMoniker);
							CompList.Add(applicationType, m_AppTypeCompId);
							} 

							// The fee kind is saved under the same ID that names the fee type
							// component in the component list.
							SaveStateValue(m_FeeType, "AtCost");
					
								if (activeNodeId.EndsWith(m_ApplicationTypeNodeSuffix)) {
									IFeeType feeType = (IFeeType)NewComponent("Welririx.CDR.Project.FeeType");
								
									// Any fee type left from an earlier action is removed before
									// the new one is registered under the same ID.
									CompList.RemoveByID(m_FeeType);
									CompList.Add(feeType, m_FeeType);
								
									// The application type key is read from the end of the prefix up to
									// the first "@", the same position the at-cost grid loader uses.
									feeType.ApplicationType.ApplicationTypeKey = int.Parse(activeNodeId.Substring(m_ATCOSTPREFIX.Length, activeNodeId.IndexOf("@") - m_ATCOSTPREFIX.Length));	
									SaveStateValue("PROCESSSTATE", "Fees");

                  // Application type nodes open the editor as a non-milestone add, with the page
                  // and mode saved as state before the modal window opens.
                  IsMileStone = false;
									SaveStateValue("CurrentPage", "ProjFeeAtCost.aspx");
									SaveStateValue("CurrentMode", "Add");

									res = OpenModalWindow(this.PagePath + "/ProjFeeAtCost.aspx", 560, 496, "At Cost Fee Type");             

								} 
							else if (activeNodeId.EndsWith(m_ProcessStateNodeSuffix)) {
								
								// Same layout as the at-cost grid loader: the process state key
								// runs from the prefix to the first "*", and the application type
								// key from there to the first "@".
								int iProcessStateKey = int.Parse(activeNodeId.Substring(m_ATCOSTPREFIX.Length, activeNodeId.IndexOf("*") - m_ATCOSTPREFIX.Length));
								int iAppTypeKeyStart = activeNodeId.IndexOf("*") + 1;
								int iApplicationTypeKey = int.Parse(activeNodeId.Substring(iAppTypeKeyStart, activeNodeId.IndexOf("@")-iAppTypeKeyStart));
								

									
								applicationType.ApplicationTypeKey = iApplicationTypeKey;
								applicationType.FeeTypes.ApplicationType = iApplicationTypeKey;
								applicationType.FeeTypes.AddOnProcessState = iProcessStateKey;

								// The result of this load is replaced by the LoadByKey result
								// below, so only the process state load decides whether the window
								// opens.
								res = applicationType.FeeTypes.Load();
							
								IFeeType feeType = (IFeeType)NewComponent("Welririx.CDR.Project.FeeType");
								
								CompList.RemoveByID(m_FeeType);
								CompList.Add(feeType, m_FeeType);

								//Clear in case something is left over;
								feeType.Clear();

								feeType.AddOnProcessState.ProcessStateKey = iProcessStateKey;
								feeType.ApplicationType.ApplicationTypeKey = iApplicationTypeKey;
								feeType.FeeTypeKey = 1;
								feeType.FeeLibraryType.CDRProductFamily = CDRProductFamily.AtCost;

								// The editor opens as a milestone add only if the process state
								// loads by its key.
								res = feeType.AddOnProcessState.LoadByKey();
								if (res.IsSuccess)
								{
                  IsMileStone = true; 
									SaveStateValue("PROCESSSTATE", "Fees");
									SaveStateValue("CurrentPage", "ProjFeeAtCost.aspx");
									SaveStateValue("CurrentMode", "Add");

									res = OpenModalWindow(this.PagePath + "/ProjFeeAtCost.aspx", 560, 496, "At Cost Fee Type");      
								}

							}
						}					
					}					
				}
			} 
			catch (Exception ex) 
			{
				// Exceptions, such as parse errors from a malformed node ID, are shown in an error
				// box instead of being returned in res.
				this.OpenErrorBox(ex);
			}
			return res;
		}

		///Node Selection
		public Result OnAddRegularFeeType() {

			// Same flow as the at-cost add, but it checks the regular prefix, saves "Regular",
			// uses the Project product family, and opens the standard fee editor at 590 by 406.
			Result res = Result.Success;

			try 
			{ 				
				TreeSelectionState tree = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;

				if (tree != null)
				{
					IApplicationType applicationType = null;
					String activeNodeId = "";
					bool fromGrid = false;
					
					res = NodeTypeMatch(tree, "gridFeeTypes", "gcProcess1", m_REGULARPREFIX, out fromGrid);

					if (res.IsSuccess)
					{						
						if (fromGrid)
							activeNodeId = tree.ActionNodeId;	
						else
						{
							if (GetStateValue("FeeTypeNode") != null)
								activeNodeId = GetStateValue("FeeTypeNode").ToString();
						}

						if (activeNodeId.Length == 0) 
							res += new Result(21,ResultSeverity.Error,"Invalid Node Selection");
						else {
							applicationType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);
							if (applicationType == null) {
								applicationType = (IApplicationType)NewComponent(ApplicationTypeMoniker);
								CompList.Add(applicationType, m_AppTypeCompId);
							} 

							// The fee kind is saved under the fee type component's ID, as in the
							// at-cost add.
							SaveStateValue(m_FeeType, "Regular");

							if (activeNodeId.EndsWith(m_ApplicationTypeNodeSuffix)) 
							{
								IFeeType feeType = (IFeeType)NewComponent("Welririx.CDR.Project.FeeType");
								
								CompList.RemoveByID(m_FeeType);
								CompList.Add(feeType, m_FeeType);
								
								// Only the application type branch also registers a common library
								// fee type under m_FeeTypeLib, replacing any earlier one, and
								// attaches it as the new fee type's library type.
								Welririx.CDR.IFeeType feeTypeCommon = (Welririx.CDR.IFeeType)NewComponent("Welririx.CDR.FeeType");
                
                  CompList.RemoveByID(m_FeeTypeLib);
                  CompList.Add(feeTypeCommon, m_FeeTypeLib);
								
								feeType.FeeLibraryType = feeTypeCommon;
								// The application type key runs from the end of the regular prefix
								// to the first "@".
								feeType.ApplicationType.ApplicationTypeKey = int.Parse(activeNodeId.Substring(m_REGULARPREFIX.Length, activeNodeId.IndexOf("@") - m_REGULARPREFIX.Length));	
								SaveStateValue("PROCESSSTATE", "Fees");
                  																
                IsMileStone = false;
								SaveStateValue("CurrentMode", "Add");
								SaveStateValue("CurrentPage", "ProjFeeStandard.aspx");

								res = OpenModalWindow(this.PagePath + "/ProjFeeStandard.aspx", 590, 406, "Standard Fee Type");             


							} else if (activeNodeId.EndsWith(m_ProcessStateNodeSuffix)) 
							{								
								// Process state key from the end of the prefix to the first "*", and
								// application type key from there to the first "@".
								int iProcessStateKey = int.Parse(activeNodeId.Substring(m_REGULARPREFIX.Length, activeNodeId.IndexOf("*") - m_REGULARPREFIX.Length));
								int iAppTypeKeyStart = activeNodeId.IndexOf("*") + 1;
								int iApplicationTypeKey = int.Parse(activeNodeId.Substring(iAppTypeKeyStart, activeNodeId.IndexOf("@")-iAppTypeKeyStart));
								
								applicationType.ApplicationTypeKey = iApplicationTypeKey;
								applicationType.FeeTypes.ApplicationType = iApplicationTypeKey;
								applicationType.FeeTypes.AddOnProcessState = iProcessStateKey;

								// As in the at-cost add, this load result is overwritten by the
								// process state LoadByKey result below.
								res = applicationType.FeeTypes.Load();
							
								IFeeType feeType = (IFeeType)NewComponent("Welririx.CDR.Project.FeeType");
								
								CompList.RemoveByID(m_FeeType);
								CompList.Add(feeType, m_FeeType);

								//Clear in case something is left over;
								feeType.Clear();

								feeType.AddOnProcessState.ProcessStateKey = iProcessStateKey;
								feeType.ApplicationType.ApplicationTypeKey = iApplicationTypeKey;
								feeType.FeeTypeKey = 1;
								// The regular milestone fee type is marked with the Project
								// product family, while the at-cost add uses AtCost.
								feeType.FeeLibraryType.CDRProductFamily = CDRProductFamily.Project;
								
								res = feeType.AddOnProcessState.LoadByKey();
								if (res.IsSuccess)
								{
                  IsMileStone = true;
								  
                  SaveStateValue("PROCESSSTATE", "Fees");
									SaveStateValue("CurrentMode", "Add");
									SaveStateValue("CurrentPage", "ProjFeeStandard.aspx");

									// Opens only after the process state loads successfully, with
									// IsMileStone set and the page and mode saved first.
									res = OpenModalWindow(this.PagePath + "/ProjFeeStandard.aspx", 590, 406, "Standard Fee Type");          
								}
							}
						}					
					}					
				}
			} 
			catch (Exception ex) 
			{
				// Errors from parsing or loading are shown in an error box, and res is returned as
				// it stood.
				this.OpenErrorBox(ex);
			}
			return res;
		}
	}
}
