/*
 * Handles the fee-schedule and type-setup side of a process manager tree applet. It reacts to tree
 * node selection by loading the matching type collection and swapping the "uccTypes" view, builds
 * fee group and fee type tree nodes with context menus, runs formula picker popups, and deletes
 * fee types after checking that nothing uses them. Components are shared between calls through
 * CompList under member ids such as m_AppTypeCompId and m_FeeType. Node ids carry their keys as
 * text (a prefix, a key, an "@" suffix), which later methods parse back out. Each popup open
 * method stores the source control id in session before its matching closed callback reads it and
 * removes it. Tree changes are queued as page commands rather than applied directly.
 */
using Welririx.UI.Web.Controls;
using Welririx.CDR.Project;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web.Events;
using System;
using System.Data;
using System.Web.UI.WebControls;

namespace Welririx.CDR.Project
{
	public partial class ProjProcessManagerApplet : CDRCommonApplet.CDRProcessManagerAppletBase
	{
		#region --- Public Methods ---
		/// <summary>
		/// Chooses a branch by the prefix of the tree's action node id, not by nodeID; nodeID is
		/// only passed on to LoadContractorLicensesGrid and LoadConstraintsGrid. Returns true when
		/// a prefix branch ran. Returns false when there is no tree state, when there is no action
		/// node, when the prefix matches no branch, or when an exception is caught before retVal is
		/// set.
		/// </summary>
		public bool LoadApplicationTypes(string nodeID)
		{
			bool retVal = false;
			try
			{
				// Without a tree selection state there is nothing to dispatch on, so the method
				// returns false and leaves the current view in place.
				TreeSelectionState state = GetControlValue (m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
				if (state == null)
					return retVal;

				// The action node id is the node a context action was taken on; its prefix and
				// embedded key decide what gets loaded below.
				string sKey = state.ActionNodeId;
				CmdSwapView swapCmd;

				if (sKey != null)
				{
					// Each branch below that handles a type key writes it into this shared
					// application type component, so later views see the same selected type.
					IApplicationType appType = (IApplicationType) this.CompList.GetByID(m_AppTypeCompId);
					// Licenses are handled elsewhere; retVal comes back through the out parameter.
					if (sKey.StartsWith ("LCAT_"))
					{
						this.LoadContractorLicensesGrid (nodeID, true, out retVal);
					}
					else if (sKey.StartsWith ("ICAT_"))
					{
						// An existing collection under m_InspTypeCollCompId is reused and cleared
						// of earlier rows; otherwise a new one is created and registered so the
						// grid add-on and later requests find it.
						Welririx.CDR.Project.IInspectionTypeCollection inspTypes = (Welririx.CDR.Project.IInspectionTypeCollection) this.CompList.GetByID (m_InspTypeCollCompId);
						if (inspTypes != null)
						{
							inspTypes.Clear ();
						}
						else
						{
							inspTypes = (Welririx.CDR.Project.IInspectionTypeCollection) Welririx.Core.ServerApplication.NewComponent ("Welririx.CDR.Project.InspectionTypeCollection", null, this.CurrentUser);
							this.CompList.Add (inspTypes, m_InspTypeCollCompId);
						}

						// Also covers the case where NewComponent returned null.
						if (inspTypes != null)
						{
							// PROCESSSTATE records which kind of type list is currently on screen.
							SaveStateValue ("PROCESSSTATE", "Inspections");
							// The key lies between the five-character prefix and the last "@AT";
							// for "ICAT_42@AT", LastIndexOf gives 7, so Substring(5, 2) yields
							// "42". A missing "@AT" or non-digit text throws, and the outer catch
							// shows it.
							int key = int.Parse (sKey.Substring (5, sKey.LastIndexOf ("@AT") - 5));
							inspTypes.ApplicationType = key;
							appType.ApplicationTypeKey = key;
							inspTypes.Load ();
							this.SwapView ("uccTypes", this.PagePath + "/ProjInspectionTypesGridAddOn.ascx", out swapCmd);
						}
						else
							this.OpenMessageBox("Failed to create InspectionTypeCollection component.");

						// Set even when component creation failed and only a message box was
						// shown.
						retVal = true;
					}
					else if (sKey.StartsWith ("PCAT_"))
					{
						// Same reuse-or-create pattern as inspections, applied to review types.
						Welririx.CDR.Project.IReviewTypeCollection reviewTypes = (Welririx.CDR.Project.IReviewTypeCollection) this.CompList.GetByID (m_ReviewTypeCollCompId);
						if (reviewTypes != null)
						{
							reviewTypes.Clear ();
						}
						else
						{
							reviewTypes = (Welririx.CDR.Project.IReviewTypeCollection) Welririx.Core.ServerApplication.NewComponent ("Welririx.CDR.Project.ReviewTypeCollection", null, this.CurrentUser);
							this.CompList.Add (reviewTypes, m_ReviewTypeCollCompId);
						}

						if (reviewTypes != null)
						{
							SaveStateValue ("PROCESSSTATE", "Reviews");
							// Same "<prefix><key>@AT" parsing as the inspection branch.
							int key = int.Parse (sKey.Substring (5, sKey.LastIndexOf ("@AT") - 5));
							reviewTypes.ApplicationType = key;
							appType.ApplicationTypeKey = key;
							reviewTypes.Load ();
							
							this.CompList.Add (reviewTypes, m_ReviewTypeCollCompId);
							
							this.SwapView ("uccTypes", this.PagePath + "/ProjReviewTypesGridAddOn.ascx", out swapCmd);
						}
						else
							this.OpenMessageBox("Failed to create InspectionTypeCollection component.");

						retVal = true;
					}
					else if (sKey.StartsWith ("CCAT_"))
					{
						// Same reuse-or-create pattern, applied to condition types.
						Welririx.CDR.Project.IConditionTypeCollection condTypes = (Welririx.CDR.Project.IConditionTypeCollection) this.CompList.GetByID (m_ConditionTypeCollCompId);
						if (condTypes != null)
						{
							condTypes.Clear ();
						}
						else
						{
							condTypes = (Welririx.CDR.Project.IConditionTypeCollection) Welririx.Core.ServerApplication.NewComponent ("Welririx.CDR.Project.ConditionTypeCollection", null, this.CurrentUser);
							this.CompList.Add (condTypes, m_ConditionTypeCollCompId);
						}

						if (condTypes != null)
						{
							SaveStateValue ("PROCESSSTATE", "Conditions");
							int key = int.Parse (sKey.Substring (5, sKey.LastIndexOf ("@AT") - 5));
							condTypes.ApplicationType = key;
							appType.ApplicationTypeKey = key;
							condTypes.Load ();
							this.CompList.Add (condTypes, m_ConditionTypeCollCompId);
							this.SwapView ("uccTypes", this.PagePath + "/ProjConditionTypesGridAddOn.ascx", out swapCmd);
						}
						else
							this.OpenMessageBox("Failed to create ConditionTypeCollection component.");

						retVal = true;
					}
					else if (sKey.StartsWith ("PF_")) // Post Assign Application States
					{
						// Node format is "PF_<state>*<type>@..."; for "PF_3*17@X", '*' is at 4, so
						// the state is Substring(3, 1) = "3"; start is 5 and '@' is at 7, so the
						// type is "17".
						int nState = Int32.Parse (sKey.Substring (3, sKey.IndexOf ("*") - 3));
						int start = sKey.IndexOf ("*") + 1;
						int nApplType = Int32.Parse (sKey.Substring (start, sKey.IndexOf ("@") - start));

						// The application type is fully loaded first, then its fee types are
						// reloaded filtered by the add-on process state parsed from the node.
						appType.ApplicationTypeKey = nApplType;
						appType.Load ();
						
						appType.FeeTypes.AddOnProcessState = nState;
						appType.FeeTypes.Load ();

						this.SwapView ("uccTypes", this.PagePath + "/ProjFeeTypesGrid.ascx", out swapCmd);
						retVal = true;
					}
					else if (sKey.StartsWith ("AF_")) // Add On Application states
					{
						// Cleared before the key is set and reloaded so no data from a previously
						// selected type remains; the key runs from index 3 to the first "@".
						appType.Clear ();
						appType.ApplicationTypeKey = Int32.Parse (state.ActionNodeId.Substring (3, state.ActionNodeId.IndexOf ("@") - 3));
						appType.Load ();

						this.SwapView ("uccTypes", this.PagePath + "/ProjFeeTypesGridAddOn.ascx", out swapCmd);
						retVal = true;
					}
					else if (sKey.StartsWith ("VCAT_"))
					{
						// Both the single group and the group collection are reused or created and
						// registered; only the collection is loaded here.
						Welririx.CDR.Project.IInspectionTypeCodeViolationGroupCollection inspTypeCodeViolationGroups = (Welririx.CDR.Project.IInspectionTypeCodeViolationGroupCollection) this.CompList.GetByID (m_InspTypeCVGroupCollId);
						Welririx.CDR.Project.IInspectionTypeCodeViolationGroup inspTypeCodeViolationGroup = (Welririx.CDR.Project.IInspectionTypeCodeViolationGroup) this.CompList.GetByID (m_InspTypeCVGroupId);
						if (inspTypeCodeViolationGroup != null)
						{
							inspTypeCodeViolationGroup.Clear ();
						}
						else
						{
							inspTypeCodeViolationGroup = (Welririx.CDR.Project.IInspectionTypeCodeViolationGroup) Welririx.Core.ServerApplication.NewComponent ("Welririx.CDR.Project.InspectionTypeCodeViolationGroup", null, this.CurrentUser);
							this.CompList.Add (inspTypeCodeViolationGroup, m_InspTypeCVGroupId);
						}
						
						if (inspTypeCodeViolationGroups!= null)
						{
							inspTypeCodeViolationGroups.Clear ();
						}
						else
						{
							inspTypeCodeViolationGroups = (Welririx.CDR.Project.IInspectionTypeCodeViolationGroupCollection) Welririx.Core.ServerApplication.NewComponent ("Welririx.CDR.Project.InspectionTypeCodeViolationGroupCollection", null, this.CurrentUser);
							this.CompList.Add (inspTypeCodeViolationGroups, m_InspTypeCVGroupCollId);
						}

						if (inspTypeCodeViolationGroups != null)
						{
							SaveStateValue ("PROCESSSTATE", "InspectionTypeCodeViolationGroups");
							int key = int.Parse (sKey.Substring (5, sKey.LastIndexOf ("@AT") - 5));
							// The key is saved to state as well as set on the components,
							// alongside the PROCESSSTATE marker.
							SaveStateValue ("AppTypeKey", key);
							inspTypeCodeViolationGroups.LoadByAppType (key);
							
							appType.ApplicationTypeKey = key;
							
							this.CompList.Add (inspTypeCodeViolationGroups, m_InspTypeCVGroupCollId);
							this.SwapView ("uccTypes", this.PagePath + "/ProjInspectionTypeCodeViolationGrid.ascx", out swapCmd);
						}
						else
							this.OpenMessageBox("Failed to create InspectionTypeCodeViolationGroupCollection component.");

						retVal = true;
					}
					else if (sKey.StartsWith ("SCAT_"))
					{
						// The application type is reloaded for the parsed key and re-registered
						// under m_AppTypeCompId before the status codes grid is shown.
						appType.Clear ();
						appType.ApplicationTypeKey = Int32.Parse (sKey.Substring(5, sKey.LastIndexOf("@AT")-5));
						appType.Load ();
						this.CompList.Add(appType, m_AppTypeCompId);
						this.SwapView("uccTypes", this.PagePath + "/ProjStatusCodesGrid.ascx", out swapCmd);

						retVal = true;
					}
					else if (sKey.StartsWith ("RCAT_"))
					{
						// Mirrors the VCAT branch for review types: the group and collection are
						// reused or created, then the collection is loaded by application type.
						Welririx.CDR.Project.IReviewTypeCodeViolationGroupCollection reviewTypeCodeViolationGroups = (Welririx.CDR.Project.IReviewTypeCodeViolationGroupCollection) this.CompList.GetByID (m_ReviewTypeCVGroupCollId);
						Welririx.CDR.Project.IReviewTypeCodeViolationGroup reviewTypeCodeViolationGroup = (Welririx.CDR.Project.IReviewTypeCodeViolationGroup) this.CompList.GetByID (m_ReviewTypeCVGroupId);
						if (reviewTypeCodeViolationGroup != null)
						{
							reviewTypeCodeViolationGroup.Clear ();
						}
						else
						{
							reviewTypeCodeViolationGroup = (Welririx.CDR.Project.IReviewTypeCodeViolationGroup) Welririx.Core.ServerApplication.NewComponent ("Welririx.CDR.Project.ReviewTypeCodeViolationGroup", null, this.CurrentUser);
							this.CompList.Add (reviewTypeCodeViolationGroup, m_ReviewTypeCVGroupId);
						}
						if (reviewTypeCodeViolationGroups != null)
						{
							reviewTypeCodeViolationGroups.Clear ();
						}
						else
						{
							reviewTypeCodeViolationGroups = (Welririx.CDR.Project.IReviewTypeCodeViolationGroupCollection) Welririx.Core.ServerApplication.NewComponent ("Welririx.CDR.Project.ReviewTypeCodeViolationGroupCollection", null, this.CurrentUser);
							this.CompList.Add (reviewTypeCodeViolationGroups, m_ReviewTypeCVGroupCollId);
						}

						if (reviewTypeCodeViolationGroups != null)
						{
							SaveStateValue ("PROCESSSTATE", "ReviewTypeCodeViolationGroups");
							int key = int.Parse (sKey.Substring (5, sKey.LastIndexOf ("@AT") - 5));
							SaveStateValue ("AppTypeKey", key);
							reviewTypeCodeViolationGroups.LoadByAppType (key);
							
							appType.ApplicationTypeKey = key;
							
							this.CompList.Add (reviewTypeCodeViolationGroups, m_ReviewTypeCVGroupCollId);
							this.SwapView ("uccTypes", this.PagePath + "/ProjReviewTypeCodeViolationGrid.ascx", out swapCmd);
						}
						else
							this.OpenMessageBox("Failed to create ReviewTypeCodeViolationGroupCollection component.");

						retVal = true;
					}
					else if (sKey.StartsWith ("CSCAT_"))
					{
						// Constraints are handled elsewhere; retVal comes back through the out
						// parameter.
						this.LoadConstraintsGrid (nodeID, true, out retVal);
					}
				}
				else
				{
					// With no action node the full application types grid is shown, but retVal
					// stays false.
					this.SwapView("uccTypes", this.PagePath + "/ProjApplicationTypesGrid.ascx", out swapCmd);					
				}
			}
			catch (Exception exc)
			{
				// Any parse, cast or load failure ends here; the method then returns whatever
				// retVal held at that point.
				this.OpenErrorBox(exc);
			}
			return retVal;
		}

		/// <summary>
		/// Callback for the add-on condition formula popup. It takes the source control id from
		/// session and removes it, then reads the picked row from val[0]. It sets
		/// AddOnConditionFormula.HandlerKey only for keys above 1, and finally writes the row's
		/// "dispName" text into the source control. For example, a picked key of 1 leaves the
		/// handler unchanged but still updates the displayed text.
		/// </summary>
		public Result FeeConditionFormulaPopupClosed(params object[] val)
		{
			// Starts empty rather than null, so it stays empty when the session holds no popup
			// source.
			string controlID = "";
			IFeeType feeType = (IFeeType) CompList.GetByID (m_FeeType);

			if (base.VContext.Session[SessionPopupSource] != null)
			{
				controlID = (string) base.VContext.Session[SessionPopupSource];
				base.VContext.Session.Remove (SessionPopupSource);
			}

			if (val != null && val.Length > 0 && val[0] is GridState)
			{
				GridState stateGrid = val[0] as GridState;
				if (stateGrid != null && stateGrid.SelectedKey != null)
				{
					// SelectedKey must be numeric text; int.Parse throws otherwise, and this
					// method has no catch.
					int selectedHandlerKey = int.Parse (stateGrid.SelectedKey.ToString ());
					// The handler is set only when a fee type is registered under m_FeeType.
					if (selectedHandlerKey > 1 && feeType != null)
					{
						feeType.AddOnConditionFormula.HandlerKey = selectedHandlerKey;
					}

					if (controlID != null)
					{
						// Needs at least one selected row that has a "dispName" cell.
						return base.SetControlValue (controlID, stateGrid.SelectedRows[0].Cells["dispName"].Value.ToString()); 
					}
				}
			}
			
			return Result.Success;
		}
        
		/// <summary>
		/// Opens the formula picker applet for add-on conditions and routes its close to
		/// FeeConditionFormulaPopupClosed. The argument array is passed through as given; its
		/// layout differs from the quantity and value popups, with a leading true and a -1.
		/// </summary>
		public Result OnFeeConditionFormulaPopup()
		{
			Result r = Result.Success;

			// Must be stored before CallChildApplet, because the closed callback reads this entry
			// to know which control to update.
			base.VContext.Session[SessionPopupSource] = VContext.SourceID;

			r = base.CallChildApplet ("Welririx.CDR.Project.ProjFeeSetupCalcIDPopupApplet", 
				new EventDelegate (this.FeeConditionFormulaPopupClosed), 
				new object[] {
								 true,
								 "Welririx.CDR.Project.ProjectApplication",
								 "AddOnCondition",
								 -1,
								 "Formula Popup",
								 CDRMessages.COLUMN_ADD_ON_CONDITION_FORMULA_RULE,
								 CDRMessages.EDITOR_ADD_ON_CONDITION_FORMULA_RULE,
								 CDRMessages.EDITOR_ADD_ON_CONDITION_FORMULA_RULE_TITLE_ADD
							 });

			return r;
		}

		/// <summary>
		/// Opens the same picker applet for "CalcQuantity", with its numeric arguments passed as
		/// given. Closing it goes to the shared FeeSetupCalcIDPopupClosed.
		/// </summary>
		public Result OnFeeQtyCalcIDPopup()
		{
			Result r = Result.Success;

			base.VContext.Session[SessionPopupSource] = VContext.SourceID;

			r = base.CallChildApplet ("Welririx.CDR.Project.ProjFeeSetupCalcIDPopupApplet", 
				new EventDelegate (this.FeeSetupCalcIDPopupClosed), 
				new object[] {
								 "Welririx.CDR.Project.ProjectApplication",
								 "CalcQuantity",
								 "Formula Popup",
								 1886, 1887, 1888
							 });

			return r;
		}

		/// <summary>
		/// Shared callback for the quantity and value formula popups. Which formula gets the
		/// handler key depends only on the suffix of the source control id. The key must parse and
		/// exceed 1, and a fee type must be registered under m_FeeType. The picked row's "dispName"
		/// is then written back to the source control.
		/// </summary>
		public Result FeeSetupCalcIDPopupClosed(params object[] val)
		{
			string controlID = "";
			IFeeType feeType = (IFeeType) CompList.GetByID (m_FeeType);

			if (base.VContext.Session[SessionPopupSource] != null)
			{
				controlID = (string) base.VContext.Session[SessionPopupSource];
				base.VContext.Session.Remove (SessionPopupSource);
			}

			if (val != null && val.Length > 0 && val[0] is GridState)
			{
				GridState stateGrid = val[0] as GridState;
				if (stateGrid != null && stateGrid.SelectedKey != null)
				{
					int selectedHandlerKey = int.Parse (stateGrid.SelectedKey.ToString ());
					if (selectedHandlerKey > 1 && feeType != null)
					{
						// For example, an id ending "QtyCalcID" sets QuantityFormula and one
						// ending "BalanceCalcID" sets MinimumBalanceFormula. Any other id, such as
						// the value control's, falls through to ValueFormula.
						if (controlID.EndsWith ("QtyCalcID"))
							feeType.QuantityFormula.HandlerKey = selectedHandlerKey;
						else if (controlID.EndsWith ("BalanceCalcID"))
							feeType.MinimumBalanceFormula.HandlerKey = selectedHandlerKey;
						else
							feeType.ValueFormula.HandlerKey = selectedHandlerKey;
					}
					if (controlID != null)
					{
						return base.SetControlValue (controlID, stateGrid.SelectedRows[0].Cells["dispName"].Value.ToString()); 
					}
				}
			}
			
			return Result.Success;
		}
        
		/// <summary>
		/// Same as the quantity popup but for "CalcValue" with its own argument numbers; closing it
		/// also goes to FeeSetupCalcIDPopupClosed.
		/// </summary>
		public Result OnFeeValueCalcIDPopup()
		{
			Result r = Result.Success;

			base.VContext.Session[SessionPopupSource] = VContext.SourceID;

			r = base.CallChildApplet ("Welririx.CDR.Project.ProjFeeSetupCalcIDPopupApplet", 
				new EventDelegate (this.FeeSetupCalcIDPopupClosed), 
				new object[] {
								 "Welririx.CDR.Project.ProjectApplication",
								 "CalcValue",
								 "Formula Popup",
								 1890, 1891, 1892
							 });

			return r;
		}

		/// <summary>
		/// Scans the posted control values for the first key ending "ddbFeeQty" and swaps
		/// "uccQtySwap" according to its value. "QtyDecimalValue" selects the plain quantity view
		/// and "QtyCalculationID" selects the calculation-id view; any other value leaves the view
		/// unchanged.
		/// </summary>
		public void OnFeeQtySelect()
		{
			string childID = null;
			string selectedValue = null;
			System.Collections.IDictionaryEnumerator myEnumerator = base.VContext.ControlValues.GetEnumerator();

			if (myEnumerator != null)
			{
				while(myEnumerator.MoveNext())
				{
					childID = myEnumerator.Key.ToString();
					if(childID.EndsWith("ddbFeeQty"))
					{
						selectedValue = myEnumerator.Value.ToString();
						// CompareTo uses a culture-sensitive comparison; zero means the strings
						// are equal.
						if (selectedValue.CompareTo("QtyDecimalValue") == 0)
						{
							this.SwapView ("uccQtySwap", this.PagePath + "/ProjFeeSetupQty.ascx");
							break;
						}
						else if (selectedValue.CompareTo("QtyCalculationID") == 0)
						{
							this.SwapView ("uccQtySwap", this.PagePath + "/ProjFeeSetupQtyCalcID.ascx");
							break;
						}
						else
						{
							// Every path through a matching key breaks, so only the first matching
							// control is ever considered.
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same scan as OnFeeQtySelect, applied to the "ddbFeeValue" control and the "uccValueSwap"
		/// container.
		/// </summary>
		public void OnFeeValueSelect()
		{
			string childID = null;
			string selectedValue = null;
			System.Collections.IDictionaryEnumerator myEnumerator = base.VContext.ControlValues.GetEnumerator();

			if (myEnumerator != null)
			{
				while(myEnumerator.MoveNext())
				{
					childID = myEnumerator.Key.ToString();
					if(childID.EndsWith("ddbFeeValue"))
					{
						selectedValue = myEnumerator.Value.ToString();
						if (selectedValue.CompareTo("ValDecimalValue") == 0)
						{
							this.SwapView ("uccValueSwap", this.PagePath + "/ProjFeeSetupValue.ascx");
							break;
						}
						else if (selectedValue.CompareTo("ValCalculationID") == 0)
						{
							this.SwapView ("uccValueSwap", this.PagePath + "/ProjFeeSetupValueCalcID.ascx");
							break;
						}
						else
						{
							break;
						}
					}
				}
			}
		}
		#endregion

		#region --- Private Methods ---
		/// <summary>
		/// Gets a list of all fee schedules and constructs the tree using the
		/// CmdAddTreeNodeCommands
		/// </summary>
		/// <param name="NodeId"></param>
		/// <returns></returns>
		private Result LoadFeeSchedules(string NodeId)
		{
			Result r = Result.Success;
			// Resetting the node first means a reload replaces its children instead of adding
			// duplicates.
			base.Page.AddCommand (new CmdResetNode (m_PROCESSMANAGER_TREE_ID, NodeId));
			IFeeGroupCollection feeGroups = (IFeeGroupCollection) this.NewComponent ("Welririx.CDR.Project.FeeGroupCollection");
			// The load result is returned, but iteration runs whatever that result was.
			r = feeGroups.Load ();
			foreach (IFeeGroup feeGroup in feeGroups)
			{
				// The label is "code - description", or just the code when the description is null
				// or empty; code "BLD" with an empty description shows as "BLD".
				this.AddFeeGroupTreeCommands (String.IsNullOrEmpty (feeGroup.Description) ? feeGroup.Code : feeGroup.Code + " - " + feeGroup.Description, feeGroup.Code);
			}
			return r;
		}

		/// <summary>
		/// True when fee types of the group load; sGroupCode is the group code or its node id
		/// ("<code>@FS"). It returns false when the component cannot be created or the load fails.
		/// </summary>
		private bool CheckFeeNodes(string sGroupCode)
		{
			bool recordFound = false;

			Result r = Result.Success;
			try
			{
				// Created per call, so building N groups runs N separate fee type loads.
				IFeeTypeCollection feeTypes = (IFeeTypeCollection) this.NewComponent ("Welririx.CDR.Project.FeeTypeCollection", this.CurrentUser);
				if (feeTypes == null)
				{
					this.OpenMessageBox("Failed to create FeeTypeCollection component.");
					return recordFound;
				}
				DBOperativeCollection where = new DBOperativeCollection ();
				where.Add (new IDOperativeByCommonID ("CDR.Project", "FeeType.FeeGroup.Code", ComparisonOperator.Equal, sGroupCode.Replace ("@FS", "")));
				r = feeTypes.Load (where);
				// NoDataFound counts as success in Result, so it is excluded explicitly to mean
				// the group is empty.
				if (r.IsSuccess && r != Result.NoDataFound)
				{
					recordFound = true;

				}
			}
			catch (Exception ex)
			{
				// On an exception the error is shown and the group is treated as having no fee
				// types.
				this.OpenErrorBox(ex);
			}
			return recordFound;
		}

		private void AddFeeGroupTreeCommands (string strGroupText, string sGroupCode)
		{
			Result r = Result.Success;
			
			// Decides both the rename menu entry and whether the node is closed off as childless.
			bool recordFound = this.CheckFeeNodes (sGroupCode);
			string sGroupNodeId = sGroupCode + "@FS";
			TreeNodeWeb tn = new TreeNodeWeb (sGroupNodeId, strGroupText);
			MenuCommand mc = null;

			// add create fee group context menu
			mc = new MenuCommand (CreateFeeGroupDisplayText, CreateFeeGroupHandler);
			mc.ViewAccessId = CreateFeeGroupAccessID;
			tn.ContextMenu.Add (mc);
            
			// add update fee group context menu
			mc = new MenuCommand (OpenFeeGroupDisplayText, "OnUpdateFeeGroup");
			mc.ViewAccessId = OpenFeeGroupAccessID;
			tn.ContextMenu.Add (mc);

			// add delete fee group context menu
			mc = new MenuCommand (DeleteFeeGroupDisplayText, DeleteFeeGroupHandler);
			mc.ViewAccessId = DeleteFeeGroupAccessID;
			tn.ContextMenu.Add (mc);

			if (!recordFound)
			{
				// add rename fee group context menu
				mc = new MenuCommand (RenameFeeGroupDisplayText, "OnUpdateFeeGroup");
				mc.ViewAccessId = RenameFeeGroupAccessID;
				tn.ContextMenu.Add (mc);

				// add create fee context menu
				mc = new MenuCommand (CreateFeeTypeDisplayText, CreateFeeTypeHandler);
				mc.ViewAccessId = CreateFeeTypeAccessID;
				tn.ContextMenu.Add (mc);
			}
			else
			{
				// add create fee context menu
				mc = new MenuCommand (CreateFeeTypeDisplayText, CreateFeeTypeHandler);
				mc.ViewAccessId = CreateFeeTypeAccessID;
				tn.ContextMenu.Add (mc);
			}

			tn.IconUrl = "none";
			// Each command is queued on the page and applied to the client tree afterwards, in
			// order.
			r += base.Page.AddCommand (new CmdAddTreeNode (m_PROCESSMANAGER_TREE_ID, m_FEESCHEDULES_ID, tn));
			if (!recordFound)
			{
				base.Page.AddCommand (new CmdNoMoreTreeNodes (m_PROCESSMANAGER_TREE_ID, sGroupNodeId));
			}
		}

		/// <summary>
		/// Adds a leaf fee type node whose id is the bare key text, e.g. 57 becomes "57".
		/// OnDeleteFeeType parses that id back with int.TryParse, and CmdTreeDeleteNode removes it
		/// by the same text.
		/// </summary>
		private void AddFeeTypeTreeCommands (string strGroup, string strFeeTypeDesc, int nFeeTypeKey)
		{
			string strFeeTypeKey = nFeeTypeKey.ToString();
			TreeNodeWeb tn = new TreeNodeWeb(strFeeTypeKey, strFeeTypeDesc);
			MenuCommand mc = null;
			
			mc = new MenuCommand (EditFeeTypeDisplayText, EditFeeTypeHandler);
			mc.ViewAccessId = EditFeeTypeAccessID;
			tn.ContextMenu.Add (mc);

			mc = new MenuCommand (DeleteFeeTypeDisplayText, DeleteFeeTypeHandler);
			mc.ViewAccessId = DeleteFeeTypeAccessID;
			tn.ContextMenu.Add (mc);

			tn.IconUrl = "none";
			base.Page.AddCommand (new CmdAddTreeNode (m_PROCESSMANAGER_TREE_ID, strGroup, tn));
			base.Page.AddCommand (new CmdNoMoreTreeNodes (m_PROCESSMANAGER_TREE_ID, strFeeTypeKey));
		}

		/// <summary>
		/// Lists the fee types of a fee group ("&lt;code&gt;@FS") under its node.
		/// </summary>
		private Result LoadFeeGroupFeeTypes(string NodeId)
		{
			// Clears existing children so repeated expansion does not duplicate fee type nodes.
			base.Page.AddCommand (new CmdResetNode (m_PROCESSMANAGER_TREE_ID, NodeId));
			IFeeTypeCollection feeTypes = (IFeeTypeCollection) this.NewComponent ("Welririx.CDR.Project.FeeTypeCollection");
			DBOperativeCollection where = new DBOperativeCollection ();
			where.Add (new IDOperativeByCommonID ("CDR.Project", "FeeType.FeeGroup.Code", ComparisonOperator.Equal, NodeId.Replace ("@FS", "")));
			Result r = feeTypes.Load (where);
			foreach (IFeeType feeType in feeTypes)
			{
				// Each fee type is added as a leaf under the group node itself, labelled "code -
				// description".
				this.AddFeeTypeTreeCommands (NodeId, feeType.FeeCode + " - " + feeType.FeeDescription, feeType.FeeTypeKey);
			}
			return r;
		}

		/// <summary>
		/// The id of the fee node of a fee type's class under its application type
		/// ("REGULAR_2@APPLICATIONTYPE"), which a fee type node of a fee group opens as.
		/// </summary>
		private string GetFeeTypeClassNodeId(int FeeTypeKey)
		{
			IFeeType feeType = (IFeeType) this.NewComponent ("Welririx.CDR.Project.FeeType");
			feeType.FeeTypeKey = FeeTypeKey;
			// FeeClass is cast to an index into the prefix array, so a value outside 0 to 3 throws
			// IndexOutOfRangeException.
			feeType.LoadByKey ();
			// The node prefixes in the order of ApplicationFeeType.
			string[] prefixes = new string[] { m_REGULARPREFIX, m_ATCOSTPREFIX, m_INITIALDEPOSITPREFIX, m_ADDITIONALDEPOSITPREFIX };
			return prefixes[(int) feeType.FeeClass] + feeType.ApplicationType.ApplicationTypeKey + m_ApplicationTypeNodeSuffix;
		}

		/// <summary>
		/// Resets the given node and asks FeeGroup for the fee groups of the application type code
		/// embedded in the node id. Returns that call's result, or Success when the fee group
		/// component could not be created; exceptions are shown in an error box.
		/// </summary>
		private Result GetFeeScheduleChildNodes (string strNodeId)
		{
			Result r = Result.Success;

			try
			{
				//clear all child nodes from the current node
				base.Page.AddCommand (new CmdResetNode (m_PROCESSMANAGER_TREE_ID, strNodeId));

				//retrieve child fee schedule list from the database
				IFeeTypeCollection feeTypes = (IFeeTypeCollection) this.NewComponent ("Welririx.CDR.Project.FeeTypeCollection", this.CurrentUser);
				if (feeTypes == null)
				{
					this.OpenMessageBox ("Failed to create FeeTypeCollection component.");
				}
				else
				{
					DataSet dsFeeGrp = null;

					// The code is the text between the three-character prefix and the last "@";
					// "XX_ABC@Y" gives Substring(3, 3) = "ABC".
					string appTypeCode = strNodeId.Substring (3, strNodeId.LastIndexOf ("@") - 3);
					
					IFeeGroup oFeeGroup = (IFeeGroup) this.NewComponent ("Welririx.CDR.Project.FeeGroup");
					if (oFeeGroup != null)
					{
						r = oFeeGroup.GetFeeGroupsByApplicationType(ref dsFeeGrp, appTypeCode);
						
						// A NoDataFound result or a null DataSet skips reading the rows; within
						// rows, DBNull columns are skipped.
						if (r.IsSuccess && r != Result.NoDataFound && dsFeeGrp != null)
						{
							DataTable dtFeeGrp = dsFeeGrp.Tables[0];
							foreach (DataRow dr in dtFeeGrp.Rows)
							{
								string strFeeGrpId, strFeeGrpDesc;
								if (dr[0] != System.DBNull.Value)
								{
									strFeeGrpId = (string)dr[0];
								}

								if (dr[1] != System.DBNull.Value)
								{
									strFeeGrpDesc = (string)dr[1];
								}
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				this.OpenErrorBox(ex);
			}

			return r;
		}

		/// <summary>
		/// Runs up to three usage checks in order: fees of this type within the given product
		/// family, process state fee status checks, and inspection types whose MaximumInspectionFee
		/// is this key. It stops at the first use found or the first failed load. The message is
		/// empty unless a use was found and every load run so far succeeded. The returned Result is
		/// that of the last load that ran.
		/// </summary>
		private Result IsFeeTypeInUse (int TypeKey, int ProductFamily, out string message)
		{
			Result r = Result.Success;
			bool FeeTypeInUse = false;
			string inUseBy = "";
			message = "";
            
			// Check if there are any fees setup with this fee type
			Welririx.CDR.IFeeCollection fees = (Welririx.CDR.IFeeCollection) NewComponent ("Welririx.CDR.FeeCollection");
			r = fees.LoadByFeeType (TypeKey, ProductFamily);
			// Count is read whether or not the load succeeded; a failed load stops the later
			// checks through r.IsSuccess.
			if (fees.Count > 0)
			{
				inUseBy = base.LoadLocalString ("Fees");
				FeeTypeInUse = true;
			}
            
			// Check if there are any status checks setup with this fee type
			if (r.IsSuccess && !FeeTypeInUse)
			{
				IProcessStateFeeStatusCheckCollection statusChecks = NewComponent<IProcessStateFeeStatusCheckCollection> ();
				statusChecks.FeeType = TypeKey;
				r = statusChecks.Load ();
				if (statusChecks.Count > 0)
				{
					inUseBy = base.LoadLocalString ("FeeStatusChecks");
					FeeTypeInUse = true;
				}
			}

			// Check if there are any inspection types setup with this fee type
			if (r.IsSuccess && !FeeTypeInUse)
			{
				IInspectionTypeCollection inspections = NewComponent<IInspectionTypeCollection> ();
				inspections.MaximumInspectionFee = TypeKey;
				r = inspections.Load ();
				if (inspections.Count > 0)
				{
					inUseBy = base.LoadLocalString ("InspectionTypes");
					FeeTypeInUse = true;
				}
			}
            
			// The message names only the first kind of use found, filled into the localized
			// "CannotDeleteFeeTypeMessage" text.
			if (r.IsSuccess)
			{
				if (FeeTypeInUse)
				{
					message = LoadLocalString ("CannotDeleteFeeTypeMessage", inUseBy);
				}
			}
          
			return r;
		}

		public Result OnDeleteFeeType()
		{
			Result r = Result.Success;
			try
			{
				GridState sc = (GridState) GetControlValueContaining ("gridFeeTypes");
				TreeSelectionState state = GetControlValue (m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
				int nodeFeeTypeKey = 0;
				// Only the first deleted key is handled, even if the grid reports several
				// deletions; with no deleted row, a fee type node of a fee group (its id is the fee
				// type key) is deleted.
				bool fromGrid = sc != null && sc.DeletedKeys.Count > 0;
				// When there is neither a deleted grid row nor a numeric node id, nothing is done
				// and Success is returned.
				if (fromGrid || (state != null && int.TryParse (state.ActionNodeId, out nodeFeeTypeKey)))
				{
					IFeeType feeType = (IFeeType) NewComponent ("Welririx.CDR.Project.FeeType");
					if (feeType != null)
					{
						feeType.FeeTypeKey = fromGrid ? (int) sc.DeletedKeys[0] : nodeFeeTypeKey;
						r = feeType.LoadByKey ();
						if (r.IsSuccess && r != Result.NoDataFound)
						{
							string strMessage = "";
							// The product family is passed as the fixed value 8; a non-empty
							// message means the fee type is in use and must not be deleted.
							r = this.IsFeeTypeInUse (feeType.FeeTypeKey, 8, out strMessage);
							if (r.IsSuccess)
							{
								if (strMessage.Length == 0)
								{
									// Both descriptions are taken before Delete, because they are
									// needed afterwards for the access group path and the
									// duplicate check.
									string applTypeDescription = feeType.ApplicationType.ApplicationType;
									string strFeeDescription = Convert.ToString(feeType.FeeLibraryType.FeeCode) + " - " + Convert.ToString(feeType.FeeLibraryType.FeeDescription);

									// The transaction covers only the Delete call; it is committed
									// on success and rolled back on failure.
									feeType.BeginTransaction();

									// The key is copied before Delete, since it is used afterwards
									// for the tree node id and for pruning the cached list.
									int feeTypeKeyForDelete = feeType.FeeTypeKey;
									r = feeType.Delete();
					
									if (r.IsSuccess)
									{
										feeType.CommitTransaction ();
										// Removes the tree node whose id is the key text, matching
										// the ids created by AddFeeTypeTreeCommands.
										base.Page.AddCommand (new CmdTreeDeleteNode (m_PROCESSMANAGER_TREE_ID, feeTypeKeyForDelete.ToString ()));

										// The cached application type's fee type list is pruned
										// too; break stops the foreach right after Remove, so
										// enumeration does not continue over the changed
										// collection.
										IApplicationType applType = (IApplicationType) this.CompList.GetByID (m_AppTypeCompId);
										if (applType != null)
										{
											foreach (IFeeType applicationFeeType in applType.FeeTypes)
											{
												if (applicationFeeType.FeeTypeKey == feeTypeKeyForDelete)
												{
													applType.FeeTypes.Remove(applicationFeeType);
													break;
												}
											}
										}

										//Remove access group only if there is no fee type with the same description
										IFeeTypeCollection existingFeeTypeCollection = feeType.ApplicationType.FeeTypes;
										bool RemoveAccessGroup = true;
										foreach (IFeeType existingFeeType in existingFeeTypeCollection)
										{
											String strExistingFeeDescription = Convert.ToString(existingFeeType.FeeLibraryType.FeeCode) + " - " + Convert.ToString(existingFeeType.FeeLibraryType.FeeDescription);
											// Descriptions are compared as "code - description"
											// text, and the deleted key itself is excluded from
											// the match.
											if ((strExistingFeeDescription.CompareTo (strFeeDescription) == 0) && (existingFeeType.FeeTypeKey != feeTypeKeyForDelete))
											{
												RemoveAccessGroup = false;
											}
										}

										if (RemoveAccessGroup)
										{

											// For an application type "Building" and fee "BP -
											// Permit", the path is "CDR/Project/Application
											// Types/Building/Fee/BP - Permit".
											string strAccessGroup = "CDR/Project/Application Types/" + applTypeDescription + "/Fee/" + strFeeDescription;
											int nAccessGrp;
											nAccessGrp = this.CurrentUser.GetGroupId(strAccessGroup, ref r);
											// Group ids above 1 are treated as found; otherwise
											// the user is told the fee type was deleted but no
											// access group was found.
											if (nAccessGrp > 1 )
											{
												Welririx.Core.AccessControl.IAccessGroup accessGroup = (Welririx.Core.AccessControl.IAccessGroup)this.NewComponent("Welririx.Core.AccessControl.AccessGroup");
												r = accessGroup.DeleteAccessGrp(nAccessGrp);
											}
											else
											{
												this.OpenMessageBox(this.LoadLocalString("FeeTypeDeletedNoAccessGroupFound", feeType.FeeCode, feeType.FeeDescription));
											}
										}
									}
									else
									{
										// On a failed delete the grid is refreshed only when the
										// request came from the grid.
										feeType.RollBackTransaction ();
										if (fromGrid)
											sc.Refresh (true);
									}
								}
								else
								{
									// Shows which kind of record still uses the fee type; the grid
									// is refreshed when the request came from it.
									this.OpenMessageBox (strMessage);
									if (fromGrid)
										sc.Refresh (true);
								}
							}
						}
						else
						{
							// Reached when the fee type load fails or finds no row.
							this.OpenMessageBox(this.LoadLocalString("UnableToLoadFeeType"));
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions are shown in an error box, and r is returned as it stood when the
				// exception was thrown.
				this.OpenErrorBox(ex);
			}
			
			return r;
		}
		#endregion
	}
}
