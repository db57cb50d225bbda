using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.Project
{
	#region Interfaces
	/// <summary>
	/// An inspection type of an application type.
	/// </summary>
	public interface IInspectionType : IComponent
	{
		int InspectionTypeKey { get; set; }
		string Code { get; set; }
		string Description { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		IApplicationType ApplicationType { get; set; }
		IApplicationProcessState AddOnProcessState { get; set; }
		IEventHandler AddOnConditionFormula { get; set; }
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
	public class InspectionType : Component, IInspectionType
	{
		#region Properties
		public int InspectionTypeKey { get; set; }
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
		public string CheckCollectionConstraints()
		{
			return "";
		}

		/// <summary>Loads the type by its code within its application type; NoDataFound when there is none.</summary>
		public Result ValidateInspectionType()
		{
			return LoadByID();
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
	public interface IReviewType : IComponent
	{
		int ReviewTypeKey { get; set; }
		string Code { get; set; }
		string Description { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		IApplicationType ApplicationType { get; set; }
		IApplicationProcessState AddOnProcessState { get; set; }
		IEventHandler AddOnConditionFormula { get; set; }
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
	public class ReviewType : Component, IReviewType
	{
		#region Properties
		public int ReviewTypeKey { get; set; }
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
		public string CheckCollectionConstraints()
		{
			return "";
		}

		/// <summary>Loads the type by its code within its application type; NoDataFound when there is none.</summary>
		public Result ValidateReviewType()
		{
			return LoadByID();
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
	public interface IConditionType : IComponent
	{
		int ConditionTypeKey { get; set; }
		string Code { get; set; }
		string Description { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		IApplicationType ApplicationType { get; set; }
		IApplicationProcessState AddOnProcessState { get; set; }
		IEventHandler AddOnConditionFormula { get; set; }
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
	public class ConditionType : Component, IConditionType
	{
		#region Properties
		public int ConditionTypeKey { get; set; }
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

		#region Methods
		/// <summary>The event whose handlers are add-on condition formulas.</summary>
		public const string Event_AddOn = "AddOnCondition";
		/// <summary>The event whose handlers are maximum inspection formulas.</summary>
		public const string Event_MaximumInspection = "MaximumInspection";

		/// <summary>Loads the type by its code within its application type; NoDataFound when there is none.</summary>
		public Result ValidateConditionType()
		{
			return LoadByID();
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
		string ApplicationNumber { get; set; }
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
		public string ApplicationNumber { get; set; }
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
}
