using Welririx.Core;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Adds or changes a review detail type, the detail type of one review type, for the
	/// process manager (view ProjActivityEditDetails).
	/// </summary>
	public class ProjReviewDetailApplet : ProjDetailTypeAppletBase
	{
		/// <summary>Makes the applet; a review detail type belongs to its review type.</summary>
		public ProjReviewDetailApplet()
			: base("ReviewType", "Review", 1959, "/ProjActivityEditDetails.aspx", "/ProjActivityEditDetails.aspx")
		{
		}

		#region Access control
		/// <summary>Gives a review detail type its access group (the process manager's clone calls it).</summary>
		/// <param name="detailType">The detail type; the caller stores it.</param>
		public Result CreateReviewDetailTypeAccessGroup(IReviewDetailType detailType)
		{
			return CreateDetailTypeAccessGroup((IDetailType)detailType, detailType.ReviewType.ApplicationType);
		}
		#endregion
	}
}
