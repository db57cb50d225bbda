using System;
using Welririx.Core;
using Welririx.UI.Web.Events;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Adds or changes an application detail type for the process manager (ProjApplicationEditDetails
	/// at a milestone, ProjApplicationEditDetailsAddOn at an application type); its page is chosen in
	/// ProjApplicationDetailWiz.
	/// </summary>
	public class ProjApplicationDetailApplet : ProjDetailTypeAppletBase
	{
		/// <summary>Makes the applet; an application detail type belongs to its application type.</summary>
		public ProjApplicationDetailApplet()
			: base("ApplicationType", "Application Details", 1957, "/ProjApplicationEditDetailsAddOn.aspx", "/ProjApplicationEditDetails.aspx")
		{
		}

		#region Browser-callable methods
		/// <summary>Opens the page wizard on the detail type (bSelectPage).</summary>
		public Result OnSelectPage()
		{
			IApplicationDetailType detailType = (IApplicationDetailType)CompList.GetByID(m_DetailTypeId);
			detailType.ClassName = detailType.ClassName ?? "";
			return CallChildApplet("Welririx.CDR.Project.ProjApplicationDetailWiz", new EventDelegate(SelectPageClosed), detailType);
		}

		/// <summary>
		/// Takes the page the wizard chose: { class, 1 } a new page, { class, 3 } a page picked from the
		/// detail types, { "", 4, class } the same page. { class, 1, "" } is the same page used by another
		/// detail type, which the wizard reported: the detail type does not take it.
		/// </summary>
		/// <param name="val">The wizard's answer.</param>
		public Result SelectPageClosed(params object[] val)
		{
			IApplicationDetailType detailType = (IApplicationDetailType)CompList.GetByID(m_DetailTypeId);
			if (val.Length == 2)
			{
				detailType.ClassName = Convert.ToString(val[0]);
			}
			else if (val.Length == 3)
			{
				detailType.ClassName = Converter.CastToInt(val[1]) == 4 ? Convert.ToString(val[2]) : "";
			}
			return Result.Success;
		}
		#endregion

		#region Access control
		/// <summary>Gives an application detail type its access group (the process manager's clone calls it).</summary>
		/// <param name="detailType">The detail type; the caller stores it.</param>
		public Result CreateApplicationDetailTypeAccessGroup(IApplicationDetailType detailType)
		{
			return CreateDetailTypeAccessGroup((IDetailType)detailType, detailType.ApplicationType);
		}
		#endregion
	}
}
