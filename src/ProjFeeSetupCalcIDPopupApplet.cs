using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Popup to pick the formula of an event: it lists the handlers of the named event of a business
	/// object ("Welririx.CDR.Project.ProjectApplication", "AddOnCondition") and returns its grid's
	/// state, whose selected row carries the handler's display name in the column "dispName".
	/// </summary>
	public class ProjFeeSetupCalcIDPopupApplet : ChildVisualApplet
	{
		#region Fields
		private const string m_HandlersCompId = "EventHandlers";
		private const string m_FormulaGridId = "gridFormulas";
		#endregion

		#region Opening
		/// <summary>Opens the list of the handlers of an event of a business object (its moniker).</summary>
		/// <param name="businessObject">The moniker of the business object, e.g. "Welririx.CDR.Project.ProjectApplication".</param>
		/// <param name="eventName">The event whose handlers are the formulas offered.</param>
		/// <param name="title">The popup's title.</param>
		public Result InitView(string businessObject, string eventName, string title, int columnMessage, int editorMessage, int titleMessage)
		{
			return LoadHandlers(businessObject, eventName) + OpenModalWindow(PagePath + "/ProjFeeSetupCalcIDPopup.ascx", 500, 400, title);
		}

		/// <summary>The same list, opened with a leading flag and a key (the callers pass true and -1).</summary>
		public Result InitView(bool modal, string businessObject, string eventName, int key, string title, int columnMessage, int editorMessage, int titleMessage)
		{
			return InitView(businessObject, eventName, title, columnMessage, editorMessage, titleMessage);
		}

		/// <summary>Puts the handlers of the event into the list the view's grid shows.</summary>
		private Result LoadHandlers(string businessObject, string eventName)
		{
			IWelririxEvent welririxEvent = (IWelririxEvent)NewComponent("Welririx.Core.WelririxEvent");
			welririxEvent.ProductFamilyName = Moniker.GetFamilyName(businessObject);
			welririxEvent.BusinessObjectName = Moniker.GetCompName(businessObject);
			welririxEvent.Name = eventName;
			Result result = welririxEvent.LoadByID();
			if (result.IsSuccess)
			{
				CompList.Add(welririxEvent.AssociatedEvents, m_HandlersCompId);
			}
			return result;
		}
		#endregion

		#region Browser-callable methods
		/// <summary>Returns the grid's state with the picked formula.</summary>
		public Result OnSelect()
		{
			GridState grid = (GridState)GetControlValueContaining(m_FormulaGridId);
			if (grid == null || grid.SelectedRows.Count == 0)
			{
				return OpenMessageBox("Select a formula.");
			}
			return CloseModalView(grid);
		}

		/// <summary>Closes the popup without a formula.</summary>
		public Result OnCancel()
		{
			return CloseModalView();
		}
		#endregion
	}
}
