using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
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
		/// <summary>
		/// Links every effective project status code to the type, in its StatusCodes; Add stores
		/// them with the type when ProcessCollectionsRecursively is set.
		/// </summary>
		/// <returns>Result.Success when the links are made.</returns>
		public Result AddStatusCodes()
		{
			ProjectStatusCodeCollection codes = new ProjectStatusCodeCollection { UserInfo = UserInfo };
			Result result = codes.Load();
			foreach (ProjectStatusCode code in codes)
			{
				if (result.IsSuccess && code.IsEffective)
				{
					result += StatusCodes.Add(new StatusCodeLink { UserInfo = UserInfo, ApplicationTypeKey = this, StatusCode = code });
				}
			}
			return result.IsSuccess ? Result.Success : result;
		}

		/// <summary>
		/// Gives the type the constraints every type starts with: copies of those the "none" type
		/// (key 1) holds outside any milestone, in its Constraints; Add stores them with the type
		/// when ProcessCollectionsRecursively is set.
		/// </summary>
		/// <returns>Result.Success when the constraints are made.</returns>
		public Result AddConstraints()
		{
			ConstraintCollection templates = new ConstraintCollection { UserInfo = UserInfo, ApplicationTypeKey = 1, Milestone = 1 };
			Result result = templates.Load();
			foreach (Constraint template in templates)
			{
				Constraint constraint = new Constraint { UserInfo = UserInfo };
				result += constraint.CopyFrom(template);
				constraint.ConstraintKey = 0;
				constraint.ApplicationTypeKey = this;
				result += Constraints.Add(constraint);
			}
			return result.IsSuccess ? Result.Success : result;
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

		/// <summary>
		/// Stores a copy of the type under a new key with the children the rule's child rules name
		/// (recursively; only the items a rule's filter lets through). In each copy, the references
		/// its rule names and its reference to its parent point at the copies of what they pointed
		/// at, when those were copied too.
		/// </summary>
		/// <param name="rule">The root rule ("this"), holding the rules of the children.</param>
		/// <param name="clone">Gets the stored copy of the type.</param>
		/// <returns>Result.Success when every copy is stored.</returns>
		public Result CloneApplicationType(CloningRule rule, ref IComponent clone)
		{
			List<KeyValuePair<Component, List<string>>> copies = new List<KeyValuePair<Component, List<string>>>();
			Dictionary<string, Component> copyOf = new Dictionary<string, Component>();
			Component root = CopyItem(this, new List<string>(), copies, copyOf);
			CopyChildren(this, rule, copies, copyOf);
			foreach (KeyValuePair<Component, List<string>> copy in copies)
			{
				RepairReferences(copy.Key, copy.Value, copyOf);
			}
			Result result = Result.Success;
			// Every copy is added before any is updated, so that the update writes the keys of
			// copies added after the ones that refer to them. The type and its milestones go first:
			// the other copies check their add-on milestone when they are added.
			for (int pass = 0; pass < 3; pass++)
			{
				foreach (KeyValuePair<Component, List<string>> copy in copies)
				{
					if ((copy.Key == root ? 0 : copy.Key is ApplicationProcessState ? 1 : 2) == pass)
					{
						result += result.IsSuccess ? copy.Key.Add() : Result.Success;
					}
				}
			}
			foreach (KeyValuePair<Component, List<string>> copy in copies)
			{
				result += result.IsSuccess ? copy.Key.Update() : Result.Success;
			}
			if (result.IsSuccess)
			{
				clone = root;
			}
			return result;
		}
		#endregion

		#region Persistence
		/// <summary>
		/// Adds the type; with ProcessCollectionsRecursively also the status code links and
		/// constraints AddStatusCodes and AddConstraints gave it.
		/// </summary>
		/// <returns>Result of the adds.</returns>
		public override Result Add()
		{
			Result result = base.Add();
			if (result.IsSuccess && ProcessCollectionsRecursively)
			{
				result += StatusCodes.Update();
				result += Constraints.Update();
			}
			return result;
		}

		/// <summary>
		/// Deletes the type with its status code links and constraints.
		/// </summary>
		/// <returns>Result of the deletes.</returns>
		public override Result Delete()
		{
			Result result = StatusCodes.Delete();
			result += Constraints.Delete();
			return result.IsSuccess ? base.Delete() : result;
		}
		#endregion

		#region Cloning helpers
		/// <summary>
		/// Copies the items of the child collections the rule's child rules name, and theirs.
		/// </summary>
		private static void CopyChildren(Component original, CloningRule rule, List<KeyValuePair<Component, List<string>>> copies, Dictionary<string, Component> copyOf)
		{
			foreach (CloningRule childRule in rule.Children)
			{
				FieldMap field = ComponentMetadata.Get(original.GetType()).Field(childRule.PropertyName);
				if (field == null || field.ChildItem == null)
				{
					continue;
				}
				List<string> repairs = new List<string>(childRule.m_oReferenceRepairItems);
				repairs.Add(field.ChildParent);
				foreach (Component item in (IEnumerable)field.Property.GetValue(original, null))
				{
					if (childRule.Filter == null || childRule.Filter(item))
					{
						CopyItem(item, repairs, copies, copyOf);
						CopyChildren(item, childRule, copies, copyOf);
					}
				}
			}
		}

		/// <summary>
		/// A copy of a component without its key, noted with the references to repair.
		/// </summary>
		private static Component CopyItem(Component original, List<string> repairs, List<KeyValuePair<Component, List<string>>> copies, Dictionary<string, Component> copyOf)
		{
			Component copy = (Component)Activator.CreateInstance(original.GetType());
			copy.UserInfo = original.UserInfo;
			copy.CopyFrom(original);
			copy.PrimaryKey = 0;
			copyOf[Identity(original)] = copy;
			copies.Add(new KeyValuePair<Component, List<string>>(copy, repairs));
			return copy;
		}

		/// <summary>
		/// Points the named references of a copy at the copies of what they point at.
		/// </summary>
		private static void RepairReferences(Component copy, List<string> repairs, Dictionary<string, Component> copyOf)
		{
			foreach (string name in repairs)
			{
				PropertyInfo property = ComponentMetadata.Property(copy.GetType(), name);
				Component target = property == null || !property.CanWrite ? null : property.GetValue(copy, null) as Component;
				Component replacement;
				if (target != null && copyOf.TryGetValue(Identity(target), out replacement))
				{
					property.SetValue(copy, replacement, null);
				}
			}
		}

		/// <summary>
		/// The table and key of a component ("PROJAPPLTYPE#2").
		/// </summary>
		private static string Identity(Component component)
		{
			return ComponentMetadata.Get(component.GetType()).Table + "#" + Convert.ToString(component.PrimaryKey);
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
