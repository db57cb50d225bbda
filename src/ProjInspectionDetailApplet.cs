using Welririx.Core;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Adds or changes an inspection detail type, the detail type of one inspection type, for the
	/// process manager (view ProjActivityEditDetails).
	/// </summary>
	public class ProjInspectionDetailApplet : ProjDetailTypeAppletBase
	{
		/// <summary>Makes the applet; an inspection detail type belongs to its inspection type.</summary>
		public ProjInspectionDetailApplet()
			: base("InspectionType", "Inspection", 1958, "/ProjActivityEditDetails.aspx", "/ProjActivityEditDetails.aspx")
		{
		}

		#region Access control
		/// <summary>Gives an inspection detail type its access group (the process manager's clone calls it).</summary>
		/// <param name="detailType">The detail type; the caller stores it.</param>
		public Result CreateInspectionDetailTypeAccessGroup(IInspectionDetailType detailType)
		{
			return CreateDetailTypeAccessGroup((IDetailType)detailType, detailType.InspectionType.ApplicationType);
		}
		#endregion
	}
}
