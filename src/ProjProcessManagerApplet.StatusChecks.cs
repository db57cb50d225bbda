/*
 * Handles the process-state (milestone) and status-check editing flows of the process manager
 * applet: saving a state from its modal, adding or updating it in a transaction and repopulating
 * the tree, and adding, editing, deleting and saving the status checks attached to a state. The
 * handlers share the components held in CompList under m_ProjProcessState and
 * m_ProjProcessStateStatusCheck, plus state values such as CurrentMode, CurrentStatusCheckMode and
 * CurrentPage. Modal saves finish by calling CloseModalView with the name of another handler in
 * this class (AddProcessState, UpdateProcessState, OnProjProcessStateRefreshGrid), so the modal
 * save runs before the handler that persists or refreshes. Formula and check-type popups store the
 * originating control ID in session under SessionPopupSource before opening a child applet, and
 * their close callbacks read and remove it to write the chosen value back. CheckTypeSwap and the
 * grid-row overrides send grid edits to a per-check-type routine.
 */
#region

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System;
using System.Collections;
using System.Web;
using System.Web.UI;

#endregion

namespace Welririx.CDR.Project
{
    public partial class ProjProcessManagerApplet : CDRCommonApplet.CDRProcessManagerAppletBase
    {
        //-------------------------------------------------------------------------------
        #region Process State Management
        //-------------------------------------------------------------------------------
        public Result OnProcessStateSave()
        {
            // Early exits on failed validation return this untouched Success, so the caller sees
            // success while the page shows the validation messages and the modal stays open.
            Result result = Result.Success;

            try
            {
                // The shared state component edited in the modal; a null lookup is only guarded
                // for the next-state load, so the later steps expect it to be present.
                IApplicationProcessState ProjProcessState = (IApplicationProcessState)this.CompList.GetByID(m_ProjProcessState);       

                // for the case if the user save it without loading next state 
                if (ProjProcessState != null)
                {
                    // The default next state is given the same application type as the edited
                    // state before LoadByID, so its lookup runs against that type.
                    ProjProcessState.DefaultNextState.ApplicationType = ProjProcessState.ApplicationType;
                    ProjProcessState.DefaultNextState.LoadByID();
                }
                
                //To validate controls
                if (!ValidatePageControls())
                    return result;

                // When the flag check fails nothing is saved, and the result is still Success.
                if (!CheckProcessStateFlags())
                    return result;

                //Retrieving details from control
                ProjProcessState.ProjectApplicationStatus.Code = GetControlValue("ebApplicationStatus").ToString();
                // Load the status only when needed; an empty code skips the type validation below
                // and leaves statusCodeResult as Success.
                if (!ProjProcessState.ProjectApplicationStatus.IsLoaded)
                {
                    // Loading only when IsLoaded is false avoids replacing data already held on
                    // the status object.
                    ProjProcessState.ProjectApplicationStatus.Load();
                }

                // Starts as Success so an empty status code counts as valid without calling
                // ValidateStatusCode.
                Result statusCodeResult = Result.Success;

                // Validation against the application type runs only when a code was entered; for
                // example an empty field gives Length 0 and skips straight to the save path.
                if (ProjProcessState.ProjectApplicationStatus.Code.Length > 0)
                    statusCodeResult = ProjProcessState.ApplicationType.ValidateStatusCode(ProjProcessState.ProjectApplicationStatus);
          
                // A failing status code puts its description on the ebApplicationStatus field and
                // ends the method with result still Success, so no close or duplicate check
                // happens.
                if (statusCodeResult.IsSuccess == false)
                {
                    SetValidationMessage("ebApplicationStatus", statusCodeResult.Description);
                }
                else 
                {

                    if (ProjProcessState != null)
                    {
                        // An empty formula field clears the next-state formula and sets HandlerKey
                        // to 1, the value the popup handlers here never assign since they only
                        // accept keys greater than 1.
                        if (GetFormulaString("ebNextStateFormula") == "")
                        {
                            ProjProcessState.NextStateFormula.Clear();
                            ProjProcessState.NextStateFormula.HandlerKey = 1;
                        }
                        
                        // Likewise an empty default-next-state field clears that link and sets
                        // ProcessStateKey to 1.
                        if ((string)GetControlValue("ebDefaultNextState") == "")
                        {
                            ProjProcessState.DefaultNextState.Clear();
                            ProjProcessState.DefaultNextState.ProcessStateKey = 1;
                        }
                    }

                    string currentMode = (string)GetStateValue("CurrentMode");
                    // In Update mode the name is not checked for duplicates; the modal closes and
                    // UpdateProcessState is named as the follow-up.
                    if (currentMode == "Update")
                    {
                        // dont need to do any validation
                        return CloseModalView("UpdateProcessState");

                    }

                    // The name is trimmed so padding does not hide a duplicate; for example "
                    // Review " is looked up as "Review".
                    string strNewName = (string)GetControlValue("ebProcessState");
                    strNewName = strNewName.Trim();

                    // A separate component is used for the lookup so loading it cannot overwrite
                    // the values being edited on the shared state.
                    IApplicationProcessState lookupState = (IApplicationProcessState)ServerApplication.NewComponent(ProcessStateMoniker, null, CurrentUser);
                
                    if (lookupState != null)
                    {
                        lookupState.Code = strNewName;
                        lookupState.ApplicationType = ProjProcessState.ApplicationType;
                        result = lookupState.LoadByID();
                        // A successful load that is not NoDataFound means a state with this code
                        // already exists for the same application type; the message is shown and
                        // the modal stays open, returning the load result.
                        if (result.IsSuccess && result != Result.NoDataFound)
                        {
                            OpenMessageBox("Milestone " + strNewName + " already exists.");
                            return result;
                        }
                    }




                    // Only a new, non-duplicate name reaches this close, which names
                    // AddProcessState to persist it.
                    result = CloseModalView("AddProcessState");
                }                
                

            }
            catch (Exception exception)
            {
                // Any exception is shown in an error box; the returned result is whatever value
                // was last assigned before the throw.
                OpenErrorBox(exception);
            }
            return result;
        }

