/*
 * Handles the project process manager's actions for adding deposit fee types from the process
 * tree, linking status codes to an application type, running lookup popups and checking review,
 * inspection and open case status entries. The fee type handlers take a node id from the tree
 * selection or from the "FeeTypeNode" state value and parse numeric keys out of it. They then put
 * a new fee type component into CompList under m_FeeType, save page state values and open a modal
 * page. The popup handlers store the calling control's id in session under SessionPopupSource
 * before calling a child applet, and their close callbacks read that id back to write the chosen
 * key into the control. Components shared between calls are looked up in CompList by id, and the
 * application type under m_AppTypeCompId is the main one.
 */
using System;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Billing;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.CDR;
using Welririx.CDR.CodeEnforcement;
using Welririx.CDR.Project;
using Welririx.CDR.CDRCommonApplet;

namespace Welririx.CDR.Project
{
	public partial class ProjProcessManagerApplet : CDRProcessManagerAppletBase
	{
		/// <summary>
		/// Opens the additional deposit fee page for the selected tree node. It builds the result
		/// step by step, so an error from NodeTypeMatch or an empty node id is returned without
		/// opening anything. Any exception, including a parse failure on the node id, goes to
		/// OpenErrorBox, and the result reached so far is returned.
		/// </summary>
		public Result OnAddAdditionalFeeType()
		{
			Result result=Result.Success;
			try
			{
				TreeSelectionState sel = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
				if (sel!=null)
				{
					string strNode="";
					bool actionSource=false;
					// NodeTypeMatch checks the selection against the additional deposit prefix and
					// replaces the initial success result. Through actionSource it reports whether
					// the node id should come from the selection's action node.
					result = NodeTypeMatch(sel, "gridFeeTypes","gcProcess1", m_ADDITIONALDEPOSITPREFIX,  out actionSource);
					if(result.IsSuccess)
					{
						if (actionSource) strNode=sel.ActionNodeId;
						else //if action node has no value, check if there is a backed node saved in state from 1st Render
							if (GetStateValue("FeeTypeNode")!=null)
								strNode=GetStateValue("FeeTypeNode").ToString();
						// This runs when there is no action node id and no saved "FeeTypeNode"
						// value. It adds error 21, and no fee type is created.
						if (strNode.Length==0)
						{
							result+=new Result(21,ResultSeverity.Error,"Invalid Node Selection");
						}
						else
						{
							//ApplicationType is a collection object set for the whole applet
							// for processing any applicationtype or processstatetype
							IApplicationType oApplicationType=(IApplicationType)CompList.GetByID(m_AppTypeCompId);
							// The application type is created and registered under m_AppTypeCompId
							// only when it is absent, so later handlers in this applet reuse the
							// same instance.
							if (oApplicationType==null)
							{
								oApplicationType = (IApplicationType)NewComponent(ApplicationTypeMoniker);
								CompList.Add(oApplicationType,m_AppTypeCompId);
							}
							SaveStateValue(m_FeeType,"Additional");//used by popup lookup
							if (strNode.EndsWith(m_ApplicationTypeNodeSuffix))
							{
								// A new fee type takes the m_FeeType id, and any fee type left
								// there by an earlier action is removed first.
								IFeeType oFeeType=(IFeeType)NewComponent("Welririx.CDR.Project.FeeType");
								CompList.RemoveByID(m_FeeType);
								CompList.Add(oFeeType,m_FeeType);
								// The node id is read as the additional deposit prefix followed by
								// the application type key up to the first "@". For example,
								// "ADDITIONALDEPOSIT_123@APPLICATIONTYPE" gives the three digits
								// 123. int.Parse throws on a non-numeric key, and the catch
								// below reports it through OpenErrorBox.
								oFeeType.ApplicationType.ApplicationTypeKey=int.Parse(strNode.Substring(m_ADDITIONALDEPOSITPREFIX.Length, strNode.IndexOf("@") - m_ADDITIONALDEPOSITPREFIX.Length));
								SaveStateValue("PROCESSSTATE","Fees");
								// IsMileStone is false for a fee type added at application type
								// level. The process-state branch sets it true only after the
								// process state has loaded.
								IsMileStone=false;
								SaveStateValue("CurrentMode", "Add");
								SaveStateValue("CurrentPage","ProjFeeAdditionalDeposit.aspx");
								// The modal's result becomes the method's return value.
								result = OpenModalWindow(PagePath + "/ProjFeeAdditionalDeposit.aspx", 590, 406, "Additional Deposit Fee Type");
							}
							else if (strNode.EndsWith(m_ProcessStateNodeSuffix))
							{
								//add addon fees
								int nMSPK=int.Parse(strNode.Substring(m_ADDITIONALDEPOSITPREFIX.Length, strNode.IndexOf("*") - m_ADDITIONALDEPOSITPREFIX.Length));
								int nAppTypeindex=strNode.IndexOf("*")+1;
								int nAppTypePK=int.Parse(strNode.Substring(nAppTypeindex, strNode.IndexOf("@") - nAppTypeindex));
								oApplicationType.ApplicationTypeKey=nAppTypePK;
								oApplicationType.FeeTypes.ApplicationType=nAppTypePK;
								oApplicationType.FeeTypes.AddOnProcessState=nMSPK;
								// Loads the application type's fee types, filtered to this add-on
								// process state.
								result=oApplicationType.FeeTypes.Load();

								IFeeType oFeeType=(IFeeType)NewComponent("Welririx.CDR.Project.FeeType");
								CompList.RemoveByID(m_FeeType);
								CompList.Add(oFeeType,m_FeeType);
								// The fee type is cleared before its keys are set. The add-on
								// process state key and the application type key both come from
								// the parsed node id.
								oFeeType.Clear();
								oFeeType.AddOnProcessState.ProcessStateKey=nMSPK;
								oFeeType.ApplicationType.ApplicationTypeKey=nAppTypePK;
								oFeeType.FeeTypeKey=1;
								oFeeType.FeeLibraryType.CDRProductFamily=CDRProductFamily.Projects;
								// The process state is loaded by its key. The state values are
								// saved and the modal opens only if this load succeeds.
								result=oFeeType.AddOnProcessState.LoadByKey();

								if (result.IsSuccess)
								{
									IsMileStone=true;
									SaveStateValue("PROCESSSTATE","Fees");
									SaveStateValue("CurrentMode", "Add");
									SaveStateValue("CurrentPage","ProjFeeAdditionalDeposit.aspx");
									result = OpenModalWindow(PagePath + "/ProjFeeAdditionalDeposit.aspx", 590, 406, "Additional Deposit Fee Type");
								}
							}
						}
					}

				}
				
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}
		/// <summary>
		/// Works like OnAddAdditionalFeeType, but uses the initial deposit prefix, saves "Initial"
		/// as the fee type mode, and opens ProjFeeInitialDeposit.aspx at a height of 436 instead of
		/// 406.
		/// </summary>
		public Result OnAddInitialFeeType()
		{
			Result result=Result.Success;
			try
			{
				TreeSelectionState sel = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
				if (sel!=null)
				{
					string strNode="";
					bool actionSource=false;
					result = NodeTypeMatch(sel, "gridFeeTypes","gcProcess1", m_INITIALDEPOSITPREFIX,  out actionSource);
					if(result.IsSuccess)
					{
						if (actionSource) strNode=sel.ActionNodeId;
						else //if action node has no value, check if there is a backed node saved in state from 1st Render
							if (GetStateValue("FeeTypeNode")!=null)
								strNode=GetStateValue("FeeTypeNode").ToString();
						if (strNode.Length==0)
						{
							result+=new Result(21,ResultSeverity.Error,"Invalid Node Selection");
						}
						else
						{
							//ApplicationType is a collection object set for the whole applet
							// for processing any applicationtype or processstatetype
							IApplicationType oApplicationType=(IApplicationType)CompList.GetByID(m_AppTypeCompId);
							if (oApplicationType==null)
							{
								oApplicationType = (IApplicationType)NewComponent(ApplicationTypeMoniker);
								CompList.Add(oApplicationType,m_AppTypeCompId);
							}
							SaveStateValue(m_FeeType,"Initial");//used by popup lookup
							if (strNode.EndsWith(m_ApplicationTypeNodeSuffix))
							{
								IFeeType oFeeType=(IFeeType)NewComponent("Welririx.CDR.Project.FeeType");
								CompList.RemoveByID(m_FeeType);
								CompList.Add(oFeeType,m_FeeType);
								// As in the additional path, the key starts after the prefix, here
								// the initial deposit one, and ends at the first "@".
								oFeeType.ApplicationType.ApplicationTypeKey=int.Parse(strNode.Substring(m_INITIALDEPOSITPREFIX.Length, strNode.IndexOf("@") - m_INITIALDEPOSITPREFIX.Length));
								SaveStateValue("PROCESSSTATE","Fees");
								IsMileStone=false;
								SaveStateValue("CurrentMode", "Add");
								SaveStateValue("CurrentPage","ProjFeeInitialDeposit.aspx");
								result = OpenModalWindow(PagePath + "/ProjFeeInitialDeposit.aspx", 590, 436, "Initial Deposit Fee Type");
							}
							else if (strNode.EndsWith(m_ProcessStateNodeSuffix))
							{
								//add addon fees
								int nMSPK=int.Parse(strNode.Substring(m_INITIALDEPOSITPREFIX.Length, strNode.IndexOf("*") - m_INITIALDEPOSITPREFIX.Length));
								int nAppTypeindex=strNode.IndexOf("*")+1;
								int nAppTypePK=int.Parse(strNode.Substring(nAppTypeindex, strNode.IndexOf("@") - nAppTypeindex));
								oApplicationType.ApplicationTypeKey=nAppTypePK;
								oApplicationType.FeeTypes.ApplicationType=nAppTypePK;
								oApplicationType.FeeTypes.AddOnProcessState=nMSPK;
								result=oApplicationType.FeeTypes.Load();

								IFeeType oFeeType=(IFeeType)NewComponent("Welririx.CDR.Project.FeeType");
								CompList.RemoveByID(m_FeeType);
								CompList.Add(oFeeType,m_FeeType);
								oFeeType.Clear();
								oFeeType.AddOnProcessState.ProcessStateKey=nMSPK;
								oFeeType.ApplicationType.ApplicationTypeKey=nAppTypePK;
								oFeeType.FeeTypeKey=1;
								oFeeType.FeeLibraryType.CDRProductFamily=CDRProductFamily.Projects;
								result=oFeeType.AddOnProcessState.LoadByKey();
								// As in the additional path, IsMileStone is set and the page opens
								// only after the process state loads.
								if (result.IsSuccess)
								{
									IsMileStone=true;
									SaveStateValue("PROCESSSTATE","Fees");
									SaveStateValue("CurrentMode", "Add");
									SaveStateValue("CurrentPage","ProjFeeInitialDeposit.aspx");
									result = OpenModalWindow(PagePath + "/ProjFeeInitialDeposit.aspx", 590, 436, "Initial Deposit Fee Type");
								}
							}
						}
					}

				}
				
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}

		
		/// <summary>
		/// The child applet gets two parameters: true, then the application type key. If no
		/// application type is registered, the second parameter stays null. An unloaded application
		/// type is loaded by key first.
		/// </summary>
		public Result OnProcessStateInitialFeePopup() 
		{
			Result result=Result.Success;

			object[] objParams = new object[2];
			objParams[0]=true; //is Initial Milestone
			IApplicationType oApplType=(IApplicationType)CompList.GetByID(m_AppTypeCompId);
			if (oApplType!=null)
			{
				if (!oApplType.IsLoaded)
					oApplType.LoadByKey();
				objParams[1]=oApplType.ApplicationTypeKey;

			}
			
			// The source control id is saved before the child applet is called, so the close
			// callback knows which control to fill.
			VContext.Session[SessionPopupSource] = VContext.SourceID;
			result = CallChildApplet(
				"Welririx.CDR.Project.ProjProcessStatePopupApplet",
				new EventDelegate(FeeInitialMileStonePopupClose),objParams);
			return result;
		}
		/// <summary>
		/// Acts only when the first argument is a GridState and a popup source id is in session. It
		/// removes the session entry so that a later popup does not reuse it. It then writes the
		/// grid's selected key, as a string, into the source control. In every other case it
		/// returns Success and changes nothing.
		/// </summary>
		public Result FeeInitialMileStonePopupClose(params object[] info)
		{
			if (info != null && info.Length > 0 && info[0] is GridState && VContext.Session[SessionPopupSource] != null)
			{
				string sourceID = (string)VContext.Session[SessionPopupSource];
				VContext.Session.Remove(SessionPopupSource);
				GridState gridState = info[0] as GridState;
				if (gridState != null && gridState.SelectedRows.Count>0)
				{
					foreach(GridState.GridRow r in gridState.SelectedRows)
					{
						foreach (GridState.GridCell c in r.Cells)
						{
							if (c.Column.ID != null && c.Column.Bind.CompareTo("ApplicationProcessState.ProcessStateKey") == 0)
							{
								// int.Parse throws if the bound ProcessStateKey cell is not
								// numeric, and nothing in this method catches it.
								int nMileKeyPK=int.Parse(c.Value.ToString());  
								if (nMileKeyPK>1)
								{
									IFeeType oFeeType=(IFeeType)CompList.GetByID(m_FeeType);
									break; //slight improvement in speed
								}
							}
						}
					}
				}
				// Set the control value.
				if (gridState.SelectedKey!=null) return SetControlValue(sourceID, Converter.CastToString(gridState.SelectedKey));
			}
			// Return the result of the set.
			return Result.Success;

		}
		/// <summary>
		/// Returns true only when the code in the first added grid row loads as a project status
		/// code and no link already held by the application type has the same code. The comparison
		/// is case-sensitive. A known duplicate sets STATUSCODEEXISTS and an unknown code sets
		/// INVALIDSTATUSCODE, both on the "gridId!gcCode" control. oStatus always receives the
		/// newly created component, even when the method returns false.
		/// </summary>
		private bool ValidateStatusCode(GridState grid, out IProjectStatusCode oStatus, IStatusCodeLinkCollection statusCodes)
		{
			Result result = Result.Success;
			bool add=false;
			string gridCtrlID=grid.ID + "!gcCode";
			oStatus = (IProjectStatusCode)NewComponent("Welririx.CDR.Project.ProjectStatusCode");
			if (oStatus!=null)
			{
				// There must be at least one added row, because only row 0 is read.
				oStatus.Code = (string)grid.AddedRows[0].Cells["gcCode"].Value;
				result = oStatus.Load();
				if (result.IsSuccess && !result.IsNoDataFound)
				{
					add=true;
					foreach (IStatusCodeLink scl in statusCodes)
					{
						if (scl.StatusCode.Code==oStatus.Code)
						{
							add=false;
							SetValidationMessage(gridCtrlID,STATUSCODEEXISTS);
							break;
						}
					}
				}
				else SetValidationMessage(gridCtrlID,INVALIDSTATUSCODE);
			}
			return add;
		}

		/// <summary>
		/// Adds the code from the grid's new row as a status code link on the application type. The
		/// component created on the next lines is replaced by ValidateStatusCode's out value. The
		/// link is saved with AddStatusLink before it is added to the in-memory StatusCodes
		/// collection. The grid is refreshed only when both steps succeed.
		/// </summary>
		public Result OnAddStatusCode()
		{
			Result result = Result.Success;
			IApplicationType oApplicationType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);
			IProjectStatusCode oStatus = (IProjectStatusCode)NewComponent("Welririx.CDR.Project.ProjectStatusCode");
			GridState grid = (GridState)GetControlValue(GetDecoratedName("gStatusCodes"));
			if (grid!=null && oApplicationType!=null && oStatus!=null && ValidateStatusCode(grid, out oStatus, oApplicationType.StatusCodes))
			{
				IStatusCodeLink link = (IStatusCodeLink)NewComponent("Welririx.CDR.Project.StatusCodeLink");
				if (oStatus!=null && link!=null)
				{
					oStatus.Code = (string)grid.AddedRows[0].Cells["gcCode"].Value;
					link.ApplicationTypeKey = oApplicationType;
					link.StatusCode = oStatus;
					result += link.AddStatusLink();
					if (result.IsSuccess)
					{
						result += oApplicationType.StatusCodes.Add(link);
						if (result.IsSuccess)
						{
							grid.Refresh(true);
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Finds the linked status code whose code equals the first deleted grid key. It deletes
		/// the stored link first and removes it from the collection only if that delete succeeds.
		/// If no link matches, the result stays Success. The grid is refreshed whatever the
		/// outcome.
		/// </summary>
		public Result OnDeleteStatusCode()
		{
			Result result = Result.Success;
			IApplicationType oApplicationType=(IApplicationType)CompList.GetByID(m_AppTypeCompId);
			GridState grid = (GridState)GetControlValue(GetDecoratedName("gStatusCodes"));
			IStatusCodeLink link=null;
			if (grid!=null && oApplicationType!=null)
			{
				foreach (IStatusCodeLink l in oApplicationType.StatusCodes)
				{
					//if action code are same
					if (l.StatusCode.Code==(string)grid.DeletedKeys[0])
					{
						link=l;
						break;
					}
				}
				if (link!=null)
				{
					result=link.DeleteStatusLink();
					if (result.IsSuccess)
					{
						result=oApplicationType.StatusCodes.Remove(link);
					}
				}		
			}
			if (grid!=null) grid.Refresh(true);
			return result;
		}

		/// <summary>
		/// Casts the first argument to GridState and writes its selected key into the control saved
		/// under SessionPopupSource. It does this only when the key's text is not empty.
		/// </summary>
		public Result StatusCodePopupClosed(params object[] val)
		{
			Result result = Result.Success;
			if (val.Length>0)
			{
				GridState grid=(GridState)val[0];
				if (grid!=null && grid.SelectedKey.ToString().Length>0)
				{
					SetControlValue((string)VContext.Session[SessionPopupSource],grid.SelectedKey);
				}

			}

			return result;
		}



		/// <summary>
		/// Registers the status code collection under "ProjectStatusCodes" if it is absent, and
		/// clears it if it is already there. The collection is loaded if needed. The search popup
		/// opens only when the result is still a success, and a newly created collection keeps
		/// Success.
		/// </summary>
		public Result OnStatusCodePopup()
		{
			Result result=Result.Success;
			VContext.Session[SessionPopupSource] = VContext.SourceID;
			IProjectStatusCodeCollection statusCodeCol = (IProjectStatusCodeCollection)CompList.GetByID("ProjectStatusCodes");
			if (statusCodeCol==null)
			{
				statusCodeCol=(IProjectStatusCodeCollection)NewComponent("Welririx.CDR.Project.ProjectStatusCodeCollection");
				CompList.Add(statusCodeCol, "ProjectStatusCodes");
			}
			else
			{
				result = statusCodeCol.Clear();
			}
			if (!statusCodeCol.IsLoaded) statusCodeCol.Load();
			if (statusCodeCol!=null && result.IsSuccess)
			{
				result = SystemPopupSearch("Welririx.CDR.Project.ProjectStatusCode", "ProjectStatusCode.Code", new EventDelegate(StatusCodePopupClosed));
			}
			return result;
		}
		/// <summary>
		/// Opens the status code popup only when a process state component is registered under
		/// m_ProjProcessState. It passes true and the key of that process state's application type.
		/// </summary>
		public Result OnRuleStatusSearch()
		{
			Result result = Result.Success;
			object[] objParams = new object[2];
			objParams[0]=true;
			IApplicationProcessState oProcessState = (IApplicationProcessState)CompList.GetByID(m_ProjProcessState);
			if (oProcessState!=null)
			{
				if (!oProcessState.IsLoaded)
					oProcessState.LoadByKey();
				objParams[1] = oProcessState.ApplicationType.ApplicationTypeKey;

				VContext.Session[SessionPopupSource] = VContext.SourceID;
				result = CallChildApplet("Welririx.CDR.Project.ProjStatusCodePopupApplet",new EventDelegate(OnRuleStatusSearchClose),objParams);
			}
			return result;
		}
		
		/// <summary>
		/// Follows the same close pattern as FeeInitialMileStonePopupClose: it uses the session
		/// source id once, removes it, and writes the selected key into that control.
		/// </summary>
		public Result OnRuleStatusSearchClose(params object[] info)
		{
			if (info != null && info.Length > 0 && info[0] is GridState && VContext.Session[SessionPopupSource] != null)
			{
				string sourceID = (string)VContext.Session[SessionPopupSource];
				VContext.Session.Remove(SessionPopupSource);
				GridState gridState = info[0] as GridState;
				if (gridState.SelectedKey!=null) return SetControlValue(sourceID, Converter.CastToString(gridState.SelectedKey));
			}
			// Return the result of the set.
			return Result.Success;

		}

		private Result PopulateChildNodes(string strNodeId)
		{
			Result result=Result.Success;
			try
			{
				if (strNodeId == m_ProcessState_ID || strNodeId.EndsWith("@PS"))
				{
					result = PopulateProcessStates(strNodeId);
				}
				else if (strNodeId.StartsWith("AF_"))
				{
					result = GetFeeScheduleChildNodes(strNodeId);
				}
				else if (strNodeId == m_FEESCHEDULES_ID)
				{
					result = LoadFeeSchedules(strNodeId);
				}
				else if (strNodeId.EndsWith("@FS"))
				{
					result = LoadFeeGroupFeeTypes(strNodeId);
				}
				else if(strNodeId.StartsWith("GRP_"))
				{
					result = PopulateCodeViolationGroup(strNodeId);
				}
				else if (strNodeId == m_APPLICATIONTYPES_ID || strNodeId.EndsWith("@AT"))
				{
					result = GetApplicationTypesChildNodes(strNodeId);
				}
				else if (strNodeId.StartsWith("PS@"))
				{
					// Only a "PS@" node swaps the view to the application types grid, and only
					// after it populates successfully.
					result = PopulateProcessStateNode(strNodeId);
					if(result.IsSuccess)
					{
						SwapView("uccTypes", PagePath + "/ProjApplicationTypesGrid.ascx");
					}
				}

			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}
		
		/// <summary>
		/// Adds a command with the given text and rule to the collection, tagged with a view access
		/// id. Any exception is shown with OpenErrorBox and is not thrown on.
		/// </summary>
		private void AddPopupMenuCommand(ref Welririx.UI.Web.Controls.MenuCommandCollection commands, 
			string sDisplayText, string sRule, int nViewAccessId)
		{
			try
			{
				MenuCommand menuCommand = new MenuCommand(sDisplayText, sRule);
				// Check the view access level for this control.
				menuCommand.ViewAccessId = nViewAccessId;
				commands.Add(menuCommand);
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
		}
		/// <summary>
		/// A null review type or an empty code is skipped and returns Success. Otherwise the code
		/// is validated against the application type. A failed or not-found result sets the
		/// optional message and leaves oReviewType unchanged. A valid code replaces oReviewType
		/// with a loaded component. The record for the hidden key is used when that key is above 1
		/// and both code and description match it, ignoring case. In any other case the validated
		/// component is reloaded and used. For example, "abc" with key 5, where record 5 has code
		/// "ABC" and the same description, keeps record 5.
		/// </summary>
		private Result ValidateReviewType(ref IReviewType oReviewType, IApplicationType oApType, bool bDisplayMessage, string sMsgID)
		{
			Result result = Result.Success;
			if (oReviewType!=null && oReviewType.Code.Length>0)
			{
				IReviewType reviewType = (IReviewType)ServerApplication.NewComponent(
					"Welririx.CDR.Project.ReviewType", null, base.CurrentUser);
				if (reviewType!=null)
				{
					reviewType.Code = oReviewType.Code;
					reviewType.ApplicationType = oApType;
					result=reviewType.ValidateReviewType();
					if (result.HasFailed || result.IsNoDataFound)
					{
						// Set the validation message.
						if (bDisplayMessage)
							SetValidationMessage(sMsgID, "Invalid value for Review Type");
					}
					else
					{
						//check values for hidden ReviewTypeKey
						if (oReviewType.ReviewTypeKey>1)
						{
							IReviewType oReviewById = (IReviewType)ServerApplication.NewComponent(
								"Welririx.CDR.Project.ReviewType", null, base.CurrentUser);
							if (oReviewById != null)
							{
								oReviewById.ReviewTypeKey=oReviewType.ReviewTypeKey;
								oReviewById.LoadByKey();
								if (((oReviewType.Code.ToUpper().Equals(oReviewById.Code.ToUpper()))  && 
									(oReviewType.Description.ToUpper().Equals(oReviewById.Description.ToUpper()))))
								{
									//add reviewtype foreignkey
									oReviewType=oReviewById;
								}
								else //code or description differs from the stored key, use the validated code
								{
									reviewType.LoadByKey();
									oReviewType = reviewType;
								}
							}							
						}
						else // is new or reclick then back key is 0
						{
							reviewType.LoadByKey();
							oReviewType = reviewType;
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Follows the same rules as ValidateReviewType, applied to inspection types. A valid code
		/// replaces oInspectionType with the record for the hidden key when code and description
		/// match it, ignoring case, and with the validated component otherwise.
		/// </summary>
		private Result ValidateInspectionType(ref IInspectionType oInspectionType, IApplicationType oApType, bool bDisplayMessage, string sMsgID)
		{
			Result result = Result.Success;
			if (oInspectionType!=null && oInspectionType.Code.Length>0)
			{
				IInspectionType inspectionType = (IInspectionType)ServerApplication.NewComponent(
					"Welririx.CDR.Project.InspectionType", null, base.CurrentUser);
				if (inspectionType!=null)
				{
					inspectionType.Code = oInspectionType.Code;
					inspectionType.ApplicationType = oApType;
					result=inspectionType.ValidateInspectionType();
					if (result.HasFailed || result.IsNoDataFound)
					{
						// Set the validation message.
						if (bDisplayMessage)
							SetValidationMessage(sMsgID, "Invalid value for Inspection Type");
					}
					else
					{
						//check values for hidden InspectionTypeKey
						if (oInspectionType.InspectionTypeKey>1)
						{
							IInspectionType oInspectionById = (IInspectionType)ServerApplication.NewComponent(
								"Welririx.CDR.Project.InspectionType", null, base.CurrentUser);
							if (oInspectionById != null)
							{
								oInspectionById.InspectionTypeKey=oInspectionType.InspectionTypeKey;
								oInspectionById.LoadByKey();
								if (((oInspectionType.Code.ToUpper().Equals(oInspectionById.Code.ToUpper()))  && 
									(oInspectionType.Description.ToUpper().Equals(oInspectionById.Description.ToUpper()))))
								{
									//add inspectiontype foreignkey
									oInspectionType=oInspectionById;
								}
								else //code or description differs from the stored key, use the validated code
								{
									inspectionType.LoadByKey();
									oInspectionType = inspectionType;
								}
							}							
						}
						else // is new or reclick then back key is 0
						{
							inspectionType.LoadByKey();
							oInspectionType = inspectionType;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// An empty CaseInfoStatus skips all checks and returns Success. Otherwise the status must
		/// exist as a code enforcement status code, and if it does, the stored code replaces the
		/// entered one. It is then compared, ignoring case, with the status check's other case
		/// status checks. When adding, every existing entry is compared. When editing, the entry
		/// with the same key is skipped, so a record does not match itself. The first duplicate
		/// found sets error 21 and the grid message.
		/// </summary>
		private Result ValidateOpenCases(IProcessStateCaseStatusCheck oOpen,IProcessStateStatusCheck oStatusCheck, bool bAdd)
		{ 
			Result result=Result.Success;
			if (oOpen.CaseInfoStatus.Length>0)
			{
				// A null component skips the existence check, so the result stays Success and the
				// duplicate check still runs.
				Welririx.CDR.CodeEnforcement.IStatusCode oStatus=(Welririx.CDR.CodeEnforcement.IStatusCode)NewComponent("Welririx.CDR.CodeEnforcement.StatusCode",base.CurrentUser);
				if (oStatus!=null)
				{
					oStatus.Code=oOpen.CaseInfoStatus;
					result=oStatus.CheckInDatabase();
					if (result.HasFailed || result.IsNoDataFound)
					{
						string strGridName = GetGridName("gOpenCheckTypeStatus");
						string sgcValidControlID = strGridName + "!gcStatus";
						SetValidationMessage(sgcValidControlID, "Invalid value for Status Code");
					}
					else
					{
						// The stored code replaces the entered one, so the duplicate comparison
						// and the saved value use the database spelling.
						oOpen.CaseInfoStatus=oStatus.Code;
					}
				}
				if (result.IsSuccess && !result.IsNoDataFound)
				{
					string strGridName, sgcValidControlID;
					foreach (IProcessStateCaseStatusCheck oCheck in oStatusCheck.ProcessStateCaseStatusCheck)
					{
						if (((bAdd==false) && 
							(oCheck.ProcessStateCaseStatusCheckKey!=oOpen.ProcessStateCaseStatusCheckKey)) ||
							((bAdd))
							)
						{
							if ((oOpen.CaseInfoStatus.Length==0 && oCheck.CaseInfoStatus.Length==0) ||
								
								(oOpen.CaseInfoStatus.Length>0 && oCheck.CaseInfoStatus.ToUpper()==
								oOpen.CaseInfoStatus.ToUpper())
								)
							{
								result = new Result(21,ResultSeverity.Error,"Found existing Open Case Status Check");
								strGridName = GetGridName("gOpenCheckTypeStatus");
								sgcValidControlID = strGridName + "!gcStatus";
								SetValidationMessage(sgcValidControlID, "Found existing Open Case Status Code");
								break;//get out of for loop
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Opens the penalty assessment code popup and passes the current text of the code control.
		/// </summary>
		public Result OnPenaltyCodePopupOpen() 
		{
			Result result=Result.Success;
			result += CallChildApplet(m_PenaltyAssessmentCode_POPUPApplet,
				new EventDelegate(OnPenaltyCodePopupClose),Converter.CastToString(GetControlValueContaining(m_CODEControl)));	
			return result;
		}
       
		/// <summary>
		/// Copies the "PenaltyCode.Code" cell of the first selected row into the code control.
		/// Other selected rows are ignored.
		/// </summary>
		public Result OnPenaltyCodePopupClose(params object[] p_objGridState)
		{
			Result result=Result.Success;
			// Check if the value is a gridState.
			if (p_objGridState != null && p_objGridState.Length > 0)
			{
				GridState gridState = (GridState)p_objGridState[0];
				if (gridState.SelectedRows.Count > 0)
				{
					SetControlValueContaining(m_CODEControl, Converter.CastToString(gridState.SelectedRows[0].Cells["PenaltyCode.Code"].Value));
				}
			}
			return result;
		}
		public Result OnBillTypePopup()
		{
			Result result = Result.Success;
			result=CallChildApplet("Welririx.CDR.BillTypePopupApplet",new EventDelegate(OnBillTypePopupClose), true);
			return result;
		}
        
		/// <summary>
		/// For each selected cell bound to BillType.BillTypeKey whose value is above 1, this loads
		/// that bill type into the component under m_BillTypeCompId and sets the application type's
		/// BillTypeKey. With several selected rows, the last qualifying row wins. For example,
		/// selected rows with keys 4 and 9 leave BillTypeKey at 9.
		/// </summary>
		public Result OnBillTypePopupClose(params object[] val)
		{
			Result result=Result.Success;
			if (val!=null && val.Length>0 && val[0] is GridState)
			{
				GridState gridState = val[0] as GridState;

				if (gridState!=null && gridState.SelectedRows.Count>0)
				{
					foreach (GridState.GridRow row in gridState.SelectedRows)
					{
						foreach (GridState.GridCell c in row.Cells)
						{
							if (c.Column.ID!=null && c.Column.Bind.CompareTo("BillType.BillTypeKey")==0)
							{
								int BillTypePK=int.Parse(c.Value.ToString());  

								if (BillTypePK>1)
								{
									IApplicationType appType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);
									IBillType billType = (IBillType)CompList.GetByID(m_BillTypeCompId);
									if (appType!=null)
									{
										billType.BillTypeKey=BillTypePK;
										billType.LoadByKey();
										appType.BillTypeKey=BillTypePK;
									}	
								}
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Opens the category lookup applet with the argument true and routes its close to
		/// OnCategoryPopupClose.
		/// </summary>
		public Result OnCategoryPopup()
		{
			Result result=Result.Success;
			result += CallChildApplet("Welririx.CDR.Project.CategoryLookupApplet",
				new EventDelegate(OnCategoryPopupClose), true);
			return result;
		}
	}
}
