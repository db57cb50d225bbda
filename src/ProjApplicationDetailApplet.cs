using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// The applet of the application detail types; the process manager calls it to give the
	/// detail types of a cloned application type their access groups.
	/// </summary>
	public class ProjApplicationDetailApplet : ChildVisualApplet
	{
		#region Constants
		/// <summary>The template group a detail type's access group copies.</summary>
		private const int m_ApplicationDetailTypeSourceAccessGroupKey = 1957;
		#endregion

		#region Access control
		/// <summary>
		/// Gives a detail type its access group "CDR/Project/Application Types/&lt;type&gt;/Application
		/// Details/&lt;description&gt;" (a copy of the template group), unless the group exists, and
		/// points the detail type's access item at the group's own item. Without the type's
		/// "Application Details" group nothing changes.
		/// </summary>
		/// <param name="detailType">The detail type; the caller stores it.</param>
		/// <returns>Result.Success when the group is there.</returns>
		public Result CreateApplicationDetailTypeAccessGroup(IApplicationDetailType detailType)
		{
			Result result = detailType.ApplicationType.LoadByKey();
			string parentPath = "CDR/Project/Application Types/" + detailType.ApplicationType.ApplicationType + "/Application Details";
			Result found = Result.Success;
			int parentKey = CurrentUser.GetGroupId(parentPath, ref found);
			if (!result.IsSuccess || !found.IsSuccess)
			{
				return result;
			}
			string groupPath = parentPath + "/" + detailType.Description;
			int groupKey = CurrentUser.GetGroupId(groupPath, ref found);
			if (groupKey == 0)
			{
				IAccessGroup group = (IAccessGroup)NewComponent("Welririx.Core.AccessControl.AccessGroup");
				group.AccessGroupParent.AccessGroupKey = parentKey;
				group.AccessGroupName = detailType.Description;
				group.SourceGroupKey = m_ApplicationDetailTypeSourceAccessGroupKey;
				group.Display = true;
				result = group.addAccessGrp(ref groupKey);
				int count = 0;
				result += result.IsSuccess ? ((IAccessGroupCollection)NewComponent("Welririx.Core.AccessControl.AccessGroupCollection")).CopyGroups(m_ApplicationDetailTypeSourceAccessGroupKey, groupKey, ref count) : Result.Success;
			}
			if (result.IsSuccess)
			{
				detailType.AccessItem.AccessId = CurrentUser.GetAccessId(groupPath + "/" + detailType.Description, ref result);
			}
			return result;
		}
		#endregion
	}
}
