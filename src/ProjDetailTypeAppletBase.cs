using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// The base of the applets the process manager calls to add or change a detail type. Opened with
	/// { detail types, detail type, "Add" or "Update" }, it shows the detail type in its view (bound as
	/// "DetailType", and what it belongs to as "Owner"); Save stores it, a new one with its access group,
	/// and closes with the updated collection.
	/// </summary>
	public abstract class ProjDetailTypeAppletBase : CDRCommonApplet.CDRBaseApplet
	{
		#region Constants
		/// <summary>The CompList id of the detail type being edited.</summary>
		protected const string m_DetailTypeId = "DetailType";
		private const string m_DetailTypesId = "DetailTypes";
		private const string m_OwnerId = "Owner";
		private const string m_ModeState = "DetailTypeMode";
		private const string m_Transaction = "SaveDetailType";
		#endregion

		#region Fields
		private readonly string m_OwnerProperty;
		private readonly string m_DetailsGroupName;
		private readonly int m_SourceAccessGroupKey;
		private readonly string m_EditPage;
		private readonly string m_ProcessStateEditPage;
		#endregion

		/// <summary>Makes the applet of one kind of detail type.</summary>
		/// <param name="ownerProperty">The property of the detail type that names what it belongs to: ApplicationType, InspectionType or ReviewType.</param>
		/// <param name="detailsGroupName">The group below an application type's access group that holds these detail types' groups.</param>
		/// <param name="sourceAccessGroupKey">The template group a new detail type's access group copies.</param>
		/// <param name="editPage">The view that edits the detail type.</param>
		/// <param name="processStateEditPage">The view that edits a detail type added on at a milestone node.</param>
		protected ProjDetailTypeAppletBase(string ownerProperty, string detailsGroupName, int sourceAccessGroupKey, string editPage, string processStateEditPage)
		{
			m_OwnerProperty = ownerProperty;
			m_DetailsGroupName = detailsGroupName;
			m_SourceAccessGroupKey = sourceAccessGroupKey;
			m_EditPage = editPage;
			m_ProcessStateEditPage = processStateEditPage;
		}

		#region Opening
		/// <summary>Opens the view on the detail type the process manager passes.</summary>
		/// <param name="args">{ detail types, detail type, "Add" or "Update" }.</param>
		/// <returns>Result.Success when the view is opened.</returns>
		public Result InitView(ArrayList args)
		{
			return InitView(args, false);
		}

		/// <summary>Opens the view on the detail type the process manager passes.</summary>
		/// <param name="args">{ detail types, detail type, "Add" or "Update" }.</param>
		/// <param name="isProcessState">True when the detail type belongs to a milestone node.</param>
		/// <returns>Result.Success when the view is opened.</returns>
		public Result InitView(ArrayList args, bool isProcessState)
		{
			object owner;
			AppletHost.TryGetValue(args[1], m_OwnerProperty, out owner);
			CompList.Add((IComponent)args[0], m_DetailTypesId);
			CompList.Add((IComponent)args[1], m_DetailTypeId);
			CompList.Add((IComponent)owner, m_OwnerId);
			SaveStateValue(m_ModeState, args[2]);
			return OpenModalWindow(PagePath + (isProcessState ? m_ProcessStateEditPage : m_EditPage), 600, 500, "Detail Type");
		}
		#endregion

		#region Browser-callable methods
		/// <summary>Stores the detail type (a new one with its access group) and closes with the updated collection.</summary>
		/// <returns>The failed result of a store that did not succeed; otherwise Result.Success.</returns>
		public Result OnSaveDetailType()
		{
			IDetailType detailType = (IDetailType)CompList.GetByID(m_DetailTypeId);
			IApplicationType applicationType = ValidatePageControls() ? ResolveOwner(detailType) : null;
			if (applicationType == null || !ResolveMilestone(detailType, applicationType))
			{
				return Result.Success;
			}
			if (string.IsNullOrEmpty(detailType.AddOnConditionFormula.HandlerDisplayName))
			{
				detailType.AddOnConditionFormula.Clear();
			}
			detailType.ClassName = string.IsNullOrEmpty(detailType.ClassName) ? null : detailType.ClassName;
			bool add = "Add".Equals(GetStateValue(m_ModeState));
			Result result = detailType.BeginTransaction(m_Transaction);
			if (add)
			{
				result += detailType.Add();
				result += result.IsSuccess ? CreateDetailTypeAccessGroup(detailType, applicationType) : Result.Success;
			}
			result += result.IsSuccess ? detailType.Update() : Result.Success;
			if (!result.IsSuccess)
			{
				detailType.RollBackTransaction(m_Transaction);
				return result;
			}
			IComponentCollection detailTypes = (IComponentCollection)CompList.GetByID(m_DetailTypesId);
			if (add)
			{
				detailTypes.Add(detailType);
			}
			return detailType.CommitTransaction(m_Transaction) + CloseModalView(new object[] { detailTypes });
		}

		/// <summary>Closes without storing; a stored detail type is read again, which drops the view's changes.</summary>
		public Result OnCancelDetailType()
		{
			IDetailType detailType = (IDetailType)CompList.GetByID(m_DetailTypeId);
			if (detailType.IsLoaded)
			{
				detailType.LoadByKey();
			}
			return CloseModalView(new object[] { CompList.GetByID(m_DetailTypesId) });
		}

		/// <summary>Opens the formula popup on the add-on conditions.</summary>
		public Result OnConditionFormulaPopup()
		{
			return CallChildApplet("Welririx.CDR.Project.ProjFeeSetupCalcIDPopupApplet", new EventDelegate(ConditionFormulaPopupClosed),
				true, ProjCommon.cApplicationComponent, ConditionType.Event_AddOn, -1, CDRMessage.GetMessageString(CDRMessages.HSP_FORMULAID_POPUP_MESSAGE),
				CDRMessages.HSP_PROJECT_SELECT_ADDON_CONDITION, CDRMessages.HSP_PROJECT_SELECT_ADDON_FAIL_EVENT, CDRMessages.HSP_PROJECT_COUNT_SELECT_ADDON_EVENT);
		}

		/// <summary>Puts the formula picked in the popup into the detail type.</summary>
		/// <param name="val">The popup's grid state: its selected key and "dispName" cell.</param>
		public Result ConditionFormulaPopupClosed(params object[] val)
		{
			GridState formulas = val.Length > 0 ? val[0] as GridState : null;
			if (formulas != null && formulas.SelectedRows.Count > 0)
			{
				IDetailType detailType = (IDetailType)CompList.GetByID(m_DetailTypeId);
				detailType.AddOnConditionFormula.HandlerKey = Converter.CastToInt(formulas.SelectedKey);
				detailType.AddOnConditionFormula.HandlerDisplayName = Converter.CastToString(formulas.SelectedRows[0].Cells["dispName"].Value);
			}
			return Result.Success;
		}

		/// <summary>Opens the milestone popup on the milestones of the detail type's application type.</summary>
		public Result OnProcessStatePopup()
		{
			IComponent owner = CompList.GetByID(m_OwnerId);
			int typeKey = Key(owner, owner is IApplicationType ? "ApplicationTypeKey" : "ApplicationType.ApplicationTypeKey");
			return CallChildApplet("Welririx.CDR.Project.ProjProcessStatePopupApplet", new EventDelegate(ProcessStatePopupClosed), true, typeKey);
		}

		/// <summary>Puts the code of the milestone picked in the popup into the detail type.</summary>
		/// <param name="val">The popup's grid state: its selected key is the milestone's code.</param>
		public Result ProcessStatePopupClosed(params object[] val)
		{
			GridState milestones = val.Length > 0 ? val[0] as GridState : null;
			if (milestones != null && milestones.SelectedKey != null)
			{
				((IDetailType)CompList.GetByID(m_DetailTypeId)).AddOnProcessState.Code = Converter.CastToString(milestones.SelectedKey);
			}
			return Result.Success;
		}
		#endregion

		#region Access control
		/// <summary>
		/// Gives a detail type its own access group "CDR/Project/Application Types/&lt;type&gt;/&lt;details
		/// group&gt;/&lt;description&gt;" (a copy of the template group; when another detail type's group has that
		/// name, the detail type's key follows the description) and points its access item at the group's own
		/// item. Without the type's details group nothing changes.
		/// </summary>
		/// <param name="detailType">The detail type; the caller stores it.</param>
		/// <param name="applicationType">The application type it belongs to.</param>
		/// <returns>Result.Success when the group is there or need not be.</returns>
		protected Result CreateDetailTypeAccessGroup(IDetailType detailType, IApplicationType applicationType)
		{
			Result result = applicationType.IsLoaded ? Result.Success : applicationType.LoadByKey();
			string parentPath = "CDR/Project/Application Types/" + applicationType.ApplicationType + "/" + m_DetailsGroupName;
			Result found = Result.Success;
			int parentKey = CurrentUser.GetGroupId(parentPath, ref found);
			if (!result.IsSuccess || parentKey == 0)
			{
				return result;
			}
			string groupName = detailType.Description;
			string groupPath = parentPath + "/" + groupName;
			if (CurrentUser.GetGroupId(groupPath, ref found) > 0)
			{
				groupName += " (" + detailType.PrimaryKey + ")";
				groupPath = parentPath + "/" + groupName;
			}
			int groupKey = 0;
			IAccessGroup group = (IAccessGroup)NewComponent("Welririx.Core.AccessControl.AccessGroup");
			group.AccessGroupParent.AccessGroupKey = parentKey;
			group.AccessGroupName = groupName;
			group.SourceGroupKey = m_SourceAccessGroupKey;
			group.Display = true;
			result = group.addAccessGrp(ref groupKey);
			int count = 0;
			result += result.IsSuccess ? ((IAccessGroupCollection)NewComponent("Welririx.Core.AccessControl.AccessGroupCollection")).CopyGroups(m_SourceAccessGroupKey, groupKey, ref count) : Result.Success;
			if (result.IsSuccess)
			{
				detailType.AccessItem.AccessId = CurrentUser.GetAccessId(groupPath + "/" + groupName, ref result);
			}
			return result;
		}
		#endregion

		#region Helpers
		/// <summary>
		/// The application type the detail type belongs to. An inspection or review detail type first gets the
		/// inspection or review type whose code the view names (ebActivityType), of the same application type.
		/// </summary>
		/// <returns>The application type; null, with a message, when the code names no such type of it (at a
		/// milestone's node: none added on at that milestone).</returns>
		private IApplicationType ResolveOwner(IDetailType detailType)
		{
			IComponent owner = CompList.GetByID(m_OwnerId);
			if (owner is IApplicationType)
			{
				owner.LoadByKey();
				return (IApplicationType)owner;
			}
			int typeKey = Key(owner, "ApplicationType.ApplicationTypeKey");
			object code;
			AppletHost.TryGetValue(owner, "Code", out code);
			IComponent found = NewComponent(owner.GetType().FullName);
			found.SetProperty("Code", code);
			found.SetProperty("ApplicationType.ApplicationTypeKey", typeKey > 0 ? typeKey : Key(owner, "AddOnProcessState.ApplicationType.ApplicationTypeKey"));
			found.LoadByID();
			if (!found.IsLoaded || typeKey == 0 && Key(found, "AddOnProcessState.ProcessStateKey") != Key(owner, "AddOnProcessState.ProcessStateKey"))
			{
				object place;
				AppletHost.TryGetValue(owner, typeKey > 0 ? "ApplicationType.ApplicationType" : "AddOnProcessState.Code", out place);
				OpenMessageBox(m_OwnerProperty.Replace("Type", " type ") + code + " is not " + (typeKey > 0 ? "a type of application type " : "added on at milestone ") + place + ".");
				return null;
			}
			detailType.SetProperty(m_OwnerProperty, found);
			object applicationType;
			AppletHost.TryGetValue(found, "ApplicationType", out applicationType);
			return (IApplicationType)applicationType;
		}

		/// <summary>Puts the milestone of the application type whose code the view names into the detail type; a blank code means none.</summary>
		/// <returns>False, with a message, when the code names no milestone of the application type.</returns>
		private bool ResolveMilestone(IDetailType detailType, IApplicationType applicationType)
		{
			string code = (detailType.AddOnProcessState.Code ?? "").Trim();
			if (code.Length == 0)
			{
				detailType.AddOnProcessState.Clear();
				return true;
			}
			IApplicationProcessState milestone = (IApplicationProcessState)NewComponent("Welririx.CDR.Project.ApplicationProcessState");
			milestone.Code = code;
			milestone.ApplicationType.ApplicationTypeKey = applicationType.ApplicationTypeKey;
			milestone.LoadByID();
			if (!milestone.IsLoaded)
			{
				OpenMessageBox("Milestone " + code + " is not a milestone of application type " + applicationType.ApplicationType + ".");
				return false;
			}
			detailType.AddOnProcessState = milestone;
			return true;
		}

		private static int Key(object component, string path)
		{
			object value;
			return AppletHost.TryGetValue(component, path, out value) ? Converter.CastToInt(value) : 0;
		}
		#endregion
	}
}