        /// <summary>
        /// Runs after the status-check modal closes; reloads the edited state and its status checks
        /// and refreshes the checks grid when that grid is on the page.
        /// </summary>
        public Result OnProjProcessStateRefreshGrid()
        {
            // Stays Success when there is no state or its code is unset, so nothing is reloaded.
            Result result = Result.Success;
            // Process clicking OK in the Process State modeless
            IApplicationProcessState ProjProcessState = (IApplicationProcessState)CompList.GetByID(m_ProjProcessState);       
            
            // A code that is empty or exactly one space counts as unset and skips all reloading.
            if (ProjProcessState != null && ProjProcessState.Code.Length > 0 && ProjProcessState.Code.CompareTo(" ") != 0)   // hack, we are initializing with a space, for somereason the System error when nothing sent
            {
                //perform a refresh only if the grid was there in the first place
                //In other words it is possible it is not there. This can happen when swithing between types of checks
                string gridName = GetGridName("gProjStatusChecks");
                // The checks grid may be absent, for example after the check-type view was
                // swapped, so the grid refresh is skipped when no name is resolved.
                if (gridName != null && gridName.Length > 0)
                {
                    // The state and then its status checks are reloaded before the grid refresh so
                    // the grid binds the updated collection; the checks load only if the state
                    // load succeeded.
                    result = ProjProcessState.LoadByKey();
                    
                    if (result.IsSuccess)
                        result = ProjProcessState.ProcessStateStatusChecks.Load();
                        
                    // The grid state is looked up by the resolved name; Refresh(true) is called
                    // only when it is found.
                    GridState statusChecksGrid = (GridState)GetControlValueContaining(gridName);
                    if (statusChecksGrid != null)
                    {
                        statusChecksGrid.Refresh(true);
                    }
                }

                // Fresh works only for modal dialog controls
                result = ProjProcessState.LoadByKey();

                // The state and its checks are reloaded again whether or not the grid existed, and
                // this second load's outcome becomes the returned result.
                if (result.IsSuccess)
                    result = ProjProcessState.ProcessStateStatusChecks.Load();
            }

            return result;
        }
        

        /// <summary>
        /// Follow-up of the add-state modal: takes the application type key from the tree's action
        /// node, adds the shared state inside a transaction, and repopulates the node's children on
        /// success.
        /// </summary>
        public Result AddProcessState()
        {
            Result result = Result.Success;

            try
            {
                // Without a tree selection there is no node to attach to, so the method returns
                // Success having done nothing.
                TreeSelectionState treeSelectionState = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (treeSelectionState == null)
                    return result;

                //Section gets the Proj Process Instance

                IApplicationProcessState newProjStateInstance = (IApplicationProcessState)CompList.GetByID(m_ProjProcessState);
                if (newProjStateInstance != null)
                {

                    // The key sits between the four-character prefix and the first "@"; for
                    // example with "IPS_12@PS" IndexOf("@") is 6, so Substring(4, 2) gives "12".
                    // An ID without "@" makes the length negative and Substring throws, which the
                    // outer catch reports.
                    string strKey = treeSelectionState.ActionNodeId.Substring(4, treeSelectionState.ActionNodeId.IndexOf("@") - 4);
                    // Int32.Parse throws FormatException on a non-numeric key, also reported by
                    // the outer catch.
                    newProjStateInstance.ApplicationType.ApplicationTypeKey = Int32.Parse(strKey);

                    //Start of the transaction
                    newProjStateInstance.BeginTransaction();

                    // Audit fields are filled after the transaction begins and before
                    // AddConstraints and Add.
                    newProjStateInstance.AddedBy = CurrentUser.UserName;
                    newProjStateInstance.AddedDateTime = ServerApplication.GetDateNow();

                    try
                    {

                        newProjStateInstance.ProcessCollectionsRecursively = true;
                        // Add runs only if AddConstraints succeeded; a failure of either rolls the
                        // transaction back and the failed result is returned.
                        result = newProjStateInstance.AddConstraints();
                        if (result.IsSuccess)
                            result = newProjStateInstance.Add();

                        if (result.IsSuccess)
                        {
                            //Commit transaction 
                            newProjStateInstance.CommitTransaction();

                            // The tree is repopulated only after the commit, so the new child node
                            // reflects stored data; IsClean is then set to true.
                            result = PopulateChildNodes(treeSelectionState.ActionNodeId);
                            IsClean = true;
                        }
                        else
                            newProjStateInstance.RollBackTransaction();
                    }
                    catch (Exception exception)
                    {
                        // An exception inside the transaction rolls it back before showing the
                        // error, so a partial add is not committed.
                        newProjStateInstance.RollBackTransaction();
                        OpenErrorBox(exception);
                    }
                }

                // CurrentPage is reset to the tree page on every path that gets past the selection
                // check, including failures and a missing state component.
                SaveStateValue("CurrentPage", "ProjProcessManagerTree.aspx");

            }
            catch (Exception exception)
            {
                OpenErrorBox(exception);
            }
            return result;
        }

