using System;
using System.Collections;
using System.Web;
using System.Data;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

using Welririx.CDR.CDRCommonApplet;

namespace Welririx.CDR.Project
{
	#region Project Process Manager Applet
	
	/// <summary>
	/// Shows the processes associated with Project
	/// </summary>
	public partial class ProjProcessManagerApplet : CDRProcessManagerAppletBase
	{
		#region Private Methods

		/// <summary>
		/// This method defines the cloning children rules for an application type
		/// </summary>
		/// <param name="objAppType">Application type to be cloned</param>
		/// <param name="cRule">will contain the cRule with the children defined and add
		/// any children specific to the domain</param> 
		/// <returns>Result.Success if successfully created children rules</returns>
		private Result CreateChildrenCloningRules(IApplicationType objAppType, ref CloningRule cRule)
		{
			Result res = Result.Success;
			
			try
			{
				// Cloning Inspection Types
				if (objAppType.InspectionTypes.Count > 0)
				{
					CloningRule InspectionClonerule = new CloningRule("InspectionTypes");
					CloningRule InspectionDetailClonerule = new CloningRule(m_INSPECTIONDETAILTYPECOLLECTION_ID);
					CloningRule InspectionFilterGrpclonerule = new CloningRule("FilterGroupLinks");

					InspectionClonerule.m_oReferenceRepairItems.Add("ApplicationType");
					InspectionClonerule.m_oReferenceRepairItems.Add("AddOnProcessState");
					InspectionClonerule.m_oReferenceRepairItems.Add("MaximumInspectionFee");

					// Detail types and filter group links are cloned as children of each
					// inspection type. Both repair the reference named by m_InspTypeCollCompId.
					InspectionDetailClonerule.m_oReferenceRepairItems.Add(m_InspTypeCollCompId);
					InspectionFilterGrpclonerule.m_oReferenceRepairItems.Add(m_InspTypeCollCompId);

					cRule.AddChildCloningRule(InspectionClonerule);
					InspectionClonerule.AddChildCloningRule(InspectionDetailClonerule);
					InspectionClonerule.AddChildCloningRule(InspectionFilterGrpclonerule);
				}

				// Cloning Review Types
				if (objAppType.ReviewTypes.Count > 0)
				{
					CloningRule ReviewTypeClonerule = new CloningRule("ReviewTypes");
					CloningRule ReviewDetailClonerule = new CloningRule(m_REVIEWDETAILTYPECOLLECTION_ID);
					CloningRule ReviewFilterGrpclonerule = new CloningRule("FilterGroupLinks");

					ReviewTypeClonerule.m_oReferenceRepairItems.Add("ApplicationType");
					ReviewTypeClonerule.m_oReferenceRepairItems.Add("AddOnProcessState");

					ReviewDetailClonerule.m_oReferenceRepairItems.Add(m_ReviewTypeCollCompId);
					ReviewFilterGrpclonerule.m_oReferenceRepairItems.Add(m_ReviewTypeCollCompId);

					cRule.AddChildCloningRule(ReviewTypeClonerule);
					ReviewTypeClonerule.AddChildCloningRule(ReviewDetailClonerule);
					ReviewTypeClonerule.AddChildCloningRule(ReviewFilterGrpclonerule);
				}

				// Cloning Condition Types
				if (objAppType.ConditionTypes.Count > 0)
				{
					CloningRule ConditionTypeClonerule = new CloningRule("ConditionTypes");

					ConditionTypeClonerule.m_oReferenceRepairItems.Add("ApplicationType");
					ConditionTypeClonerule.m_oReferenceRepairItems.Add("AddOnProcessState");

					cRule.AddChildCloningRule(ConditionTypeClonerule);
				}

				// Cloning Constraints
				if (objAppType.Constraints.Count > 0)
				{
					// Constraints repair ApplicationTypeKey rather than ApplicationType. The
					// process-state constraint rule built from the same ID repairs only Milestone.
					CloningRule ConstraintsClonerule = new CloningRule(m_ConstraintsCollCompId);

					ConstraintsClonerule.m_oReferenceRepairItems.Add("ApplicationTypeKey");
					ConstraintsClonerule.m_oReferenceRepairItems.Add("Milestone");

					cRule.AddChildCloningRule(ConstraintsClonerule);
				}

				// Cloning Filter groups
				if (objAppType.FilterGroupLinks.Count > 0)
				{
					CloningRule TypeGrpclonerule = new CloningRule("FilterGroupLinks");

					TypeGrpclonerule.m_oReferenceRepairItems.Add("ApplicationType");
					cRule.AddChildCloningRule(TypeGrpclonerule);
				}

				
				// Cloning Fees
				if (objAppType.FeeTypes.Count > 0)
				{
					CloningRule FeeClonerule = new CloningRule("FeeTypes");

					FeeClonerule.m_oReferenceRepairItems.Add("ApplicationType");
					FeeClonerule.m_oReferenceRepairItems.Add("AddOnProcessState");
					FeeClonerule.m_oReferenceRepairItems.Add("AdditionalDepositMilestone");
					FeeClonerule.m_oReferenceRepairItems.Add("PayFeeMilestone");
					
					cRule.AddChildCloningRule(FeeClonerule);
				}
				

				// Cloning License Groups 
				if (objAppType.LicenseGroups.Count > 0)
				{
					CloningRule LicGroupClonerule = new CloningRule(m_LicGroupColl);
					CloningRule LicGroupTypeClonerule = new CloningRule("LicenseGroupTypes");

					// License group types nest under the license group collection rule and repair
					// the m_LicGroup reference.
					LicGroupTypeClonerule.m_oReferenceRepairItems.Add(m_LicGroup);
					LicGroupClonerule.m_oReferenceRepairItems.Add("ApplicationType");
					LicGroupClonerule.m_oReferenceRepairItems.Add("AddOnProcessState");

					cRule.AddChildCloningRule(LicGroupClonerule);    
					LicGroupClonerule.AddChildCloningRule(LicGroupTypeClonerule);
				}

				// cloning application detail fields
				if (objAppType.ApplicationDetailTypes.Count > 0)
				{
					// Cloning Application detail field collection rule

					CloningRule ApplicationDetailTypeCollrule = new CloningRule(m_APPLICATIONDETAILTYPECOLLECTION_ID);

					ApplicationDetailTypeCollrule.m_oReferenceRepairItems.Add("ApplicationType");
					ApplicationDetailTypeCollrule.m_oReferenceRepairItems.Add("AddOnProcessState");

					cRule.AddChildCloningRule(ApplicationDetailTypeCollrule);
				}

				// Cloning Application ProcessStates 
				if (objAppType.ApplicationProcessStates.Count > 0)
				{
					//Add ProcessState 
					CloningRule AppPrsStateClonerule = new CloningRule("ApplicationProcessStates");
					// Only effective process states are copied. Status checks get the same filter
					// on the next rule, but the inspection, review, condition, case and fee checks
					// under them are not filtered.
					AppPrsStateClonerule.Filter = delegate(IComponent c) { return c.IsEffective; };

					// Add ProcessState Status Check
					CloningRule AppPrsStatusChkClonerule = new CloningRule("ProcessStateStatusChecks");
					AppPrsStatusChkClonerule.Filter = delegate(IComponent c) { return c.IsEffective; };

					// Add InspectionStatusCheck
					CloningRule AppPrsInspStatusChkClonerule = new CloningRule("ProcessStateInspStatusChecks");
					// Inspection status checks repair their reference to the inspection type
					// collection and to their parent status check. The review, condition and fee
					// checks below follow the same pattern with their own collection.
					AppPrsInspStatusChkClonerule.m_oReferenceRepairItems.Add(m_InspTypeCollCompId);
					AppPrsInspStatusChkClonerule.m_oReferenceRepairItems.Add(m_ProjProcessStateStatusCheck);

					// Add ReviewStatusCheck
					CloningRule AppPrsRevwStatusChkClonerule = new CloningRule("ProcessStateReviewStatusChecks");
					AppPrsRevwStatusChkClonerule.m_oReferenceRepairItems.Add(m_ReviewTypeCollCompId);
					AppPrsRevwStatusChkClonerule.m_oReferenceRepairItems.Add(m_ProjProcessStateStatusCheck);

					// Add ConditionStatusCheck
					CloningRule AppPrsConditionStatusChkClonerule = new CloningRule("ProcessStateConditionStatusChecks");
					AppPrsConditionStatusChkClonerule.m_oReferenceRepairItems.Add(m_ConditionTypeCollCompId);
					AppPrsConditionStatusChkClonerule.m_oReferenceRepairItems.Add(m_ProjProcessStateStatusCheck);

					// Add Case Status Check
					CloningRule AppPrStCaseStChkClonerule = new CloningRule("ProcessStateCaseStatusCheck");
					AppPrStCaseStChkClonerule.m_oReferenceRepairItems.Add("ProcessStateStatusCheckKey");

					// Add FeeStatusCheck
					CloningRule AppPrsFeeStatusChkClonerule = new CloningRule("ProcessStateFeeStatusChecks");
					AppPrsFeeStatusChkClonerule.m_oReferenceRepairItems.Add(m_FeeType);
					AppPrsFeeStatusChkClonerule.m_oReferenceRepairItems.Add(m_ProjProcessStateStatusCheck);

					// Add ProcessStateWorkflow Constraint
					CloningRule AppPrsTaskConstraintrule = new CloningRule(m_ConstraintsCollCompId);
					AppPrsTaskConstraintrule.m_oReferenceRepairItems.Add("Milestone");
					

					// DefaultNextState is repaired together with ApplicationType.
					AppPrsStateClonerule.m_oReferenceRepairItems.Add("ApplicationType");
					AppPrsStateClonerule.m_oReferenceRepairItems.Add("DefaultNextState");
					
					AppPrsStatusChkClonerule.m_oReferenceRepairItems.Add("ProcessState");

					// Process states hang off the root rule. Their constraints and status checks
					// nest under them, and the five kinds of typed status checks nest under the
					// status checks.
					cRule.AddChildCloningRule(AppPrsStateClonerule);
					AppPrsStateClonerule.AddChildCloningRule(AppPrsTaskConstraintrule);
					AppPrsStateClonerule.AddChildCloningRule(AppPrsStatusChkClonerule);

					AppPrsStatusChkClonerule.AddChildCloningRule(AppPrsInspStatusChkClonerule);
					AppPrsStatusChkClonerule.AddChildCloningRule(AppPrsRevwStatusChkClonerule);
					AppPrsStatusChkClonerule.AddChildCloningRule(AppPrsConditionStatusChkClonerule);
					AppPrsStatusChkClonerule.AddChildCloningRule(AppPrStCaseStChkClonerule);
					AppPrsStatusChkClonerule.AddChildCloningRule(AppPrsFeeStatusChkClonerule);
				}
			}
			catch (Exception e)
			{
				// Rules added before the exception stay in cRule. The caller only receives the
				// error result.
				res += new Result((AppletResultCodes.FAILEDApplicationTypeCloning), ResultSeverity.Error, 
					"Failed to Clone Application Type in CreateChildrenCloningRules()", e);
				return res;
			}
			return res;
		}

