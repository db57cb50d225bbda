/*
 * Stores the status checks of an application milestone and five kinds of requirement that each
 * check owns: a condition with an approval code, a fee in a fee status, an inspection or review
 * with a result, and a case status string. Each requirement item points back to its check through
 * a ProcessStateStatusCheck reference. The check reaches each kind through a Children collection
 * named after that reference. Deleting a check deletes all five requirement collections first. The
 * check itself is deleted only when every one of those deletions succeeds.
 */
using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.Project
{
	#region Interfaces
	/// <summary>
	/// A status check of a milestone: what must hold before an application leaves it.
	/// </summary>
	public interface IProcessStateStatusCheck : IComponent
	{
		int ProcessStateStatusCheckKey { get; set; }
		IApplicationProcessState ProcessState { get; set; }
		ProjectProcessStateCheckType CheckType { get; set; }
		IEventHandler CheckFormula { get; set; }
		string AddedBy { get; set; }
		DateTime AddedDateTime { get; set; }
		/// <summary>
		/// These are get-only because the check owns its requirement collections, and its Delete
		/// removes every one of them before the check itself.
		/// </summary>
		IProcessStateConditionStatusCheckCollection ProcessStateConditionStatusChecks { get; }
		IProcessStateFeeStatusCheckCollection ProcessStateFeeStatusChecks { get; }
		IProcessStateInspectionStatusCheckCollection ProcessStateInspStatusChecks { get; }
		IProcessStateReviewStatusCheckCollection ProcessStateReviewStatusChecks { get; }
		IProcessStateCaseStatusCheckCollection ProcessStateCaseStatusCheck { get; }
	}

	public interface IProcessStateStatusCheckCollection : IComponentCollection
	{
		/// <summary>
		/// This holds the milestone's integer key and is named as the ProcessState reference on
		/// each item, as the group-link collections hold a FilterGroup key that chooses which rows
		/// Load takes.
		/// </summary>
		int ProcessState { get; set; }
	}
	#endregion

	#region ProcessStateStatusCheck
	/// <summary>
	/// A status check of a milestone: what must hold before an application leaves it.
	/// </summary>
	[Table("PROJPSSTATUSCHECK", Key = "ProcessStateStatusCheckKey")]
	public class ProcessStateStatusCheck : Component, IProcessStateStatusCheck
	{
		#region Properties
		public int ProcessStateStatusCheckKey { get; set; }

		/// <summary>The milestone the check belongs to; read from the store when only its key has been set.</summary>
		public IApplicationProcessState ProcessState
		{
			// The getter returns the referenced milestone. It reads the milestone from the store
			// only when the reference holds a key but has not been loaded.
			get
			{
				IApplicationProcessState state = Ref<IApplicationProcessState>();
				// Suppose a check's milestone carries ProcessStateKey 12 and nothing else: the
				// first read fills it through LoadByKey. A key of 0 or below, as on a milestone
				// not yet stored, skips the load and returns the bare reference. When IsLoaded is
				// already true, no further read is made.
				if (!state.IsLoaded && state.ProcessStateKey > 0)
				{
					// The Result of LoadByKey is dropped, so the caller gets the reference back
					// whether or not the load found the milestone.
					state.LoadByKey();
				}
				return state;
			}
			set { SetRef(value); }
		}
		public ProjectProcessStateCheckType CheckType { get; set; }
		public IEventHandler CheckFormula
		{
			get { return Ref<IEventHandler>(); }
			set { SetRef(value); }
		}
		public string AddedBy { get; set; }
		public DateTime AddedDateTime { get; set; }
		/// <summary>
		/// The Children name is the back-reference property that each requirement class declares
		/// (ProcessStateStatusCheck), so each collection holds the items that point at this check.
		/// </summary>
		[Children("ProcessStateStatusCheck")]
		public IProcessStateConditionStatusCheckCollection ProcessStateConditionStatusChecks
		{
			get { return Children<IProcessStateConditionStatusCheckCollection>(); }
		}
		[Children("ProcessStateStatusCheck")]
		public IProcessStateFeeStatusCheckCollection ProcessStateFeeStatusChecks
		{
			get { return Children<IProcessStateFeeStatusCheckCollection>(); }
		}
		[Children("ProcessStateStatusCheck")]
		public IProcessStateInspectionStatusCheckCollection ProcessStateInspStatusChecks
		{
			get { return Children<IProcessStateInspectionStatusCheckCollection>(); }
		}
		[Children("ProcessStateStatusCheck")]
		public IProcessStateReviewStatusCheckCollection ProcessStateReviewStatusChecks
		{
			get { return Children<IProcessStateReviewStatusCheckCollection>(); }
		}
		[Children("ProcessStateStatusCheck")]
		public IProcessStateCaseStatusCheckCollection ProcessStateCaseStatusCheck
		{
			get { return Children<IProcessStateCaseStatusCheckCollection>(); }
		}
		#endregion

		#region Methods
		/// <summary>Deletes the check with the conditions, fees, inspections, reviews and case statuses it requires.</summary>
		public override Result Delete()
		{
			// Children are deleted before the check so that no requirement item is left referring
			// to a removed check. Because the results are combined with +=, all five deletions run
			// even when an earlier one fails.
			Result result = ProcessStateConditionStatusChecks.Delete();
			result += ProcessStateFeeStatusChecks.Delete();
			result += ProcessStateInspStatusChecks.Delete();
			result += ProcessStateReviewStatusChecks.Delete();
			result += ProcessStateCaseStatusCheck.Delete();
			// Any failure among the five keeps the check and returns the combined result. For
			// example, if the fee deletion fails, the inspection, review and case deletions still
			// run, but base.Delete is never called.
			return result.IsSuccess ? base.Delete() : result;
		}
		#endregion
	}

	/// <summary>
	/// ProcessStateStatusCheck collection.
	/// </summary>
	public class ProcessStateStatusCheckCollection : ComponentCollection<ProcessStateStatusCheck>, IProcessStateStatusCheckCollection
	{
		/// <summary>
		/// This is the milestone's key, paired with the ProcessState reference of the items.
		/// </summary>
		public int ProcessState { get; set; }
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// A condition a status check requires (approved or not approved).
	/// </summary>
	public interface IProcessStateConditionStatusCheck : IComponent
	{
		int ProcessStateConditionStatusCheckKey { get; set; }
		IProcessStateStatusCheck ProcessStateStatusCheck { get; set; }
		IConditionType ConditionType { get; set; }
		IApprovalCode ApprovalCode { get; set; }
	}

	public interface IProcessStateConditionStatusCheckCollection : IComponentCollection
	{
		/// <summary>
		/// These are two keys, for the owning check and for the condition type, each named after
		/// the matching reference on ProcessStateConditionStatusCheck.
		/// </summary>
		int ProcessStateStatusCheck { get; set; }
		int ConditionType { get; set; }
	}
	#endregion

	#region ProcessStateConditionStatusCheck
	/// <summary>
	/// A condition a status check requires (approved or not approved).
	/// </summary>
	[Table("PROJPSCONDCHECK", Key = "ProcessStateConditionStatusCheckKey")]
	public class ProcessStateConditionStatusCheck : Component, IProcessStateConditionStatusCheck
	{
		#region Properties
		public int ProcessStateConditionStatusCheckKey { get; set; }
		/// <summary>
		/// The owning check is set through SetRef, so it is this reference that ties the item to
		/// its check's ProcessStateConditionStatusChecks collection and to that check's Delete.
		/// </summary>
		public IProcessStateStatusCheck ProcessStateStatusCheck
		{
			get { return Ref<IProcessStateStatusCheck>(); }
			set { SetRef(value); }
		}
		public IConditionType ConditionType
		{
			get { return Ref<IConditionType>(); }
			set { SetRef(value); }
		}
		public IApprovalCode ApprovalCode
		{
			get { return Ref<IApprovalCode>(); }
			set { SetRef(value); }
		}
		#endregion
	}

	/// <summary>
	/// ProcessStateConditionStatusCheck collection.
	/// </summary>
	public class ProcessStateConditionStatusCheckCollection : ComponentCollection<ProcessStateConditionStatusCheck>, IProcessStateConditionStatusCheckCollection
	{
		public int ProcessStateStatusCheck { get; set; }
		public int ConditionType { get; set; }
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// A fee a status check requires in a status.
	/// </summary>
	public interface IProcessStateFeeStatusCheck : IComponent
	{
		int ProcessStateFeeStatusCheckKey { get; set; }
		IProcessStateStatusCheck ProcessStateStatusCheck { get; set; }
		IFeeType FeeType { get; set; }
		/// <summary>
		/// FeeStatus is held as a plain value rather than through Ref and SetRef, so reading the
		/// check needs no lookup for it.
		/// </summary>
		FeeStatus FeeStatus { get; set; }
	}

	public interface IProcessStateFeeStatusCheckCollection : IComponentCollection
	{
		/// <summary>
		/// These are keys of the owning check and of the fee type, parallel to the condition
		/// collection's pair.
		/// </summary>
		int ProcessStateStatusCheck { get; set; }
		int FeeType { get; set; }
	}
	#endregion

	#region ProcessStateFeeStatusCheck
	/// <summary>
	/// A fee a status check requires in a status.
	/// </summary>
	[Table("PROJPSFEECHECK", Key = "ProcessStateFeeStatusCheckKey")]
	public class ProcessStateFeeStatusCheck : Component, IProcessStateFeeStatusCheck
	{
		#region Properties
		public int ProcessStateFeeStatusCheckKey { get; set; }
		public IProcessStateStatusCheck ProcessStateStatusCheck
		{
			get { return Ref<IProcessStateStatusCheck>(); }
			set { SetRef(value); }
		}
		public IFeeType FeeType
		{
			get { return Ref<IFeeType>(); }
			set { SetRef(value); }
		}
		public FeeStatus FeeStatus { get; set; }
		#endregion
	}

	/// <summary>
	/// ProcessStateFeeStatusCheck collection.
	/// </summary>
	public class ProcessStateFeeStatusCheckCollection : ComponentCollection<ProcessStateFeeStatusCheck>, IProcessStateFeeStatusCheckCollection
	{
		public int ProcessStateStatusCheck { get; set; }
		public int FeeType { get; set; }
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// An inspection a status check requires with a result.
	/// </summary>
	public interface IProcessStateInspectionStatusCheck : IComponent
	{
		int ProcessStateInspectionStatusCheckKey { get; set; }
		IProcessStateStatusCheck ProcessStateStatusCheck { get; set; }
		IInspectionType InspectionType { get; set; }
		/// <summary>
		/// InspectionResult is a filter code whose key is its Code string, unlike the integer keys
		/// of the check tables.
		/// </summary>
		IInspectionResult InspectionResult { get; set; }
	}

	public interface IProcessStateInspectionStatusCheckCollection : IComponentCollection
	{
		/// <summary>
		/// This collection has only the owning check's key; unlike the condition and fee
		/// collections, it has no second key.
		/// </summary>
		int ProcessStateStatusCheck { get; set; }
	}
	#endregion

	#region ProcessStateInspectionStatusCheck
	/// <summary>
	/// An inspection a status check requires with a result.
	/// </summary>
	[Table("PROJPSINSPCHECK", Key = "ProcessStateInspectionStatusCheckKey")]
	public class ProcessStateInspectionStatusCheck : Component, IProcessStateInspectionStatusCheck
	{
		#region Properties
		public int ProcessStateInspectionStatusCheckKey { get; set; }
		/// <summary>
		/// This back-reference is what the Children("ProcessStateStatusCheck") collection on the
		/// check is bound to.
		/// </summary>
		public IProcessStateStatusCheck ProcessStateStatusCheck
		{
			get { return Ref<IProcessStateStatusCheck>(); }
			set { SetRef(value); }
		}
		public IInspectionType InspectionType
		{
			get { return Ref<IInspectionType>(); }
			set { SetRef(value); }
		}
		public IInspectionResult InspectionResult
		{
			get { return Ref<IInspectionResult>(); }
			set { SetRef(value); }
		}
		#endregion
	}

	/// <summary>
	/// ProcessStateInspectionStatusCheck collection.
	/// </summary>
	public class ProcessStateInspectionStatusCheckCollection : ComponentCollection<ProcessStateInspectionStatusCheck>, IProcessStateInspectionStatusCheckCollection
	{
		public int ProcessStateStatusCheck { get; set; }
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// A review a status check requires with a result.
	/// </summary>
	public interface IProcessStateReviewStatusCheck : IComponent
	{
		int ProcessStateReviewStatusCheckKey { get; set; }
		IProcessStateStatusCheck ProcessStateStatusCheck { get; set; }
		IReviewType ReviewType { get; set; }
		/// <summary>
		/// ReviewResult is a filter code keyed by its Code string, like InspectionResult on the
		/// inspection check.
		/// </summary>
		IReviewResult ReviewResult { get; set; }
	}

	public interface IProcessStateReviewStatusCheckCollection : IComponentCollection
	{
		/// <summary>
		/// This collection has only the owning check's key, as on the inspection collection.
		/// </summary>
		int ProcessStateStatusCheck { get; set; }
	}
	#endregion

	#region ProcessStateReviewStatusCheck
	/// <summary>
	/// A review a status check requires with a result.
	/// </summary>
	[Table("PROJPSREVCHECK", Key = "ProcessStateReviewStatusCheckKey")]
	public class ProcessStateReviewStatusCheck : Component, IProcessStateReviewStatusCheck
	{
		#region Properties
		public int ProcessStateReviewStatusCheckKey { get; set; }
		/// <summary>
		/// This back-reference binds the item to its check's ProcessStateReviewStatusChecks
		/// collection, which the check's Delete clears.
		/// </summary>
		public IProcessStateStatusCheck ProcessStateStatusCheck
		{
			get { return Ref<IProcessStateStatusCheck>(); }
			set { SetRef(value); }
		}
		public IReviewType ReviewType
		{
			get { return Ref<IReviewType>(); }
			set { SetRef(value); }
		}
		public IReviewResult ReviewResult
		{
			get { return Ref<IReviewResult>(); }
			set { SetRef(value); }
		}
		#endregion
	}

	/// <summary>
	/// ProcessStateReviewStatusCheck collection.
	/// </summary>
	public class ProcessStateReviewStatusCheckCollection : ComponentCollection<ProcessStateReviewStatusCheck>, IProcessStateReviewStatusCheckCollection
	{
		public int ProcessStateStatusCheck { get; set; }
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// A code enforcement case status a status check requires.
	/// </summary>
	public interface IProcessStateCaseStatusCheck : IComponent
	{
		int ProcessStateCaseStatusCheckKey { get; set; }
		IProcessStateStatusCheck ProcessStateStatusCheck { get; set; }
		/// <summary>
		/// CaseInfoStatus is a string held directly rather than a reference to another component,
		/// so neither loading nor deleting the check looks anything up for it.
		/// </summary>
		string CaseInfoStatus { get; set; }
	}

	public interface IProcessStateCaseStatusCheckCollection : IComponentCollection
	{
		int ProcessStateStatusCheck { get; set; }
	}
	#endregion

	#region ProcessStateCaseStatusCheck
	/// <summary>
	/// A code enforcement case status a status check requires.
	/// </summary>
	[Table("PROJPSCASECHECK", Key = "ProcessStateCaseStatusCheckKey")]
	public class ProcessStateCaseStatusCheck : Component, IProcessStateCaseStatusCheck
	{
		#region Properties
		public int ProcessStateCaseStatusCheckKey { get; set; }
		/// <summary>
		/// This back-reference lets the check's ProcessStateCaseStatusCheck collection find this
		/// item, despite that collection's singular name.
		/// </summary>
		public IProcessStateStatusCheck ProcessStateStatusCheck
		{
			get { return Ref<IProcessStateStatusCheck>(); }
			set { SetRef(value); }
		}
		public string CaseInfoStatus { get; set; }
		#endregion
	}

	/// <summary>
	/// ProcessStateCaseStatusCheck collection.
	/// </summary>
	public class ProcessStateCaseStatusCheckCollection : ComponentCollection<ProcessStateCaseStatusCheck>, IProcessStateCaseStatusCheckCollection
	{
		/// <summary>
		/// This is the owning check's key, named after the ProcessStateStatusCheck reference on
		/// each case status item.
		/// </summary>
		public int ProcessStateStatusCheck { get; set; }
	}
	#endregion
}