        /// <summary>
        /// Follow-up of the update-state modal: updates the shared state inside a transaction and
        /// repopulates the tree under its application type's node.
        /// </summary>
        public Result UpdateProcessState()
        {
            Result result = Result.Success;
            try
            {
                TreeSelectionState treeSelectionState = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (treeSelectionState == null)
                    return result;

                String sActionNodeId = treeSelectionState.ActionNodeId;

                IApplicationProcessState newProjStateInstance = (IApplicationProcessState)CompList.GetByID(m_ProjProcessState);

                if (newProjStateInstance != null)
                {
                    //start of transaction

                    newProjStateInstance.BeginTransaction();

                    try
                    {

                        // Update failure rolls the transaction back and returns the failed result
                        // without touching the tree.
                        result = newProjStateInstance.Update();

                        if (result.IsSuccess)
                        {
                            //Commit transaction 
                            newProjStateInstance.CommitTransaction();

                            // The parent node ID is rebuilt from the type key in the same form
                            // AddProcessState parses; for example key 12 gives "IPS_12@PS".
                            String sParentTypeId = "IPS_" + newProjStateInstance.ApplicationType.ApplicationTypeKey.ToString() + "@PS";
                            result = PopulateChildNodes(sParentTypeId);
                        }
                        else
                            newProjStateInstance.RollBackTransaction();
                    }
                    catch (Exception exception)
                    {
                        // An exception after BeginTransaction rolls back before the error box is
                        // shown.
                        newProjStateInstance.RollBackTransaction();
                        OpenErrorBox(exception);
                    }

                }

                // As in AddProcessState, the current page returns to the tree whatever the
                // outcome.
                SaveStateValue("CurrentPage", "ProjProcessManagerTree.aspx");
            }
            catch (Exception exception)
            {
                OpenErrorBox(exception);
            }
            return result;
        }


        /// <summary>
        /// Opens the status-check modal in Add mode for the process state selected last in the
        /// tree.
        /// </summary>
        public Result OnProjStatusCheckAdd()
        {
           
              Result result = Result.Success;
             // With no tree selection the method returns Success and opens nothing.
             TreeSelectionState treeSelectionState = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
            if (treeSelectionState == null)
                return result;

            // The last entry of SelectedNodeIds is used, so with several nodes selected the most
            // recently added one decides the state.
            String sActionNodeId = treeSelectionState.SelectedNodeIds[treeSelectionState.SelectedNodeIds.Count - 1];

               // acquire the ProcessState object to check if we have a valid state selected
              IApplicationProcessState ProjProcessState = (IApplicationProcessState)CompList.GetByID(m_ProjProcessState);       

            // Everything after the first nine characters is parsed as the process state key; this
            // method has no try/catch, so a parse failure propagates to the caller.
            int nProcessKey = int.Parse(sActionNodeId.Substring(9, sActionNodeId.Length - 9)); // (IPSC_8788@ASCN) need to convert the number inside the string to int

               
            // Keys of 1 or less are treated as no state and nothing is opened, matching the
            // greater-than-1 tests used elsewhere here.
            if (nProcessKey > 1)           // a hack, no key o is null
            {
                IProcessStateStatusCheck psSc = (IProcessStateStatusCheck)CompList.GetByID(m_ProjProcessStateStatusCheck);
                if (psSc != null)
                {
                    // The shared check component is cleared so values from a previously edited
                    // check do not carry into the new one.
                    psSc.Clear();                  // from any old state values
                    // we need to set the iKey with the current Proj Operation Type
                    // Since this is a new add and as modal window is complicated to handle in this situation via custom ascx
                    // we want to pass the state as type since that will be used to put the mode onto the situation for
                    // Cancel/OK from the status page
                    // the process needs to tie it back to the custom control, for no add. it will not find the old custom control
                    psSc.ProcessState.ProcessStateKey = nProcessKey;
                    // OnProcessStateStatusCheckSave reads this mode; any value other than "Update"
                    // makes it add a new check.
                    SaveStateValue("CurrentStatusCheckMode", "Add");
                    SaveStateValue("CurrentPage", "ProjProcessManagerStatusCheck.aspx");

                    // Opens the status-check page as a modal; its save or close later names
                    // OnProjProcessStateRefreshGrid to reload the grid.
                    result = OpenModalWindow(PagePath + "/ProjProcessManagerStatusCheck.aspx", 600, 836, "Status Check");
                }
            }
            

            return result;
        }

            /// <summary>
            /// Cancel path of the status-check modal: closes it naming
            /// OnProjProcessStateRefreshGrid, and returns Success whatever CloseModalView returns.
            /// </summary>
            public Result OnStatusCheckClose()
            {
                Result result = Result.Success;
                
                CloseModalView("OnProjProcessStateRefreshGrid");

                return result;
            }

