/*
 * Manages the contractor license groups of the process manager applet: it opens the add and edit
 * pages, saves or deletes a group, and handles the popups that pick a formula or process state.
 * The selected tree node id chooses the page. Ids starting "LCAT_" open the add-on page and other
 * ids open the plain group page, and the node id also supplies the keys to load. The license group
 * and application type live in CompList under m_LicGroup and m_AppTypeCompId. The open handlers
 * create them and store CurrentMode in state, which OnSaveLicenseGroup later reads. Each popup
 * opener saves the calling control's id in session under SessionPopupSource, and its close
 * callback reads and removes it.
 */
namespace Welririx.CDR.Project
{
	using System;
	using System.Diagnostics;
	using System.Web.UI;
	using System.Collections;

	using Welririx.Core;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Events;

	/// <summary>
	/// Summary description for ProjProcessManagerApplet.
	/// </summary>
	public partial class ProjProcessManagerApplet : CDRCommonApplet.CDRProcessManagerAppletBase
	{
		/// <summary>
		/// Opens the modal page for a new license group under the selected tree node. It returns
		/// Success without doing anything when the tree has no selection, and any exception is
		/// shown in an error box.
		/// </summary>
		public Result OnContractorLicensesAdd()
		{
			Result result = Result.Success;
			try
			{
				TreeSelectionState ts = GetControlValue(m_PROCESSMANAGER_TREE_ID)as TreeSelectionState;
				if (ts == null) {return result;}

				// The application type is reused from CompList, or created and registered there,
				// so the modal page and the later save work on the same instance.
				IApplicationType appType = (IApplicationType) CompList.GetByID(m_AppTypeCompId);
				if(appType==null)
				{
					appType=(IApplicationType)NewComponent(ApplicationTypeMoniker);
					CompList.Add(appType, m_AppTypeCompId);
				}
  
				if (ts.ActionNodeId.StartsWith("LCAT_"))
				{
					// Parses the key between the five-character "LCAT_" prefix and the last "@AT".
					// For example, "LCAT_12@AT3" has "@AT" at index 7, so Substring(5, 2) gives
					// 12.
					appType.ApplicationTypeKey = Int32.Parse(ts.ActionNodeId.Substring(5, ts.ActionNodeId.LastIndexOf("@AT") - 5));

					ILicenseGroup LicenseGrp= (ILicenseGroup) CompList.GetByID(m_LicGroup);
					if (LicenseGrp == null)
					{
						LicenseGrp =  (ILicenseGroup)NewComponent("Welririx.CDR.Project.LicenseGroup");
						CompList.Add(LicenseGrp, m_LicGroup);
					}

					// Clearing the shared group keeps values from an earlier edit out of the new
					// group.
					LicenseGrp.Clear();
					LicenseGrp.ApplicationType.ApplicationTypeKey = appType.ApplicationTypeKey;

					this.SaveStateValue("PROCESSSTATE", "Licenses");
					this.SaveStateValue("CurrentPage", "ProjContractorLicenseGroupAddOn.aspx");
					this.SaveStateValue("CurrentMode", "Add");
					result = OpenModalWindow(this.PagePath + "/ProjContractorLicenseGroupAddOn.aspx", 636, 636, "Required Licenses");
				}
				else
				{
					// Node ids of the form prefix+appTypeKey@processStateKey. For "ABCD7@15" the
					// last "@" is at index 5, so the process state key is 15 and Substring(4, 1)
					// gives the application type key 7.
					int processStateKey = Int32.Parse(ts.ActionNodeId.Substring(ts.ActionNodeId.LastIndexOf("@") + 1));
					int appTypeKey = Int32.Parse(ts.ActionNodeId.Substring(4, ts.ActionNodeId.LastIndexOf("@") - 4));
					appType.ApplicationTypeKey = appTypeKey;
					appType.LicenseGroups.ApplicationType=appTypeKey;
					appType.LicenseGroups.AddOnProcessState=processStateKey;
					// The result of loading the existing groups is overwritten by the LoadByKey
					// below, so only the process state load decides whether the page opens.
					result = appType.LicenseGroups.Load();

					ILicenseGroup LicenseGrp= (ILicenseGroup) CompList.GetByID(m_LicGroup);
					if (LicenseGrp == null)
					{
						LicenseGrp =  (ILicenseGroup)NewComponent("Welririx.CDR.Project.LicenseGroup");
						CompList.Add(LicenseGrp, m_LicGroup);
					}

					LicenseGrp.Clear();
					LicenseGrp.AddOnProcessState.ProcessStateKey = processStateKey;
					LicenseGrp.ApplicationType.ApplicationTypeKey = appTypeKey;
					result = LicenseGrp.AddOnProcessState.LoadByKey();

					if (result.IsSuccess)
					{
						this.SaveStateValue("PROCESSSTATE", "Licenses");
						this.SaveStateValue("CurrentPage", "ProjContractorLicenseGroup.aspx");
						this.SaveStateValue("CurrentMode", "Add");
						result = OpenModalWindow(this.PagePath + "/ProjContractorLicenseGroup.aspx", 636, 636, "Required Licenses");
					}
				}
			}
			catch(Exception x)
			{
				OpenErrorBox(x);
			}       

			return result;
		}

