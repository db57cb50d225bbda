using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR.Project
{
	#region Interfaces
	/// <summary>
	/// An inspection detail type: a page of extra details an inspection of a type may have.
	/// </summary>
	public interface IInspectionDetailType : IDetailType
	{
		int InspectionDetailTypeKey { get; set; }
		IInspectionType InspectionType { get; set; }
	}

	public interface IInspectionDetailTypeCollection : IComponentCollection
	{
		int InspectionType { get; set; }
	}

	/// <summary>
	/// A review detail type: a page of extra details a review of a type may have.
	/// </summary>
	public interface IReviewDetailType : IDetailType
	{
		int ReviewDetailTypeKey { get; set; }
		IReviewType ReviewType { get; set; }
	}

	public interface IReviewDetailTypeCollection : IComponentCollection
	{
		int ReviewType { get; set; }
	}
	#endregion

	#region InspectionDetailType
	/// <summary>
	/// An inspection detail type.
	/// </summary>
	[Table("PROJINSPDETAILTYPE", Key = "InspectionDetailTypeKey")]
	public class InspectionDetailType : DetailType, IInspectionDetailType
	{
		#region Properties
		public int InspectionDetailTypeKey { get; set; }

		public IInspectionType InspectionType
		{
			get { return Ref<IInspectionType>(); }
			set { SetRef(value); }
		}
		#endregion
	}

	/// <summary>
	/// Inspection detail types; filtered by inspection type when it is set.
	/// </summary>
	public class InspectionDetailTypeCollection : ComponentCollection<InspectionDetailType>, IInspectionDetailTypeCollection
	{
		public int InspectionType { get; set; }
	}
	#endregion

	#region ReviewDetailType
	/// <summary>
	/// A review detail type.
	/// </summary>
	[Table("PROJREVDETAILTYPE", Key = "ReviewDetailTypeKey")]
	public class ReviewDetailType : DetailType, IReviewDetailType
	{
		#region Properties
		public int ReviewDetailTypeKey { get; set; }

		public IReviewType ReviewType
		{
			get { return Ref<IReviewType>(); }
			set { SetRef(value); }
		}
		#endregion
	}

	/// <summary>
	/// Review detail types; filtered by review type when it is set.
	/// </summary>
	public class ReviewDetailTypeCollection : ComponentCollection<ReviewDetailType>, IReviewDetailTypeCollection
	{
		public int ReviewType { get; set; }
	}
	#endregion
}
