// Stand-in for the framework's common CDR layer: its enums (product families, fee types and their uses, portal
// display levels, responsible account holders, constraints and their controls, account type configuration).
using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR
{
	#region Enums
	/// <summary>The product families of the CDR modules; Projects is the same as Project.</summary>
	public enum CDRProductFamily
	{
		None = 0,
		Project = 1,
		Projects = 1,
		AtCost = 2
	}

	/// <summary>The classes of library fee.</summary>
	public enum ApplicationFeeType
	{
		Standard = 0,
		AtCostTimesMaterial = 1,
		InitialDeposit = 2,
		AdditionalDeposit = 3
	}

	/// <summary>What an at-cost fee is charged for.</summary>
	public enum FeeTypeUsedFor
	{
		None = 0,
		Inspection = 1,
		Review = 2
	}

	/// <summary>How far the public portal shows an application type.</summary>
	public enum DPLevel
	{
		Hidden = 0,
		View = 1,
		Apply = 2
	}

	/// <summary>Who is responsible for an application's account.</summary>
	public enum CDRRespAccountHolder
	{
		None = 0,
		Applicant = 1,
		Owner = 2,
		Contractor = 3
	}

	/// <summary>How a field of an application is offered.</summary>
	public enum CDRConstraintsEnum
	{
		Default = 0,
		Available = 1,
		Required = 2,
		DisplayOnly = 3,
		NotPresent = 4
	}

	/// <summary>The kind of control a constraint governs.</summary>
	public enum CDRConstraintControlEnum
	{
		TextBox = 0,
		DropDown = 1,
		DateTime = 2,
		Panel = 3,
		Tab = 4,
		Label = 5
	}

	/// <summary>The account configurations of an application type.</summary>
	public enum CDRAccountTypeConfiguration
	{
		None = 0,
		VBFB = 1
	}
	#endregion
}
