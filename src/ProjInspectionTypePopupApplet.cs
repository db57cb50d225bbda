using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Popup listing the inspection types of an application type (1: of every type). Select closes
	/// it with the grid's state, whose selected key is the type's key.
	/// </summary>
	public class ProjInspectionTypePopupApplet : SearchApplet
	{
		#region Properties
		/// <summary>The collection of the types listed.</summary>
		protected virtual string TypesMoniker
		{
			get { return "Welririx.CDR.Project.InspectionTypeCollection"; }
		}
		#endregion

		#region Opening
		/// <summary>Lists the types of the application type.</summary>
		public Result InitView(bool multiSelect, int applicationTypeKey)
		{
			IComponentCollection types = (IComponentCollection)NewComponent(TypesMoniker);
			DBOperativeCollection where = new DBOperativeCollection();
			if (applicationTypeKey > 1)
			{
				where.Add(new IDOperativeByCommonID("CDR.Project", "ApplicationType", ComparisonOperator.Equal, applicationTypeKey));
			}
			Result result = types.Load(where);
			CompList.Add(types, "Types");
			return result + InitView(false, PagePath + "/ProjInspectionTypePopup.ascx");
		}
		#endregion
	}
}
