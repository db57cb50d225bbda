using System;

namespace Welririx.CDR.Project
{
	#region Pages and modes
	/// <summary>The page of the process manager a dialog serves.</summary>
	public enum ApplicationCurrentPage
	{
		ApplicationType,
		Category
	}

	/// <summary>Whether a dialog adds or updates.</summary>
	public enum ApplicationPageMode
	{
		Add,
		Update
	}

	/// <summary>What a detail types node of the tree hangs under; AppTypeNode is the same value as ApplicationTypeNode.</summary>
	public enum DetailsParentNodeType
	{
		ApplicationTypeNode = 0,
		AppTypeNode = 0,
		ProcessStateNode = 1
	}
	#endregion

	#region Status checks
	/// <summary>The kinds of status check of a milestone.</summary>
	public enum ProjectProcessStateCheckType
	{
		CheckNone = 0,
		CheckConditionConditional = 1,
		CheckConditionNotApproved = 2,
		CheckFee = 3,
		CheckInspection = 4,
		CheckReview = 5,
		CheckContractorLicense = 6,
		CheckConditionOpenCase = 7,
		CheckFormula = 8,
		CodeEnforcementCaseStatus = 9
	}

	/// <summary>The classes of condition check, as their numbers.</summary>
	public enum CheckType
	{
		StatusConditionClass = 1,
		StatusConditionTypeAndApprovalClass = 2
	}

	/// <summary>The status a fee must have for a fee status check.</summary>
	public enum FeeStatus
	{
		None = 0,
		Assessed = 1,
		Paid = 2,
		Waived = 3
	}

	/// <summary>Keys of the milestones an application type always has: 1, the state of the type itself.</summary>
	public enum AppProcessStateKeys
	{
		AppliedState = 1
	}

	/// <summary>The milestone key that stands for the application type itself.</summary>
	public enum ProcessState
	{
		AppTypes = 1
	}
	#endregion

	#region Constants
	/// <summary>
	/// Names shared by the module.
	/// </summary>
	public static class ProjCommon
	{
		/// <summary>The business object whose events the module's formulas handle.</summary>
		public const string cApplicationComponent = "Welririx.CDR.Project.ProjectApplication";
	}

	/// <summary>
	/// Keys of the blank rows lookups fall back to.
	/// </summary>
	public static class Lookup
	{
		public const int RULE_Blank_Key = 1;
		public const int PROCESSSTATE_Blank_Key = 1;
	}
	#endregion
}