		/// <summary>
		/// Loads the group chosen for editing into the shared CompList group and opens the matching
		/// page in Update mode. Nothing happens if the shared group was never created.
		/// </summary>
		public Result OnContractorLicensesChange(int LicenseGrpKey)
		{
			Result result = Result.Success; 
			TreeSelectionState ts = GetControlValue(m_PROCESSMANAGER_TREE_ID)as TreeSelectionState;
			if (ts == null) {return result;}

			string strCurrentNode = ts.ActionNodeId;

			try
			{
				ILicenseGroup rLicenseGrp = (ILicenseGroup) CompList.GetByID(m_LicGroup);

				if (rLicenseGrp != null)
				{
					rLicenseGrp.LicenseGroupKey=LicenseGrpKey;
					result = rLicenseGrp.LoadByKey();
					// NoDataFound can count as success, so it is excluded here to ensure a row was
					// really loaded.
					if (result.IsSuccess && result != Result.NoDataFound)
					{	
						if (strCurrentNode.StartsWith("LCAT_"))
						{
							IApplicationType appType = (IApplicationType) CompList.GetByID(m_AppTypeCompId);
							if(appType==null)
							{
								appType=(IApplicationType)NewComponent(ApplicationTypeMoniker);
								CompList.Add(appType, m_AppTypeCompId);
							}
							appType.ApplicationTypeKey = Int32.Parse(ts.ActionNodeId.Substring(5, ts.ActionNodeId.LastIndexOf("@AT") - 5));
							this.SaveStateValue("CurrentPage", "ProjContractorLicenseGroupAddOn.aspx");
							this.SaveStateValue("CurrentMode", "Update");
							result = OpenModalWindow(this.PagePath + "/ProjContractorLicenseGroupAddOn.aspx", 636, 636, "Required Licenses");
						}
						else
						{
							this.SaveStateValue("CurrentPage", "ProjContractorLicenseGroup.aspx");
							this.SaveStateValue("CurrentMode", "Update");
							result = OpenModalWindow(this.PagePath + "/ProjContractorLicenseGroup.aspx", 636, 636, "Required Licenses");
						}
					}
					else
					{
						this.OpenMessageBox("Failed to load the selected required licenses");
					}
				}  
			}
			catch(Exception x)
			{
				OpenErrorBox(x);
			}       

			return result;
		}