		/// <summary>
		/// Creates Access Group Records for Application Detail Types
		/// </summary>
		/// <param name="objCloneAppType">Cloned Application Type</param>
		/// <returns>Result.Success if successful</returns>
		private Result ManageApplicationDetailTypeAccessGroup(IApplicationType objCloneAppType)
		{
			Result res = Result.Success;
			VisualContext objApDetailTypeVisualContext = null; 
			IApplicationDetailType objApDetailType = null;
			Hashtable EventArgs = new Hashtable();

			#region Create Visual Context
			// A single visual context with empty event arguments serves every detail type.
			objApDetailTypeVisualContext = new VisualContext(VContext.SourceID, VContext.Page, EventArgs, 
				null, ApplicationDetailAppletMoniker, VContext.Data, null);
			#endregion

			foreach (IApplicationDetailType objAppDetailType in objCloneAppType.ApplicationDetailTypes)
			{
				// res accumulates, so the first failure from either the access group call or
				// Update stops the loop at the next pass.
				if (!res.IsSuccess)
					break;

				objApDetailType = objAppDetailType;
				res += VisualApplet.CallEventProc(objApDetailTypeVisualContext, 
					"CreateApplicationDetailTypeAccessGroup", null, new object[] {objApDetailType});

				// A detail type is saved only after its access group was created.
				if (res.IsSuccess)
					res += objApDetailType.Update();
			}

			return res;
		}

