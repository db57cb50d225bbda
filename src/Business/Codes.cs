using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.Project
{
	#region Interfaces
	/// <summary>
	/// A condition approval code.
	/// </summary>
	public interface IApprovalCode : IComponent
	{
		string Code { get; set; }
		string Description { get; set; }
		Result CheckInDatabase();
	}
	#endregion

	#region ApprovalCode
	/// <summary>
	/// A condition approval code.
	/// </summary>
	[Table("PROJAPPROVALCODE", Key = "Code")]
	public class ApprovalCode : Component, IApprovalCode
	{
		#region Properties
		public string Code { get; set; }
		public string Description { get; set; }
		#endregion

		#region Methods
		public Result CheckInDatabase()
		{
			return LoadByKey();
		}
		#endregion
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// An inspection result code.
	/// </summary>
	public interface IInspectionResult : IComponent
	{
		string Code { get; set; }
		string Description { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		Result CheckInDatabase();
	}

	public interface IInspectionResultCollection : IComponentCollection
	{
	}
	#endregion

	#region InspectionResult
	/// <summary>
	/// An inspection result code.
	/// </summary>
	[Table("PROJINSPRESULT", Key = "Code")]
	public class InspectionResult : Component, IInspectionResult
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
		#endregion
	}

	/// <summary>
	/// InspectionResult collection.
	/// </summary>
	public class InspectionResultCollection : ComponentCollection<InspectionResult>, IInspectionResultCollection
	{
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// A review result code.
	/// </summary>
	public interface IReviewResult : IComponent
	{
		string Code { get; set; }
		string Description { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		Result CheckInDatabase();
	}

	public interface IReviewResultCollection : IComponentCollection
	{
	}
	#endregion

	#region ReviewResult
	/// <summary>
	/// A review result code.
	/// </summary>
	[Table("PROJREVRESULT", Key = "Code")]
	public class ReviewResult : Component, IReviewResult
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
		#endregion
	}

	/// <summary>
	/// ReviewResult collection.
	/// </summary>
	public class ReviewResultCollection : ComponentCollection<ReviewResult>, IReviewResultCollection
	{
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// A contractor licence type.
	/// </summary>
	public interface IContractorLicenseType : IComponent
	{
		string Code { get; set; }
		string Description { get; set; }
		Result CheckInDatabase();
	}
	#endregion

	#region ContractorLicenseType
	/// <summary>
	/// A contractor licence type.
	/// </summary>
	[Table("PROJCONTRLICTYPE", Key = "Code")]
	public class ContractorLicenseType : Component, IContractorLicenseType
	{
		#region Properties
		public string Code { get; set; }
		public string Description { get; set; }
		#endregion

		#region Methods
		public Result CheckInDatabase()
		{
			return LoadByKey();
		}
		#endregion
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// A group of code violations.
	/// </summary>
	public interface ICodeViolationGroup : IComponent
	{
		int CodeViolationGroupKey { get; set; }
		string Code { get; set; }
		string Description { get; set; }
	}
	#endregion

	#region CodeViolationGroup
	/// <summary>
	/// A group of code violations.
	/// </summary>
	[Table("PROJCVGROUP", Key = "CodeViolationGroupKey", Id = "Code")]
	public class CodeViolationGroup : Component, ICodeViolationGroup
	{
		#region Properties
		public int CodeViolationGroupKey { get; set; }
		public string Code { get; set; }
		public string Description { get; set; }
		#endregion
	}
	#endregion
}
