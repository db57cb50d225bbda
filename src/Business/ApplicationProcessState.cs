using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.Project
{
	#region Base interfaces
	/// <summary>
	/// The application type a milestone belongs to.
	/// </summary>
	public interface IApplicationProcessStateBase : IComponent
	{
		IApplicationType ApplicationType { get; set; }
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// A milestone (process state) of an application type.
	/// </summary>
	public interface IApplicationProcessState : IApplicationProcessStateBase
	{
		int ProcessStateKey { get; set; }
		string Code { get; set; }
		string Description { get; set; }
		IProjectStatusCode ProjectApplicationStatus { get; set; }
		bool IsInitialProcessState { get; set; }
		bool IsCompletedProcessState { get; set; }
		IApplicationProcessState DefaultNextState { get; set; }
		IEventHandler NextStateFormula { get; set; }
		int DisplayOrder { get; set; }
		string AddedBy { get; set; }
		DateTime AddedDateTime { get; set; }
		DateTime ExpireDate { get; set; }
		IProcessStateStatusCheckCollection ProcessStateStatusChecks { get; }
		IInspectionTypeCollection InspectionTypes { get; }
		IReviewTypeCollection ReviewTypes { get; }
		IConstraintCollection Constraints { get; }
		IApplicationProcessStateCollection ApplicationTypeProcessStates { get; }
		Result AddConstraints();
	}

	public interface IApplicationProcessStateCollection : IComponentCollection
	{
		int ApplicationType { get; set; }
		string Code { get; set; }
		void SetOrderBy(string property, OrderByDirection direction);
	}
	#endregion

	#region ApplicationProcessState
	/// <summary>
	/// A milestone (process state) of an application type; its natural key is its code within its type. Key 1 is the blank milestone.
	/// </summary>
	[Table("PROJPROCESSSTATE", Key = "ProcessStateKey", Id = "Code,ApplicationType")]
	public class ApplicationProcessState : Component, IApplicationProcessState
	{
		#region Properties
		public int ProcessStateKey { get; set; }
		public string Code { get; set; }
		public string Description { get; set; }
		public IApplicationType ApplicationType
		{
			get { return Ref<IApplicationType>(); }
			set { SetRef(value); }
		}
		public IProjectStatusCode ProjectApplicationStatus
		{
			get { return Ref<IProjectStatusCode>(); }
			set { SetRef(value); }
		}
		public bool IsInitialProcessState { get; set; }
		public bool IsCompletedProcessState { get; set; }
		public IApplicationProcessState DefaultNextState
		{
			get { return Ref<IApplicationProcessState>(); }
			set { SetRef(value); }
		}
		public IEventHandler NextStateFormula
		{
			get { return Ref<IEventHandler>(); }
			set { SetRef(value); }
		}
		public int DisplayOrder { get; set; }
		public string AddedBy { get; set; }
		public DateTime AddedDateTime { get; set; }
		public DateTime ExpireDate { get; set; }
		[Children("ProcessState")]
		public IProcessStateStatusCheckCollection ProcessStateStatusChecks
		{
			get { return Children<IProcessStateStatusCheckCollection>(); }
		}
		[Children("AddOnProcessState")]
		public IInspectionTypeCollection InspectionTypes
		{
			get { return Children<IInspectionTypeCollection>(); }
		}
		[Children("AddOnProcessState")]
		public IReviewTypeCollection ReviewTypes
		{
			get { return Children<IReviewTypeCollection>(); }
		}
		[Children("Milestone")]
		public IConstraintCollection Constraints
		{
			get { return Children<IConstraintCollection>(); }
		}

		/// <summary>The same milestone (by code) in the other application types it is attached to; read afresh on each use.</summary>
		[NotStored]
		public IApplicationProcessStateCollection ApplicationTypeProcessStates
		{
			get
			{
				ApplicationProcessStateCollection states = new ApplicationProcessStateCollection { UserInfo = UserInfo };
				if (!string.IsNullOrWhiteSpace(Code))
				{
					states.Code = Code;
					states.Load();
					states.RemoveByKey(ProcessStateKey);
				}
				return states;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Gives the milestone its own constraints: a copy of each constraint its application type has
		/// (milestone 1), stored with application type 1 as the milestone's constraints are read. Call
		/// before Add with ProcessCollectionsRecursively set; Add stores them.
		/// </summary>
		public Result AddConstraints()
		{
			ConstraintCollection typeConstraints = new ConstraintCollection { UserInfo = UserInfo };
			typeConstraints.ApplicationTypeKey = ApplicationType.ApplicationTypeKey;
			typeConstraints.Milestone = Lookup.PROCESSSTATE_Blank_Key;
			Result result = typeConstraints.Load();
			foreach (Constraint typeConstraint in typeConstraints)
			{
				Constraint constraint = new Constraint { UserInfo = UserInfo };
				constraint.ConstraintName = typeConstraint.ConstraintName;
				constraint.ApplicationTypeKey.ApplicationTypeKey = 1;
				constraint.Setting = typeConstraint.Setting;
				constraint.ConstraintControlType = typeConstraint.ConstraintControlType;
				result += Constraints.Add(constraint);
			}
			return result.IsSuccess ? Result.Success : result;
		}

		/// <summary>
		/// Deletes the milestone with its status checks and constraints. A milestone that another
		/// milestone names as its default next milestone is kept (code 6012).
		/// </summary>
		public override Result Delete()
		{
			ApplicationProcessStateCollection referring = new ApplicationProcessStateCollection { UserInfo = UserInfo };
			DBOperativeCollection where = new DBOperativeCollection();
			where.Add(new IDOperativeByCommonID("CDR.Project", "ApplicationProcessState.DefaultNextState", ComparisonOperator.Equal, ProcessStateKey));
			referring.Load(where);
			if (referring.Count > 0)
			{
				return new Result(this, 6012, ResultSeverity.Error, "Milestone " + Code + " is the default next milestone of " + referring[0].Code + ".");
			}
			Result result = Result.Success;
			foreach (ProcessStateStatusCheck check in ProcessStateStatusChecks)
			{
				result += check.Delete();
			}
			result += Constraints.Delete();
			return result.IsSuccess ? base.Delete() : result;
		}

		/// <summary>Loads the milestone its code names within its application type (the grids name add-on milestones by
		/// code); without a code, by the values that are set.</summary>
		public override Result Load()
		{
			return string.IsNullOrEmpty(Code) || Code.Trim().Length == 0 ? base.Load() : LoadByID();
		}
		#endregion
	}

	/// <summary>
	/// Milestones; filtered by application type and by code when these are set.
	/// </summary>
	public class ApplicationProcessStateCollection : ComponentCollection<ApplicationProcessState>, IApplicationProcessStateCollection
	{
		public int ApplicationType { get; set; }
		public string Code { get; set; }

		/// <summary>Orders the milestones Load reads by a property (ascending).</summary>
		public void SetOrderBy(string property, OrderByDirection direction)
		{
			DefaultSort = new DBOperativeCollection();
			DefaultSort.Add(new IDOperativeByCommonID("CDR.Project", property));
		}
	}
	#endregion
}
