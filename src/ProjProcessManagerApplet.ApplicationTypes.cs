/*
 * Handles the process manager tree's actions on application types and their categories: opening,
 * cloning, changing category, adding, updating and deleting. Most handlers read the tree's action
 * node id, parse a numeric key out of it, and load that record into a shared component kept in
 * CompList under m_AppTypeCompId or m_CatTypeCompId. They then record the page, mode and action in
 * state and open a modal data page. The save and update methods later pick up that same component,
 * write to the database inside a Begin/Commit/RollBack transaction, and repopulate the affected
 * tree node. Deletes go through a Yes/No message box whose callback reads the key saved in state
 * under "Key". Most methods catch exceptions and report them through OpenErrorBox, returning a
 * Result rather than throwing.
 */
using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.CDR.CDRCommonApplet;
using Welririx.CDR.Project;


namespace Welririx.CDR.Project
{
    public partial class ProjProcessManagerApplet : CDRProcessManagerAppletBase
    {
        #region application type
        /// <summary>
        /// Writes the edited application type held in CompList back to the database, then refreshes
        /// the tree under the type's category. An optional bool first argument forces the refresh
        /// to start at the application types root instead. The access group step and Update share
        /// one transaction, so a failure in either rolls both back. If the component is missing,
        /// nothing is written, the page state is still set and Success is returned.
        /// </summary>
        public Result UpdateApplicationType(params object[] obj)
        {
            Result r = Result.Success;
            bool NoColl = false;
            try
            {
                // Any other argument type, or no argument at all, leaves NoColl false.
                if (obj.Length > 0 && obj[0] is bool)
                {
                    NoColl = (bool)obj[0];
                }
                IApplicationType AppType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);
                if (AppType != null)
                {
                    r += AppType.BeginTransaction("UpdateApplicationType");
                    if (r.IsSuccess)
                    {
                        // Passed by ref, so the Update and commit below act on whatever reference
                        // the access group step leaves in AppType.
                        r = UpdateApplicationTypeAccessGroup(ref AppType);
                        if (r.IsSuccess)
                        {
                            r += AppType.Update();
                            if (r.IsSuccess)
                            {
                                AppType.CommitTransaction("UpdateApplicationType");

                                // Read after the commit. A type filed directly under the root
                                // refreshes the root node; one under a category refreshes that
                                // category's node, whose id is the key plus "@AT" (for example key
                                // 17 gives "17@AT").
                                int Key = AppType.ApplicationTypeCategory.ApplicationTypeCategoryKey;

                                if (Key == m_RootKey || NoColl)
                                {
                                    r = PopulateApplicationTypesChildNodes(m_APPLICATIONTYPES_ID);
                                }
                                else
                                {
                                    r = PopulateApplicationTypesChildNodes(Key.ToString() + "@AT");
                                }
                            }
                            else
                            {
                                AppType.RollBackTransaction("UpdateApplicationType");
                                OpenMessageBox(@"Failed to update the specified application type.");
                            }
                        }
                        else
                        {
                            AppType.RollBackTransaction("UpdateApplicationType");
                            OpenMessageBox(@"Failed to update the specified application type.");
                        }
                    }
                    else
                    {
                        // BeginTransaction failed, so there is nothing to roll back here.
                        OpenMessageBox(@"Failed to update the specified application type.");
                    }
                }

                // Runs whether or not the update succeeded, but is skipped when an exception jumps
                // to the catch.
                SaveStateValue("CurrentPage", ApplicationCurrentPage.ApplicationType);
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return r;
        }

