using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.Project
{
	#region Interfaces
	/// <summary>
	/// An inspection detail type: a page of extra details an inspection of a type may have.
	/// </summary>
	public interface IInspectionDetailType : IComponent
	{
		int InspectionDetailTypeKey { get; set; }
		IInspectionType InspectionType { get; set; }
		string Description { get; set; }
		string ClassName { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		IEventHandler AddOnConditionFormula { get; set; }
		IApplicationProcessState AddOnProcessState { get; set; }
		bool IsShownInStartApplication { get; set; }
		int DisplayOrder { get; set; }
		IAccessItem AccessItem { get; set; }
	}

	public interface IInspectionDetailTypeCollection : IComponentCollection
	{
		int InspectionType { get; set; }
	}
	#endregion

	#region InspectionDetailType
	/// <summary>
	/// An inspection detail type: a page of extra details an inspection of a type may have.
	/// </summary>
	[Table("PROJINSPDETAILTYPE", Key = "InspectionDetailTypeKey")]
	public class InspectionDetailType : Component, IInspectionDetailType, IDetailType
	{
		#region Properties
		public int InspectionDetailTypeKey { get; set; }
		public IInspectionType InspectionType
		{
			get { return Ref<IInspectionType>(); }
			set { SetRef(value); }
		}
		public string Description { get; set; }
		public string ClassName { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		public IEventHandler AddOnConditionFormula
		{
			get { return Ref<IEventHandler>(); }
			set { SetRef(value); }
		}
		public IApplicationProcessState AddOnProcessState
		{
			get { return Ref<IApplicationProcessState>(); }
			set { SetRef(value); }
		}
		public bool IsShownInStartApplication { get; set; }
		public int DisplayOrder { get; set; }
		[Column("ACCESSID")]
		public IAccessItem AccessItem
		{
			get { return Ref<IAccessItem>(); }
			set { SetRef(value); }
		}
		#endregion
	}

	/// <summary>
	/// InspectionDetailType collection.
	/// </summary>
	public class InspectionDetailTypeCollection : ComponentCollection<InspectionDetailType>, IInspectionDetailTypeCollection
	{
		public int InspectionType { get; set; }
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// A review detail type: a page of extra details a review of a type may have.
	/// </summary>
	public interface IReviewDetailType : IComponent
	{
		int ReviewDetailTypeKey { get; set; }
		IReviewType ReviewType { get; set; }
		string Description { get; set; }
		string ClassName { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		IEventHandler AddOnConditionFormula { get; set; }
		IApplicationProcessState AddOnProcessState { get; set; }
		bool IsShownInStartApplication { get; set; }
		int DisplayOrder { get; set; }
		IAccessItem AccessItem { get; set; }
	}

	public interface IReviewDetailTypeCollection : IComponentCollection
	{
		int ReviewType { get; set; }
	}
	#endregion

	#region ReviewDetailType
	/// <summary>
	/// A review detail type: a page of extra details a review of a type may have.
	/// </summary>
	[Table("PROJREVDETAILTYPE", Key = "ReviewDetailTypeKey")]
	public class ReviewDetailType : Component, IReviewDetailType, IDetailType
	{
		#region Properties
		public int ReviewDetailTypeKey { get; set; }
		public IReviewType ReviewType
		{
			get { return Ref<IReviewType>(); }
			set { SetRef(value); }
		}
		public string Description { get; set; }
		public string ClassName { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		public IEventHandler AddOnConditionFormula
		{
			get { return Ref<IEventHandler>(); }
			set { SetRef(value); }
		}
		public IApplicationProcessState AddOnProcessState
		{
			get { return Ref<IApplicationProcessState>(); }
			set { SetRef(value); }
		}
		public bool IsShownInStartApplication { get; set; }
		public int DisplayOrder { get; set; }
		[Column("ACCESSID")]
		public IAccessItem AccessItem
		{
			get { return Ref<IAccessItem>(); }
			set { SetRef(value); }
		}
		#endregion
	}

	/// <summary>
	/// ReviewDetailType collection.
	/// </summary>
	public class ReviewDetailTypeCollection : ComponentCollection<ReviewDetailType>, IReviewDetailTypeCollection
	{
		public int ReviewType { get; set; }
	}
	#endregion
}