            /// <summary>
            /// Opens the status-check modal in Update mode for the check whose key is passed; key
            /// must be a boxed int or the cast throws.
            /// </summary>
            public Result OnProjStatusCheckChange(object key)
            {
                Result result = Result.Success;

                IProcessStateStatusCheck psSc = (IProcessStateStatusCheck)CompList.GetByID(m_ProjProcessStateStatusCheck);

                // Keys of 1 or less are ignored, and nothing opens when the shared check component
                // is missing.
                if (psSc != null && ((int)key) > 1) // a hack, no key o is null
                {
                    psSc.ProcessStateStatusCheckKey = (int)key;

                    result = psSc.LoadByKey();
                    // The modal opens only when the check was found; NoDataFound is returned as
                    // the result without opening anything.
                    if (result.IsSuccess && result != Result.NoDataFound)
                    {
                        SaveStateValue("CurrentStatusCheckMode", "Update");

                        SaveStateValue("CurrentPage", "ProjProcessManagerStatusCheck.aspx");

                        result = OpenModalWindow(PagePath + "/ProjProcessManagerStatusCheck.aspx", 600, 836, "Status Check");
                    }
                }
                return result;
            }


            /// <summary>
            /// Deletes the status check marked for deletion in the checks grid inside a
            /// transaction, then removes it from the cached collection of the current state.
            /// </summary>
            public Result OnProjStatusCheckDelete()
            {
                Result result = Result.Success;

                try
                {
                      
                    GridState gridState = (GridState)GetControlValueContaining("gProjStatusChecks");
                    // A missing grid or an empty DeletedKeys list returns an error result with
                    // code 100 and deletes nothing.
                    if (gridState == null || gridState.DeletedKeys.Count == 0)
                    {
                        return new Result(100, ResultSeverity.Error, "Could not find grid deleted keys in control list");
                    }

                    // Only the first deleted key is processed; any further keys in the list are
                    // left alone.
                    int nStatusCheckKey = (int)gridState.DeletedKeys[0];
                    // A fresh component is created by its type name so the shared check being
                    // edited in the modal is not disturbed.
                    IProcessStateStatusCheck psSc = (IProcessStateStatusCheck)ServerApplication.NewComponent("Welririx.CDR.Project.ProcessStateStatusCheck", null, CurrentUser);
                    if (psSc != null)
                    {
                        psSc.ProcessStateStatusCheckKey = nStatusCheckKey;
                        result = psSc.LoadByKey();
                        if (result.IsSuccess && result != Result.NoDataFound)
                        {
                            // The delete runs only if the record loaded and the transaction began;
                            // a failed BeginTransaction result is returned as is.
                            result = psSc.BeginTransaction();
                            if (result.IsSuccess)
                            {
                                try
                                {
                                    result = psSc.Delete();

                                    if (result.IsSuccess)
                                    {
                                        // After the commit the key is removed from the state's
                                        // in-memory checks collection so the cached state matches
                                        // the deletion without a reload.
                                        result = psSc.CommitTransaction();

                                        IApplicationProcessState ProjProcessState = (IApplicationProcessState)this.CompList.GetByID(m_ProjProcessState);
                                        if (ProjProcessState != null)
                                            ProjProcessState.ProcessStateStatusChecks.RemoveByKey(nStatusCheckKey);

                                    }
                                    else
                                        psSc.RollBackTransaction();

                                }
                                catch (Exception exception)
                                {
                                    // An exception during delete rolls back and shows the error;
                                    // the result keeps the last assigned value.
                                    psSc.RollBackTransaction();
                                    OpenErrorBox(exception);
                                }
                            }
                        }
                        else
                            OpenMessageBox("Couldn't find the selected status check in the system.");
                    }

                }
                catch (Exception exception)
                {
                    OpenErrorBox(exception);
                }
                return result;
            }

            /// <summary>
            /// Save handler of the status-check modal: adds or updates the shared check in a
            /// transaction according to CurrentStatusCheckMode, then closes the modal naming the
            /// grid refresh.
            /// </summary>
            public Result OnProcessStateStatusCheckSave()
            {
                Result result = Result.Success;
                try
                { 
                    // When page validation fails nothing is saved and Success is returned, leaving
                    // the modal open with its messages.
                    if (ValidatePageControls())
                    {
                        // This mode is set to "Add" or "Update" when the modal is opened; a null
                        // value would make CompareTo throw, which the catch reports in an error
                        // box.
                        string strCurrentStatusCheckMode = (string)GetStateValue("CurrentStatusCheckMode");
                        IProcessStateStatusCheck PSStatusCheck = (IProcessStateStatusCheck)CompList.GetByID(m_ProjProcessStateStatusCheck);
                        if (PSStatusCheck != null)
                        {
                            // An empty formula field clears the check formula; otherwise a formula
                            // key above 1 switches the check type to CheckFormula.
                            if (GetFormulaString("ebProjCheckFormula") == "")
                            {
                                PSStatusCheck.CheckFormula.Clear();
                            }
                            else if (PSStatusCheck.CheckFormula.HandlerKey > 1)
                            {
                                // valid formula selected for this status, so set the type as formula instead of the default automatic, because Auto takes precedence and the formulas get skipped
                                PSStatusCheck.CheckType = ProjectProcessStateCheckType.CheckFormula;

                            }

                            // The add or update runs only after BeginTransaction succeeds;
                            // otherwise its failed result is returned.
                            result = PSStatusCheck.BeginTransaction();
                            if (result.IsSuccess)
                            {
                                if (strCurrentStatusCheckMode.CompareTo("Update") == 0)
                                    result = PSStatusCheck.Update();
                                else
                                {
                                    // Audit fields and recursive collection processing are set
                                    // only on the add path; updates keep their original values.
                                    PSStatusCheck.AddedBy = CurrentUser.UserName;
                                    PSStatusCheck.AddedDateTime = ServerApplication.GetDateNow();
                                    PSStatusCheck.ProcessCollectionsRecursively = true;
                                    result = PSStatusCheck.Add();
                                }

                                if (result.IsSuccess)
                                {
                                    result = PSStatusCheck.CommitTransaction();

                                    if (result.IsSuccess)
                                    {
                                        // The modal closes only when both the save and the commit
                                        // succeeded, naming OnProjProcessStateRefreshGrid so the
                                        // checks grid reloads.
                                        result = CloseModalView("OnProjProcessStateRefreshGrid");
                                    }
                                }

                                else
                                {
                                    // After rolling back, the failure is rethrown as an exception
                                    // so the catch below shows its description; the returned
                                    // result is the failed one.
                                    PSStatusCheck.RollBackTransaction();
                                    throw new Exception(result.Description);
                                }
                            }
                        }
                    }

                }
                catch (Exception exception)
                {
                    OpenErrorBox(exception);
                }
                return result;
		}

             