		/// <summary>
		/// Creates Access Group Records for Review Types
		/// </summary>
		/// <param name="objCloneAppType">Cloned Application Type</param>
		/// <returns>Result.Success if successful</returns>
		private Result ManageReviewAccessGroup(IApplicationType objCloneAppType)
		{
			Result res = Result.Success;
			IReviewType objReviewType = null;
			IReviewDetailType objReviewDetailType = null;
			VisualContext objReviewDetailTypeVisualContext = null; 
			Hashtable EventArgs = new Hashtable();

			foreach (IReviewType objReType in objCloneAppType.ReviewTypes)
			{
				if(!res.IsSuccess)
					break;

				objReviewType = objReType;
				// The review type is passed by ref, so its detail types are read from whatever the
				// call leaves in objReviewType. If this call fails, that type's details are
				// skipped and the loop ends on the next pass.
				res += CreateReviewTypeAccessGroup(ref objReviewType);

				if (res.IsSuccess)
				{
					#region Create Reveiw Detail Type Access Group
					if(objReviewType.ReviewDetailTypes.Count > 0)
					{
						// The visual context is built at most once, and only if some review type
						// has detail types. It is then shared by every review type.
						if(objReviewDetailTypeVisualContext == null)
						{
							objReviewDetailTypeVisualContext = new VisualContext(VContext.SourceID, VContext.Page,
								EventArgs, null, ReviewDetailAppletMoniker, VContext.Data, null);
						}

						foreach (IReviewDetailType objRevDetType in objReviewType.ReviewDetailTypes)
						{
							if (!res.IsSuccess)
								break;

							objReviewDetailType = objRevDetType;
							res += VisualApplet.CallEventProc(objReviewDetailTypeVisualContext, 
								"CreateReviewDetailTypeAccessGroup", null, new object[] {objReviewDetailType});

							if(res.IsSuccess)
								res += objReviewDetailType.Update();
						}
					}
					#endregion
				}
			}

			return res;
		}

