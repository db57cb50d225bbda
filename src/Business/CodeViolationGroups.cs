using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.Project
{
	#region Interfaces
	/// <summary>
	/// A code violation group of an inspection type.
	/// </summary>
	public interface IInspectionTypeCodeViolationGroup : IComponent
	{
		int InspectionTypeCodeViolationGroupKey { get; set; }
		IInspectionType InspectionType { get; set; }
		ICodeViolationGroup CodeViolationGroup { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
	}

	public interface IInspectionTypeCodeViolationGroupCollection : IComponentCollection
	{
		Result LoadByAppType(int applicationTypeKey);
	}
	#endregion

	#region InspectionTypeCodeViolationGroup
	/// <summary>
	/// A code violation group of an inspection type.
	/// </summary>
	[Table("PROJINSPTYPECVGROUP", Key = "InspectionTypeCodeViolationGroupKey", Id = "InspectionType,CodeViolationGroup")]
	public class InspectionTypeCodeViolationGroup : Component, IInspectionTypeCodeViolationGroup
	{
		#region Properties
		public int InspectionTypeCodeViolationGroupKey { get; set; }
		public IInspectionType InspectionType
		{
			get { return Ref<IInspectionType>(); }
			set { SetRef(value); }
		}
		public ICodeViolationGroup CodeViolationGroup
		{
			get { return Ref<ICodeViolationGroup>(); }
			set { SetRef(value); }
		}
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		#endregion
	}

	/// <summary>
	/// InspectionTypeCodeViolationGroup collection.
	/// </summary>
	public class InspectionTypeCodeViolationGroupCollection : ComponentCollection<InspectionTypeCodeViolationGroup>, IInspectionTypeCodeViolationGroupCollection
	{

		/// <summary>Loads the links of the inspection types of an application type.</summary>
		public Result LoadByAppType(int applicationTypeKey)
		{
			DBOperativeCollection where = new DBOperativeCollection();
			where.Add(new IDOperativeByCommonID("CDR.Project", "InspectionTypeCodeViolationGroup.InspectionType.ApplicationType", ComparisonOperator.Equal, applicationTypeKey));
			return Load(where);
		}
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// A code violation group of a review type.
	/// </summary>
	public interface IReviewTypeCodeViolationGroup : IComponent
	{
		int ReviewTypeCodeViolationGroupKey { get; set; }
		IReviewType ReviewType { get; set; }
		ICodeViolationGroup CodeViolationGroup { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
	}

	public interface IReviewTypeCodeViolationGroupCollection : IComponentCollection
	{
		Result LoadByAppType(int applicationTypeKey);
	}
	#endregion

	#region ReviewTypeCodeViolationGroup
	/// <summary>
	/// A code violation group of a review type.
	/// </summary>
	[Table("PROJREVTYPECVGROUP", Key = "ReviewTypeCodeViolationGroupKey", Id = "ReviewType,CodeViolationGroup")]
	public class ReviewTypeCodeViolationGroup : Component, IReviewTypeCodeViolationGroup
	{
		#region Properties
		public int ReviewTypeCodeViolationGroupKey { get; set; }
		public IReviewType ReviewType
		{
			get { return Ref<IReviewType>(); }
			set { SetRef(value); }
		}
		public ICodeViolationGroup CodeViolationGroup
		{
			get { return Ref<ICodeViolationGroup>(); }
			set { SetRef(value); }
		}
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		#endregion
	}

	/// <summary>
	/// ReviewTypeCodeViolationGroup collection.
	/// </summary>
	public class ReviewTypeCodeViolationGroupCollection : ComponentCollection<ReviewTypeCodeViolationGroup>, IReviewTypeCodeViolationGroupCollection
	{

		/// <summary>Loads the links of the review types of an application type.</summary>
		public Result LoadByAppType(int applicationTypeKey)
		{
			DBOperativeCollection where = new DBOperativeCollection();
			where.Add(new IDOperativeByCommonID("CDR.Project", "ReviewTypeCodeViolationGroup.ReviewType.ApplicationType", ComparisonOperator.Equal, applicationTypeKey));
			return Load(where);
		}
	}
	#endregion
}
