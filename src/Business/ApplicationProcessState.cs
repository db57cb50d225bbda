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
		Result AddConstraints();
	}

	public interface IApplicationProcessStateCollection : IComponentCollection
	{
		int ApplicationType { get; set; }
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
		#endregion

		#region Methods
		public Result AddConstraints()
		{
			return Result.Success;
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
	/// Milestones; filtered by application type when ApplicationType is set.
	/// </summary>
	public class ApplicationProcessStateCollection : ComponentCollection<ApplicationProcessState>, IApplicationProcessStateCollection
	{
		public int ApplicationType { get; set; }

		/// <summary>Orders the milestones Load reads by a property (ascending).</summary>
		public void SetOrderBy(string property, OrderByDirection direction)
		{
			DefaultSort = new DBOperativeCollection();
			DefaultSort.Add(new IDOperativeByCommonID("CDR.Project", property));
		}
	}
	#endregion
}
