using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// The formula popup: it lists the handlers (formulas) of one event of a business object from the
	/// event registry and closes with its grid state; the selected key is the handler picked, the
	/// "dispName" cell its name.
	/// </summary>
	public class ProjFeeSetupCalcIDPopupApplet : SearchApplet
	{
		#region Constants
		private const string m_EventKeyState = "EventKey";
		#endregion

		#region Opening
		/// <summary>
		/// Opens the popup on the handlers of an event.
		/// </summary>
		/// <param name="objectMoniker">The business object ("Family.Object") the event belongs to.</param>
		/// <param name="eventName">The name of the event.</param>
		/// <param name="title">The popup's title.</param>
		/// <param name="selectLabel">Message id of the select column's label.</param>
		/// <param name="descriptionLabel">Message id of the description column's label.</param>
		/// <param name="formulaLabel">Message id of the formula column's label.</param>
		/// <returns>Result.Success when the view is opened.</returns>
		public Result InitView(string objectMoniker, string eventName, string title, int selectLabel, int descriptionLabel, int formulaLabel)
		{
			return InitView(true, objectMoniker, eventName, -1, title, selectLabel, descriptionLabel, formulaLabel);
		}

		/// <summary>
		/// Opens the popup on the handlers of an event (the form the grid editors and dialogs use).
		/// </summary>
		/// <param name="modal">True to open over the caller's view.</param>
		/// <param name="objectMoniker">The business object ("Family.Object") the event belongs to.</param>
		/// <param name="eventName">The name of the event.</param>
		/// <param name="selectedKey">The handler the caller holds; -1 for none.</param>
		/// <param name="title">The popup's title.</param>
		/// <param name="selectLabel">Message id of the select column's label.</param>
		/// <param name="descriptionLabel">Message id of the description column's label.</param>
		/// <param name="formulaLabel">Message id of the formula column's label.</param>
		/// <returns>Result.Success when the view is opened.</returns>
		public Result InitView(bool modal, string objectMoniker, string eventName, int selectedKey, string title, int selectLabel, int descriptionLabel, int formulaLabel)
		{
			IWelririxEvent handlersOf = (IWelririxEvent)NewComponent("Welririx.Core.WelririxEvent");
			handlersOf.ProductFamilyName = Moniker.GetFamilyName(objectMoniker);
			handlersOf.BusinessObjectName = Moniker.GetCompName(objectMoniker);
			handlersOf.Name = eventName;
			Result result = handlersOf.LoadByID();
			SaveStateValue(m_EventKeyState, handlersOf.IsLoaded ? handlersOf.PrimaryKey : -1);
			return result + InitView(modal, true, PagePath + "/ProjFeeSetupCalcIDPopup.ascx", null);
		}
		#endregion

		#region Search
		/// <summary>
		/// Searches the handlers of the popup's event only.
		/// </summary>
		/// <param name="wheres">The conditions of the search fields.</param>
		/// <param name="substitute">Passed on to the base search.</param>
		/// <returns>Result of the search.</returns>
		protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
		{
			wheres.Add(new IDOperativeByCommonID("Core", "EventHandler.EventKey", ComparisonOperator.Equal, GetStateValue(m_EventKeyState)));
			return base.PerformSearch(wheres, substitute);
		}
		#endregion
	}
}
