using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.Project
{
	#region Interfaces
	/// <summary>
	/// A group of contractor licences an application type requires; its natural key is its description within its type.
	/// </summary>
	public interface ILicenseGroup : IComponent
	{
		int LicenseGroupKey { get; set; }
		string Description { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		string Comments { get; set; }
		IApplicationType ApplicationType { get; set; }
		IApplicationProcessState AddOnProcessState { get; set; }
		IEventHandler AddOnConditionFormula { get; set; }
		ILicenseGroupTypeCollection LicenseGroupTypes { get; }
	}

	public interface ILicenseGroupCollection : IComponentCollection
	{
		int ApplicationType { get; set; }
		int AddOnProcessState { get; set; }
	}
	#endregion

	#region LicenseGroup
	/// <summary>
	/// A group of contractor licences an application type requires; its natural key is its description within its type.
	/// </summary>
	[Table("PROJLICGROUP", Key = "LicenseGroupKey", Id = "Description,ApplicationType")]
	public class LicenseGroup : Component, ILicenseGroup
	{
		#region Properties
		public int LicenseGroupKey { get; set; }
		public string Description { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		public string Comments { get; set; }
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
		[Children("LicenseGroup")]
		public ILicenseGroupTypeCollection LicenseGroupTypes
		{
			get { return Children<ILicenseGroupTypeCollection>(); }
		}
		#endregion

		#region Methods
		/// <summary>Adds the group with the licence types put into it; a licence type that is not in the database is refused.</summary>
		public override Result Add()
		{
			foreach (LicenseGroupType type in LicenseGroupTypes)
			{
				Result known = type.ContractorLicenseType.CheckInDatabase();
				if (!known.IsSuccess || known.IsNoDataFound)
				{
					return new Result(this, 3770005, ResultSeverity.Error, "Invalid value for Required License Type " + type.ContractorLicenseType.Code + ".");
				}
			}
			Result result = base.Add();
			foreach (LicenseGroupType type in result.IsSuccess ? LicenseGroupTypes : new LicenseGroupTypeCollection())
			{
				type.LicenseGroup = this;
				result += type.Add();
			}
			return result;
		}

		/// <summary>Deletes the group with its licence types.</summary>
		public override Result Delete()
		{
			Result result = Result.Success;
			foreach (LicenseGroupType type in LicenseGroupTypes)
			{
				result += type.Delete();
			}
			return result + base.Delete();
		}
		#endregion
	}

	/// <summary>
	/// Licence groups; filtered by the properties that are set.
	/// </summary>
	public class LicenseGroupCollection : ComponentCollection<LicenseGroup>, ILicenseGroupCollection
	{
		public int ApplicationType { get; set; }
		public int AddOnProcessState { get; set; }
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// A licence type of a licence group, in one of its numbered subgroups.
	/// </summary>
	public interface ILicenseGroupType : IComponent
	{
		int LicenseGroupTypeKey { get; set; }
		short GroupNumber { get; set; }
		ILicenseGroup LicenseGroup { get; set; }
		IContractorLicenseType ContractorLicenseType { get; set; }
	}

	public interface ILicenseGroupTypeCollection : IComponentCollection
	{
		int LicenseGroup { get; set; }
		void SetDirty();
	}
	#endregion

	#region LicenseGroupType
	/// <summary>
	/// A licence type of a licence group, in one of its numbered subgroups.
	/// </summary>
	[Table("PROJLICGROUPTYPE", Key = "LicenseGroupTypeKey")]
	public class LicenseGroupType : Component, ILicenseGroupType
	{
		#region Properties
		public int LicenseGroupTypeKey { get; set; }
		public short GroupNumber { get; set; }
		public ILicenseGroup LicenseGroup
		{
			get { return Ref<ILicenseGroup>(); }
			set { SetRef(value); }
		}
		public IContractorLicenseType ContractorLicenseType
		{
			get { return Ref<IContractorLicenseType>(); }
			set { SetRef(value); }
		}
		#endregion
	}

	/// <summary>
	/// LicenseGroupType collection.
	/// </summary>
	public class LicenseGroupTypeCollection : ComponentCollection<LicenseGroupType>, ILicenseGroupTypeCollection
	{
		public int LicenseGroup { get; set; }

		/// <summary>Marks the items changed; Update writes every item anyway.</summary>
		public void SetDirty()
		{
		}
	}
	#endregion
}