		/// <summary>
		/// Creates Access Group Records for Inspection Types
		/// </summary>
		/// <param name="objCloneAppType">Cloned Application Type</param>
		/// <returns>Result.Success if successful</returns>
		private Result ManageInspectionAccessGroup(IApplicationType objCloneAppType)
		{
			Result res = Result.Success;
			IInspectionType objInspectionType = null;
			IInspectionDetailType objInspectionDetailType = null;
			VisualContext objInspDetailTypeVisualContext = null;
			Hashtable EventArgs = new Hashtable();

			foreach (IInspectionType objInspType in objCloneAppType.InspectionTypes)
			{
				if(!res.IsSuccess)
					break;

				objInspectionType = objInspType;
				// The inspection type is passed by ref, so its detail types are read from whatever
				// the call leaves in objInspectionType. If this call fails, its details are
				// skipped and the loop ends on the next pass.
				res += CreateInspectionTypeAccessGroup(ref objInspectionType);

				if(res.IsSuccess)
				{
					#region Create Inspection Detail Type Access Group
					if (objInspectionType.InspectionDetailTypes.Count > 0)
					{
						if(objInspDetailTypeVisualContext == null)
						{
							objInspDetailTypeVisualContext = new VisualContext(VContext.SourceID, VContext.Page,
								EventArgs, null, InspectionDetailAppletMoniker, VContext.Data, null);
						}

						foreach (IInspectionDetailType objInspDetType in objInspectionType.InspectionDetailTypes)
						{
							if(!res.IsSuccess)
								break;

							objInspectionDetailType = objInspDetType;
							res += VisualApplet.CallEventProc(objInspDetailTypeVisualContext, 
								"CreateInspectionDetailTypeAccessGroup", null, new object[] {objInspectionDetailType});
							if (res.IsSuccess)
								res += objInspectionDetailType.Update();
						}
					}
					#endregion
				}
			}

			return res;
		}

