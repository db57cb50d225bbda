using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.Project
{
	#region Interfaces
	/// <summary>
	/// A constraint of an application type or milestone: how a field of an application is offered.
	/// </summary>
	public interface IConstraint : IComponent
	{
		int ConstraintKey { get; set; }
		string ConstraintName { get; set; }
		IApplicationType ApplicationTypeKey { get; set; }
		IApplicationProcessState Milestone { get; set; }
		CDRConstraintsEnum Setting { get; set; }
		CDRConstraintControlEnum ConstraintControlType { get; set; }
	}

	public interface IConstraintCollection : IComponentCollection
	{
		int ApplicationTypeKey { get; set; }
		int Milestone { get; set; }
	}
	#endregion

	#region Constraint
	/// <summary>
	/// A constraint of an application type or milestone: how a field of an application is offered.
	/// </summary>
	[Table("PROJCONSTRAINT", Key = "ConstraintKey")]
	public class Constraint : Component, IConstraint
	{
		#region Properties
		public int ConstraintKey { get; set; }
		public string ConstraintName { get; set; }
		public IApplicationType ApplicationTypeKey
		{
			get { return Ref<IApplicationType>(); }
			set { SetRef(value); }
		}
		public IApplicationProcessState Milestone
		{
			get { return Ref<IApplicationProcessState>(); }
			set { SetRef(value); }
		}
		public CDRConstraintsEnum Setting { get; set; }
		public CDRConstraintControlEnum ConstraintControlType { get; set; }
		#endregion
	}

	/// <summary>
	/// Constraints; filtered by the properties that are set.
	/// </summary>
	public class ConstraintCollection : ComponentCollection<Constraint>, IConstraintCollection
	{
		public int ApplicationTypeKey { get; set; }
		public int Milestone { get; set; }
	}
	#endregion
}
