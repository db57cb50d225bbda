using System;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Popup listing the formulas (handlers) of one event of a business object in the event
	/// registry, e.g. the "CalcQuantity" event of the project application. Select closes it with
	/// the grid's state: the selected handler key and its "dispName" cell.
	/// </summary>
	public class ProjFeeSetupCalcIDPopupApplet : SearchApplet
	{
		#region Fields
		private const string m_Formulas = "Formulas";
		#endregion

		#region Opening
		/// <summary>
		/// Lists the handlers of the event calculationType of the business object the moniker names
		/// ("Welririx.CDR.Project.ProjectApplication"). The menu ids are the host's and are not used.
		/// </summary>
		public Result InitView(string variableAppletMoniker, string calculationType, string title, int variableMenuId, int expressionMenuId, int feeMenuId)
		{
			IWelririxEvent calcEvent = (IWelririxEvent)NewComponent("Welririx.Core.WelririxEvent");
			calcEvent.ProductFamilyName = Moniker.GetFamilyName(variableAppletMoniker);
			calcEvent.BusinessObjectName = Moniker.GetCompName(variableAppletMoniker);
			calcEvent.Name = calculationType;
			Result result = calcEvent.LoadByID();
			CompList.Add(calcEvent.AssociatedEvents, m_Formulas);
			return result + InitView(false, PagePath + "/ProjFeeSetupCalcIDPopup.ascx");
		}

		/// <summary>
		/// The form the condition pickers use: a single-select flag and the current formula key come
		/// before the title.
		/// </summary>
		public Result InitView(bool singleSelect, string variableAppletMoniker, string calculationType, int formulaKey, string title, int variableMenuId, int expressionMenuId, int feeMenuId)
		{
			return InitView(variableAppletMoniker, calculationType, title, variableMenuId, expressionMenuId, feeMenuId);
		}
		#endregion
	}
}