		/// <summary>
		/// Creates Access Group Records for Fee Types
		/// </summary>
		/// <param name="objCloneAppType">Cloned Application Type</param>
		/// <returns>Result.Success if successful</returns>
		private Result ManageFeeTypeAccessGroup(IApplicationType objCloneAppType)
		{
			Result res = Result.Success;
			IFeeType objFeeType = null;

			// Fee types have no detail level, so one call per fee type is enough. The loop stops
			// at the first failure.
			foreach (IFeeType objFType in objCloneAppType.FeeTypes)
			{
				if(!res.IsSuccess)
					break;

				objFeeType = objFType;
				res += CreateFeeTypeAccessGroup(ref objFeeType);
			}

			return res;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Handles the CreateApplicationType server event; creates a new application type and opens
		/// it for data entry
		/// </summary>
		/// <returns></returns>
		public Result OnCreateApplicationType()
		{
			Result res = Result.Success;
			try
			{
				// The component cached under m_AppTypeCompId is reused and cleared if present, or
				// else created. Either way it is registered again under that ID.
				IApplicationType objApplication = (IApplicationType)CompList.GetByID(m_AppTypeCompId);

				if (objApplication != null)
					objApplication.Clear();
				else
					objApplication = (IApplicationType)ServerApplication.NewComponent(ApplicationTypeMoniker, null, CurrentUser);
				
				if (objApplication != null)
					CompList.Add(objApplication,m_AppTypeCompId);

				// The bill type is only cleared here, never created, and only when the billing
				// license is present.
				if(HasCDRBillingLicense)
				{
				Billing.IBillType objBillType = (Billing.IBillType)CompList.GetByID(m_BillTypeCompId);
				if (objBillType != null)
					objBillType.Clear();
				}

				objApplication.DynamicPORTALDisplayLevel = DPLevel.Hidden;
				// The page name and Add mode are saved before the modal window opens.
				SaveStateValue("CurrentPage", "ProjApplicationTypeData.aspx");
				SaveStateValue("CurrentMode", ApplicationPageMode.Add);
				res = OpenModalWindow(PagePath + "/ProjApplicationTypeData.aspx?Mode=Add", 635, 726, "Application Type");
			}
			catch (Exception error)
			{
				OpenErrorBox(error);
			}
			return res;
		}
		
		/// <summary>
		/// This method checks to see if a category key is already there in the ApplicationTypeCategory table as a parent key
		/// if yes it will return true else false
		/// </summary>
		/// <param name="nodeKey">a category key</param>
		/// <returns>if success true else false</returns>
		private bool CategoryHasChildNodes(int nodeKey)
		{
			bool bHasChildNodes = false;
			// Unlike the tree-building methods, a failed creation throws here. When this is called
			// from AddAppCategoryNodes, that method's catch reports it.
			IApplicationTypeCategoryCollection appTypeCatColl = (IApplicationTypeCategoryCollection)NewComponent("Welririx.CDR.Project.ApplicationTypeCategoryCollection", CurrentUser);
			if (appTypeCatColl == null)
			{
				throw new Exception("Failed to create ApplicationTypeCategoryCollection component.");
			}
			appTypeCatColl.ParentCategory = nodeKey;
			Result res = appTypeCatColl.Load();
			// An empty load is reported as NoDataFound, and the extra comparison stops that from
			// counting as a child. Subcategories are checked first, and types only when none are
			// found.
			if (res.IsSuccess && (res != Result.NoDataFound))
			{
				bHasChildNodes = true;

			}
			else
			{
				//no child category, go to ApplicationType Table
				IApplicationTypeCollection appTypeColl = (IApplicationTypeCollection)NewComponent("Welririx.CDR.Project.ApplicationTypeCollection", CurrentUser);
				if (appTypeColl == null)
				{
					throw new Exception("Failed to create ApplicationTypeCollection component.");
				}
				appTypeColl.ApplicationTypeCategory = nodeKey;
				res = appTypeColl.Load();
				if (res.IsSuccess && (res != Result.NoDataFound))
				{
					bHasChildNodes = true;
				}

			}
			return bHasChildNodes;
		}
		
		
		/// <summary>
		/// This method will take the category key as arguement and add the application type nodes under that category node
		/// </summary>
		/// <param name="key">category node</param>
		/// <param name="nodeID">Current category node unique ID</param>
		/// <returns>Success or failure</returns>
		private Result AddAppTypeNodes(int key, string nodeID)
		{
			Result res = Result.Success;
			try
			{
				IApplicationTypeCollection appTypeColl = (IApplicationTypeCollection)NewComponent("Welririx.CDR.Project.ApplicationTypeCollection", CurrentUser);
				if (appTypeColl == null)
				{
					// A failed creation shows a message and returns Success, so the caller goes on
					// as if nothing was found.
					OpenMessageBox("Failed to create ApplicationTypeCollection component.");
					return res;
				}
				appTypeColl.ApplicationTypeCategory = key;
				res = appTypeColl.Load();
				if (res.IsSuccess && (res != Result.NoDataFound))
				{
					foreach (IApplicationType appType in appTypeColl)
					{
						// A type that fails to load is skipped, and the loop continues with the
						// next one.
						res = appType.Load();
						if (res.IsSuccess)
						{
							//got a app type
							string appTypeName = appType.ApplicationType;
							int appTypeKey = appType.ApplicationTypeKey;
							// A type with key 42 gets "TYPE_42@AT". AddActivitiesFeesNode relies
							// on the five-character "TYPE_" prefix.
							string childNodeID = "TYPE_"  + appTypeKey.ToString() + "@AT";
							TreeNodeWeb childNode = new TreeNodeWeb(childNodeID, appTypeName + " - " + appType.Description);
							MenuCommand menuCmd = null;
							//Rename
							menuCmd = new MenuCommand(EditApplicationTypeDisplayText, EditApplicationTypeHandler);
							menuCmd.ViewAccessId = EditApplicationTypeAccessID;
							childNode.ContextMenu.Add(menuCmd);
							//clone
							menuCmd = new MenuCommand(CloneApplicationTypeDisplayText + (appType.ApplicationType),
								CloneApplicationTypeHandler);
							// Cloning is governed by the same access ID as creating a type.
							menuCmd.ViewAccessId = CreateApplicationTypeAccessID;
							childNode.ContextMenu.Add(menuCmd);
							//Move
							menuCmd = new MenuCommand(ChangeCategoryDisplayText, ChangeApplicationTypeCategoryHandler);
							menuCmd.ViewAccessId = EditApplicationTypeAccessID;
							childNode.ContextMenu.Add(menuCmd);
							//Delete
							menuCmd = new MenuCommand(DeleteApplicationTypeDisplayText, DeleteApplicationTypeHandler);
							menuCmd.ViewAccessId = DeleteApplicationTypeAccessID;
							childNode.ContextMenu.Add(menuCmd);
							
							childNode.IconUrl = "page";
							res += Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, childNode));
						}
					}

				}
				return res;
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
				return res;
			}
		}
		
