using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.Project
{
	#region ActivityType
	/// <summary>
	/// What inspection, review and condition types share: a code within an application type, its
	/// dates, and the milestone and condition that add it on.
	/// </summary>
	public interface IActivityType : IComponent
	{
		string Code { get; set; }
		string Description { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		IApplicationType ApplicationType { get; set; }
		IApplicationProcessState AddOnProcessState { get; set; }
		IEventHandler AddOnConditionFormula { get; set; }
	}

	/// <summary>
	/// The base of the activity types: the properties they share.
	/// </summary>
	public abstract class ActivityType : Component, IActivityType
	{
		#region Properties
		public string Code { get; set; }
		public string Description { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		public IApplicationType ApplicationType
		{
			get { return Ref<IApplicationType>(); }
			set { SetRef(value); }
		}
		public IApplicationProcessState AddOnProcessState
		{
			get { return Ref<IApplicationProcessState>(); }
			set { SetRef(value); }
		}
		public IEventHandler AddOnConditionFormula
		{
			get { return Ref<IEventHandler>(); }
			set { SetRef(value); }
		}
		#endregion
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// An inspection type of an application type.
	/// </summary>
	public interface IInspectionType : IActivityType
	{
		int InspectionTypeKey { get; set; }
		IEventHandler MaximumInspectionFormula { get; set; }
		IEventHandler AssignmentGroupFormula { get; set; }
		IEventHandler ScheduleConditionFormula { get; set; }
		IFeeType MaximumInspectionFee { get; set; }
		IInspectionDetailTypeCollection InspectionDetailTypes { get; }
		string CheckCollectionConstraints();
		Result ValidateInspectionType();
	}

	public interface IInspectionTypeCollection : IComponentCollection
	{
		int ApplicationType { get; set; }
		int AddOnProcessState { get; set; }
		int MaximumInspectionFee { get; set; }
	}
	#endregion

	#region InspectionType
	/// <summary>
	/// An inspection type of an application type; its natural key is its code within its type.
	/// </summary>
	[Table("PROJINSPECTIONTYPE", Key = "InspectionTypeKey", Id = "Code,ApplicationType")]
	public class InspectionType : ActivityType, IInspectionType
	{
		#region Properties
		public int InspectionTypeKey { get; set; }
		public IEventHandler MaximumInspectionFormula
		{
			get { return Ref<IEventHandler>(); }
			set { SetRef(value); }
		}
		public IEventHandler AssignmentGroupFormula
		{
			get { return Ref<IEventHandler>(); }
			set { SetRef(value); }
		}
		public IEventHandler ScheduleConditionFormula
		{
			get { return Ref<IEventHandler>(); }
			set { SetRef(value); }
		}
		public IFeeType MaximumInspectionFee
		{
			get { return Ref<IFeeType>(); }
			set { SetRef(value); }
		}
		[Children("InspectionType")]
		public IInspectionDetailTypeCollection InspectionDetailTypes
		{
			get { return Children<IInspectionDetailTypeCollection>(); }
		}
		#endregion

		#region Methods
		/// <summary>Why the type may not be deleted: the status checks, fees, code violation groups or detail types that still refer to it; empty when none does.</summary>
		public string CheckCollectionConstraints()
		{
			return ActivityTypeRules.InUse("Inspection type " + Code, "InspectionType", InspectionTypeKey,
				ActivityTypeRules.Use("status checks", new ProcessStateInspectionStatusCheckCollection()),
				ActivityTypeRules.Use("fee types", new FeeInspectionTypeLinkCollection()),
				ActivityTypeRules.Use("code violation groups", new InspectionTypeCodeViolationGroupCollection()),
				ActivityTypeRules.Use("inspection detail types", new InspectionDetailTypeCollection()));
		}

		/// <summary>Loads the type its code names within its application type; NoDataFound when there is none in effect.</summary>
		public Result ValidateInspectionType()
		{
			return ActivityTypeRules.Validate(this);
		}

		/// <summary>Adds the type (a blank milestone or formula as the blank row); refused when its add-on milestone code names no milestone of its application type.</summary>
		public override Result Add()
		{
			return ActivityTypeRules.Save(base.Add, AddOnProcessState, ApplicationType, AddOnConditionFormula, MaximumInspectionFormula, AssignmentGroupFormula, ScheduleConditionFormula);
		}

		/// <summary>Updates the type; refused as Add is.</summary>
		public override Result Update()
		{
			return ActivityTypeRules.Save(base.Update, AddOnProcessState, ApplicationType, AddOnConditionFormula, MaximumInspectionFormula, AssignmentGroupFormula, ScheduleConditionFormula);
		}
		#endregion
	}

	/// <summary>
	/// Inspection types; filtered by the properties that are set.
	/// </summary>
	public class InspectionTypeCollection : ComponentCollection<InspectionType>, IInspectionTypeCollection
	{
		public int ApplicationType { get; set; }
		public int AddOnProcessState { get; set; }
		public int MaximumInspectionFee { get; set; }
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// A review type of an application type.
	/// </summary>
	public interface IReviewType : IActivityType
	{
		int ReviewTypeKey { get; set; }
		IEventHandler AssignmentGroupFormula { get; set; }
		IReviewDetailTypeCollection ReviewDetailTypes { get; }
		string CheckCollectionConstraints();
		Result ValidateReviewType();
	}

	public interface IReviewTypeCollection : IComponentCollection
	{
		int ApplicationType { get; set; }
		int AddOnProcessState { get; set; }
	}
	#endregion

	#region ReviewType
	/// <summary>
	/// A review type of an application type; its natural key is its code within its type.
	/// </summary>
	[Table("PROJREVIEWTYPE", Key = "ReviewTypeKey", Id = "Code,ApplicationType")]
	public class ReviewType : ActivityType, IReviewType
	{
		#region Properties
		public int ReviewTypeKey { get; set; }
		public IEventHandler AssignmentGroupFormula
		{
			get { return Ref<IEventHandler>(); }
			set { SetRef(value); }
		}
		[Children("ReviewType")]
		public IReviewDetailTypeCollection ReviewDetailTypes
		{
			get { return Children<IReviewDetailTypeCollection>(); }
		}
		#endregion

		#region Methods
		/// <summary>Why the type may not be deleted: the status checks, fees, code violation groups or detail types that still refer to it; empty when none does.</summary>
		public string CheckCollectionConstraints()
		{
			return ActivityTypeRules.InUse("Review type " + Code, "ReviewType", ReviewTypeKey,
				ActivityTypeRules.Use("status checks", new ProcessStateReviewStatusCheckCollection()),
				ActivityTypeRules.Use("fee types", new FeeReviewTypeLinkCollection()),
				ActivityTypeRules.Use("code violation groups", new ReviewTypeCodeViolationGroupCollection()),
				ActivityTypeRules.Use("review detail types", new ReviewDetailTypeCollection()));
		}

		/// <summary>Loads the type its code names within its application type; NoDataFound when there is none in effect.</summary>
		public Result ValidateReviewType()
		{
			return ActivityTypeRules.Validate(this);
		}

		/// <summary>Adds the type (a blank milestone or formula as the blank row); refused when its add-on milestone code names no milestone of its application type.</summary>
		public override Result Add()
		{
			return ActivityTypeRules.Save(base.Add, AddOnProcessState, ApplicationType, AddOnConditionFormula, AssignmentGroupFormula);
		}

		/// <summary>Updates the type; refused as Add is.</summary>
		public override Result Update()
		{
			return ActivityTypeRules.Save(base.Update, AddOnProcessState, ApplicationType, AddOnConditionFormula, AssignmentGroupFormula);
		}
		#endregion
	}

	/// <summary>
	/// Review types; filtered by the properties that are set.
	/// </summary>
	public class ReviewTypeCollection : ComponentCollection<ReviewType>, IReviewTypeCollection
	{
		public int ApplicationType { get; set; }
		public int AddOnProcessState { get; set; }
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// A condition type of an application type.
	/// </summary>
	public interface IConditionType : IActivityType
	{
		int ConditionTypeKey { get; set; }
		Result ValidateConditionType();
	}

	public interface IConditionTypeCollection : IComponentCollection
	{
		int ApplicationType { get; set; }
		int AddOnProcessState { get; set; }
	}
	#endregion

	#region ConditionType
	/// <summary>
	/// A condition type of an application type; its natural key is its code within its type.
	/// </summary>
	[Table("PROJCONDITIONTYPE", Key = "ConditionTypeKey", Id = "Code,ApplicationType")]
	public class ConditionType : ActivityType, IConditionType
	{
		#region Properties
		public int ConditionTypeKey { get; set; }
		#endregion

		#region Methods
		/// <summary>The event whose handlers are add-on condition formulas.</summary>
		public const string Event_AddOn = "AddOnCondition";
		/// <summary>The event whose handlers are maximum inspection formulas.</summary>
		public const string Event_MaximumInspection = "MaximumInspection";

		/// <summary>Loads the type its code names within its application type; NoDataFound when there is none in effect.</summary>
		public Result ValidateConditionType()
		{
			return ActivityTypeRules.Validate(this);
		}

		/// <summary>Adds the type (a blank milestone or formula as the blank row); refused when its add-on milestone code names no milestone of its application type.</summary>
		public override Result Add()
		{
			return ActivityTypeRules.Save(base.Add, AddOnProcessState, ApplicationType, AddOnConditionFormula);
		}

		/// <summary>Updates the type; refused as Add is.</summary>
		public override Result Update()
		{
			return ActivityTypeRules.Save(base.Update, AddOnProcessState, ApplicationType, AddOnConditionFormula);
		}
		#endregion
	}

	/// <summary>
	/// Condition types; filtered by the properties that are set.
	/// </summary>
	public class ConditionTypeCollection : ComponentCollection<ConditionType>, IConditionTypeCollection
	{
		public int ApplicationType { get; set; }
		public int AddOnProcessState { get; set; }
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// A project application (permit application) of an application type.
	/// </summary>
	public interface IProjectApplication : IComponent
	{
		int ProjectApplicationKey { get; set; }
		IApplicationType ApplicationType { get; set; }
	}

	public interface IProjectApplicationCollection : IComponentCollection
	{
		int ApplicationType { get; set; }
	}
	#endregion

	#region ProjectApplication
	/// <summary>
	/// A project application (permit application) of an application type.
	/// </summary>
	[Table("PROJAPPLICATION", Key = "ProjectApplicationKey")]
	public class ProjectApplication : Component, IProjectApplication
	{
		#region Properties
		public int ProjectApplicationKey { get; set; }
		public IApplicationType ApplicationType
		{
			get { return Ref<IApplicationType>(); }
			set { SetRef(value); }
		}
		#endregion
	}

	/// <summary>
	/// ProjectApplication collection.
	/// </summary>
	public class ProjectApplicationCollection : ComponentCollection<ProjectApplication>, IProjectApplicationCollection
	{
		public int ApplicationType { get; set; }
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// A condition placed on a project application.
	/// </summary>
	public interface ICondition : IComponent
	{
		int ConditionKey { get; set; }
		IConditionType ConditionType { get; set; }
	}

	public interface IConditionCollection : IComponentCollection
	{
		int ConditionType { get; set; }
	}
	#endregion

	#region Condition
	/// <summary>
	/// A condition placed on a project application.
	/// </summary>
	[Table("PROJCONDITION", Key = "ConditionKey")]
	public class Condition : Component, ICondition
	{
		#region Properties
		public int ConditionKey { get; set; }
		public IConditionType ConditionType
		{
			get { return Ref<IConditionType>(); }
			set { SetRef(value); }
		}
		#endregion
	}

	/// <summary>
	/// Condition collection.
	/// </summary>
	public class ConditionCollection : ComponentCollection<Condition>, IConditionCollection
	{
		public int ConditionType { get; set; }
	}
	#endregion

	#region ActivityTypeRules
	/// <summary>
	/// The rules inspection, review and condition types share.
	/// </summary>
	internal static class ActivityTypeRules
	{
		/// <summary>Saves a type (save is its base Add or Update): refused when its add-on milestone code names no
		/// milestone of its application type; a blank milestone or formula is stored as the blank row (key 1).</summary>
		public static Result Save(Func<Result> save, IApplicationProcessState milestone, IApplicationType applicationType, params IEventHandler[] formulas)
		{
			string code = (milestone.Code ?? "").Trim();
			if (code.Length > 0 && !milestone.IsLoaded)
			{
				return new Result(1, ResultSeverity.Error, "Milestone " + code + " is not a milestone of application type " + applicationType.ApplicationType + ".");
			}
			if (milestone.ProcessStateKey <= 0)
			{
				milestone.ProcessStateKey = Lookup.PROCESSSTATE_Blank_Key;
			}
			foreach (IEventHandler formula in formulas)
			{
				if (formula.HandlerKey <= 0)
				{
					formula.HandlerKey = Lookup.RULE_Blank_Key;
				}
			}
			return save();
		}

		/// <summary>Loads a type by its code within its application type; NoDataFound when there is none or it is not in effect.</summary>
		public static Result Validate(IComponent type)
		{
			Result result = type.LoadByID();
			return result.IsSuccess && !result.IsNoDataFound && !type.IsEffective ? Result.NoDataFound : result;
		}

		/// <summary>Records that may refer to a type, with what they are called in a refusal.</summary>
		public static KeyValuePair<string, IComponentCollection> Use(string name, IComponentCollection records)
		{
			return new KeyValuePair<string, IComponentCollection>(name, records);
		}

		/// <summary>The refusal to delete a type (subject) that records still refer to by their property; empty when none does.</summary>
		public static string InUse(string subject, string property, int key, params KeyValuePair<string, IComponentCollection>[] uses)
		{
			List<string> names = new List<string>();
			foreach (KeyValuePair<string, IComponentCollection> use in uses)
			{
				DBOperativeCollection where = new DBOperativeCollection();
				where.Add(new IDOperativeByCommonID("CDR.Project", property, ComparisonOperator.Equal, key));
				if (use.Value.Load(where).IsSuccess && use.Value.Count > 0)
				{
					names.Add(use.Key);
				}
			}
			return names.Count == 0 ? "" : subject + " is in use by " + string.Join(", ", names) + " and cannot be deleted.";
		}
	}
	#endregion
}