        #endregion
        //-------------------------------------------------------------------------------
        #region Formulas
        //-------------------------------------------------------------------------------
      public Result OnNextStateFormulaPopup()
        {
            // Opens the formula selection popup, configured either for the state's next-state
            // formula or for a status check's formula depending on which control raised the event.
            Result result = Result.Success;

            // Defaults are for the next-state formula; the three numbers are passed unchanged to
            // the child applet.
            string sourceID = "NextStateFormula";               // root formula control 
            int nTitle = 2640;
            int nMessageFormat = 2642;
            int nInvalidMessage = 2641;
            // places where CheckFormula is handled
            VContext.Session[SessionPopupSource] = VContext.SourceID;
            // The source control ID stored in session just above is what
            // NextStateFormulaPopupClosed later reads to decide where the selection goes; an ID
            // ending in "CheckFormula" switches to the check formula settings.
            if(VContext.SourceID.EndsWith("CheckFormula"))
            {
                sourceID = "CheckFormula";                      // override it for checks
                nTitle = 2739;
                nMessageFormat = 2741;
                nInvalidMessage = 2740;
            }
            
            // Open the popup
            result = CallChildApplet("Welririx.CDR.Project.ProjFeeSetupCalcIDPopupApplet", new EventDelegate(NextStateFormulaPopupClosed), "Welririx.CDR.Project.ProjectApplication", sourceID, "Formula Popup", nTitle, nMessageFormat, nInvalidMessage);

            // Returns the result of CallChildApplet; NextStateFormulaPopupClosed is registered as
            // its close callback.
            return result;
		}
        
