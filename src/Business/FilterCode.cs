using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.Project
{
	#region Interfaces
	/// <summary>
	/// A filter code: a code of one kind that filter groups narrow down; its code is its key.
	/// </summary>
	public interface IFilterCode : IComponent
	{
		string Code { get; set; }
		string Description { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }

		/// <summary>Succeeds when the code is stored (NoDataFound when it is not).</summary>
		Result CheckInDatabase();
	}

	/// <summary>A work type (AW groups narrow them for an application type).</summary>
	public interface IWorkType : IFilterCode
	{
	}

	/// <summary>An occupancy type (WO groups narrow them for a work group).</summary>
	public interface IOccupancyType : IFilterCode
	{
	}

	/// <summary>An inspection result (IR groups narrow them for an inspection type).</summary>
	public interface IInspectionResult : IFilterCode
	{
	}

	/// <summary>A review result (RR groups narrow them for a review type).</summary>
	public interface IReviewResult : IFilterCode
	{
	}
	#endregion

	#region FilterCode
	/// <summary>
	/// The base of the filter codes. TLinks is the collection of the links that put a code of this
	/// kind into filter groups; the link refers to the code by a property named as the code's class.
	/// </summary>
	public abstract class FilterCode<TLinks> : Component, IFilterCode where TLinks : IComponentCollection, new()
	{
		#region Properties
		public string Code { get; set; }
		public string Description { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		#endregion

		#region Methods
		public Result CheckInDatabase()
		{
			return LoadByKey();
		}

		/// <summary>Deletes the code's group links, then the code.</summary>
		public override Result Delete()
		{
			TLinks links = new TLinks();
			DBOperativeCollection where = new DBOperativeCollection();
			where.Add(new IDOperativeByCommonID("CDR.Project", GetType().Name, ComparisonOperator.Equal, Code));
			Result result = links.Load(where);
			result += links.Delete();
			return result.IsSuccess ? base.Delete() : result;
		}
		#endregion
	}

	/// <summary>A work type.</summary>
	[Table("PROJWORKTYPE", Key = "Code")]
	public class WorkType : FilterCode<WorkTypeGroupLinkCollection>, IWorkType
	{
	}

	/// <summary>An occupancy type.</summary>
	[Table("PROJOCCUPANCYTYPE", Key = "Code")]
	public class OccupancyType : FilterCode<OccupancyTypeGroupLinkCollection>, IOccupancyType
	{
	}

	/// <summary>An inspection result.</summary>
	[Table("PROJINSPECTIONRESULT", Key = "Code")]
	public class InspectionResult : FilterCode<InspectionResultGroupLinkCollection>, IInspectionResult
	{
	}

	/// <summary>A review result.</summary>
	[Table("PROJREVIEWRESULT", Key = "Code")]
	public class ReviewResult : FilterCode<ReviewResultGroupLinkCollection>, IReviewResult
	{
	}

	/// <summary>Work types.</summary>
	public class WorkTypeCollection : ComponentCollection<WorkType>
	{
	}

	/// <summary>Occupancy types.</summary>
	public class OccupancyTypeCollection : ComponentCollection<OccupancyType>
	{
	}

	/// <summary>Inspection results.</summary>
	public class InspectionResultCollection : ComponentCollection<InspectionResult>
	{
	}

	/// <summary>Review results.</summary>
	public class ReviewResultCollection : ComponentCollection<ReviewResult>
	{
	}
	#endregion
}
