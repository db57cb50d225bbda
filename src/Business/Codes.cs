using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.Project
{
	#region Code tables
	/// <summary>
	/// A code of a table of codes (its code is its key).
	/// </summary>
	public interface ICodeTable : IComponent
	{
		string Code { get; set; }
		string Description { get; set; }

		/// <summary>Succeeds when the code is stored (NoDataFound when it is not).</summary>
		Result CheckInDatabase();
	}

	/// <summary>A condition approval code.</summary>
	public interface IApprovalCode : ICodeTable
	{
	}

	/// <summary>A contractor licence type.</summary>
	public interface IContractorLicenseType : ICodeTable
	{
	}

	/// <summary>
	/// The base of the code tables.
	/// </summary>
	public abstract class CodeTable : Component, ICodeTable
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

	/// <summary>A condition approval code.</summary>
	[Table("PROJAPPROVALCODE", Key = "Code")]
	public class ApprovalCode : CodeTable, IApprovalCode
	{
	}

	/// <summary>A contractor licence type.</summary>
	[Table("PROJCONTRLICTYPE", Key = "Code")]
	public class ContractorLicenseType : CodeTable, IContractorLicenseType
	{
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
