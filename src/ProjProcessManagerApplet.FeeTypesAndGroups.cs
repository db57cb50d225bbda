/*
 * Handles the process manager's tree and modal-page actions for fee types and fee groups. Each
 * "On..." handler reads the selected tree node, parses keys out of its id, puts a fee type or fee
 * group component into CompList under a fixed id, records CurrentPage and CurrentMode in state,
 * and opens a modal page. OnSaveFeeType and OnSaveFeeGroup check the form, including a duplicate
 * check in Add mode, and close the modal under a named action. UpdateFeeType, SaveFeeType and
 * SaveFeeGroup write the component that is already in CompList inside a transaction. The handler
 * that fills CompList must therefore run before the matching write, and the IsMileStone flag it
 * sets decides how the fee type list is reloaded afterwards.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.CDR;
using Welririx.CDR.Project;
using Welririx.CDR.CDRCommonApplet;

namespace Welririx.CDR.Project
{
	// ProcessManagerApplet is reponsible for updating process
	//	types and events for Welririx.Component
	public partial class ProjProcessManagerApplet : CDRProcessManagerAppletBase
	{
		public Result OnUpdateFeeType (int FeeTypeKey)
		{
			Result result = Result.Success;
			int nPos = 0;

			// The key is kept in state so UpdateFeeType can restore it if the component's own key
			// is 1 or less.
			this.SaveStateValue(m_FeeTypeKey, FeeTypeKey);

			TreeSelectionState state = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
			// With no tree selection, nothing opens and Success is returned.
			if (null == state)
				return result;

			string treeNodeId = "";
			GridState gridFeeTypes = (GridState)GetControlValueContaining("gridFeeTypes");
			// A fee type node of a fee group has the fee type key for its id and no grid: the fee
			// type opens as from the fee node of its class under its application type.
			bool feeGroupNode = state.ActionNodeId == FeeTypeKey.ToString();
			if (null == gridFeeTypes && !feeGroupNode)
				return result;
			string nodePrefix = "";

			// For a non-group node, the grid's Bind text picks the node prefix. IndexOf must be
			// above 0, so a match at the very first character does not count.
			if (feeGroupNode)
				treeNodeId = GetFeeTypeClassNodeId(FeeTypeKey);
			else if (gridFeeTypes.Bind.IndexOf("DepositFee") > 0)
				nodePrefix = m_INITIALDEPOSITPREFIX;
			else if (gridFeeTypes.Bind.IndexOf("AtCost") > 0)
				nodePrefix = m_ATCOSTPREFIX;
			else if (gridFeeTypes.Bind.IndexOf("AdditionalDeposit") > 0)
				nodePrefix = m_ADDITIONALDEPOSITPREFIX;
			else
				nodePrefix = m_REGULARPREFIX;

			bool isMilestoneNode = false;

			if (!feeGroupNode)
				result = NodeTypeMatch(state, "gridFeeTypes", "gcProcess1", nodePrefix, out isMilestoneNode);
			if (!result.IsSuccess)
				return result;
			// treeNodeId comes from one of three places: the action node id for a milestone node,
			// the saved "FeeTypeNode" value for other grid nodes, or the class node id for a fee
			// group node.
			if (isMilestoneNode)
				treeNodeId = state.ActionNodeId;
			else if (!feeGroupNode && GetStateValue("FeeTypeNode") != null)
				treeNodeId = GetStateValue("FeeTypeNode").ToString();

			// An empty id means none of those sources gave a node, so a severe result with code 21
			// is returned.
			if (0 == treeNodeId.Length)
			{
				result += new Result(21, ResultSeverity.Severe, "Invalid Node Selection");
				return result;
			}

			try
			{
				// The new component replaces whatever was under m_FeeType, so the later save or
				// update works on this fee type.
				IFeeType feeType = (IFeeType)ServerApplication.NewComponent("Welririx.CDR.Project.FeeType", null, CurrentUser);

				CompList.RemoveByID(m_FeeType);
				CompList.Add(feeType, m_FeeType);

				if (feeType != null)
				{
					feeType.FeeTypeKey = FeeTypeKey;

					result = feeType.LoadByKey();

					// The application type component is reused if CompList already holds one, and
					// created only on first use.
					IApplicationType applicationType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);
					if (applicationType == null)
					{
						applicationType = (IApplicationType)base.NewComponent(ApplicationTypeMoniker);
						CompList.Add(applicationType, m_AppTypeCompId);
					}

					this.SaveStateValue("PROCESSSTATE", "Fees");
					// The application type key is the digits just before '@'. For ids ending in
					// PROCESSSTATE they start after the first '*', otherwise after the first '_'.
					// For example, "X_12@Y" gives nPos 2 and Substring(2, 3-2)... more precisely,
					// for "AB_12@Y" nPos is 3, '@' is at 5, and Substring(3, 2) gives "12". An id
					// without '@' throws here, and the catch shows the error.
					if (treeNodeId.EndsWith("PROCESSSTATE"))
					{
						nPos = treeNodeId.IndexOf(new string('*', 1)) + 1;
					}
					else
					{
						nPos = treeNodeId.IndexOf("_") + 1;
					}
					applicationType.ApplicationTypeKey = int.Parse(treeNodeId.Substring(nPos, treeNodeId.IndexOf("@") - nPos));

					// NoDataFound counts as a failure here, and the key above has already been set
					// even when the load failed.
					if (result.IsSuccess && result != Result.NoDataFound)
					{
						// UpdateFeeType reads IsMileStone to narrow its reload of the fee type
						// list to this process state.
						if (treeNodeId.EndsWith("PROCESSSTATE"))
							IsMileStone = true;
						else
							IsMileStone = false;

						// Each prefix opens its own page in Update mode. The checks are separate
						// ifs, not else-ifs.
						if (treeNodeId.StartsWith(m_ATCOSTPREFIX))
						{
							this.SaveStateValue("CurrentPage", "ProjFeeAtCost.aspx");
							this.SaveStateValue("CurrentMode", "Update");
							result = OpenModalWindow(PagePath + "/ProjFeeAtCost.aspx", 560,496, "At Cost Fee Type");
						}
						if (treeNodeId.StartsWith(m_ADDITIONALDEPOSITPREFIX))
						{
							this.SaveStateValue("CurrentMode", "Update");
							this.SaveStateValue("CurrentPage", "ProjFeeAdditionalDeposit.aspx");
							result = OpenModalWindow(PagePath + "/ProjFeeAdditionalDeposit.aspx", 590,406, "Additional Deposit Fee Type");
						}
						if (treeNodeId.StartsWith(m_INITIALDEPOSITPREFIX))
						{
							this.SaveStateValue("CurrentMode", "Update");
							this.SaveStateValue("CurrentPage", "ProjFeeInitialDeposit.aspx");
							result = OpenModalWindow(PagePath + "/ProjFeeInitialDeposit.aspx", 590,436, "Initial Deposit Fee Type");
						}
						// Both regular branches set the same state and open the same page.
						if (treeNodeId.StartsWith(m_REGULARPREFIX))
						{
							if (treeNodeId.EndsWith("PROCESSSTATE"))
							{
								this.SaveStateValue("CurrentMode", "Update");
								this.SaveStateValue("CurrentPage", "ProjFeeStandard.aspx");
								result = OpenModalWindow(PagePath + "/ProjFeeStandard.aspx", 590,386, "Fee Type");
							}
							else
							{
								this.SaveStateValue("CurrentPage", "ProjFeeStandard.aspx");
								this.SaveStateValue("CurrentMode", "Update");
								result = OpenModalWindow(PagePath + "/ProjFeeStandard.aspx", 590,386, "Fee Type");
							}
						}
					}
					else
						OpenMessageBox("Failed to load the selected fee type");
				}
			}
			catch (System.Exception e)
			{
				// On an exception the error box is shown and result keeps its last value.
				OpenErrorBox(e);
			}
			return result;
		}


		public Result OnSaveFeeType ()
		{
			Result result = Result.Success;
			bool bValidFeeClass = false;
			// This default of 1 is never used for saving: without a fee type, bValidFeeClass stays
			// false and nothing is written.
			int applicationTypeKey = 1;
			try
			{
				IFeeType feeType = (IFeeType)CompList.GetByID(m_FeeType);

				if (feeType != null)
				{
					string cond = (string)GetControlValueContaining("ebConditionFormula");
					// A null value means the control was not found, so the formula is kept. Only
					// an empty or all-space entry clears it.
					if (cond != null && cond.Trim().Length == 0)
						feeType.AddOnConditionFormula.Clear();

					applicationTypeKey = feeType.ApplicationType.ApplicationTypeKey;

					Result ret = Result.Success;
					// The fee class is valid only if the library fee type loads in the Project
					// family and its FeeClass equals GetFeeTypeClass().
					feeType.FeeLibraryType.CDRProductFamily = CDRProductFamily.Project;
					ret = feeType.FeeLibraryType.LoadByID();
					if(ret.IsSuccess && !ret.IsNoDataFound)
					{
						Welririx.CDR.ApplicationFeeType classType = GetFeeTypeClass();
						if(classType == feeType.FeeLibraryType.FeeClass)
							bValidFeeClass = true;
					}
					// An invalid class puts the message on ebFeeCode, and the bValidFeeClass test
					// below stops the modal from closing.
					if (!bValidFeeClass)
					{
						string errMsg = LoadLocalString("InvalidFeeLibraryTypeMsg", typeof(ProjProcessManagerApplet));
						
						SetValidationMessage("ebFeeCode",errMsg);
					}

					// Each linked milestone whose code is not blank gets the fee type's
					// application type key before it is loaded.
					if (feeType.AddOnProcessState.Code.Trim() != "")
					{
						feeType.AddOnProcessState.ApplicationType.ApplicationTypeKey = applicationTypeKey;
						feeType.AddOnProcessState.Load();
					}

					if (feeType.AdditionalDepositMilestone.Code.Trim() != "")
					{
						feeType.AdditionalDepositMilestone.ApplicationType.ApplicationTypeKey = applicationTypeKey;
						feeType.AdditionalDepositMilestone.Load();
					}

					if (feeType.PayFeeMilestone.Code.Trim() != "")
					{
						feeType.PayFeeMilestone.ApplicationType.ApplicationTypeKey = applicationTypeKey;
						feeType.PayFeeMilestone.Load();
					}

					if (feeType.InitialDepositFeeLibraryType.FeeDescription.Trim() != "")
						feeType.InitialDepositFeeLibraryType.Load();

					// The fee group box holds the group's code; an empty box takes the fee type out
					// of its group.
					if (feeType.FeeGroup.Code.Trim() != "")
						feeType.FeeGroup.LoadByID();
					else
						feeType.FeeGroup.Clear();
				}

				if (bValidFeeClass == true && ValidatePageControls ())
				{
					string currentMode = (string)GetStateValue("CurrentMode");
					// Update mode closes at once under "UpdateFeeType" and skips the duplicate
					// check below.
					if (currentMode == "Update")
					{
						return CloseModalView("UpdateFeeType");
					}
					string descr = (string)GetControlValue("ebFeeDescription");
					descr = descr.Trim();

					string state = (string)GetControlValue("ebProcessState");
					state = state.Trim();

					// A fresh probe component with the same application type, process state code
					// and library fee type key is loaded. If a record is found, the fee type
					// already exists, so a message is shown and the modal stays open.
					IFeeType curFeeType = (IFeeType)ServerApplication.NewComponent("Welririx.CDR.Project.FeeType", null, CurrentUser);
					if (curFeeType != null)
					{
						curFeeType.ApplicationType.ApplicationTypeKey = applicationTypeKey;
						curFeeType.AddOnProcessState.Code = state;
						curFeeType.AddOnProcessState.ApplicationType.ApplicationTypeKey = applicationTypeKey;
						curFeeType.FeeLibraryType.FeeTypeKey = feeType.FeeLibraryType.FeeTypeKey;
						
						// check if the combination is already added;
						result = curFeeType.LoadByID();
						if (result.IsSuccess && result != Result.NoDataFound)
						{
							OpenMessageBox("Fee Type " + descr + " already exists.");
							return result;
						}
					}
					result = CloseModalView("SaveFeeType");
				}

			}
			catch (System.Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}

		public Result OnSaveFeeGroup()
		{
			Result result = Result.Success;
			try
			{
				string currentMode = (string)GetStateValue("CurrentMode");
				// Update mode closes under "UpdateFeeGroup" with no duplicate check.
				if (currentMode == "Update")
				{
					return CloseModalView("UpdateFeeGroup");
				}
				string descr = (string)GetControlValue("ebFeeGroup");
				descr = descr.Trim();

				// A probe group with the entered code is loaded. A hit means the code is taken, so
				// the modal stays open.
				IFeeGroup curFeeGroup = (IFeeGroup)ServerApplication.NewComponent("Welririx.CDR.Project.FeeGroup", null, CurrentUser);
				if (curFeeGroup != null)
				{
					curFeeGroup.Code = descr;
					// check if the combination is already added;
					result = curFeeGroup.LoadByID();
					if (result.IsSuccess && result != Result.NoDataFound)
					{
						OpenMessageBox("Fee Group " + descr + " already exists.");
						return result;
					}
				}
				result = CloseModalView("SaveFeeGroup");
			}
			catch (System.Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}

		public Result UpdateFeeType()
		{
			Result result = Result.Success;
			IFeeType feeType = (IFeeType)CompList.GetByID(m_FeeType);
			try
			{		
				if (feeType != null)
				{
					// OnAddFeeType sets the key to 1 as a placeholder. A key of 1 or less is
					// replaced by the key OnUpdateFeeType saved in state, and int.Parse throws if
					// that value is missing or not a number.
					if (feeType.FeeTypeKey <= 1) // hardcoded value
						feeType.FeeTypeKey = int.Parse(GetStateValue(m_FeeTypeKey).ToString());

					// Only an empty name or a name that is exactly one space clears the formula.
					// Two spaces would not match.
					if (feeType.AddOnConditionFormula.HandlerDisplayName.Length == 0 || feeType.AddOnConditionFormula.HandlerDisplayName.CompareTo(" ") == 0)
						feeType.AddOnConditionFormula.Clear();

					if (feeType.AddOnProcessState.Code.Length == 0  || feeType.AddOnProcessState.Code.CompareTo(" ") == 0)
						feeType.AddOnProcessState.Clear();
					else if (feeType.AddOnProcessState.Code.Length > 0)
					{
						// The process state needs the fee type's application type, which is loaded
						// first, before the state itself loads.
						feeType.AddOnProcessState.ApplicationType.ApplicationTypeKey = feeType.ApplicationType.ApplicationTypeKey;
						feeType.AddOnProcessState.ApplicationType.LoadByKey();
						feeType.AddOnProcessState.Load();
					}

					feeType.ProcessCollectionsRecursively = true;
					feeType.BeginTransaction("UpdateFeeType");

					// Access group update, Update and commit each run only while the result is
					// still a success. A failed access group update or a failed Update rolls the
					// transaction back.
					result += UpdateFeeTypeAccessGroup(ref feeType);

					if (result.IsSuccess)
					{
						result += feeType.Update();
						if (result.IsSuccess)
						{
							result += feeType.CommitTransaction("UpdateFeeType");
							if (result.IsSuccess)
							{
								// The application type component must already be in CompList. Its
								// fee type list is reloaded for this application type, and also
								// for this process state when IsMileStone is set, and then the
								// grid is refreshed.
								IApplicationType applicationType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);
								applicationType.FeeTypes.Clear();
								applicationType.FeeTypes.ApplicationType = feeType.ApplicationType.ApplicationTypeKey;
								if (IsMileStone)
									applicationType.FeeTypes.AddOnProcessState = feeType.AddOnProcessState.ProcessStateKey;
								result += applicationType.FeeTypes.Load();

								GridState feetypeGrid = (GridState)GetControlValueContaining("gridFeeTypes");
								if (feetypeGrid != null)
									feetypeGrid.Refresh(true);
							}
						}
						else
						{
							feeType.RollBackTransaction("UpdateFeeType");
						}
					}
					else
					{
						feeType.RollBackTransaction("UpdateFeeType");
						OpenMessageBox("Failed to update the fee type");	
					}
				}
				// The page is reset to the tree whether the update succeeded or not, unless an
				// exception skipped this line.
				this.SaveStateValue("CurrentPage", "ProjFeeScheduleTree.aspx");
			}
			catch (System.Exception e)
			{
				// The rollback result is added to result before the error box is shown.
				result += feeType.RollBackTransaction("UpdateFeeType");
				OpenErrorBox(e);
			}
			return result;
		}

		/// <summary>
		/// Builds a node that keeps the given id and adds Edit and Delete context menu commands,
		/// each with its own view access id. It then queues a replace command and a
		/// CmdNoMoreTreeNodes command for that id on the page.
		/// </summary>
		private void ReplaceNodeFeeTypeTreeCommands(string sNodeId, string strGroup, string strFeeTypeDesc, int nFeeTypeKey)
		{
			//adding new Tree node
			// The replacement node keeps the old node id; only its text and context menu change.
			TreeNodeWeb feeTypeNode = new TreeNodeWeb (sNodeId, strFeeTypeDesc);
			feeTypeNode.IconUrl	=	"none";

			MenuCommand menuCommand = new MenuCommand(EditFeeTypeDisplayText, EditFeeTypeHandler);
			menuCommand.ViewAccessId = EditFeeTypeAccessID;
			feeTypeNode.ContextMenu.Add(menuCommand);

			menuCommand = new MenuCommand(DeleteFeeTypeDisplayText, DeleteFeeTypeHandler);
			menuCommand.ViewAccessId = DeleteFeeTypeAccessID;
			feeTypeNode.ContextMenu.Add(menuCommand);

			base.Page.AddCommand(new CmdTreeReplaceNode(m_PROCESSMANAGER_TREE_ID, sNodeId, feeTypeNode));
			base.Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, sNodeId));
		}

		public Result OnAddFeeType()
		{
			Result result = Result.Success;

			try
			{
				TreeSelectionState state = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
				if (null == state)
					return result;

				IApplicationType applicationType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);
				if (applicationType == null)
				{
					applicationType = (IApplicationType)base.NewComponent(ApplicationTypeMoniker);
					CompList.Add(applicationType, m_AppTypeCompId);
				}

				// A fee group node ("<code>@FS") names no application type: the new fee type keeps the
				// one the manager holds and goes into that group; with none held, no form opens.
				bool feeGroupNode = state.ActionNodeId.EndsWith("@FS");
				// The early exit returns whatever OpenMessageBox returns.
				if (feeGroupNode && applicationType.ApplicationTypeKey == 0)
					return OpenMessageBox("Open an application type before creating a fee type in a fee group.");
				// For an "AF_" id the key sits between index 3 and '@': "AF_12@X" gives
				// Substring(3, 5-3), which is "12". For a fee group id, the group code is
				// everything before the last "@FS", so "G1@FS" gives "G1".
				if (state.ActionNodeId.StartsWith("AF_") || feeGroupNode)
				{
					if (!feeGroupNode)
						applicationType.ApplicationTypeKey = int.Parse(state.ActionNodeId.Substring(3, state.ActionNodeId.IndexOf("@") - 3));

					IFeeType feeType = (IFeeType)base.NewComponent("Welririx.CDR.Project.FeeType");

					CompList.RemoveByID(m_FeeType);
					CompList.Add(feeType, m_FeeType);

					feeType.ApplicationType.ApplicationTypeKey = applicationType.ApplicationTypeKey;
					if (feeGroupNode)
						feeType.FeeGroup.Code = state.ActionNodeId.Substring(0, state.ActionNodeId.LastIndexOf("@FS"));
					this.SaveStateValue("PROCESSSTATE", "Fees");
					// IsMileStone is cleared so SaveFeeType's reload lists all fee types of the
					// application type, not only those of one process state.
					IsMileStone = false;
					this.SaveStateValue("CurrentPage", "ProjFeeStandard.aspx");
					this.SaveStateValue("CurrentMode", "Add");
					result = OpenModalWindow(PagePath + "/ProjFeeStandard.aspx", 590,406, "Standard Fee Type");
				}
				else
				{
					
					// Other ids hold a three-character prefix, then the process state key before
					// '*', then the application type key before '@'. For "XX_7*12@Y", '*' is at 4,
					// giving "7", and firstIndex is 5 with '@' at 7, giving "12".
					int processStateKey	= int.Parse(state.ActionNodeId.Substring(3, state.ActionNodeId.IndexOf("*") - 3));
					int firstIndex		= state.ActionNodeId.IndexOf("*")+1;
					int applicationTypeKey = int.Parse(state.ActionNodeId.Substring(firstIndex, state.ActionNodeId.IndexOf("@") - firstIndex));

					applicationType.ApplicationTypeKey = applicationTypeKey;
					applicationType.FeeTypes.ApplicationType = applicationTypeKey;
					applicationType.FeeTypes.AddOnProcessState = processStateKey;
					// This load's result is overwritten by the process state load below, which
					// alone decides whether the form opens.
					result = applicationType.FeeTypes.Load();


					IFeeType feeType = (IFeeType)base.NewComponent("Welririx.CDR.Project.FeeType");

					CompList.RemoveByID(m_FeeType);
					CompList.Add(feeType, m_FeeType);

					feeType.Clear();
					feeType.AddOnProcessState.ProcessStateKey = processStateKey;
					feeType.ApplicationType.ApplicationTypeKey = applicationTypeKey;
					// 1 is the placeholder key that UpdateFeeType treats as unset.
					feeType.FeeTypeKey = 1;	//hardcoded value.
					feeType.FeeLibraryType.CDRProductFamily = CDRProductFamily.Project;

				
					result = feeType.AddOnProcessState.LoadByKey();
					if (result.IsSuccess)
					{
						// IsMileStone makes SaveFeeType's reload filter by this process state.
						IsMileStone = true;
						this.SaveStateValue("PROCESSSTATE", "Fees");
						this.SaveStateValue("CurrentPage", "ProjFeeStandard.aspx");				
						this.SaveStateValue("CurrentMode", "Add");
						result = OpenModalWindow(PagePath + "/ProjFeeStandard.aspx", 590,406, "Standard Fee Type");
					}
				}
			}
			catch (System.Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}
		
		public Result SaveFeeType ()
		{
			Result result = Result.Success;
			try
			{
				// Both the application type and the fee type must be in CompList. If either is
				// missing, Success is returned with nothing saved.
				IApplicationType applicationType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);

				if (applicationType != null)
				{
					IFeeType feeType = (IFeeType)CompList.GetByID(m_FeeType);
					if (feeType != null)
					{
					
						// The key comes from the application type component that OnAddFeeType set,
						// overriding whatever the page left on the fee type.
						feeType.ApplicationType.ApplicationTypeKey = applicationType.ApplicationTypeKey;

						if (feeType.AddOnProcessState.Code.Length == 0 || feeType.AddOnProcessState.Code.CompareTo(" ") == 0)
							feeType.AddOnProcessState.Clear();
						else
						{
							feeType.AddOnProcessState.ApplicationType.ApplicationTypeKey = applicationType.ApplicationTypeKey;
							feeType.AddOnProcessState.ApplicationType.LoadByKey();
							feeType.AddOnProcessState.Load();
						}

						feeType.ProcessCollectionsRecursively = true;

						if (feeType.AddOnConditionFormula.HandlerDisplayName.Length == 0 || feeType.AddOnConditionFormula.HandlerDisplayName.CompareTo(" ") == 0)
							feeType.AddOnConditionFormula.Clear();

						// Add runs first, then the access group is created, then the commit. A
						// failed Add or a failed access group step rolls back.
						feeType.BeginTransaction("SaveFeeType");
						result = feeType.Add();
						if ( result.IsSuccess )
						{
							result += CreateFeeTypeAccessGroup(ref feeType);
							if( result.IsSuccess )
							{
								result += feeType.CommitTransaction("SaveFeeType");
								if (result.IsSuccess)
								{
									// The reload mirrors UpdateFeeType, and IsClean is set only
									// after a successful commit.
									applicationType.FeeTypes.Clear();
									applicationType.FeeTypes.ApplicationType = feeType.ApplicationType.ApplicationTypeKey;
									if (IsMileStone)
										applicationType.FeeTypes.AddOnProcessState = feeType.AddOnProcessState.ProcessStateKey;
									result += applicationType.FeeTypes.Load();

									GridState feetypeGrid = (GridState)GetControlValueContaining("gridFeeTypes");
									if( feetypeGrid != null )
										feetypeGrid.Refresh(true);
									IsClean = true;
								}
							}
							else
							{
								feeType.RollBackTransaction("SaveFeeType");
							}
						}
						else
						{
							feeType.RollBackTransaction("SaveFeeType");
						}
					}
				}
			}
			catch (System.Exception e)
			{
				OpenErrorBox(e);
			}
			return result;		
		}

		public Result OnAddFeeGroup()
		{
			Result result = Result.Success;
			try
			{
				// Any earlier group component is removed so the Add form starts from a blank one.
				// If creation returns null, the form still opens but SaveFeeGroup finds nothing to
				// add.
				IFeeGroup feeGroup = (IFeeGroup)CompList.GetByID(m_FeeGroup);
				if (feeGroup != null)
				{
					CompList.Remove(feeGroup, m_FeeGroup);
				}

				feeGroup = (IFeeGroup)ServerApplication.NewComponent("Welririx.CDR.Project.FeeGroup", null, CurrentUser);
				if (feeGroup != null)
				{
					
					CompList.Add(feeGroup, m_FeeGroup);
				}

				this.SaveStateValue("CurrentPage", "ProjFeeGroup.aspx");
				this.SaveStateValue("CurrentMode", "Add");
				result = OpenModalWindow(PagePath + "/ProjFeeGroup.aspx", 800,636, "Fee Group");
			}
			catch (System.Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}

		public Result SaveFeeGroup()
		{
			Result result = Result.Success;
			try
			{
				// The selection is only checked for null; the refresh below always targets the fee
				// schedules node.
				TreeSelectionState state = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
				if (null == state)
					return result;

				string sNodeId = m_FEESCHEDULES_ID;

				IFeeGroup feeGroup = (IFeeGroup)CompList.GetByID(m_FeeGroup);
				if (feeGroup != null)
				{
					feeGroup.BeginTransaction();
					result = feeGroup.Add();
					if (result.IsSuccess)
					{
						feeGroup.CommitTransaction();
						// After the group is added, the children of the fee schedules node are
						// repopulated so the new group appears.
						result = PopulateChildNodes(sNodeId);
						IsClean = true;
					}
					else
					{
						feeGroup.RollBackTransaction();
						OpenMessageBox("Failed to add a new fee group.");
					}
				}
				this.SaveStateValue("CurrentPage", "ProjFeeScheduleTree.aspx");
			}
			catch (System.Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}

		public Result OnDeleteFeeGroup()
		{
			Result result = Result.Success;
			try
			{
				TreeSelectionState state = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
				if (null == state)
					return result;

				string sNodeId = state.ActionNodeId;
				// A group that still has fee nodes under it is not deleted.
				if (CheckFeeNodes(sNodeId))
				{
					OpenMessageBox("Remove the child nodes before deleting this fee group.");
					return result;
				}

				IFeeGroup feeGroup = (IFeeGroup) NewComponent("Welririx.CDR.Project.FeeGroup");
				if (feeGroup != null)
				{
					// The code is the id before the last "@FS". An id without it makes Substring
					// throw, and the catch shows the error.
					feeGroup.Code = sNodeId.Substring(0, sNodeId.LastIndexOf("@FS"));
					result = feeGroup.LoadByID();
					if (result.IsSuccess && result != Result.NoDataFound)
					{
						feeGroup.BeginTransaction();
						result = feeGroup.Delete();
						if (result.IsSuccess)
						{
							feeGroup.CommitTransaction();
							// The tree node is removed only after a successful delete and commit.
							base.Page.AddCommand(new CmdTreeDeleteNode(m_PROCESSMANAGER_TREE_ID, sNodeId));
						}
						else
						{
							feeGroup.RollBackTransaction();
							OpenMessageBox("Failed to delete the selected fee group.");
						}
					}
					else
					{
						OpenMessageBox("Couldn't find the selected fee group in the system.");
					}
				}
			}
			catch (System.Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}

		public Result OnUpdateFeeGroup ()
		{
			Result result = Result.Success;
			try
			{
				TreeSelectionState state = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
				if (null == state)
					return result;

				string sNodeId = state.ActionNodeId;
				// The same child check blocks editing a group that holds fees.
				if (CheckFeeNodes(sNodeId))
				{
					OpenMessageBox("The selected fee group has fee(s).");
					return result;
				}

				// This reuses the group component already in CompList, normally left there by
				// OnAddFeeGroup. Without one, nothing opens and Success is returned.
				IFeeGroup feeGroup = (IFeeGroup)CompList.GetByID(m_FeeGroup);
				if (feeGroup != null)
				{
					feeGroup.Code = sNodeId.Substring(0, sNodeId.LastIndexOf("@FS"));
					result = feeGroup.LoadByID();
					if (result.IsSuccess && result != Result.NoDataFound)
					{
						this.SaveStateValue("CurrentPage", "ProjFeeGroup.aspx");
						this.SaveStateValue("CurrentMode", "Update");
						// Update mode makes OnSaveFeeGroup close under "UpdateFeeGroup" without
						// the duplicate check.
						result = OpenModalWindow(PagePath + "/ProjFeeGroup.aspx", 800,636, "Fee Group");
					}
					else
						OpenMessageBox("Failed to load the selected fee group");
				}
			}
			catch (System.Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}
	}
}