		/// <summary>
		/// Validates and saves the shared license group in the mode stored as CurrentMode. On a
		/// successful commit it marks the page clean and closes the modal. Otherwise it returns the
		/// failing result and leaves the modal open.
		/// </summary>
		public Result OnSaveLicenseGroup()
		{
			Result result = Result.Success;
			bool bHasNoErr = true;

			try
			{
				ILicenseGroup licGroup = (ILicenseGroup) CompList.GetByID(m_LicGroup);

				if (licGroup != null)
				{

					// A code that is empty or a single space means no add-on process state, and
					// the state is cleared. Otherwise the key is resolved from the code within the
					// group's application type. A lookup that finds nothing leaves the previous
					// key in place.
					if (licGroup.AddOnProcessState.Code.Length > 0 && licGroup.AddOnProcessState.Code != " ")
					{
						IApplicationProcessState processState = (IApplicationProcessState) ServerApplication.NewComponent(ProcessStateMoniker, null, this.CurrentUser);
						if (processState != null)
						{
							processState.ApplicationType = licGroup.ApplicationType;
							processState.Code = licGroup.AddOnProcessState.Code;
							result = processState.LoadByID();

							if (result.IsSuccess && !result.IsNoDataFound)
							{
								licGroup.AddOnProcessState.ProcessStateKey = processState.ProcessStateKey;
							}
						}
					}
					else
					{
						licGroup.AddOnProcessState.Clear();
					}

					ArrayList alLicGrpTypes = new ArrayList();
					foreach (ILicenseGroupType licGrpType in licGroup.LicenseGroupTypes)
					{
						// The duplicate check keys on the license type code joined to the group
						// number. The first repeat sets error 3770004 and stops the loop.
						string licenseGrpTypeValue = licGrpType.ContractorLicenseType.Code + licGrpType.GroupNumber;
						if (alLicGrpTypes.IndexOf(licenseGrpTypeValue) > -1)
						{
							string message = licGrpType.ContractorLicenseType.Code + " already present for group " + licGrpType.GroupNumber + ".";
							result = new Result(3770004, ResultSeverity.Error, message);
							break;
						}
						else
						{
							alLicGrpTypes.Add(licenseGrpTypeValue);
						}
					}

					// ValidatePageControls runs only if no duplicate was found, because the &&
					// stops at the first false.
					if (result.IsSuccess && ValidatePageControls())
					{
						string sCurMode = (string) GetStateValue("CurrentMode");
						if (sCurMode != null)
						{
							// An empty formula field clears the stored add-on condition formula,
							// so a formula removed on the page is not saved.
							if (GetFormulaString("EBAddOnConditionFormula") == "")
							{
								licGroup.AddOnConditionFormula.Clear();
							}

							bHasNoErr = CheckBeforeAddOrUpdate(sCurMode);
							if (bHasNoErr)
							{
								licGroup.BeginTransaction();

								if (sCurMode.Equals("Add"))
								{
									// += combines this result with the earlier Success result
									// rather than replacing it.
									result += licGroup.Add();
								}
								else
								{
									result += licGroup.Update();
								}

								if (result.IsSuccess)
								{
									result = licGroup.CommitTransaction();
									if (result.IsSuccess)
									{
										IsClean = true;
										// The close names ReloadLicenseGrid, which is the grid
										// refresh method in this class.
										return CloseModalView("ReloadLicenseGrid");
									}
								}
								else
								{
									licGroup.RollBackTransaction();
								}

							}
						}
					}
				}
			}
			catch(Exception x)
			{
				OpenErrorBox(x);
			} 

			return result;
		}

		/// <summary>
		/// Rebuilds the contractor licenses grid for the selected tree node. The bHandled output is
		/// not used.
		/// </summary>
		public Result ReloadLicenseGrid()
		{
			Result result = Result.Success; 
			bool bHandled=false;
			TreeSelectionState ts = GetControlValue(m_PROCESSMANAGER_TREE_ID)as TreeSelectionState;
			if (ts == null) {return result;}

			LoadContractorLicensesGrid(ts.ActionNodeId, false, out bHandled);
			return result;
		}

		public Result OnLicenseGroupClose()
		{
			return CloseModalView("ReloadLicenseGrid");
		}

		/// <summary>
		/// Close callback for the condition formula popup. A key above 1 becomes the group's
		/// formula handler key. The display name of the first selected row is then written into the
		/// control that opened the popup.
		/// </summary>
		public Result CLConditionFormulaPopupClosed(params object[] val)
		{
			string sSourceID = "";

			ILicenseGroup LicenseGroup = (ILicenseGroup) CompList.GetByID(m_LicGroup);

			// The session entry is removed once read, so a stale source id cannot be reused by a
			// later popup.
			if (VContext.Session[SessionPopupSource] != null)
			{
				sSourceID = (string) VContext.Session[SessionPopupSource];
				VContext.Session.Remove(SessionPopupSource);
			}

			if (val != null && val.Length > 0 && val[0] is GridState) 
			{
				GridState gs = val[0] as GridState;
				if ((gs != null)&&(gs.SelectedKey != null) ) 
				{
					int key = int.Parse( gs.SelectedKey.ToString());

					if (key > 1 && LicenseGroup != null)
					{
						LicenseGroup.AddOnConditionFormula.HandlerKey = key;
					}

					if (sSourceID != null) 
					{
						return this.SetControlValue(sSourceID ,gs.SelectedRows[0].Cells["dispName"].Value.ToString());
					}
				}
			}
			return Result.Success;
		}