        /// <summary>
        /// Opens the selected application type in the data page in Update mode. It loads the record
        /// into the shared component, so the page and the later UpdateApplicationType call work on
        /// the same object.
        /// </summary>
        public Result OnOpenApplicationType()
        {
            Result r = Result.Success;
            try
            {
                TreeSelectionState tss = this.GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                // With no tree selection there is nothing to open, and Success is returned
                // quietly.
                if (tss == null)
                {
                    return r;
                }

                string ApplicationTypeId = tss.ActionNodeId;
                // The node id carries the type key between a fixed five-character prefix and the
                // trailing "@AT". For an id of the form "xxxxx42@AT", Substring(5, 7 - 5) yields
                // "42". int.Parse throws on an id without that shape, and the catch below reports
                // it.
                int ApplicationTypeKey = int.Parse(ApplicationTypeId.Substring(5, ApplicationTypeId.LastIndexOf("@AT") - 5));
                IApplicationType AppType = (IApplicationType)(CompList.GetByID(m_AppTypeCompId));
                if (AppType != null)
                {
                    // The shared component is reused but cleared first, so no field from a
                    // previously opened type leaks into this load.
                    AppType.Clear();
                }
                else
                {
                    // The component is created and registered on first use, so later handlers find
                    // it under m_AppTypeCompId.
                    AppType = (IApplicationType)(ServerApplication.NewComponent(ApplicationTypeMoniker, null, base.CurrentUser));
                    CompList.Add(AppType, m_AppTypeCompId);
                }

                // Checked again because NewComponent may have produced nothing, in which case the
                // method returns Success without opening anything.
                if (AppType != null)
                {
                    AppType.ApplicationTypeKey = ApplicationTypeKey;
                    r = AppType.Load();
                    // NoDataFound is tested on its own, so a load that finds no row is treated as
                    // a failure even when IsSuccess holds.
                    if (r.IsSuccess && r != Result.NoDataFound)
                    {
                        // Store the state indicating what link was just clicked
                        this.SaveStateValue("CurrentPage", ApplicationCurrentPage.ApplicationType);
                        this.SaveStateValue("CurrentMode", ApplicationPageMode.Update);
                        // Clearing Action keeps a "Clone" left over from an earlier
                        // OnCloneApplicationType from turning this open into a clone.
                        this.SaveStateValue("Action", null);
                        r = base.OpenModalWindow(base.PagePath + @"/ProjApplicationTypeData.aspx?Mode=Update", 635, 726, "Application Type");
                    }
                    else
                    {
                        OpenMessageBox(@"Failed to open the selected application type.");
                    }
                }

            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return r;
        }

        /// <summary>
        /// Opens the data page pre-filled from an existing application type so a new one can be
        /// made from it. Unlike OnOpenApplicationType, this requires the shared component to exist
        /// already, and a missing tree state or component becomes an error Result.
        /// </summary>
        public Result OnCloneApplicationType()
        {
            Result r = Result.Success;
            try
            {
                TreeSelectionState tss = this.GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (tss != null)
                {
                    string ApplicationTypeId = tss.ActionNodeId;

                    // Uses the same prefix and "@AT" parsing as OnOpenApplicationType.
                    int ApplicationTypeKey = int.Parse(ApplicationTypeId.Substring(5, ApplicationTypeId.LastIndexOf("@AT") - 5));

                    IApplicationType AppType = (IApplicationType)(CompList.GetByID(m_AppTypeCompId));

                    if (AppType != null)
                    {
                        // Clear's result is added onto r, so a failed clear stops the clone before
                        // any load.
                        r += AppType.Clear();
                        if (r.IsSuccess)
                        {
                            AppType.ApplicationTypeKey = ApplicationTypeKey;
                            r += AppType.LoadByKey();

                            if (r.IsSuccess && r != Result.NoDataFound)
                            {
                                //Clear some fields to populate 
                                AppType.ApplicationType = NullDefault.StringDefault;
                                AppType.Description = NullDefault.StringDefault;
                                AppType.ApplicationTypeKey = ApplicationTypeKey;

                                // Store the state indicating what link was just clicked
                                SaveStateValue("CategoryKey", AppType.ApplicationTypeCategory.ApplicationTypeCategoryKey);
                                this.SaveStateValue("CurrentPage", ApplicationCurrentPage.ApplicationType);
                                this.SaveStateValue("CurrentMode", ApplicationPageMode.Update);
                                // "Clone" is what separates this from a plain open, which sets
                                // Action to null and otherwise opens the same page in the same
                                // mode.
                                this.SaveStateValue("Action", "Clone");
                                r = base.OpenModalWindow(base.PagePath + @"/ProjApplicationTypeData.aspx?Mode=Update", 635, 726, "Application Type");
                            }
                            else
                            {
                                OpenMessageBox(@"Failed to open the selected application type.");
                            }
                        }
                    }
                    else
                    {
                        r += new Result(AppletResultCodes.NULLComplist, ResultSeverity.Error, @"Failed to retrive ApplicationType object from Complist in OnCloneApplicationType()");
                    }
                }
                else
                {
                    r += new Result(AppletResultCodes.NOTFOUNDTreeState, ResultSeverity.Error, @"Failed to get Tree State in OnCloneApplicationType()");
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return r;
        }

        /// <summary>
        /// Loads the selected application type into the shared component and opens the category
        /// change page for it. As in the clone handler, a missing tree state or component becomes
        /// an error Result.
        /// </summary>
        public Result OnChangeApplicationTypeCategory()
        {
            Result r = Result.Success;
            try
            {
                TreeSelectionState tss = this.GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (tss != null)
                {
                    string ApplicationTypeId = tss.ActionNodeId;
                    int ApplicationTypeKey = int.Parse(ApplicationTypeId.Substring(5, ApplicationTypeId.LastIndexOf("@AT") - 5));
                    IApplicationType AppType = (IApplicationType)(CompList.GetByID(m_AppTypeCompId));

                    if (AppType != null)
                    {
                        AppType.ApplicationTypeKey = ApplicationTypeKey;
                        r += AppType.LoadByKey();
                        if (r.IsSuccess && r != Result.NoDataFound)
                        {
                            // Unlike the other handlers, CurrentPage is stored as the page's file
                            // name and not as an ApplicationCurrentPage value.
                            this.SaveStateValue("CurrentPage", "ProjChangeApplicationTypeCategory.aspx");
                            r += base.OpenModalWindow(base.PagePath + @"/ProjChangeApplicationTypeCategory.aspx?Mode=Update", 400, 236,
                                "Application Type Category");
                        }
                        else
                        {
                            OpenMessageBox(@"Failed to open the selected Category type.");
                        }
                    }
                    else
                    {
                        r += new Result(AppletResultCodes.NULLComplist, ResultSeverity.Error, @"Failed to retrive ApplicationType object from Complist in OnChangeApplicationTypeCategory()");
                    }
                }
                else
                {
                    r += new Result(AppletResultCodes.NOTFOUNDTreeState, ResultSeverity.Error, @"Failed to get Tree State in OnChangeApplicationTypeCategory()");
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return r;
        }

        /// <summary>
        /// Closes the category change modal, naming UpdateApplicationType and passing true to
        /// CloseModalView.
        /// </summary>
        public Result OnSaveChangeApplicationTypeCategory()
        {
            return base.CloseModalView("UpdateApplicationType", true);
        }

        /// <summary>
        /// Reports whether any project application uses the given application type, by loading the
        /// project application collection filtered to that type. OnDeleteApplicationType relies on
        /// it to block deletion of a type that is still in use.
        /// </summary>
        private bool AppTypeHasApplicationNodes(int appKey)
        {
            IProjectApplicationCollection projAppColl = (IProjectApplicationCollection)(ServerApplication.NewComponent(@"Welririx.CDR.Project.ProjectApplicationCollection", null, base.CurrentUser));
            if (projAppColl == null)
            {
                // Thrown, not returned; the caller's catch shows it through OpenErrorBox.
                throw new Exception("Failed to create Project Application collection component for validation.");
            }
            projAppColl.ApplicationType = appKey;
            Result r = projAppColl.Load();
            // A load that succeeds but finds no rows counts as unused.
            if (r.IsSuccess && r != Result.NoDataFound)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reports whether the application type has any inspection, review or condition types under
        /// it. The checks run in that order and stop at the first one that finds rows, so a type
        /// with inspection types never loads the other two collections. Failing to create any of
        /// the three components throws, and the caller's catch shows it through OpenErrorBox.
        /// </summary>
        private bool AppTypeHasChildNodes(int nodeKey)
        {
            bool HasChildNodes = false;

            // Does this application type have any inspection types
            IInspectionTypeCollection itc = (IInspectionTypeCollection)NewComponent("Welririx.CDR.Project.InspectionTypeCollection", base.CurrentUser);
            if (itc == null)
            {
                throw new Exception(@"Failed to create InspectionTypeCollection component.");
            }
            itc.ApplicationType = nodeKey;
            Result r = itc.Load();
            if (r.IsSuccess && r != Result.NoDataFound)
            {
                HasChildNodes = true;
            }
            else
            {
                // Does this application type have any review types
                IReviewTypeCollection rc = (IReviewTypeCollection)NewComponent("Welririx.CDR.Project.ReviewTypeCollection", base.CurrentUser);
                if (rc == null)
                {
                    throw new Exception(@"Failed to create ReviewTypeCollection component.");
                }
                rc.ApplicationType = nodeKey;
                r = rc.Load();
                if (r.IsSuccess && r != Result.NoDataFound)
                {
                    HasChildNodes = true;
                }
                else
                {
                    // Does this application type have any condition types    
                    IConditionTypeCollection ctc = (IConditionTypeCollection)NewComponent("Welririx.CDR.Project.ConditionTypeCollection", base.CurrentUser);
                    if (ctc == null)
                    {
                        throw new Exception(@"Failed to create ConditionTypeCollection component.");
                    }
                    ctc.ApplicationType = nodeKey;
                    r = ctc.Load();
                    if (r.IsSuccess && r != Result.NoDataFound)
                    {
                        HasChildNodes = true;
                    }
                }
            }
            return HasChildNodes;
        }
        /// <summary>
        /// Starts deletion of the selected application type. It refuses if the type still has child
        /// types or is used by project applications, and otherwise asks for a Yes/No confirmation.
        /// The delete itself runs later, in OnConfirmDeleteApplicationType.
        /// </summary>
        public Result OnDeleteApplicationType()
        {
            Result r = Result.Success;
            try
            {
                TreeSelectionState tss = this.GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (tss == null)
                {
                    return r;
                }
                string ApplicationTypeId = tss.ActionNodeId;
                int TypeKey = int.Parse(ApplicationTypeId.Substring(5, ApplicationTypeId.LastIndexOf("@AT") - 5));
                // Saved before the checks because the confirmation callback runs in a later
                // request and reads the key back from state. It is overwritten on every call,
                // including ones that are then refused.
                this.SaveStateValue("Key", TypeKey);
                // Child types are checked before application usage, so a type with both gets only
                // the child-node message.
                if (AppTypeHasChildNodes(TypeKey))
                {
                    OpenMessageBox("Remove child nodes before deleting this application type.");
                    return r;
                }
                if (AppTypeHasApplicationNodes(TypeKey))
                {
                    OpenMessageBox("Unable to delete the record.  Project Applications are currently using this type.");
                    return r;
                }
                string Message = NullDefault.StringDefault;
                // The confirmation text comes from the local string "DeleteApplicationType"; if it
                // cannot be loaded, no box is shown and the failed Result is returned.
                r += LoadLocalString(ref Message, @"DeleteApplicationType");
                if (r.IsSuccess)
                {
                    r += OpenMessageBox(Message, CmdShowMessageBox.MessageBoxType.YesNo
                        , new EventDelegate(OnConfirmDeleteApplicationType)
                        , new CmdShowMessageBox.MessageBoxButton[] { CmdShowMessageBox.MessageBoxButton.No });
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return r;
        }
        /// <summary>
        /// Deletes the application type whose key OnDeleteApplicationType stored in state, together
        /// with its access group, then refreshes the tree under its former category. The commit
        /// happens only after both the record delete and the access group removal succeed; any
        /// failure rolls back and shows a message.
        /// </summary>
        private Result DeleteApplicationType()
        {
            Result r = Result.Success;
            try
            {
                IApplicationType AppType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);
                if (AppType != null)
                {
                    AppType.Clear();
                    if (!this.GetStateValue("Key").Equals(null))
                    {
                        AppType.ApplicationTypeKey = Converter.CastToInt(this.GetStateValue("Key"));
                        r = AppType.LoadByKey();

                        if (r.IsSuccess && r != Result.NoDataFound)
                        {
                            // The category key and name are read before Delete and the later
                            // Clear, so the tree refresh and access group lookup do not depend on
                            // what the component holds afterwards.
                            int ApplTypeCatKey = AppType.ApplicationTypeCategory.ApplicationTypeCategoryKey;
                            string ApplTypeName = AppType.ApplicationType;

                            AppType.BeginTransaction(DeleteApplicationTypeHandler);
                            r = AppType.Delete();
                            if (r.IsSuccess)
                            {
                                //Delete access group
                                string ParentPath = @"CDR/Project/Application Types/" + ApplTypeName;
                                // GetGroupId reports failure through r, which decides whether the
                                // group is deleted and whether the transaction commits.
                                int ApplicationTypeGroupId = CurrentUser.GetGroupId(ParentPath, ref r);
                                if (r.IsSuccess)
                                {
                                    IAccessGroup accessGroup =
                                       (IAccessGroup)NewComponent("Welririx.Core.AccessControl.AccessGroup");
                                    r = accessGroup.DeleteAccessGrp(ApplicationTypeGroupId);
                                }

                                if (r.IsSuccess)
                                {
                                    AppType.CommitTransaction(DeleteApplicationTypeHandler);
                                    AppType.Clear();

                                    // Same refresh choice as in UpdateApplicationType: the root
                                    // node for root-level types, otherwise "<categoryKey>@AT".
                                    if (ApplTypeCatKey == m_RootKey)
                                    {
                                        r = PopulateApplicationTypesChildNodes(m_APPLICATIONTYPES_ID);
                                    }
                                    else
                                    {
                                        r = PopulateApplicationTypesChildNodes(ApplTypeCatKey.ToString() + "@AT");
                                    }
                                }
                                else
                                {
                                    AppType.RollBackTransaction(DeleteApplicationTypeHandler);
                                    OpenMessageBox(@"Failed to delete the selected application type.");
                                }
                            }
                            else
                            {
                                AppType.RollBackTransaction(DeleteApplicationTypeHandler);
                                OpenMessageBox(@"Failed to delete the selected application type.");
                            }
                        }
                        else
                        {
                            OpenMessageBox(@"Couldn't find the selected application type in the system.");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return r;
        }
        /// <summary>
        /// Callback for the delete confirmation box. Only a first argument whose string form equals
        /// "Yes" exactly (the comparison is case-sensitive) triggers the delete; any other answer,
        /// or no argument, returns Success and changes nothing.
        /// </summary>
        public Result OnConfirmDeleteApplicationType(params object[] obj)
        {
            Result r = Result.Success;
            if (obj.Length > 0 && Converter.CastToString(obj[0]).Equals("Yes"))
            {
                r += DeleteApplicationType();
            }
            return r;
        }

        #endregion applicationtypes

        #region category
        /// <summary>
        /// Starts deletion of the selected category after confirming it has no child nodes, then
        /// asks for a Yes/No confirmation whose callback is OnConfirmDeleteCategory.
        /// </summary>
        public Result OnDeleteCategory()
        {
            Result r = Result.Success;
            try
            {
                TreeSelectionState tss = this.GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (tss == null)
                {
                    return r;
                }
                string CategoryNodeId = tss.ActionNodeId;
                // Category node ids are the key followed by "@AT" with no prefix, so "17@AT" gives
                // Substring(0, 2) = "17".
                int CategoryKey = int.Parse(CategoryNodeId.Substring(0, CategoryNodeId.LastIndexOf("@AT")));
                // Stored under the same "Key" state slot the application type delete uses; the
                // confirmation callback reads whichever value was saved last.
                this.SaveStateValue("Key", CategoryKey);
                if (CategoryHasChildNodes(CategoryKey))
                {
                    OpenMessageBox("Remove child nodes before deleting this category.");
                    return r;
                }
                string Message = NullDefault.StringDefault;
                r += LoadLocalString(ref Message, @"DeleteCategory");
                if (r.IsSuccess)
                {
                    r += OpenMessageBox(Message, CmdShowMessageBox.MessageBoxType.YesNo,
                        new EventDelegate(OnConfirmDeleteCategory),
                        new CmdShowMessageBox.MessageBoxButton[] { CmdShowMessageBox.MessageBoxButton.No });
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return r;
        }
        /// <summary>
        /// Deletes the category whose key was saved in state, then refreshes the tree under that
        /// category's parent. The parent key is read before Delete and Clear so it is still
        /// available for the refresh.
        /// </summary>
        private Result DeleteCategory()
        {
            Result r = Result.Success;
            try
            {
                IApplicationTypeCategory AppTypeCat = (IApplicationTypeCategory)(CompList.GetByID(m_CatTypeCompId));

                // Without the shared category component nothing happens and Success is returned;
                // OnUpdateCategory and OnAddCategory create and register that component.
                if (AppTypeCat != null && !this.GetStateValue("Key").Equals(null))
                {
                    AppTypeCat.Clear();
                    AppTypeCat.ApplicationTypeCategoryKey = Converter.CastToInt(this.GetStateValue("Key"));

                    r = AppTypeCat.Load();

                    if (r.IsSuccess && r != Result.NoDataFound)
                    {
                        int ApplTypeCatKey = AppTypeCat.ParentCategory.ApplicationTypeCategoryKey;

                        AppTypeCat.BeginTransaction();

                        r = AppTypeCat.Delete();

                        if (r.IsSuccess)
                        {
                            AppTypeCat.CommitTransaction();
                            AppTypeCat.Clear();

                            // Root-level categories refresh the application types root; nested
                            // ones refresh "<parentKey>@AT".
                            if (ApplTypeCatKey == m_RootKey)
                            {
                                r = PopulateApplicationTypesChildNodes(m_APPLICATIONTYPES_ID);
                            }
                            else
                            {
                                r = PopulateApplicationTypesChildNodes(ApplTypeCatKey.ToString() + "@AT");
                            }
                        }
                        else
                        {
                            AppTypeCat.RollBackTransaction();
                            OpenMessageBox(@"Failed to delete the selected application type.");
                        }
                    }
                    else
                    {
                        OpenMessageBox(@"Couldn't find the selected application type category in the system.");
                    }
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return r;
        }
        /// <summary>
        /// Callback for the category delete confirmation, with the same exact "Yes" test as
        /// OnConfirmDeleteApplicationType.
        /// </summary>
        public Result OnConfirmDeleteCategory(params object[] obj)
        {
            Result r = Result.Success;
            if (obj.Length > 0 && Converter.CastToString(obj[0]).Equals("Yes"))
            {
                r += DeleteCategory();
            }
            return r;
        }
        /// <summary>
        /// Writes the edited category held in CompList back to the database and refreshes its
        /// parent node. The inner try rolls the transaction back if Update or the refresh throws,
        /// so an exception never leaves it open; the outer try covers failures before the
        /// transaction starts.
        /// </summary>
        public Result UpdateCategory()
        {
            Result r = Result.Success;
            try
            {
                IApplicationTypeCategory AppTypeCat = (IApplicationTypeCategory)(CompList.GetByID(m_CatTypeCompId));

                if (AppTypeCat != null)
                {
                    AppTypeCat.BeginTransaction();

                    try
                    {
                        r = AppTypeCat.Update();

                        if (r.IsSuccess)
                        {
                            AppTypeCat.CommitTransaction();

                            // The parent key is read after the commit. Its value picks the root
                            // node or "<parentKey>@AT" for the refresh, as in the other update
                            // paths.
                            int iNodeKey = AppTypeCat.ParentCategory.ApplicationTypeCategoryKey;

                            if (iNodeKey == m_RootKey)
                            {
                                r = PopulateApplicationTypesChildNodes(m_APPLICATIONTYPES_ID);
                            }
                            else
                            {
                                r = PopulateApplicationTypesChildNodes(iNodeKey.ToString() + "@AT");
                            }
                        }
                        else
                        {
                            AppTypeCat.RollBackTransaction();
                            OpenMessageBox(@"Failed to update the application type category.");
                        }
                    }
                    catch (Exception e)
                    {
                        AppTypeCat.RollBackTransaction();
                        OpenErrorBox(e);
                    }
                }

                // Set even when the update failed or no component was found.
                SaveStateValue("CurrentPage", @"ApplicationTypeCat.aspx");
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return r;
        }

        public Result OnUpdateCategory()
        {
            Result r = Result.Success;
            try
            {
                TreeSelectionState tss = this.GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (tss == null)
                {
                    return r;
                }
                IApplicationTypeCategory AppTypeCat = (IApplicationTypeCategory)(CompList.GetByID(m_CatTypeCompId));
                if (AppTypeCat != null)
                {
                    AppTypeCat.Clear();
                }
                else
                {
                    AppTypeCat = (IApplicationTypeCategory)
                        (ServerApplication.NewComponent(@"Welririx.CDR.Project.ApplicationTypeCategory",
                        null, base.CurrentUser));
                    CompList.Add(AppTypeCat, m_CatTypeCompId);
                }

                string CategoryNodeId = tss.ActionNodeId;
                int CategoryKey = int.Parse(CategoryNodeId.Substring(0, CategoryNodeId.LastIndexOf("@AT")));
                // Checked again because NewComponent may have produced nothing, in which case the
                // method returns Success without opening the page.
                if (AppTypeCat != null)
                {
                    AppTypeCat.ApplicationTypeCategoryKey = CategoryKey;
                    r = AppTypeCat.LoadByKey();
                    if (r.IsSuccess && r != Result.NoDataFound)
                    {
                        this.SaveStateValue("CurrentPage", ApplicationCurrentPage.Category);
                        this.SaveStateValue("CurrentMode", ApplicationPageMode.Update);
                        r = OpenModalWindow(base.PagePath + @"/ProjApplicationTypeCat.aspx", 450, 236, "Application Type Category");
                    }
                    else
                    {
                        OpenMessageBox(@"Failed to open the selected application type category.");
                    }
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return r;
        }
        public Result SaveCategory()
        {
            Result r = Result.Success;
            try
            {
                TreeSelectionState tss = this.GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (tss == null)
                {
                    return r;
                }
                string CategoryNodeId = tss.ActionNodeId;
                int PCategoryKey;
                if (CategoryNodeId == m_APPLICATIONTYPES_ID)
                {
                    PCategoryKey = m_RootKey;
                }
                else
                {
                    PCategoryKey = int.Parse(CategoryNodeId.Substring(0, CategoryNodeId.LastIndexOf("@AT")));
                }
                IApplicationTypeCategory AppTypeCat = (IApplicationTypeCategory)(CompList.GetByID(m_CatTypeCompId));

                if (AppTypeCat != null)
                {
                    // The parent is set just before Add, so it follows the current tree selection
                    // and not whatever the page filled in.
                    AppTypeCat.ParentCategory.ApplicationTypeCategoryKey = PCategoryKey;
                    AppTypeCat.BeginTransaction();
                    r = AppTypeCat.Add();
                    if (r.IsSuccess)
                    {
                        AppTypeCat.CommitTransaction();
                        r = PopulateChildNodes(CategoryNodeId);
                    }
                    else
                    {
                        AppTypeCat.RollBackTransaction();
                        OpenMessageBox(@"Failed to add a new application type category.");
                    }
                }

                SaveStateValue("CurrentPage", @"ApplicationTypeCat.aspx");
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return r;
        }
        /// <summary>
        /// Save button handler on the category page. It rejects a name that already belongs to a
        /// different category, and otherwise closes the modal. The stored page mode picks the
        /// follow-up: CurrentMode Update names "UpdateCategory", anything else names
        /// "SaveCategory", matching UpdateCategory and SaveCategory above.
        /// </summary>
        public Result OnSaveCategory()
        {
            Result r = Result.Success;
            try
            {
                // A fresh component is used for the lookup so the shared one in CompList, which
                // holds the user's edits, is left untouched.
                IApplicationTypeCategory AppTypeCat = (IApplicationTypeCategory)(ServerApplication.NewComponent(@"Welririx.CDR.Project.ApplicationTypeCategory",
                    null, base.CurrentUser));
                string inputName = (string)GetControlValue("ebCatName");
                inputName = inputName.Trim();
                if (AppTypeCat != null)
                {
                    AppTypeCat.CategoryName = inputName;
                    // The lookup is by CategoryName. Any other category already stored under the
                    // trimmed name blocks the save and returns before the modal is closed.
                    r = AppTypeCat.Load();
                    // The loaded key is compared with the shared component's key, so in Update
                    // mode a category matching its own name still passes.
                    if (r.IsSuccess && r != Result.NoDataFound && AppTypeCat.ApplicationTypeCategoryKey != ((IApplicationTypeCategory)CompList.GetByID(m_CatTypeCompId)).ApplicationTypeCategoryKey)
                    {
                        OpenMessageBox("Category " + inputName + " already exists.");
                        return r;
                    }
                }
                //Close the modal window with "Save"
                ApplicationPageMode PageMode = (ApplicationPageMode)GetStateValue("CurrentMode");

                if (PageMode == ApplicationPageMode.Update)
                {
                    return base.CloseModalView("UpdateCategory");
                }

                r = base.CloseModalView("SaveCategory");
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return r;
        }
        /// <summary>
        /// Opens the category page in Add mode with an empty shared component, cleared or newly
        /// created and registered. Because the mode is saved as Add, OnSaveCategory later routes to
        /// SaveCategory.
        /// </summary>
        public Result OnAddCategory()
        {
            Result r = Result.Success;
            try
            {
                IApplicationTypeCategory AppTypeCat = (IApplicationTypeCategory)(CompList.GetByID(m_CatTypeCompId));
                if (AppTypeCat != null)
                {
                    AppTypeCat.Clear();
                }
                else
                {
                    AppTypeCat = (IApplicationTypeCategory)(ServerApplication.NewComponent(@"Welririx.CDR.Project.ApplicationTypeCategory", null, base.CurrentUser));
                    if (AppTypeCat != null)
                    {
                        CompList.Add(AppTypeCat, m_CatTypeCompId);
                    }
                }

                // Store the state indicating what link was just clicked
                this.SaveStateValue("CurrentPage", ApplicationCurrentPage.Category);
                this.SaveStateValue("CurrentMode", ApplicationPageMode.Add);
                r = OpenModalWindow(base.PagePath + @"/ProjApplicationTypeCat.aspx", 450, 236, "Application Type Category");
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return r;
        }
        #endregion category

        /// <summary>
        /// Creates the application type filled in on the data page under the selected tree node,
        /// along with its status codes, constraints and access group. Each step runs only if the
        /// previous one succeeded, all inside one transaction. Any failure rolls back and shows a
        /// message; on success the acted-on node is repopulated.
        /// </summary>
        public Result SaveApplicationType()
        {
            Result r = Result.Success;
            try
            {
                TreeSelectionState tss = this.GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (tss == null)
                {
                    return r;
                }
                string CategoryNodeId = tss.ActionNodeId;
                int PCategoryKey;
                // Same parent resolution as SaveCategory: the root id maps to m_RootKey, otherwise
                // the key is parsed from "<key>@AT".
                if (CategoryNodeId == m_APPLICATIONTYPES_ID)
                {
                    PCategoryKey = m_RootKey;
                }
                else
                {
                    PCategoryKey = int.Parse(CategoryNodeId.Substring(0, CategoryNodeId.LastIndexOf("@AT")));
                }
                IApplicationType AppType = (IApplicationType)(CompList.GetByID(m_AppTypeCompId));
                if (AppType != null)
                {
                    AppType.ApplicationTypeCategory.ApplicationTypeCategoryKey = PCategoryKey;
                    //Set the effective date to default if not specified

                    if (AppType.EffectiveDate.CompareTo(DateTime.MinValue) == 0)
                    {
                        AppType.EffectiveDate = ServerApplication.GetDateToday();
                    }

                    AppType.BeginTransaction("SaveApplicationType");

                    // Set before Add so the type's collections are processed along with it.
                    AppType.ProcessCollectionsRecursively = true;

                    //We need to clear this fee collection since we moniker this collection to Search
                    if (AppType.FeeTypes.Count > 0)
                    {
                        AppType.FeeTypes.Clear();
                    }
                    // Status codes and constraints are added before the type record itself.
                    r = AppType.AddStatusCodes();
                    if (r.IsSuccess)
                    {
                        r = AppType.AddConstraints();
                    }

                    if (r.IsSuccess)
                    {
                        r = AppType.Add();
                    }

                    if (r.IsSuccess)
                    {
                        // The access group is named after the type. DeleteApplicationType later
                        // finds it by that same name under "CDR/Project/Application Types/".
                        r += AddTypeAccessGroup(m_ApplTypeParentAccessGroupKey, m_ApplTypeSourceAccessGroupKey, AppType.ApplicationType);

                        if (r.IsSuccess)
                        {
                            AppType.CommitTransaction("SaveApplicationType");

                            r = PopulateChildNodes(CategoryNodeId);

                        }
                        else
                        {
                            AppType.RollBackTransaction("SaveApplicationType");
                            OpenMessageBox(@"Failed to create the specified application type.");
                        }
                    }
                    else
                    {
                        AppType.RollBackTransaction("SaveApplicationType");
                        OpenMessageBox(@"Failed to create the specified application type.");
                    }
                }
                else
                {
                    OpenMessageBox("Failed to find Application Type Component in List");
                }

                // Set whether or not the save succeeded, unless an exception skips to the catch.
                SaveStateValue("CurrentPage", ApplicationCurrentPage.ApplicationType);
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return r;
        }

    }
}
