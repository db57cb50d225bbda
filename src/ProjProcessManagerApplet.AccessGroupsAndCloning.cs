/*
 * Keeps the access-control groups that mirror application types and fee types under the path
 * "CDR/Project/Application Types/<type>/...", and handles saving and cloning of application types
 * for the process manager. Groups are created by AddTypeAccessGroup, which copies a source group's
 * rights into the new group; renamed by UpdateTypeAccessGroup inside a transaction; and deleted by
 * DeleteTypeAccessGroup. OnSaveApplicationType validates the bill type and checks that the name is
 * unique, then closes the modal view with an action name for the caller to carry out.
 * CloneApplicationType prunes expired child types from the loaded application type, clones it, and
 * creates the clone's access groups inside one transaction. These methods share the application
 * type stored in CompList under m_AppTypeCompId, the state values "CurrentMode", "Action" and
 * "CategoryKey", and the source and parent group key fields.
 */
using System;
using System.Data;
using System.Xml.XPath;
using Welririx.Billing;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using System.Security.Cryptography;


namespace Welririx.CDR.Project
{
	public partial class ProjProcessManagerApplet : CDRCommonApplet.CDRProcessManagerAppletBase
	{
		#region *** ACCESS CONTROL ***
		/// <summary>
		/// Creates the access group of a fee type under its application type's Fee branch, unless a
		/// group of that name already exists there. The application type is loaded first so that
		/// its name in the path is current. For example, fee code "F1" with description "Plan
		/// check" gives the group "F1 - Plan check" at ".../Fee/F1 - Plan check/F1 - Plan check". A
		/// null fee type returns Success without doing anything.
		/// </summary>
		private Result CreateFeeTypeAccessGroup(ref IFeeType FeeType)
		{
			// Only the AddTypeAccessGroup call changes this result, so Success is returned when
			// the group already exists or when its parent can't be found.
			Result retResult = Result.Success;
			try
			{
				if (FeeType != null)
				{
					Result findResult = Result.Success;
					int groupID = 0;
					((IComponent)FeeType.ApplicationType).LoadByKey();
					// The path repeats the group name as both the group and its item, matching the
					// layout AddTypeAccessGroup creates. A nonzero id means the group already
					// exists and nothing is added.
					string groupName = string.Format("{0} - {1}", FeeType.FeeLibraryType.FeeCode, FeeType.FeeLibraryType.FeeDescription);
                    groupID = CurrentUser.GetAccessId("CDR/Project/Application Types/" +
                        FeeType.ApplicationType.ApplicationType + "/Fee/" + groupName + "/" + groupName, ref findResult);

					if (groupID == 0)
					{
                        // The new fee group's parent is the group owning the "Fee/Fee" item of
                        // this application type. Nothing is created if that item can't be found.
                        int accessID = CurrentUser.GetAccessId("CDR/Project/Application Types/" +
                            FeeType.ApplicationType.ApplicationType + "/Fee/Fee", ref findResult);
						if (findResult.IsSuccess && accessID > 0)
						{
							// The item is loaded by its access id, and then its owning group is
							// loaded, so that AccessGroupKey holds the parent key for the new
							// group.
							IAccessItem rItem = (IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
							if (rItem != null)
							{
								rItem.AccessId = accessID;
                                ((IComponent)rItem).LoadByKey();
                                ((IComponent)rItem.AccessGroup).LoadByKey();
                                
                                // The new fee group starts with the rights of the group
                                // m_FeeTypeSourceAccessGroupKey.
                                retResult = AddTypeAccessGroup(rItem.AccessGroup.AccessGroupKey
                                    , m_FeeTypeSourceAccessGroupKey, groupName);
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				// The exception is shown in an error box but is not added to the result, so the
				// caller gets the result as it stood before the exception.
				OpenErrorBox(exception);
			}
			return retResult;
		}

		/// <summary>
		/// Renames, replaces or creates a fee type's access group to follow an edit of its fee code
		/// or description. The stored fee type is reloaded by key to get the old name, and the
		/// edited FeeType gives the new one. If the edit has already been stored, both names match
		/// and no rename happens, so this must run before the save.
		/// </summary>
		private Result UpdateFeeTypeAccessGroup(ref IFeeType FeeType)
		{
			Result retResult = Result.Success;
			Result findResult = Result.Success;
			try
			{
                if (FeeType != null)
                {
                    // groupID is the group under the stored name and newGroupID the group under
                    // the edited name; 0 means that no group was found.
                    int groupID = 0, newGroupID = 0;
                    // A separate component is used so that loading the stored values doesn't
                    // overwrite the edits held in FeeType.
                    IFeeType loadFeeType = (IFeeType)NewComponent("Welririx.CDR.Project.FeeType");
                    if (loadFeeType != null)
                    {
                        loadFeeType.FeeTypeKey = FeeType.FeeTypeKey;
                        ((IComponent)loadFeeType).LoadByKey();
                        string groupName = string.Format("{0} - {1}", loadFeeType.FeeLibraryType.FeeCode, loadFeeType.FeeLibraryType.FeeDescription);
                        string newGroupName = string.Format("{0} - {1}", FeeType.FeeLibraryType.FeeCode,
                            FeeType.FeeLibraryType.FeeDescription);
                        // Both lookups write into the same findResult, so after the second call it
                        // holds the outcome of the lookup by the new name. When the names are
                        // equal, both paths are the same anyway.
                        groupID = CurrentUser.GetAccessId(new string[] { "CDR", "Project", "Application Types", loadFeeType.ApplicationType.ApplicationType, 
                                    "Fee", groupName, groupName }, ref findResult);
                        newGroupID = CurrentUser.GetAccessId(new string[] { "CDR", "Project", "Application Types", FeeType.ApplicationType.ApplicationType, 
                                    "Fee", newGroupName, newGroupName }, ref findResult);
                        // Fee group names are "<FeeCode> - <FeeDescription>", so any change to the
                        // code or the description counts as a rename.
                        if (groupName.CompareTo(newGroupName) != 0)
                        {
                            // If a group already exists under the new name, the old group is
                            // deleted rather than renamed, to avoid two groups with the same name.
                            // Otherwise the old group is renamed in place.
                            if (newGroupID > 0)
                            {
                                // When the names differ but neither group exists, neither branch
                                // runs and no group is created.
                                retResult += DeleteTypeAccessGroup(groupID);
                            }
                            else if (groupID > 0)
                            {
                                retResult += UpdateTypeAccessGroup(groupID, newGroupName);
                            }
                        }
                        else if(findResult.Code == 2934002L && groupID == 0)
                        {
                            // With the name unchanged and its group missing, the group is created
                            // under the owner of the application type's "Fee/Fee" item, the same
                            // layout CreateFeeTypeAccessGroup uses.
                            int accessID = CurrentUser.GetAccessId("CDR/Project/Application Types/" +
                                FeeType.ApplicationType.ApplicationType + "/Fee/Fee", ref findResult);
                            IAccessItem rItem = (IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
                            if (rItem != null)
                            {
                                rItem.AccessId = accessID;
                                ((IComponent)rItem).LoadByKey();
                                 ((IComponent)rItem.AccessGroup).LoadByKey();
                             
                                retResult += AddTypeAccessGroup(rItem.AccessGroup.AccessGroupKey
                                                        , m_FeeTypeSourceAccessGroupKey, newGroupName);
                            }
                        }
                    }
                }
			}
			catch (Exception exception)
			{
				// As in CreateFeeTypeAccessGroup, the exception is shown and is not added to the
				// returned result.
				OpenErrorBox(exception);
			}
			return retResult;
		}

        /// <summary>
        /// Creates the access group sGroupName under the group nParentGroupKey, then copies the
        /// rights of the group nSourceGroupKey into it. Every step's result is accumulated into the
        /// returned Result, so a caller can test IsSuccess once at the end.
        /// </summary>
        private Result AddTypeAccessGroup(int nParentGroupKey, int nSourceGroupKey,
                                    string sGroupName)
        {
	        Result retResult = Result.Success;
	        try	
	        {
		        IAccessGroup accessGroup = (IAccessGroup) NewComponent("Welririx.Core.AccessControl.AccessGroup");
		        if (accessGroup != null)
                {
                    int groupID = 0;
                    // The parent is set by key and then loaded, which confirms that it exists
                    // before anything is added.
                    accessGroup.AccessGroupParent.AccessGroupKey = nParentGroupKey;
			        retResult += ((IComponent) accessGroup.AccessGroupParent).LoadByKey();
			        // NoDataFound counts as success here, so it is checked separately. A missing
			        // parent means no group is created.
			        if (retResult.IsSuccess && !retResult.IsNoDataFound)
                    {
				        accessGroup.AccessGroupName = sGroupName;
				        accessGroup.SourceGroupKey = nSourceGroupKey;
				        accessGroup.Display = true;
				        // addAccessGrp stores the group, and accessGroup.AccessGroupKey then
				        // identifies the new group for the copy below.
				        retResult += accessGroup.addAccessGrp(ref groupID);
			            if (retResult.IsSuccess)
                        {
				            IAccessGroupCollection accessGroups = (IAccessGroupCollection) NewComponent("Welririx.Core.AccessControl.AccessGroupCollection");
				            if (accessGroups != null)
                            {
						        int updateCount =0;
					            // Access settings are copied from the source group into the newly
					            // added group, so new type groups start with the template's
					            // rights.
					            retResult += accessGroups.CopyGroups(nSourceGroupKey, accessGroup.AccessGroupKey,
											                            ref updateCount);
				            }		
			            }
		            }
	            }
	        }
	        catch (Exception exception)
	        {
		        OpenErrorBox(exception);
		        // Unlike the fee type methods, the exception is also added to the result as
		        // UnexpectedError, so that CloneApplicationType sees the failure and rolls back.
		        retResult += new Result((long)ErrorNumberEnum.UnexpectedError, ResultSeverity.Error, exception.Message, exception);
	        }
	        return retResult;
        }

        /// <summary>
        /// Renames the access item nAccessId and its owning group to sNewName, within a transaction
        /// opened on the item. The group is renamed only after the item update succeeds, and either
        /// failure rolls back both.
        /// </summary>
        private Result UpdateTypeAccessGroup(int nAccessId, string sNewName)
        {
            Result retResult = Result.Success;
            try
            {
                IAccessItem accessItem = (IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
                if (accessItem != null)
                {
                    accessItem.AccessId = nAccessId;
                    ((IComponent)accessItem).LoadByKey();
                    ((IComponent)accessItem.AccessGroup).LoadByKey();
                    ((IComponent)accessItem).BeginTransaction("UpdateTypeAccessItem");
                    // For example, renaming an application type from "Building" to "Building New"
                    // sets both the item name and the group name to "Building New".
                    accessItem.AccessName = sNewName;
                    retResult += ((IComponent)accessItem).Update();
                    if (retResult.IsSuccess)
                    {
                        accessItem.AccessGroup.AccessGroupName = sNewName;
                        retResult += accessItem.AccessGroup.UpdateAccessGroup();
                    }
                    // The commit or rollback depends on the accumulated result, so a failed load
                    // earlier in this method also leads to a rollback.
                    if (retResult.IsSuccess)
                    {
                        ((IComponent)accessItem).CommitTransaction("UpdateTypeAccessItem");
                    }
                    else
                    {
                        ((IComponent)accessItem).RollBackTransaction("UpdateTypeAccessItem");
                    }
                }
            }
            catch (Exception exception)
            {
                OpenErrorBox(exception);
                retResult += new Result((long)ErrorNumberEnum.UnexpectedError, ResultSeverity.Error, exception.Message, exception);
            }
            return retResult;
        }

		/// <summary>
		/// Keeps an application type's access group in step with its name. When the group is found
		/// under the stored name, it is renamed to the edited name. When the lookup returns code
		/// 2934001, a new group is created under m_ApplTypeParentAccessGroupKey with the rights of
		/// m_ApplTypeSourceAccessGroupKey. Any other lookup outcome changes nothing.
		/// </summary>
		private Result UpdateApplicationTypeAccessGroup(ref IApplicationType ApplicationType)
		{
			Result retResult = Result.Success;
			try
			{
				if (ApplicationType != null )
				{
					Result findResult = Result.Success;
					int accessID = 0;
					// A separate component loaded by key gives the stored name without touching
					// the edited ApplicationType. For example, a stored name "Building" gives the
					// path "CDR/Project/Application Types/Building/Building".
					IApplicationType loadApplicationType = (IApplicationType)NewComponent(ApplicationTypeMoniker);
					if (loadApplicationType != null)
					{
						loadApplicationType.ApplicationTypeKey = ApplicationType.ApplicationTypeKey ;
						((IComponent)loadApplicationType).LoadByKey();
						// The lookup uses the name as stored before the edit, because the access
						// path still carries the old name. The update call below then renames it
						// to ApplicationType.ApplicationType.
						accessID = CurrentUser.GetAccessId("CDR/Project/Application Types/" +
                                loadApplicationType.ApplicationType + "/" + loadApplicationType.ApplicationType, ref findResult);
					}
					// accessID stays 0 if the component couldn't be made, so the rename is skipped
					// in that case.
					if (findResult.IsSuccess && accessID > 0)
					{
							retResult += UpdateTypeAccessGroup(accessID, ApplicationType.ApplicationType);
					}
					else if(findResult.Code == 2934001L)
					{
							// The group is named after the edited name, because no group existed
							// under the stored name.
							retResult += AddTypeAccessGroup(m_ApplTypeParentAccessGroupKey, m_ApplTypeSourceAccessGroupKey
                                    , ApplicationType.ApplicationType);
					}
				}
			}
            catch (Exception exception)
			{
				OpenErrorBox(exception);
			}
			return retResult;
		}

		/// <summary>
		/// Deletes the access group that owns the given access item, not just the item itself. This
		/// is how the old fee group is removed when a group already exists under the new name.
		/// </summary>
		private Result DeleteTypeAccessGroup(int accessId)
		{
			Result retResult = Result.Success;
			try
			{
				// Ids of 0 and 1 are skipped, so a missing lookup (0) never deletes anything.
				// Example: the "not found" id 0 from GetAccessId is a no-op here.
				if (accessId > 1)
				{
					IAccessItem rItem = (IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
					if (rItem != null)
					{
						rItem.AccessId = accessId;
						((IComponent)rItem).LoadByKey();
						((IComponent)rItem.AccessGroup).LoadByKey();
						// The item and its group are loaded first so that Delete acts on the group
						// found through the item.
						retResult += ((IComponent)rItem.AccessGroup).Delete();
					}
				}
			}
			catch (Exception exception)
			{
				OpenErrorBox(exception);
				retResult += new Result((long)ErrorNumberEnum.UnexpectedError, ResultSeverity.Error, exception.Message, exception);
			}
			return retResult;
		}
		#endregion

		#region *** BILLING ***
		/// <summary>
		/// Checks the typed bill type against Billing and, as a side effect, sets BillTypeKey on
		/// the application type held in CompList. It returns false and sets a message when the bill
		/// type is not found or may not change. It returns true when the check passes, and also
		/// when the BillType component can't be made.
		/// </summary>
		private bool ValidateBillType(string sBillType)
		{
			Result retResult = Result.Success;
			bool retOK = true;
			IBillType billType = (IBillType)ServerApplication.NewComponent("Welririx.Billing.BillType", null, CurrentUser);
			if (billType != null)
			{
				DBOperativeCollection dbColl = new DBOperativeCollection();
				DBOperativeCollection dbCollSub = new DBOperativeCollection();
				// Filters for an active bill type whose BillingFamily is above 1, and whose expire
				// date is either in the future or null, meaning it never expires.
				dbColl.Add(new IDOperativeByCommonID("Billing", "BillType.BillType",
					ComparisonOperator.Equal, sBillType));
				dbColl.Add(new IDOperativeByCommonID("Billing", "BillType.BillingFamily",
					ComparisonOperator.GreaterThan, (int)1));
				dbCollSub.Add(new IDOperativeByCommonID("Billing", "BillType.ExpireDate",
					ComparisonOperator.Future, ServerApplication.GetDateNow()));
				dbCollSub.Add(new IDOperativeByCommonID("Billing", "BillType.ExpireDate",
					ComparisonOperator.AllOf, System.DBNull.Value));
				// Or joins the two expire-date conditions inside the nest, and And attaches the
				// nest to the name and family conditions.
				dbColl.Add(new IDOpNestCollection(dbCollSub, Concatinator.Or, Concatinator.And));
				// A successful load fills billType with the matching row, so its BillTypeKey can
				// be read below.
				retResult = billType.Load(dbColl);
				if (retResult.IsSuccess)
				{
					if (!retResult.IsNoDataFound)
					{
						// If no application type is held in CompList, a valid bill type still
						// passes but nothing is assigned.
						IApplicationType appType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);
						if (appType != null)
						{
							// A key of 1 or less is treated as unset and takes the validated bill
							// type directly.
							if (appType.BillTypeKey <= 1)
							{
								appType.BillTypeKey = billType.BillTypeKey;
							}
							else
							{
								if (appType.BillTypeKey != billType.BillTypeKey)
								{
									// The bill type can't change once fee types exist, except
									// while cloning, where the clone may take a different bill
									// type.
									if (appType.FeeTypes.Count > 0 && !IsCloningApplication)
									{
										// This case uses a message box, while a bill type that
										// isn't found uses a validation message on the
										// "ebBillType" field.
										OpenMessageBox("Cannot change bill type because Fee types are associated with this application type.");
										retOK = false;
									}
									else
									{
										appType.BillTypeKey = billType.BillTypeKey;
									}
								}
							}
						}
					}
					else
					{
						retOK = false;
						retResult += SetValidationMessage("ebBillType", "Invalid bill type");
					}
				}
				else
				{
					retOK = false;
					retResult += SetValidationMessage("ebBillType", "Invalid bill type");
				}
			}

			return retOK;
		}
		#endregion

		#region *** PROCESS MANAGER EVENT HANDLING ***

        /// <summary>
        /// Browser-callable save of the application type form. It clears an emptied expiration
        /// formula, validates the bill type when the billing licence is present, and then checks
        /// the typed name against stored application types. It closes the modal view with
        /// "CloneApplicationType", "UpdateApplicationType" or "SaveApplicationType", and the caller
        /// acts on that name. On a duplicate name it shows a message and returns the load result
        /// without closing.
        /// </summary>
        public Result OnSaveApplicationType()
        {
            Result retResult = Result.Success;
            try
            {
                string billTypeText = "";
                // An empty formula clears the stored expiration formula, so an emptied field isn't
                // saved with the stale formula.
                if (GetFormulaString("ebExpireDateFormula") == "")
                {
                    IApplicationType rType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);
                    if (rType != null)
                    {
                        rType.ExpirationDateFormula.Clear();
                    }
                }

                if (HasCDRBillingLicense)
                {
                    // A null control value would throw at Trim, and the catch below would show
                    // that exception in an error box.
                    billTypeText = (string)GetControlValue("ebBillType");
                    billTypeText = billTypeText.Trim();
                    if (!ValidateBillType(billTypeText))
                    {
                        // A failed bill type check returns Success, so the caller isn't shown an
                        // error result; the message has already been set on the page.
                        return retResult;
                    }
                }
                string sAppType = (string)GetControlValue("ebApplicationType");
                sAppType = sAppType.Trim();
                // This component is used to look the typed name up; loading by name fills it when
                // a match exists.
                IApplicationType appType = (IApplicationType)ServerApplication.NewComponent(ApplicationTypeMoniker, null, CurrentUser);
                if (appType != null)
                {
                    // "CurrentMode" selects between the update path and the insert path; any mode
                    // other than Update is handled as an insert.
                    ApplicationPageMode ApplicationEditMode = (ApplicationPageMode)GetStateValue("CurrentMode");
                    if (ApplicationEditMode == ApplicationPageMode.Update)
                    {
                        IApplicationType OldApplicationType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);
                        if (OldApplicationType != null)
                        {
                            appType.ApplicationType = sAppType;
                            retResult = appType.Load();
                            // An "Action" state marks a pending clone, where the name must be new.
                            // Loading by name must find nothing, otherwise the name is taken.
                            if (GetStateValue("Action") != null)
                            {
                                // Cloning needs a name that isn't in use, so any result other than
                                // NoDataFound means that the name is taken.
                                if (retResult != Result.NoDataFound)
                                {
                                    OpenMessageBox("Application type " + sAppType + " already exists.");
                                    return retResult;
                                }
                                string sAction = Converter.CastToString(GetStateValue("Action"));
                                // The action is cleared before it is acted on, so a later save
                                // doesn't repeat the clone.
                                SaveStateValue("Action", null);
                                // Any action other than "Clone" falls through without closing, and
                                // the method returns the load result.
                                if (sAction.Equals("Clone"))
                                {
                                    return CloseModalView("CloneApplicationType");
                                }
                            }
                            else
                            {
                                // On update, a match is a duplicate only if it is a different
                                // record. Finding the record being edited under its own name is
                                // allowed.
                                if (retResult.IsSuccess && retResult != Result.NoDataFound && appType.ApplicationTypeKey != OldApplicationType.ApplicationTypeKey)
                                {
                                    OpenMessageBox("Application type " + sAppType + " already exists.");
                                    return retResult;
                                }
                                else
                                {
                                    // The responsible account holder is read from the drop-down
                                    // and converted to its enum value before the view closes.
                                    appType.RespAccountHolder = EnumerationUtil.GetValue<CDRRespAccountHolder>((string)GetControlValue(RespAccountHolderDDBCtrlId));
                                    return CloseModalView("UpdateApplicationType");
                                }
                            }
                        }
                    }
                    else
                    {
                        appType.ApplicationType = sAppType;
                        retResult = appType.Load();
                        // On insert, any existing record with this name blocks the save.
                        if (retResult.IsSuccess && retResult != Result.NoDataFound)
                        {
                            OpenMessageBox("Application type " + sAppType + " already exists.");
                            return retResult;
                        }
                        appType.RespAccountHolder = EnumerationUtil.GetValue<CDRRespAccountHolder>((string)GetControlValue(RespAccountHolderDDBCtrlId));
                        // On insert, the view is closed through the base class with the
                        // "SaveApplicationType" action.
                        retResult = base.CloseModalView("SaveApplicationType");
                    }
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return retResult;
        }

        /// <summary>
        /// Clones the application type held in CompList. It drops expired fee, inspection, review,
        /// condition, application detail and process state types from the in-memory collections,
        /// builds the cloning rules, and clones inside a transaction that also creates the clone's
        /// access groups. On success the category branch of the tree is refreshed. A missing tree
        /// state yields NOTFOUNDTreeState, and an exception yields FAILEDApplicationTypeCloning.
        /// </summary>
        public Result CloneApplicationType()
        {
            Result retResult = Result.Success;

            try
            {
                TreeSelectionState TreeState = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (TreeState != null)
                {
                    string NodeId = TreeState.ActionNodeId;
                    IApplicationType appType = null;
                    // comp starts as a blank application type and is passed by ref to the clone
                    // call, which sets it to the new type.
                    IComponent comp = ServerApplication.NewComponent(ApplicationTypeMoniker, null, CurrentUser);
                    if (comp != null)
                    {
                        // The root rule "this" is filled with child rules by
                        // CreateChildrenCloningRules before the clone runs.
                        CloningRule rootRule = new CloningRule("this");
                        string transactionId = "Clone";
                        // If no application type is held in CompList, nothing is cloned and the
                        // method returns Success.
                        IApplicationType PrimaryApplType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);
                        if (PrimaryApplType != null)
                        {
                            IFeeTypeCollection tempFeeTypes = ServerApplication.NewComponent("Welririx.CDR.Project.FeeTypeCollection",
                                                                null, CurrentUser) as IFeeTypeCollection;
                            if (tempFeeTypes != null)
                            {
                                // The loop runs over a copy of the fee types because RemoveByKey
                                // changes PrimaryApplType.FeeTypes, and removing from the
                                // collection being enumerated would break the foreach. The same
                                // copy-then-remove pattern is used for every sub-type collection
                                // below.
                                retResult += ((IComponent)tempFeeTypes).CopyFrom((IComponent)PrimaryApplType.FeeTypes);
                                // A failed copy is kept in retResult, so the IsSuccess check
                                // before the transaction stops the clone.
                                if (retResult.IsSuccess)
                                {
                                    foreach (IFeeType ft in tempFeeTypes)
                                    {
                                        // An entry is removed only when its expire date is
                                        // strictly before today and its year is above 1. An entry
                                        // expiring today is kept.
                                        if (ft.ExpireDate < ServerApplication.GetDateToday())
                                        {
                                            if (ft.ExpireDate.Year > 1)
                                            {
                                                ((IComponentCollection)PrimaryApplType.FeeTypes).RemoveByKey(
                                                    ft.FeeTypeKey);
                                            }
                                        }
                                    }
                                }
                            }
                            // Inspection types are pruned the same way, by InspectionTypeKey:
                            // expire date before today and year above 1.
                            IInspectionTypeCollection tempInspTypes = ServerApplication.NewComponent(
                                "Welririx.CDR.Project.InspectionTypeCollection", null, CurrentUser)
                                as IInspectionTypeCollection;
                            if (tempInspTypes != null)
                            {
                                retResult += ((IComponent)tempInspTypes).CopyFrom(
                                    (IComponent)PrimaryApplType.InspectionTypes);
                                if (retResult.IsSuccess)
                                {
                                    foreach (IInspectionType insp in tempInspTypes)
                                    {
                                        if (insp.ExpireDate < ServerApplication.GetDateToday())
                                        {
                                            if (insp.ExpireDate.Year > 1)
                                            {
                                                ((IComponentCollection)PrimaryApplType.InspectionTypes).RemoveByKey(
                                                    insp.InspectionTypeKey);
                                            }
                                        }
                                    }
                                }
                            }
                            // Review types are pruned by the same rule, by ReviewTypeKey.
                            IReviewTypeCollection tempReviewTypes = ServerApplication.NewComponent(
                                "Welririx.CDR.Project.ReviewTypeCollection", null, CurrentUser)
                                as IReviewTypeCollection;
                            if (tempReviewTypes != null)
                            {
                                retResult += ((IComponent)tempReviewTypes).CopyFrom(
                                    (IComponent)PrimaryApplType.ReviewTypes);
                                if (retResult.IsSuccess)
                                {
                                    foreach (IReviewType rev in tempReviewTypes)
                                    {
                                        if (rev.ExpireDate < ServerApplication.GetDateToday())
                                        {
                                            if (rev.ExpireDate.Year > 1)
                                            {
                                                ((IComponentCollection)PrimaryApplType.ReviewTypes).RemoveByKey(
                                                    rev.ReviewTypeKey);
                                            }
                                        }
                                    }
                                }
                            }
                            // Condition types are pruned by the same rule, by ConditionTypeKey.
                            IConditionTypeCollection tempConditionTypes = ServerApplication.NewComponent(
                                "Welririx.CDR.Project.ConditionTypeCollection", null, CurrentUser)
                                as IConditionTypeCollection;
                            if (tempConditionTypes != null)
                            {
                                retResult += ((IComponent)tempConditionTypes).CopyFrom(
                                    (IComponent)PrimaryApplType.ConditionTypes);
                                if (retResult.IsSuccess)
                                {
                                    foreach (IConditionType cond in tempConditionTypes)
                                    {
                                        if (cond.ExpireDate < ServerApplication.GetDateToday())
                                        {
                                            if (cond.ExpireDate.Year > 1)
                                            {
                                                ((IComponentCollection)PrimaryApplType.ConditionTypes).RemoveByKey(
                                                    cond.ConditionTypeKey);
                                            }
                                        }
                                    }
                                }
                            }
                            // Application detail types are pruned by the same rule, by
                            // ApplicationDetailTypeKey.
                            IApplicationDetailTypeCollection tempApplDetailTypes = ServerApplication.NewComponent(
                                ApplDetailTypeCollectionMoniker, null, CurrentUser)
                                as IApplicationDetailTypeCollection;
                            if (tempApplDetailTypes != null)
                            {
                                retResult += ((IComponent)tempApplDetailTypes).CopyFrom(
                                    (IComponent)PrimaryApplType.ApplicationDetailTypes);
                                if (retResult.IsSuccess)
                                {
                                    foreach (IApplicationDetailType appDetType in tempApplDetailTypes)
                                    {
                                        if (appDetType.ExpireDate < ServerApplication.GetDateToday())
                                        {
                                            if (appDetType.ExpireDate.Year > 1)
                                            {
                                                ((IComponentCollection)PrimaryApplType.ApplicationDetailTypes).RemoveByKey(
                                                appDetType.ApplicationDetailTypeKey);
                                            }
                                        }
                                    }
                                }
                            }
                            // inStates is the copy that is iterated, and outStates collects the
                            // states removed, for the re-pointing pass below.
                            IApplicationProcessStateCollection inStates = ServerApplication.NewComponent(
                                "Welririx.CDR.Project.ApplicationProcessStateCollection", null, CurrentUser) as IApplicationProcessStateCollection;
                            IApplicationProcessStateCollection outStates = ServerApplication.NewComponent(
                                "Welririx.CDR.Project.ApplicationProcessStateCollection", null, CurrentUser) as IApplicationProcessStateCollection;
                            if (inStates != null && outStates != null)
                            {
                                retResult += ((IComponent)inStates).CopyFrom(
                                    (IComponent)PrimaryApplType.ApplicationProcessStates);
                                if (retResult.IsSuccess)
                                {
                                    // Expired states are remembered in outStates before removal so
                                    // the second pass can still read their DefaultNextState.
                                    foreach (IApplicationProcessState aps in inStates)
                                    {
                                        if (aps.ExpireDate < ServerApplication.GetDateToday())
                                        {
                                            // A year of 1 means the expire date was never set
                                            // (DateTime.MinValue). Such entries are treated as
                                            // non-expiring and kept. Only real past dates cause
                                            // removal.
                                            if (aps.ExpireDate.Year > 1)
                                            {
                                                ((IComponentCollection)outStates).Add((IComponent)aps);
                                                ((IComponentCollection)PrimaryApplType.ApplicationProcessStates).RemoveByKey(
                                                    aps.ProcessStateKey);
                                            }
                                        }
                                    }
                                    // For example, with states A, B and C where A's next state is
                                    // B, B's next state is C, and B is expired, A's
                                    // DefaultNextState becomes C.
                                    foreach (IApplicationProcessState aps in outStates)
                                    {
                                        foreach (IApplicationProcessState ps in PrimaryApplType.ApplicationProcessStates)
                                        {
                                            // Re-points states whose default next state was an
                                            // expired state that was just removed. They now skip
                                            // to that state's own next state, so no remaining
                                            // state is left pointing at a state that won't be
                                            // cloned. Only one hop is followed: if the replacement
                                            // is also expired and processed later in the loop, a
                                            // state changed earlier may still point at it.
                                            if (ps.DefaultNextState.ProcessStateKey == aps.ProcessStateKey)
                                            {
                                                ps.DefaultNextState = aps.DefaultNextState;
                                            }
                                        }
                                    }
                                }
                            }
                            // The cloning rules are built after the expired entries are removed,
                            // so the rules describe only what is being carried over. Note that
                            // these removals change the primary application type's in-memory
                            // collections themselves, not just the clone.
                            retResult += CreateChildrenCloningRules(PrimaryApplType, ref rootRule);
                            if (retResult.IsSuccess)
                            {
                                // The transaction is opened on the primary application type under
                                // the id "Clone", and the commit or rollback below uses the same
                                // id.
                                retResult += ((IComponent)PrimaryApplType).BeginTransaction(transactionId);
                                if (retResult.IsSuccess)
                                {
                                    // comp is passed by ref and replaced with the new application
                                    // type. A null comp with a success result is handled as a
                                    // failure and rolled back.
                                    retResult += PrimaryApplType.CloneApplicationType(rootRule, ref comp);
                                    if (retResult.IsSuccess && comp != null)
                                    {
                                        appType = (IApplicationType)comp;

                                        // Access groups are created inside the clone transaction.
                                        // Any failure from here to the commit rolls back the whole
                                        // clone.
                                        retResult += AddTypeAccessGroup(m_ApplTypeParentAccessGroupKey, m_ApplTypeSourceAccessGroupKey
                                            , appType.ApplicationType);
                                        // Each group of detail, inspection, review and fee access
                                        // groups is made only when the clone has types of that
                                        // kind, and only while every step so far has succeeded.
                                        if (retResult.IsSuccess && appType.ApplicationDetailTypes.Count > 0)
                                        {
                                            retResult += ManageApplicationDetailTypeAccessGroup(appType);
                                        }
                                        if (retResult.IsSuccess && appType.InspectionTypes.Count > 0)
                                        {
                                            retResult += ManageInspectionAccessGroup(appType);
                                        }
                                        if (retResult.IsSuccess && appType.ReviewTypes.Count > 0)
                                        {
                                            retResult += ManageReviewAccessGroup(appType);
                                        }
                                        if (retResult.IsSuccess && appType.FeeTypes.Count > 0)
                                        {
                                            retResult += ManageFeeTypeAccessGroup(appType);
                                        }
                                        if (retResult.IsSuccess)
                                        {
                                            retResult += ((IComponent)PrimaryApplType).CommitTransaction(transactionId);
                                            // "CategoryKey" in state is the category the type had
                                            // before. When it is absent, the clone commits but no
                                            // tree node is refreshed.
                                            int newParentCategoryKey = appType.ApplicationTypeCategory.ApplicationTypeCategoryKey;
                                            if (GetStateValue("CategoryKey") != null)
                                            {
                                                int oldParentCategoryKey = (int)GetStateValue("CategoryKey");
                                                // Category key 1 is handled like a category change:
                                                // the whole application types branch is repopulated.
                                                // Otherwise only the "<key>@AT" category node is
                                                // refreshed. Example: key 7 repopulates node "7@AT".
                                                if (newParentCategoryKey == 1 || newParentCategoryKey != oldParentCategoryKey)
                                                {
                                                    // This plain assignment replaces the accumulated
                                                    // result, so the tree repopulation result overwrites
                                                    // earlier successes.
                                                    retResult = PopulateApplicationTypesChildNodes(m_APPLICATIONTYPES_ID);
                                                }
                                                else
                                                {
                                                    retResult += PopulateApplicationTypesChildNodes(
                                                        newParentCategoryKey.ToString() + "@AT");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // An access-group failure rolls back the clone
                                            // together with any groups already added in the
                                            // transaction.
                                            retResult += ((IComponent)PrimaryApplType).RollBackTransaction(transactionId);
                                        }
                                    }
                                    else
                                    {
                                        // This branch covers a failed clone call and a clone call
                                        // that reported success but left comp null.
                                        retResult += ((IComponent)PrimaryApplType).RollBackTransaction(transactionId);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without the tree state, no cloning is attempted at all.
                    retResult += new Result(AppletResultCodes.NOTFOUNDTreeState, ResultSeverity.Error,
                        "Failed to get Tree State in CloneApplicationType()");
                }
            }
            catch (Exception exp)
            {
                // The exception is wrapped in the result rather than shown in an error box, unlike
                // the other handlers in this file.
                retResult += new Result(AppletResultCodes.FAILEDApplicationTypeCloning, ResultSeverity.Error,
                    "Failed to Clone Application Type in CloneApplicationType()", exp);
            }

            return retResult;
        }
		#endregion
	}
}