		public Result OnContractorLicenseConditionFormulaPopup()
		{
			Result result = Result.Success;

			// Saves the calling control's id so that CLConditionFormulaPopupClosed knows where to
			// write the result.
			VContext.Session[SessionPopupSource] = VContext.SourceID;

			result = this.CallChildApplet("Welririx.CDR.Project.ProjFeeSetupCalcIDPopupApplet"
				, new EventDelegate(CLConditionFormulaPopupClosed) 
				, new object [] {true
									,"Welririx.CDR.Project.ProjectApplication"
									, "AddOnCondition"
									, -1
									,"Formula Popup"
									, 2766  //select column label
									, 2767  //description column label
									, 2768  //formula column label
				});
			Debug.Assert(result.IsSuccess);

			return result;
		}

		/// <summary>
		/// Close callback for the add-on process state popup. It acts only when a source id is in
		/// session. The break leaves only the cell loop, so with several selected rows the last row
		/// with a key above 1 sets the value. The selected key is then written into the source
		/// control.
		/// </summary>
		public Result ContractorLicenseAddOnPopupClosed (params object [] info)
		{
			if(info != null && info.Length > 0 && info[0] is GridState && VContext.Session[SessionPopupSource] != null)
			{
				string sSourceID = (string) VContext.Session[SessionPopupSource];
				VContext.Session.Remove(SessionPopupSource);

				GridState dataGrid = info[0] as GridState;
				if (dataGrid!= null && dataGrid.SelectedRows != null  && dataGrid.SelectedRows.Count > 0)
				{
					foreach (GridState.GridRow row in dataGrid.SelectedRows)
					{
						foreach (GridState.GridCell rowCell in row.Cells)
						{
							if (rowCell.Column.ID != null && rowCell.Column.Bind.CompareTo("ApplicationProcessState.ProcessStateKey") == 0)
							{
								int processStateKey = Int32.Parse(rowCell.Value.ToString());
								if (processStateKey > 1)
								{
									ILicenseGroup LicenseGroup = (ILicenseGroup) CompList.GetByID(m_LicGroup);
									if (LicenseGroup == null) { break;}		
									LicenseGroup.AddOnProcessState.ProcessStateKey = processStateKey;
									break;
								}
							}
						}
					}	
				}
				if (dataGrid.SelectedKey != null) 
				{
					return this.SetControlValue(sSourceID, Converter.CastToString(dataGrid.SelectedKey));
				}
			}
			return Result.Success;
		}
	