        /// <summary>
        /// Resolves a formula name typed into ebProjCheckFormula to a handler key by matching it
        /// against the display names of the handlers associated with the CheckFormula event, and
        /// stores a matching key on the shared check.
        /// </summary>
        public Result OnFormulaTextChange()
        {
            // Stays empty and the key stays 0 when the field is blank, in which case the method
            // returns Success without changes.
            string strFormulaName = "";
            Result result = Result.Success;
            int nFormulaKey = 0;
            string strFamily = "Welririx.CDR.Project.ProjectApplication";
            string strName = "CheckFormula";

            // Blank or whitespace-only text skips the lookup entirely.
            if (!String.IsNullOrEmpty((GetControlValue(GetDecoratedName("ebProjCheckFormula"))).ToString().Trim()))
            {
                strFormulaName = (GetControlValue(GetDecoratedName("ebProjCheckFormula"))).ToString().Trim();
                IWelririxEvent ThisEvent = (IWelririxEvent)ServerApplication.NewComponent("Welririx.Core.WelririxEvent", null, CurrentUser);
                // The family string is split by Moniker into its family and component names, which
                // with the event name identify the event to load.
                ThisEvent.ProductFamilyName = Moniker.GetFamilyName(strFamily);
                ThisEvent.BusinessObjectName = Moniker.GetCompName(strFamily);
                ThisEvent.Name = strName;
                // If the event fails to load, that failed result is returned and no key is
                // assigned.
                result = ThisEvent.Load();

                if (result.IsSuccess == true )
                {
                    // get the associated events and find the formula with matching display name
                    ThisEvent.AssociatedEvents.Load();
                    // The associated handlers are loaded just above, before iterating, so the
                    // collection is populated when enumerated.
                    IEventHandlerCollection coll = ThisEvent.AssociatedEvents;

                    foreach (IEventHandler handler in coll)
                    {
                        // Match is case-insensitive and the first match wins; for example "tax
                        // calc" matches a handler displayed as "Tax Calc".
                        if (handler.HandlerDisplayName.Equals(strFormulaName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // With no match nFormulaKey stays 0, fails the greater-than-1 test,
                            // and the check keeps its previous formula key.
                            nFormulaKey = handler.HandlerKey;
                            break;
                        }
                    }
                    
                    // if the form exists assign the value to the formula object

                    if (nFormulaKey > 1)
                    {
                        // the check formula is on the check object
                        IProcessStateStatusCheck psSc;
                        // Only the status check's formula is changed here; the state's next-state
                        // formula is untouched.
                        psSc = (IProcessStateStatusCheck)CompList.GetByID(m_ProjProcessStateStatusCheck);
                        if (psSc != null)
                        {
	                        psSc.CheckFormula.HandlerKey = nFormulaKey;
                        }
                    }
                }
            }
            return result;
        }
      /// <summary>
      /// Close callback of the formula popup: writes the selected handler key to either the check
      /// formula or the next-state formula, and shows the selected display name in the control that
      /// opened the popup.
      /// </summary>
      public Result NextStateFormulaPopupClosed(params object[] val)
      {
            // Stays empty if no source was stored, so the next-state branch is taken.
            string ctrlId = "";
            IApplicationProcessState ProjProcessState = (IApplicationProcessState)CompList.GetByID(m_ProjProcessState);       

            // The stored source is read and then removed so a later popup cannot reuse a stale
            // value.
            if (VContext.Session[SessionPopupSource] != null)
            {
                ctrlId = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
            }

            // Callbacks with no arguments or a non-GridState first argument do nothing and return
            // Success.
            if (val != null && val.Length > 0)
            {
                if (val[0] is GridState)
                {
                    GridState g = val[0] as GridState;  // status type
                    if (g != null && g.SelectedKey != null)
                    {
                        // SelectedKey is parsed as text; a non-numeric key throws FormatException
                        // to the caller.
                        int nselect = int.Parse(g.SelectedKey.ToString());

                        // Keys of 1 or less set no formula key, but the display text is still
                        // written to the source control below.
                        if (nselect > 1)                            // has formula 
                        {
                            // the check formula is on the check object
                            if (ctrlId.EndsWith("CheckFormula"))
                            {
                                IProcessStateStatusCheck psSc;
                                psSc = (IProcessStateStatusCheck)CompList.GetByID(m_ProjProcessStateStatusCheck);
                                if (psSc != null)
                                {
                                    // A source ID ending in "CheckFormula" means the popup came
                                    // from the check page, so the key goes to the shared status
                                    // check.
                                    psSc.CheckFormula.HandlerKey = nselect;
                                }
                            }
                            else // it is the main one 
                            {
                                if (ProjProcessState != null)
                                    {
	                                    // Any other source updates the edited state's next-state
	                                    // formula.
	                                    ProjProcessState.NextStateFormula.HandlerKey = nselect;
                                    }
                                }
                            }
                        // The display text is taken from the dispName cell of the first selected
                        // row and written to the source control; its result is returned.
                        if (ctrlId != null)
                            return SetControlValue(ctrlId, ((g.SelectedRows[0].Cells["dispName"].Value).ToString()));
                    }
                }
            }

            return Result.Success;
        }
      #region Helper
      /// <summary>
      /// Returns the text value of the first control whose key ends with sID, or an empty string
      /// when none does, so callers can test for an empty formula field.
      /// </summary>
      private string GetFormulaString(string sID)
      {
          string strFormula = "";
          string sKey = null;
          // Matching by suffix finds the control whatever prefix its key carries; if several keys
          // share the suffix, the first one the enumerator yields is used.
          IDictionaryEnumerator enumerator = VContext.ControlValues.GetEnumerator();
          if (enumerator != null)
          {
              while (enumerator.MoveNext())
              {
                  sKey = enumerator.Key.ToString();
                  if (sKey.EndsWith(sID))
                  {
                      // The value's string form is returned and the scan stops at the first match.
                      strFormula = enumerator.Value.ToString();
                      break;
                  }
              }

          }
          return strFormula;
      }
      #endregion
#endregion
#region Check Type Support
        /// <summary>
        /// Opens the type search popup that matches the shared check's type, passing the
        /// application type key so the search lists types for the current state's application type.
        /// </summary>
        public Result OnProjectProcessStateCheckTypesPopup()
        {

            Result result = Result.Success;
            // The first argument is passed as true; the second is filled with the application type
            // key when the state is present, otherwise it stays null.
            object[] arg = new object[2] { true, null };

            // we need to send the operation type based on types so that the search page can find them correctly, search knows nothing about tha we are doing here

            IApplicationProcessState ProjProcessState = (IApplicationProcessState)CompList.GetByID(m_ProjProcessState);
            if (ProjProcessState != null)
            {
                arg[1] = ProjProcessState.ApplicationType.ApplicationTypeKey;
            }

            // The source control ID is stored for AllCheckTypePopupClosed, which reads and removes
            // it when the popup closes.
            VContext.Session[SessionPopupSource] = VContext.SourceID;
            IProcessStateStatusCheck psSc = (IProcessStateStatusCheck)CompList.GetByID(m_ProjProcessStateStatusCheck);
            if (psSc != null)
            {
                // Conditional and not-approved condition checks share the condition type popup;
                // inspection and review checks have their own, and any other check type opens
                // nothing and returns Success.
                if (psSc.CheckType == ProjectProcessStateCheckType.CheckConditionConditional ||
                    psSc.CheckType == ProjectProcessStateCheckType.CheckConditionNotApproved)
                {
                    result = CallChildApplet("Welririx.CDR.Project.ProjConditionTypePopupApplet", new EventDelegate(AllCheckTypePopupClosed), arg);
                }
                else if (psSc.CheckType == ProjectProcessStateCheckType.CheckInspection)
                {
                    result = CallChildApplet("Welririx.CDR.Project.ProjInspectionTypePopupApplet", new EventDelegate(AllCheckTypePopupClosed), arg);
                }
                else if (psSc.CheckType == ProjectProcessStateCheckType.CheckReview)
                {
                    result = CallChildApplet("Welririx.CDR.Project.ProjReviewTypePopupApplet", new EventDelegate(AllCheckTypePopupClosed), arg);
                }
            }

            return result;
            }

        /// <summary>
        /// Close callback of the type popups: writes the selected type code into the source control
        /// and, for a key above 1, stores the key in the editor row of the check-type grid.
        /// </summary>
        public Result AllCheckTypePopupClosed(params object[] val)
        {

            
            if (val != null && val.Length > 0)
            {
                if (val[0] is GridState)
                {
                    GridState g = val[0] as GridState;  // status type
                    // Nothing is done unless the popup returned a grid with at least one selected
                    // row.
                    if (g != null && g.SelectedRows.Count > 0)
                    {

                        // The source stored by OnProjectProcessStateCheckTypesPopup is read and
                        // removed here.
                        string ctrlId = (string)VContext.Session[SessionPopupSource];
                        VContext.Session.Remove(SessionPopupSource);

                        IProcessStateStatusCheck psSc = (IProcessStateStatusCheck)CompList.GetByID(m_ProjProcessStateStatusCheck);

                        if (psSc != null)
                        {
                            int i;
                            // Finds the index of the code column for the current check type; the
                            // loop exits with i at that column, which is then used to read the
                            // selected row's cell.
                            for (i = 0; i < g.Columns.Count; i++)
                            {
                                if (psSc.CheckType == ProjectProcessStateCheckType.CheckConditionConditional ||
                                    psSc.CheckType == ProjectProcessStateCheckType.CheckConditionNotApproved)
                                {
                                    if (g.Columns[i].ID == "ConditionType.Code")
                                        break;
                                }
                                else if (psSc.CheckType == ProjectProcessStateCheckType.CheckInspection)
                                {
                                    if (g.Columns[i].ID == "InspectionType.Code")
                                        break;
                                }
                                else if (psSc.CheckType == ProjectProcessStateCheckType.CheckReview)
                                {
                                    if (g.Columns[i].ID == "ReviewType.Code")
                                        break;
                                }
                            }

                            // The code from the selected row's matching column is shown in the
                            // source control.
                            SetControlValue(ctrlId, Converter.CastToString(g.SelectedRows[0].Cells[i].Value));
                            // Keys of 1 or less leave the grid untouched after the code is
                            // written.
                            if (Int32.Parse(g.SelectedKey.ToString()) > 1)
                            {
                                GridState StateGrid = null;
                                if (psSc.CheckType == ProjectProcessStateCheckType.CheckConditionConditional ||
                                    psSc.CheckType == ProjectProcessStateCheckType.CheckConditionNotApproved)
                                {
                                    // The grid that receives the key depends on the check type,
                                    // mirroring the popup chosen when it was opened.
                                    StateGrid = FindGridState("gCheckTypeCond");
                                }
                                else if (psSc.CheckType == ProjectProcessStateCheckType.CheckInspection)
                                {
                                    StateGrid = FindGridState("gCheckTypeInspection");
                                }
                                else if (psSc.CheckType == ProjectProcessStateCheckType.CheckReview)
                                {
                                    StateGrid = FindGridState("gCheckTypeReview");
                                }

                                // The selected key goes into the first column of the grid's editor
                                // record; nothing happens when the grid is not found.
                                if (StateGrid != null)
                                    StateGrid.SetCellValue("_EDITOR_RECORD_", StateGrid.Columns[0], g.SelectedKey);
                            }
                        }
                    }
                }
                }
            // Always returns Success; failures inside are not reported to the caller.
            return Result.Success;
        }
#endregion
#region Check Type
        /// <summary>
        /// Swaps the control shown in uccCheckTypeGridSwap to the sub-view for the given check
        /// type; types without a case get the empty-grid view.
        /// </summary>
        private Result CheckTypeSwap(ProjectProcessStateCheckType nCheckType)
        {
            // Each case assigns the SwapView result, so the returned value is that of the swap
            // just performed.
            Result result = Result.Success;
            switch (nCheckType)
            {
                case ProjectProcessStateCheckType.CheckConditionConditional:
                    result = SwapView("uccCheckTypeGridSwap", PagePath + "/ProjProcessManagerStatusCheckConditionApproval.ascx");
                    break;
                case ProjectProcessStateCheckType.CheckConditionNotApproved:
                    result = SwapView("uccCheckTypeGridSwap", PagePath + "/ProjProcessManagerStatusCheckConditionUnapproved.ascx");
                    break;
                case ProjectProcessStateCheckType.CheckFee:
                    result = SwapView("uccCheckTypeGridSwap", PagePath + "/ProjProcessManagerStatusCheckFee.ascx");
                    break;
                case ProjectProcessStateCheckType.CheckInspection:
                    result = SwapView("uccCheckTypeGridSwap", PagePath + "/ProjProcessManagerStatusCheckInspection.ascx");
                    break;
                case ProjectProcessStateCheckType.CheckReview:
                    result = SwapView("uccCheckTypeGridSwap", PagePath + "/ProjProcessManagerStatusCheckReview.ascx");
                    break;
                case ProjectProcessStateCheckType.CheckContractorLicense:
                    result = SwapView("uccCheckTypeGridSwap", PagePath + "/ProjProcessManagerStatusCheckContractorLicense.ascx");
                    break;
                case ProjectProcessStateCheckType.CheckConditionOpenCase:
                    result = SwapView("uccCheckTypeGridSwap", PagePath + "/ProjProcessManagerStatusCheckOpenCase.ascx");
                    break;   
                case ProjectProcessStateCheckType.CheckFormula:
                    result = SwapView("uccCheckTypeGridSwap", PagePath + "/ProjProcessManagerStatusCheckFormula.ascx");
                    break;
                case ProjectProcessStateCheckType.CheckNone:
                    result = SwapView("uccCheckTypeGridSwap", PagePath + "/ProjProcessManagerStatusCheckNoneMessage.ascx");
                    break;
                default:
                        result = SwapView("uccCheckTypeGridSwap", PagePath + "/ProjProcessManagerCheckTypeGridEmpty.ascx");
                        break;
            }
            // PerformToWindow is set after the swap whatever its result.
            PerformToWindow = true;
            return result;
        }

        /// <summary>
        /// Routes added grid rows: license group type grids go to the base class, all others to
        /// this class's AddGridRows.
        /// </summary>
        protected override Result BindAddedGridRows(GridState grid, out bool bContinue)
        {
            //for the ContractorLicenseType grid binding, use common applet's function since the "AddGridRows" function in this class is overriden for LicenseGroupType database updation on RowAdd button click
            if (grid.Bind.EndsWith("LicenseGroupTypes"))
                return base.BindAddedGridRows(grid, out bContinue);
            
            // bContinue is set to true before delegating to AddGridRows.
            bContinue = true;
            return this.AddGridRows(grid);
        }

        /// <summary>
        /// Routes updated grid rows the same way; non-license grids are updated with an empty
        /// second argument.
        /// </summary>
        protected override Result BindUpdatedGridRows(GridState grid, out bool bContinue)
        {
            //a little hack for the ContractorLicenseType grid:Update button click on this grid equates to the dupdation of just the LicenseGroupType's GroupNumber
            if (grid.Bind.EndsWith("LicenseGroupTypes"))
                return base.BindUpdatedGridRows(grid, out bContinue);

            // bContinue is set to true before delegating to UpdateGridRows.
            bContinue = true;

            return this.UpdateGridRows(grid, "");
        }

        /// <summary>
        /// Adds new grid rows to the right collection: first by the shared check's type, then by
        /// the grid's binding, with later matches replacing the earlier result.
        /// </summary>
        protected override Result AddGridRows(GridState grid)
        {
            // Stays Success when no branch applies.
            Result tmpResult = Result.Success;

            IProcessStateStatusCheck psSc = (IProcessStateStatusCheck)CompList.GetByID(m_ProjProcessStateStatusCheck);
            if (psSc != null)
            {
                
                // The check-type branch runs for any grid while a check component exists, before
                // the binding checks below.
                if(psSc.CheckType == ProjectProcessStateCheckType.CheckConditionConditional ||
                    psSc.CheckType == ProjectProcessStateCheckType.CheckConditionNotApproved)
                {
                    tmpResult = AddConditionCheckType(true);
                }
                else if(psSc.CheckType == ProjectProcessStateCheckType.CheckFee)
                {
                    tmpResult = AddFeeCheckType(true);
                }
                else if(psSc.CheckType == ProjectProcessStateCheckType.CheckInspection)
                {
                    tmpResult = AddInspectionCheckType(true);
                }
                else if(psSc.CheckType == ProjectProcessStateCheckType.CheckReview)
                {
                    tmpResult = AddReviewCheckType(true);
                }
                else if (psSc.CheckType == ProjectProcessStateCheckType.CheckConditionOpenCase)
                {
                    tmpResult = AddOpenCaseCheckType(true);
                }
            }
            
            // no need to change this how we do checks, we reuse the existing grid for now for ApTypeProcessState
            if (grid.Bind.EndsWith(m_ApProcessStateColl))
            {
                // A grid bound to the application-type process state collection is saved through
                // OnProjApTypeProcessStateAddUpdate, and its result replaces any earlier one.
                tmpResult = OnProjApTypeProcessStateAddUpdate(true);
            }

            if(grid.Bind.EndsWith("LicenseGroupTypes"))
            {
                // License group type rows are checked for duplicates against the shared license
                // group before being added.
                ILicenseGroup newLicenseGroup = (ILicenseGroup)CompList.GetByID(m_LicGroup);
                
                if (newLicenseGroup != null)
                {
                    //check if the grid row being added is a duplicate:Contractor license type should be unique in a group
                    string gridName = GetGridName("gLicenseGroupTypes");
                    // The validation message is attached to the contractor license type column,
                    // addressed as grid name, "!" and column ID.
                    string sColVar = gridName + "!GDColContractorLicenseType";
                    string error = "";
                    bool bDupe = false;

                    // Only the first added row is examined; the group number cell must hold a
                    // boxed Int16 or the cast throws.
                    string sContractorLicenseType = grid.AddedRows[0].Cells["GDColContractorLicenseType"].Value.ToString();
                    Int16 iGroupNumber = (Int16)grid.AddedRows[0].Cells["GDColGroupNumber"].Value;
                    
                    foreach (ILicenseGroupType licGroupType in newLicenseGroup.LicenseGroupTypes)
                    {
                        // A row is a duplicate only when both the license type code and the group
                        // number match; for example adding type A to group 2 when A is already in
                        // group 2 is rejected, while A in group 3 is allowed.
                        if (sContractorLicenseType == licGroupType.ContractorLicenseType.Code && iGroupNumber == licGroupType.GroupNumber)
                        {
                            bDupe = true;
                            error = error + sContractorLicenseType + " already present for group " + iGroupNumber + ".";
                            break;
                        }
                    }

                    if (bDupe)
                    {
                        // On a duplicate only the validation message is set; nothing is added and
                        // the earlier result is returned.
                        this.SetValidationMessage(sColVar, error);
                    }
                    else
                    {
                        // Rows that pass the duplicate check are added through
                        // AddContractorLicense, whose result is returned.
                        tmpResult = AddContractorLicense(true,grid);
                    }
                }
            }

            return tmpResult;
        }
        #endregion
    }
}
