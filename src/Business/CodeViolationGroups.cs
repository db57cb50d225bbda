using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.Project
{
	#region CodeViolationGroupLink
	/// <summary>
	/// A link of an inspection or review type to a code violation group, for a time. The applet
	/// names the group by its code, so the link takes the group that code names whenever it is
	/// found by its natural key or saved.
	/// </summary>
	public abstract class CodeViolationGroupLink : Component
	{
		#region Properties
		public ICodeViolationGroup CodeViolationGroup
		{
			get { return Ref<ICodeViolationGroup>(); }
			set { SetRef(value); }
		}
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		#endregion

		#region Methods
		/// <summary>Loads the link of the type to the group its code names.</summary>
		public override Result LoadByID()
		{
			TakeGroupByCode();
			return base.LoadByID();
		}

		public override Result Add()
		{
			TakeGroupByCode();
			return base.Add();
		}

		public override Result Update()
		{
			TakeGroupByCode();
			return base.Update();
		}

		/// <summary>Points the link at the group its code names (at none when the code names none).</summary>
		private void TakeGroupByCode()
		{
			ICodeViolationGroup group = CodeViolationGroup;
			if (!string.IsNullOrEmpty(group.Code))
			{
				group.CodeViolationGroupKey = 0;
				group.LoadByID();
			}
		}
		#endregion
	}
	#endregion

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
	public class InspectionTypeCodeViolationGroup : CodeViolationGroupLink, IInspectionTypeCodeViolationGroup
	{
		#region Properties
		public int InspectionTypeCodeViolationGroupKey { get; set; }
		public IInspectionType InspectionType
		{
			get { return Ref<IInspectionType>(); }
			set { SetRef(value); }
		}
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
	public class ReviewTypeCodeViolationGroup : CodeViolationGroupLink, IReviewTypeCodeViolationGroup
	{
		#region Properties
		public int ReviewTypeCodeViolationGroupKey { get; set; }
		public IReviewType ReviewType
		{
			get { return Ref<IReviewType>(); }
			set { SetRef(value); }
		}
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
