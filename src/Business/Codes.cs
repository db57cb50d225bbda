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