		/// <summary>
		/// This method will take the category key as arguement and add the category child nodes under that category node
		/// </summary>
		/// <param name="key">category node</param>
		/// <param name="nodeID">world wide unique node ID</param>
		/// <returns>Success or failure</returns>
		private Result AddAppCategoryNodes(int key, string nodeID)
		{
			
			Result res = Result.Success;
			try
			{
				IApplicationTypeCategoryCollection appTypeCatColl = (IApplicationTypeCategoryCollection)NewComponent("Welririx.CDR.Project.ApplicationTypeCategoryCollection", CurrentUser);
				if (appTypeCatColl == null)
				{
					// A failed creation shows a message and returns Success, so
					// PopulateApplicationCategory still goes on to add types.
					OpenMessageBox("Failed to create ApplicationTypeCategoryCollection component.");
					return res;
				}
				appTypeCatColl.ParentCategory = key;
				res = appTypeCatColl.Load();
				if (res.IsSuccess && (res != Result.NoDataFound))
				{
					foreach (IApplicationTypeCategory appTypeCat in appTypeCatColl)
					{
						res = appTypeCat.Load();
						if (res.IsSuccess)
						{
							//got a app type category node
							int appTypeCatKey = appTypeCat.ApplicationTypeCategoryKey;
							string categoryName = appTypeCat.CategoryName; //it is CategoryName not ApplicationTypeCategory
							// Category IDs have no prefix, so key 7 gives "7@AT". This keeps them
							// apart from "TYPE_" type nodes.
							string childNodeID = appTypeCatKey.ToString() + "@AT";
							TreeNodeWeb childNode = new TreeNodeWeb(childNodeID, categoryName);

							MenuCommand menuCmd = null;
							//Create new application type
							menuCmd = new MenuCommand(CreateApplicationTypeDisplayText, CreateApplicationTypeHandler);
							menuCmd.ViewAccessId = CreateApplicationTypeAccessID;
							childNode.ContextMenu.Add(menuCmd);
							//Create Category
							menuCmd = new MenuCommand(CreateCategoryDisplayText, CreateCategoryHandler);
							menuCmd.ViewAccessId = CreateApplicationTypeAccessID;
							childNode.ContextMenu.Add(menuCmd);
							//Rename
							menuCmd = new MenuCommand(UpdateCategoryDisplayText, UpdateCategoryHandler);
							menuCmd.ViewAccessId = UpdateCategoryAccessID;
							childNode.ContextMenu.Add(menuCmd);
							//Delete
							menuCmd = new MenuCommand(DeleteCategoryDisplayText, DeleteCategoryHandler);
							menuCmd.ViewAccessId = DeleteApplicationTypeAccessID;
							childNode.ContextMenu.Add(menuCmd);

							childNode.IconUrl = "folder";
							// The children of a category are ordered by their text.
							childNode.IsSortedByText = true;
							res += Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, childNode));
							//next level population on expand.
							if (!CategoryHasChildNodes(appTypeCatKey))
							{
								Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, childNodeID));
							}
							
						}
						else
						{
							// A category that fails to load ends the loop. Siblings already sent
							// to the tree stay there.
							return res;
						}
					}

				}
				return res;
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
				return res;
			}
			
		}
		
		/// <summary>
		/// This method will take the category key as arguement and populates all effective application type
		/// under that category node
		/// </summary>
		/// <param name="key">category node</param>
		/// <param name="nodeID">unique node ID</param>
		/// <returns>Success or failure</returns>
		private Result PopulateApplicationCategory(int key, string nodeID)
		{
			Result res = Result.Success;
			// Categories are added before types under the same node. Types are skipped when adding
			// categories fails.
			try
			{
				//Load all category first
					//attempting to load categories first...
					//no problem if the key is 0 cause we are loading with parent category key
					res = AddAppCategoryNodes(key, nodeID);
					//then types
					if (res.IsSuccess)
						return AddAppTypeNodes(key, nodeID);
				
				return res;
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
				return res;
			}
		}

		/// <summary>
		/// Adds the Condition Category Node
		/// </summary>
		/// <param name="dApTypeKey">Application Type Key</param>
		/// <param name="dProcStateKey">Process State Key</param>
		/// <param name="nodeID">Node ID</param>
		/// <returns>Result.Success if successful</returns>
		private Result AddConditionCategoryNode(int dApTypeKey, int dProcStateKey, string nodeID)
		{
			Result res = Result.Success;
			try
			{
				// Without access right 2680 no node is added, and the call still succeeds.
				if(CurrentUser.HasAccess(2680))
				{
					if(dProcStateKey == (int)ProcessState.AppTypes)
					{
						// For process state 1, the ID reuses the parent's text after its
						// four-character prefix, so "CAF_42@AT" gives "CCAT_42@AT". The node is
						// marked childless straight after it is added.
						TreeNodeWeb conditEntryNode = new TreeNodeWeb("CCAT_" + nodeID.Substring(4),"Conditions");
						conditEntryNode.IconUrl = "none";
						Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, conditEntryNode, true));
						Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, "CCAT_" + nodeID.Substring(4)));
					}
					else
					{
						// For other states the ID encodes both keys: type 42 and state 3 give
						// "PSC_42@PS3".
						string sConditionNodeId = "PSC_" + dApTypeKey.ToString() + "@PS" + dProcStateKey.ToString();

						// No need to Templatize another node "Conditions","CCat"
						TreeNodeWeb conditEntryNode = new TreeNodeWeb(sConditionNodeId,"Conditions");
						conditEntryNode.IconUrl = "none";
						Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, conditEntryNode, true));
						Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, sConditionNodeId));
					}
				}

				return res;
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
				return res;
			}
			
		}
				
		/// <summary>
		/// Adds the Review Category Node
		/// </summary>
		/// <param name="dApTypeKey">Application Type Key</param>
		/// <param name="dProcStateKey">Process State Key</param>
		/// <param name="nodeID">Node ID</param>
		/// <returns>Result.Success if successful</returns>
		private Result AddPlanReviewCategoryNode(int dApTypeKey, int dProcStateKey, string nodeID)
		{
			Result res = Result.Success;
			try
			{
				// Without access right 2699 no node is added, and the call still succeeds.
				if(CurrentUser.HasAccess(2699))
				{
					if(dProcStateKey == (int)ProcessState.AppTypes)
					{
						// For process state 1, "CAF_42@AT" gives "PCAT_42@AT".
						TreeNodeWeb reviewEntryNode = new TreeNodeWeb("PCAT_" + nodeID.Substring(4),"Reviews");
						reviewEntryNode.IconUrl = "none";
						Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, reviewEntryNode, true));
						Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, "PCAT_" + nodeID.Substring(4)));
					}
					else
					{
						// For other states the review ID has no "PS" marker: type 42 and state 3
						// give "PSR_42@3".
						string sReviewNodeId = "PSR_" + dApTypeKey.ToString() + "@" + dProcStateKey.ToString();					

						// No need to Templatize another node "Reviews","PCat".
						TreeNodeWeb reviewEntryNode = new TreeNodeWeb(sReviewNodeId,"Reviews");
						reviewEntryNode.IconUrl = "none";
						Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, reviewEntryNode, true));
						Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, sReviewNodeId));
					}
				}

				return res;
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
				return res;
			}
		}
		
		/// <summary>
		/// Adds the Inspection Category Node
		/// </summary>
		/// <param name="dApTypeKey">Application type key</param>
		/// <param name="dProcStateKey">Process state key</param>
		/// <param name="nodeID">Node ID</param>
		/// <returns>Result.Success if successful</returns>
		private Result AddInspectionCategoryNode(int dApTypeKey, int dProcStateKey, string nodeID)
		{
			Result res = Result.Success;
			try
			{
				// Without access right 2688 no node is added, and the call still succeeds.
				if(CurrentUser.HasAccess(2688))
				{
					if(dProcStateKey == (int)ProcessState.AppTypes)
					{
						// For process state 1, "CAF_42@AT" gives "ICAT_42@AT".
						TreeNodeWeb inspEntryNode = new TreeNodeWeb("ICAT_" + nodeID.Substring(4),"Inspections");
						inspEntryNode.IconUrl = "none";
						Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, inspEntryNode, true));
						Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, "ICAT_" + nodeID.Substring(4)));
					}
					else
					{
						// Type 42 and state 3 give "PSI_42@PS3".
						string sInspectionNodeId = "PSI_" + dApTypeKey.ToString() + "@PS" + dProcStateKey.ToString();

						// No need to Templatize another node "Inspection","ICat".
						TreeNodeWeb inspEntryNode = new TreeNodeWeb(sInspectionNodeId, "Inspections");
						inspEntryNode.IconUrl = "none";
						Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, inspEntryNode, true));
						Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, sInspectionNodeId));
					}
				}

				return res;
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
				return res;
			}
		}

		/// <summary>		
		/// This method adds a tree node to process manager tree ID to the node id . It also 
		/// adds the fee node , constraints node 
		/// </summary>
		/// <param name="key">Project application key</param>
		/// <param name="nodeID">The website variable that holds the node ID unique over the entire page</param>
		/// <returns>Result.Success if successful</returns>
		private Result AddActivitiesFeesNode(int key, string nodeID)
		{
			Result res = Result.Success;
			try
			{
				// The incoming ID is expected to be a type node, "TYPE_<key>@AT". Dropping its
				// five-character prefix gives the grouping ID: "TYPE_42@AT" becomes "CAF_42@AT".
				// An ID shorter than five characters throws here and ends in the error box.
				string sActivitiesFeesNodeId = "CAF_" + nodeID.Substring(5);
				TreeNodeWeb activitiesFeesNode = new TreeNodeWeb(sActivitiesFeesNodeId,"Activities and Fees");
				activitiesFeesNode.IconUrl = "none";
				// The grouping node goes in first because every child below attaches to its ID.
				// Each later step reassigns res and runs only if the one before it succeeded, so
				// the first failure skips the rest.
				Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, activitiesFeesNode, true));
				
				// BEGIN AddLicenseGropuNodes ################
				if (res.IsSuccess)
					res = AddContractorLicenseNode(key, (int)AppProcessStateKeys.AppliedState, sActivitiesFeesNodeId);
				// END AddLicenseGropuNodes ################

				// BEGIN InspnNode ################
				if (res.IsSuccess)
					res = AddInspectionCategoryNode(key, (int)AppProcessStateKeys.AppliedState, sActivitiesFeesNodeId);
				// END InspnNode ################

				// BEGIN AddPlanReviewNodes  ################
				if (res.IsSuccess)
					res = AddPlanReviewCategoryNode(key, (int)AppProcessStateKeys.AppliedState, sActivitiesFeesNodeId);
				// END AddPlanReviewNodes ################
				
				// BEGIN AddConditionNodes ################
				if (res.IsSuccess)
					res = AddConditionCategoryNode(key, (int)AppProcessStateKeys.AppliedState, sActivitiesFeesNodeId);
				// END AddConditionNodes ################
				
				// BEGIN AddFeeNode ################
				if (res.IsSuccess)
					res = AddFeesNode(key, sActivitiesFeesNodeId, DetailsParentNodeType.ApplicationTypeNode);
				// END AddFeeNode ################
				
				// BEGIN AddApplTypeCnstraintNode ################
				if (res.IsSuccess)
					res = AddConstraintsNode(key, (int)AppProcessStateKeys.AppliedState, sActivitiesFeesNodeId);
				// END AddApplTypeCnstraintNode ################

				// BEGIN AddDetailGroup ################
				if (res.IsSuccess)
					res = AddDetailsGroupNode(key, DetailsParentNodeType.ApplicationTypeNode, sActivitiesFeesNodeId);
				// END AddDetailGroup ################

				// BEGIN AddCodeViolationNodes ################
				if (res.IsSuccess)
					res = AddCodeViolationNode(key, (int)AppProcessStateKeys.AppliedState, sActivitiesFeesNodeId);
				// END AddCodeViolationNodes ################

				// BEGIN AddStatusCodeNodes ################
				if (res.IsSuccess)
					res = AddStatusCodeNode(key, sActivitiesFeesNodeId);
				// END AddStatusCodeNodes ################

				return res;
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
				return res;
			}
		}

		#endregion

	}
	#endregion
}
