using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR.Project
{
	#region Enums
	/// <summary>
	/// The kinds of filter group. The manager saves a group with a *Group value; the code popup
	/// looks groups up by the kind of code they filter. Each such pair shares its value.
	/// </summary>
	public enum CDRFilterCodeGroupType
	{
		Unknown = 0,
		/// <summary>AW: application types and the work types they allow.</summary>
		ApplTypeAndWorkTypeGroup = 1,
		WorkType = 1,
		/// <summary>WO: work groups and the occupancy types they allow.</summary>
		WorkTypeOccTypeGroup = 2,
		OccupancyType = 2,
		/// <summary>IR: inspection types and the results they allow.</summary>
		InspectionTypeAndResultGroup = 3,
		InspectionResult = 3,
		/// <summary>RR: review types and the results they allow.</summary>
		ReviewTypeAndResultGroup = 4,
		ReviewResult = 4,
		/// <summary>Occupancy types for an application type (no group of its own).</summary>
		OccupantLoadType = 5
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// A filter group: a named set of members (types and codes) of one kind of group.
	/// </summary>
	public interface IFilterGroup : IComponent
	{
		int FilterGroupKey { get; set; }

		/// <summary>The group's name (its natural key).</summary>
		string Name { get; set; }

		/// <summary>True when the group allows every code of its kind.</summary>
		bool ShowAllCode { get; set; }
		CDRFilterCodeGroupType GroupType { get; set; }

		/// <summary>The work groups this (work-occupancy) group is related to.</summary>
		ApplWorkGroupLinkCollection ApplWorkRelationships { get; }

		/// <summary>The work-occupancy groups related to this (work) group.</summary>
		ApplWorkGroupLinkCollection WorkOccRelationships { get; }
	}

	public interface IFilterGroupCollection : IComponentCollection
	{
	}
	#endregion

	#region FilterGroup
	/// <summary>
	/// A filter group; its natural key is its name. Deleting it deletes its member links.
	/// </summary>
	[Table("PROJFILTERGROUP", Key = "FilterGroupKey", Id = "Name")]
	public class FilterGroup : Component, IFilterGroup
	{
		#region Properties
		public int FilterGroupKey { get; set; }
		public string Name { get; set; }
		public bool ShowAllCode { get; set; }
		public CDRFilterCodeGroupType GroupType { get; set; }
		#endregion

		#region Members
		[Children("FilterGroup")]
		public ApplTypeGroupLinkCollection ApplicationTypeLinks
		{
			get { return Children<ApplTypeGroupLinkCollection>(); }
		}

		[Children("FilterGroup")]
		public WorkTypeGroupLinkCollection WorkTypeLinks
		{
			get { return Children<WorkTypeGroupLinkCollection>(); }
		}

		[Children("FilterGroup")]
		public OccupancyTypeGroupLinkCollection OccupancyTypeLinks
		{
			get { return Children<OccupancyTypeGroupLinkCollection>(); }
		}

		[Children("FilterGroup")]
		public InspectionTypeGroupLinkCollection InspectionTypeLinks
		{
			get { return Children<InspectionTypeGroupLinkCollection>(); }
		}

		[Children("FilterGroup")]
		public InspectionResultGroupLinkCollection InspectionResultLinks
		{
			get { return Children<InspectionResultGroupLinkCollection>(); }
		}

		[Children("FilterGroup")]
		public ReviewTypeGroupLinkCollection ReviewTypeLinks
		{
			get { return Children<ReviewTypeGroupLinkCollection>(); }
		}

		[Children("FilterGroup")]
		public ReviewResultGroupLinkCollection ReviewResultLinks
		{
			get { return Children<ReviewResultGroupLinkCollection>(); }
		}

		[Children("WorkOccGroup")]
		public ApplWorkGroupLinkCollection ApplWorkRelationships
		{
			get { return Children<ApplWorkGroupLinkCollection>(); }
		}

		[Children("ApplWorkGroup")]
		public ApplWorkGroupLinkCollection WorkOccRelationships
		{
			get { return Children<ApplWorkGroupLinkCollection>(); }
		}
		#endregion

		#region Methods
		/// <summary>Deletes the group's member links, then the group (its relationships are the caller's to check).</summary>
		public override Result Delete()
		{
			Result result = ApplicationTypeLinks.Delete() + WorkTypeLinks.Delete() + OccupancyTypeLinks.Delete() + InspectionTypeLinks.Delete()
				+ InspectionResultLinks.Delete() + ReviewTypeLinks.Delete() + ReviewResultLinks.Delete();
			return result.IsSuccess ? base.Delete() : result;
		}
		#endregion
	}

	/// <summary>
	/// Filter groups.
	/// </summary>
	public class FilterGroupCollection : ComponentCollection<FilterGroup>, IFilterGroupCollection
	{
	}
	#endregion
}
