using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR.Project
{
	#region Interfaces
	/// <summary>
	/// A link that makes something a member of a filter group.
	/// </summary>
	public interface IFilterGroupLink : IComponent
	{
		IFilterGroup FilterGroup { get; set; }
	}

	/// <summary>
	/// The member links of a filter group; Load() takes those of the group FilterGroup (a key).
	/// </summary>
	public interface IFilterGroupLinkCollection : IComponentCollection
	{
		int FilterGroup { get; set; }
	}

	public interface IApplTypeGroupLink : IFilterGroupLink
	{
		IApplicationType ApplicationType { get; set; }
	}

	public interface IWorkTypeGroupLink : IFilterGroupLink
	{
		IWorkType WorkType { get; set; }
	}

	public interface IOccupancyTypeGroupLink : IFilterGroupLink
	{
		IOccupancyType OccupancyType { get; set; }
	}

	public interface IInspectionTypeGroupLink : IFilterGroupLink
	{
		IInspectionType InspectionType { get; set; }
	}

	public interface IInspectionResultGroupLink : IFilterGroupLink
	{
		IInspectionResult InspectionResult { get; set; }
	}

	public interface IReviewTypeGroupLink : IFilterGroupLink
	{
		IReviewType ReviewType { get; set; }
	}

	public interface IReviewResultGroupLink : IFilterGroupLink
	{
		IReviewResult ReviewResult { get; set; }
	}

	/// <summary>
	/// The relationship of a work-occupancy (WO) group to a work (AW) group.
	/// </summary>
	public interface IApplWorkGroupLink : IComponent
	{
		IFilterGroup WorkOccGroup { get; set; }
		IFilterGroup ApplWorkGroup { get; set; }
	}

	public interface IApplTypeGroupLinkCollection : IFilterGroupLinkCollection
	{
	}

	public interface IWorkTypeGroupLinkCollection : IFilterGroupLinkCollection
	{
	}

	public interface IOccupancyTypeGroupLinkCollection : IFilterGroupLinkCollection
	{
	}

	public interface IInspectionTypeGroupLinkCollection : IFilterGroupLinkCollection
	{
	}

	public interface IInspectionResultGroupLinkCollection : IFilterGroupLinkCollection
	{
	}

	public interface IReviewTypeGroupLinkCollection : IFilterGroupLinkCollection
	{
	}

	public interface IReviewResultGroupLinkCollection : IFilterGroupLinkCollection
	{
	}

	/// <summary>
	/// Work-occupancy relationships; Load() takes those of the group WorkOccGroup (a key).
	/// </summary>
	public interface IApplWorkGroupLinkCollection : IComponentCollection
	{
		int WorkOccGroup { get; set; }
	}
	#endregion

	#region GroupLink
	/// <summary>
	/// The base of the group links. A link is found by what it joins (its natural key), and what it
	/// joins may be given by natural key only (an application type by its code, a group by its
	/// name): Add looks that up first.
	/// </summary>
	public abstract class GroupLink : Component
	{
		#region Properties
		public int LinkKey { get; set; }
		#endregion

		#region Methods
		/// <summary>Loads the link that joins the components set on it.</summary>
		public override Result LoadByKey()
		{
			return LoadByID();
		}

		/// <summary>Looks up each joined component that has no key yet, then adds the link.</summary>
		public override Result Add()
		{
			Result result = Result.Success;
			foreach (FieldMap field in Meta.Columns)
			{
				IComponent part = field.Reference == null ? null : (IComponent)field.Property.GetValue(this, null);
				string key = part == null ? null : Converter.CastToString(part.PrimaryKey);
				if (key == "" || key == "0")
				{
					result += part.LoadByID();
				}
			}
			return result.IsSuccess ? base.Add() : result;
		}
		#endregion
	}

	/// <summary>
	/// The base of the links that make something a member of a filter group.
	/// </summary>
	public abstract class FilterGroupLink : GroupLink, IFilterGroupLink
	{
		public IFilterGroup FilterGroup
		{
			get { return Ref<IFilterGroup>(); }
			set { SetRef(value); }
		}
	}
	#endregion

	#region Links
	/// <summary>An application type in a work (AW) group.</summary>
	[Table("PROJAPPLTYPEGROUPLINK", Key = "LinkKey", Id = "FilterGroup,ApplicationType")]
	public class ApplTypeGroupLink : FilterGroupLink, IApplTypeGroupLink
	{
		public IApplicationType ApplicationType
		{
			get { return Ref<IApplicationType>(); }
			set { SetRef(value); }
		}
	}

	/// <summary>A work type in a work (AW) group.</summary>
	[Table("PROJWORKTYPEGROUPLINK", Key = "LinkKey", Id = "FilterGroup,WorkType")]
	public class WorkTypeGroupLink : FilterGroupLink, IWorkTypeGroupLink
	{
		public IWorkType WorkType
		{
			get { return Ref<IWorkType>(); }
			set { SetRef(value); }
		}
	}

	/// <summary>An occupancy type in a work-occupancy (WO) group.</summary>
	[Table("PROJOCCTYPEGROUPLINK", Key = "LinkKey", Id = "FilterGroup,OccupancyType")]
	public class OccupancyTypeGroupLink : FilterGroupLink, IOccupancyTypeGroupLink
	{
		public IOccupancyType OccupancyType
		{
			get { return Ref<IOccupancyType>(); }
			set { SetRef(value); }
		}
	}

	/// <summary>An inspection type in an inspection-result (IR) group.</summary>
	[Table("PROJINSPTYPEGROUPLINK", Key = "LinkKey", Id = "FilterGroup,InspectionType")]
	public class InspectionTypeGroupLink : FilterGroupLink, IInspectionTypeGroupLink
	{
		public IInspectionType InspectionType
		{
			get { return Ref<IInspectionType>(); }
			set { SetRef(value); }
		}
	}

	/// <summary>An inspection result in an inspection-result (IR) group.</summary>
	[Table("PROJINSPRESULTGROUPLINK", Key = "LinkKey", Id = "FilterGroup,InspectionResult")]
	public class InspectionResultGroupLink : FilterGroupLink, IInspectionResultGroupLink
	{
		public IInspectionResult InspectionResult
		{
			get { return Ref<IInspectionResult>(); }
			set { SetRef(value); }
		}
	}

	/// <summary>A review type in a review-result (RR) group.</summary>
	[Table("PROJREVTYPEGROUPLINK", Key = "LinkKey", Id = "FilterGroup,ReviewType")]
	public class ReviewTypeGroupLink : FilterGroupLink, IReviewTypeGroupLink
	{
		public IReviewType ReviewType
		{
			get { return Ref<IReviewType>(); }
			set { SetRef(value); }
		}
	}

	/// <summary>A review result in a review-result (RR) group.</summary>
	[Table("PROJREVRESULTGROUPLINK", Key = "LinkKey", Id = "FilterGroup,ReviewResult")]
	public class ReviewResultGroupLink : FilterGroupLink, IReviewResultGroupLink
	{
		public IReviewResult ReviewResult
		{
			get { return Ref<IReviewResult>(); }
			set { SetRef(value); }
		}
	}

	/// <summary>A work-occupancy (WO) group related to a work (AW) group.</summary>
	[Table("PROJAPPLWORKGROUPLINK", Key = "LinkKey", Id = "WorkOccGroup,ApplWorkGroup")]
	public class ApplWorkGroupLink : GroupLink, IApplWorkGroupLink
	{
		public IFilterGroup WorkOccGroup
		{
			get { return Ref<IFilterGroup>(); }
			set { SetRef(value); }
		}

		public IFilterGroup ApplWorkGroup
		{
			get { return Ref<IFilterGroup>(); }
			set { SetRef(value); }
		}
	}
	#endregion

	#region Collections
	public class ApplTypeGroupLinkCollection : ComponentCollection<ApplTypeGroupLink>, IApplTypeGroupLinkCollection
	{
		public int FilterGroup { get; set; }
	}

	public class WorkTypeGroupLinkCollection : ComponentCollection<WorkTypeGroupLink>, IWorkTypeGroupLinkCollection
	{
		public int FilterGroup { get; set; }
	}

	public class OccupancyTypeGroupLinkCollection : ComponentCollection<OccupancyTypeGroupLink>, IOccupancyTypeGroupLinkCollection
	{
		public int FilterGroup { get; set; }
	}

	public class InspectionTypeGroupLinkCollection : ComponentCollection<InspectionTypeGroupLink>, IInspectionTypeGroupLinkCollection
	{
		public int FilterGroup { get; set; }
	}

	public class InspectionResultGroupLinkCollection : ComponentCollection<InspectionResultGroupLink>, IInspectionResultGroupLinkCollection
	{
		public int FilterGroup { get; set; }
	}

	public class ReviewTypeGroupLinkCollection : ComponentCollection<ReviewTypeGroupLink>, IReviewTypeGroupLinkCollection
	{
		public int FilterGroup { get; set; }
	}

	public class ReviewResultGroupLinkCollection : ComponentCollection<ReviewResultGroupLink>, IReviewResultGroupLinkCollection
	{
		public int FilterGroup { get; set; }
	}

	public class ApplWorkGroupLinkCollection : ComponentCollection<ApplWorkGroupLink>, IApplWorkGroupLinkCollection
	{
		public int WorkOccGroup { get; set; }
	}
	#endregion
}