		/// <summary>
		/// Deletes the first group in the grid's deleted keys. If the grid or its deleted keys are
		/// missing, it returns warning 100.
		/// </summary>
		public Result OnContractorLicensesDelete()
		{
			Result result = Result.Success;

			GridState LicenseGrid = (GridState) this.GetControlValueContaining("gContractorLicenseGrid");

			if (LicenseGrid == null || LicenseGrid.DeletedKeys.Count == 0)
			{
				return new Result(100, ResultSeverity.Warning, "Could not find grid or grids deleted keys in control list");
			}

			int licenseGrpKey = (int)LicenseGrid.DeletedKeys[0];

			// Keys of 1 or below are skipped and the method returns Success.
			if (licenseGrpKey > 1)
			{
				// A fresh component is used, so the shared CompList group being edited is left
				// untouched.
				ILicenseGroup licenseGroup  = (ILicenseGroup)ServerApplication.NewComponent("Welririx.CDR.Project.LicenseGroup", null, this.CurrentUser);
				if (licenseGroup != null)
				{
					licenseGroup.LicenseGroupKey = licenseGrpKey;
					result = licenseGroup.LoadByKey();
					if (result.IsSuccess)
					{
						result = licenseGroup.BeginTransaction();
						if (result.IsSuccess)
						{
							try
							{
								result = licenseGroup.Delete();
								// A failed delete is rolled back and both results are combined. An
								// exception also rolls back and shows an error box.
								if (result.IsSuccess)
									result = licenseGroup.CommitTransaction();
								else
									result = result + licenseGroup.RollBackTransaction();
							}	
							catch (Exception x)
							{
								result = licenseGroup.RollBackTransaction();
								this.OpenErrorBox(x);
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Returns false only in Add mode, when a group with the same description and application
		/// type already exists. In that case it also shows a message.
		/// </summary>
		private bool CheckBeforeAddOrUpdate(string sCurMode)
		{
			bool bHasNoErr = true;
			Result result = Result.Success;

			ILicenseGroup licGroup = (ILicenseGroup) CompList.GetByID(m_LicGroup);

			if (licGroup != null)
			{
				// Repeats the process state lookup from OnSaveLicenseGroup. If that lookup fails,
				// the duplicate check is skipped and the method returns true.
				if (licGroup.AddOnProcessState.Code.Length > 0 && licGroup.AddOnProcessState.Code.CompareTo(" ") != 0)
				{
					IApplicationProcessState processState = (IApplicationProcessState) ServerApplication.NewComponent(ProcessStateMoniker, null, this.CurrentUser);
					if (processState != null)
					{
						processState.Code = licGroup.AddOnProcessState.Code;
						processState.ApplicationType = licGroup.ApplicationType;
						result = processState.LoadByID();
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							licGroup.AddOnProcessState.ProcessStateKey = processState.ProcessStateKey;
						}
					}
				}
				if (result.IsSuccess && sCurMode.CompareTo("Add") == 0 && licGroup.Description.Length > 0)
				{
					ILicenseGroup checkGrp = (ILicenseGroup) ServerApplication.NewComponent("Welririx.CDR.Project.LicenseGroup", null, this.CurrentUser);

					if (checkGrp != null)
					{
						checkGrp.Description = licGroup.Description;
						checkGrp.ApplicationType = licGroup.ApplicationType;
						result = checkGrp.LoadByID();
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							// Loads the application type so its name can be shown in the message.
							licGroup.ApplicationType.LoadByKey();
							this.OpenMessageBox("License Group " + licGroup.Description + 
								" with Application type " + licGroup.ApplicationType.ApplicationType + 
								" already exists.");	            
							bHasNoErr = false;
						}
					}
				}
			}
			return bHasNoErr;
		}

		/// <summary>
		/// Opens the same formula popup as the condition formula handler, but with the expiration
		/// date formula type and its own column labels. It also records the source control in
		/// session first.
		/// </summary>
		public Result OnExpireDateFormulaPopup()
		{
			Result result = Result.Success;
			string formulaType = "ExpirationDateFormula";

			this.VContext.Session[SessionPopupSource] = this.VContext.SourceID;

			result = this.CallChildApplet("Welririx.CDR.Project.ProjFeeSetupCalcIDPopupApplet"
				, new EventDelegate(OnExpireDateFormulaPopupClosed) 
				, new object [] {"Welririx.CDR.Project.ProjectApplication"
									, formulaType
									, "Formula Popup"
									, 1859  //select column label
									, 1860  //description column label
									, 1861  //formula column label
				});
			Debug.Assert(result.IsSuccess);

			return result;
		}
		/// <summary>
		/// Close callback for the expiration date popup. A selected key above 1 becomes the
		/// application type's expiration formula handler key. The first selected row's display name
		/// goes to the source control.
		/// </summary>
		public Result OnExpireDateFormulaPopupClosed(params object [] val)
		{
			string sSourceID = "";

			IApplicationType appType = (IApplicationType) CompList.GetByID(m_AppTypeCompId);

			if (this.VContext.Session[SessionPopupSource] != null)
			{
				sSourceID = (string) this.VContext.Session[SessionPopupSource];
				this.VContext.Session.Remove(SessionPopupSource);
			}

			if(val != null && val.Length > 0 && val[0] is GridState) 
			{
				GridState gs = val[0] as GridState;
				if((gs != null)&&(gs.SelectedKey != null)) 
				{
					int key = int.Parse(gs.SelectedKey.ToString());

					if(key > 1)
					{
						appType.ExpirationDateFormula.HandlerKey = key;
					}
	  
					if(sSourceID != null) 
					{
						return this.SetControlValue(sSourceID ,gs.SelectedRows[0].Cells["dispName"].Value.ToString());
					}
				}
			}
			return Result.Success;
		}

	}
}
