using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Popup that picks a formula: it lists the handlers of one event of a business object (the
	/// host's event registry) and answers with the grid state of the handlers, whose selected key
	/// is the handler picked and whose "dispName" column is its name.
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
		/// <param name="objectMoniker">The business object ("Family.Object") whose event it is.</param>
		/// <param name="eventName">The name of the event.</param>
		/// <param name="title">The popup's title.</param>
		/// <param name="selectLabel">Resource id of the select column's label.</param>
		/// <param name="descriptionLabel">Resource id of the description column's label.</param>
		/// <param name="formulaLabel">Resource id of the formula column's label.</param>
		/// <returns>Result.Success when the view is opened.</returns>
		public Result InitView(string objectMoniker, string eventName, string title, int selectLabel, int descriptionLabel, int formulaLabel)
		{
			return InitView(true, objectMoniker, eventName, -1, title, selectLabel, descriptionLabel, formulaLabel);
		}

		/// <summary>
		/// Opens the popup on the handlers of an event (the form the grid editors use).
		/// </summary>
		/// <param name="modal">True to open the popup over the caller's view.</param>
		/// <param name="objectMoniker">The business object ("Family.Object") whose event it is.</param>
		/// <param name="eventName">The name of the event.</param>
		/// <param name="selectedKey">The key of the handler the caller holds; -1 for none.</param>
		/// <param name="title">The popup's title.</param>
		/// <param name="selectLabel">Resource id of the select column's label.</param>
		/// <param name="descriptionLabel">Resource id of the description column's label.</param>
		/// <param name="formulaLabel">Resource id of the formula column's label.</param>
		/// <returns>Result.Success when the view is opened.</returns>
		public Result InitView(bool modal, string objectMoniker, string eventName, int selectedKey, string title, int selectLabel, int descriptionLabel, int formulaLabel)
		{
			IWelririxEvent welririxEvent = (IWelririxEvent)ServerApplication.NewComponent("Welririx.Core.WelririxEvent", null, CurrentUser);
			welririxEvent.ProductFamilyName = Moniker.GetFamilyName(objectMoniker);
			welririxEvent.BusinessObjectName = Moniker.GetCompName(objectMoniker);
			welririxEvent.Name = eventName;
			Result result = welririxEvent.LoadByID();
			SaveStateValue(m_EventKeyState, welririxEvent.IsLoaded ? welririxEvent.PrimaryKey : 0);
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
