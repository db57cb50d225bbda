using System;

using Welririx.Core;
using Welririx.Core.Data;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// The formula popup: lists the formulas (handlers) of an event of a business object, such as
	/// the NextStateFormula event of "Welririx.CDR.Project.ProjectApplication", and returns the
	/// grid's state; the key is the handler's key and the column "dispName" its name.
	/// </summary>
	public class ProjFeeSetupCalcIDPopupApplet : ProjListPopupApplet
	{
		public ProjFeeSetupCalcIDPopupApplet()
			: base("EventHandler", "HandlerKey", "gcKey", new string[,] { { "gcKey", "HandlerKey", null }, { "dispName", "HandlerDisplayName", "Formula" } })
		{
		}

		#region Opening
		/// <summary>Opens the formulas of the event (name) of the business object a moniker names; the title and message ids are the caller's texts.</summary>
		public Result InitView(string businessObject, string eventName, string title, int titleId, int messageId, int invalidMessageId)
		{
			IWelririxEvent welririxEvent = (IWelririxEvent)ServerApplication.NewComponent("Welririx.Core.WelririxEvent", null, CurrentUser);
			welririxEvent.ProductFamilyName = Moniker.GetFamilyName(businessObject);
			welririxEvent.BusinessObjectName = Moniker.GetCompName(businessObject);
			welririxEvent.Name = eventName;
			Result result = welririxEvent.LoadByID();
			SaveStateValue("EventKey", welririxEvent.IsLoaded ? welririxEvent.PrimaryKey : 0);
			return result.IsSuccess ? InitView(false, AnyApplicationType) : result;
		}

		/// <summary>The same, as the callers that also pass a selection flag and a key (-1) write it.</summary>
		public Result InitView(bool multiSelect, string businessObject, string eventName, int key, string title, int titleId, int messageId, int invalidMessageId)
		{
			return InitView(businessObject, eventName, title, titleId, messageId, invalidMessageId);
		}
		#endregion

		#region List
		protected override string Application
		{
			get { return "Core"; }
		}

		/// <summary>The formulas of the event.</summary>
		protected override void AddConditions(DBOperativeCollection wheres)
		{
			wheres.Add(new IDOperativeByCommonID(Application, "EventHandler.EventKey", ComparisonOperator.Equal, GetStateValue("EventKey")));
		}

		protected override void CleanUpStateSettings()
		{
			ClearStateValue("EventKey");
			base.CleanUpStateSettings();
		}
		#endregion
	}
}
