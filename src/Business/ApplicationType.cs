using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.Project
{
	#region Base interfaces
	/// <summary>
	/// An application type as other objects refer to it: its key and what belongs to it.
	/// </summary>
	public interface IApplicationTypeBase : IComponent
	{
		int ApplicationTypeKey { get; set; }
		DPLevel DynamicPORTALDisplayLevel { get; set; }
		IInspectionTypeCollection InspectionTypes { get; }
		IReviewTypeCollection ReviewTypes { get; }
		IConditionTypeCollection ConditionTypes { get; }
		IConstraintCollection Constraints { get; }
		IFeeTypeCollection FeeTypes { get; }
		ILicenseGroupCollection LicenseGroups { get; }
		IApplicationDetailTypeCollection ApplicationDetailTypes { get; }
		IApplicationProcessStateCollection ApplicationProcessStates { get; }
		IApplTypeGroupLinkCollection FilterGroupLinks { get; }
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// An application type: a kind of permit application.
	/// </summary>
	public interface IApplicationType : IApplicationTypeBase
	{
		string ApplicationType { get; set; }
		string Description { get; set; }
		string APNoPrefix { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		string StandardOperatingProcedure { get; set; }
		bool AutoFill { get; set; }
		bool UseEstimation { get; set; }
		int BillTypeKey { get; set; }
		CDRRespAccountHolder RespAccountHolder { get; set; }
		CDRAccountTypeConfiguration AccountTypeConfiguration { get; set; }
		IApplicationTypeCategory ApplicationTypeCategory { get; set; }
		IEventHandler ExpirationDateFormula { get; set; }
		IStatusCodeLinkCollection StatusCodes { get; }
		Result AddStatusCodes();
		Result AddConstraints();
		bool CheckInitialState(ref string initialCode);
		Result ValidateStatusCode(IProjectStatusCode statusCode);
		Result CloneApplicationType(CloningRule rule, ref IComponent clone);
	}

	public interface IApplicationTypeCollection : IComponentCollection
	{
		int ApplicationTypeCategory { get; set; }
	}
	#endregion

	#region ApplicationType
	/// <summary>
	/// An application type: a kind of permit application. Key 1 is the "none" row.
	/// </summary>
	[Table("PROJAPPLTYPE", Key = "ApplicationTypeKey", Id = "ApplicationType")]
	public class ApplicationType : Component, IApplicationType
	{
		#region Fields
		private string m_ApplicationType;
		#endregion

		#region Properties
		[Column("PROJAPPLTYPEKEY")]
		public int ApplicationTypeKey { get; set; }
		/// <summary>The type's name (its natural key).</summary>
		string IApplicationType.ApplicationType
		{
			get { return m_ApplicationType; }
			set { m_ApplicationType = value; }
		}
		public string Description { get; set; }
		public string APNoPrefix { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		public DPLevel DynamicPORTALDisplayLevel { get; set; }
		public string StandardOperatingProcedure { get; set; }
		public bool AutoFill { get; set; }
		public bool UseEstimation { get; set; }
		public int BillTypeKey { get; set; }
		public CDRRespAccountHolder RespAccountHolder { get; set; }
		public CDRAccountTypeConfiguration AccountTypeConfiguration { get; set; }
		public IApplicationTypeCategory ApplicationTypeCategory
		{
			get { return Ref<IApplicationTypeCategory>(); }
			set { SetRef(value); }
		}
		public IEventHandler ExpirationDateFormula
		{
			get { return Ref<IEventHandler>(); }
			set { SetRef(value); }
		}
		[Children("ApplicationType")]
		public IInspectionTypeCollection InspectionTypes
		{
			get { return Children<IInspectionTypeCollection>(); }
		}
		[Children("ApplicationType")]
		public IReviewTypeCollection ReviewTypes
		{
			get { return Children<IReviewTypeCollection>(); }
		}
		[Children("ApplicationType")]
		public IConditionTypeCollection ConditionTypes
		{
			get { return Children<IConditionTypeCollection>(); }
		}
		[Children("ApplicationTypeKey")]
		public IConstraintCollection Constraints
		{
			get { return Children<IConstraintCollection>(); }
		}
		[Children("ApplicationType")]
		public IFeeTypeCollection FeeTypes
		{
			get { return Children<IFeeTypeCollection>(); }
		}
		[Children("ApplicationType")]
		public ILicenseGroupCollection LicenseGroups
		{
			get { return Children<ILicenseGroupCollection>(); }
		}
		[Children("ApplicationType")]
		public IApplicationDetailTypeCollection ApplicationDetailTypes
		{
			get { return Children<IApplicationDetailTypeCollection>(); }
		}
		[Children("ApplicationType")]
		public IApplicationProcessStateCollection ApplicationProcessStates
		{
			get { return Children<IApplicationProcessStateCollection>(); }
		}
		[Children("ApplicationTypeKey")]
		public IStatusCodeLinkCollection StatusCodes
		{
			get { return Children<IStatusCodeLinkCollection>(); }
		}
		[Children("ApplicationType")]
		public IApplTypeGroupLinkCollection FilterGroupLinks
		{
			get { return Children<IApplTypeGroupLinkCollection>(); }
		}
		#endregion

		#region Methods
		public Result AddStatusCodes()
		{
			return Result.Success;
		}

		public Result AddConstraints()
		{
			return Result.Success;
		}

		/// <summary>True when one of the type's milestones is its initial milestone; its code goes to initialCode.</summary>
		public bool CheckInitialState(ref string initialCode)
		{
			foreach (IApplicationProcessState state in ApplicationProcessStates)
			{
				if (state.IsInitialProcessState)
				{
					initialCode = state.Code;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Checks that a status code (given by its code) is defined for the type, and makes the status
		/// code object the one defined; fails with a description when the type has no such code.
		/// </summary>
		public Result ValidateStatusCode(IProjectStatusCode statusCode)
		{
			foreach (IStatusCodeLink link in StatusCodes)
			{
				if (string.Equals(link.StatusCode.Code, statusCode.Code, StringComparison.OrdinalIgnoreCase))
				{
					statusCode.ProjectStatusCodeKey = link.StatusCode.ProjectStatusCodeKey;
					return statusCode.LoadByKey();
				}
			}
			return new Result(this, 2, ResultSeverity.Error, "Status code " + statusCode.Code + " is not defined for this application type.");
		}

		public Result CloneApplicationType(CloningRule rule, ref IComponent clone)
		{
			return Result.Success;
		}
		#endregion
	}

	/// <summary>
	/// Application types; filtered by category when ApplicationTypeCategory is set.
	/// </summary>
	public class ApplicationTypeCollection : ComponentCollection<ApplicationType>, IApplicationTypeCollection
	{
		public int ApplicationTypeCategory { get; set; }
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// A category of application types; categories form a tree under the root category (key 1).
	/// </summary>
	public interface IApplicationTypeCategory : IComponent
	{
		int ApplicationTypeCategoryKey { get; set; }
		string CategoryName { get; set; }
		IApplicationTypeCategory ParentCategory { get; set; }
	}

	public interface IApplicationTypeCategoryCollection : IComponentCollection
	{
		int ParentCategory { get; set; }
	}
	#endregion

	#region ApplicationTypeCategory
	/// <summary>
	/// A category of application types; categories form a tree under the root category (key 1).
	/// </summary>
	[Table("PROJAPPLTYPECAT", Key = "ApplicationTypeCategoryKey", Id = "CategoryName")]
	public class ApplicationTypeCategory : Component, IApplicationTypeCategory
	{
		#region Properties
		public int ApplicationTypeCategoryKey { get; set; }
		public string CategoryName { get; set; }
		public IApplicationTypeCategory ParentCategory
		{
			get { return Ref<IApplicationTypeCategory>(); }
			set { SetRef(value); }
		}
		#endregion
	}

	/// <summary>
	/// Categories; filtered by parent when ParentCategory is set.
	/// </summary>
	public class ApplicationTypeCategoryCollection : ComponentCollection<ApplicationTypeCategory>, IApplicationTypeCategoryCollection
	{
		public int ParentCategory { get; set; }
	}
	#endregion
}
